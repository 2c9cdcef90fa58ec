/*
 * Holds the user's settings as plain properties, which the forms read and change and
 * SettingsServices saves.
 */
using System;

namespace AnalysisApp.Models
{
    /// <summary>
    /// The user's settings, stored by SettingsServices as settings.json.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// The id of an entry in ListServers.json.
        /// </summary>
        public string Server { get; set; }
        public string lang { get; set; }
        public string Cookies { get; set; }
        public DateTime Cookies_Expires { get; set; }
        public string UserName { get; set; }
        public string Hash { get; set; }
        public int DefaultTeam { get; set; }
        public string HotKey { get; set; }
        /// <summary>
        /// Empty means no sound, "default" the default sound, and anything else a WAV file path.
        /// </summary>
        public string AudioNotification { get; set; }
        public int DefaultWidthXStart { get; set; }
        public int DecreaseTop { get; set; }
        public int DecreaseBottom { get; set; }
        public int DecreaseLeft { get; set; }
        public int DecreaseRight { get; set; }
    }
}
