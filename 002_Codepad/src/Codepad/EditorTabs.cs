/*
 * Runs a strip of editor tabs with a tab-list button and a close button on its right edge. The
 * code treats the strip's Controls collection as an ordered list: the two buttons sit at indices 0
 * and 1, and tabs follow from index 2, newest first. AddTab, the button handlers and the context
 * menu all route through TabSelect, MakeVisible and the close path. SelectedTab is the shared
 * state: every close, context-menu and navigation action works on it. TabClosing can veto a close,
 * and TabClosed fires before the tab's editor is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace Codepad
{
	/// <summary>
	/// Represents an implementation of a TabStrip component.
	/// </summary>
	public class EditorTabs : ScrollableControl
	{
		/// <summary>
		/// Occurs when the tab has been closed.
		/// </summary>
		public event EventHandler TabClosed;
		/// <summary>
		/// Occurs when the tab has been changed.
		/// </summary>
		public event EventHandler TabChanged;
		/// <summary>
		/// Occurs immediately before the tab is closed.
		/// </summary>
		public event CancelEventHandler TabClosing;

		/// <summary>
		/// Null exactly when the strip holds no tabs; AddTab sets it and DoCloseTab clears it after
		/// the last tab goes.
		/// </summary>
		Tab SelectedTab = null;

		Button MenuButton;
		Button CloseButton;

		ToolStripMenuItem CloseMenuItem;
		ToolStripMenuItem CloseAllMenuItem;
		ToolStripMenuItem ExplorerMenuItem;
		ContextMenuStrip  TabContextMenu;

		/// <summary>
		/// Constructor. Sets up basic info
		/// </summary>
		public EditorTabs(Control parent)
		{
			// Parent is set first, so the strip is already a child when it takes its size from the
			// parent.
			Parent = parent;
			Width = parent.Width;
			Height = parent.Height;
			Dock = DockStyle.Top;
			// The BackColor override checks the buttons for null because they do not exist yet at
			// this point.
			BackColor = SystemColors.Control;
			ForeColor = SystemColors.WindowText;
			Margin = new Padding(3, 3, 3, 0);
			Padding = new Padding(1, 1, 1, 0);

			MenuButton = new Button();
			MenuButton.Parent = this;
			MenuButton.Enabled = false;
			MenuButton.Top = 1;
			// With Height 24, each button is 22 pixels square: Close starts at Width-21 and Menu
			// at Width-42, anchored right so they track resizes.
			MenuButton.Left = Width - 2*(Height-3);
			MenuButton.Width = Height - 2;
			MenuButton.Height = Height - 2;
			MenuButton.FlatStyle = FlatStyle.Flat;
			MenuButton.ForeColor = SystemColors.Window;
			MenuButton.FlatAppearance.BorderColor = BackColor;
			MenuButton.Dock = DockStyle.None;
			MenuButton.Anchor = AnchorStyles.Right;
			MenuButton.TextAlign = ContentAlignment.TopCenter;
			MenuButton.Click += new EventHandler(MenuButtonClick);
			MenuButton.Image = Codepad.Properties.Resources.More;
			MenuButton.ImageAlign = ContentAlignment.MiddleCenter;

			CloseButton = new Button();
			CloseButton.Parent = this;
			CloseButton.Enabled = false;
			CloseButton.Top = 1;
			CloseButton.Left = Width - Height + 3;
			CloseButton.Width = Height - 2;
			CloseButton.Height = Height - 2;
			CloseButton.FlatStyle = FlatStyle.Flat;
			CloseButton.ForeColor = SystemColors.Window;
			CloseButton.FlatAppearance.BorderColor = BackColor;
			CloseButton.Dock = DockStyle.None;
			CloseButton.Anchor = AnchorStyles.Right;
			CloseButton.TextAlign = ContentAlignment.TopCenter;
			CloseButton.Click += new EventHandler(CloseButtonClick);
			CloseButton.Image = Codepad.Properties.Resources.Cross;
			CloseButton.ImageAlign = ContentAlignment.MiddleCenter;

			CloseMenuItem = new ToolStripMenuItem("&Close  ");
			CloseMenuItem.Click += new EventHandler(OnTabCloseClick);
			CloseMenuItem.Image = Codepad.Properties.Resources.Close;
			CloseMenuItem.ShortcutKeys = Keys.F4 | Keys.Control;
			CloseMenuItem.ImageTransparentColor = Color.White;
			CloseMenuItem.Padding = new Padding(0,1,0,1);
			CloseMenuItem.Margin = new Padding(0,1,0,1);

			CloseAllMenuItem = new ToolStripMenuItem("Close &All  ");
			CloseAllMenuItem.Click += new EventHandler(OnTabCloseAllClick);
			CloseAllMenuItem.ShortcutKeys = Keys.F4 | Keys.Shift | Keys.Control;
			CloseAllMenuItem.ImageTransparentColor = Color.White;
			CloseAllMenuItem.Padding = new Padding(0,1,0,1);
			CloseAllMenuItem.Margin = new Padding(0,1,0,1);

			ExplorerMenuItem = new ToolStripMenuItem("Open File E&xplorer  ");
			ExplorerMenuItem.Click += new EventHandler(OnOpenFileExplorerClick);
			ExplorerMenuItem.ImageTransparentColor = Color.White;
			ExplorerMenuItem.Padding = new Padding(0,1,0,1);
			ExplorerMenuItem.Margin = new Padding(0,1,0,1);

			TabContextMenu = new ContextMenuStrip();
			TabContextMenu.Items.Add(CloseMenuItem);
			TabContextMenu.Items.Add(CloseAllMenuItem);
			// A "-" item becomes a separator in the menu.
			TabContextMenu.Items.Add("-");
			TabContextMenu.Items.Add(ExplorerMenuItem);
			TabContextMenu.Opening += new CancelEventHandler(OnTabContextMenuOpening);
			TabContextMenu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
			TabContextMenu.ImageScalingSize = new Size(16, 16);

			// Both buttons start disabled because no tab exists yet.
			UpdateButtons();
		}

		void MenuButtonClick(object sender, EventArgs e)
		{
			ContextMenuStrip Menu = new ContextMenuStrip();
			Point Position = new Point(Left + Width,  Top + Height - 3);

			// Counts down to index 2, so the two buttons are skipped and the oldest tab (highest
			// index) is listed first.
			for (int index = Controls.Count - 1; index >= 2; index--)
			{
				Tab tab = Controls[index] as Tab;

				ToolStripItem item = Menu.Items.Add(tab.Text, null, MenuItemClick);
				item.Padding = new Padding(0, 1, 0, 1);
				item.Margin = new Padding(0, 1, 0, 1);
				item.Tag = tab;
			}

			Menu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
			// Disposed once closed, after a clicked item has had its click.
			Menu.Closed += (s, a) => BeginInvoke(new Action(Menu.Dispose));
			Menu.Show(this, Position.X - Menu.Width - 21, Position.Y);
		}

		void MenuItemClick(object sender, EventArgs e)
		{
			// The Tag set while building the menu carries the tab back to this handler.
			Tab tab = (sender as ToolStripItem).Tag as Tab;

			if (tab != SelectedTab)
			{
				TabSelect(tab);
				MakeVisible(tab);
			}
		}

		void CloseButtonClick(object sender, EventArgs e)
		{
			RequestCloseTab();
		}

		void UpdateButtons()
		{
			// Count > 2 means at least one tab besides the two buttons.
			MenuButton.Enabled = (Controls.Count > 2);
			CloseButton.Enabled = (Controls.Count > 2);
		}

		/// <summary>
		/// Selects new active tab
		/// </summary>
		/// <param name="sender">Tab to select</param>
		public void OnTabSelect(object sender, EventArgs e)
		{
			// sender must be a Tab; anything else reaches TabSelect as null and fails there.
			TabSelect(sender as Tab);
		}

		public void TabSelect(Tab seltab)
		{
			// Copied into a local so the null check and the call see the same handler list.
			EventHandler tabChanged = TabChanged;

			if (SelectedTab != null)	// update the current one and brighten
			{
				SelectedTab.ForeColor = SystemColors.WindowText;
				// Unselected tabs get a slightly lightened control colour, and their hover and
				// press colours are reset.
				SelectedTab.BackColor = ControlPaint.Light(SystemColors.Control, 0.2f);
				SelectedTab.FlatAppearance.BorderColor = BackColor;
				SelectedTab.FlatAppearance.MouseDownBackColor = Color.Empty;
				SelectedTab.FlatAppearance.MouseOverBackColor = Color.Empty;
			}

			// select the new one
			seltab.BackColor = ForeColor;
			seltab.ForeColor = SystemColors.WindowText;
			seltab.FlatAppearance.BorderColor = ForeColor;
			seltab.FlatAppearance.MouseDownBackColor = ForeColor;
			seltab.FlatAppearance.MouseOverBackColor = ForeColor;

			SelectedTab = seltab;		// update cur ref

			if (seltab.Editor != null)
			{
				// Raising the editor within its own parent's z-order shows it over the other tabs'
				// editors.
				seltab.Editor.BringToFront();
			}

			// must be done after the new tab
			// is selected
			if (tabChanged != null)
			{
				tabChanged(seltab, EventArgs.Empty);
			}
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				// Changing the highlight colour repaints the current selection at once.
				base.ForeColor = value;

				if (SelectedTab != null)
				{
					SelectedTab.BackColor = ForeColor;
					SelectedTab.ForeColor = SystemColors.WindowText;
					SelectedTab.FlatAppearance.BorderColor = ForeColor;
					SelectedTab.FlatAppearance.MouseDownBackColor = ForeColor;
					SelectedTab.FlatAppearance.MouseOverBackColor = ForeColor;
				}
			}
		}

		public override Color BackColor
		{
			get { return base.BackColor; }
			set
			{
				base.BackColor = value;

				if (CloseButton != null && MenuButton != null)
				{
					// The button borders follow the strip background so they stay invisible.
					CloseButton.FlatAppearance.BorderColor = value;
					MenuButton.FlatAppearance.BorderColor = value;
				}
			}
		}

		public void MakeVisible(Tab tab)
		{
			int index = Controls.IndexOf(tab);

			// minTab stays 0 when no tab is visible; 0 is a safe marker because tabs start at
			// index 2.
			int minTab = 0;
			int tabCount = 0;
			// At most 20 tabs are shown at once; the rest are hidden, forming a sliding window.
			int maxTabs = 20;

			for (int i = 2; i < Controls.Count; i++)
			{
				if (Controls[i].Visible)
				{
					if (minTab == 0)
						minTab = i;

					if (tabCount < maxTabs)
						tabCount++;
				}
			}

			if (tabCount < maxTabs)
			{
				// Widens a short window to 20 by pulling its start back, possibly below 2, which
				// is harmless since only indices from 2 are touched. With 3 tabs at 2..4, minTab
				// becomes -15 and the window -15..4 shows them all.
				minTab -= maxTabs - tabCount;
				tabCount = maxTabs;
			}

			if (index < minTab)
			{
				minTab = index;
			}
			else if (index >= minTab + tabCount)
			{
				// Shifts the window so the tab is its last member. With 25 tabs and 2..21 shown,
				// selecting index 24 gives minTab 5, so 5..24 is shown.
				minTab = index - tabCount + 1;
			}

			for (int i = 2; i < Controls.Count; i++)
			{
				Control ctrl = Controls[i];
				ctrl.Visible = (i >= minTab && i < minTab + tabCount);
			}
		}

		void KeepOrder(Tab tab)
		{
			// BringToFront moves the tab to index 0. Bringing MenuButton and then CloseButton
			// forward afterwards puts the buttons back at 0 and 1, leaving the tab at 2.
			tab.BringToFront();
			tab.Focus();
			MenuButton.BringToFront();
			CloseButton.BringToFront();
		}

		/// <summary>
		/// Adds a new TabPage to collection of tabs
		/// </summary>
		/// <param name="name">Text to see on tab</param>
		/// <param name="editor">Editor shown when the new tab is selected</param>
		/// <returns>Reference to new Tab object, that can be used for handling events</returns>
		public Tab AddTab(string name, Editor editor = null)
		{
			Tab tab = new Tab(this, name, editor);
			tab.ContextMenuStrip = TabContextMenu;

			// TabSelect comes first so the tab is selected and highlighted; KeepOrder then places
			// it at index 2, which MakeVisible relies on.
			TabSelect(tab);
			KeepOrder(tab);
			MakeVisible(tab);
			UpdateButtons();

			return tab;
		}

		/// <summary>
		/// Finds the tab with the given text
		/// </summary>
		public Tab FindTab(string name)
		{
			// Searches in Controls order, so with duplicate names the newest tab wins; returns
			// null when nothing matches.
			foreach (object obj in Controls)
			{
				if (obj is Tab)
				{
					Tab tab = obj as Tab;
					if (tab.Text == name)
						return tab;
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the tab that holds the given editor
		/// </summary>
		public Tab FindTab(Editor editor)
		{
			foreach (object obj in Controls)
			{
				if (obj is Tab)
				{
					Tab tab = obj as Tab;
					// Passing null finds the first tab that has no editor.
					if (tab.Editor == editor)
						return tab;
				}
			}

			return null;
		}

		public void SelectTab(Tab tab)
		{
				TabSelect(tab);
				MakeVisible(tab);
		}

		public void SelectNextTab()
		{
			if (SelectedTab != null)
			{
				int index = Controls.IndexOf(SelectedTab);
				// "Next" moves to the lower index, a newer tab, and wraps from index 2 to the
				// oldest tab.
				if (index > 2)
				{
					SelectTab(Controls[index - 1] as Tab);
				}
				else
				{
					SelectTab(Controls[Controls.Count-1] as Tab);
				}
			}
		}

		public void SelectPreviousTab()
		{
			if (SelectedTab != null)
			{
				int index = Controls.IndexOf(SelectedTab);
				// "Previous" moves to the higher index, an older tab, and wraps from the oldest
				// tab back to index 2.
				if (index + 1 < Controls.Count)
				{
					SelectTab(Controls[index + 1] as Tab);
				}
				else
				{
					SelectTab(Controls[2] as Tab);
				}
			}
		}

		private void OnTabContextMenuOpening(object sender, CancelEventArgs e)
		{
			// Both items act on the selected tab, not necessarily the tab that was right-clicked.
			// Close All needs at least two tabs.
			ExplorerMenuItem.Enabled = SelectedTab.Editor != null && File.Exists(SelectedTab.Editor.FileName);
			CloseAllMenuItem.Enabled = (Controls.Count > 3);
		}

		private void OnTabCloseClick(object sender, EventArgs e)
		{
			CloseTab();
		}

		private void OnTabCloseAllClick(object sender, EventArgs e)
		{
			CloseAllTabs();
		}

		private void OnOpenFileExplorerClick(object sender, EventArgs e)
		{
			string filename = SelectedTab.Editor.FileName;
			// Checked again because the file may have gone since the menu opened.
			if (File.Exists(filename))
			{
				// Explorer's /select switch opens the containing folder with the file highlighted.
				string args = "/select, \"" + filename + "\"";
				Process.Start("explorer.exe", args);
			}
		}

		private void DoCloseTab()
		{

			if (SelectedTab != null)
			{
				// Captured before removal; afterwards the next older tab moves down into this
				// index.
				int index = Controls.IndexOf(SelectedTab);

				// Raised while the tab and its editor are still intact, so handlers can read them.
				if (TabClosed != null)
					TabClosed(SelectedTab, EventArgs.Empty);

				if (SelectedTab.Editor != null)
				{
					SelectedTab.Editor.Dispose();
				}

				Controls.Remove(SelectedTab);
				SelectedTab.Dispose();

				if (Controls.Count > 2)
				{
					// Prefers the newer neighbour. With tabs at 2..4, closing index 3 selects
					// index 2, while closing index 2 selects the tab that moved into index 2.
					int newIndex = (index > 2) ? index - 1 : index;
					Tab tab = Controls[newIndex] as Tab;
					TabSelect(tab);
					MakeVisible(tab);
				}
				else
				{
					SelectedTab = null;
				}

				UpdateButtons();
			}
		}

		/// <summary>
		/// Removes a tab and all of its Controls from the collection.
		/// </summary>
		private bool RequestCloseTab()
		{
			CancelEventArgs e = new CancelEventArgs();
			// A handler can set Cancel to keep the tab open; with no handlers the tab always
			// closes.
			if (TabClosing != null) TabClosing(SelectedTab, e);

			if (!e.Cancel) DoCloseTab();

			return !e.Cancel;
		}

		public bool CloseTab()
		{
			// Returns true when nothing is selected, since nothing remains to close.
			return SelectedTab == null || RequestCloseTab();
		}

		public bool CloseAllTabs()
		{
			bool saved = true;
			// Closes the selected tab repeatedly until no tab is left or one close is cancelled. A
			// cancel returns false and leaves the remaining tabs open; an empty strip returns
			// true.
			while (SelectedTab != null & saved)
			{
				saved = RequestCloseTab();
			}
			return saved;
		}

		public void Clear()
		{
			// The result is discarded, so a cancelled close leaves tabs in place without telling
			// the caller.
			CloseAllTabs();
		}
	}
}
