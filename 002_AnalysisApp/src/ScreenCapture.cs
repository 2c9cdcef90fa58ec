using AnalysisApp.Services;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AnalysisApp
{
  public class ScreenCapture
  {
    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
    public static extern IntPtr GetDesktopWindow();

    [DllImport("user32.dll")]
    private static extern IntPtr GetWindowRect(IntPtr hWnd, ref Rect rect); 

    [DllImport("user32.dll")]
    private static extern int GetDpiForWindow(IntPtr hWnd);

    /// <summary> 
    /// Creates an Image object containing a screen shot of the entire desktop 
    /// </summary> 
    public static Image CaptureDesktop()
    {
      return CaptureWindow(GetDesktopWindow());
    }

    /// <summary>
    /// Creates an Image object containing a screen shot of the foreground window
    /// </summary>
    public static Bitmap CaptureActiveWindow()
    {
      return CaptureWindow(GetForegroundWindow());
    }

    /// <summary> 
    /// Creates an Bitmap of the specified window
    /// </summary> 
    /// <param name="handle">The handle to the window. (In windows forms, this is obtained by the Handle property)</param>
    private static Bitmap CaptureWindow(IntPtr handle)
    {
      Rect rect = new Rect();
      GetWindowRect(handle, ref rect);

      float scaleFactor = GetDisplayScaleFactor(handle);

      // Trims are applied in window-rect units before scaling.
      rect.Top += SettingsServices.Settings.DecreaseTop;
      rect.Bottom -= SettingsServices.Settings.DecreaseBottom;
      rect.Left += SettingsServices.Settings.DecreaseLeft;
      rect.Right -= SettingsServices.Settings.DecreaseRight;

      // Negative coordinates, from monitors left of or above the primary one, are not scaled. For
      // example, at scale 1.5, Left 100 becomes 150 while Left -100 stays -100.
      float realLeft = rect.Left < 0 ? rect.Left : rect.Left * scaleFactor;
      float realRight = rect.Right * scaleFactor;
      float realTop = rect.Top < 0 ? rect.Top : rect.Top * scaleFactor;
      float realBottom = rect.Bottom * scaleFactor;
      // With Left 100, Right 900 and scale 1.5, the edges are 150 and 1350, giving a width of
      // 1200.
      var screen = new Rectangle((int)realLeft, (int)realTop, (int)(realRight - realLeft), (int)(realBottom - realTop));

      Bitmap bmp = new Bitmap(screen.Width, screen.Height);

      using (Graphics graphics = Graphics.FromImage(bmp))
      {
        graphics.CopyFromScreen(new Point(screen.Left, screen.Top), Point.Empty, screen.Size);
      }

      // return the image 
      return bmp;
    }

    /// <summary>
    /// Gets current value of Display dpi Factor
    /// </summary>
    /// <param name="windowHandle">The handle to the window. (In windows forms, this is obtained by the Handle property)</param>
    /// <returns>Returns a floating precision value representing the screen dpi scale factor</returns>
    public static float GetDisplayScaleFactor(IntPtr windowHandle)
    {
      try
      {
        int dpi = GetDpiForWindow(windowHandle);
        // 96 dpi is 100% scaling, so 144 dpi gives 1.5. If the call throws, for instance because
        // user32 lacks the function, 1 is used.
        return ((float)dpi) / 96;
      }
      catch
      {
        return 1f;
      }
    }

    /// <summary>
    /// Writes DefaultFilePath + ".jpg". If capturing the foreground window fails, it falls back to
    /// the whole desktop. It returns null only when both attempts fail, showing each error.
    /// </summary>
    public static FileInfo CaptureAnalysis()
    {
      FileInfo imageFile = new FileInfo(Main.DefaultFilePath + ".jpg");
      Exception firstError = null;

      try
      {
        if (File.Exists(imageFile.FullName))
        {
          File.Delete(imageFile.FullName);
        }
        using (var image = CaptureActiveWindow())
          image.Save(imageFile.FullName, ImageFormat.Jpeg);
        return imageFile;
      }
      catch (Exception ex)
      {
        firstError = ex;
        MessageBox.Show(ex.Message);
      }

      if (firstError != null)
      {
        try
        {
          using (var image = CaptureDesktop())
            image.Save(imageFile.FullName, ImageFormat.Jpeg);
          return imageFile;
        }
        catch (Exception ex)
        {
          MessageBox.Show(firstError.Message + "\r\n" + ex.Message);
        }
      }
      return null;
    }

    /// <summary>
    /// Field order must match the Win32 RECT layout: left, top, right, bottom.
    /// </summary>
    private struct Rect
    {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;
    }
  }
}
