/*
 * Holds the environment options as public fields, reads and writes them as registry values, and
 * edits them in a form. ShowDialog copies the fields into the controls, runs the modal dialog and
 * copies the controls back only on OK, so a cancelled dialog leaves every field as it was. The
 * thirteen flag options go through the Values property, whose array order matches CheckNames and
 * the Checks boxes, so the three must change together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// The environment options, kept in the registry section given to Load/SaveToRegistry. The
	/// dialog shows the current values and takes them back only when closed with OK.
	/// </summary>
	public class OptionsDialog : DialogForm
	{
		/// <summary>
		/// An empty string stands for the Default theme: ShowDialog stores "" when the first entry
		/// is chosen.
		/// </summary>
		public string ColorTheme = "";
		public string ModulesFolder = "";
		public bool CRLFIn;
		public bool CRLFOut;
		public bool LocalEcho;
		public bool FormatAsHex;
		public bool TabsAndSpaces;
		public bool EndOfLineMarkers;
		public bool HighlightCursorLine;
		public bool ReopenLastFiles = true;
		public bool DefaultFolding;
		public bool WriteListfile;
		public bool WriteHexfile;
		public bool EnableDebug;
		public bool SymbolInfo;
		public Font EditorFont = new Font("Consolas", 10);
		public int TabIndents = 4;
		public AutoReloadMode AutoReloadMode = AutoReloadMode.Ask;

		readonly ComboBox ThemeBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		readonly ComboBox ReloadBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
		readonly NumericUpDown TabBox = new NumericUpDown { Minimum = 1, Maximum = 16 };
		readonly TextBox ModulesBox = new TextBox();
		readonly Button FontBtn = new Button();
		/// <summary>
		/// Thirteen boxes, one for each entry of CheckNames and each slot of Values, in the same
		/// order.
		/// </summary>
		readonly CheckBox[] Checks = new CheckBox[13];
		/// <summary>
		/// Font picked in the font dialog while this dialog is open; it replaces EditorFont only on
		/// OK.
		/// </summary>
		Font SelectedFont;

		static readonly string[] CheckNames = { "Receive CR as CR+LF", "Send CR+LF at end of line", "Local echo", "Show received data as hex",
			"Show tabs and spaces", "Show end of line markers", "Highlight cursor line", "Reopen last files at start", "Collapse outlining initially",
			"Write list file", "Write hex file", "Enable debug output", "Write symbol information" };

		public OptionsDialog()
		{
			Text = "Options";
			ClientSize = new Size(460, 410);

			ThemeBox.Items.AddRange(new object[] { "Default", "Shade", "Night" });
			ReloadBox.Items.AddRange(Enum.GetNames(typeof(AutoReloadMode)));
			FontBtn.Click += OnFontClick;
			var browse = new Button { Text = "...", Size = new Size(30, 23), Location = new Point(418, 102) };
			browse.Click += OnBrowseClick;

			AddRow("Colour theme:", ThemeBox, 12, 160);
			AddRow("Editor font:", FontBtn, 42, 160);
			AddRow("Tab indent:", TabBox, 72, 160);
			AddRow("Modules folder:", ModulesBox, 102, 160);
			ModulesBox.Width = 270;
			Controls.Add(browse);
			AddRow("Reload changed files:", ReloadBox, 132, 160);
			for (int i = 0; i < Checks.Length; i++)
			{
				// Two columns 224 pixels apart and rows 28 pixels apart: box 0 sits at (12,170),
				// box 1 at (236,170) and box 12 at (12,338).
				Checks[i] = new CheckBox { Text = CheckNames[i], AutoSize = true, Location = new Point(12 + (i % 2) * 224, 170 + (i / 2) * 28) };
				Controls.Add(Checks[i]);
			}

			AddButtons(new Point(292, 375), new Size(75, 23));
		}

		/// <summary>
		/// The getter builds a fresh array, so changing it touches no field until it is assigned
		/// back through the setter.
		/// </summary>
		bool[] Values
		{
			get { return new[] { CRLFIn, CRLFOut, LocalEcho, FormatAsHex, TabsAndSpaces, EndOfLineMarkers, HighlightCursorLine, ReopenLastFiles, DefaultFolding, WriteListfile, WriteHexfile, EnableDebug, SymbolInfo }; }
			set
			{
				CRLFIn = value[0]; CRLFOut = value[1]; LocalEcho = value[2]; FormatAsHex = value[3]; TabsAndSpaces = value[4]; EndOfLineMarkers = value[5];
				HighlightCursorLine = value[6]; ReopenLastFiles = value[7]; DefaultFolding = value[8]; WriteListfile = value[9]; WriteHexfile = value[10];
				EnableDebug = value[11]; SymbolInfo = value[12];
			}
		}

		public new DialogResult ShowDialog(IWin32Window owner)
		{
			// IndexOf gives -1 for a theme name not in the list, which Math.Max turns into 0, the
			// Default entry.
			ThemeBox.SelectedIndex = Math.Max(0, ThemeBox.Items.IndexOf(ColorTheme));
			// The list position must equal the enum's numeric value, which holds while the values
			// run 0, 1, 2 and so on, since Enum.GetNames lists names in value order.
			ReloadBox.SelectedIndex = (int)AutoReloadMode;
			// NumericUpDown throws when Value is set outside Minimum..Maximum, so a stored 0 shows
			// as 1 and a stored 20 as 16.
			TabBox.Value = Math.Max(TabBox.Minimum, Math.Min(TabBox.Maximum, TabIndents));
			ModulesBox.Text = ModulesFolder;
			SelectedFont = EditorFont;
			FontBtn.Text = EditorFont.Name + ", " + EditorFont.SizeInPoints + "pt";
			bool[] values = Values;
			for (int i = 0; i < Checks.Length; i++)
				Checks[i].Checked = values[i];

			DialogResult result = base.ShowDialog(owner);
			if (result == DialogResult.OK)
			{
				ColorTheme = ThemeBox.SelectedIndex == 0 ? "" : ThemeBox.Text;
				AutoReloadMode = (AutoReloadMode)ReloadBox.SelectedIndex;
				TabIndents = (int)TabBox.Value;
				ModulesFolder = ModulesBox.Text;
				EditorFont = SelectedFont;
				for (int i = 0; i < Checks.Length; i++)
					values[i] = Checks[i].Checked;
				// The array read before the dialog opened is overwritten with the box states, then
				// spread back to the fields.
				Values = values;
			}
			return result;
		}

		void OnFontClick(object sender, EventArgs e)
		{
			using (var dlg = new FontDialog { Font = SelectedFont, FixedPitchOnly = true })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					SelectedFont = dlg.Font;
					FontBtn.Text = SelectedFont.Name + ", " + SelectedFont.SizeInPoints + "pt";
				}
			}
		}

		void OnBrowseClick(object sender, EventArgs e)
		{
			var dlg = new FolderSelect.FolderSelectDialog();
			// Sets the folder dialog's Location to the bottom left corner of the text box,
			// converted to screen coordinates.
			dlg.Location = PointToScreen(new Point(ModulesBox.Left, ModulesBox.Bottom));
			if (dlg.ShowDialog(this) == DialogResult.OK)
				ModulesBox.Text = dlg.FullPath;
		}

		/// <summary>
		/// The names CRLFOut, LocalEcho, AutoReload, CollapsInitially, HighlightCursorLine and
		/// ModulesFolder are the ones Setup writes.
		/// </summary>
		public void LoadFromRegistry(string name)
		{
			var reg = new RegSection(name, false);
			ColorTheme = reg.GetString("ColorTheme", "");
			ModulesFolder = reg.GetString("ModulesFolder", "");
			CRLFIn = reg.GetBool("CRLFIn", false);
			CRLFOut = reg.GetBool("CRLFOut", false);
			LocalEcho = reg.GetBool("LocalEcho", false);
			FormatAsHex = reg.GetBool("FormatAsHex", false);
			TabsAndSpaces = reg.GetBool("TabsAndSpaces", false);
			EndOfLineMarkers = reg.GetBool("EndOfLineMarkers", false);
			HighlightCursorLine = reg.GetBool("HighlightCursorLine", false);
			ReopenLastFiles = reg.GetBool("ReopenLastFiles", true);
			// DefaultFolding is stored under CollapsInitially and AutoReloadMode under AutoReload;
			// SaveToRegistry uses the same names.
			DefaultFolding = reg.GetBool("CollapsInitially", false);
			WriteListfile = reg.GetBool("WriteListfile", false);
			WriteHexfile = reg.GetBool("WriteHexfile", false);
			EnableDebug = reg.GetBool("EnableDebug", false);
			SymbolInfo = reg.GetBool("SymbolInfo", false);
			TabIndents = reg.GetInteger("TabIndents", 4);
			AutoReloadMode = (AutoReloadMode)reg.GetInteger("AutoReload", (int)AutoReloadMode.Ask);
			string font = reg.GetString("EditorFont", "");
			// An empty string keeps the current EditorFont; otherwise the string written by
			// SaveToRegistry is turned back into a Font.
			if (font != "")
				EditorFont = (Font)TypeDescriptor.GetConverter(typeof(Font)).ConvertFromInvariantString(font);
			reg.Close();
		}

		public void SaveToRegistry(string name)
		{
			var reg = new RegSection(name, false);
			reg.SetString("ColorTheme", ColorTheme);
			reg.SetString("ModulesFolder", ModulesFolder);
			reg.SetBool("CRLFIn", CRLFIn);
			reg.SetBool("CRLFOut", CRLFOut);
			reg.SetBool("LocalEcho", LocalEcho);
			reg.SetBool("FormatAsHex", FormatAsHex);
			reg.SetBool("TabsAndSpaces", TabsAndSpaces);
			reg.SetBool("EndOfLineMarkers", EndOfLineMarkers);
			reg.SetBool("HighlightCursorLine", HighlightCursorLine);
			reg.SetBool("ReopenLastFiles", ReopenLastFiles);
			reg.SetBool("CollapsInitially", DefaultFolding);
			reg.SetBool("WriteListfile", WriteListfile);
			reg.SetBool("WriteHexfile", WriteHexfile);
			reg.SetBool("EnableDebug", EnableDebug);
			reg.SetBool("SymbolInfo", SymbolInfo);
			reg.SetInteger("TabIndents", TabIndents);
			reg.SetInteger("AutoReload", (int)AutoReloadMode);
			// The invariant-culture string is what LoadFromRegistry reads back with the same
			// converter.
			reg.SetString("EditorFont", TypeDescriptor.GetConverter(typeof(Font)).ConvertToInvariantString(EditorFont));
			reg.Close();
		}
	}
}
