/*
 * Empty is 0, the value a UserRoleType field holds when never set.
 */
namespace TeamAnalysis.Models
{
    public enum UserRoleType
    {
        Empty,
        Owner,
        Publisher,
        Commentator,
        Guest
    }
}
