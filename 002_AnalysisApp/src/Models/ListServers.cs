using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace AnalysisApp.Models
{
    /// <summary>
    /// A server the user can pick in the settings: its id and its address.
    /// </summary>
    public class ListServers
    {
        public string id { get; set; }
        public string url { get; set; }

        /// <summary>
        /// Reads the list from ListServers.json beside the program.
        /// </summary>
        public static List<ListServers> GetListServers()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ListServers.json");
            return JsonConvert.DeserializeObject<SettingsJson>(File.ReadAllText(path)).ListServers;
        }
    }
}
