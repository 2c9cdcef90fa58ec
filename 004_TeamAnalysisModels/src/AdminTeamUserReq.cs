/*
 * Pairs a team id and a user nick with a UserRoleType for that team.
 */
namespace TeamAnalysis.Models
{
    public class AdminTeamUserReq
    {
        public int TeamId { get; set; }
        public string Nick { get; set; }
        public UserRoleType UserRole { get; set; }
    }
}
