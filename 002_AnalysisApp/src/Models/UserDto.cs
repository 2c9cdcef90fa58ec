using TeamAnalysis.Models;

namespace AnalysisApp.Models
{
    /// <summary>
    /// A member of a team as the server lists it; TeamUserId identifies the membership.
    /// </summary>
    public class UserDto
    {
        public int TeamUserId { get; set; }
        public string Nick { get; set; }
        public UserRoleType UserRole { get; set; }
    }
}
