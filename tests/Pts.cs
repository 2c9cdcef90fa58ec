using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AnalysisApp.Services;
using AnalysisApp.WebApi;
using TeamAnalysis.Models;
using Xunit;

// The program keeps its session and settings in static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnalysisApp.Tests
{
    /// <summary>
    /// PTS.exe's own classes against the server stand-in (PTS_TEST_URL), the way the program joins
    /// them: the server picked from ListServers.json beside the program, the login of LogInForm.
    /// </summary>
    internal static class Pts
    {
        internal static readonly string Url = Environment.GetEnvironmentVariable("PTS_TEST_URL") ?? "http://127.0.0.1:5080";
        internal static readonly string RunId = Guid.NewGuid().ToString("N").Substring(0, 8);

        internal static void LogIn(string nick)
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ListServers.json"),
                "{\"ListServers\":[{\"id\":\"local\",\"url\":\"" + Url + "\"}]}");
            SettingsServices.Settings.Server = "local";
            using (var form = new LogInForm())
            {
                form.tbLogin.Text = nick;
                form.tbPassword.Text = nick + "1";
                Assert.Null(form.LogIn());
            }
        }

        /// <summary>
        /// Makes a team of the logged-in user (its Owner) and returns its id.
        /// </summary>
        internal static int NewTeam(string name, TeamVisibilityType visibility = TeamVisibilityType.Private)
        {
            name += " " + RunId;
            Assert.True(TeamApi.PostAddTeam(name, "", visibility));
            return TeamUserApi.GetAllTeamsUser().Single(t => t.TeamName == name).TeamId;
        }

        /// <summary>
        /// Runs call while a timer closes every modal window that opens (message boxes, dialogs),
        /// first handing it to answer; returns the texts the closed message boxes showed. Windows
        /// already open are left alone, so an answer can answer the windows its own clicks open.
        /// </summary>
        internal static List<string> Answering(Action call, Action<Form> answer = null)
        {
            var texts = new List<string>();
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && seen.Add(f)).ToList())
                    {
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                        if (text != null)
                            texts.Add(text.ToString());
                        answer?.Invoke(form);
                        if (!form.IsDisposed && form.Visible)
                            form.Close();
                    }
                };
                timer.Start();
                call();
            }
            return texts;
        }
    }

    /// <summary>
    /// A test that needs the local database: System.Data.SQLite's native part exists for x64
    /// only, so elsewhere the test is skipped with that reason.
    /// </summary>
    public sealed class DbFactAttribute : FactAttribute
    {
        public DbFactAttribute()
        {
            if (RuntimeInformation.OSArchitecture != Architecture.X64)
                Skip = "needs the local database: SQLite.Interop exists for x64 only, this is " + RuntimeInformation.OSArchitecture;
        }
    }
}
