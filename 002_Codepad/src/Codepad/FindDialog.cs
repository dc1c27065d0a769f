/*
 * A dialog built in one of three modes on one layout: the replace row is shown only for Replace,
 * the scope options only for Find All, and From cursor for the other two. Hidden controls still
 * exist, so every property can be read. The dialog starts from the given Find's text, options and
 * history, and OK copies the choices back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Codepad
{
	/// <summary>
	/// Asks for the search text and options of Find, Find All and Replace. OK writes them to the
	/// Find it was given and adds the text to its history.
	/// </summary>
	public class FindDialog : DialogForm
	{
		public enum Mode { Find, FindAll, Replace }

		readonly Find Find;
		readonly Mode DialogMode;
		ComboBox SearchBox;
		ComboBox ReplaceBox;
		CheckBox MatchCaseBox;
		CheckBox WholeWordBox;
		CheckBox FromCursorBox;
		RadioButton CurrentFileBtn;
		RadioButton OpenFilesBtn;
		CheckBox ProjectBox;
		CheckBox SubFoldersBox;

		public FindDialog(Mode mode, Find find, bool allowProject)
		{
			Find = find;
			DialogMode = mode;
			InitializeComponent();
			// Each history entry is offered in both the search box and the replace box.
			foreach (string text in find.History)
			{
				SearchBox.Items.Add(text);
				ReplaceBox.Items.Add(text);
			}
			SearchBox.Text = find.SearchText;
			MatchCaseBox.Checked = find.MatchCase;
			WholeWordBox.Checked = find.WholeWord;
			SubFoldersBox.Checked = find.SubFolders;
			ProjectBox.Enabled = allowProject;
		}

		/// <summary>
		/// An empty text (no selection in the editor) keeps the last search text.
		/// </summary>
		public string SearchText
		{
			set { if (value != "") SearchBox.Text = value; }
		}

		public string ReplaceText { get { return ReplaceBox.Text; } }

		public bool SearchFromCursor { get { return FromCursorBox.Checked; } }

		public bool SearchOpenFiles { get { return OpenFilesBtn.Checked; } }

		public bool SearchProjectDirectory { get { return ProjectBox.Enabled && ProjectBox.Checked; } }

		/// <summary>
		/// Subfolders count only for a project directory search, which is possible only when the
		/// constructor allowed it.
		/// </summary>
		public bool IncludeSubFolders { get { return SearchProjectDirectory && SubFoldersBox.Checked; } }

		/// <summary>
		/// The options line that heads the Find Results, e.g. Find all "count" (match case) in
		/// current file...
		/// </summary>
		public string FindOptions
		{
			get
			{
				string options = "";
				if (MatchCaseBox.Checked) options += ", match case";
				if (WholeWordBox.Checked) options += ", whole word";
				// With both boxes checked, ", match case, whole word" becomes " (match case, whole
				// word)".
				if (options != "") options = " (" + options.Substring(2) + ")";
				return "Find all \"" + SearchBox.Text + "\"" + options + (SearchOpenFiles ? " in all open files..." : " in current file...");
			}
		}

		void OnOkClick(object sender, EventArgs e)
		{
			Find.SearchText = SearchBox.Text;
			Find.MatchCase = MatchCaseBox.Checked;
			Find.WholeWord = WholeWordBox.Checked;
			Find.SubFolders = IncludeSubFolders;
			Find.History.Add(SearchBox.Text);
		}

		void OnProjectChanged(object sender, EventArgs e)
		{
			SubFoldersBox.Enabled = ProjectBox.Checked;
		}

		/// <summary>
		/// Each shown row moves y down, by 30 for a text row and by 26 for an option row. In Find
		/// mode the buttons sit at y 100 and the client height is 134.
		/// </summary>
		void InitializeComponent()
		{
			bool replace = DialogMode == Mode.Replace;
			bool findAll = DialogMode == Mode.FindAll;
			int y = 12;

			Label searchLabel = new Label { Text = "Find what:", Location = new Point(12, y + 3), AutoSize = true, Parent = this };
			SearchBox = new ComboBox { Location = new Point(100, y), Width = 260, Parent = this };
			y += 30;
			Label replaceLabel = new Label { Text = "Replace with:", Location = new Point(12, y + 3), AutoSize = true, Visible = replace, Parent = this };
			ReplaceBox = new ComboBox { Location = new Point(100, y), Width = 260, Visible = replace, Parent = this };
			if (replace) y += 30;
			MatchCaseBox = new CheckBox { Text = "Match case", Location = new Point(12, y), AutoSize = true, Parent = this };
			WholeWordBox = new CheckBox { Text = "Whole word", Location = new Point(190, y), AutoSize = true, Parent = this };
			y += 26;
			FromCursorBox = new CheckBox { Text = "From cursor", Location = new Point(12, y), AutoSize = true, Checked = true, Visible = !findAll, Parent = this };
			CurrentFileBtn = new RadioButton { Text = "Current file", Location = new Point(12, y), AutoSize = true, Checked = true, Visible = findAll, Parent = this };
			OpenFilesBtn = new RadioButton { Text = "All open files", Location = new Point(190, y), AutoSize = true, Visible = findAll, Parent = this };
			y += 26;
			ProjectBox = new CheckBox { Text = "Project directory", Location = new Point(12, y), AutoSize = true, Visible = findAll, Parent = this };
			ProjectBox.CheckedChanged += OnProjectChanged;
			SubFoldersBox = new CheckBox { Text = "Include subfolders", Location = new Point(190, y), AutoSize = true, Enabled = false, Visible = findAll, Parent = this };
			if (findAll) y += 26;

			AddButtons(new Point(204, y + 6), new Size(75, 23));
			OKBtn.Text = replace ? "&Replace" : (findAll ? "Find &All" : "&Find");
			OKBtn.Click += OnOkClick;

			Text = replace ? "Replace" : (findAll ? "Find All" : "Find");
			ClientSize = new Size(372, y + 40);
			StartPosition = FormStartPosition.Manual;
		}
	}
}
