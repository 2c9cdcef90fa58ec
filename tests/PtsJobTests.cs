/*
 * Runs PTS.exe's jobs through the program's own classes (login form, Program.Main with and without
 * arguments, template and script copying to MetaTrader folders, the analysis and settings forms,
 * polling and sending) against the server at Pts.Url. Each test first logs in through Pts.LogIn.
 * Calls are wrapped in Dialogs or Pts.Answering, which close any modal window, and most tests
 * assert that no window opened. Private fields, Main and the tray icon are reached by reflection
 * with the Private flags. Tests marked DbFact also use the local SQLite database through
 * AppDbContext.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using AnalysisApp.Entities;
using AnalysisApp.Models;
using AnalysisApp.Services;
using AnalysisApp.Views;
using AnalysisApp.WebApi;
using NAudio.Wave;
using Newtonsoft.Json;
using TeamAnalysis.Client;
using TeamAnalysis.Models;
using Xunit;
using Mt4 = Analysis.mt4.Program;

namespace AnalysisApp.Tests
{
    // The jobs of PTS.exe through its own classes as Program joins them, against the server stand-in.
    public class PtsJobTests
    {
        /// <summary>
        /// Covers private and public-facing non-public members, both instance and static, for
        /// Field, RunMain and the form and tray lookups.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        // The tray start makes the data folder before the database and the downloads use it.
        public PtsJobTests() => Directory.CreateDirectory(Program.DefaultPath);

        /// <summary>
        /// Called with "" it gives a bare unique name, which Mt4Folder uses as a folder.
        /// </summary>
        static string Temp(string ext) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);

        static FileInfo Jpg()
        {
            var path = Temp(".jpg");
            // A 40 × 30 image; the AnalyzeForm test checks this size after the download.
            using (var image = new Bitmap(40, 30))
                image.Save(path, ImageFormat.Jpeg);
            return new FileInfo(path);
        }

        static object Field(object o, string name) => o.GetType().GetField(name, Private).GetValue(o);

        /// <summary>
        /// The args array is wrapped in an object[] so that Invoke passes it as Main's single
        /// string[] parameter.
        /// </summary>
        static void RunMain(params string[] args) => typeof(Program).GetMethod("Main", Private).Invoke(null, new object[] { args });

        // Runs call, closing every modal window it opens; returns their type names.
        static List<string> Dialogs(Action call, Action<Form> answer = null)
        {
            var opened = new List<string>();
            // Each window's type name is recorded before the caller's answer gets the window.
            Pts.Answering(call, f => { opened.Add(f.GetType().Name); answer?.Invoke(f); });
            return opened;
        }

        // An analysis as AnalyzeRepositories stores it (the fields used here).
        static Analyze Local(AnalyzeDto a) => new Analyze
        { AnalyzeId = a.Id, CloudTeamId = a.TeamId, Symbol = a.Symbol, Period = a.Period, TemplateFileName = a.TemplateFileName, ImageFileName = a.ImageFileName, AudioFileName = a.AudioFileName };

        // Lets the program's windows, timers and device threads run until done holds or the time is up.
        static bool Pump(Func<bool> done, int ms = 10000)
        {
            // Calls done once more after the loop, so the result tells whether it held or the time
            // ran out. DoEvents is what lets the forms and timers on this thread run while the
            // test waits.
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// Returns a fresh folder with an empty templates subfolder, shaped like a terminal's data
        /// folder.
        /// </summary>
        static string Mt4Folder() => Directory.CreateDirectory(Path.Combine(Temp(""), "templates")).Parent.FullName;

        [Fact]
        public void LogIn_saves_the_session_that_CheckIfLoggedIn_reuses_or_renews_without_a_dialog()
        {
            // Logging in as alice first also points the program at the local server; the bob
            // logins below then replace her session.
            Pts.LogIn("alice");
            var file = Path.Combine(Main.DefaultPath, "settings.json");
            // Removed so the check after the failed login shows that a wrong password saves
            // nothing.
            File.Delete(file);
            using (var form = new LogInForm())
            {
                form.tbLogin.Text = "bob";
                form.tbPassword.Text = "wrong";
                Assert.Equal("Nieprawidłowy login lub hasło", form.LogIn());
                Assert.False(File.Exists(file));
                form.tbPassword.Text = "bob1";
                Assert.Null(form.LogIn());
            }
            var saved = JsonConvert.DeserializeObject<Settings>(File.ReadAllText(file));
            // The password is stored encrypted in Hash and the session cookie encrypted in
            // Cookies; both must decrypt to what was used.
            Assert.Equal(("bob", "bob1"), (saved.UserName, EasyCrypto.AesEncryption.DecryptWithPassword(saved.Hash, "AES_PASSWORD_PLACEHOLDER")));
            Assert.Equal(SettingsServices.Settings.Cookies, EncryptionHelper.Decrypt(saved.Cookies));

            // Reloads the settings from the file just written, so CheckIfLoggedIn works from the
            // saved session.
            SettingsServices.Refresh();
            Assert.Empty(Dialogs(() => Assert.True(AuthServices.CheckIfLoggedIn())));

            // A dead cookie is saved. CheckIfLoggedIn must renew it with the saved name and
            // password, without showing a login window.
            SettingsServices.Settings.Cookies = "0BAD";
            SettingsServices.Save();
            SettingsServices.Refresh();
            Assert.Empty(Dialogs(() => Assert.True(AuthServices.CheckIfLoggedIn())));
            // The renewed session also serves the calls that send the saved cookie.
            Assert.Empty(Dialogs(() => Assert.NotNull(TeamUserApi.GetAllTeamsUser())));
        }

        [Fact]
        public void Main_with_five_arguments_sends_a_PNG_copy_to_the_team_or_the_default_team()
        {
            Pts.LogIn("alice");
            int team = Pts.NewTeam("auto"), other = Pts.NewTeam("auto default");
            var jpg = Jpg().FullName;
            // The five arguments are symbol, note, period, image path and team id.
            Assert.Empty(Dialogs(() => RunMain("EURUSD", "auto", "60", jpg, team.ToString())));
            // The JPEG is converted to a PNG beside it, and the PNG is what gets uploaded.
            Assert.True(File.Exists(Path.ChangeExtension(jpg, ".png")));
            var sent = Assert.Single(AnalysisApi.Get(null, team));
            Assert.Equal(("EURUSD", "auto", 60, ".png"), (sent.Symbol, sent.Note, sent.Period, Path.GetExtension(sent.ImageFileName)));

            SettingsServices.Settings.DefaultTeam = other;
            // Team "0" sends to SettingsServices.Settings.DefaultTeam, here the second team.
            Assert.Empty(Dialogs(() => RunMain("GBPUSD", "", "240", Jpg().FullName, "0")));
            Assert.Equal("GBPUSD", Assert.Single(AnalysisApi.Get(null, other)).Symbol);
        }

        [Fact]
        public void CopyTemplateToM4_downloads_the_templates_for_the_terminal_and_lists_them()
        {
            Pts.LogIn("alice");
            int team = Pts.NewTeam("templates"), other = Pts.NewTeam("templates other");
            foreach (var (inTeam, symbol, period) in new[] { (team, "EURUSD", 60), (team, "GBPUSD", 240), (other, "USDJPY", 60) })
            {
                var tpl = Temp(".tpl");
                File.WriteAllText(tpl, symbol);
                Assert.True(AnalysisApi.Create(new AnalizeSendDto { TeamId = inTeam, Symbol = symbol, Period = period, TemplateFile = new FileInfo(tpl) }));
            }
            // A dead session that the client library cannot renew: the program renews it and fetches the same team again.
            BaseClient.SetParameters("alice", "wrong", "0BAD");
            // The list is fetched with the dead session, so it only arrives if the session is
            // renewed.
            var list = AnalysisApi.Get(null, team).Select(Local).ToList();
            var mt4 = Mt4Folder();

            Assert.Empty(Dialogs(() => Assert.True(Mt4Services.CopyTemplateToM4(list, mt4))));
            // Templates are downloaded into Program.DefaultPath under a folder named after the
            // team id.
            Assert.True(File.Exists(Path.Combine(Program.DefaultPath, team.ToString(), list[1].TemplateFileName)));
            // The templates are copied in list order as TemplateTMP.tpl, then TemplateTMP1.tpl,
            // and so on.
            Assert.Equal(new[] { "EURUSD", "GBPUSD" }, new[] { "", "1" }.Select(n => File.ReadAllText(Path.Combine(mt4, "templates", "TemplateTMP" + n + ".tpl"))));
            // The copy also writes the symbol/period list the MT4 library reads: two pairs, the
            // other team's USDJPY not among them.
            Assert.Equal(2, Mt4.GetCountAnalysis());
            Assert.Equal(("EURUSD", 60, "GBPUSD", 240), (Mt4.GetSymbol2(0), Mt4.GetPeriod2(0), Mt4.GetSymbol2(1), Mt4.GetPeriod2(1)));
        }

        [Fact]
        public void AnalyzeForm_downloads_an_image_kept_on_the_server_only_and_shows_it()
        {
            Pts.LogIn("alice");
            int team = Pts.NewTeam("image");
            Assert.True(AnalysisApi.Create(new AnalizeSendDto { TeamId = team, Symbol = "EURUSD", Period = 60, ImageFile = Jpg() }));
            var analyze = Local(Assert.Single(AnalysisApi.Get(null, team)));
            var local = Path.Combine(Program.DefaultPath, team.ToString(), analyze.ImageFileName);
            // Nothing is local yet, so the file checked below must have come from the form's
            // download.
            Assert.False(File.Exists(local));

            using (var form = new AnalyzeForm(analyze, false))
            {
                // Showing the form and pumping messages once is enough for it to download the
                // image and display it.
                Assert.Empty(Dialogs(() => { form.Show(); Application.DoEvents(); }));
                Assert.True(File.Exists(local));
                Assert.Equal(new Size(40, 30), form.pictureBox.Image.Size);
            }
        }

        [Fact]
        public void AnalyzeForm_downloads_a_voice_note_and_plays_it_to_the_end()
        {
            Pts.LogIn("alice");
            int team = Pts.NewTeam("voice");
            string wav = Temp(".wav"), mp3 = Temp(".mp3");
            // 88200 zero bytes at 44100 Hz mono and 16 bits are 44100 samples, which is one second
            // of silence, then encoded to MP3 at 32 kbps.
            using (var writer = new WaveFileWriter(wav, new WaveFormat(44100, 1)))
                writer.Write(new byte[88200], 0, 88200);
            AudioServices.WaveToMP3(wav, mp3, 32);
            Assert.True(AnalysisApi.Create(new AnalizeSendDto { TeamId = team, Symbol = "EURUSD", Period = 60, AudioFile = new FileInfo(mp3) }));
            var analyze = Local(Assert.Single(AnalysisApi.Get(null, team)));

            using (var form = new AnalyzeForm(analyze, false))
            {
                StoppedEventArgs stopped = null;
                AudioFileReader reader = null;
                // The texts of the message boxes shown, such as a failed play's.
                Assert.Empty(Pts.Answering(() =>
                {
                    form.Show();
                    form.btnPlay.PerformClick();
                    // The form's private player, and its reader and output device, are taken from
                    // its fields so that the end of playback can be observed.
                    var player = Field(form, "player");
                    reader = (AudioFileReader)Field(player, "reader");
                    var waveOut = (WaveOutEvent)Field(player, "waveOut");
                    // With no output device nothing subscribes, stopped stays null and Pump gives
                    // up after its 10 s.
                    if (waveOut != null)
                        waveOut.PlaybackStopped += (s, e) => stopped = e;
                    Pump(() => stopped != null);
                }));
                Assert.True(File.Exists(Path.Combine(Program.DefaultPath, team.ToString(), analyze.AudioFileName)));
                // A null Exception means playback ran out rather than stopped on a device error.
                Assert.Null(stopped.Exception);
                // The reader's position after the stop should be close to the one second that was
                // encoded.
                Assert.InRange(reader.CurrentTime.TotalSeconds, 0.9, 1.2);
            }
        }

        [Fact]
        public void CopyFileToMt4_installs_the_shipped_files_into_MT4_and_MT5_terminals_once_and_reports_a_failed_copy()
        {
            Pts.LogIn("alice");
            // Terminals' data folders (32 characters); the files that the build ships beside the program.
            var terminals = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MetaQuotes", "Terminal");
            // GUID "N" strings are 32 characters, the length of a terminal's data folder name.
            string mt4 = Path.Combine(terminals, Guid.NewGuid().ToString("N")), mt5 = Path.Combine(terminals, Guid.NewGuid().ToString("N"));
            // Pairs each shipped file in mt4/ or mt5/ beside the program with its place under MQL4
            // or MQL5: 3 files for MT4 and 7 for MT5.
            var copies = new[] { "Scripts/ST_Downloader.ex4", "Scripts/ST_Publisher.ex4", "Libraries/Analysis.mt4.dll" }
                .Select(f => (From: "mt4/" + Path.GetFileName(f), To: Path.Combine(mt4, "MQL4", f)))
                .Concat(new[] { "Libraries/Analysis.mt5.dll", "Scripts/ST_Downloader.ex5", "Scripts/ST_Publisher.ex5", "Indicators/CandleSize.ex5",
                    "Indicators/ST_Profit.ex5", "Experts/ST_Expert.ex5", "Indicators/FiboPlot01.ex5" }
                .Select(f => (From: "mt5/" + Path.GetFileName(f), To: Path.Combine(mt5, "MQL5", f)))).ToList();
            // The destination folders exist before the copy, as in an installed terminal.
            foreach (var copy in copies)
                Directory.CreateDirectory(Path.GetDirectoryName(copy.To));

            // The only window shown is the one message box with the success text, and every file
            // then matches the shipped one byte for byte.
            Assert.Equal(new[] { Translation.T("Copy_script_ok") }, Pts.Answering(() => Mt4Services.CopyFileToMt4()));
            Assert.All(copies, c => Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, c.From)), File.ReadAllBytes(c.To)));

            // A copy that is not older than the shipped file stays as it is.
            var kept = DateTime.Now.AddDays(1);
            // The copies are given tomorrow's date; after a second run their dates must be
            // unchanged, meaning nothing was copied over them.
            copies.ForEach(c => File.SetLastWriteTime(c.To, kept));
            Assert.Equal(new[] { Translation.T("Copy_script_ok") }, Pts.Answering(() => Mt4Services.CopyFileToMt4()));
            Assert.All(copies, c => Assert.Equal(kept, File.GetLastWriteTime(c.To)));

            // Without the MQL4 Libraries folder the DLL copy fails, and the only box shown then
            // carries the error text.
            Directory.Delete(Path.Combine(mt4, "MQL4", "Libraries"), true);
            Assert.Equal(new[] { Translation.T("Copy_script_error") }, Pts.Answering(() => Mt4Services.CopyFileToMt4()));
            // Removed so that later runs do not find these terminals.
            Directory.Delete(mt4, true);
            Directory.Delete(mt5, true);
        }

        [Fact]
        public void CopyTemplateToM4_skips_a_template_name_that_leaves_the_team_folder_and_numbers_the_next_in_its_place()
        {
            Pts.LogIn("alice");
            Directory.CreateDirectory(Path.Combine(Program.DefaultPath, "7"));
            // The file "x" lies one level above team folder 7, where the template name "..\x"
            // points.
            File.WriteAllText(Path.Combine(Program.DefaultPath, "x"), "<chart>");
            var mt4 = Mt4Folder();
            var escaping = new List<Analyze> { new Analyze { CloudTeamId = 7, Symbol = "EURUSD", Period = 60, TemplateFileName = "..\\x" } };

            // False and an empty templates folder: the escaping name is neither read nor copied.
            Assert.Empty(Dialogs(() => Assert.False(Mt4Services.CopyTemplateToM4(escaping, mt4))));
            Assert.Empty(Directory.GetFiles(Path.Combine(mt4, "templates")));

            // The template after a skipped one is the first file and the first pair of the list.
            File.WriteAllText(Path.Combine(Program.DefaultPath, "7", "next.tpl"), "GBPUSD");
            escaping.Add(new Analyze { CloudTeamId = 7, Symbol = "GBPUSD", Period = 240, TemplateFileName = "next.tpl" });
            Assert.Empty(Dialogs(() => Assert.True(Mt4Services.CopyTemplateToM4(escaping, mt4))));
            // No TemplateTMP1.tpl: numbering counts only the templates that were copied.
            Assert.Equal(new[] { "TemplateTMP.tpl" }, Directory.GetFiles(Path.Combine(mt4, "templates")).Select(Path.GetFileName));
            // The library's list also holds just the one pair, so the skipped analysis leaves no
            // entry.
            Assert.Equal(("GBPUSD", 240, 1), (Mt4.GetSymbol2(0), Mt4.GetPeriod2(0), Mt4.GetCountAnalysis()));
        }

        [DbFact]
        public void Main_without_arguments_keeps_the_20_newest_analyses_and_shows_the_newest()
        {
            Pts.LogIn("alice");
            // Newer than anything on the server, so the status bar's first poll brings nothing.
            var newest = DateTime.Now.AddDays(1);
            using (var context = new AppDbContext())
            {
                // Clears the local analyses, then adds S24 (the oldest) through S0 (the newest),
                // one minute apart. Only S0 gets a nonzero Status, the colour the bar must show.
                context.Analysis.RemoveRange(context.Analysis.ToList());
                context.Teams.Add(new Team { CloudTeamId = 1, Name = "local" });
                for (int i = 24; i >= 0; i--)
                {
                    context.Analysis.Add(new Analyze { Symbol = "S" + i, CreateDate = newest.AddMinutes(-i), Status = i == 0 ? -65536 : 0 });
                    context.SaveChanges(); // one by one: the Ids follow the dates
                }
            }
            // Stays three nulls if the bar is never read, which the final assertion would then
            // catch.
            var seen = new object[3];
            // After 60 s the bar is read and the form closed anyway, so a missed state fails the
            // test instead of hanging it.
            var deadline = DateTime.Now.AddSeconds(60);
            using (var watch = new Timer { Interval = 50 })
            {
                // Reads the bar once shown and polled (the poll sets 20 s and enables its timer again).
                watch.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    var poll = (Timer)form?.GetType().GetField("timer1", Private).GetValue(form);
                    if (form != null && (form.Visible && poll.Interval == 20000 && poll.Enabled || DateTime.Now > deadline))
                    {
                        // Takes the label's text, the picture box's colour and the form's colour,
                        // then closes the form so the run of Main can end.
                        seen = new object[] { ((Control)Field(form, "llLastAnalize")).Text, ((Control)Field(form, "pictureBox1")).BackColor.ToArgb(), form.BackColor.ToArgb() };
                        form.Close();
                    }
                };
                watch.Start();
                Assert.Empty(Dialogs(() => RunMain()));
            }
            // The label shows date, three spaces, time, three spaces and symbol, for example
            // "<date>   <HH:mm>   S0" for the newest analysis.
            Assert.Equal(new object[] { newest.ToShortDateString() + "   " + newest.ToString("HH:mm") + "   S0", -65536, Color.FromArgb(68, 151, 0).ToArgb() }, seen);
            // The tray icon sits in a private static field of Program; after the run it has the
            // two menu items and is hidden.
            var tray = (NotifyIcon)typeof(Program).GetField("trayIcon", Private).GetValue(null);
            Assert.Equal(new[] { "Show config", "Exit" }, tray.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            Assert.False(tray.Visible);
            using (var context = new AppDbContext())
                Assert.Equal(Enumerable.Range(0, 20).Select(i => "S" + i), context.Analysis.OrderByDescending(a => a.Id).Select(a => a.Symbol));
        }

        [DbFact]
        public void SettingsForm_saves_the_settings_the_program_path_and_the_teams()
        {
            Pts.LogIn("alice");
            int hidden = Pts.NewTeam("settings hidden"), shown = Pts.NewTeam("settings shown");
            using (var form = new SettingsForm())
            {
                // LoadTeams fills form.teams; the test uses the same index for clbTeams and
                // cbDefaultTeam.
                Assert.Empty(Dialogs(() => { form.LoadSettings(); form.LoadTeams(); }));
                int h = form.teams.FindIndex(t => t.TeamId == hidden), s = form.teams.FindIndex(t => t.TeamId == shown);
                form.clbTeams.SetItemChecked(h, false);
                form.clbTeams.SetItemChecked(s, true);
                form.cbDefaultTeam.SelectedIndex = s;
                // Index 1 is expected to save lang as "en".
                form.cbLang.SelectedIndex = 1;
                form.tbHotKey.Text = "Ctrl+Alt+K";
                Assert.Empty(Dialogs(() => Assert.True(form.SaveSettings())));
            }
            SettingsServices.Refresh();
            var set = SettingsServices.Settings;
            Assert.Equal(("local", "en", "Ctrl+Alt+K", shown), (set.Server, set.lang, set.HotKey, set.DefaultTeam));
            // Saving also writes the program's own path into a file named path under
            // Main.DefaultPath.
            Assert.Equal(Application.ExecutablePath, File.ReadAllText(Path.Combine(Main.DefaultPath, "path")));
            using (var context = new AppDbContext())
                Assert.Equal(2, context.Teams.Count(t => t.CloudTeamId == hidden || t.CloudTeamId == shown));
            var onServer = TeamUserApi.GetAllTeamsUser().ToDictionary(t => t.TeamId, t => t.ShowOnDesktop);
            // The check marks are sent to the server as each team's ShowOnDesktop.
            Assert.Equal((false, true), (onServer[hidden], onServer[shown]));
        }

        [DbFact]
        public void GetNewAnalisis_stores_the_new_analyses_and_returns_the_newest_once()
        {
            Pts.LogIn("carol");
            int team = Pts.NewTeam("poll");
            foreach (var symbol in new[] { "EURUSD", "GBPUSD" })
                Assert.True(AnalysisApi.Create(new AnalizeSendDto { TeamId = team, Symbol = symbol, Period = 60 }));
            using (var context = new AppDbContext())
            {
                // With the local table empty, both server analyses are new to the first poll.
                context.Analysis.RemoveRange(context.Analysis.ToList());
                context.SaveChanges();
                var poll = new AnalizeServices();
                // The first poll stores both and returns the newest, GBPUSD.
                Assert.Empty(Dialogs(() => Assert.Equal("GBPUSD", poll.GetNewAnalisis(context).Result.Symbol)));
                Assert.Equal(HttpStatusCode.OK, poll.HttpStatusCode);
                Assert.Equal(new[] { "EURUSD", "GBPUSD" }, context.Analysis.Where(a => a.CloudTeamId == team).OrderBy(a => a.Id).Select(a => a.Symbol));

                poll = new AnalizeServices();
                // A fresh AnalizeServices finds both already stored, returns null and still gets
                // 200.
                Assert.Empty(Dialogs(() => Assert.Null(poll.GetNewAnalisis(context).Result)));
                Assert.Equal(HttpStatusCode.OK, poll.HttpStatusCode);
            }
        }

        [DbFact]
        public void SendAnalysis_sends_screenshot_voice_note_and_template_and_removes_the_files()
        {
            Pts.LogIn("bob");
            int team = Pts.NewTeam("send");
            using (var context = new AppDbContext())
            {
                // The team must exist in the local database for the audio form to offer it in
                // cbTeam.
                context.Teams.Add(new Team { CloudTeamId = team, Name = "send" });
                context.SaveChanges();
            }
            var template = Temp(".tpl");
            File.WriteAllText(template, "<chart>");

            List<string> recording = null;
            // SendAnalysis is expected to open exactly one window, the AudioForm; the answer picks
            // the team, records, stops and sends.
            var opened = Dialogs(() => Main.SendAnalysis("EURUSD", 60, template, 0), f =>
            {
                if (!(f is AudioForm audio))
                    return;
                audio.cbTeam.SelectedIndex = audio.teams.FindIndex(t => t.CloudTeamId == team);
                // Half a second from the microphone; sending waits until the recording is stopped.
                recording = Pts.Answering(() =>
                {
                    audio.btnRecord.PerformClick();
                    // Waits half a second while still pumping messages, so the recording runs.
                    Pump(() => false, 500);
                    audio.btnStop.PerformClick();
                    // Send is enabled only once the stopped recording is ready.
                    Pump(() => audio.btnSend.Enabled);
                });
                audio.btnSend.PerformClick();
            });
            Assert.Equal(new[] { "AudioForm" }, opened);
            Assert.Empty(recording);
            var sent = Assert.Single(AnalysisApi.Get(null, team));
            Assert.Equal(("EURUSD", 60, ".jpg", ".mp3", ".tpl"), (sent.Symbol, sent.Period,
                Path.GetExtension(sent.ImageFileName), Path.GetExtension(sent.AudioFileName), Path.GetExtension(sent.TemplateFileName)));
            // The screenshot, the recording and its MP3 are removed after sending, and so is the
            // template file.
            Assert.All(new[] { ".jpg", ".wav", ".mp3" }, ext => Assert.False(File.Exists(Main.DefaultFilePath + ext)));
            Assert.False(File.Exists(template));
        }
    }
}
