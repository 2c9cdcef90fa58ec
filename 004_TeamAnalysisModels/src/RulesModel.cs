/*
 * Groups three text values, policy, rules and company, all as strings.
 */
namespace TeamAnalysis.Models
{
    public class RulesModel
    {
        public string Policy { get; set; }
        public string Rules { get; set; }
        public string Company { get; set; }

    }
}
