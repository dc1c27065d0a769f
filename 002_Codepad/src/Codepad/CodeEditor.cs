/*
 * Wraps a text-editor control as the IDE's Editor for one source file. The constructor loads the
 * file and attaches folding, symbol markup and word lookup; the file methods turn CRLF into LF on
 * load and back on save. A text change refreshes the folds and sets the modified flag unless a
 * load is running. A caret move refreshes the symbol markers and raises the caret and selection
 * events. LoadTime holds the file's write time after each load or save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using Editor.Markers;
using Editor.View;

namespace Codepad
{
	/// <summary>
	/// The code editor: the text-editor view with the folds of CodeFoldingProvider, the symbol
	/// markers of CodeMarkupProvider and the word lookups of CodeInformation. Line and Column count
	/// from 1.
	/// </summary>
	public class CodeEditor : TextEditorControl, Editor
	{
		public event EventHandler ModeChange;
		public event EventHandler CaretPosition;
		public event EventHandler ModifyChange;
		public event EventHandler FileNameChanged;
		public new event EventHandler SelectionChanged;
		public event CancelEventHandler FileSaving;

		readonly CodeMarkupProvider MarkupProvider;
		readonly CodeInformation Information;
		string PathFileName = "";
		/// <summary>
		/// The symbol whose markers are shown; the markers are rebuilt only when it changes.
		/// </summary>
		string MarkedSymbol;
		bool Modified;
		/// <summary>
		/// True only while LoadFile assigns Text, so the text change this causes doesn't count as
		/// an edit.
		/// </summary>
		bool Loading;
		EditMode EditMode = EditMode.INS;

		public DateTime LoadTime {
			get;
			set;
		} = DateTime.Now;

		public CodeEditor(Control owner, string filename, bool folding)
		{
			Parent = owner;
			Dock = DockStyle.Fill;
			Font = new Font("Courier New", 10);
			// folding collapses the regions when the file is first shown.
			FoldingStrategy = new CodeFoldingProvider(this, folding);
			MarkupProvider = new CodeMarkupProvider(this);
			Information = new CodeInformation(this);
			base.SelectionChanged += OnCaretMoved;
			TextChanged += OnTextEdited;

			if (File.Exists(filename)) {
				LoadFile(filename);
			}
			// The FileName setter sets the modified flag, and the line after next resets it. A
			// missing file leaves the editor empty but still bound to that name.
			FileName = filename;
			UpdateFileTime();
			Modified = false;
			UpdateFolds(filename);

			Visible = false;
		}

		#region Implementation of Editor interface

		public string FileName {
			get { return PathFileName; }
			set {
				// As in ChartEditor: the backing flag is set without ModifyChange, so the Save in
				// SaveAs writes even an unchanged file.
				Modified = true;
				PathFileName = value;
				if (FileNameChanged != null)
					FileNameChanged(this, EventArgs.Empty);
			}
		}

		public string ShortFileName { get { return Path.GetFileName(FileName); } }

		public EditMode Mode { get { return EditMode; } }

		public bool CanCut { get { return HasSelection; } }

		public bool CanCopy { get { return HasSelection; } }

		public bool CanDelete { get { return HasSelection; } }

		/// <summary>
		/// Clipboard access can throw, for example while another process holds the clipboard; any
		/// failure reports nothing to paste.
		/// </summary>
		public new bool CanPaste {
			get {
				try {
					return Clipboard.ContainsText();
				} catch (Exception) { }
				return false;
			}
		}

		public bool IsModified {
			get { return Modified; }
			set {
				if (Modified != value) {
					Modified = value;
					if (ModifyChange != null)
						ModifyChange(this, EventArgs.Empty);
				}
			}
		}

		public bool HasSelection { get { return SelectionLength > 0; } }

		public bool HasOutlining { get { return Folds.Count > 0; } }

		public bool HasCompletion { get { return false; } }

		public bool HasInformation { get { return true; } }

		public int Line { get { return GetLineFromCharIndex(SelectionStart) + 1; } }

		/// <summary>
		/// Column is the distance from the line's first character, counted from 1. With the caret
		/// at index 25 and the line starting at index 20, it is 6.
		/// </summary>
		public int Column { get { return SelectionStart - GetFirstCharIndexFromLine(Line - 1) + 1; } }

		public string Selection {
			get { return SelectedText; }
			set { SelectedText = value; }
		}

		public object SelectedItem {
			get { return null; }
			set { }
		}

		// The view draws no tabs, spaces, end-of-line marks or cursor line; the settings are kept.
		public int TabIndent { get; set; } = 4;

		public bool ShowTabs { get; set; }

		public bool ShowSpaces { get; set; }

		public bool ShowCursorLine { get; set; }

		public bool ShowEOLMarkers { get; set; }

		public CodeCompletion CodeCompletion { get { return null; } }

		public CodeInformation CodeInformation { get { return Information; } }

		public void Delete()
		{
			if (HasSelection) SelectedText = "";
		}

		public void SetModified()
		{
			IsModified = true;
		}

		public void GotoLine(int line, int pos = 0)
		{
			SelectLine(line, pos, 0);
			ScrollToCaret();
		}

		public void SelectLine(int line, int pos, int length)
		{
			// Line and pos count from 1 and are clamped to at least 1; a negative start index
			// leaves the selection as it is.
			int start = GetFirstCharIndexFromLine(Math.Max(line - 1, 0));
			if (start >= 0) Select(start + Math.Max(pos - 1, 0), length);
		}

		public void CollapsOutlining()
		{
			FoldAll(true);
		}

		public void ToggleAllOutlining()
		{
			ToggleAllFolds();
		}

		public void Print()
		{
			PrintDocument doc = new PrintDocument();
			doc.DocumentName = ShortFileName;
			string[] lines = Lines;
			int next = 0;
			// The line counter is reset at each print run, so a second run starts again at the
			// first line. Each page draws as many line heights as fit between the top and bottom
			// margins: 60 lines for a 900-unit margin height and a 15-unit line height.
			doc.BeginPrint += (s, e) => next = 0;
			doc.PrintPage += (s, e) => {
				float y = e.MarginBounds.Top;
				float height = Font.GetHeight(e.Graphics);
				for (; next < lines.Length && y + height <= e.MarginBounds.Bottom; next++, y += height)
					e.Graphics.DrawString(lines[next], Font, Brushes.Black, e.MarginBounds.Left, y);
				e.HasMorePages = next < lines.Length;
			};
			PrintDialog dlg = new PrintDialog();
			dlg.Document = doc;
			if (dlg.ShowDialog() == DialogResult.OK) doc.Print();
			dlg.Dispose();
			doc.Dispose();
		}
		#endregion

		//File methods
		public void LoadFile(string filename)
		{
			try {
				string text = File.ReadAllText(filename);
				Loading = true;
				// Line ends become single LF characters here; Save joins the lines with CRLF
				// again.
				Text = text.Replace("\r\n", "\n");
				Loading = false;
				ClearUndo();
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				MessageDlg.Show("File error!", "Can't read file " + filename + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
			}
		}

		public bool Save(bool force = false)
		{
			var cea = new CancelEventArgs();
			// As in ChartEditor: force only raises FileSaving; the file is written only when
			// IsModified is true and no handler cancelled.
			if (IsModified || force)
				if (FileSaving != null)
					FileSaving(this, cea);

			if (IsModified && !cea.Cancel) {
				try {
					File.WriteAllText(FileName, string.Join("\r\n", Lines));
					UpdateFileTime();
					IsModified = false;
				} catch (IOException) {
					MessageDlg.Show("File error!", "Can't save modified file " + FileName + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
				} catch (UnauthorizedAccessException) {
					MessageDlg.Show("File is write protected!", "Can't save modified file " + FileName + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
				}
			}
			// True when nothing is left unsaved, which includes an unmodified file that isn't
			// written; false after a cancelled save or a failed write.
			return (IsModified == false);
		}

		public bool SaveAs(string filename)
		{
			FileName = filename;
			return Save();
		}

		public void UpdateFileTime()
		{
			if (File.Exists(FileName)) {
				LoadTime = File.GetLastWriteTime(FileName);
			} else {
				LoadTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Discards the edits: the file is read again and the editor is marked unmodified.
		/// </summary>
		public void ReloadFile()
		{
			LoadFile(FileName);
			UpdateFileTime();
			IsModified = false;
		}

		#region overrides
		void OnTextEdited(object sender, EventArgs e)
		{
			// Folds are recomputed on every text change, including the one a load makes.
			UpdateFolds(FileName);
			if (!Loading) IsModified = true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Insert toggles between insert and overwrite mode, and the key still goes on to the
			// base control.
			if (e.KeyData == Keys.Insert) {
				EditMode = (EditMode == EditMode.INS) ? EditMode.OVR : EditMode.INS;
				if (ModeChange != null)
					ModeChange(this, EventArgs.Empty);
			}
			base.OnKeyDown(e);
		}

		/// <summary>
		/// With the caret before 'b' in "abc" in overwrite mode, typing 'x' selects the 'b' so it
		/// is replaced, giving "axc". At a line end or at the end of the text, the character is
		/// inserted.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Overwrite: a typed character takes the place of the one right of the caret.
			if (EditMode == EditMode.OVR && !Char.IsControl(e.KeyChar) && SelectionLength == 0
				&& SelectionStart < TextLength && Text[SelectionStart] != '\n')
				SelectionLength = 1;
			base.OnKeyPress(e);
		}

		void OnCaretMoved(object sender, EventArgs e)
		{
			// The user symbol under the caret and its uses get markers.
			string symbol = (SelectionLength == 0) ? Information.GetSymbol(0, 0) : null;
			// A selection clears the markers, since no symbol is looked up while text is selected.
			if (symbol != MarkedSymbol) {
				MarkedSymbol = symbol;
				SetMarkers(symbol != null ? MarkupProvider.GenerateSymbolMarkers(Document, symbol) : new List<Marker>());
			}
			if (CaretPosition != null)
				CaretPosition(this, EventArgs.Empty);
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}
		#endregion
	}
}
