/*
 * Returns one user's membership in a team: team details, the user's role, display and notification
 * settings, and a topic GUID string.
 */
namespace TeamAnalysis.Models
{
	public class TeamUserRes
	{
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string BrokerRestrictions { get; set; }
        public TeamVisibilityType TeamVisibility { get; set; }
        public UserRoleType UserRole { get; set; }
        /// <summary>
        /// These flags are non-nullable bools, so they are false when never set.
        /// </summary>
        public bool ShowOnDesktop { get; set; }
        public bool ShowOnMobile { get; set; }
        public bool SendNoification { get; set; }
        public string TopicGuid { get; set; }
    }
}
