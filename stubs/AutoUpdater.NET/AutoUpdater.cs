// Stand-in for the Autoupdater.NET.Official package (not served here): only Start and
// ApplicationExitEvent, which the program uses. Start reads the update feed (an XML "appcast":
// <item><version>1.2.3.4</version><url>installer</url></item>) in the background. When the feed
// cannot be read or offers no newer version than the running program, nothing happens. Otherwise
// it downloads the installer to the temp folder, starts it and raises ApplicationExitEvent. No
// dialogs.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public delegate void ApplicationExitEventHandler();

        public static event ApplicationExitEventHandler ApplicationExitEvent;

        public static void Start(string appCast)
        {
            var context = SynchronizationContext.Current;
            var current = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    using (var web = new WebClient())
                    {
                        var item = XDocument.Parse(web.DownloadString(appCast)).Root;
                        if (new Version((string)item.Element("version")) <= current)
                            return;
                        var url = new Uri(new Uri(appCast), (string)item.Element("url"));
                        var file = Path.Combine(Path.GetTempPath(), Path.GetFileName(url.LocalPath));
                        web.DownloadFile(url, file);
                        Process.Start(file);
                    }
                }
                catch (Exception)
                {
                    return;
                }
                if (context != null)
                    context.Post(s => ApplicationExitEvent?.Invoke(), null);
                else
                    ApplicationExitEvent?.Invoke();
            });
        }
    }
}
