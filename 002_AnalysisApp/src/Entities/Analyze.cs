using System;

namespace AnalysisApp.Entities
{
    /// <summary>
    /// An analysis downloaded from the server and kept in the local database; Id is the local key,
    /// AnalyzeId the server's.
    /// </summary>
    public class Analyze
    {
        public int Id { get; set; }
        public int AnalyzeId { get; set; }
        public string Nick { get; set; }
        public int CloudTeamId { get; set; }
        public string Symbol { get; set; }
        public int Period { get; set; }
        public DateTime CreateDate { get; set; }
        public string TemplateFileName { get; set; }
        public string ImageFileName { get; set; }
        public string AudioFileName { get; set; }
        public string Note { get; set; }
        public int Status { get; set; }
        public string Status2 { get; set; }
        public string Scenario { get; set; }
        public int CorrectionAmount { get; set; }
    }
}
