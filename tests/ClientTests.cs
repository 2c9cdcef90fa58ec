/*
 * Drives TeamAnalysis.Client's AuthClient and AnalysisClient over HTTP against the server at
 * Pts.Url. xUnit builds a new ClientTests for each test, so the constructor's login as alice gives
 * each test a fresh session in the static BaseClient.UserData, even after a test has ended or
 * spoiled the previous one. Teams are made by NewTeam with a raw RestSharp call carrying that
 * session cookie, and analyses are then created, filtered, uploaded and downloaded through
 * AnalysisClient.
 */
using System;
using System.IO;
using System.Linq;
using RestSharp;
using RestSharp.Serialization.Json;
using TeamAnalysis.Client;
using TeamAnalysis.Models;
using Xunit;

namespace AnalysisApp.Tests
{
    /// <summary>
    /// TeamAnalysis.Client against the running server stand-in (PTS_TEST_URL). BaseClient.UserData
    /// is static, so these tests share one collection and run one after another.
    /// </summary>
    [Collection("client")]
    public class ClientTests
    {
        static readonly string Url = Pts.Url;

        public ClientTests()
        {
            BaseClient.SetUrl(Url);
            // The tests below that log out or plant a bad cookie rely on this login to hand the
            // next test a working session.
            Assert.True(new AuthClient().LogIn("alice", "alice1"));
        }

        /// <summary>
        /// Posts straight to /api/teams with the stored session cookie and reads the new id back
        /// out of the response body as a TeamReq. Adding Pts.RunId to the name keeps repeated runs
        /// against one server from asking for a team name that already exists.
        /// </summary>
        static int NewTeam(string name)
        {
            var request = new RestRequest(Method.POST);
            request.AddCookie(".AspNetCore.Identity.Application", BaseClient.UserData.Cookies);
            request.AddJsonBody(new TeamReq { Name = name + " " + Pts.RunId });
            var response = new RestClient(Url + "/api/teams").Execute(request);
            Assert.True(response.IsSuccessful, response.Content);
            return new JsonDeserializer().Deserialize<TeamReq>(response).TeamId;
        }

        static FileInfo TempFile(string ext, string content)
        {
            // A GUID name, so files from different calls never overwrite each other.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ext);
            File.WriteAllText(path, content);
            return new FileInfo(path);
        }

        [Fact]
        public void LogIn_takes_the_session_for_the_right_password_only()
        {
            var auth = new AuthClient();
            // Clearing the cookie first means the null check after the failed login shows that the
            // login stored nothing, not that an earlier cookie survived.
            BaseClient.UserData.Cookies = null;
            Assert.False(auth.LogIn("bob", "wrong"));
            Assert.Null(BaseClient.UserData.Cookies);

            Assert.True(auth.LogIn("bob", "bob1"));
            // A successful login also records the name and password the client later uses to log
            // in again.
            Assert.Equal(("bob", "bob1"), (BaseClient.UserData.Username, BaseClient.UserData.Password));
            Assert.True(auth.IsLogin(BaseClient.UserData.Cookies));
        }

        [Fact]
        public void IsLogin_checks_the_session_it_is_given()
        {
            var session = BaseClient.UserData.Cookies;
            var auth = new AuthClient();
            // The made-up token must be reported dead without replacing the session already
            // stored.
            Assert.False(auth.IsLogin("0BAD"));
            Assert.Equal(session, BaseClient.UserData.Cookies);
            Assert.True(auth.IsLogin(session));
        }

        [Fact]
        public void Logout_ends_the_session()
        {
            var session = BaseClient.UserData.Cookies;
            Assert.True(new AuthClient().Logout());
            Assert.False(new AuthClient().IsLogin(session));
        }

        [Fact]
        public void Get_filters_by_from_to_and_team()
        {
            // Two teams, so that the teamId filter can be seen to keep the other team's analysis
            // out.
            int first = NewTeam("filters A"), second = NewTeam("filters B");
            var client = new AnalysisClient();
            foreach (var (team, symbol) in new[] { (first, "EURUSD"), (first, "GBPUSD"), (second, "USDJPY") })
                Assert.True(client.Create(new AnalizeSendDto { TeamId = team, Symbol = symbol, Period = 60 }), client.ErrorMessage);

            // The test expects the list in creation order: EURUSD first, then GBPUSD.
            var inFirst = client.Get(teamId: first);
            Assert.Equal(new[] { "EURUSD", "GBPUSD" }, inFirst.Select(a => a.Symbol));
            // With from set to EURUSD's own CreateDate, only GBPUSD comes back, so the test
            // expects the lower bound to be exclusive.
            Assert.Equal(new[] { "GBPUSD" }, client.Get(inFirst[0].CreateDate, null, first).Select(a => a.Symbol));
            // Likewise, to set to GBPUSD's CreateDate leaves only EURUSD: the upper bound is
            // exclusive too.
            Assert.Equal(new[] { "EURUSD" }, client.Get(null, inFirst[1].CreateDate, first).Select(a => a.Symbol));
            Assert.Equal(new[] { "USDJPY" }, client.Get(teamId: second).Select(a => a.Symbol));
        }

        [Fact]
        public void Create_uploads_the_files_and_Download_saves_one_in_the_team_folder()
        {
            int team = NewTeam("files");
            var client = new AnalysisClient();
            Assert.True(client.Create(new AnalizeSendDto
            {
                TeamId = team, Symbol = "EURUSD", Period = 240, Note = "notatka", Status = -16744448, Status2 = "up", Scenario = "B", CorrectionAmount = 5,
                TemplateFile = TempFile(".tpl", "<chart>"), ImageFile = TempFile(".png", "png"), AudioFile = TempFile(".mp3", "mp3")
            }), client.ErrorMessage);

            var sent = Assert.Single(client.Get(teamId: team));
            Assert.Equal(("alice", "EURUSD", 240, "notatka", -16744448, "up", "B", 5),
                (sent.Nick, sent.Symbol, sent.Period, sent.Note, sent.Status, sent.Status2, sent.Scenario, sent.CorrectionAmount));
            // The template name is checked by the download below, so only the image and audio
            // names are tested for null here.
            Assert.All(new[] { sent.ImageFileName, sent.AudioFileName }, Assert.NotNull);

            // An empty folder of its own, so the file read back below can only have come from this
            // download.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            Assert.True(client.Download(team, folder, sent.TemplateFileName));
            // Download puts the file under a subfolder named after the team id, not straight into
            // the folder it is given.
            Assert.Equal("<chart>", File.ReadAllText(Path.Combine(folder, team.ToString(), sent.TemplateFileName)));
        }

        [Fact]
        public void Get_logs_in_again_after_a_401_and_succeeds()
        {
            int team = NewTeam("relogin");
            // A token the server never issued. Get must get a 401, log in again with the stored
            // alice credentials and retry.
            BaseClient.UserData.Cookies = "0BAD";
            var client = new AnalysisClient();

            Assert.NotNull(client.Get(teamId: team));
            Assert.True(client.Response.IsSuccessful);
            // client.Cookies holds the renewed session, and the server accepts it.
            Assert.True(new AuthClient().IsLogin(client.Cookies));
        }
    }
}
