/*
 * Lets the user manage teams through several API classes: their own teams, the members of the
 * selected team, their own join requests and the requests sent to their teams. Each of these is
 * shown in a ListView whose rows keep the DTO in Tag. Load fills the team and request lists, and
 * selecting a team copies its fields into the edit boxes and loads its members. Each action calls
 * an API method and reloads the affected lists only when the call reports success, so on failure
 * the views stay as they were. Enum values are shown in Polish by indexing the static name arrays
 * with the value.
 */
using AnalysisApp.Models;
using AnalysisApp.WebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TeamAnalysis.Models;

namespace AnalysisApp.Views
{
  /// <summary>
  /// The user's teams, their members and the requests to join teams. The API classes show their
  /// own messages and return null or false on failure.
  /// </summary>
  public class TeamsForm : Form
  {
    // Polish names of UserRoleType, TeamVisibilityType and TeamUserRequestStatus, by value.
    private static readonly string[] roles = { "", "Właściciel", "Publikujący", "Komentujący", "Gość" };
    /// <summary>
    /// This array is indexed both by TeamVisibilityType value and by cbVisibility's index, so its
    /// order also fixes the values the combo sends to TeamApi.
    /// </summary>
    private static readonly string[] visibilities = { "Prywatny", "Wewnętrzny", "Publiczny" };
    /// <summary>
    /// LoadRequests indexes this by (int)TeamUserRequestStatus, and a status of 3 or more would
    /// throw IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] statuses = { "Oczekuje", "Zaakceptowane", "Odrzucone" };

    public TeamsForm()
    {
      InitializeComponent();
      cbVisibility.Items.AddRange(visibilities);
      cbVisibility.SelectedIndex = 0;
      // The empty name at index 0 is left out, so combo index i stands for role i + 1. For
      // example, "Publikujący" at index 1 is UserRoleType 2, which AddMember restores by adding 1.
      cbRole.Items.AddRange(roles.Skip(1).ToArray());
      cbRole.SelectedIndex = 0;
    }

    private void TeamsForm_Load(object sender, EventArgs e)
    {
      LoadTeams();
      LoadRequests();
    }

    /// <summary>
    /// With MultiSelect off there is at most one selected item, and its Tag is the TeamUserRes that
    /// LoadTeams stored. The property is null when nothing is selected.
    /// </summary>
    internal TeamUserRes SelectedTeam => lvTeams.SelectedItems.Count > 0 ? (TeamUserRes)lvTeams.SelectedItems[0].Tag : null;

    /// <summary>
    /// Rebuilds a list view from scratch, one row per element, keeping the element in Tag for later
    /// actions. A null list, which the API classes return on failure, leaves the view empty.
    /// </summary>
    private static void Fill<T>(ListView listView, List<T> list, Func<T, string[]> columns)
    {
      listView.Items.Clear();
      if (list != null)
        foreach (var item in list)
          listView.Items.Add(new ListViewItem(columns(item)) { Tag = item });
    }

    internal void LoadTeams()
    {
      Fill(lvTeams, TeamUserApi.GetAllTeamsUser(), t => new[] { t.TeamName, roles[(int)t.UserRole], visibilities[(int)t.TeamVisibility], t.BrokerRestrictions });
      // Refilling drops the team selection, so the member list of the previous team is cleared
      // too.
      lvMembers.Items.Clear();
    }

    internal void LoadMembers()
    {
      lvMembers.Items.Clear();
      if (SelectedTeam != null)
        Fill(lvMembers, AdminTeamUserApi.GetUserInTeam(SelectedTeam.TeamId), u => new[] { u.Nick, roles[(int)u.UserRole] });
    }

    internal void LoadRequests()
    {
      Fill(lvMyRequests, TeamUserRequestsApi.GetMy(), r => new[] { r.TeamName, statuses[(int)r.Status] });
      Fill(lvRequests, TeamUserRequestsApi.Get(), r => new[] { r.TeamName, r.Nick, statuses[(int)r.Status] });
    }

    internal void AddTeam()
    {
      if (TeamApi.PostAddTeam(tbTeamName.Text, tbBroker.Text, (TeamVisibilityType)cbVisibility.SelectedIndex))
        LoadTeams();
    }

    internal void EditTeam()
    {
      var team = SelectedTeam;
      // The name, broker text and visibility come from the edit boxes, which selecting a team
      // fills with its current values.
      if (team != null && TeamApi.PutEditTeam(new TeamReq { TeamId = team.TeamId, Name = tbTeamName.Text, BrokerRestrictions = tbBroker.Text, Visibility = (TeamVisibilityType)cbVisibility.SelectedIndex }))
        LoadTeams();
    }

    internal void AddMember()
    {
      var team = SelectedTeam;
      // AddUser gives null on failure, so the members are reloaded only when it returns an object.
      if (team != null && AdminTeamUserApi.AddUser(new AdminTeamUserReq { TeamId = team.TeamId, Nick = tbNick.Text, UserRole = (UserRoleType)(cbRole.SelectedIndex + 1) }) != null)
        LoadMembers();
    }

    internal void RemoveMember()
    {
      // The Tag here is the UserDto that LoadMembers stored.
      if (lvMembers.SelectedItems.Count > 0 && AdminTeamUserApi.DeleteUserInTeam((UserDto)lvMembers.SelectedItems[0].Tag))
        LoadMembers();
    }

    /// <summary>
    /// Asks to join the team of the given name; returns the team's owners, null on failure.
    /// </summary>
    internal List<UserDto> Join()
    {
      var owners = TeamUserRequestsApi.Add(tbJoinTeam.Text);
      if (owners != null)
        LoadRequests();
      return owners;
    }

    /// <summary>
    /// Accepts or rejects the chosen request to one of the user's teams.
    /// </summary>
    internal void Answer(TeamUserRequestStatus status)
    {
      if (lvRequests.SelectedItems.Count == 0)
        return;
      var request = (TeamUserRequestDto)lvRequests.SelectedItems[0].Tag;
      // The status is written onto the request object from Tag, and that same object is what Edit
      // sends.
      request.Status = status;
      if (!TeamUserRequestsApi.Edit(request))
        return;
      LoadRequests();
      // Members are reloaded as well, since an accepted request can change the selected team's
      // members. With no team selected this only clears the list.
      LoadMembers();
    }

    private void lvTeams_SelectedIndexChanged(object sender, EventArgs e)
    {
      var team = SelectedTeam;
      if (team == null)
        return;
      tbTeamName.Text = team.TeamName;
      tbBroker.Text = team.BrokerRestrictions;
      // This relies on the combo index matching the enum value, as set up in the constructor.
      cbVisibility.SelectedIndex = (int)team.TeamVisibility;
      LoadMembers();
    }

    private void btnAddTeam_Click(object sender, EventArgs e) => AddTeam();

    private void btnEditTeam_Click(object sender, EventArgs e) => EditTeam();

    private void btnAddMember_Click(object sender, EventArgs e) => AddMember();

    private void btnRemoveMember_Click(object sender, EventArgs e) => RemoveMember();

    private void btnAccept_Click(object sender, EventArgs e) => Answer(TeamUserRequestStatus.Accepted);

    private void btnReject_Click(object sender, EventArgs e) => Answer(TeamUserRequestStatus.Rejected);

    private void btnJoin_Click(object sender, EventArgs e)
    {
      var owners = Join();
      // The owners' nicks are listed one per line under the message.
      if (owners != null)
        MessageBox.Show("Zgłoszenie zostało wysłane do właścicieli zespołu:\r\n" + string.Join("\r\n", owners.Select(r => r.Nick)), "Dołączenie do zespołu");
    }

    private void InitializeComponent()
    {
      this.lblTeams = new System.Windows.Forms.Label();
      this.lvTeams = new System.Windows.Forms.ListView();
      this.chTeams1 = new System.Windows.Forms.ColumnHeader();
      this.chTeams2 = new System.Windows.Forms.ColumnHeader();
      this.chTeams3 = new System.Windows.Forms.ColumnHeader();
      this.chTeams4 = new System.Windows.Forms.ColumnHeader();
      this.lblTeamName = new System.Windows.Forms.Label();
      this.tbTeamName = new System.Windows.Forms.TextBox();
      this.lblBroker = new System.Windows.Forms.Label();
      this.tbBroker = new System.Windows.Forms.TextBox();
      this.lblVisibility = new System.Windows.Forms.Label();
      this.cbVisibility = new System.Windows.Forms.ComboBox();
      this.btnAddTeam = new System.Windows.Forms.Button();
      this.btnEditTeam = new System.Windows.Forms.Button();
      this.lblJoin = new System.Windows.Forms.Label();
      this.tbJoinTeam = new System.Windows.Forms.TextBox();
      this.btnJoin = new System.Windows.Forms.Button();
      this.lblMyRequests = new System.Windows.Forms.Label();
      this.lvMyRequests = new System.Windows.Forms.ListView();
      this.chMyRequests1 = new System.Windows.Forms.ColumnHeader();
      this.chMyRequests2 = new System.Windows.Forms.ColumnHeader();
      this.lblMembers = new System.Windows.Forms.Label();
      this.lvMembers = new System.Windows.Forms.ListView();
      this.chMembers1 = new System.Windows.Forms.ColumnHeader();
      this.chMembers2 = new System.Windows.Forms.ColumnHeader();
      this.lblNick = new System.Windows.Forms.Label();
      this.tbNick = new System.Windows.Forms.TextBox();
      this.lblRole = new System.Windows.Forms.Label();
      this.cbRole = new System.Windows.Forms.ComboBox();
      this.btnAddMember = new System.Windows.Forms.Button();
      this.btnRemoveMember = new System.Windows.Forms.Button();
      this.lblRequests = new System.Windows.Forms.Label();
      this.lvRequests = new System.Windows.Forms.ListView();
      this.chRequests1 = new System.Windows.Forms.ColumnHeader();
      this.chRequests2 = new System.Windows.Forms.ColumnHeader();
      this.chRequests3 = new System.Windows.Forms.ColumnHeader();
      this.btnAccept = new System.Windows.Forms.Button();
      this.btnReject = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblTeams
      // 
      this.lblTeams.AutoSize = true;
      this.lblTeams.Location = new System.Drawing.Point(12, 9);
      this.lblTeams.Name = "lblTeams";
      this.lblTeams.Text = "Twoje zespoły";
      // 
      // lvTeams
      // 
      this.lvTeams.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chTeams1, this.chTeams2, this.chTeams3, this.chTeams4 });
      this.lvTeams.FullRowSelect = true;
      this.lvTeams.HideSelection = false;
      this.lvTeams.Location = new System.Drawing.Point(12, 27);
      this.lvTeams.MultiSelect = false;
      this.lvTeams.Name = "lvTeams";
      this.lvTeams.Size = new System.Drawing.Size(370, 150);
      this.lvTeams.View = System.Windows.Forms.View.Details;
      this.lvTeams.TabIndex = 0;
      this.lvTeams.SelectedIndexChanged += new System.EventHandler(this.lvTeams_SelectedIndexChanged);
      // 
      // chTeams1
      // 
      this.chTeams1.Text = "Nazwa";
      this.chTeams1.Width = 90;
      // 
      // chTeams2
      // 
      this.chTeams2.Text = "Rola";
      this.chTeams2.Width = 90;
      // 
      // chTeams3
      // 
      this.chTeams3.Text = "Widoczność";
      this.chTeams3.Width = 90;
      // 
      // chTeams4
      // 
      this.chTeams4.Text = "Ograniczenia brokera";
      this.chTeams4.Width = 90;
      // 
      // lblTeamName
      // 
      this.lblTeamName.AutoSize = true;
      this.lblTeamName.Location = new System.Drawing.Point(12, 188);
      this.lblTeamName.Name = "lblTeamName";
      this.lblTeamName.Text = "Nazwa";
      // 
      // tbTeamName
      // 
      this.tbTeamName.Location = new System.Drawing.Point(142, 185);
      this.tbTeamName.Name = "tbTeamName";
      this.tbTeamName.Size = new System.Drawing.Size(240, 20);
      this.tbTeamName.TabIndex = 1;
      // 
      // lblBroker
      // 
      this.lblBroker.AutoSize = true;
      this.lblBroker.Location = new System.Drawing.Point(12, 214);
      this.lblBroker.Name = "lblBroker";
      this.lblBroker.Text = "Ograniczenia brokera";
      // 
      // tbBroker
      // 
      this.tbBroker.Location = new System.Drawing.Point(142, 211);
      this.tbBroker.Name = "tbBroker";
      this.tbBroker.Size = new System.Drawing.Size(240, 20);
      this.tbBroker.TabIndex = 2;
      // 
      // lblVisibility
      // 
      this.lblVisibility.AutoSize = true;
      this.lblVisibility.Location = new System.Drawing.Point(12, 240);
      this.lblVisibility.Name = "lblVisibility";
      this.lblVisibility.Text = "Widoczność";
      // 
      // cbVisibility
      // 
      this.cbVisibility.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbVisibility.Location = new System.Drawing.Point(142, 237);
      this.cbVisibility.Name = "cbVisibility";
      this.cbVisibility.Size = new System.Drawing.Size(240, 21);
      this.cbVisibility.TabIndex = 3;
      // 
      // btnAddTeam
      // 
      this.btnAddTeam.Location = new System.Drawing.Point(136, 264);
      this.btnAddTeam.Name = "btnAddTeam";
      this.btnAddTeam.Size = new System.Drawing.Size(120, 23);
      this.btnAddTeam.Text = "Dodaj zespół";
      this.btnAddTeam.TabIndex = 4;
      this.btnAddTeam.Click += new System.EventHandler(this.btnAddTeam_Click);
      // 
      // btnEditTeam
      // 
      this.btnEditTeam.Location = new System.Drawing.Point(262, 264);
      this.btnEditTeam.Name = "btnEditTeam";
      this.btnEditTeam.Size = new System.Drawing.Size(120, 23);
      this.btnEditTeam.Text = "Zmień wybrany";
      this.btnEditTeam.TabIndex = 5;
      this.btnEditTeam.Click += new System.EventHandler(this.btnEditTeam_Click);
      // 
      // lblJoin
      // 
      this.lblJoin.AutoSize = true;
      this.lblJoin.Location = new System.Drawing.Point(12, 304);
      this.lblJoin.Name = "lblJoin";
      this.lblJoin.Text = "Dołącz do zespołu o nazwie";
      // 
      // tbJoinTeam
      // 
      this.tbJoinTeam.Location = new System.Drawing.Point(12, 322);
      this.tbJoinTeam.Name = "tbJoinTeam";
      this.tbJoinTeam.Size = new System.Drawing.Size(240, 20);
      this.tbJoinTeam.TabIndex = 6;
      // 
      // btnJoin
      // 
      this.btnJoin.Location = new System.Drawing.Point(262, 320);
      this.btnJoin.Name = "btnJoin";
      this.btnJoin.Size = new System.Drawing.Size(120, 23);
      this.btnJoin.Text = "Poproś o dołączenie";
      this.btnJoin.TabIndex = 7;
      this.btnJoin.Click += new System.EventHandler(this.btnJoin_Click);
      // 
      // lblMyRequests
      // 
      this.lblMyRequests.AutoSize = true;
      this.lblMyRequests.Location = new System.Drawing.Point(12, 352);
      this.lblMyRequests.Name = "lblMyRequests";
      this.lblMyRequests.Text = "Twoje zgłoszenia";
      // 
      // lvMyRequests
      // 
      this.lvMyRequests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chMyRequests1, this.chMyRequests2 });
      this.lvMyRequests.FullRowSelect = true;
      this.lvMyRequests.HideSelection = false;
      this.lvMyRequests.Location = new System.Drawing.Point(12, 370);
      this.lvMyRequests.MultiSelect = false;
      this.lvMyRequests.Name = "lvMyRequests";
      this.lvMyRequests.Size = new System.Drawing.Size(370, 130);
      this.lvMyRequests.View = System.Windows.Forms.View.Details;
      this.lvMyRequests.TabIndex = 8;
      // 
      // chMyRequests1
      // 
      this.chMyRequests1.Text = "Zespół";
      this.chMyRequests1.Width = 180;
      // 
      // chMyRequests2
      // 
      this.chMyRequests2.Text = "Status";
      this.chMyRequests2.Width = 180;
      // 
      // lblMembers
      // 
      this.lblMembers.AutoSize = true;
      this.lblMembers.Location = new System.Drawing.Point(400, 9);
      this.lblMembers.Name = "lblMembers";
      this.lblMembers.Text = "Członkowie wybranego zespołu";
      // 
      // lvMembers
      // 
      this.lvMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chMembers1, this.chMembers2 });
      this.lvMembers.FullRowSelect = true;
      this.lvMembers.HideSelection = false;
      this.lvMembers.Location = new System.Drawing.Point(400, 27);
      this.lvMembers.MultiSelect = false;
      this.lvMembers.Name = "lvMembers";
      this.lvMembers.Size = new System.Drawing.Size(370, 150);
      this.lvMembers.View = System.Windows.Forms.View.Details;
      this.lvMembers.TabIndex = 9;
      // 
      // chMembers1
      // 
      this.chMembers1.Text = "Nick";
      this.chMembers1.Width = 180;
      // 
      // chMembers2
      // 
      this.chMembers2.Text = "Rola";
      this.chMembers2.Width = 180;
      // 
      // lblNick
      // 
      this.lblNick.AutoSize = true;
      this.lblNick.Location = new System.Drawing.Point(400, 188);
      this.lblNick.Name = "lblNick";
      this.lblNick.Text = "Nick";
      // 
      // tbNick
      // 
      this.tbNick.Location = new System.Drawing.Point(530, 185);
      this.tbNick.Name = "tbNick";
      this.tbNick.Size = new System.Drawing.Size(240, 20);
      this.tbNick.TabIndex = 10;
      // 
      // lblRole
      // 
      this.lblRole.AutoSize = true;
      this.lblRole.Location = new System.Drawing.Point(400, 214);
      this.lblRole.Name = "lblRole";
      this.lblRole.Text = "Rola";
      // 
      // cbRole
      // 
      this.cbRole.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbRole.Location = new System.Drawing.Point(530, 211);
      this.cbRole.Name = "cbRole";
      this.cbRole.Size = new System.Drawing.Size(240, 21);
      this.cbRole.TabIndex = 11;
      // 
      // btnAddMember
      // 
      this.btnAddMember.Location = new System.Drawing.Point(524, 238);
      this.btnAddMember.Name = "btnAddMember";
      this.btnAddMember.Size = new System.Drawing.Size(120, 23);
      this.btnAddMember.Text = "Dodaj członka";
      this.btnAddMember.TabIndex = 12;
      this.btnAddMember.Click += new System.EventHandler(this.btnAddMember_Click);
      // 
      // btnRemoveMember
      // 
      this.btnRemoveMember.Location = new System.Drawing.Point(650, 238);
      this.btnRemoveMember.Name = "btnRemoveMember";
      this.btnRemoveMember.Size = new System.Drawing.Size(120, 23);
      this.btnRemoveMember.Text = "Usuń wybranego";
      this.btnRemoveMember.TabIndex = 13;
      this.btnRemoveMember.Click += new System.EventHandler(this.btnRemoveMember_Click);
      // 
      // lblRequests
      // 
      this.lblRequests.AutoSize = true;
      this.lblRequests.Location = new System.Drawing.Point(400, 304);
      this.lblRequests.Name = "lblRequests";
      this.lblRequests.Text = "Zgłoszenia do Twoich zespołów";
      // 
      // lvRequests
      // 
      this.lvRequests.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chRequests1, this.chRequests2, this.chRequests3 });
      this.lvRequests.FullRowSelect = true;
      this.lvRequests.HideSelection = false;
      this.lvRequests.Location = new System.Drawing.Point(400, 322);
      this.lvRequests.MultiSelect = false;
      this.lvRequests.Name = "lvRequests";
      this.lvRequests.Size = new System.Drawing.Size(370, 148);
      this.lvRequests.View = System.Windows.Forms.View.Details;
      this.lvRequests.TabIndex = 14;
      // 
      // chRequests1
      // 
      this.chRequests1.Text = "Zespół";
      this.chRequests1.Width = 120;
      // 
      // chRequests2
      // 
      this.chRequests2.Text = "Nick";
      this.chRequests2.Width = 120;
      // 
      // chRequests3
      // 
      this.chRequests3.Text = "Status";
      this.chRequests3.Width = 120;
      // 
      // btnAccept
      // 
      this.btnAccept.Location = new System.Drawing.Point(524, 477);
      this.btnAccept.Name = "btnAccept";
      this.btnAccept.Size = new System.Drawing.Size(120, 23);
      this.btnAccept.Text = "Akceptuj";
      this.btnAccept.TabIndex = 15;
      this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
      // 
      // btnReject
      // 
      this.btnReject.Location = new System.Drawing.Point(650, 477);
      this.btnReject.Name = "btnReject";
      this.btnReject.Size = new System.Drawing.Size(120, 23);
      this.btnReject.Text = "Odrzuć";
      this.btnReject.TabIndex = 16;
      this.btnReject.Click += new System.EventHandler(this.btnReject_Click);
      // 
      // TeamsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(782, 512);
      this.Controls.Add(this.lblTeams);
      this.Controls.Add(this.lvTeams);
      this.Controls.Add(this.lblTeamName);
      this.Controls.Add(this.tbTeamName);
      this.Controls.Add(this.lblBroker);
      this.Controls.Add(this.tbBroker);
      this.Controls.Add(this.lblVisibility);
      this.Controls.Add(this.cbVisibility);
      this.Controls.Add(this.btnAddTeam);
      this.Controls.Add(this.btnEditTeam);
      this.Controls.Add(this.lblJoin);
      this.Controls.Add(this.tbJoinTeam);
      this.Controls.Add(this.btnJoin);
      this.Controls.Add(this.lblMyRequests);
      this.Controls.Add(this.lvMyRequests);
      this.Controls.Add(this.lblMembers);
      this.Controls.Add(this.lvMembers);
      this.Controls.Add(this.lblNick);
      this.Controls.Add(this.tbNick);
      this.Controls.Add(this.lblRole);
      this.Controls.Add(this.cbRole);
      this.Controls.Add(this.btnAddMember);
      this.Controls.Add(this.btnRemoveMember);
      this.Controls.Add(this.lblRequests);
      this.Controls.Add(this.lvRequests);
      this.Controls.Add(this.btnAccept);
      this.Controls.Add(this.btnReject);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "TeamsForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Zespoły";
      this.Load += new System.EventHandler(this.TeamsForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal System.Windows.Forms.Label lblTeams;
    internal System.Windows.Forms.ListView lvTeams;
    internal System.Windows.Forms.ColumnHeader chTeams1;
    internal System.Windows.Forms.ColumnHeader chTeams2;
    internal System.Windows.Forms.ColumnHeader chTeams3;
    internal System.Windows.Forms.ColumnHeader chTeams4;
    internal System.Windows.Forms.Label lblTeamName;
    internal System.Windows.Forms.TextBox tbTeamName;
    internal System.Windows.Forms.Label lblBroker;
    internal System.Windows.Forms.TextBox tbBroker;
    internal System.Windows.Forms.Label lblVisibility;
    internal System.Windows.Forms.ComboBox cbVisibility;
    internal System.Windows.Forms.Button btnAddTeam;
    internal System.Windows.Forms.Button btnEditTeam;
    internal System.Windows.Forms.Label lblJoin;
    internal System.Windows.Forms.TextBox tbJoinTeam;
    internal System.Windows.Forms.Button btnJoin;
    internal System.Windows.Forms.Label lblMyRequests;
    internal System.Windows.Forms.ListView lvMyRequests;
    internal System.Windows.Forms.ColumnHeader chMyRequests1;
    internal System.Windows.Forms.ColumnHeader chMyRequests2;
    internal System.Windows.Forms.Label lblMembers;
    internal System.Windows.Forms.ListView lvMembers;
    internal System.Windows.Forms.ColumnHeader chMembers1;
    internal System.Windows.Forms.ColumnHeader chMembers2;
    internal System.Windows.Forms.Label lblNick;
    internal System.Windows.Forms.TextBox tbNick;
    internal System.Windows.Forms.Label lblRole;
    internal System.Windows.Forms.ComboBox cbRole;
    internal System.Windows.Forms.Button btnAddMember;
    internal System.Windows.Forms.Button btnRemoveMember;
    internal System.Windows.Forms.Label lblRequests;
    internal System.Windows.Forms.ListView lvRequests;
    internal System.Windows.Forms.ColumnHeader chRequests1;
    internal System.Windows.Forms.ColumnHeader chRequests2;
    internal System.Windows.Forms.ColumnHeader chRequests3;
    internal System.Windows.Forms.Button btnAccept;
    internal System.Windows.Forms.Button btnReject;
  }
}
