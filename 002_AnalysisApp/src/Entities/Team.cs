using TeamAnalysis.Models;

namespace AnalysisApp.Entities
{
    /// <summary>
    /// A team the user belongs to, kept locally; CloudTeamId is the server's team id.
    /// </summary>
    public class Team
    {
        public int Id { get; set; }
        public int CloudTeamId { get; set; }
        public string Name { get; set; }
        public string BrokerRestrictions { get; set; }
        public TeamVisibilityType Visibility { get; set; }
    }
}
