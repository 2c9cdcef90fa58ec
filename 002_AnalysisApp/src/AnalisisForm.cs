/*
 * Shows the analyses stored in the local database, newest first, filtered by a team combo box
 * whose first entry, "Wszystkie", stands for all teams. Load fills the combo from the Teams table.
 * Setting its index to 0 raises SelectedIndexChanged, and that handler calls LoadList to fill the
 * list view. Fetching gets history through AnalysisApi, saves it with AnalyzeRepositories and
 * reloads the list. Sending passes the selected rows' Analyze objects, kept in each item's Tag, to
 * Mt4Services and closes with OK. One AppDbContext lives as long as the form and is disposed with
 * it.
 */
using AnalysisApp.Entities;
using AnalysisApp.Repositories;
using AnalysisApp.Services;
using AnalysisApp.Views;
using AnalysisApp.WebApi;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AnalysisApp
{
  /// <summary>
  /// The stored analyses, newest first. With an MT4 path the chosen analyses' templates can be
  /// handed to the waiting terminal.
  /// </summary>
  public class AnalisisForm : Form
  {
    private readonly AppDbContext _context = new AppDbContext();
    private readonly string mt4Path;
    /// <summary>
    /// Kept in the same order as the combo entries after the first, so combo index i maps to
    /// teams[i - 1].
    /// </summary>
    internal List<Team> teams = new List<Team>();

    public AnalisisForm(string mt4Path)
    {
      this.mt4Path = mt4Path;
      InitializeComponent();
      btnSendMt4.Visible = mt4Path != null;
    }

    /// <summary>
    /// Opens just above the given point, for example the status bar's position.
    /// </summary>
    public AnalisisForm(Point location, string mt4Path) : this(mt4Path)
    {
      StartPosition = FormStartPosition.Manual;
      // X is clamped so the right edge stays inside the primary screen's working area, and Y puts
      // the bottom edge at the given point. If Width is 500 and the working area ends at 1920, an
      // X of 1800 becomes 1420.
      Location = new Point(Math.Min(location.X, Screen.PrimaryScreen.WorkingArea.Right - Width), location.Y - Height);
    }

    private void AnalisisForm_Load(object sender, EventArgs e)
    {
      teams = _context.Teams.ToList();
      cbTeam.Items.Add("Wszystkie");
      foreach (var t in teams)
        cbTeam.Items.Add(t.Name);
      cbTeam.SelectedIndex = 0;
    }

    /// <summary>
    /// The chosen team's CloudTeamId; null for all teams.
    /// </summary>
    private int? TeamId => cbTeam.SelectedIndex > 0 ? teams[cbTeam.SelectedIndex - 1].CloudTeamId : (int?)null;

    internal void LoadList()
    {
      int? teamId = TeamId;
      // A null teamId keeps every row.
      var analysis = _context.Analysis.Where(r => teamId == null || r.CloudTeamId == teamId).OrderByDescending(r => r.CreateDate).ToList();
      lvAnalysis.BeginUpdate();
      lvAnalysis.Items.Clear();
      foreach (var a in analysis)
      {
        // A team that is not in the local table is shown by its numeric CloudTeamId.
        string team = teams.FirstOrDefault(r => r.CloudTeamId == a.CloudTeamId)?.Name ?? a.CloudTeamId.ToString();
        // The columns follow the header order: date, nick, team, symbol, period.
        lvAnalysis.Items.Add(new ListViewItem(new[] { a.CreateDate.ToString("yyyy-MM-dd HH:mm"), a.Nick, team, a.Symbol, a.Period.ToString() }) { Tag = a });
      }
      lvAnalysis.EndUpdate();
    }

    /// <summary>
    /// Fetches the chosen team's history from the server, stores what is new and reads the list
    /// again.
    /// </summary>
    internal async Task FetchHistory()
    {
      // On a null result nothing is saved, but the list is still read again from the database.
      var list = AnalysisApi.Get(null, TeamId);
      if (list != null)
        await new AnalyzeRepositories(_context).Save(list);
      LoadList();
    }

    /// <summary>
    /// Copies the chosen analyses' templates for the terminal and closes with OK when that
    /// succeeds.
    /// </summary>
    internal bool SendTemplates()
    {
      var list = lvAnalysis.SelectedItems.Cast<ListViewItem>().Select(r => (Analyze)r.Tag).ToList();
      // If copying fails, the form stays open and false is returned.
      if (!Mt4Services.CopyTemplateToM4(list, mt4Path))
        return false;
      DialogResult = DialogResult.OK;
      Close();
      return true;
    }

    private void cbTeam_SelectedIndexChanged(object sender, EventArgs e)
    {
      LoadList();
    }

    private async void btnFetch_Click(object sender, EventArgs e)
    {
      // The button stays disabled while the fetch runs, so a second fetch cannot start on top of
      // it.
      btnFetch.Enabled = false;
      await FetchHistory();
      btnFetch.Enabled = true;
    }

    private void btnSendMt4_Click(object sender, EventArgs e)
    {
      SendTemplates();
    }

    private void lvAnalysis_DoubleClick(object sender, EventArgs e)
    {
      // Only the first selected analysis is opened, in a window shown without blocking this one.
      if (lvAnalysis.SelectedItems.Count > 0)
        new AnalyzeForm((Analyze)lvAnalysis.SelectedItems[0].Tag, false).Show();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        _context.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.lblTeam = new System.Windows.Forms.Label();
      this.cbTeam = new System.Windows.Forms.ComboBox();
      this.btnFetch = new System.Windows.Forms.Button();
      this.lvAnalysis = new System.Windows.Forms.ListView();
      this.chDate = new System.Windows.Forms.ColumnHeader();
      this.chNick = new System.Windows.Forms.ColumnHeader();
      this.chTeam = new System.Windows.Forms.ColumnHeader();
      this.chSymbol = new System.Windows.Forms.ColumnHeader();
      this.chPeriod = new System.Windows.Forms.ColumnHeader();
      this.btnSendMt4 = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // lblTeam
      // 
      this.lblTeam.AutoSize = true;
      this.lblTeam.Location = new System.Drawing.Point(9, 12);
      this.lblTeam.Name = "lblTeam";
      this.lblTeam.Text = "Zespół";
      // 
      // cbTeam
      // 
      this.cbTeam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbTeam.Location = new System.Drawing.Point(60, 9);
      this.cbTeam.Name = "cbTeam";
      this.cbTeam.Size = new System.Drawing.Size(200, 21);
      this.cbTeam.TabIndex = 0;
      this.cbTeam.SelectedIndexChanged += new System.EventHandler(this.cbTeam_SelectedIndexChanged);
      // 
      // btnFetch
      // 
      this.btnFetch.Location = new System.Drawing.Point(266, 8);
      this.btnFetch.Name = "btnFetch";
      this.btnFetch.Size = new System.Drawing.Size(110, 23);
      this.btnFetch.TabIndex = 1;
      this.btnFetch.Text = "Pobierz historię";
      this.btnFetch.Click += new System.EventHandler(this.btnFetch_Click);
      // 
      // lvAnalysis
      // 
      this.lvAnalysis.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.lvAnalysis.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.chDate, this.chNick, this.chTeam, this.chSymbol, this.chPeriod });
      this.lvAnalysis.FullRowSelect = true;
      this.lvAnalysis.HideSelection = false;
      this.lvAnalysis.Location = new System.Drawing.Point(12, 37);
      this.lvAnalysis.Name = "lvAnalysis";
      this.lvAnalysis.Size = new System.Drawing.Size(476, 260);
      this.lvAnalysis.TabIndex = 2;
      this.lvAnalysis.View = System.Windows.Forms.View.Details;
      this.lvAnalysis.DoubleClick += new System.EventHandler(this.lvAnalysis_DoubleClick);
      // 
      // chDate
      // 
      this.chDate.Text = "Data";
      this.chDate.Width = 110;
      // 
      // chNick
      // 
      this.chNick.Text = "Nick";
      this.chNick.Width = 90;
      // 
      // chTeam
      // 
      this.chTeam.Text = "Zespół";
      this.chTeam.Width = 110;
      // 
      // chSymbol
      // 
      this.chSymbol.Text = "Symbol";
      this.chSymbol.Width = 80;
      // 
      // chPeriod
      // 
      this.chPeriod.Text = "Okres";
      this.chPeriod.Width = 60;
      // 
      // btnSendMt4
      // 
      this.btnSendMt4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSendMt4.Location = new System.Drawing.Point(348, 303);
      this.btnSendMt4.Name = "btnSendMt4";
      this.btnSendMt4.Size = new System.Drawing.Size(140, 23);
      this.btnSendMt4.TabIndex = 3;
      this.btnSendMt4.Text = "Wyślij szablony do MT4";
      this.btnSendMt4.Click += new System.EventHandler(this.btnSendMt4_Click);
      // 
      // AnalisisForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 334);
      this.Controls.Add(this.lblTeam);
      this.Controls.Add(this.cbTeam);
      this.Controls.Add(this.btnFetch);
      this.Controls.Add(this.lvAnalysis);
      this.Controls.Add(this.btnSendMt4);
      this.Name = "AnalisisForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Analizy";
      this.Load += new System.EventHandler(this.AnalisisForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal System.Windows.Forms.Label lblTeam;
    internal System.Windows.Forms.ComboBox cbTeam;
    internal System.Windows.Forms.Button btnFetch;
    internal System.Windows.Forms.ListView lvAnalysis;
    internal System.Windows.Forms.ColumnHeader chDate;
    internal System.Windows.Forms.ColumnHeader chNick;
    internal System.Windows.Forms.ColumnHeader chTeam;
    internal System.Windows.Forms.ColumnHeader chSymbol;
    internal System.Windows.Forms.ColumnHeader chPeriod;
    internal System.Windows.Forms.Button btnSendMt4;
  }
}
