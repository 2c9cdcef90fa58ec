/*
 * Fills the dialog from the shared settings and from the server's team list when it loads, and
 * writes both back on OK. SaveSettings writes the settings file first, then the autostart choice,
 * then each team's desktop flag through TeamRepositories. When the team save fails, OK stops there
 * and the dialog stays open. After a full save it points the client at Program.Url, writes the
 * program path into a file named path under Main.DefaultPath and asks the main window, if there is
 * one, to reconfigure. Logging out clears the saved name and password and exits the program.
 */
using AnalysisApp.Entities;
using AnalysisApp.Models;
using AnalysisApp.Repositories;
using AnalysisApp.Services;
using AnalysisApp.Views;
using AnalysisApp.WebApi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TeamAnalysis.Models;

namespace AnalysisApp
{
  /// <summary>
  /// Program settings and the user's teams; OK saves both and reconfigures the status bar.
  /// </summary>
  public class SettingsForm : Form
  {
    private readonly AutoStartServices autoStart = new AutoStartServices();
    /// <summary>
    /// The list is read once and added to cbServer in this order, so a combo index is also an index
    /// here.
    /// </summary>
    private readonly List<ListServers> servers = ListServers.GetListServers();
    /// <summary>
    /// The user's teams from the server; null when they could not be read, and then the teams are
    /// not saved.
    /// </summary>
    internal List<TeamUserRes> teams;

    public SettingsForm()
    {
      InitializeComponent();
    }

    private void SettingsForm_Load(object sender, EventArgs e)
    {
      LoadSettings();
      LoadTeams();
    }

    internal void LoadSettings()
    {
      Settings s = SettingsServices.Settings;
      foreach (var server in servers)
        cbServer.Items.Add(server.id);
      // A saved id missing from the list gives -1, so no server is selected and SaveSettings keeps
      // the old id.
      cbServer.SelectedIndex = servers.FindIndex(r => r.id == s.Server);
      // Any value other than "en", including null, shows polski.
      cbLang.SelectedIndex = s.lang == "en" ? 1 : 0;
      tbHotKey.Text = string.IsNullOrEmpty(s.HotKey) ? "Ctrl+Shift+P" : s.HotKey;
      // The three entries map as follows: 0 (Brak) for empty or null, 1 (Domyślny) for "default",
      // and 2 (Z pliku) for anything else, with the path shown in tbSoundFile.
      if (string.IsNullOrEmpty(s.AudioNotification))
        cbSound.SelectedIndex = 0;
      else if (s.AudioNotification == "default")
        cbSound.SelectedIndex = 1;
      else
      {
        cbSound.SelectedIndex = 2;
        tbSoundFile.Text = s.AudioNotification;
      }
      // NumericUpDown throws when Value is outside its range: 0 to 10000 here and -1000 to 1000
      // for the trim boxes.
      numWidth.Value = s.DefaultWidthXStart;
      numTop.Value = s.DecreaseTop;
      numBottom.Value = s.DecreaseBottom;
      numLeft.Value = s.DecreaseLeft;
      numRight.Value = s.DecreaseRight;
      // Shows the current state reported by AutoStartServices, not a stored setting.
      chkAutoStart.Checked = autoStart.Status();
    }

    internal void LoadTeams()
    {
      // Both lists are cleared first so a reload after TeamsForm does not duplicate entries. A
      // null result leaves them empty.
      teams = TeamUserApi.GetAllTeamsUser();
      clbTeams.Items.Clear();
      cbDefaultTeam.Items.Clear();
      if (teams == null)
        return;
      foreach (var t in teams)
      {
        // Both lists get entries in team order, so index i in clbTeams, cbDefaultTeam and teams is
        // the same team; SaveSettings relies on this.
        clbTeams.Items.Add(t.TeamName, t.ShowOnDesktop);
        cbDefaultTeam.Items.Add(t.TeamName);
      }
      // Matched by TeamId. With nothing saved DefaultTeam is 0, which gives -1 and no selection
      // unless some team has TeamId 0.
      cbDefaultTeam.SelectedIndex = teams.FindIndex(r => r.TeamId == SettingsServices.Settings.DefaultTeam);
    }

    /// <summary>
    /// Stores the settings and the teams, points the client at the chosen server and writes the
    /// program path for Analysis.mt4; false when the teams could not be saved.
    /// </summary>
    internal bool SaveSettings()
    {
      Settings s = SettingsServices.Settings;
      // With nothing selected (-1) the stored server id stays as it was.
      if (cbServer.SelectedIndex >= 0)
        s.Server = servers[cbServer.SelectedIndex].id;
      s.lang = cbLang.SelectedIndex == 1 ? "en" : "pl";
      s.HotKey = tbHotKey.Text;
      // A path is saved only for index 2. For example, index 1 saves "default" even if tbSoundFile
      // still holds a path.
      s.AudioNotification = cbSound.SelectedIndex == 1 ? "default" : cbSound.SelectedIndex == 2 ? tbSoundFile.Text : "";
      s.DefaultWidthXStart = (int)numWidth.Value;
      s.DecreaseTop = (int)numTop.Value;
      s.DecreaseBottom = (int)numBottom.Value;
      s.DecreaseLeft = (int)numLeft.Value;
      s.DecreaseRight = (int)numRight.Value;
      if (teams != null && cbDefaultTeam.SelectedIndex >= 0)
        s.DefaultTeam = teams[cbDefaultTeam.SelectedIndex].TeamId;
      // The file is written before the teams are saved, so a later team failure leaves these
      // settings changes stored.
      SettingsServices.Save();
      if (chkAutoStart.Checked)
        autoStart.Enable();
      else
        autoStart.Disable();

      if (teams != null)
      {
        // Copies each check mark into the team at the same index.
        for (int i = 0; i < teams.Count; i++)
          teams[i].ShowOnDesktop = clbTeams.GetItemChecked(i);
        // A failed save returns before the URL, the path file and the main window are touched.
        using (var context = new AppDbContext())
          if (!TeamRepositories.Save(context, teams))
            return false;
      }

      TeamAnalysis.Client.BaseClient.SetUrl(Program.Url);
      File.WriteAllText(Path.Combine(Main.DefaultPath, "path"), Application.ExecutablePath);
      // The call is skipped when there is no main window instance.
      MainForm.Instance?.Reconfiguration();
      return true;
    }

    /// <summary>
    /// Logs out on the server, forgets the saved credentials and ends the program.
    /// </summary>
    internal void LogOut()
    {
      // The server logout comes first. Clearing and saving the name and hash means the next start
      // finds no stored credentials.
      AuthApi.Logout();
      SettingsServices.Settings.UserName = null;
      SettingsServices.Settings.Hash = null;
      SettingsServices.Save();
      Application.Exit();
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
      // On failure no message is shown and the dialog stays open.
      if (!SaveSettings())
        return;
      DialogResult = DialogResult.OK;
      Close();
    }

    private void btnSoundFile_Click(object sender, EventArgs e)
    {
      using (var dialog = new OpenFileDialog { Filter = "Pliki WAV|*.wav" })
      {
        if (dialog.ShowDialog() == DialogResult.OK)
        {
          tbSoundFile.Text = dialog.FileName;
          // Picking a file also selects the from-file entry, so the path is saved.
          cbSound.SelectedIndex = 2;
        }
      }
    }

    private void btnMt4_Click(object sender, EventArgs e)
    {
      Mt4Services.CopyFileToMt4();
    }

    private void btnLogout_Click(object sender, EventArgs e)
    {
      LogOut();
    }

    private void btnTeams_Click(object sender, EventArgs e)
    {
      using (var form = new TeamsForm())
        form.ShowDialog();
      // Reloads after TeamsForm closes, whatever its result. Unsaved check marks in clbTeams are
      // replaced by the server's values.
      LoadTeams();
    }

    /// <summary>
    /// btnCancel carries DialogResult.Cancel and is the CancelButton, so Escape or Anuluj closes
    /// without saving. Enter triggers btnOk.
    /// </summary>
    private void InitializeComponent()
    {
      this.lblServer = new System.Windows.Forms.Label();
      this.cbServer = new System.Windows.Forms.ComboBox();
      this.lblLang = new System.Windows.Forms.Label();
      this.cbLang = new System.Windows.Forms.ComboBox();
      this.lblHotKey = new System.Windows.Forms.Label();
      this.tbHotKey = new System.Windows.Forms.TextBox();
      this.lblSound = new System.Windows.Forms.Label();
      this.cbSound = new System.Windows.Forms.ComboBox();
      this.tbSoundFile = new System.Windows.Forms.TextBox();
      this.btnSoundFile = new System.Windows.Forms.Button();
      this.lblWidth = new System.Windows.Forms.Label();
      this.numWidth = new System.Windows.Forms.NumericUpDown();
      this.lblTrim = new System.Windows.Forms.Label();
      this.numTop = new System.Windows.Forms.NumericUpDown();
      this.numBottom = new System.Windows.Forms.NumericUpDown();
      this.numLeft = new System.Windows.Forms.NumericUpDown();
      this.numRight = new System.Windows.Forms.NumericUpDown();
      this.chkAutoStart = new System.Windows.Forms.CheckBox();
      this.lblTeams = new System.Windows.Forms.Label();
      this.clbTeams = new System.Windows.Forms.CheckedListBox();
      this.lblDefaultTeam = new System.Windows.Forms.Label();
      this.cbDefaultTeam = new System.Windows.Forms.ComboBox();
      this.btnTeams = new System.Windows.Forms.Button();
      this.btnMt4 = new System.Windows.Forms.Button();
      this.btnLogout = new System.Windows.Forms.Button();
      this.btnOk = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numTop)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numBottom)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numLeft)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRight)).BeginInit();
      this.SuspendLayout();
      // 
      // lblServer
      // 
      this.lblServer.AutoSize = true;
      this.lblServer.Location = new System.Drawing.Point(12, 15);
      this.lblServer.Name = "lblServer";
      this.lblServer.Text = "Serwer";
      // 
      // cbServer
      // 
      this.cbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbServer.Location = new System.Drawing.Point(150, 12);
      this.cbServer.Name = "cbServer";
      this.cbServer.Size = new System.Drawing.Size(220, 21);
      this.cbServer.TabIndex = 0;
      // 
      // lblLang
      // 
      this.lblLang.AutoSize = true;
      this.lblLang.Location = new System.Drawing.Point(12, 42);
      this.lblLang.Name = "lblLang";
      this.lblLang.Text = "Język";
      // 
      // cbLang
      // 
      this.cbLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbLang.Items.AddRange(new object[] { "polski", "English" });
      this.cbLang.Location = new System.Drawing.Point(150, 39);
      this.cbLang.Name = "cbLang";
      this.cbLang.Size = new System.Drawing.Size(220, 21);
      this.cbLang.TabIndex = 1;
      // 
      // lblHotKey
      // 
      this.lblHotKey.AutoSize = true;
      this.lblHotKey.Location = new System.Drawing.Point(12, 69);
      this.lblHotKey.Name = "lblHotKey";
      this.lblHotKey.Text = "Skrót klawiszowy";
      // 
      // tbHotKey
      // 
      this.tbHotKey.Location = new System.Drawing.Point(150, 66);
      this.tbHotKey.Name = "tbHotKey";
      this.tbHotKey.Size = new System.Drawing.Size(220, 20);
      this.tbHotKey.TabIndex = 2;
      // 
      // lblSound
      // 
      this.lblSound.AutoSize = true;
      this.lblSound.Location = new System.Drawing.Point(12, 95);
      this.lblSound.Name = "lblSound";
      this.lblSound.Text = "Dźwięk powiadomienia";
      // 
      // cbSound
      // 
      this.cbSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbSound.Items.AddRange(new object[] { "Brak", "Domyślny", "Z pliku" });
      this.cbSound.Location = new System.Drawing.Point(150, 92);
      this.cbSound.Name = "cbSound";
      this.cbSound.Size = new System.Drawing.Size(220, 21);
      this.cbSound.TabIndex = 3;
      // 
      // tbSoundFile
      // 
      this.tbSoundFile.Location = new System.Drawing.Point(150, 119);
      this.tbSoundFile.Name = "tbSoundFile";
      this.tbSoundFile.Size = new System.Drawing.Size(188, 20);
      this.tbSoundFile.TabIndex = 4;
      // 
      // btnSoundFile
      // 
      this.btnSoundFile.Location = new System.Drawing.Point(344, 118);
      this.btnSoundFile.Name = "btnSoundFile";
      this.btnSoundFile.Size = new System.Drawing.Size(26, 22);
      this.btnSoundFile.TabIndex = 5;
      this.btnSoundFile.Text = "...";
      this.btnSoundFile.Click += new System.EventHandler(this.btnSoundFile_Click);
      // 
      // lblWidth
      // 
      this.lblWidth.AutoSize = true;
      this.lblWidth.Location = new System.Drawing.Point(12, 148);
      this.lblWidth.Name = "lblWidth";
      this.lblWidth.Text = "Odstęp paska od prawej";
      // 
      // numWidth
      // 
      this.numWidth.Location = new System.Drawing.Point(150, 146);
      this.numWidth.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
      this.numWidth.Name = "numWidth";
      this.numWidth.Size = new System.Drawing.Size(70, 20);
      this.numWidth.TabIndex = 6;
      // 
      // lblTrim
      // 
      this.lblTrim.AutoSize = true;
      this.lblTrim.Location = new System.Drawing.Point(12, 175);
      this.lblTrim.Name = "lblTrim";
      this.lblTrim.Text = "Przycięcie zrzutu (góra, dół, lewo, prawo)";
      // 
      // numTop
      // 
      this.numTop.Location = new System.Drawing.Point(150, 193);
      this.numTop.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
      this.numTop.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
      this.numTop.Name = "numTop";
      this.numTop.Size = new System.Drawing.Size(50, 20);
      this.numTop.TabIndex = 7;
      // 
      // numBottom
      // 
      this.numBottom.Location = new System.Drawing.Point(207, 193);
      this.numBottom.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
      this.numBottom.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
      this.numBottom.Name = "numBottom";
      this.numBottom.Size = new System.Drawing.Size(50, 20);
      this.numBottom.TabIndex = 8;
      // 
      // numLeft
      // 
      this.numLeft.Location = new System.Drawing.Point(264, 193);
      this.numLeft.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
      this.numLeft.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
      this.numLeft.Name = "numLeft";
      this.numLeft.Size = new System.Drawing.Size(50, 20);
      this.numLeft.TabIndex = 9;
      // 
      // numRight
      // 
      this.numRight.Location = new System.Drawing.Point(320, 193);
      this.numRight.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
      this.numRight.Minimum = new decimal(new int[] { 1000, 0, 0, -2147483648 });
      this.numRight.Name = "numRight";
      this.numRight.Size = new System.Drawing.Size(50, 20);
      this.numRight.TabIndex = 10;
      // 
      // chkAutoStart
      // 
      this.chkAutoStart.AutoSize = true;
      this.chkAutoStart.Location = new System.Drawing.Point(15, 222);
      this.chkAutoStart.Name = "chkAutoStart";
      this.chkAutoStart.TabIndex = 11;
      this.chkAutoStart.Text = "Uruchamiaj razem z systemem Windows";
      // 
      // lblTeams
      // 
      this.lblTeams.AutoSize = true;
      this.lblTeams.Location = new System.Drawing.Point(12, 250);
      this.lblTeams.Name = "lblTeams";
      this.lblTeams.Text = "Zespoły (zaznaczone widoczne na pulpicie)";
      // 
      // clbTeams
      // 
      this.clbTeams.CheckOnClick = true;
      this.clbTeams.Location = new System.Drawing.Point(15, 268);
      this.clbTeams.Name = "clbTeams";
      this.clbTeams.Size = new System.Drawing.Size(355, 94);
      this.clbTeams.TabIndex = 12;
      // 
      // lblDefaultTeam
      // 
      this.lblDefaultTeam.AutoSize = true;
      this.lblDefaultTeam.Location = new System.Drawing.Point(12, 374);
      this.lblDefaultTeam.Name = "lblDefaultTeam";
      this.lblDefaultTeam.Text = "Domyślny zespół";
      // 
      // cbDefaultTeam
      // 
      this.cbDefaultTeam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbDefaultTeam.Location = new System.Drawing.Point(150, 371);
      this.cbDefaultTeam.Name = "cbDefaultTeam";
      this.cbDefaultTeam.Size = new System.Drawing.Size(220, 21);
      this.cbDefaultTeam.TabIndex = 13;
      // 
      // btnTeams
      // 
      this.btnTeams.Location = new System.Drawing.Point(15, 404);
      this.btnTeams.Name = "btnTeams";
      this.btnTeams.Size = new System.Drawing.Size(110, 23);
      this.btnTeams.TabIndex = 14;
      this.btnTeams.Text = "Zespoły";
      this.btnTeams.Click += new System.EventHandler(this.btnTeams_Click);
      // 
      // btnMt4
      // 
      this.btnMt4.Location = new System.Drawing.Point(137, 404);
      this.btnMt4.Name = "btnMt4";
      this.btnMt4.Size = new System.Drawing.Size(110, 23);
      this.btnMt4.TabIndex = 15;
      this.btnMt4.Text = "Kopiuj pliki MT4";
      this.btnMt4.Click += new System.EventHandler(this.btnMt4_Click);
      // 
      // btnLogout
      // 
      this.btnLogout.Location = new System.Drawing.Point(260, 404);
      this.btnLogout.Name = "btnLogout";
      this.btnLogout.Size = new System.Drawing.Size(110, 23);
      this.btnLogout.TabIndex = 16;
      this.btnLogout.Text = "Wyloguj";
      this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
      // 
      // btnOk
      // 
      this.btnOk.Location = new System.Drawing.Point(214, 442);
      this.btnOk.Name = "btnOk";
      this.btnOk.Size = new System.Drawing.Size(75, 23);
      this.btnOk.TabIndex = 17;
      this.btnOk.Text = "OK";
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(295, 442);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 18;
      this.btnCancel.Text = "Anuluj";
      // 
      // SettingsForm
      // 
      this.AcceptButton = this.btnOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(384, 477);
      this.Controls.Add(this.lblServer);
      this.Controls.Add(this.cbServer);
      this.Controls.Add(this.lblLang);
      this.Controls.Add(this.cbLang);
      this.Controls.Add(this.lblHotKey);
      this.Controls.Add(this.tbHotKey);
      this.Controls.Add(this.lblSound);
      this.Controls.Add(this.cbSound);
      this.Controls.Add(this.tbSoundFile);
      this.Controls.Add(this.btnSoundFile);
      this.Controls.Add(this.lblWidth);
      this.Controls.Add(this.numWidth);
      this.Controls.Add(this.lblTrim);
      this.Controls.Add(this.numTop);
      this.Controls.Add(this.numBottom);
      this.Controls.Add(this.numLeft);
      this.Controls.Add(this.numRight);
      this.Controls.Add(this.chkAutoStart);
      this.Controls.Add(this.lblTeams);
      this.Controls.Add(this.clbTeams);
      this.Controls.Add(this.lblDefaultTeam);
      this.Controls.Add(this.cbDefaultTeam);
      this.Controls.Add(this.btnTeams);
      this.Controls.Add(this.btnMt4);
      this.Controls.Add(this.btnLogout);
      this.Controls.Add(this.btnOk);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SettingsForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Ustawienia";
      this.Load += new System.EventHandler(this.SettingsForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numTop)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numBottom)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numLeft)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numRight)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal System.Windows.Forms.Label lblServer;
    internal System.Windows.Forms.ComboBox cbServer;
    internal System.Windows.Forms.Label lblLang;
    internal System.Windows.Forms.ComboBox cbLang;
    internal System.Windows.Forms.Label lblHotKey;
    internal System.Windows.Forms.TextBox tbHotKey;
    internal System.Windows.Forms.Label lblSound;
    internal System.Windows.Forms.ComboBox cbSound;
    internal System.Windows.Forms.TextBox tbSoundFile;
    internal System.Windows.Forms.Button btnSoundFile;
    internal System.Windows.Forms.Label lblWidth;
    internal System.Windows.Forms.NumericUpDown numWidth;
    internal System.Windows.Forms.Label lblTrim;
    internal System.Windows.Forms.NumericUpDown numTop;
    internal System.Windows.Forms.NumericUpDown numBottom;
    internal System.Windows.Forms.NumericUpDown numLeft;
    internal System.Windows.Forms.NumericUpDown numRight;
    internal System.Windows.Forms.CheckBox chkAutoStart;
    internal System.Windows.Forms.Label lblTeams;
    internal System.Windows.Forms.CheckedListBox clbTeams;
    internal System.Windows.Forms.Label lblDefaultTeam;
    internal System.Windows.Forms.ComboBox cbDefaultTeam;
    internal System.Windows.Forms.Button btnTeams;
    internal System.Windows.Forms.Button btnMt4;
    internal System.Windows.Forms.Button btnLogout;
    internal System.Windows.Forms.Button btnOk;
    internal System.Windows.Forms.Button btnCancel;
  }
}
