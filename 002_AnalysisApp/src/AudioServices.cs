using NAudio.Wave; // NuGet Naudio
using NAudio.Lame; // NuGet NAudio.Lame 
using System;
using System.Windows.Forms;

namespace AnalysisApp
{
  public class AudioServices
  {

    /// <summary>
    /// bitRate is in kbps.
    /// </summary>
    public static void WaveToMP3(string waveFileName, string mp3FileName, int bitRate = 128)
    {
      using (var reader = new AudioFileReader(waveFileName))
      using (var writer = new LameMP3FileWriter(mp3FileName, reader.WaveFormat, bitRate))
        reader.CopyTo(writer);
    }
  }

  /// <summary>
  /// Plays one audio file at a time; a file that cannot be played is reported to the user.
  /// </summary>
  public class AudioPlayer
  {
    private WaveOutEvent waveOut;
    private AudioFileReader reader;

    public void Play(string path)
    {
      Stop();
      try
      {
        reader = new AudioFileReader(path);
        waveOut = new WaveOutEvent();
        waveOut.Init(reader);
        waveOut.Play();
      }
      catch (Exception ex)
      {
        Stop();
        MessageBox.Show("Nie udało się odtworzyć nagrania.\r\n" + ex.Message, "Odtwarzanie", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    public void Stop()
    {
      waveOut?.Dispose();
      waveOut = null;
      reader?.Dispose();
      reader = null;
    }
  }
}
