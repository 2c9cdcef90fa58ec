using System;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AnalysisApp.Entities;
using AnalysisApp.Repositories;
using AnalysisApp.WebApi;
using TeamAnalysis.Models;

namespace AnalysisApp.Services
{
    /// <summary>
    /// Polls the server for analyses newer than the newest stored one and stores them.
    /// </summary>
    public class AnalizeServices
    {
        /// <summary>
        /// OK when the last fetch answered, 0 when it did not.
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; private set; }

        /// <summary>
        /// Returns the newest of the fetched analyses when at least one of them was new, else null.
        /// </summary>
        public async Task<AnalyzeDto> GetNewAnalisis(AppDbContext context)
        {
            DateTime? from = await context.Analysis.OrderByDescending(r => r.CreateDate).Select(r => (DateTime?)r.CreateDate).FirstOrDefaultAsync();
            var analysis = AnalysisApi.Get(from);
            if (analysis == null)
                return null;
            HttpStatusCode = HttpStatusCode.OK;
            if (!await new AnalyzeRepositories(context).Save(analysis))
                return null;
            return analysis.OrderByDescending(r => r.CreateDate).First();
        }
    }
}
