/*
 * Reads and writes typed settings under one per-user registry key, which the constructor opens or
 * creates and Close releases. Every value is stored as a string: numbers via ToString, booleans as
 * "1" or "0", sizes and points as "a,b", window states by name and lists as numbered values. The
 * getters parse this text back, and most fall back to a preset when the key or the value is
 * absent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System;

namespace Codepad
{
	internal class RegSection
	{
		public RegSection( string name, bool delete = false)
		{
			// The key lives under HKEY_CURRENT_USER\Software\Tordavio\Codepad\<name> and is created
			// if missing.
			Section = @"Software\" + Company + @"\" + Product + @"\" + name;
			// With delete set, an existing section is removed first so the key starts empty.
			// DeleteSubKey fails if that section still has child keys.
			if (delete && Registry.CurrentUser.OpenSubKey( Section) != null) Registry.CurrentUser.DeleteSubKey( Section);
			Key = Registry.CurrentUser.CreateSubKey( Section);
		}

		public void SetInteger( string name, int value)
		{
			// If Key is null, each setter does nothing and each getter returns its preset, or null
			// for GetStringList.
			if (Key != null)
			{
				Key.SetValue( name, value.ToString(), RegistryValueKind.String);
			}
		}

		public void SetBool( string name, bool value)
		{
			if (Key != null)
			{
				Key.SetValue( name, value?"1":"0", RegistryValueKind.String);
			}
		}

		public void SetDouble( string name, double value)
		{
			if (Key != null)
			{
				Key.SetValue( name, value.ToString(), RegistryValueKind.String);
			}
		}

		public void SetString( string name, string value)
		{
			if (Key != null)
			{
				Key.SetValue( name, value, RegistryValueKind.String);
			}
		}

		public void SetStringList( string name, string[] value)
		{
			if (Key != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					// A list of three under "Recent" becomes Recent0, Recent1 and Recent2.
					Key.SetValue( name + i.ToString(), value[i], RegistryValueKind.String);
				}
			}
		}

		public void SetStringList( string name, List<string> value)
		{
			if (Key != null)
			{
				SetStringList( name, value.ToArray());
			}
		}

		public void SetSize( string name, Size size)
		{
			if (Key != null)
			{
				SetString( name, size.Width.ToString() + "," + size.Height.ToString());
			}
		}

		public void SetPoint( string name, Point point)
		{
			if (Key != null)
			{
				SetString( name, point.X.ToString() + "," + point.Y.ToString());
			}
		}

		public void SetWindowState( string name, FormWindowState state)
		{
			switch (state)
			{
				case FormWindowState.Normal: SetString( name, "Normal"); break;
				case FormWindowState.Minimized: SetString( name, "Minimized"); break;
				case FormWindowState.Maximized: SetString( name, "Maximized"); break;
			}
		}

		public bool GetBool( string name, bool preset = false)
		{
			if (Key != null)
			{
				// The preset is turned into its stored text, so a missing value yields the preset.
				// Any text other than "1" reads as false.
				return Key.GetValue( name, preset ? "1" : "0").ToString() == "1";
			}
			else return preset;
		}

		public int GetInteger( string name, int preset)
		{
			if (Key != null)
			{
				// Text that is not an integer makes Convert.ToInt32 throw, and there is no
				// fallback.
				return Convert.ToInt32( Key.GetValue( name, preset).ToString());
			}
			else return preset;
		}

		public double GetDouble( string name, double preset)
		{
			if (Key != null)
			{
				return Convert.ToDouble( Key.GetValue( name, preset).ToString());
			}
			else return preset;
		}

		public string GetString( string name, string preset = "")
		{
			if (Key != null)
			{
				return Key.GetValue( name, preset).ToString();
			}
			else return preset;
		}

		public string[] GetStringList( string name)
		{
			if (Key != null)
			{
				// The array gets one slot per value in the whole key, and slot i is read from name
				// followed by i.
				var stringlist = new string[Key.ValueCount];
				for (int i = 0; i < Key.ValueCount; i++)
				{
					stringlist[i] = Key.GetValue( name + i.ToString()).ToString();
				}
				return stringlist;
			}
			else return null;
		}

		public Size GetSize( string name, Size preset)
		{
			var size = GetString( name, "");
			if (size != "")
			{
				int x = preset.Width, y = preset.Height;
				try
				{
					var index = size.IndexOf( ',');
					// A missing comma, or one in first place, keeps the preset, and "800,600"
					// gives 800 by 600. If only the second part fails to parse, the first part
					// already read is kept.
					if (index > 0)
					{
						x = Convert.ToInt32( size.Substring( 0, index));
						y = Convert.ToInt32( size.Substring( index+1));
					}
				}
				catch { }
				return new Size( x, y);
			}
			return preset;
		}

		public Point GetPoint( string name, Point preset)
		{
			var point = GetString( name, "");
			if (point != "")
			{
				int x = preset.X, y = preset.Y;
				try
				{
					var index = point.IndexOf( ',');
					if (index > 0)
					{
						x = Convert.ToInt32( point.Substring( 0, index));
						y = Convert.ToInt32( point.Substring( index+1));
					}
				}
				catch { }
				return new Point( x, y);
			}
			return preset;
		}

		public FormWindowState GetWindowState( string name, FormWindowState preset)
		{
			var state = GetString( name, "");
			if (state != "")
			{
				// Unrecognised text falls back to the preset.
				FormWindowState result = preset;
				switch (state)
				{
					case "Normal": result = FormWindowState.Normal; break;
					case "Minimized": result = FormWindowState.Minimized; break;
					case "Maximized": result = FormWindowState.Maximized; break;
				}
				return result;
			}
			else return preset;
		}

		public void Close()
		{
			// Releases the registry handle. RecentStrings opens a RegSection for each load or save
			// and closes it afterwards.
			if (Key != null)
			{
				Key.Close();
			}
		}

		private const string Company = "Tordavio";
		private const string Product = "Codepad";
		private RegistryKey Key;
		private string Section;
	}
}
