/*
 * Drives TeamsForm through its public controls and methods as logged-in users, then checks the
 * list views as pipe-joined row strings. Open logs a user in before building and showing the form;
 * Row and Rows flatten list items, and Select picks exactly one row by its leading columns. Team
 * names end with Pts.RunId, and each test looks them up by that full name. Multi-user tests
 * dispose each user's form before opening the next user's.
 */
using System.Linq;
using System.Windows.Forms;
using AnalysisApp.Views;
using TeamAnalysis.Models;
using Xunit;

namespace AnalysisApp.Tests
{
    /// <summary>
    /// Team administration: TeamsForm as the user drives it, through TeamApi, AdminTeamUserApi,
    /// TeamUserRequestsApi and TeamUserApi against the stand-in, with a second user where a job
    /// needs one.
    /// </summary>
    public class TeamsTests
    {
        /// <summary>
        /// Logging in comes before the constructor, so whatever the form loads when built or shown
        /// belongs to nick.
        /// </summary>
        static TeamsForm Open(string nick)
        {
            Pts.LogIn(nick);
            var form = new TeamsForm();
            form.Show();
            return form;
        }

        /// <summary>
        /// Joins every subitem's text with '|', first column included: subitems bob and Publikujący
        /// give "bob|Publikujący". An empty cell keeps its separator, which is why bob's team row
        /// ends with '|'.
        /// </summary>
        static string Row(ListViewItem item) =>
            string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

        static string[] Rows(ListView list) => list.Items.Cast<ListViewItem>().Select(Row).ToArray();

        /// <summary>
        /// Selects the one row that begins with the given columns.
        /// </summary>
        static void Select(ListView list, string columns)
        {
            // Both sides get a trailing '|', so a prefix matches whole columns only: "bob" selects
            // "bob|Gość" but not "bobby|Gość". Single throws when no row or more than one row
            // matches, failing the test.
            list.Items.Cast<ListViewItem>().Single(i => (Row(i) + "|").StartsWith(columns + "|")).Selected = true;
            // DoEvents processes pending messages, so anything the form does on a selection change
            // has happened before the caller goes on.
            Application.DoEvents();
        }

        [Fact]
        public void Settings_open_the_teams_and_a_new_team_is_added_then_edited()
        {
            Pts.LogIn("alice");
            // The teams button must open a TeamsForm, checked in the callback, and Answering's
            // result must be empty.
            using (var settings = new SettingsForm())
                Assert.Empty(Pts.Answering(() => settings.btnTeams.PerformClick(), f => Assert.IsType<TeamsForm>(f)));

            string name = "Nowy " + Pts.RunId, renamed = "Zmieniony " + Pts.RunId;
            using (var form = Open("alice"))
            {
                form.tbTeamName.Text = name;
                form.tbBroker.Text = "XTB";
                // Here the combo index equals the enum value, unlike the role combo below.
                form.cbVisibility.SelectedIndex = (int)TeamVisibilityType.Public;
                form.AddTeam();
                Assert.Contains(name + "|Właściciel|Publiczny|XTB", Rows(form.lvTeams));

                Select(form.lvTeams, name);
                form.tbTeamName.Text = renamed;
                form.cbVisibility.SelectedIndex = (int)TeamVisibilityType.Internal;
                // EditTeam works on the selected row, and Answering's result must be empty.
                Assert.Empty(Pts.Answering(() => form.EditTeam()));
                Assert.Contains(renamed + "|Właściciel|Wewnętrzny|XTB", Rows(form.lvTeams));
                // The old name must be gone, so the edit renamed the row instead of adding one.
                Assert.DoesNotContain(Rows(form.lvTeams), r => r.StartsWith(name));
            }
        }

        [Fact]
        public void A_member_added_by_nick_sees_the_team_until_removed()
        {
            Pts.LogIn("alice");
            // The expected name is the prefix passed to NewTeam plus RunId. alice is logged in
            // when NewTeam runs.
            string team = "Członkowie " + Pts.RunId;
            Pts.NewTeam("Członkowie");
            using (var form = Open("alice"))
            {
                Select(form.lvTeams, team);
                form.tbNick.Text = "bob";
                // The role combo index is the enum value minus one.
                form.cbRole.SelectedIndex = (int)UserRoleType.Publisher - 1;
                form.AddMember();
                Assert.Equal(new[] { "alice|Właściciel", "bob|Publikujący" }, Rows(form.lvMembers));
            }
            // bob sees the team with his role; the broker cell is empty, hence the trailing
            // separator.
            using (var form = Open("bob"))
                Assert.Contains(team + "|Publikujący|Prywatny|", Rows(form.lvTeams));

            using (var form = Open("alice"))
            {
                Select(form.lvTeams, team);
                Select(form.lvMembers, "bob");
                form.RemoveMember();
                Assert.Equal(new[] { "alice|Właściciel" }, Rows(form.lvMembers));
            }
        }

        [Fact]
        public void A_request_to_join_is_accepted_or_rejected_by_the_owner()
        {
            Pts.LogIn("alice");
            string team = "Publiczny " + Pts.RunId;
            Pts.NewTeam("Publiczny", TeamVisibilityType.Public);
            foreach (var nick in new[] { "bob", "carol" })
                using (var form = Open(nick))
                {
                    form.tbJoinTeam.Text = team;
                    // The only user Join is expected to return is alice.
                    Assert.Equal(new[] { "alice" }, form.Join().Select(u => u.Nick));
                    Assert.Contains(team + "|Oczekuje", Rows(form.lvMyRequests));
                }

            using (var form = Open("alice"))
            {
                Select(form.lvTeams, team);
                // Request rows begin with the team and then the requester's nick, so both columns
                // are needed to pick one request.
                Select(form.lvRequests, team + "|bob");
                form.Answer(TeamUserRequestStatus.Accepted);
                Select(form.lvRequests, team + "|carol");
                form.Answer(TeamUserRequestStatus.Rejected);
                Assert.Contains(team + "|bob|Zaakceptowane", Rows(form.lvRequests));
                Assert.Contains(team + "|carol|Odrzucone", Rows(form.lvRequests));
                // Only the accepted requester becomes a member, listed as Gość; carol is absent.
                Assert.Equal(new[] { "alice|Właściciel", "bob|Gość" }, Rows(form.lvMembers));
            }
        }

        [Fact]
        public void Refusals_show_the_servers_message_and_change_no_list()
        {
            using (var form = Open("alice"))
            {
                string taken = "Zajęty " + Pts.RunId;
                Pts.NewTeam("Zajęty");
                // The team was created after the form opened, so the list is reloaded before the
                // snapshot.
                form.LoadTeams();
                var before = Rows(form.lvTeams);
                form.tbTeamName.Text = taken;
                Assert.Equal(new[] { "Team o takiej nazwie już istnieje" }, Pts.Answering(form.AddTeam));
                Assert.Equal(before, Rows(form.lvTeams));

                form.tbJoinTeam.Text = "Nie ma takiego " + Pts.RunId;
                // A refused join returns null, and Answering's result must be exactly this one
                // text.
                Assert.Equal(new[] { "Nie znaleziono teamu o tej nazwie" }, Pts.Answering(() => Assert.Null(form.Join())));
            }
        }
    }
}
