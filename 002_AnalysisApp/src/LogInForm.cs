/*
 * Lets the user pick a server from ListServers.json and log in. Choosing a server stores its id in
 * the shared settings and points the client at Program.Url. LogIn checks the credentials through
 * AuthApi. On failure the button handler shows the server's text and keeps the dialog open. On
 * success BaseClient gets the credentials and the saved cookies, the settings are saved and the
 * dialog closes with OK.
 */
using AnalysisApp.Models;
using AnalysisApp.Services;
using AnalysisApp.WebApi;
using EasyCrypto;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TeamAnalysis.Client;

namespace AnalysisApp
{
  /// <summary>
  /// Asks for the server, login and password; closes with OK once the server accepts them.
  /// </summary>
  public class LogInForm : Form
  {
    private readonly List<ListServers> servers = ListServers.GetListServers();

    public LogInForm()
    {
      InitializeComponent();
      // Items are added in list order, so a combo index is also an index into servers. A saved id
      // that is not in the list makes FindIndex return -1, which Math.Max raises to 0 when the
      // list is not empty.
      foreach (var s in servers)
        cbServer.Items.Add(s.id);
      tbLogin.Text = SettingsServices.Settings.UserName;
      // Choosing an entry (the saved server, else the first) sets the server and the client URL.
      cbServer.SelectedIndex = Math.Max(servers.FindIndex(r => r.id == SettingsServices.Settings.Server), servers.Count > 0 ? 0 : -1);
    }

    private void cbServer_SelectedIndexChanged(object sender, EventArgs e)
    {
      // This changes the settings in memory only. The id reaches disk with the next
      // SettingsServices.Save, such as the one in LogIn.
      SettingsServices.Settings.Server = servers[cbServer.SelectedIndex].id;
      BaseClient.SetUrl(Program.Url);
    }

    /// <summary>
    /// Logs in and saves the user name and the encrypted password; returns null on success,
    /// otherwise the server's error text.
    /// </summary>
    internal string LogIn()
    {
      var authApi = new AuthApi();
      if (!authApi.LogIn(new UserModel { Username = tbLogin.Text, Password = tbPassword.Text }))
        return authApi.ErrorMessage;
      BaseClient.SetParameters(tbLogin.Text, tbPassword.Text, SettingsServices.Settings.Cookies);
      SettingsServices.Settings.UserName = tbLogin.Text;
      SettingsServices.Settings.Hash = AesEncryption.EncryptWithPassword(tbPassword.Text, "AES_PASSWORD_PLACEHOLDER");
      SettingsServices.Save();
      return null;
    }

    private void btnLogIn_Click(object sender, EventArgs e)
    {
      string error = LogIn();
      if (error != null)
      {
        MessageBox.Show(error, "Logowanie nie powiodło się", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return;
      }
      DialogResult = DialogResult.OK;
      Close();
    }

    private void InitializeComponent()
    {
      this.lblServer = new System.Windows.Forms.Label();
      this.cbServer = new System.Windows.Forms.ComboBox();
      this.lblLogin = new System.Windows.Forms.Label();
      this.tbLogin = new System.Windows.Forms.TextBox();
      this.lblPassword = new System.Windows.Forms.Label();
      this.tbPassword = new System.Windows.Forms.TextBox();
      this.btnLogIn = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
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
      this.cbServer.Location = new System.Drawing.Point(80, 12);
      this.cbServer.Name = "cbServer";
      this.cbServer.Size = new System.Drawing.Size(180, 21);
      this.cbServer.TabIndex = 0;
      this.cbServer.SelectedIndexChanged += new System.EventHandler(this.cbServer_SelectedIndexChanged);
      // 
      // lblLogin
      // 
      this.lblLogin.AutoSize = true;
      this.lblLogin.Location = new System.Drawing.Point(12, 42);
      this.lblLogin.Name = "lblLogin";
      this.lblLogin.Text = "Login";
      // 
      // tbLogin
      // 
      this.tbLogin.Location = new System.Drawing.Point(80, 39);
      this.tbLogin.Name = "tbLogin";
      this.tbLogin.Size = new System.Drawing.Size(180, 20);
      this.tbLogin.TabIndex = 1;
      // 
      // lblPassword
      // 
      this.lblPassword.AutoSize = true;
      this.lblPassword.Location = new System.Drawing.Point(12, 68);
      this.lblPassword.Name = "lblPassword";
      this.lblPassword.Text = "Hasło";
      // 
      // tbPassword
      // 
      this.tbPassword.Location = new System.Drawing.Point(80, 65);
      this.tbPassword.Name = "tbPassword";
      this.tbPassword.Size = new System.Drawing.Size(180, 20);
      this.tbPassword.TabIndex = 2;
      this.tbPassword.UseSystemPasswordChar = true;
      // 
      // btnLogIn
      // 
      this.btnLogIn.Location = new System.Drawing.Point(104, 96);
      this.btnLogIn.Name = "btnLogIn";
      this.btnLogIn.Size = new System.Drawing.Size(75, 23);
      this.btnLogIn.TabIndex = 3;
      this.btnLogIn.Text = "Zaloguj";
      this.btnLogIn.Click += new System.EventHandler(this.btnLogIn_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(185, 96);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "Anuluj";
      // 
      // LogInForm
      // 
      this.AcceptButton = this.btnLogIn;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(274, 131);
      this.Controls.Add(this.lblServer);
      this.Controls.Add(this.cbServer);
      this.Controls.Add(this.lblLogin);
      this.Controls.Add(this.tbLogin);
      this.Controls.Add(this.lblPassword);
      this.Controls.Add(this.tbPassword);
      this.Controls.Add(this.btnLogIn);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "LogInForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Logowanie";
      this.TopMost = true;
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal System.Windows.Forms.Label lblServer;
    internal System.Windows.Forms.ComboBox cbServer;
    internal System.Windows.Forms.Label lblLogin;
    internal System.Windows.Forms.TextBox tbLogin;
    internal System.Windows.Forms.Label lblPassword;
    internal System.Windows.Forms.TextBox tbPassword;
    internal System.Windows.Forms.Button btnLogIn;
    internal System.Windows.Forms.Button btnCancel;
  }
}
