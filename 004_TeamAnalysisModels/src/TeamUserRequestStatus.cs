/*
 * Three states for a team user request, with Awaiting as 0, the default.
 */
namespace TeamAnalysis.Models
{
    public enum TeamUserRequestStatus
    {
        Awaiting,
        Accepted,
        Rejected
    }
}
