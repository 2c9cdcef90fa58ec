/*
 * A small borderless, always-on-top strip that shows the latest analysis and signals new ones. On
 * load it sizes itself near the screen corner, runs first-time setup when the local database has
 * no teams, and shows the newest stored analysis. The hot key starts Main.SendAnalysis. A polling
 * timer asks AnalizeServices for a new analysis every 20 seconds, then updates the label and
 * colors and plays a sound; the back color also reports errors. Hovering the label opens a quick
 * view, and a second timer starts the updater every three hours.
 */
using AnalysisApp.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AnalysisApp.Entities;
using System.Runtime.InteropServices;
using AnalysisApp.WebApi;
using AnalysisApp.Services;
using AnalysisApp.Views;
using AnalysisApp.Models;
using System.Data.Entity;

namespace AnalysisApp
{
  public class MainForm : Form
  {
    /// <summary>
    /// Windows message and hit-test code which, sent together, let a left-button press drag the
    /// borderless window as if on its title bar.
    /// </summary>
    public const int WM_NCLBUTTONDOWN = 0xA1;
    public const int HT_CAPTION = 0x2;
    /// <summary>
    /// Set in the constructor and cleared in Dispose, so it is null once the form is gone.
    /// </summary>
    public static MainForm Instance { get; private set; }
    /// <summary>
    /// One database context for the form's lifetime, shared by the load handler and every timer
    /// tick.
    /// </summary>
    private readonly AppDbContext _context = new AppDbContext();

    [DllImport("user32.dll")]
    public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
    [DllImport("user32.dll")]
    public static extern bool ReleaseCapture();
    private Analyze currentAnalyze { get; set; }
    AnalyzeForm quickViewForm;

    public MainForm()
    {
      InitializeComponent();
      Instance = this;
      this.WindowState = FormWindowState.Maximized;
      hotKey1.HotKeyPressed += hotKey1_HotKeyPressed;
      AutoUpdaterStart();
    }

    /// <summary>
    /// Re-registers the hot key from settings and restarts polling. Settings write Ctrl, which is
    /// rewritten here, so Ctrl+Alt+A becomes Control+Alt+A. An empty setting falls back to
    /// Control+Shift+P.
    /// </summary>
    public void Reconfiguration()
    {
      timer1.Enabled = false;       
      hotKey1.RemoveAllKeys();
      if (string.IsNullOrEmpty(SettingsServices.Settings.HotKey))
      {
        hotKey1.AddHotKey("Control+Shift+P");
      }
      else
      {
        hotKey1.AddHotKey(SettingsServices.Settings.HotKey.Replace("Ctrl", "Control"));
      }
      timer1.Enabled = true;
      timer1.Interval = 100;
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
      // The size is read while the form is still maximized. With a maximized width of 1920 and a
      // DefaultWidthXStart of 300, for example, the strip lands at x = 1620, 35 pixels above the
      // bottom.
      var newWidth = this.Width - SettingsServices.Settings.DefaultWidthXStart;
      var newHeight = this.Height - 35;
      this.FormBorderStyle = FormBorderStyle.None;
      this.WindowState = FormWindowState.Normal;
      this.Size = new Size(216, 18);
      Point newLocation = new Point(newWidth, newHeight);
      this.Location = newLocation;

      // An empty Teams table is treated as a first run: files are copied through Mt4Services and
      // the settings dialog is shown.
      if (!_context.Teams.Any())
      {
        Mt4Services.CopyFileToMt4(false);
        SettingsForm form = new SettingsForm();
        form.ShowDialog();
      }
      var analizis = _context.Analysis.OrderByDescending(r => r.CreateDate).Take(1).ToList();

      if (analizis.Count == 1)
      {
        currentAnalyze = analizis[0];
        llLastAnalize.Text = currentAnalyze.CreateDate.ToShortDateString() + "   " + currentAnalyze.CreateDate.ToString("HH:mm") + "   " + currentAnalyze.Symbol;

        if (currentAnalyze.Status != 0)
        {
          // A nonzero Status holds an ARGB color value; zero shows no color.
          pictureBox1.BackColor = Color.FromArgb(currentAnalyze.Status);
        }
        else
        {
          pictureBox1.BackColor = Color.Transparent;
        }
      }
      Reconfiguration();
    }

    private void hotKey1_HotKeyPressed(object sender, SmartHotKey.HotKeyEventArgs e)
    {
      // The hot key sends with an empty symbol, period 0, no template and status 0.
      Main.SendAnalysis("", 0, "", 0);
    }

    private void MainForm_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        ReleaseCapture();
        SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
      }
    }

    private void btnClose_Click(object sender, EventArgs e)
    {
      Close();
    }

    private void llLastAnalize_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      this.BackColor = Color.FromArgb(68, 151, 0);
      AnalisisForm form = new AnalisisForm(Location, null);
      form.Show();
    }

    /// <summary>
    /// The timer is stopped while the awaited poll runs, so ticks never overlap. It is re-enabled
    /// at the end even after an error, with the interval now 20 s instead of the 100 ms set by
    /// Reconfiguration.
    /// </summary>
    private async void timer1_Tick(object sender, EventArgs e)
    {
      timer1.Enabled = false;
      timer1.Interval = 20000;
      toolTip1.SetToolTip(this.btnConfig, "");
      try
      {
        AnalizeServices serv = new AnalizeServices();
        var last = await serv.GetNewAnalisis(_context);

        if (last != null)
        {
          currentAnalyze = await _context.Analysis.FirstOrDefaultAsync(r => r.AnalyzeId == last.Id);
          llLastAnalize.Text = last.CreateDate.ToShortDateString() + "    " + last.CreateDate.ToString("HH:mm") + "    " + last.Symbol;
          if (currentAnalyze.Status != 0)
          {
            pictureBox1.BackColor = Color.FromArgb(currentAnalyze.Status);
          }
          else
          {
            pictureBox1.BackColor = Color.Transparent;
          }
          // Orange marks an unseen analysis; it turns back to green when the quick view closes or
          // the label is clicked.
          this.BackColor = Color.FromArgb(202, 81, 0);
          if (!string.IsNullOrEmpty(SettingsServices.Settings.AudioNotification))
          {
            System.Media.SoundPlayer sp;
            // The value "default" plays the embedded note resource; any other value is used as a
            // sound file path.
            if (SettingsServices.Settings.AudioNotification == "default")
            {
              sp = new System.Media.SoundPlayer(Resources.note);
            }
            else
            {
              sp = new System.Media.SoundPlayer(SettingsServices.Settings.AudioNotification);
            }
            // PlaySync blocks the UI thread until the sound ends; the player and its stream are
            // released after it.
            using (sp)
            using (sp.Stream)
              sp.PlaySync();
          }
        }
        else if (serv.HttpStatusCode == System.Net.HttpStatusCode.OK)
        {
          // Green means a successful poll with nothing new; any other status, including 0 when no
          // response code was set, turns the strip red.
          this.BackColor = Color.FromArgb(68, 151, 0);
        }
        else if (serv.HttpStatusCode == 0)
        {
          this.BackColor = Color.Red;
        }
        else
        {
          this.BackColor = Color.Red;
        }
      }
      catch (Exception ex)
      {
        this.BackColor = Color.Red;
        toolTip1.SetToolTip(this.btnConfig, ex.Message);
      }
      timer1.Enabled = true;
    }

    private void llLastAnalize_MouseHover(object sender, EventArgs e)
    {
      if(currentAnalyze == null)
      {
        return;
      }
      // Any earlier quick view is closed first, so at most one stays open. TopMost is switched on
      // and then off to bring the view to the front without keeping it above other windows.
      llLastAnalize_MouseLeave(sender, e);
      quickViewForm = new AnalyzeForm(currentAnalyze, true);
      quickViewForm.Show();
      quickViewForm.TopMost = true;
      quickViewForm.Activate();
      quickViewForm.TopMost = false;
    }

    private void llLastAnalize_MouseLeave(object sender, EventArgs e)
    {
      if(quickViewForm != null && quickViewForm.Visible)
      {
        quickViewForm.Close();
        this.BackColor = Color.FromArgb(68, 151, 0);
      }
    }

    private void btnConfig_Click(object sender, EventArgs e)
    {
      SettingsForm form = new SettingsForm();
      form.ShowDialog();
    }

    private void AutoUpdaterStart()
    {
      System.Timers.Timer updateTimer = new System.Timers.Timer();
      // 3 * 3600000 ms is three hours. SynchronizingObject makes Elapsed run on this form's UI
      // thread.
      updateTimer.Interval = 3 * 3600000;
      updateTimer.SynchronizingObject = this;
      updateTimer.Elapsed += (a, b) =>
      {
        AutoUpdaterDotNET.AutoUpdater.Start(Program.AutoUpdaterUrl);
      };
      updateTimer.Start();
    }

    private void MainForm_Shown(object sender, EventArgs e)
    {
      this.WindowState = FormWindowState.Maximized;
      this.WindowState = FormWindowState.Normal;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      // The hot keys are unregistered as well, so none stays active after the form is gone.
      Instance = null;
      hotKey1.RemoveAllKeys();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.llLastAnalize = new System.Windows.Forms.LinkLabel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.btnConfig = new System.Windows.Forms.PictureBox();
      this.btnClose = new System.Windows.Forms.PictureBox();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.hotKey1 = new SmartHotKey.HotKey();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.btnConfig)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.btnClose)).BeginInit();
      this.SuspendLayout();
      // 
      // llLastAnalize
      // 
      this.llLastAnalize.AutoSize = true;
      this.llLastAnalize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.llLastAnalize.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
      this.llLastAnalize.LinkColor = System.Drawing.Color.White;
      this.llLastAnalize.Location = new System.Drawing.Point(19, 3);
      this.llLastAnalize.Name = "llLastAnalize";
      this.llLastAnalize.Size = new System.Drawing.Size(142, 13);
      this.llLastAnalize.TabIndex = 2;
      this.llLastAnalize.TabStop = true;
      this.llLastAnalize.Text = "____-__-__    __:__    _____";
      this.llLastAnalize.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llLastAnalize_LinkClicked);
      this.llLastAnalize.MouseLeave += new System.EventHandler(this.llLastAnalize_MouseLeave);
      this.llLastAnalize.MouseHover += new System.EventHandler(this.llLastAnalize_MouseHover);
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = global::AnalysisApp.Properties.Resources.movment;
      this.pictureBox1.Location = new System.Drawing.Point(2, 2);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(14, 14);
      this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pictureBox1.TabIndex = 3;
      this.pictureBox1.TabStop = false;
      this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
      // 
      // timer1
      // 
      this.timer1.Interval = 1000;
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // btnConfig
      // 
      this.btnConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnConfig.Image = global::AnalysisApp.Properties.Resources.config;
      this.btnConfig.Location = new System.Drawing.Point(199, 2);
      this.btnConfig.Name = "btnConfig";
      this.btnConfig.Size = new System.Drawing.Size(14, 14);
      this.btnConfig.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.btnConfig.TabIndex = 5;
      this.btnConfig.TabStop = false;
      this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
      // 
      // btnClose
      // 
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.Image = global::AnalysisApp.Properties.Resources.close;
      this.btnClose.Location = new System.Drawing.Point(217, 2);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(14, 14);
      this.btnClose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.btnClose.TabIndex = 6;
      this.btnClose.TabStop = false;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // hotKey1
      // 
      this.hotKey1.Location = new System.Drawing.Point(54, 35);
      this.hotKey1.Name = "hotKey1";
      this.hotKey1.Size = new System.Drawing.Size(78, 23);
      this.hotKey1.TabIndex = 0;
      this.hotKey1.Text = "hotKey1";
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(68)))), ((int)(((byte)(151)))), ((int)(((byte)(0)))));
      this.ClientSize = new System.Drawing.Size(234, 19);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.btnConfig);
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.llLastAnalize);
      this.Name = "MainForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Text = "Form1";
      this.TopMost = true;
      this.Load += new System.EventHandler(this.MainForm_Load);
      this.Shown += new System.EventHandler(this.MainForm_Shown);
      this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.btnConfig)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.btnClose)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.LinkLabel llLastAnalize;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Timer timer1;
    private SmartHotKey.HotKey hotKey1;
    private System.Windows.Forms.PictureBox btnConfig;
    private System.Windows.Forms.PictureBox btnClose;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
