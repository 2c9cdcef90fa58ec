/*
 * Holds a list of ListServers entries as one JSON settings shape.
 */
using System.Collections.Generic;

namespace AnalysisApp.Models
{
    public class SettingsJson
    {
        public List<ListServers> ListServers { get; set; }
    }
}
