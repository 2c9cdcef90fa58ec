/*
 * Team settings: id, name, broker restrictions as free text, and a TeamVisibilityType.
 */
namespace TeamAnalysis.Models
{
    public class TeamReq
    {
        public int TeamId { get; set; }
        public string Name { get; set; }
        public string BrokerRestrictions { get; set; }
        public TeamVisibilityType Visibility { get; set; }
    }
}
