/*
 * Shows one analysis in a window: a bold header of date, nick, symbol and period, a coloured
 * status square, a details line, a read-only note and a zoomed picture. The files the analysis
 * names are looked for under Program.DefaultPath, in a folder named after its CloudTeamId, and are
 * fetched through AnalysisApi when missing. The image loads on the Load event and the audio only
 * on a play click. Closing the form stops playback and frees the image.
 */
using AnalysisApp.Entities;
using AnalysisApp.WebApi;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AnalysisApp.Views
{
  /// <summary>
  /// One analysis with its image; the quick view has no border and no buttons.
  /// </summary>
  public class AnalyzeForm : Form
  {
    private readonly Analyze analyze;
    /// <summary>
    /// Each form has its own player, and FormClosed stops it so audio does not go on after the
    /// window is gone.
    /// </summary>
    private readonly AudioPlayer player = new AudioPlayer();

    public AnalyzeForm(Analyze analyze, bool quickView)
    {
      this.analyze = analyze;
      InitializeComponent();
      if (quickView)
      {
        FormBorderStyle = FormBorderStyle.None;
        btnPlay.Visible = false;
        ShowInTaskbar = false;
      }
      lblInfo.Text = analyze.CreateDate.ToString("yyyy-MM-dd HH:mm") + "   " + analyze.Nick + "   " + analyze.Symbol + "   " + analyze.Period;
      // A status of 0 keeps the panel's default colour. Any other value is read by Color.FromArgb
      // as packed ARGB, so its top byte is the alpha.
      if (analyze.Status != 0)
        pnlStatus.BackColor = Color.FromArgb(analyze.Status);
      lblDetails.Text = "Status 2: " + analyze.Status2 + "   Scenariusz: " + analyze.Scenario + "   Korekta: " + analyze.CorrectionAmount;
      tbNote.Text = analyze.Note;
      btnPlay.Enabled = !string.IsNullOrEmpty(analyze.AudioFileName);
    }

    /// <summary>
    /// The local path of one of the analysis' files, downloaded first when it is not there yet;
    /// null when there is no such file.
    /// </summary>
    internal string LocalFile(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        return null;
      // For CloudTeamId 7 and "chart.png" the path is DefaultPath\7\chart.png.
      string path = Path.Combine(Program.DefaultPath, analyze.CloudTeamId + "\\" + fileName);
      // Download is called only when the file is missing. When it returns true, the path is
      // returned without checking the file again.
      if (!File.Exists(path) && !AnalysisApi.Download(analyze.CloudTeamId, fileName))
        return null;
      return path;
    }

    internal void LoadImage()
    {
      string path = LocalFile(analyze.ImageFileName);
      // The bytes are copied, so the file stays unlocked while the image is shown.
      if (path != null)
        pictureBox.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
    }

    private void AnalyzeForm_Load(object sender, EventArgs e)
    {
      LoadImage();
    }

    private void btnPlay_Click(object sender, EventArgs e)
    {
      string path = LocalFile(analyze.AudioFileName);
      if (path == null)
        return;
      player.Play(path);
    }

    private void AnalyzeForm_FormClosed(object sender, FormClosedEventArgs e)
    {
      player.Stop();
      pictureBox.Image?.Dispose();
    }

    private void InitializeComponent()
    {
      this.pnlStatus = new System.Windows.Forms.Panel();
      this.lblInfo = new System.Windows.Forms.Label();
      this.lblDetails = new System.Windows.Forms.Label();
      this.btnPlay = new System.Windows.Forms.Button();
      this.tbNote = new System.Windows.Forms.TextBox();
      this.pictureBox = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // pnlStatus
      // 
      this.pnlStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pnlStatus.Location = new System.Drawing.Point(8, 8);
      this.pnlStatus.Name = "pnlStatus";
      this.pnlStatus.Size = new System.Drawing.Size(16, 16);
      // 
      // lblInfo
      // 
      this.lblInfo.AutoSize = true;
      this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
      this.lblInfo.Location = new System.Drawing.Point(30, 9);
      this.lblInfo.Name = "lblInfo";
      // 
      // lblDetails
      // 
      this.lblDetails.AutoSize = true;
      this.lblDetails.Location = new System.Drawing.Point(30, 29);
      this.lblDetails.Name = "lblDetails";
      // 
      // btnPlay
      // 
      this.btnPlay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnPlay.Image = global::AnalysisApp.Properties.Resources.play;
      this.btnPlay.Location = new System.Drawing.Point(606, 8);
      this.btnPlay.Name = "btnPlay";
      this.btnPlay.Size = new System.Drawing.Size(36, 30);
      this.btnPlay.TabIndex = 0;
      this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
      // 
      // tbNote
      // 
      this.tbNote.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.tbNote.Location = new System.Drawing.Point(8, 48);
      this.tbNote.Multiline = true;
      this.tbNote.Name = "tbNote";
      this.tbNote.ReadOnly = true;
      this.tbNote.Size = new System.Drawing.Size(634, 40);
      this.tbNote.TabIndex = 1;
      // 
      // pictureBox
      // 
      this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBox.Location = new System.Drawing.Point(8, 94);
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.Size = new System.Drawing.Size(634, 378);
      this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
      this.pictureBox.TabStop = false;
      // 
      // AnalyzeForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(650, 480);
      this.Controls.Add(this.pnlStatus);
      this.Controls.Add(this.lblInfo);
      this.Controls.Add(this.lblDetails);
      this.Controls.Add(this.btnPlay);
      this.Controls.Add(this.tbNote);
      this.Controls.Add(this.pictureBox);
      this.Name = "AnalyzeForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Analiza";
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AnalyzeForm_FormClosed);
      this.Load += new System.EventHandler(this.AnalyzeForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    internal System.Windows.Forms.Panel pnlStatus;
    internal System.Windows.Forms.Label lblInfo;
    internal System.Windows.Forms.Label lblDetails;
    internal System.Windows.Forms.Button btnPlay;
    internal System.Windows.Forms.TextBox tbNote;
    internal System.Windows.Forms.PictureBox pictureBox;
  }
}
