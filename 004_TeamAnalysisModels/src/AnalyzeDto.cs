/*
 * Describes an analysis with its id, author nick and creation time, keeping attached files as name
 * strings instead of AnalizeSendDto's FileInfo objects.
 */
using System;

namespace TeamAnalysis.Models
{
    public class AnalyzeDto
    {
        public int Id { get; set; }
        public string Nick { get; set; }
        public int TeamId { get; set; }
        public string Symbol { get; set; }
        public int Period { get; set; }
        public DateTime CreateDate { get; set; }
        public string TemplateFileName { get; set; }
        public string ImageFileName { get; set; }
        public string AudioFileName { get; set; }
        public string Note { get; set; }

        /// <summary>
        /// Status is an int and Status2 a string, and neither is tied to an enum here.
        /// </summary>
        public int Status { get; set; }
        public string Status2 { get; set; }
        public string Scenario { get; set; }
        public int CorrectionAmount { get; set; }
    }
}
