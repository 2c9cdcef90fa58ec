/*
 * Links a user id to a team id, with optional display and notification flags.
 */
namespace TeamAnalysis.Models
{
	public class TeamUserReq
	{
        public string UserId { get; set; }
        public int TeamId { get; set; }

        /// <summary>
        /// Each flag is nullable and can be left null, unlike the plain bools in TeamUserRes.
        /// </summary>
        public bool? ShowOnDesktop { get; set; }
        public bool? ShowOnMobile { get; set; }
        public bool? SendNoification { get; set; }
    }
}
