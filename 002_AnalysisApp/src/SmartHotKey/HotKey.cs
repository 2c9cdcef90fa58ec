using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SmartHotKey
{
  /// <summary>
  /// Registers system-wide hot keys ("Control+Shift+P": modifiers Control, Alt, Shift, Win and a
  /// Keys name) for this control's window and raises HotKeyPressed when one is pressed. Windows
  /// sends WM_HOTKEY; under Mono the user32 stand-in (stubs/user32) grabs the keys in X, and a
  /// timer fetches the presses with its PeekHotKey.
  /// </summary>
  public class HotKey : Control
  {
    private const int WM_HOTKEY = 0x0312;
    private readonly Dictionary<int, string> keys = new Dictionary<int, string>();
    private readonly Timer poll = new Timer { Interval = 50 };
    private int lastId;

    [DllImport("user32.dll")]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);
    [DllImport("user32.dll")]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    [DllImport("user32.dll")]
    private static extern int PeekHotKey(IntPtr hWnd);

    public event EventHandler<HotKeyEventArgs> HotKeyPressed;

    public HotKey()
    {
      poll.Tick += (s, e) =>
      {
        int id;
        while (IsHandleCreated && (id = PeekHotKey(Handle)) >= 0)
        {
          OnHotKey(id);
        }
      };
    }

    /// <summary>
    /// Returns false when the string names no key or the key is taken by another program.
    /// </summary>
    public bool AddHotKey(string hotKey)
    {
      uint modifiers = 0;
      Keys key = Keys.None;
      foreach (string part in hotKey.Split('+'))
      {
        switch (part.Trim())
        {
          case "Alt": modifiers |= 1; break;
          case "Control": modifiers |= 2; break;
          case "Shift": modifiers |= 4; break;
          case "Win": modifiers |= 8; break;
          default:
            if (!Enum.TryParse(part.Trim(), true, out key))
            {
              return false;
            }
            break;
        }
      }
      if (key == Keys.None || !RegisterHotKey(Handle, ++lastId, modifiers, (uint)key))
      {
        return false;
      }
      keys[lastId] = hotKey;
      poll.Enabled = Environment.OSVersion.Platform == PlatformID.Unix;
      return true;
    }

    public void RemoveAllKeys()
    {
      foreach (int id in keys.Keys)
      {
        UnregisterHotKey(Handle, id);
      }
      keys.Clear();
      poll.Enabled = false;
    }

    protected override void WndProc(ref Message m)
    {
      if (m.Msg == WM_HOTKEY)
      {
        OnHotKey((int)m.WParam);
      }
      base.WndProc(ref m);
    }

    private void OnHotKey(int id)
    {
      string hotKey;
      if (keys.TryGetValue(id, out hotKey))
      {
        HotKeyPressed?.Invoke(this, new HotKeyEventArgs { HotKey = hotKey });
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        RemoveAllKeys();
        poll.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
