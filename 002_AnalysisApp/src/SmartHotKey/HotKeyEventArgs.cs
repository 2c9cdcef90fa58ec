/*
 * Event data for a hot key press, holding the hot key as a string.
 */
using System;

namespace SmartHotKey
{
  public class HotKeyEventArgs : EventArgs
  {
    public string HotKey { get; set; }
  }
}
