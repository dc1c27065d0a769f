/*
 * Edits a page of chart items (labels, values, shapes, images, buttons) on a scrollable dotted
 * canvas, and implements the Editor interface so the host can handle it like a text editor. Items
 * live in ChartItems and, when ChartItemsBox is set, are mirrored there; adds, removes, reorders
 * and pastes update both, then set IsModified and repaint. Mouse handling is a small state machine
 * over ChartMode: OnMouseDown chooses Dragging or Selecting, OnMouseMove moves items or grows the
 * rubber band, and OnMouseUp applies the selection and returns to None. Pages are saved as text
 * built by WriteToString and parsed by ReadFromString, which strips unquoted whitespace and
 * extracts sections through ReadProperty. Save raises FileSaving so handlers can cancel, then
 * writes the file and clears the modified flag.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Codepad
{
	public class ChartEditor : UserControl, Editor
	{
		public event EventHandler ModifyChange;
		public event EventHandler CaretPosition;
		public event EventHandler FileNameChanged;
		public event EventHandler SelectionChanged;
		public event CancelEventHandler FileSaving;

		/// <summary>
		/// Fixed strip at the left edge in client coordinates. Item positions are measured from its
		/// right edge, so mouse points have Gutter.Width subtracted before hit-testing.
		/// </summary>
		private static Rectangle Gutter = new Rectangle(0, 0, 17, 1505);
		/// <summary>
		/// Virtual canvas size; it becomes AutoScrollMinSize, so scroll bars appear whenever the
		/// control is smaller than this.
		/// </summary>
		private static Size DrawingSize = new Size(2020, 1505);
		
		/// <summary>
		/// Optional list view of the same items; it may be null, and every use checks for that.
		/// </summary>
		private PageItemsView chartItemsBox;
		public PageItemsView ChartItemsBox {
			get { return chartItemsBox; }
			set { chartItemsBox = value; }
		}

		private ChartPageItems chartItems;
		public ChartPageItems ChartItems {
			get { return chartItems; }
			set { chartItems = value; }
		}

		private ChartPageInfo chartInfo;
		public ChartPageInfo ChartInfo {
			get { return chartInfo; }
			set { chartInfo = value; }
		}
		
		/// <summary>
		/// Last-write time of the file when it was loaded or saved, or the current time for an
		/// unnamed page; UpdateFileTime sets it.
		/// </summary>
		public DateTime LoadTime {
			get;
			set;
		} = DateTime.Now;
		
		string PathFileName {
			get;
			set;
		} = "";
		
		/// <summary>
		/// Canvas coordinates, meaning the scroll offset is included but the gutter is not
		/// subtracted. While dragging it is reset to the latest mouse point after each move, so
		/// each move applies only the new delta.
		/// </summary>
		Point MouseDownLocation {
			get;
			set;
		}
		
		Point MouseLocation {
			get;
			set;
		}
		
		ChartMode ChartMode {
			get;
			set;
		}
		
		/// <summary>
		/// Set only when a drag starts on an unselected item; null means the drag moves every
		/// selected, unlocked item.
		/// </summary>
		ChartPageItem DragItem {
			get;
			set;
		}
		
		/// <summary>
		/// Holds either a chart item or ChartInfo, which the Info button selects.
		/// </summary>
		object CurrentItem {
			get;
			set;
		}
		
		bool Modified {
			get;
			set;
		}

		/// <summary>
		/// Positioned in client coordinates near the bottom-right corner, so it does not scroll
		/// with the canvas.
		/// </summary>
		private readonly ChartButton InfoBtn;

		/// <summary>
		/// Constructor
		/// </summary>
		public ChartEditor(Control owner, string filename = "")
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			//Basic settings
			Parent = owner;
			// These settings run after InitializeComponent, so they override its font and other
			// values.
			Font = new Font("Courier New", 10);
			Dock = DockStyle.Fill;
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			AutoScrollMinSize = DrawingSize;
			ResizeRedraw = true;
			DoubleBuffered = true;
			
			SetStyle(ControlStyles.Selectable, true);
			
			InfoBtn = new ChartButton(this, 0, 0, 50, 40, "Info");
			ChartInfo = new ChartPageInfo(this);
			ChartItems = new ChartPageItems(this);

			// A missing file gives an empty page that still takes the name, so the first save
			// creates the file.
			if (File.Exists(filename)) {
				LoadFile(filename);
			}
			
			// The FileName setter marks the page modified. Modified is then reset directly rather
			// than through IsModified, so no ModifyChange event fires during construction.
			FileName = filename;
			UpdateFileTime();
			Modified = false;

			Visible = false;
			// Positions InfoBtn for the current client size before the first paint.
			OnResize(EventArgs.Empty);
		}

		//Reduce flickering
		protected override CreateParams CreateParams {
			get {
				CreateParams createParams = base.CreateParams;
				// Adds the composited extended window style, which double-buffers painting of the
				// window and its children.
				createParams.ExStyle |= 0x02000000;
				return createParams;
			}
		}

		#region Implementation of Editor interface

		/// <summary>
		/// A chart has no text lines, so text-oriented callers see an empty document.
		/// </summary>
		public string[] Lines { get { return new string[0]; } }
		
		public string Selection {
			get { return string.Empty; }
			set { }
		}
		
		/// <summary>
		/// The setter clears all selection first, so only the new value ends up selected. Values
		/// that are not ChartPageItem, such as ChartInfo, become CurrentItem without a Selected
		/// flag.
		/// </summary>
		public object SelectedItem {
			get {
				return CurrentItem;
			}
			set {
				UnselectAll();
				CurrentItem = value;
				var cpi = CurrentItem as ChartPageItem;
				if (cpi != null) {
					cpi.Selected = true;
				}
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns an array only when more than one item is selected; for none or one it returns
		/// null.
		/// </summary>
		public object[] SelectedItems {
			get
			{
				var items = ChartItems.SelectedItems();
				if (items.Count > 1) {
					return items.ToArray();
				}
				return null;
			}
		}
		
		/// <summary>
		/// Marks the page modified and raises FileNameChanged even when the name is unchanged. It
		/// writes Modified directly, so ModifyChange is not raised here.
		/// </summary>
		public string FileName {
			get { return PathFileName; }
			set {
				Modified = true;
				PathFileName = value;
				if (FileNameChanged != null)
					FileNameChanged(this, EventArgs.Empty);
			}
		}

		public string ShortFileName { get { return Path.GetFileName(FileName); } }

		public EditMode Mode {
			get { return EditMode.INS; }
		}

		public bool CanUndo { get { return false; } }

		public bool CanRedo { get { return false; } }
		
		public bool CanCut { get { return HasSelection; } }
		
		public bool CanCopy { get { return HasSelection; } }
		
		public bool CanDelete { get { return HasSelection; } }

		/// <summary>
		/// Clipboard access can throw, in which case it reports false. Text qualifies only when it
		/// begins with "Objects", the same test Paste applies.
		/// </summary>
		public bool CanPaste {
			get {
				try {
					if (Clipboard.ContainsText())
					{
						string text = Clipboard.GetText();
						return (text.IndexOf("Objects") == 0);
					}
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

		public bool HasSelection { get { return ChartItems.HasSelection(); } }

		public bool HasOutlining { get { return false; } }

		public bool HasCompletion { get { return false; } }

		public bool HasInformation { get { return false; } }

		public int Line { get { return (MouseLocation.X < Gutter.Width) ? 0 : MouseLocation.X - Gutter.Width; } }

		public int Column { get { return MouseLocation.Y; } }

		public bool ShowCursorLine { get { return false; } set {} }

		public bool ShowEOLMarkers { get { return false; } set {} }

		public bool ShowSpaces { get { return false; } set {} }

		public bool ShowTabs { get { return false; } set {} }

		public int TabIndent { get { return 4; } set {} }

		public CodeCompletion CodeCompletion { get { return null; } }

		public CodeInformation CodeInformation { get { return null; } }

		public void Undo() { }

		public void Redo() { }

		/// <summary>
		/// Selected items go to the clipboard before removal. If the clipboard write throws, the
		/// catch skips the removal, so nothing is lost.
		/// </summary>
		public void Cut()
		{
			try {
				ChartPageItems selItems = ChartItems.SelectedItems();
				if (selItems.Count > 0) {
					Clipboard.SetText(selItems.WriteToString());
					if (ChartItemsBox != null)
						ChartItemsBox.RemoveItems(selItems);
					ChartItems.RemoveItems(selItems);
					IsModified = true;
					Invalidate();
				}
			} catch (Exception) { }
			Invalidate();
		}
		
		public void Copy()
		{
			try {
				ChartPageItems selItems = ChartItems.SelectedItems();
				if (selItems.Count > 0) {
					Clipboard.SetText(selItems.WriteToString());
				}
			} catch (Exception) { }
		}
		
		/// <summary>
		/// Clears the current selection before adding the pasted items, then rebuilds the list box
		/// from the whole collection rather than adding items one by one.
		/// </summary>
		public void Paste()
		{
			try
			{
				if (Clipboard.ContainsText())
				{
					string text = Clipboard.GetText();
					if (text.StartsWith("Objects"))
					{
						ChartItems.UnselectItems();
						ChartItems.PasteFromString(text);
						if (ChartItemsBox != null)
							ChartItemsBox.UpdateAllItems(ChartItems);
						IsModified = true;
						Invalidate();
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Unlike Cut, this touches no clipboard and catches nothing.
		/// </summary>
		public void Delete()
		{
			ChartPageItems selItems = ChartItems.SelectedItems();
			if (selItems.Count > 0) {
				if (ChartItemsBox != null)
					ChartItemsBox.RemoveItems(selItems);
				ChartItems.RemoveItems(selItems);
				IsModified = true;
				Invalidate();
			}
		}

		public void Print() { }

		protected void ClearChanges()
		{
			IsModified = false;
		}
		#endregion implementation of Editor interface
		
		//File methods
		public string WriteToString()
		{
			// Layout is: header, schema, info section, items section, closing brace, with lines
			// ending in CRLF.
			return	"FrontendVisuPage{\r\nSchema:\"V1.0\";\r\n" +
					chartInfo.WriteToString() +
					chartItems.WriteToString() +
					"}\r\n";
		}
		
		/// <summary>
		/// Returns the text from the first occurrence of name through its terminator, inclusive, or
		/// null if name is absent or ends the content. The character right after name selects the
		/// terminator (':' gives ';', '{' gives '}', '[' gives ']'); any other character yields an
		/// empty string. Terminators inside double quotes are skipped, and nesting is not counted.
		/// For example, name "A" in A:"x;y";B:1; returns A:"x;y"; because the ';' at index 4 is
		/// inside quotes.
		/// </summary>
		string ReadProperty(string content, string name)
		{
			// Returns the index just past the terminator, or content.Length if no terminator is
			// found.
			int PropertyEnds(char delimit, int strpos)
			{
				bool inQuote = false;
				while (strpos < content.Length) {
					char chr = content[strpos++];
					if (chr == '\"')
						inQuote = !inQuote;
					if (chr == delimit && inQuote == false)
						break;
				}
				return strpos;
			}

			int pos = content.IndexOf(name);
			int endpos = pos;
			if (pos >= 0 && (pos + name.Length) < content.Length) {
				char delimiter = content[pos + name.Length];

				switch (delimiter) {
					case ':':
						endpos = PropertyEnds(';', endpos);
						break;
					case '{':
						endpos = PropertyEnds('}', endpos);
						break;
					case '[':
						endpos = PropertyEnds(']', endpos);
						break;
				}
				return content.Substring(pos, endpos - pos);
			}
			return null;
		}

		/// <summary>
		/// Whitespace outside quotes is removed so that ReadProperty finds the delimiter directly
		/// after each name; quoted text keeps its spaces. Input that does not start with
		/// FrontendVisuPage is ignored.
		/// </summary>
		public void ReadFromString(string page)
		{
			string RemoveWhitespaces(string text)
			{
				var sb = new StringBuilder(text.Length);
				bool inQuote = false;

				foreach (var chr in text) {
					if (Char.IsWhiteSpace(chr)) {
						if (inQuote)
							sb.Append(chr);
						continue;
					}
					if (chr == '\"') {
						sb.Append(chr);
						inQuote = !inQuote;
						continue;
					}
					sb.Append(chr);
				}
				return sb.ToString();
			}

			string ppage = RemoveWhitespaces(page);
			if (ppage.StartsWith("FrontendVisuPage")) {
				string infos = ReadProperty(ppage, "VisuPage");
				string objects = ReadProperty(ppage, "Objects");
				if (infos != null)
					ChartInfo.ReadFromString(infos);
				if (objects != null)
					ChartItems.ReadFromString(objects);
			}
		}

		/// <summary>
		/// Clears the items, but not ChartInfo or ChartItemsBox, before parsing. Only IO and access
		/// errors are caught and shown; other exceptions reach the caller.
		/// </summary>
		public void LoadFile(string filename)
		{
			try {
				string text = File.ReadAllText(filename);
				ChartItems.RemoveAllItems();
				ReadFromString(text);
				Invalidate();
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				MessageDlg.Show("File error!", "Can't read file " + filename + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
			}
		}

		/// <summary>
		/// Catches nothing; Save handles the IO and access errors raised here.
		/// </summary>
		public void SaveFile(string filename)
		{
			string content = WriteToString();
			File.WriteAllText(filename, content);
		}

		/// <summary>
		/// FileSaving is raised when the page is modified or force is set, but the write happens
		/// only while IsModified is true and no handler cancelled. The return value is true when
		/// nothing is left unsaved, so a cancel or a failed write on a modified page returns false.
		/// </summary>
		public bool Save(bool force = false)
		{
			var cea = new CancelEventArgs();
			if (IsModified || force)
				if (FileSaving != null)
					FileSaving(this, cea);
			
			if (IsModified && !cea.Cancel) {
				try {
					SaveFile(FileName);
					UpdateFileTime();
					ClearChanges();
				} catch (IOException) {
					MessageDlg.Show("File error!", "Can't save modified file " + FileName + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
				} catch (UnauthorizedAccessException) {
					MessageDlg.Show("File is write protected!", "Can't save modified file " + FileName + ".", MessageDlgButtons.OK, MessageDlgIcon.Error);
				}
			}
			return (IsModified == false);
		}

		/// <summary>
		/// The FileName setter marks the page modified, so Save writes to the new path unless a
		/// FileSaving handler cancels.
		/// </summary>
		public bool SaveAs(string filename)
		{
			FileName = filename;
			return Save();
		}
		
		//Other
		public void UpdateFileTime()
		{
			if (FileName != "") {
				LoadTime = File.GetLastWriteTime(FileName);
			} else {
				LoadTime = DateTime.Now;
			}
		}
		
		/// <summary>
		/// Discards unsaved changes, and clears the modified flag even if LoadFile reported an
		/// error.
		/// </summary>
		public void ReloadFile()
		{
			LoadFile(FileName);
			UpdateFileTime();
			ClearChanges();
		}

		public void SelectAll()
		{
			ChartItems.SelectAll();
			Invalidate();
		}

		public void UnselectAll()
		{
			ChartItems.UnselectItems();
			CurrentItem = null;
			Invalidate();
		}
		
		public void SetModified()
		{
			IsModified = true;
			Invalidate();
		}
		
		/// <summary>
		/// Treats index as an item index and adds that item to the existing selection without
		/// clearing it.
		/// </summary>
		public void GotoLine(int index, int pos = 0)
		{
			if (index >= 0 && index < chartItems.Count) {
				if (ChartItemsBox != null)
					ChartItemsBox.SelectedIndex = index;
				chartItems[index].Selected = true;
				Invalidate();
			}
		}
		
		public void SelectLine(int line, int pos, int length)
		{
		}

		public void CollapsOutlining()
		{
		}

		public void ToggleAllOutlining()
		{
		}

		/// <summary>
		/// Each AddNew method follows the same order: the list box first if present, then the
		/// collection, then the modified flag and a repaint.
		/// </summary>
		public void AddNewLabel()
		{
			ChartPageItem newItem = new ChartLabelItem(this);
			if (newItem != null) {
				if (ChartItemsBox != null)
					ChartItemsBox.Add(newItem);
				ChartItems.Add(newItem);
				IsModified = true;
				Invalidate();
			}
		}
		
		public void AddNewValue()
		{
			ChartPageItem newItem = new ChartValueItem(this);
			if (newItem != null) {
				if (ChartItemsBox != null)
					ChartItemsBox.Add(newItem);
				ChartItems.Add(newItem);
				IsModified = true;
				Invalidate();
			}
		}

		public void AddNewShape()
		{
			ChartPageItem newItem = new ChartShapeItem(this);
			if (newItem != null) {
				if (ChartItemsBox != null)
					ChartItemsBox.Add(newItem);
				ChartItems.Add(newItem);
				IsModified = true;
				Invalidate();
			}
		}

		public void AddNewImage()
		{
			ChartPageItem newItem = new ChartImageItem(this);
			if (newItem != null) {
				if (ChartItemsBox != null)
					ChartItemsBox.Add(newItem);
				ChartItems.Add(newItem);
				IsModified = true;
				Invalidate();
			}
		}
		
		public void AddNewButton()
		{
			ChartPageItem newItem = new ChartButtonItem(this);
			if (newItem != null) {
				if (ChartItemsBox != null)
					ChartItemsBox.Add(newItem);
				ChartItems.Add(newItem);
				IsModified = true;
				Invalidate();
			}
		}

		/// <summary>
		/// DrawItems paints in list order, so moving each selected item to the end puts it on top.
		/// E.g. with [A,B,C,D,E] and B and D selected, the result is [A,C,E,B,D].
		/// </summary>
		public void BringItemsToFront()
		{
			var items = ChartItems.SelectedItems();
			foreach (ChartPageItem item in items) {
				ChartItems.Remove(item);
				ChartItems.Add (item);
				IsModified = true;
			}
			if (IsModified) {
				if (ChartItemsBox != null)
					ChartItemsBox.UpdateAllItems(ChartItems);
			}
			Invalidate();
		}

		/// <summary>
		/// Reinserts the selected items at indices 0, 1, 2 and so on, so they keep their relative
		/// order at the bottom. E.g. with [A,B,C,D,E] and C and E selected, the result is
		/// [C,E,A,B,D].
		/// </summary>
		public void SendItemsToBack()
		{
			var items = ChartItems.SelectedItems();
			int index = 0;
			foreach (ChartPageItem item in items) {
				ChartItems.Remove(item);
				ChartItems.Insert(index++, item);
				IsModified = true;
			}
			if (IsModified) {
				if (ChartItemsBox != null)
					ChartItemsBox.UpdateAllItems(ChartItems);
			}
			Invalidate();
		}

		#region overrides
		/// <summary>
		/// Shortcuts apply only while something is selected; otherwise every key goes to the base
		/// class. Bare arrow keys nudge each selected item by one pixel through
		/// ItemProperties.Move. Arrows combined with a modifier do not match and pass through.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool MoveItems(ChartPageItems items)
			{
				bool moved = false;
				foreach (ChartPageItem item in items) {
					switch (keyData) {
						case Keys.Up:
							item.ItemProperties.Move(0, -1);
							IsModified = true;
							moved = true;
							break;
						case Keys.Down:
							item.ItemProperties.Move(0, 1);
							IsModified = true;
							moved = true;
							break;
						case Keys.Left:
							item.ItemProperties.Move(-1, 0);
							IsModified = true;
							moved = true;
							break;
						case Keys.Right:
							item.ItemProperties.Move(1, 0);
							IsModified = true;
							moved = true;
							break;
					}
				}
				if (moved)
					Invalidate();
				return moved;
			}

			var selItems = ChartItems.SelectedItems();
			if (selItems.Count > 0) {
				switch (keyData) {
					case Keys.Control | Keys.X:
						Cut();
						return true;
					case Keys.Control | Keys.C:
					case Keys.Control | Keys.Insert:
						Copy();
						return true;
					case Keys.Control | Keys.V:
					case Keys.Shift | Keys.Insert:
						Paste();
						return true;
					case Keys.Delete:
					case Keys.Back:
						Delete();
						return true;
					default:
						if (MoveItems(selItems))
							return true;
						break;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// The Info button is tested first, in unscrolled client coordinates, and any click on it
		/// ends handling. Shift or Ctrl toggles an item without starting a drag. A click on an
		/// unselected item makes it the only selection and drags just that item. A click on a
		/// selected item drags the whole selection, and a click on empty canvas starts a rubber
		/// band.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			//Focus control (user needs that to enter text by keyboard)
			Focus();
			//First check if it is a hotspot click
			if (InfoBtn.Contains(e.Location)) {
				if (e.Button == MouseButtons.Left) {
					SelectedItem = ChartInfo;
				}
				return;
			}
			//Then try check chart items
			Point scrollPos = new Point(e.X + HorizontalScroll.Value, e.Y + VerticalScroll.Value);
			Point itemPos = new Point(scrollPos.X - Gutter.Width, scrollPos.Y);
			ChartPageItem item = ChartItems.FindItem(itemPos);
			//Selection mode
			if (e.Button == MouseButtons.Left) {
				MouseDownLocation = scrollPos;
				if (item != null) {
					if (((ModifierKeys & Keys.Shift) == Keys.Shift) ||
						 (ModifierKeys & Keys.Control) == Keys.Control) {
						item.Selected = !item.Selected;
						if (SelectionChanged != null)
							SelectionChanged(this, EventArgs.Empty);
					} else
					if (item.Selected == false) {
						ChartMode = ChartMode.Dragging;
						SelectedItem = item;
						DragItem = item;
					} else {
						ChartMode = ChartMode.Dragging;
					}
					Invalidate();
				} else {
					ChartMode = ChartMode.Selecting;
				}
			} else if (e.Button == MouseButtons.Right) {
				if (item != null) {
					if (item.Selected == false) {
						SelectedItem = item;
						Invalidate();
					}
				} else {
					UnselectAll();
				}
			}
		}

		/// <summary>
		/// The drag delta is down point minus current point, subtracted from positions. E.g. a move
		/// from X 100 to 105 gives diff.X -5, so the item moves +5. Locked items stay put.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			MouseLocation = new Point(e.X + HorizontalScroll.Value, e.Y + VerticalScroll.Value);
			if (CaretPosition != null)
				CaretPosition(this, EventArgs.Empty);
			if (ChartMode == ChartMode.Dragging) {
				Point diff = new Point(
					MouseDownLocation.X - MouseLocation.X, 
					MouseDownLocation.Y - MouseLocation.Y);
				if (DragItem == null) {
					//search all items
					foreach (ChartPageItem item in ChartItems) {
						Point newloc = new Point(item.Position.X - diff.X, item.Position.Y - diff.Y);
						if (item.Selected && item.ItemProperties.Locked == false) {
							if (item.Position != newloc)
								IsModified = true;
							item.Position = newloc;
						}
					}
				} else {
					if (DragItem.ItemProperties.Locked == false) {
						Point newloc = new Point(DragItem.Position.X - diff.X, DragItem.Position.Y - diff.Y);
						if (DragItem.Position != newloc)
							IsModified = true;
						DragItem.Position = newloc;
					}
				}
				
				MouseDownLocation = MouseLocation;
				Invalidate();
			} else if (ChartMode == ChartMode.Selecting) {
				Invalidate();
			} else {
				// Passes raw client coordinates because InfoBtn is not scrolled.
				OnMouseOver(e.Location);
			}
		}
		
		/// <summary>
		/// The rubber band is normalized with Min and Abs so dragging works in any direction. E.g.
		/// a drag from (300,200) to (100,50) gives X 100, Y 50, W 200, H 150, and X becomes 83
		/// after the gutter shift. Otherwise, releasing over empty canvas clears the selection.
		/// Only the left button ends a mode.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				if (ChartMode == ChartMode.Selecting) {
					Rectangle r = new Rectangle(
						Math.Min(MouseDownLocation.X, MouseLocation.X),
						Math.Min(MouseDownLocation.Y, MouseLocation.Y),
						Math.Abs(MouseDownLocation.X - MouseLocation.X),
						Math.Abs(MouseDownLocation.Y - MouseLocation.Y));
					r.X -= Gutter.Width;
					ChartItems.SelectItems(r);
				} else {
					Point itemPos = new Point(MouseLocation.X - Gutter.Width, MouseLocation.Y);
					if (ChartItems.FindItem(itemPos) == null) {
						ChartItems.UnselectItems();
					}
				}
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
				ChartMode = ChartMode.None;
				DragItem = null;
				Invalidate();
			}
		}
		
		/// <summary>
		/// Reports the origin as the mouse position to caret listeners and to the Info button's
		/// hover check.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			MouseLocation = new Point(0, 0);
			if (CaretPosition != null)
				CaretPosition(this, EventArgs.Empty);
			OnMouseOver(MouseLocation);
 		}
		
		/// <summary>
		/// Repaints only when InfoBtn.MouseOver returns true.
		/// </summary>
		protected void OnMouseOver(Point location)
		{
			if (InfoBtn.MouseOver(location)) {
				Invalidate();
			}
		}

		/// <summary>
		/// Keeps the button 10 pixels from the bottom-right corner; e.g. a 585×326 client area with
		/// a 50×40 button gives Left 525 and Top 276.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (InfoBtn != null) {
				InfoBtn.Top = ClientRectangle.Height - InfoBtn.Height - 10;
				InfoBtn.Left = ClientRectangle.Width - InfoBtn.Width - 10;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// rBound is the canvas right of the gutter, 2020-17-5 = 1998 wide, shifted by the negative
		/// scroll offsets. The grid, items and rubber band scroll; the button and gutter are drawn
		/// last in client coordinates, so they stay fixed and on top.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			//Bounding rectangles
			Rectangle rBound = new Rectangle(Gutter.Width, 
			                                 Gutter.Top, 
			                                 DrawingSize .Width - Gutter.Width - 5, 
			                                 DrawingSize.Height - (Gutter.Top * 2));
			Point rScroll = new Point(-HorizontalScroll.Value,
			                          -VerticalScroll.Value);

			Graphics graphics = e.Graphics;
			graphics.SmoothingMode = SmoothingMode.Default;

			rBound.Offset(rScroll);
			DrawGrid(graphics, rBound);
			DrawItems(graphics, rBound);

			if (ChartMode == ChartMode.Selecting) {
				Rectangle rFrame = new Rectangle(
					Math.Min(MouseDownLocation.X, MouseLocation.X),
					Math.Min(MouseDownLocation.Y, MouseLocation.Y),
					Math.Abs(MouseDownLocation.X - MouseLocation.X),
					Math.Abs(MouseDownLocation.Y - MouseLocation.Y));
				rFrame.Offset(rScroll);
				DrawSelection(graphics, rFrame);
			}
			
			DrawButton(graphics, ClientRectangle);
			DrawGutter(graphics, Gutter);
		}
		
		void DrawSelection(Graphics graphics, Rectangle frame)
		{
			Pen selDot = new Pen(Color.Gray, 1.1f);
			selDot.DashStyle = DashStyle.Dot;
			graphics.DrawRectangle(selDot, frame);
		}
		
		void DrawGutter(Graphics graphics, Rectangle gutter)
		{
			//Create some brushes
			Brush gray = new SolidBrush(SystemColors.ButtonFace);
			Pen light = new Pen(SystemColors.ButtonFace);
			//Draw gutter block
			graphics.FillRectangle(gray, gutter);
			graphics.DrawRectangle(light, gutter);
		}
		
		/// <summary>
		/// Dots sit every 16 pixels, starting 8 in; e.g. at zero scroll the columns are at X 25,
		/// 41, 57. The page area is drawn translucently over them.
		/// </summary>
		void DrawGrid(Graphics graphics, Rectangle bounds)
		{
			const int gridSpacing = 16;
			PageInfoProperties info = ChartInfo.Properties;
			// area is the page area taken from the page width and height; strip is a 22 pixel strip
			// along its bottom edge.
			var strip = new Rectangle(bounds.Left + Gutter.Left + 1, bounds.Top + info.Height - 22, info.Width - 1, 22);
			var area = new Rectangle(bounds.Left + Gutter.Left + 1, bounds.Top, info.Width - 1, info.Height);

			Brush grayTrans = new SolidBrush(Color.FromArgb(20, Color.Silver));
			Brush grayTrans2 = new SolidBrush(Color.FromArgb(10, Color.Silver));

			Pen light = new Pen(Color.LightGray);
			Pen dim = new Pen(Color.DimGray);

			//Grid
			for(int i = bounds.Left + (gridSpacing / 2); i < bounds.Right ; i += gridSpacing) {
				for (int j = bounds.Top + (gridSpacing / 2); j < bounds.Bottom; j += gridSpacing) { 
					// A half-pixel rectangle renders as a single dot.
					graphics.DrawRectangle(dim, i, j, .5f, .5f);
				}
			}

			graphics.FillRectangle(grayTrans2, strip);
			graphics.DrawRectangle(light, strip);

			graphics.FillRectangle(grayTrans, area);
			graphics.DrawRectangle(light, area);
		}

		void DrawItems(Graphics graphics, Rectangle bounds)
		{
			foreach (ChartPageItem item in ChartItems) {
				item.DrawItem(graphics, bounds);
			}
		}

		void DrawButton(Graphics graphics, Rectangle bounds)
		{
			InfoBtn.Draw(graphics, bounds);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required by the Forms designer
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			//
			// ChartEditor
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Name = "ChartEditor";
			this.Size = new System.Drawing.Size(585, 326);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		
		/// <summary>
		/// Explicit interface members forward to the Control methods of the same name.
		/// </summary>
		void Editor.BringToFront()
		{
			this.BringToFront();
		}
		
		void Editor.Invalidate()
		{
			this.Invalidate();
		}
		
		bool Editor.Focus()
		{
			return this.Focus();
		}
	}
}
