/*
 * Keeps the local Teams table in line with a list of team memberships and sends that choice to the
 * server. Save removes local teams missing from the list and adds listed teams missing locally. It
 * commits only after TeamUserApi.SetNewUserTeams succeeds. The other methods stage single changes,
 * which Save(context) commits.
 */
using System.Linq;
using AnalysisApp.Entities;
using AnalysisApp.Models;
using System.Collections.Generic;
using AnalysisApp.WebApi;
using TeamAnalysis.Models;
using System.Windows.Forms;

namespace AnalysisApp.Repositories
{
    internal class TeamRepositories
    {
        public static List<Team> GetAllTeams(AppDbContext context)
        {
            // The given context is replaced by a new one, so unsaved changes in the caller's
            // context are not in the result; the new one is disposed after the read.
            using (context = new AppDbContext())
                return context.Teams.ToList();
        }

        /// <summary>
        /// Both Add overloads copy four fields into a fresh Team, so the source object is not
        /// attached to the context; nothing is written until SaveChanges.
        /// </summary>
        public static void Add(AppDbContext context, TeamUserRes teamDto)
        {
            var team = new Team()
            {
                CloudTeamId = teamDto.TeamId,
                Name = teamDto.TeamName,
                BrokerRestrictions = teamDto.BrokerRestrictions,
                Visibility = teamDto.TeamVisibility,
            };
            context.Teams.Add(team);
        }

        public static void Add(AppDbContext context, Team teamDto)
        {
            var team = new Team()
            {
                CloudTeamId = teamDto.CloudTeamId,
                Name = teamDto.Name,
                BrokerRestrictions = teamDto.BrokerRestrictions,
                Visibility = teamDto.Visibility,
            };
            context.Teams.Add(team);
        }

        public static void Delete(AppDbContext context, Team teamDto)
        {
            // Local covers tracked teams, including ones added but not yet saved; the second
            // lookup queries the database for a team not loaded yet.
            var item = context.Teams.Local.FirstOrDefault(r => r.CloudTeamId == teamDto.CloudTeamId);
            if (item != null)
                context.Teams.Remove(item);

            item = context.Teams.FirstOrDefault(r => r.CloudTeamId == teamDto.CloudTeamId);
            if (item != null)
                context.Teams.Remove(item);
        }

        public static bool Save(AppDbContext context, List<TeamUserRes> teams)
        {
            var currentTeam = context.Teams.ToList();
            // Example: with local teams 1 and 2 and a list of 2 and 3, team 1 is removed and team
            // 3 is added.
            for (int i = currentTeam.Count - 1; i >= 0; i--)
                if (!teams.Any(r => r.TeamId == currentTeam[i].CloudTeamId))
                    context.Teams.Remove(currentTeam[i]);

            foreach (var t in teams)
                if (!currentTeam.Any(r => r.CloudTeamId == t.TeamId))
                    Add(context, t);

            // When the server call fails, the staged removals and adds are not saved but stay in
            // the context, where a later SaveChanges would write them.
            if (!TeamUserApi.SetNewUserTeams(teams.Select(r=>new TeamUserReq()
            {
                TeamId = r.TeamId,
                ShowOnDesktop = r.ShowOnDesktop,
                ShowOnMobile = r.ShowOnMobile
            }).ToList()))
            {
                MessageBox.Show("Nie udało się przypisać użytkownika do wybranych teamów");
                return false;
            }
            context.SaveChanges();
            currentTeam = GetAllTeams(context);
            return true;
        }

        public static void Save(AppDbContext context)
        {
            context.SaveChanges();
        }
    }
}
