using TeamAnalysis.Models;

namespace AnalysisApp.Models
{
    /// <summary>
    /// A user's request to join a team, as the server sends it and takes it back with a new status.
    /// </summary>
    public class TeamUserRequestDto
    {
        public int Id { get; set; }
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string Nick { get; set; }
        public TeamUserRequestStatus Status { get; set; }
    }
}
