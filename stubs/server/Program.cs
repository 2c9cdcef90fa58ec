// Stand-in for the team analysis web service (Program.Url of PTS.exe, TeamAnalysis.Client):
// the calls of 002_AnalysisApp/src/WebApi and 003_TeamAnalysisClient, users from users.json,
// everything else in memory, uploaded files in a temporary data folder.
using System.Text.Json;
using System.Text.Json.Serialization;
using TeamAnalysis.Models;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter(null, true)));
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

const string CookieName = ".AspNetCore.Identity.Application";
var users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "users.json")), JsonSerializerOptions.Web)!;
var data = Directory.CreateTempSubdirectory("pts-server-").FullName;
app.Lifetime.ApplicationStopped.Register(() => Directory.Delete(data, true));
var sessions = new Dictionary<string, (string Nick, DateTime Expires)>();
var teams = new List<TeamReq>();
var topics = new Dictionary<int, string>();
var members = new List<Member>();
var analyses = new List<AnalyzeDto>();
var requests = new List<JoinRequest>();
int nextId = 1;
var gate = new object();

IResult Msg(int status, string text) => Results.Json(new { message = text }, statusCode: status);
string Me(HttpContext c) => (string)c.Items["nick"]!;
Member? Role(string nick, int teamId, params UserRoleType[] roles) =>
    members.FirstOrDefault(m => m.Nick == nick && m.TeamId == teamId && (roles.Length == 0 || roles.Contains(m.UserRole)));
object UserOf(Member m) => new { TeamUserId = m.Id, m.Nick, m.UserRole };

app.MapPost("/api/auth/login", (Login l, HttpContext c) =>
{
    if (!users.Any(u => u.Nick == l.Username && u.Password == l.Password))
        return Msg(401, "Nieprawidłowy login lub hasło");
    // The cookie holds only a random key into the in-memory sessions, not an ASP.NET Core Identity
    // ticket. Only the cookie name matches, and every session ends when the process stops.
    var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
    var expires = DateTime.UtcNow.AddDays(7);
    lock (gate) sessions[token] = (l.Username, expires);
    c.Response.Cookies.Append(CookieName, token, new CookieOptions { Expires = expires, HttpOnly = true });
    return Results.Ok();
});

// Every other call needs a live session; the nick behind it goes to HttpContext.Items.
var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
{
    var http = ctx.HttpContext;
    if (http.Request.HasFormContentType) await http.Request.ReadFormAsync();
    ValueTask<object?> result;
    lock (gate)
    {
        var token = http.Request.Cookies[CookieName];
        if (token == null || !sessions.TryGetValue(token, out var s) || s.Expires < DateTime.UtcNow)
            return Msg(401, "Sesja wygasła, zaloguj się ponownie");
        http.Items["nick"] = s.Nick;
        result = next(ctx); // the handlers are synchronous: they finish inside the lock
    }
    return await result;
});

api.MapPost("/auth/islogin", () => Results.Ok());
api.MapPost("/auth/logout", (HttpContext c) =>
{
    sessions.Remove(c.Request.Cookies[CookieName]!);
    c.Response.Cookies.Delete(CookieName);
    return Results.Ok();
});

api.MapGet("/analysis", (HttpContext c, bool? desktop, DateTime? from, DateTime? to, int? teamId) =>
{
    var mine = members.Where(m => m.Nick == Me(c) && (desktop != true || m.ShowOnDesktop)).Select(m => m.TeamId).ToList();
    return Results.Ok(analyses.Where(a => mine.Contains(a.TeamId)
        && (from == null || a.CreateDate > from.Value.ToUniversalTime())
        && (to == null || a.CreateDate < to.Value.ToUniversalTime())
        && (teamId == null || a.TeamId == teamId)).ToList());
});

api.MapPost("/analysis", (HttpContext c) =>
{
    var f = c.Request.HasFormContentType ? c.Request.Form : FormCollection.Empty;
    int Int(string key) => int.TryParse(f[key], out var v) ? v : 0;
    var teamId = Int("TeamId");
    if (Role(Me(c), teamId, UserRoleType.Owner, UserRoleType.Publisher) == null)
        return Msg(403, "Nie możesz publikować analiz w tym teamie");
    string? Save(string key)
    {
        var file = f.Files[key];
        if (file == null) return null;
        var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
        Directory.CreateDirectory(Path.Combine(data, teamId.ToString()));
        using var s = File.Create(Path.Combine(data, teamId.ToString(), name));
        file.CopyTo(s);
        return name;
    }
    var a = new AnalyzeDto
    {
        Id = nextId++, Nick = Me(c), TeamId = teamId, Symbol = f["Symbol"], Period = Int("Period"), CreateDate = DateTime.UtcNow,
        TemplateFileName = Save("TemplateFile"), ImageFileName = Save("ImageFile"), AudioFileName = Save("AudioFile"),
        Note = f["Note"], Status = Int("Status"), Status2 = f["Status2"], Scenario = f["Scenario"], CorrectionAmount = Int("CorrectionAmount")
    };
    analyses.Add(a);
    return Results.Ok(a);
});

api.MapGet("/analysis/DownloadFile", (HttpContext c, int teamid, string filename) =>
{
    var path = Path.Combine(data, teamid.ToString(), Path.GetFileName(filename));
    if (Role(Me(c), teamid) == null) return Msg(403, "Nie należysz do tego teamu");
    return File.Exists(path) ? Results.File(path, "application/octet-stream") : Msg(404, "Nie ma takiego pliku");
});

api.MapPost("/teams", (HttpContext c, TeamReq t) =>
{
    if (teams.Any(x => x.Name == t.Name)) return Msg(403, "Team o takiej nazwie już istnieje");
    t.TeamId = nextId++;
    teams.Add(t);
    topics[t.TeamId] = Guid.NewGuid().ToString();
    members.Add(new Member { Id = nextId++, TeamId = t.TeamId, Nick = Me(c), UserRole = UserRoleType.Owner });
    return Results.Ok(new { t.TeamId });
});

api.MapPut("/teams/{id:int}", (HttpContext c, int id, TeamReq t) =>
{
    var team = teams.FirstOrDefault(x => x.TeamId == id);
    if (team == null || Role(Me(c), id, UserRoleType.Owner) == null) return Msg(403, "Tylko właściciel może zmienić team");
    if (teams.Any(x => x.Name == t.Name && x != team)) return Msg(403, "Team o takiej nazwie już istnieje");
    (team.Name, team.BrokerRestrictions, team.Visibility) = (t.Name, t.BrokerRestrictions, t.Visibility);
    return Results.Ok();
});

api.MapGet("/teamuser", (HttpContext c) => Results.Ok(members.Where(m => m.Nick == Me(c)).Select(m =>
{
    var t = teams.First(x => x.TeamId == m.TeamId);
    return new TeamUserRes
    {
        TeamId = t.TeamId, TeamName = t.Name, BrokerRestrictions = t.BrokerRestrictions, TeamVisibility = t.Visibility,
        UserRole = m.UserRole, ShowOnDesktop = m.ShowOnDesktop, ShowOnMobile = m.ShowOnMobile,
        SendNoification = m.SendNoification, TopicGuid = topics[t.TeamId]
    };
}).ToList()));

api.MapPost("/teamuser", (HttpContext c, List<TeamUserReq> list) =>
{
    foreach (var r in list)
        if (Role(Me(c), r.TeamId) is Member m)
        {
            m.ShowOnDesktop = r.ShowOnDesktop ?? m.ShowOnDesktop;
            m.ShowOnMobile = r.ShowOnMobile ?? m.ShowOnMobile;
            m.SendNoification = r.SendNoification ?? m.SendNoification;
        }
    return Results.Ok();
});

api.MapGet("/adminteamusers/{teamId:int}", (HttpContext c, int teamId) =>
    Role(Me(c), teamId, UserRoleType.Owner) == null ? Msg(403, "Tylko właściciel widzi członków teamu")
        : Results.Ok(members.Where(m => m.TeamId == teamId).Select(UserOf).ToList()));

api.MapPost("/adminteamusers", (HttpContext c, AdminTeamUserReq r) =>
{
    if (Role(Me(c), r.TeamId, UserRoleType.Owner) == null) return Msg(403, "Tylko właściciel dodaje członków teamu");
    if (!users.Any(u => u.Nick == r.Nick)) return Msg(404, "Nie ma takiego użytkownika");
    if (Role(r.Nick, r.TeamId) != null) return Msg(403, "Użytkownik już należy do teamu");
    members.Add(new Member { Id = nextId++, TeamId = r.TeamId, Nick = r.Nick, UserRole = r.UserRole });
    return Results.Ok();
});

api.MapDelete("/adminteamusers/{teamUserId:int}", (HttpContext c, int teamUserId) =>
{
    var m = members.FirstOrDefault(x => x.Id == teamUserId);
    if (m == null || Role(Me(c), m.TeamId, UserRoleType.Owner) == null) return Msg(403, "Tylko właściciel usuwa członków teamu");
    members.Remove(m);
    return Results.Ok();
});

api.MapGet("/TeamUserRequests", (HttpContext c) =>
    Results.Ok(requests.Where(r => Role(Me(c), r.TeamId, UserRoleType.Owner) != null).ToList()));

api.MapGet("/TeamUserRequests/0", (HttpContext c) => Results.Ok(requests.Where(r => r.Nick == Me(c)).ToList()));

api.MapPost("/TeamUserRequests", (HttpContext c, JoinReq j) =>
{
    var t = teams.FirstOrDefault(x => x.Name == j.TeamName && x.Visibility != TeamVisibilityType.Private);
    if (t == null) return Msg(404, "Nie znaleziono teamu o tej nazwie");
    if (Role(Me(c), t.TeamId) != null || requests.Any(r => r.TeamId == t.TeamId && r.Nick == Me(c) && r.Status == TeamUserRequestStatus.Awaiting))
        return Msg(403, "Należysz już do tego teamu lub czekasz na odpowiedź");
    requests.Add(new JoinRequest { Id = nextId++, TeamId = t.TeamId, TeamName = t.Name, Nick = Me(c) });
    return Results.Ok(members.Where(m => m.TeamId == t.TeamId && m.UserRole == UserRoleType.Owner).Select(UserOf).ToList());
});

api.MapPost("/TeamUserRequests/{id:int}", (HttpContext c, int id, JoinRequest d) =>
{
    var r = requests.FirstOrDefault(x => x.Id == id);
    if (r == null || Role(Me(c), r.TeamId, UserRoleType.Owner) == null) return Msg(403, "Tylko właściciel teamu rozpatruje zgłoszenia");
    if (r.Status != TeamUserRequestStatus.Awaiting || d.Status == TeamUserRequestStatus.Awaiting) return Msg(400, "Zgłoszenie można raz przyjąć albo odrzucić");
    r.Status = d.Status;
    if (r.Status == TeamUserRequestStatus.Accepted && Role(r.Nick, r.TeamId) == null)
        members.Add(new Member { Id = nextId++, TeamId = r.TeamId, Nick = r.Nick, UserRole = UserRoleType.Guest });
    return Results.Ok();
});

app.Run();

record User(string Nick, string Password);
record Login(string Username, string Password);
record JoinReq(string TeamName);
class Member
{
    public int Id, TeamId;
    public string Nick = "";
    public UserRoleType UserRole;
    public bool ShowOnDesktop = true, ShowOnMobile, SendNoification;
}
class JoinRequest
{
    public int Id { get; set; }
    public int TeamId { get; set; }
    public string? TeamName { get; set; }
    public string Nick { get; set; } = "";
    public TeamUserRequestStatus Status { get; set; }
}
