/*
 * Stores downloaded analyses in the local database, adding only those not already saved, keyed by
 * analysis id, creation date and nick. The repository keeps one context for its whole life, either
 * taken from the caller or created itself.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Windows.Forms;
using AnalysisApp.Entities;
using AnalysisApp.Models;
using TeamAnalysis.Models;
namespace AnalysisApp.Repositories
{
    public class AnalyzeRepositories
    {
        private readonly AppDbContext _context;

        /// <summary>
        /// A passed context is shared with the caller; with none, the repository creates its own.
        /// </summary>
        public AnalyzeRepositories(AppDbContext context = null)
        {
            if (context != null)
                _context = context;
            else _context = new AppDbContext();
        }

        public async Task<bool> Save(List<AnalyzeDto> analysis)
        {
            // True only when at least one row was added and the save succeeded; an empty list
            // gives false.
            bool ifNew = false;
            foreach(var dto in analysis)
            {
                // dodaj jeżeli nie istnieje taka historia w bazie lokalnej
                if (!await _context.Analysis.AnyAsync(r => r.AnalyzeId == dto.Id && r.CreateDate == dto.CreateDate && r.Nick == dto.Nick))
                {
                    // AnyAsync reads saved rows only, so two DTOs with the same key in one list
                    // are both added.
                    var analyze = new Entities.Analyze()
                    {
                        AnalyzeId = dto.Id,
                        AudioFileName = dto.AudioFileName,
                        CreateDate = dto.CreateDate,
                        ImageFileName = dto.ImageFileName,
                        Note = dto.Note,
                        Id = 0,
                        Period = dto.Period,
                        Symbol = dto.Symbol,
                        CloudTeamId = dto.TeamId,
                        TemplateFileName = dto.TemplateFileName,
                        Nick = dto.Nick,
                        Status = dto.Status,
                        Status2 = dto.Status2,
                        Scenario = dto.Scenario,
                        CorrectionAmount = dto.CorrectionAmount
                    };
                    _context.Analysis.Add(analyze);
                    ifNew = true;
                }
            }

            try
            {
                // All new rows are written in one SaveChangesAsync; on failure the error is shown,
                // false is returned and the added rows stay pending in the context.
                await _context.SaveChangesAsync();
                return ifNew;
            }
            catch (Exception e)
            {
                MessageBox.Show("Nie udało się pobrać nowych analiz.\r\nDetails:\r\n\r\n" + e.Message);
                return false;
            }
        }
    }
}
