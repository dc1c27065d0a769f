/*
 * Keeps application settings as text values in one subkey under HKEY_CURRENT_USER, named from the
 * section name given to the constructor. The constructor opens or creates that subkey, optionally
 * wiping it first, and holds it until Close, so every setter and getter works on the same open
 * key. Numbers, flags, sizes, points, window states and lists are all written as strings. Each
 * getter parses them back and falls back to the caller's preset when the value is missing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using Win32 = Microsoft.Win32;

namespace Persistence {
  class RegSection {
    const String Company = "Tordavio";
    const String Product = "DownloadUtility";

    Win32.RegistryKey Key = null;
    String Section = null;

    /// <summary>
    /// With delete set, the existing section is removed before CreateSubKey opens a new, empty one,
    /// so no stale values survive.
    /// </summary>
    public RegSection(String name, Boolean delete = false) {
      Section = "Software\\" + Company + "\\" + Product + "\\" + name;
      if (delete)
        if (Win32.Registry.CurrentUser.OpenSubKey(Section) != null)
          Win32.Registry.CurrentUser.DeleteSubKey(Section);
      Key = Win32.Registry.CurrentUser.CreateSubKey(Section);
    }

    public void SetInteger(String name, Int32 value) {
      if (Key != null)
        Key.SetValue(name, value.ToString(), Win32.RegistryValueKind.String);
    }

    /// <summary>
    /// Flags are stored as "1" or "0"; GetBool treats any other text as false.
    /// </summary>
    public void SetBool(String name, Boolean value) {
      if (Key != null)
        Key.SetValue(name, value ? "1" : "0", Win32.RegistryValueKind.String);
    }

    public void SetDouble(String name, Double value) {
      if (Key != null)
        Key.SetValue(name, value.ToString(), Win32.RegistryValueKind.String);
    }

    public void SetString(String name, String value) {
      if (Key != null)
        Key.SetValue(name, value, Win32.RegistryValueKind.String);
    }

    /// <summary>
    /// Stored as name0, name1, and so on. Entries from a longer earlier list are removed.
    /// </summary>
    public void SetStringList(String name, String[] value) {
      if (Key != null) {
        for (int i = 0; i < value.Length; i++)
          Key.SetValue(name + i.ToString(), value[i], Win32.RegistryValueKind.String);
        // Deleting from value.Length upward stops at the first gap: overwriting a five-item list
        // with two items removes entries 2, 3 and 4.
        for (int i = value.Length; Key.GetValue(name + i.ToString()) != null; i++)
          Key.DeleteValue(name + i.ToString());
      }
    }

    public void SetStringList(String name, List<String> value) {
      if (Key != null) {
        String[] v = value.ToArray();
        SetStringList(name, v);
      }
    }

    /// <summary>
    /// Example: Size(800, 600) is stored as "800,600", which GetSize splits at the first comma.
    /// </summary>
    public void SetSize(String name, Size size) {
      if (Key == null) return;
      SetString(name, size.Width.ToString() + "," + size.Height.ToString());
    }

    public void SetPoint(String name, Point point) {
      if (Key == null) return;
      SetString(name, point.X.ToString() + "," + point.Y.ToString());
    }

    /// <summary>
    /// A state outside these three writes nothing and leaves any earlier entry in place.
    /// </summary>
    public void SetWindowState(String name, FormWindowState state) {
      switch (state) {
        case FormWindowState.Normal: SetString(name, "Normal"); break;
        case FormWindowState.Minimized: SetString(name, "Minimized"); break;
        case FormWindowState.Maximized: SetString(name, "Maximized"); break;
      }
    }

    public Boolean GetBool(String name, Boolean preset = false) {
      if (Key != null) {
        String b = Key.GetValue(name, preset ? "1" : "0").ToString();
        return (b == "1");
      } else return preset;
    }
    
    public Int32 GetInteger(String name, Int32 preset) {
      if (Key != null) {
        // The preset is the default value, so a missing entry becomes its text and converts
        // straight back; stored text that is not an Int32 makes Convert.ToInt32 throw
        // FormatException.
        String i = Key.GetValue(name, preset).ToString();
        return Convert.ToInt32(i);
      } else return preset;
    }

    public Double GetDouble(String name, Double preset) {
      if (Key != null) {
        String n = Key.GetValue(name, preset).ToString();
        return Convert.ToDouble(n);
      } else return preset;
    }

    public String GetString(String name, String preset = "") {
      if (Key != null)
        return Key.GetValue(name, preset).ToString();
      else return preset;
    }

    /// <summary>
    /// Reads name0, name1, and so on up to the first missing entry; other values in the section
    /// are not counted.
    /// </summary>
    public String[] GetStringList(String name) {
      // Without an open key the result is null rather than an empty array.
      if (Key != null) {
        int n = 0;
        while (Key.GetValue(name + n.ToString()) != null) n++;
        String[] r = new String[n];
        for (int i = 0; i < n; i++)
          r[i] = Key.GetValue(name + i.ToString()).ToString();
        return r;
      } else return null;
    }

    public Size GetSize(String name, Size preset) {
      // Empty text, whether absent or stored empty, yields the preset unchanged.
      String s = GetString(name, "");
      if (s != "") {
        Int32 w = preset.Width;
        Int32 h = preset.Height;
        try {
          Int32 p = s.IndexOf(',');
          // p > 0 needs at least one character before the comma; each part is parsed on its own,
          // so "800,abc" gives Size(800, preset.Height).
          if (p > 0) {
            w = Convert.ToInt32(s.Substring(0, p));
            h = Convert.ToInt32(s.Substring(p + 1));
          }
        } catch {
        }
        return new Size(w, h);
      }
      else return preset;
    }

    public Point GetPoint(String name, Point preset) {
      String s = GetString(name, "");
      if (s != "") {
        Int32 x = preset.X;
        Int32 y = preset.Y;
        try {
          Int32 p = s.IndexOf(',');
          if (p > 0) {
            x = Convert.ToInt32(s.Substring(0, p));
            y = Convert.ToInt32(s.Substring(p + 1));
          }
        } catch {
        }
        return new Point(x, y);
      }
      else return preset;
    }

    public FormWindowState GetWindowState(String name, FormWindowState preset) {
      String s = GetString(name, "");
      if (s != "") {
        FormWindowState state = preset;
        // Unknown text matches no case and returns the preset.
        switch (s) {
          case "Normal": state = FormWindowState.Normal;break;
          case "Minimized": state = FormWindowState.Minimized;break;
          case "Maximized": state = FormWindowState.Maximized;break;
        }
        return state;
      }
      else return preset;
    }

    public void Close() {
      if (Key != null)
        Key.Close();
    }
  }
}
