/*
 * Builds and uploads analyses. SendAnalysis makes sure the user is logged in, captures the
 * foreground window to a file named by a fresh GUID under the application-data folder, and lets
 * the user add audio in a dialog. It then converts any recording to 32 kbps MP3, uploads the
 * result and deletes the local files. AutoSendAnalysis instead uploads an existing image, re-saved
 * as PNG first, with no dialogs. DefaultFilePath is shared state: it must be set before
 * ScreenCapture.CaptureAnalysis runs, because that method saves to it with a .jpg suffix.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using AnalysisApp.Services;

namespace AnalysisApp
{
	public class Main
	{
    /// <summary>
    /// Base folder for temporary capture and audio files, under the roaming application-data
    /// folder.
    /// </summary>
    public static string DefaultPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "BelleNo");
    public static string DefaultFilePath = Main.DefaultPath;

    public static void SendAnalysis(string symbol, int period, string templatePath, int status)
    {
      if (Services.SettingsServices.Settings.Cookies == null)
      {
        LogInForm logInForm = new LogInForm();
        if (logInForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
        {
          System.Windows.Forms.MessageBox.Show("Analiza nie została przesłana");
          return;
        }
      }

      System.IO.FileInfo templateFile = string.IsNullOrEmpty(templatePath) ? null : new System.IO.FileInfo(templatePath);

      TeamAnalysis.Models.AnalizeSendDto analize = new TeamAnalysis.Models.AnalizeSendDto()
      {
        Symbol = symbol,
        Period = period,
        TemplateFile = templateFile,
        Note = string.Empty,
        Status = status
      };

      if (!System.IO.Directory.Exists(Main.DefaultPath))
      {
        System.IO.Directory.CreateDirectory(Main.DefaultPath);
      }
      // A new GUID base name on each call keeps the files of different analyses apart; the capture
      // and the MP3 below append their own extensions to it.
      Main.DefaultFilePath = System.IO.Path.Combine(Main.DefaultPath, Guid.NewGuid().ToString());
      // CaptureAnalysis returns null when both captures fail, and the analysis still goes on
      // without an image.
      analize.ImageFile = ScreenCapture.CaptureAnalysis();

      AudioForm audioForm = new AudioForm(analize);
      if (audioForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
      {
        // Cancelling the audio dialog deletes the capture, audio and template files without
        // uploading anything.
        RemoveFile(analize);
        return;
      }

      if (analize.AudioFile != null)
      {
        // The recorded WAV is replaced by a 32 kbps MP3 at the shared base path, such as
        // <guid>.mp3; a failed delete of the WAV is ignored.
        AudioServices.WaveToMP3(analize.AudioFile.FullName, Main.DefaultFilePath + ".mp3", 32);
        try
        {
          System.IO.File.Delete(analize.AudioFile.FullName);
        }
        catch { }
        analize.AudioFile = new System.IO.FileInfo(Main.DefaultFilePath + ".mp3");
      }

      WebApi.AnalysisApi.Create(analize);
      // Every local file is deleted after upload, including the template file that was passed in.
      RemoveFile(analize);
    }

    public static void AutoSendAnalysis(string symbol, string note, int period, string urlImg, int teamId = 0)
    {
      // If conversion fails, the original path comes back, so the upload still goes ahead with the
      // original file.
      urlImg = ConvertToBitmap(urlImg);

      var imgFile = new System.IO.FileInfo(urlImg);

      try
      {
        // A teamId of 0 means the default team from settings is used.
        WebApi.AnalysisApi.Create(new TeamAnalysis.Models.AnalizeSendDto()
        {
          Symbol = symbol,
          Period = period,
          ImageFile = imgFile,
          Note = note,
          TeamId = teamId == 0 ? SettingsServices.Settings.DefaultTeam : teamId
        });
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
    }

    /// <summary>
    /// Copies the image into a new Bitmap so the source stream is closed before saving. It saves as
    /// PNG beside the source, so chart.jpg becomes chart.png. Any error returns the input path
    /// unchanged.
    /// </summary>
    public static string ConvertToBitmap(string fileName)
    {
      try
      {
        Bitmap bitmapImage;
        using (System.IO.Stream bmpStream = System.IO.File.Open(fileName, System.IO.FileMode.Open))
        {
          using (System.Drawing.Image image = System.Drawing.Image.FromStream(bmpStream))
            bitmapImage = new Bitmap(image);
        }

        string newPath = System.IO.Path.ChangeExtension(new System.IO.FileInfo(fileName).FullName, ".png");

        using (bitmapImage)
          bitmapImage.Save(newPath, System.Drawing.Imaging.ImageFormat.Png);
        return newPath;
      }
      catch (Exception)
      {
        return fileName;
      }
    }

    /// <summary>
    /// Deletes each attached file that exists; the first failure stops the remaining deletes and is
    /// swallowed.
    /// </summary>
    private static void RemoveFile(TeamAnalysis.Models.AnalizeSendDto analize)
    {
      try
      {
        if (analize.AudioFile != null && System.IO.File.Exists(analize.AudioFile.FullName))
        {
          System.IO.File.Delete(analize.AudioFile.FullName);
        }
        if (analize.TemplateFile != null && System.IO.File.Exists(analize.TemplateFile.FullName))
        {
          System.IO.File.Delete(analize.TemplateFile.FullName);
        }
        if (analize.ImageFile != null && System.IO.File.Exists(analize.ImageFile.FullName))
        {
          System.IO.File.Delete(analize.ImageFile.FullName);
        }
      }
      catch (Exception)
      {

      }
    }

    public static int _period;

    public static void downloadTemplate(int accountNr, [MarshalAs(UnmanagedType.LPWStr)] string symbol, [MarshalAs(UnmanagedType.LPWStr)] string mt4path)
    {
    }

    private static int getPeriod()
    {
      return _period;
    }
  }
}
