/*
 * Holds one analysis submission: team, symbol, period, attached files, note, status fields,
 * scenario and a correction amount.
 */
using System.IO;

namespace TeamAnalysis.Models
{
    public class AnalizeSendDto
    {
        public int TeamId { get; set; }
        public string Symbol { get; set; }
        public int Period { get; set; }
        /// <summary>
        /// These are FileInfo objects, so they refer to local file paths rather than file content.
        /// </summary>
        public FileInfo TemplateFile { get; set; }
        public FileInfo ImageFile { get; set; }
        public FileInfo AudioFile { get; set; }
        public string Note { get; set; }
        public int Status { get; set; }
        public string Status2 { get; set; }
        public string Scenario { get; set; }
        public int CorrectionAmount { get; set; }
    }
}
