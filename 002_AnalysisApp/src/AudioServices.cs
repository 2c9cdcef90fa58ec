using NAudio.Wave; // NuGet Naudio
using NAudio.Lame; // NuGet NAudio.Lame 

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
}
