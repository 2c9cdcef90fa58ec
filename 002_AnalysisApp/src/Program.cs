/*
 * Entry point of a Windows Forms program. It starts the auto-updater, points the API client at the
 * server chosen in saved settings, and stops at once unless a login check passes. The number of
 * command-line arguments picks the mode: three sends one analysis, four opens the analysis form,
 * five runs automatic sending, and any other count runs the interactive tray application.
 * Interactive mode prepares a local data folder and database, trims stored analyses to the newest
 * twenty, settles the UI language, then runs the main form with a tray icon. A marker file written
 * after a database failure makes the next interactive start delete and recreate the database.
 */
using AnalysisApp.Entities;
using AnalysisApp.Models;
using AnalysisApp.Properties;
using AnalysisApp.Services;
using AutoUpdaterDotNET;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace AnalysisApp
{
    static class Program
    {
        public static readonly string DefaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ProfitableTrading");
        public static readonly string AutoUpdaterUrl = "https://analysis-server.example/downloads/pts.xml";
        private static NotifyIcon trayIcon;

        /// <summary>
        /// Empty when no server is configured. A configured id missing from the server list falls
        /// back to the default address, and a match returns that entry's url.
        /// </summary>
        public static string Url
        {
            get
            {
                if (string.IsNullOrEmpty(SettingsServices.Settings.Server))
                {
                    return "";
                }
                else
                {
                    ListServers server = ListServers.GetListServers().FirstOrDefault(r => r.id == SettingsServices.Settings.Server);
                    if (server == null)
                    {
                        return "https://analysis-server.example";
                    }
                    else
                    {
                        return server.url;
                    }
                }
            }
        }
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The exit handler is registered before Start, so an exit request raised by the
            // updater is handled.
            AutoUpdater.ApplicationExitEvent += new AutoUpdater.ApplicationExitEventHandler(AutoUpdater_ApplicationExitEvent);
            AutoUpdater.Start(AutoUpdaterUrl);
            TeamAnalysis.Client.BaseClient.SetUrl(Url);
            // A failed login check ends the program in every mode, before any arguments are looked
            // at.
            if (!AuthServices.CheckIfLoggedIn())
            {
                return;
            }
            if (args.Length == 3)
            {
                try
                {
                    // args[1] must parse as an int. A non-numeric value throws and is caught
                    // below, showing the same error box as a failure inside SendAnalysis. The last
                    // argument is always 0 here.
                    AnalysisApp.Main.SendAnalysis(args[0], int.Parse(args[1]), args[2], 0);
                }
                catch (Exception)
                {
                    MessageBox.Show("Błąd uruchomienia biblioteki PTS. Skontaktuj się z producentem oprogramowania.", "ERROR 4");
                }
            }
            else if (args.Length == 4)
            {
                Application.Run(new AnalisisForm(args[3]));
            }
            else if (args.Length == 5)
            {
                // args[2] and args[4] are parsed as ints. The other three are passed through as
                // strings.
                AnalysisApp.Main.AutoSendAnalysis(args[0], args[1], int.Parse(args[2]), args[3], int.Parse(args[4]));
            }
            else
            {
                if (!Directory.Exists(DefaultPath))
                {
                    Directory.CreateDirectory(DefaultPath);
                }
                string dbPath = Path.Combine(DefaultPath, "forexanalysis.db");
                string path = Path.Combine(DefaultPath, "delete.txt");
                // The marker is created by the catch block below. Finding it deletes both the
                // marker and the database file, so the database is created afresh just after.
                if (File.Exists(path))
                {
                    File.Delete(path);
                    File.Delete(dbPath);
                }
                AppDbContext appDbContext = new AppDbContext();
                if (!appDbContext.Database.Exists())
                {
                    appDbContext.Database.Create();
                }

                // clear analysis database if too much
                try
                {
                    List<Analyze> latestAnalysis = appDbContext.Analysis
                        .OrderByDescending(u => u.Id)
                        .Take(20)
                        .ToList();

                    // Takes the twenty highest Ids. When twenty exist, index 19 is the oldest
                    // kept, and every lower Id is removed. With Ids 1..50, for example, 50..31 are
                    // kept and 1..30 are deleted. With fewer than twenty, nothing is removed.
                    if (latestAnalysis != null && latestAnalysis.Count > 19)
                    {

                        int oldestKeptId = latestAnalysis[19].Id;
                        List<Analyze> records = appDbContext.Analysis.Where(x => x.Id < oldestKeptId).ToList();
                        appDbContext.Analysis.RemoveRange(records);
                        appDbContext.SaveChanges();
                    }


                    List<Analyze> allAnalysis = appDbContext.Analysis.ToList();
                }
                catch (Exception)
                {
                    MessageBox.Show("Program musi zostać uruchomiony ponownie.");
                    // Creates an empty marker file and closes its handle at once, so the next
                    // start resets the database.
                    File.AppendText(path).Dispose();
                    return;
                }

                TrayIcon();

                // With no saved language, the setting becomes pl or en from the OS UI culture.
                // This branch does not change the thread culture, so the choice only applies on a
                // later start.
                if (string.IsNullOrEmpty(SettingsServices.Settings.lang))
                {
                    if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "pl")
                    {
                        SettingsServices.Settings.lang = "pl";
                    }
                    else
                    {
                        SettingsServices.Settings.lang = "en";
                    }
                }
                else if (SettingsServices.Settings.lang == "pl")
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl");
                }
                else
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                }
                Application.Run(new MainForm());
                // Hides the tray icon once the main form closes, so it does not stay in the tray
                // after exit.
                trayIcon.Visible = false;
            }
        }

        private static void TrayIcon()
        {
            // The context menu and a double-click both open the settings dialog. The icon is kept
            // in a static field so that Exit and Main can hide it later.
            NotifyIcon notifyIcon = new NotifyIcon();

            notifyIcon.Icon = Resources.TeamAnalysis;

            notifyIcon.ContextMenu = new ContextMenu(new MenuItem[]
            {
                new MenuItem("Show config", new EventHandler(ShowServerSettings)),
                new MenuItem("Exit", new EventHandler(Exit))
            });
            notifyIcon.Visible = true;
            trayIcon = notifyIcon;
            trayIcon.DoubleClick += ShowServerSettings;
        }
        private static void Exit(object sender, EventArgs e)
        {
            // The icon is hidden before exiting, so it is not left behind in the tray.
            trayIcon.Visible = false;
            Application.Exit();
        }
        private static void ShowServerSettings(object sender, EventArgs e)
        {
            SettingsForm settingsForm = new SettingsForm();
            settingsForm.ShowDialog();
        }

        private static void AutoUpdater_ApplicationExitEvent()
        {
            // Blocks the calling thread for five seconds, then exits the application.
            Thread.Sleep(5000);
            Application.Exit();
        }
    }
}
