/*
 * Lets the user complete an AnalizeSendDto before it is sent. The choices are written back into it
 * only when Send is clicked, through ApplyChoices. The status colour is kept in status as an ARGB
 * int, with 0 meaning none, and is shown on pnlStatus. Recording streams NAudio's WaveInEvent into
 * a WaveFileWriter at WavPath. A non-null waveIn marks a recording in progress, and
 * RecordingStopped disposes both objects, sets AudioFile and enables Send again. Closing during a
 * recording waits for that event, and playback goes through AudioPlayer.
 */
using AnalysisApp.Entities;
using AnalysisApp.Services;
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TeamAnalysis.Models;

namespace AnalysisApp
{
  /// <summary>
  /// Completes an analysis before it is sent: team, note, colour status, scenario and an optional
  /// voice note recorded to Main.DefaultFilePath + ".wav".
  /// </summary>
  public class AudioForm : Form
  {
    private readonly AnalizeSendDto analize;
    internal List<Team> teams = new List<Team>();
    internal int status;
    private WaveInEvent waveIn;
    private WaveFileWriter writer;
    private readonly AudioPlayer player = new AudioPlayer();

    private string WavPath => Main.DefaultFilePath + ".wav";

    public AudioForm(AnalizeSendDto analize)
    {
      this.analize = analize;
      InitializeComponent();
      // The constructor is given the note menu; no reference to the instance is kept.
      new DefaultNoteServices(cmsNote);
      status = analize.Status;
      // A status the analysis already carries is shown at once; 0 shows the default control
      // colour.
      pnlStatus.BackColor = status == 0 ? SystemColors.Control : Color.FromArgb(status);
    }

    private void AudioForm_Load(object sender, EventArgs e)
    {
      // The default team comes first, so it is the one chosen at the start.
      using (var context = new AppDbContext())
        teams = context.Teams.ToList().OrderBy(r => r.CloudTeamId != SettingsServices.Settings.DefaultTeam).ToList();
      foreach (var t in teams)
        cbTeam.Items.Add(t.Name);
      // With no teams nothing is selected, and ApplyChoices then leaves the analysis's TeamId
      // unchanged.
      if (teams.Count > 0)
        cbTeam.SelectedIndex = 0;
    }

    /// <summary>
    /// Writes the choices made on the form into the analysis.
    /// </summary>
    internal void ApplyChoices()
    {
      if (cbTeam.SelectedIndex >= 0)
        analize.TeamId = teams[cbTeam.SelectedIndex].CloudTeamId;
      analize.Note = tbNote.Text;
      analize.Status = status;
      analize.Status2 = tbStatus2.Text;
      analize.Scenario = tbScenario.Text;
      // The control allows 0 to 100000 with no decimal places, so the cast keeps the whole value.
      analize.CorrectionAmount = (int)numCorrection.Value;
    }

    private void btnSend_Click(object sender, EventArgs e)
    {
      ApplyChoices();
      DialogResult = DialogResult.OK;
      Close();
    }

    private void cmsNote_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
    {
      tbNote.Text = e.ClickedItem.Text;
    }

    private void btnNote_Click(object sender, EventArgs e)
    {
      cmsNote.Show(btnNote, new Point(0, btnNote.Height));
    }

    private void btnColor_Click(object sender, EventArgs e)
    {
      // The "none" button stands for no colour, stored as 0.
      status = sender == btnColorNone ? 0 : ((Button)sender).BackColor.ToArgb();
      pnlStatus.BackColor = status == 0 ? SystemColors.Control : Color.FromArgb(status);
    }

    private void btnRecord_Click(object sender, EventArgs e)
    {
      // Playback is stopped first, and a click during a recording does nothing more.
      player.Stop();
      if (waveIn != null)
        return;
      try
      {
        // 44.1 kHz mono; the writer takes the same format, so the file header matches the samples.
        waveIn = new WaveInEvent { WaveFormat = new WaveFormat(44100, 1) };
        writer = new WaveFileWriter(WavPath, waveIn.WaveFormat);
        // Each buffer is appended as it arrives, limited to its BytesRecorded bytes.
        waveIn.DataAvailable += (s, a) => writer.Write(a.Buffer, 0, a.BytesRecorded);
        waveIn.RecordingStopped += WaveIn_RecordingStopped;
        waveIn.StartRecording();
        // Sending waits until the recording is stopped and its file is complete.
        btnSend.Enabled = false;
        btnRecord.BackColor = Color.Red;
      }
      catch (Exception ex)
      {
        // Not disposed: after a failed start its Dispose calls the device API (winmm) again.
        waveIn = null;
        writer?.Dispose();
        writer = null;
        // Any partly written file is removed, and the analysis loses its audio, including any
        // earlier recording.
        File.Delete(WavPath);
        analize.AudioFile = null;
        MessageBox.Show("Nie udało się rozpocząć nagrywania.\r\n" + ex.Message, "Nagrywanie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    private void WaveIn_RecordingStopped(object sender, StoppedEventArgs e)
    {
      // Disposing the writer completes the WAV header before the file is attached to the analysis.
      writer.Dispose();
      writer = null;
      waveIn.Dispose();
      waveIn = null;
      analize.AudioFile = new FileInfo(WavPath);
      btnSend.Enabled = true;
      btnRecord.BackColor = SystemColors.Control;
    }

    private void btnStop_Click(object sender, EventArgs e)
    {
      // Stops whatever is running; with no recording, waveIn is null and only playback stops.
      waveIn?.StopRecording();
      player.Stop();
    }

    private void btnPlay_Click(object sender, EventArgs e)
    {
      // Playing is refused during a recording or before any file exists.
      if (waveIn != null || !File.Exists(WavPath))
        return;
      player.Play(WavPath);
    }

    private void AudioForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (waveIn != null)
      {
        // The recording is finished first, so its file is complete and set on the analysis,
        // where the caller deletes it after a cancel.
        e.Cancel = true;
        // This handler runs after WaveIn_RecordingStopped has set waveIn to null, so the second
        // Close finishes normally.
        waveIn.RecordingStopped += (s, a) => Close();
        waveIn.StopRecording();
        return;
      }
      // The player is stopped on every close that is not postponed.
      player.Stop();
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lblTeam = new System.Windows.Forms.Label();
      this.cbTeam = new System.Windows.Forms.ComboBox();
      this.lblNote = new System.Windows.Forms.Label();
      this.btnNote = new System.Windows.Forms.Button();
      this.tbNote = new System.Windows.Forms.TextBox();
      this.cmsNote = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.lblStatus = new System.Windows.Forms.Label();
      this.pnlStatus = new System.Windows.Forms.Panel();
      this.btnColorNone = new System.Windows.Forms.Button();
      this.btnColorGreen = new System.Windows.Forms.Button();
      this.btnColorYellow = new System.Windows.Forms.Button();
      this.btnColorRed = new System.Windows.Forms.Button();
      this.btnColorBlue = new System.Windows.Forms.Button();
      this.lblStatus2 = new System.Windows.Forms.Label();
      this.tbStatus2 = new System.Windows.Forms.TextBox();
      this.lblScenario = new System.Windows.Forms.Label();
      this.tbScenario = new System.Windows.Forms.TextBox();
      this.lblCorrection = new System.Windows.Forms.Label();
      this.numCorrection = new System.Windows.Forms.NumericUpDown();
      this.btnRecord = new System.Windows.Forms.Button();
      this.btnStop = new System.Windows.Forms.Button();
      this.btnPlay = new System.Windows.Forms.Button();
      this.btnSend = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.numCorrection)).BeginInit();
      this.SuspendLayout();
      // 
      // lblTeam
      // 
      this.lblTeam.AutoSize = true;
      this.lblTeam.Location = new System.Drawing.Point(12, 15);
      this.lblTeam.Name = "lblTeam";
      this.lblTeam.Text = "Zespół";
      // 
      // cbTeam
      // 
      this.cbTeam.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cbTeam.Location = new System.Drawing.Point(100, 12);
      this.cbTeam.Name = "cbTeam";
      this.cbTeam.Size = new System.Drawing.Size(260, 21);
      this.cbTeam.TabIndex = 0;
      // 
      // lblNote
      // 
      this.lblNote.AutoSize = true;
      this.lblNote.Location = new System.Drawing.Point(12, 44);
      this.lblNote.Name = "lblNote";
      this.lblNote.Text = "Notatka";
      // 
      // btnNote
      // 
      this.btnNote.Location = new System.Drawing.Point(260, 39);
      this.btnNote.Name = "btnNote";
      this.btnNote.Size = new System.Drawing.Size(100, 23);
      this.btnNote.TabIndex = 1;
      this.btnNote.Text = "Gotowe notatki";
      this.btnNote.Click += new System.EventHandler(this.btnNote_Click);
      // 
      // tbNote
      // 
      this.tbNote.ContextMenuStrip = this.cmsNote;
      this.tbNote.Location = new System.Drawing.Point(15, 66);
      this.tbNote.Multiline = true;
      this.tbNote.Name = "tbNote";
      this.tbNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.tbNote.Size = new System.Drawing.Size(345, 70);
      this.tbNote.TabIndex = 2;
      // 
      // cmsNote
      // 
      this.cmsNote.Name = "cmsNote";
      this.cmsNote.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmsNote_ItemClicked);
      // 
      // lblStatus
      // 
      this.lblStatus.AutoSize = true;
      this.lblStatus.Location = new System.Drawing.Point(12, 149);
      this.lblStatus.Name = "lblStatus";
      this.lblStatus.Text = "Status";
      // 
      // pnlStatus
      // 
      this.pnlStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pnlStatus.Location = new System.Drawing.Point(100, 145);
      this.pnlStatus.Name = "pnlStatus";
      this.pnlStatus.Size = new System.Drawing.Size(22, 22);
      // 
      // btnColorNone
      // 
      this.btnColorNone.Location = new System.Drawing.Point(140, 144);
      this.btnColorNone.Name = "btnColorNone";
      this.btnColorNone.Size = new System.Drawing.Size(60, 24);
      this.btnColorNone.TabIndex = 3;
      this.btnColorNone.Text = "Brak";
      this.btnColorNone.Click += new System.EventHandler(this.btnColor_Click);
      // 
      // btnColorGreen
      // 
      this.btnColorGreen.BackColor = System.Drawing.Color.LimeGreen;
      this.btnColorGreen.Location = new System.Drawing.Point(210, 144);
      this.btnColorGreen.Name = "btnColorGreen";
      this.btnColorGreen.Size = new System.Drawing.Size(30, 24);
      this.btnColorGreen.TabIndex = 4;
      this.btnColorGreen.UseVisualStyleBackColor = false;
      this.btnColorGreen.Click += new System.EventHandler(this.btnColor_Click);
      // 
      // btnColorYellow
      // 
      this.btnColorYellow.BackColor = System.Drawing.Color.Gold;
      this.btnColorYellow.Location = new System.Drawing.Point(250, 144);
      this.btnColorYellow.Name = "btnColorYellow";
      this.btnColorYellow.Size = new System.Drawing.Size(30, 24);
      this.btnColorYellow.TabIndex = 5;
      this.btnColorYellow.UseVisualStyleBackColor = false;
      this.btnColorYellow.Click += new System.EventHandler(this.btnColor_Click);
      // 
      // btnColorRed
      // 
      this.btnColorRed.BackColor = System.Drawing.Color.Red;
      this.btnColorRed.Location = new System.Drawing.Point(290, 144);
      this.btnColorRed.Name = "btnColorRed";
      this.btnColorRed.Size = new System.Drawing.Size(30, 24);
      this.btnColorRed.TabIndex = 6;
      this.btnColorRed.UseVisualStyleBackColor = false;
      this.btnColorRed.Click += new System.EventHandler(this.btnColor_Click);
      // 
      // btnColorBlue
      // 
      this.btnColorBlue.BackColor = System.Drawing.Color.DodgerBlue;
      this.btnColorBlue.Location = new System.Drawing.Point(330, 144);
      this.btnColorBlue.Name = "btnColorBlue";
      this.btnColorBlue.Size = new System.Drawing.Size(30, 24);
      this.btnColorBlue.TabIndex = 7;
      this.btnColorBlue.UseVisualStyleBackColor = false;
      this.btnColorBlue.Click += new System.EventHandler(this.btnColor_Click);
      // 
      // lblStatus2
      // 
      this.lblStatus2.AutoSize = true;
      this.lblStatus2.Location = new System.Drawing.Point(12, 181);
      this.lblStatus2.Name = "lblStatus2";
      this.lblStatus2.Text = "Status 2";
      // 
      // tbStatus2
      // 
      this.tbStatus2.Location = new System.Drawing.Point(100, 178);
      this.tbStatus2.Name = "tbStatus2";
      this.tbStatus2.Size = new System.Drawing.Size(260, 20);
      this.tbStatus2.TabIndex = 8;
      // 
      // lblScenario
      // 
      this.lblScenario.AutoSize = true;
      this.lblScenario.Location = new System.Drawing.Point(12, 207);
      this.lblScenario.Name = "lblScenario";
      this.lblScenario.Text = "Scenariusz";
      // 
      // tbScenario
      // 
      this.tbScenario.Location = new System.Drawing.Point(100, 204);
      this.tbScenario.Name = "tbScenario";
      this.tbScenario.Size = new System.Drawing.Size(260, 20);
      this.tbScenario.TabIndex = 9;
      // 
      // lblCorrection
      // 
      this.lblCorrection.AutoSize = true;
      this.lblCorrection.Location = new System.Drawing.Point(12, 233);
      this.lblCorrection.Name = "lblCorrection";
      this.lblCorrection.Text = "Wielkość korekty";
      // 
      // numCorrection
      // 
      this.numCorrection.Location = new System.Drawing.Point(100, 230);
      this.numCorrection.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
      this.numCorrection.Name = "numCorrection";
      this.numCorrection.Size = new System.Drawing.Size(80, 20);
      this.numCorrection.TabIndex = 10;
      // 
      // btnRecord
      // 
      this.btnRecord.Image = global::AnalysisApp.Properties.Resources.record;
      this.btnRecord.Location = new System.Drawing.Point(15, 262);
      this.btnRecord.Name = "btnRecord";
      this.btnRecord.Size = new System.Drawing.Size(36, 30);
      this.btnRecord.TabIndex = 11;
      this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
      // 
      // btnStop
      // 
      this.btnStop.Image = global::AnalysisApp.Properties.Resources.stop;
      this.btnStop.Location = new System.Drawing.Point(57, 262);
      this.btnStop.Name = "btnStop";
      this.btnStop.Size = new System.Drawing.Size(36, 30);
      this.btnStop.TabIndex = 12;
      this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
      // 
      // btnPlay
      // 
      this.btnPlay.Image = global::AnalysisApp.Properties.Resources.play;
      this.btnPlay.Location = new System.Drawing.Point(99, 262);
      this.btnPlay.Name = "btnPlay";
      this.btnPlay.Size = new System.Drawing.Size(36, 30);
      this.btnPlay.TabIndex = 13;
      this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
      // 
      // btnSend
      // 
      this.btnSend.Location = new System.Drawing.Point(204, 266);
      this.btnSend.Name = "btnSend";
      this.btnSend.Size = new System.Drawing.Size(75, 23);
      this.btnSend.TabIndex = 14;
      this.btnSend.Text = "Wyślij";
      this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(285, 266);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(75, 23);
      this.btnCancel.TabIndex = 15;
      this.btnCancel.Text = "Anuluj";
      // 
      // AudioForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnCancel;
      this.ClientSize = new System.Drawing.Size(374, 304);
      this.Controls.Add(this.lblTeam);
      this.Controls.Add(this.cbTeam);
      this.Controls.Add(this.lblNote);
      this.Controls.Add(this.btnNote);
      this.Controls.Add(this.tbNote);
      this.Controls.Add(this.lblStatus);
      this.Controls.Add(this.pnlStatus);
      this.Controls.Add(this.btnColorNone);
      this.Controls.Add(this.btnColorGreen);
      this.Controls.Add(this.btnColorYellow);
      this.Controls.Add(this.btnColorRed);
      this.Controls.Add(this.btnColorBlue);
      this.Controls.Add(this.lblStatus2);
      this.Controls.Add(this.tbStatus2);
      this.Controls.Add(this.lblScenario);
      this.Controls.Add(this.tbScenario);
      this.Controls.Add(this.lblCorrection);
      this.Controls.Add(this.numCorrection);
      this.Controls.Add(this.btnRecord);
      this.Controls.Add(this.btnStop);
      this.Controls.Add(this.btnPlay);
      this.Controls.Add(this.btnSend);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AudioForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Wyślij analizę";
      this.TopMost = true;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AudioForm_FormClosing);
      this.Load += new System.EventHandler(this.AudioForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.numCorrection)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.ComponentModel.IContainer components;
    internal System.Windows.Forms.Label lblTeam;
    internal System.Windows.Forms.ComboBox cbTeam;
    internal System.Windows.Forms.Label lblNote;
    internal System.Windows.Forms.Button btnNote;
    internal System.Windows.Forms.TextBox tbNote;
    internal System.Windows.Forms.ContextMenuStrip cmsNote;
    internal System.Windows.Forms.Label lblStatus;
    internal System.Windows.Forms.Panel pnlStatus;
    internal System.Windows.Forms.Button btnColorNone;
    internal System.Windows.Forms.Button btnColorGreen;
    internal System.Windows.Forms.Button btnColorYellow;
    internal System.Windows.Forms.Button btnColorRed;
    internal System.Windows.Forms.Button btnColorBlue;
    internal System.Windows.Forms.Label lblStatus2;
    internal System.Windows.Forms.TextBox tbStatus2;
    internal System.Windows.Forms.Label lblScenario;
    internal System.Windows.Forms.TextBox tbScenario;
    internal System.Windows.Forms.Label lblCorrection;
    internal System.Windows.Forms.NumericUpDown numCorrection;
    internal System.Windows.Forms.Button btnRecord;
    internal System.Windows.Forms.Button btnStop;
    internal System.Windows.Forms.Button btnPlay;
    internal System.Windows.Forms.Button btnSend;
    internal System.Windows.Forms.Button btnCancel;
  }
}
