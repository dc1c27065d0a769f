namespace Codepad
{
	partial class MainForm
	{
		// Top-level items that MainForm.cs declares no field for.
		System.Windows.Forms.ToolStripMenuItem SearchMenuItem;
		System.Windows.Forms.ToolStripMenuItem ToolsMenuItem;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.WorkspacePanel = new System.Windows.Forms.Panel();
			this.HeadPanel = new System.Windows.Forms.Panel();
			this.ProjectToolPanel = new System.Windows.Forms.Panel();
			this.ProjectHeaderPanel = new System.Windows.Forms.Panel();
			this.ProjectTabPanel = new System.Windows.Forms.Panel();
			this.EditorTabPanel = new System.Windows.Forms.Panel();
			this.OutputTabPanel = new System.Windows.Forms.Panel();
			this.OutputHeaderPanel = new System.Windows.Forms.Panel();
			this.EditorPanel = new System.Windows.Forms.Panel();
			this.ProjectPanel = new System.Windows.Forms.Panel();
			this.OutputPanel = new System.Windows.Forms.Panel();
			this.ContextHeaderPanel = new System.Windows.Forms.Panel();
			this.ToolboxTabPanel = new System.Windows.Forms.Panel();
			this.ContextPanel = new System.Windows.Forms.Panel();
			this.ContextToolPanel = new System.Windows.Forms.Panel();
			this.NewBtn = new System.Windows.Forms.Button();
			this.OpenBtn = new System.Windows.Forms.Button();
			this.SaveAllBtn = new System.Windows.Forms.Button();
			this.PrintBtn = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.CutBtn = new System.Windows.Forms.Button();
			this.CopyBtn = new System.Windows.Forms.Button();
			this.PasteBtn = new System.Windows.Forms.Button();
			this.UndoBtn = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.FindBtn = new System.Windows.Forms.Button();
			this.FindNextBtn = new System.Windows.Forms.Button();
			this.FindAllBtn = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.CompileBtn = new System.Windows.Forms.Button();
			this.DownloadBtn = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.ConnectBtn = new System.Windows.Forms.Button();
			this.ControllerSettingsBtn = new System.Windows.Forms.Button();
			this.SettingsBtn = new System.Windows.Forms.Button();
			this.ProjectSelectBtn = new System.Windows.Forms.Button();
			this.ProjectRefreshBtn = new System.Windows.Forms.Button();
			this.ProjectFolderBtn = new System.Windows.Forms.Button();
			this.ProjectCloseButton = new System.Windows.Forms.Button();
			this.RepositoryTab = new System.Windows.Forms.Button();
			this.ProjectTab = new System.Windows.Forms.Button();
			this.FindTab = new System.Windows.Forms.Button();
			this.TraceTab = new System.Windows.Forms.Button();
			this.BuildTab = new System.Windows.Forms.Button();
			this.OutputCloseButton = new System.Windows.Forms.Button();
			this.ScopeTab = new System.Windows.Forms.Button();
			this.DebugTab = new System.Windows.Forms.Button();
			this.ContextCloseButton = new System.Windows.Forms.Button();
			this.PropertyTab = new System.Windows.Forms.Button();
			this.HelpTab = new System.Windows.Forms.Button();
			this.SetupTab = new System.Windows.Forms.Button();
			this.NavigateForwardButton = new System.Windows.Forms.Button();
			this.NavigateBackwardButton = new System.Windows.Forms.Button();
			this.NavigateHomeButton = new System.Windows.Forms.Button();
			this.ProjectHeader = new System.Windows.Forms.Label();
			this.OutputHeader = new System.Windows.Forms.Label();
			this.ContextHeader = new System.Windows.Forms.Label();
			this.ProjectSplitter = new System.Windows.Forms.SplitContainer();
			this.OutputSplitter = new System.Windows.Forms.SplitContainer();
			this.ContextSplitter = new System.Windows.Forms.SplitContainer();
			this.StatusStrip = new System.Windows.Forms.StatusStrip();
			this.MainMenu = new System.Windows.Forms.MenuStrip();
			this.ActionStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.DeviceStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.ConnectStatusLed = new System.Windows.Forms.ToolStripStatusLabel();
			this.ConnectStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.ModeStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.LineStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.ColumnStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.NewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CodeFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FormFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
			this.TextFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RecentFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file4ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file5ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file6ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file7ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file8ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file9ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.file10ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.SaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SaveAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.CloseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CloseAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.PrintMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileMenuSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.ExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EditMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.UndoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.RedoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EditMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.CutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.PasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EditMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.SelectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SearchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FindMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FindNextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FindPreviousMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.EditMenuSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.FindAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.ReplaceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.BuildMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.CompileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DownloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.PlatformMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ControllerMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.ConnectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.DisconnectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ControllerMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.FirmwareMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ControllerMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.ResetMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ProjectViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.OutputViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ContextViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolOptionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.StartEmulatorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.StartViewerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ManualMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.OnlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SamplesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LanguageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.SupportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.AboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceGotoDefinitionContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SeparatorItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.SourceUndoContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceRedoContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SeparatorItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.SourceCutContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceCopyContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourcePasteContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceDeleteContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SeparatorItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.SourceSelectAllContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SeparatorItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.SourceOutliningContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceCollapsContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.SourceToggleContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartAddContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.AddNewTextContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartAddDigitsContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartAddShapeContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartAddImageContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartAddButtonContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
			this.ChartUndoContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartRedoContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
			this.ChartCutContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartCopyContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartPasteContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartDeleteContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
			this.ChartSelectAllContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
			this.ChartBringToFrontContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ChartSendBackContextItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ToolMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
			this.EditorContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ChartContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ProjectImages = new System.Windows.Forms.ImageList(this.components);
			this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.ChartItemsBox = new Codepad.PageItemsView();
			this.MainMenu.SuspendLayout();
			this.EditorContextMenu.SuspendLayout();
			this.ChartContextMenu.SuspendLayout();
			this.StatusStrip.SuspendLayout();
			this.HeadPanel.SuspendLayout();
			this.WorkspacePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ProjectSplitter)).BeginInit();
			this.ProjectSplitter.Panel1.SuspendLayout();
			this.ProjectSplitter.Panel2.SuspendLayout();
			this.ProjectSplitter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ContextSplitter)).BeginInit();
			this.ContextSplitter.Panel1.SuspendLayout();
			this.ContextSplitter.Panel2.SuspendLayout();
			this.ContextSplitter.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.OutputSplitter)).BeginInit();
			this.OutputSplitter.Panel1.SuspendLayout();
			this.OutputSplitter.Panel2.SuspendLayout();
			this.OutputSplitter.SuspendLayout();
			this.ProjectToolPanel.SuspendLayout();
			this.ProjectHeaderPanel.SuspendLayout();
			this.ProjectTabPanel.SuspendLayout();
			this.OutputHeaderPanel.SuspendLayout();
			this.OutputTabPanel.SuspendLayout();
			this.ContextHeaderPanel.SuspendLayout();
			this.ContextToolPanel.SuspendLayout();
			this.ToolboxTabPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// ToolTip
			// 
			this.ToolTip.OwnerDraw = true;
			this.ToolTip.Draw += new System.Windows.Forms.DrawToolTipEventHandler(this.OnToolTipDraw);

			// 
			// MainMenu
			// 
			this.MainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.FileMenuItem,
			this.EditMenuItem,
			this.SearchMenuItem,
			this.BuildMenuItem,
			this.PlatformMenuItem,
			this.ViewMenuItem,
			this.ToolsMenuItem,
			this.HelpMenuItem});
			this.MainMenu.Location = new System.Drawing.Point(0, 0);
			this.MainMenu.Name = "MainMenu";
			this.MainMenu.Size = new System.Drawing.Size(1184, 24);
			this.MainMenu.Text = "MainMenu";
			// 
			// FileMenuItem
			// 
			this.FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.NewMenuItem,
			this.OpenMenuItem,
			this.RecentFilesMenuItem,
			this.FileMenuSeparator1,
			this.SaveMenuItem,
			this.SaveAsMenuItem,
			this.SaveAllMenuItem,
			this.FileMenuSeparator2,
			this.CloseMenuItem,
			this.CloseAllMenuItem,
			this.FileMenuSeparator3,
			this.PrintMenuItem,
			this.FileMenuSeparator4,
			this.ExitMenuItem});
			this.FileMenuItem.Name = "FileMenuItem";
			this.FileMenuItem.Text = "&File";
			this.FileMenuItem.DropDownOpening += new System.EventHandler(this.OnFileMenuOpening);
			// 
			// NewMenuItem
			// 
			this.NewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.CodeFileMenuItem,
			this.FormFileMenuItem,
			this.toolStripSeparator11,
			this.TextFileMenuItem});
			this.NewMenuItem.Name = "NewMenuItem";
			this.NewMenuItem.Text = "&New";
			// 
			// CodeFileMenuItem
			// 
			this.CodeFileMenuItem.Name = "CodeFileMenuItem";
			this.CodeFileMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N));
			this.CodeFileMenuItem.Text = "&Code File";
			this.CodeFileMenuItem.Click += new System.EventHandler(this.OnNewCodeFileClick);
			// 
			// FormFileMenuItem
			// 
			this.FormFileMenuItem.Name = "FormFileMenuItem";
			this.FormFileMenuItem.Text = "&Visu Page";
			this.FormFileMenuItem.Click += new System.EventHandler(this.OnNewVisuFileClick);
			// 
			// toolStripSeparator11
			// 
			this.toolStripSeparator11.Name = "toolStripSeparator11";
			// 
			// TextFileMenuItem
			// 
			this.TextFileMenuItem.Name = "TextFileMenuItem";
			this.TextFileMenuItem.Text = "&Text File";
			this.TextFileMenuItem.Click += new System.EventHandler(this.OnNewTextFileClick);
			// 
			// OpenMenuItem
			// 
			this.OpenMenuItem.Name = "OpenMenuItem";
			this.OpenMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O));
			this.OpenMenuItem.Text = "&Open...";
			this.OpenMenuItem.Click += new System.EventHandler(this.OnFileOpenClick);
			// 
			// RecentFilesMenuItem
			// 
			this.RecentFilesMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.file1ToolStripMenuItem,
			this.file2ToolStripMenuItem,
			this.file3ToolStripMenuItem,
			this.file4ToolStripMenuItem,
			this.file5ToolStripMenuItem,
			this.file6ToolStripMenuItem,
			this.file7ToolStripMenuItem,
			this.file8ToolStripMenuItem,
			this.file9ToolStripMenuItem,
			this.file10ToolStripMenuItem});
			this.RecentFilesMenuItem.Name = "RecentFilesMenuItem";
			this.RecentFilesMenuItem.Text = "&Recent Files";
			// 
			// file1ToolStripMenuItem
			// 
			this.file1ToolStripMenuItem.Name = "file1ToolStripMenuItem";
			this.file1ToolStripMenuItem.Text = "file1";
			this.file1ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file2ToolStripMenuItem
			// 
			this.file2ToolStripMenuItem.Name = "file2ToolStripMenuItem";
			this.file2ToolStripMenuItem.Text = "file2";
			this.file2ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file3ToolStripMenuItem
			// 
			this.file3ToolStripMenuItem.Name = "file3ToolStripMenuItem";
			this.file3ToolStripMenuItem.Text = "file3";
			this.file3ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file4ToolStripMenuItem
			// 
			this.file4ToolStripMenuItem.Name = "file4ToolStripMenuItem";
			this.file4ToolStripMenuItem.Text = "file4";
			this.file4ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file5ToolStripMenuItem
			// 
			this.file5ToolStripMenuItem.Name = "file5ToolStripMenuItem";
			this.file5ToolStripMenuItem.Text = "file5";
			this.file5ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file6ToolStripMenuItem
			// 
			this.file6ToolStripMenuItem.Name = "file6ToolStripMenuItem";
			this.file6ToolStripMenuItem.Text = "file6";
			this.file6ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file7ToolStripMenuItem
			// 
			this.file7ToolStripMenuItem.Name = "file7ToolStripMenuItem";
			this.file7ToolStripMenuItem.Text = "file7";
			this.file7ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file8ToolStripMenuItem
			// 
			this.file8ToolStripMenuItem.Name = "file8ToolStripMenuItem";
			this.file8ToolStripMenuItem.Text = "file8";
			this.file8ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file9ToolStripMenuItem
			// 
			this.file9ToolStripMenuItem.Name = "file9ToolStripMenuItem";
			this.file9ToolStripMenuItem.Text = "file9";
			this.file9ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// file10ToolStripMenuItem
			// 
			this.file10ToolStripMenuItem.Name = "file10ToolStripMenuItem";
			this.file10ToolStripMenuItem.Text = "file10";
			this.file10ToolStripMenuItem.Click += new System.EventHandler(this.OnRecentFileOpenClick);
			// 
			// FileMenuSeparator1
			// 
			this.FileMenuSeparator1.Name = "FileMenuSeparator1";
			// 
			// SaveMenuItem
			// 
			this.SaveMenuItem.Name = "SaveMenuItem";
			this.SaveMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
			this.SaveMenuItem.Text = "&Save";
			this.SaveMenuItem.Click += new System.EventHandler(this.OnSaveFileClick);
			// 
			// SaveAsMenuItem
			// 
			this.SaveAsMenuItem.Name = "SaveAsMenuItem";
			this.SaveAsMenuItem.Text = "Save &As...";
			this.SaveAsMenuItem.Click += new System.EventHandler(this.OnSaveAsFileClick);
			// 
			// SaveAllMenuItem
			// 
			this.SaveAllMenuItem.Name = "SaveAllMenuItem";
			this.SaveAllMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.S));
			this.SaveAllMenuItem.Text = "Save A&ll";
			this.SaveAllMenuItem.Click += new System.EventHandler(this.OnSaveAllFilesClick);
			// 
			// FileMenuSeparator2
			// 
			this.FileMenuSeparator2.Name = "FileMenuSeparator2";
			// 
			// CloseMenuItem
			// 
			this.CloseMenuItem.Name = "CloseMenuItem";
			this.CloseMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F4));
			this.CloseMenuItem.Text = "&Close";
			this.CloseMenuItem.Click += new System.EventHandler(this.OnCloseFileClick);
			// 
			// CloseAllMenuItem
			// 
			this.CloseAllMenuItem.Name = "CloseAllMenuItem";
			this.CloseAllMenuItem.Text = "Close All";
			this.CloseAllMenuItem.Click += new System.EventHandler(this.OnCloseAllFilesClick);
			// 
			// FileMenuSeparator3
			// 
			this.FileMenuSeparator3.Name = "FileMenuSeparator3";
			// 
			// PrintMenuItem
			// 
			this.PrintMenuItem.Name = "PrintMenuItem";
			this.PrintMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P));
			this.PrintMenuItem.Text = "&Print...";
			this.PrintMenuItem.Click += new System.EventHandler(this.OnPrintClick);
			// 
			// FileMenuSeparator4
			// 
			this.FileMenuSeparator4.Name = "FileMenuSeparator4";
			// 
			// ExitMenuItem
			// 
			this.ExitMenuItem.Name = "ExitMenuItem";
			this.ExitMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4));
			this.ExitMenuItem.Text = "E&xit";
			this.ExitMenuItem.Click += new System.EventHandler(this.OnExitClick);
			// 
			// EditMenuItem
			// 
			this.EditMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.UndoMenuItem,
			this.RedoMenuItem,
			this.EditMenuSeparator1,
			this.CutMenuItem,
			this.CopyMenuItem,
			this.PasteMenuItem,
			this.DeleteMenuItem,
			this.EditMenuSeparator3,
			this.SelectAllMenuItem});
			this.EditMenuItem.Name = "EditMenuItem";
			this.EditMenuItem.Text = "&Edit";
			this.EditMenuItem.DropDownOpening += new System.EventHandler(this.OnEditMenuOpening);
			// 
			// UndoMenuItem
			// 
			this.UndoMenuItem.Name = "UndoMenuItem";
			this.UndoMenuItem.ShortcutKeyDisplayString = "Ctrl+Z";
			this.UndoMenuItem.Text = "&Undo";
			this.UndoMenuItem.Click += new System.EventHandler(this.OnUndoClick);
			// 
			// RedoMenuItem
			// 
			this.RedoMenuItem.Name = "RedoMenuItem";
			this.RedoMenuItem.ShortcutKeyDisplayString = "Ctrl+Y";
			this.RedoMenuItem.Text = "&Redo";
			this.RedoMenuItem.Click += new System.EventHandler(this.OnRedoClick);
			// 
			// EditMenuSeparator1
			// 
			this.EditMenuSeparator1.Name = "EditMenuSeparator1";
			// 
			// CutMenuItem
			// 
			this.CutMenuItem.Name = "CutMenuItem";
			this.CutMenuItem.ShortcutKeyDisplayString = "Ctrl+X";
			this.CutMenuItem.Text = "Cu&t";
			this.CutMenuItem.Click += new System.EventHandler(this.OnCutClick);
			// 
			// CopyMenuItem
			// 
			this.CopyMenuItem.Name = "CopyMenuItem";
			this.CopyMenuItem.ShortcutKeyDisplayString = "Ctrl+C";
			this.CopyMenuItem.Text = "&Copy";
			this.CopyMenuItem.Click += new System.EventHandler(this.OnCopyClick);
			// 
			// PasteMenuItem
			// 
			this.PasteMenuItem.Name = "PasteMenuItem";
			this.PasteMenuItem.ShortcutKeyDisplayString = "Ctrl+V";
			this.PasteMenuItem.Text = "&Paste";
			this.PasteMenuItem.Click += new System.EventHandler(this.OnPasteClick);
			// 
			// DeleteMenuItem
			// 
			this.DeleteMenuItem.Name = "DeleteMenuItem";
			this.DeleteMenuItem.ShortcutKeyDisplayString = "Del";
			this.DeleteMenuItem.Text = "&Delete";
			this.DeleteMenuItem.Click += new System.EventHandler(this.OnDeleteClick);
			// 
			// EditMenuSeparator3
			// 
			this.EditMenuSeparator3.Name = "EditMenuSeparator3";
			// 
			// SelectAllMenuItem
			// 
			this.SelectAllMenuItem.Name = "SelectAllMenuItem";
			this.SelectAllMenuItem.ShortcutKeyDisplayString = "Ctrl+A";
			this.SelectAllMenuItem.Text = "Select &All";
			this.SelectAllMenuItem.Click += new System.EventHandler(this.OnSelectAllClick);
			// 
			// SearchMenuItem
			// 
			this.SearchMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.FindMenuItem,
			this.FindNextMenuItem,
			this.FindPreviousMenuItem,
			this.EditMenuSeparator4,
			this.FindAllMenuItem,
			this.toolStripSeparator3,
			this.ReplaceMenuItem});
			this.SearchMenuItem.Name = "SearchMenuItem";
			this.SearchMenuItem.Text = "F&ind";
			this.SearchMenuItem.DropDownOpening += new System.EventHandler(this.OnEditMenuOpening);
			// 
			// FindMenuItem
			// 
			this.FindMenuItem.Name = "FindMenuItem";
			this.FindMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F));
			this.FindMenuItem.Text = "&Find...";
			this.FindMenuItem.Click += new System.EventHandler(this.OnFindClick);
			// 
			// FindNextMenuItem
			// 
			this.FindNextMenuItem.Name = "FindNextMenuItem";
			this.FindNextMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F3));
			this.FindNextMenuItem.Text = "Find &Next";
			this.FindNextMenuItem.Click += new System.EventHandler(this.OnFindNextClick);
			// 
			// FindPreviousMenuItem
			// 
			this.FindPreviousMenuItem.Name = "FindPreviousMenuItem";
			this.FindPreviousMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F3));
			this.FindPreviousMenuItem.Text = "Find &Previous";
			this.FindPreviousMenuItem.Click += new System.EventHandler(this.OnFindPrevClick);
			// 
			// EditMenuSeparator4
			// 
			this.EditMenuSeparator4.Name = "EditMenuSeparator4";
			// 
			// FindAllMenuItem
			// 
			this.FindAllMenuItem.Name = "FindAllMenuItem";
			this.FindAllMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift | System.Windows.Forms.Keys.F));
			this.FindAllMenuItem.Text = "Find &All...";
			this.FindAllMenuItem.Click += new System.EventHandler(this.OnFindAllClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			// 
			// ReplaceMenuItem
			// 
			this.ReplaceMenuItem.Name = "ReplaceMenuItem";
			this.ReplaceMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.H));
			this.ReplaceMenuItem.Text = "&Replace...";
			this.ReplaceMenuItem.Click += new System.EventHandler(this.OnReplaceClick);
			// 
			// BuildMenuItem
			// 
			this.BuildMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.CompileMenuItem,
			this.DownloadMenuItem});
			this.BuildMenuItem.Name = "BuildMenuItem";
			this.BuildMenuItem.Text = "&Build";
			this.BuildMenuItem.DropDownOpening += new System.EventHandler(this.OnProjectMenuOpening);
			// 
			// CompileMenuItem
			// 
			this.CompileMenuItem.Name = "CompileMenuItem";
			this.CompileMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F5));
			this.CompileMenuItem.Text = "&Compile";
			this.CompileMenuItem.Click += new System.EventHandler(this.OnCompileClick);
			// 
			// DownloadMenuItem
			// 
			this.DownloadMenuItem.Name = "DownloadMenuItem";
			this.DownloadMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F6));
			this.DownloadMenuItem.Text = "&Download";
			this.DownloadMenuItem.Click += new System.EventHandler(this.OnDownloadClick);
			// 
			// PlatformMenuItem
			// 
			this.PlatformMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.SettingsMenuItem,
			this.ControllerMenuSeparator1,
			this.ConnectMenuItem,
			this.DisconnectMenuItem,
			this.ControllerMenuSeparator2,
			this.FirmwareMenuItem,
			this.ControllerMenuSeparator3,
			this.ResetMenuItem});
			this.PlatformMenuItem.Name = "PlatformMenuItem";
			this.PlatformMenuItem.Text = "&Controller";
			this.PlatformMenuItem.DropDownOpening += new System.EventHandler(this.OnControllerMenuOpening);
			// 
			// SettingsMenuItem
			// 
			this.SettingsMenuItem.Name = "SettingsMenuItem";
			this.SettingsMenuItem.Text = "&Settings...";
			this.SettingsMenuItem.Click += new System.EventHandler(this.OnSettingsClick);
			// 
			// ControllerMenuSeparator1
			// 
			this.ControllerMenuSeparator1.Name = "ControllerMenuSeparator1";
			// 
			// ConnectMenuItem
			// 
			this.ConnectMenuItem.Name = "ConnectMenuItem";
			this.ConnectMenuItem.Text = "&Connect";
			this.ConnectMenuItem.Click += new System.EventHandler(this.OnConnectClick);
			// 
			// DisconnectMenuItem
			// 
			this.DisconnectMenuItem.Name = "DisconnectMenuItem";
			this.DisconnectMenuItem.Text = "&Disconnect";
			this.DisconnectMenuItem.Click += new System.EventHandler(this.OnDisconnectClick);
			// 
			// ControllerMenuSeparator2
			// 
			this.ControllerMenuSeparator2.Name = "ControllerMenuSeparator2";
			// 
			// FirmwareMenuItem
			// 
			this.FirmwareMenuItem.Name = "FirmwareMenuItem";
			this.FirmwareMenuItem.Text = "&Firmware Update...";
			this.FirmwareMenuItem.Click += new System.EventHandler(this.OnUpdateClick);
			// 
			// ControllerMenuSeparator3
			// 
			this.ControllerMenuSeparator3.Name = "ControllerMenuSeparator3";
			// 
			// ResetMenuItem
			// 
			this.ResetMenuItem.Name = "ResetMenuItem";
			this.ResetMenuItem.Text = "&Reset";
			this.ResetMenuItem.Click += new System.EventHandler(this.OnResetClick);
			// 
			// ViewMenuItem
			// 
			this.ViewMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ProjectViewMenuItem,
			this.OutputViewMenuItem,
			this.ContextViewMenuItem});
			this.ViewMenuItem.Name = "ViewMenuItem";
			this.ViewMenuItem.Text = "&View";
			// 
			// ProjectViewMenuItem
			// 
			this.ProjectViewMenuItem.Name = "ProjectViewMenuItem";
			this.ProjectViewMenuItem.Text = "&Project";
			this.ProjectViewMenuItem.Click += new System.EventHandler(this.OnProjectViewMenuItemClick);
			// 
			// OutputViewMenuItem
			// 
			this.OutputViewMenuItem.Name = "OutputViewMenuItem";
			this.OutputViewMenuItem.Text = "&Output";
			this.OutputViewMenuItem.Click += new System.EventHandler(this.OnOutputViewMenuItemClick);
			// 
			// ContextViewMenuItem
			// 
			this.ContextViewMenuItem.Name = "ContextViewMenuItem";
			this.ContextViewMenuItem.Text = "&Help and Properties";
			this.ContextViewMenuItem.Click += new System.EventHandler(this.OnContextViewMenuItemClick);
			// 
			// ToolsMenuItem
			// 
			this.ToolsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ToolOptionsMenuItem,
			this.ToolMenuSeparator1,
			this.StartEmulatorMenuItem,
			this.StartViewerMenuItem});
			this.ToolsMenuItem.Name = "ToolsMenuItem";
			this.ToolsMenuItem.Text = "&Tools";
			this.ToolsMenuItem.DropDownOpening += new System.EventHandler(this.OnToolMenuOpening);
			// 
			// ToolOptionsMenuItem
			// 
			this.ToolOptionsMenuItem.Name = "ToolOptionsMenuItem";
			this.ToolOptionsMenuItem.Text = "&Options...";
			this.ToolOptionsMenuItem.Click += new System.EventHandler(this.OnEnvironmentOptionsClick);
			// 
			// ToolMenuSeparator1
			// 
			this.ToolMenuSeparator1.Name = "ToolMenuSeparator1";
			// 
			// StartEmulatorMenuItem
			// 
			this.StartEmulatorMenuItem.Name = "StartEmulatorMenuItem";
			this.StartEmulatorMenuItem.Text = "Start &Emulator";
			this.StartEmulatorMenuItem.Click += new System.EventHandler(this.StartEmulatorMenuItem_Click);
			// 
			// StartViewerMenuItem
			// 
			this.StartViewerMenuItem.Name = "StartViewerMenuItem";
			this.StartViewerMenuItem.Text = "Start &Viewer";
			this.StartViewerMenuItem.Click += new System.EventHandler(this.StartViewerMenuItem_Click);
			// 
			// HelpMenuItem
			// 
			this.HelpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ContextMenuItem,
			this.ManualMenuItem,
			this.HelpMenuSeparator1,
			this.OnlineMenuItem,
			this.HelpMenuSeparator3,
			this.AboutMenuItem});
			this.HelpMenuItem.Name = "HelpMenuItem";
			this.HelpMenuItem.Text = "&Help";
			// 
			// ContextMenuItem
			// 
			this.ContextMenuItem.Name = "ContextMenuItem";
			this.ContextMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F1));
			this.ContextMenuItem.Text = "&Context Help";
			this.ContextMenuItem.Click += new System.EventHandler(this.OnContextHelpClick);
			// 
			// ManualMenuItem
			// 
			this.ManualMenuItem.Name = "ManualMenuItem";
			this.ManualMenuItem.Text = "&Manual";
			this.ManualMenuItem.Click += new System.EventHandler(this.OnShowManualClick);
			// 
			// HelpMenuSeparator1
			// 
			this.HelpMenuSeparator1.Name = "HelpMenuSeparator1";
			// 
			// OnlineMenuItem
			// 
			this.OnlineMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.SamplesMenuItem,
			this.LanguageMenuItem,
			this.HelpMenuSeparator2,
			this.SupportMenuItem});
			this.OnlineMenuItem.Name = "OnlineMenuItem";
			this.OnlineMenuItem.Text = "&Online";
			// 
			// SamplesMenuItem
			// 
			this.SamplesMenuItem.Name = "SamplesMenuItem";
			this.SamplesMenuItem.Text = "&Samples";
			this.SamplesMenuItem.Click += new System.EventHandler(this.OnSamplesClick);
			// 
			// LanguageMenuItem
			// 
			this.LanguageMenuItem.Name = "LanguageMenuItem";
			this.LanguageMenuItem.Text = "&Language Reference";
			this.LanguageMenuItem.Click += new System.EventHandler(this.OnLanguageClick);
			// 
			// HelpMenuSeparator2
			// 
			this.HelpMenuSeparator2.Name = "HelpMenuSeparator2";
			// 
			// SupportMenuItem
			// 
			this.SupportMenuItem.Name = "SupportMenuItem";
			this.SupportMenuItem.Text = "Support by &Mail";
			this.SupportMenuItem.Click += new System.EventHandler(this.OnSupportClick);
			// 
			// HelpMenuSeparator3
			// 
			this.HelpMenuSeparator3.Name = "HelpMenuSeparator3";
			// 
			// AboutMenuItem
			// 
			this.AboutMenuItem.Name = "AboutMenuItem";
			this.AboutMenuItem.Text = "&About...";
			this.AboutMenuItem.Click += new System.EventHandler(this.AboutClick);
			// 
			// ToolMenuSeparator2
			// 
			this.ToolMenuSeparator2.Name = "ToolMenuSeparator2";
			// 
			// toolStripSeparator12
			// 
			this.toolStripSeparator12.Name = "toolStripSeparator12";
			// 
			// EditorContextMenu
			// 
			this.EditorContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.SourceGotoDefinitionContextItem,
			this.SeparatorItem1,
			this.SourceUndoContextItem,
			this.SourceRedoContextItem,
			this.SeparatorItem2,
			this.SourceCutContextItem,
			this.SourceCopyContextItem,
			this.SourcePasteContextItem,
			this.SourceDeleteContextItem,
			this.SeparatorItem3,
			this.SourceSelectAllContextItem,
			this.SeparatorItem4,
			this.SourceOutliningContextItem});
			this.EditorContextMenu.Name = "EditorContextMenu";
			this.EditorContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
			// 
			// SourceGotoDefinitionContextItem
			// 
			this.SourceGotoDefinitionContextItem.Name = "SourceGotoDefinitionContextItem";
			this.SourceGotoDefinitionContextItem.Text = "&Go To Definition";
			this.SourceGotoDefinitionContextItem.Click += new System.EventHandler(this.OnGotoDefinitionClick);
			// 
			// SeparatorItem1
			// 
			this.SeparatorItem1.Name = "SeparatorItem1";
			// 
			// SourceUndoContextItem
			// 
			this.SourceUndoContextItem.Name = "SourceUndoContextItem";
			this.SourceUndoContextItem.Text = "&Undo";
			this.SourceUndoContextItem.Click += new System.EventHandler(this.OnUndoClick);
			// 
			// SourceRedoContextItem
			// 
			this.SourceRedoContextItem.Name = "SourceRedoContextItem";
			this.SourceRedoContextItem.Text = "&Redo";
			this.SourceRedoContextItem.Click += new System.EventHandler(this.OnRedoClick);
			// 
			// SeparatorItem2
			// 
			this.SeparatorItem2.Name = "SeparatorItem2";
			// 
			// SourceCutContextItem
			// 
			this.SourceCutContextItem.Name = "SourceCutContextItem";
			this.SourceCutContextItem.Text = "Cu&t";
			this.SourceCutContextItem.Click += new System.EventHandler(this.OnCutClick);
			// 
			// SourceCopyContextItem
			// 
			this.SourceCopyContextItem.Name = "SourceCopyContextItem";
			this.SourceCopyContextItem.Text = "&Copy";
			this.SourceCopyContextItem.Click += new System.EventHandler(this.OnCopyClick);
			// 
			// SourcePasteContextItem
			// 
			this.SourcePasteContextItem.Name = "SourcePasteContextItem";
			this.SourcePasteContextItem.Text = "&Paste";
			this.SourcePasteContextItem.Click += new System.EventHandler(this.OnPasteClick);
			// 
			// SourceDeleteContextItem
			// 
			this.SourceDeleteContextItem.Name = "SourceDeleteContextItem";
			this.SourceDeleteContextItem.Text = "&Delete";
			this.SourceDeleteContextItem.Click += new System.EventHandler(this.OnDeleteClick);
			// 
			// SeparatorItem3
			// 
			this.SeparatorItem3.Name = "SeparatorItem3";
			// 
			// SourceSelectAllContextItem
			// 
			this.SourceSelectAllContextItem.Name = "SourceSelectAllContextItem";
			this.SourceSelectAllContextItem.Text = "Select &All";
			this.SourceSelectAllContextItem.Click += new System.EventHandler(this.OnSelectAllClick);
			// 
			// SeparatorItem4
			// 
			this.SeparatorItem4.Name = "SeparatorItem4";
			// 
			// SourceOutliningContextItem
			// 
			this.SourceOutliningContextItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.SourceCollapsContextItem,
			this.SourceToggleContextItem});
			this.SourceOutliningContextItem.Name = "SourceOutliningContextItem";
			this.SourceOutliningContextItem.Text = "&Outlining";
			// 
			// SourceCollapsContextItem
			// 
			this.SourceCollapsContextItem.Name = "SourceCollapsContextItem";
			this.SourceCollapsContextItem.Text = "&Collapse To Definitions";
			this.SourceCollapsContextItem.Click += new System.EventHandler(this.OnCollapsOutliningClick);
			// 
			// SourceToggleContextItem
			// 
			this.SourceToggleContextItem.Name = "SourceToggleContextItem";
			this.SourceToggleContextItem.Text = "&Toggle All Outlining";
			this.SourceToggleContextItem.Click += new System.EventHandler(this.OnToggleOutliningClick);
			// 
			// ChartContextMenu
			// 
			this.ChartContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ChartAddContextItem,
			this.toolStripSeparator7,
			this.ChartUndoContextItem,
			this.ChartRedoContextItem,
			this.toolStripSeparator8,
			this.ChartCutContextItem,
			this.ChartCopyContextItem,
			this.ChartPasteContextItem,
			this.ChartDeleteContextItem,
			this.toolStripSeparator9,
			this.ChartSelectAllContextItem,
			this.toolStripSeparator10,
			this.ChartBringToFrontContextItem,
			this.ChartSendBackContextItem});
			this.ChartContextMenu.Name = "ChartContextMenu";
			this.ChartContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
			// 
			// ChartAddContextItem
			// 
			this.ChartAddContextItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.AddNewTextContextItem,
			this.ChartAddDigitsContextItem,
			this.ChartAddShapeContextItem,
			this.ChartAddImageContextItem,
			this.ChartAddButtonContextItem});
			this.ChartAddContextItem.Name = "ChartAddContextItem";
			this.ChartAddContextItem.Text = "&Add";
			// 
			// AddNewTextContextItem
			// 
			this.AddNewTextContextItem.Name = "AddNewTextContextItem";
			this.AddNewTextContextItem.Text = "&Text";
			this.AddNewTextContextItem.Click += new System.EventHandler(this.AddNewTextClick);
			// 
			// ChartAddDigitsContextItem
			// 
			this.ChartAddDigitsContextItem.Name = "ChartAddDigitsContextItem";
			this.ChartAddDigitsContextItem.Text = "&Value";
			this.ChartAddDigitsContextItem.Click += new System.EventHandler(this.OnAddValueClick);
			// 
			// ChartAddShapeContextItem
			// 
			this.ChartAddShapeContextItem.Name = "ChartAddShapeContextItem";
			this.ChartAddShapeContextItem.Text = "&Shape";
			this.ChartAddShapeContextItem.Click += new System.EventHandler(this.OnAddShapeClick);
			// 
			// ChartAddImageContextItem
			// 
			this.ChartAddImageContextItem.Name = "ChartAddImageContextItem";
			this.ChartAddImageContextItem.Text = "&Image";
			this.ChartAddImageContextItem.Click += new System.EventHandler(this.OnAddImageClick);
			// 
			// ChartAddButtonContextItem
			// 
			this.ChartAddButtonContextItem.Name = "ChartAddButtonContextItem";
			this.ChartAddButtonContextItem.Text = "&Button";
			this.ChartAddButtonContextItem.Click += new System.EventHandler(this.OnAddButtonClick);
			// 
			// toolStripSeparator7
			// 
			this.toolStripSeparator7.Name = "toolStripSeparator7";
			// 
			// ChartUndoContextItem
			// 
			this.ChartUndoContextItem.Name = "ChartUndoContextItem";
			this.ChartUndoContextItem.Text = "&Undo";
			this.ChartUndoContextItem.Click += new System.EventHandler(this.OnUndoClick);
			// 
			// ChartRedoContextItem
			// 
			this.ChartRedoContextItem.Name = "ChartRedoContextItem";
			this.ChartRedoContextItem.Text = "&Redo";
			this.ChartRedoContextItem.Click += new System.EventHandler(this.OnRedoClick);
			// 
			// toolStripSeparator8
			// 
			this.toolStripSeparator8.Name = "toolStripSeparator8";
			// 
			// ChartCutContextItem
			// 
			this.ChartCutContextItem.Name = "ChartCutContextItem";
			this.ChartCutContextItem.Text = "Cu&t";
			this.ChartCutContextItem.Click += new System.EventHandler(this.OnCutClick);
			// 
			// ChartCopyContextItem
			// 
			this.ChartCopyContextItem.Name = "ChartCopyContextItem";
			this.ChartCopyContextItem.Text = "&Copy";
			this.ChartCopyContextItem.Click += new System.EventHandler(this.OnCopyClick);
			// 
			// ChartPasteContextItem
			// 
			this.ChartPasteContextItem.Name = "ChartPasteContextItem";
			this.ChartPasteContextItem.Text = "&Paste";
			this.ChartPasteContextItem.Click += new System.EventHandler(this.OnPasteClick);
			// 
			// ChartDeleteContextItem
			// 
			this.ChartDeleteContextItem.Name = "ChartDeleteContextItem";
			this.ChartDeleteContextItem.Text = "&Delete";
			this.ChartDeleteContextItem.Click += new System.EventHandler(this.OnDeleteClick);
			// 
			// toolStripSeparator9
			// 
			this.toolStripSeparator9.Name = "toolStripSeparator9";
			// 
			// ChartSelectAllContextItem
			// 
			this.ChartSelectAllContextItem.Name = "ChartSelectAllContextItem";
			this.ChartSelectAllContextItem.Text = "Select &All";
			this.ChartSelectAllContextItem.Click += new System.EventHandler(this.OnSelectAllClick);
			// 
			// toolStripSeparator10
			// 
			this.toolStripSeparator10.Name = "toolStripSeparator10";
			// 
			// ChartBringToFrontContextItem
			// 
			this.ChartBringToFrontContextItem.Name = "ChartBringToFrontContextItem";
			this.ChartBringToFrontContextItem.Text = "Bring To &Front";
			this.ChartBringToFrontContextItem.Click += new System.EventHandler(this.OnBringToFrontClick);
			// 
			// ChartSendBackContextItem
			// 
			this.ChartSendBackContextItem.Name = "ChartSendBackContextItem";
			this.ChartSendBackContextItem.Text = "Send To Bac&k";
			this.ChartSendBackContextItem.Click += new System.EventHandler(this.OnSendToBackClick);
			// 
			// NewBtn
			// 
			this.NewBtn.FlatAppearance.BorderSize = 0;
			this.NewBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.NewBtn.Location = new System.Drawing.Point(4, 3);
			this.NewBtn.Name = "NewBtn";
			this.NewBtn.Size = new System.Drawing.Size(35, 28);
			this.NewBtn.TabStop = false;
			this.NewBtn.Text = "New";
			this.ToolTip.SetToolTip(this.NewBtn, "New code file");
			this.NewBtn.Click += new System.EventHandler(this.OnNewCodeFileClick);
			// 
			// OpenBtn
			// 
			this.OpenBtn.FlatAppearance.BorderSize = 0;
			this.OpenBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OpenBtn.Location = new System.Drawing.Point(41, 3);
			this.OpenBtn.Name = "OpenBtn";
			this.OpenBtn.Size = new System.Drawing.Size(42, 28);
			this.OpenBtn.TabStop = false;
			this.OpenBtn.Text = "Open";
			this.ToolTip.SetToolTip(this.OpenBtn, "Open file");
			this.OpenBtn.Click += new System.EventHandler(this.OnFileOpenClick);
			// 
			// SaveAllBtn
			// 
			this.SaveAllBtn.FlatAppearance.BorderSize = 0;
			this.SaveAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SaveAllBtn.Location = new System.Drawing.Point(85, 3);
			this.SaveAllBtn.Name = "SaveAllBtn";
			this.SaveAllBtn.Size = new System.Drawing.Size(70, 28);
			this.SaveAllBtn.TabStop = false;
			this.SaveAllBtn.Text = "Save All";
			this.ToolTip.SetToolTip(this.SaveAllBtn, "Save all files");
			this.SaveAllBtn.Click += new System.EventHandler(this.OnSaveAllFilesClick);
			// 
			// PrintBtn
			// 
			this.PrintBtn.FlatAppearance.BorderSize = 0;
			this.PrintBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PrintBtn.Location = new System.Drawing.Point(157, 3);
			this.PrintBtn.Name = "PrintBtn";
			this.PrintBtn.Size = new System.Drawing.Size(49, 28);
			this.PrintBtn.TabStop = false;
			this.PrintBtn.Text = "Print";
			this.ToolTip.SetToolTip(this.PrintBtn, "Print");
			this.PrintBtn.Click += new System.EventHandler(this.OnPrintClick);
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(211, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(2, 24);
			this.label1.Text = "";
			// 
			// CutBtn
			// 
			this.CutBtn.FlatAppearance.BorderSize = 0;
			this.CutBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CutBtn.Location = new System.Drawing.Point(218, 3);
			this.CutBtn.Name = "CutBtn";
			this.CutBtn.Size = new System.Drawing.Size(35, 28);
			this.CutBtn.TabStop = false;
			this.CutBtn.Text = "Cut";
			this.ToolTip.SetToolTip(this.CutBtn, "Cut");
			this.CutBtn.Click += new System.EventHandler(this.OnCutClick);
			// 
			// CopyBtn
			// 
			this.CopyBtn.FlatAppearance.BorderSize = 0;
			this.CopyBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CopyBtn.Location = new System.Drawing.Point(255, 3);
			this.CopyBtn.Name = "CopyBtn";
			this.CopyBtn.Size = new System.Drawing.Size(42, 28);
			this.CopyBtn.TabStop = false;
			this.CopyBtn.Text = "Copy";
			this.ToolTip.SetToolTip(this.CopyBtn, "Copy");
			this.CopyBtn.Click += new System.EventHandler(this.OnCopyClick);
			// 
			// PasteBtn
			// 
			this.PasteBtn.FlatAppearance.BorderSize = 0;
			this.PasteBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PasteBtn.Location = new System.Drawing.Point(299, 3);
			this.PasteBtn.Name = "PasteBtn";
			this.PasteBtn.Size = new System.Drawing.Size(49, 28);
			this.PasteBtn.TabStop = false;
			this.PasteBtn.Text = "Paste";
			this.ToolTip.SetToolTip(this.PasteBtn, "Paste");
			this.PasteBtn.Click += new System.EventHandler(this.OnPasteClick);
			// 
			// UndoBtn
			// 
			this.UndoBtn.FlatAppearance.BorderSize = 0;
			this.UndoBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.UndoBtn.Location = new System.Drawing.Point(350, 3);
			this.UndoBtn.Name = "UndoBtn";
			this.UndoBtn.Size = new System.Drawing.Size(42, 28);
			this.UndoBtn.TabStop = false;
			this.UndoBtn.Text = "Undo";
			this.ToolTip.SetToolTip(this.UndoBtn, "Undo");
			this.UndoBtn.Click += new System.EventHandler(this.OnUndoClick);
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Location = new System.Drawing.Point(397, 5);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(2, 24);
			this.label2.Text = "";
			// 
			// FindBtn
			// 
			this.FindBtn.FlatAppearance.BorderSize = 0;
			this.FindBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.FindBtn.Location = new System.Drawing.Point(404, 3);
			this.FindBtn.Name = "FindBtn";
			this.FindBtn.Size = new System.Drawing.Size(42, 28);
			this.FindBtn.TabStop = false;
			this.FindBtn.Text = "Find";
			this.ToolTip.SetToolTip(this.FindBtn, "Find");
			this.FindBtn.Click += new System.EventHandler(this.OnFindClick);
			// 
			// FindNextBtn
			// 
			this.FindNextBtn.FlatAppearance.BorderSize = 0;
			this.FindNextBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.FindNextBtn.Location = new System.Drawing.Point(448, 3);
			this.FindNextBtn.Name = "FindNextBtn";
			this.FindNextBtn.Size = new System.Drawing.Size(77, 28);
			this.FindNextBtn.TabStop = false;
			this.FindNextBtn.Text = "Find Next";
			this.ToolTip.SetToolTip(this.FindNextBtn, "Find next");
			this.FindNextBtn.Click += new System.EventHandler(this.OnFindNextClick);
			// 
			// FindAllBtn
			// 
			this.FindAllBtn.FlatAppearance.BorderSize = 0;
			this.FindAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.FindAllBtn.Location = new System.Drawing.Point(527, 3);
			this.FindAllBtn.Name = "FindAllBtn";
			this.FindAllBtn.Size = new System.Drawing.Size(70, 28);
			this.FindAllBtn.TabStop = false;
			this.FindAllBtn.Text = "Find All";
			this.ToolTip.SetToolTip(this.FindAllBtn, "Find in files");
			this.FindAllBtn.Click += new System.EventHandler(this.OnFindAllClick);
			// 
			// label3
			// 
			this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label3.Location = new System.Drawing.Point(602, 5);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(2, 24);
			this.label3.Text = "";
			// 
			// CompileBtn
			// 
			this.CompileBtn.FlatAppearance.BorderSize = 0;
			this.CompileBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.CompileBtn.Location = new System.Drawing.Point(609, 3);
			this.CompileBtn.Name = "CompileBtn";
			this.CompileBtn.Size = new System.Drawing.Size(63, 28);
			this.CompileBtn.TabStop = false;
			this.CompileBtn.Text = "Compile";
			this.ToolTip.SetToolTip(this.CompileBtn, "Compile");
			this.CompileBtn.Click += new System.EventHandler(this.OnCompileClick);
			// 
			// DownloadBtn
			// 
			this.DownloadBtn.FlatAppearance.BorderSize = 0;
			this.DownloadBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DownloadBtn.Location = new System.Drawing.Point(674, 3);
			this.DownloadBtn.Name = "DownloadBtn";
			this.DownloadBtn.Size = new System.Drawing.Size(70, 28);
			this.DownloadBtn.TabStop = false;
			this.DownloadBtn.Text = "Download";
			this.ToolTip.SetToolTip(this.DownloadBtn, "Compile and download");
			this.DownloadBtn.Click += new System.EventHandler(this.OnDownloadClick);
			// 
			// label4
			// 
			this.label4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label4.Location = new System.Drawing.Point(749, 5);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(2, 24);
			this.label4.Text = "";
			// 
			// ConnectBtn
			// 
			this.ConnectBtn.FlatAppearance.BorderSize = 0;
			this.ConnectBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ConnectBtn.Location = new System.Drawing.Point(756, 3);
			this.ConnectBtn.Name = "ConnectBtn";
			this.ConnectBtn.Size = new System.Drawing.Size(63, 28);
			this.ConnectBtn.TabStop = false;
			this.ConnectBtn.Text = "Connect";
			this.ToolTip.SetToolTip(this.ConnectBtn, "Connect or disconnect the controller");
			this.ConnectBtn.Click += new System.EventHandler(this.OnConnectClick);
			// 
			// ControllerSettingsBtn
			// 
			this.ControllerSettingsBtn.FlatAppearance.BorderSize = 0;
			this.ControllerSettingsBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ControllerSettingsBtn.Location = new System.Drawing.Point(821, 3);
			this.ControllerSettingsBtn.Name = "ControllerSettingsBtn";
			this.ControllerSettingsBtn.Size = new System.Drawing.Size(84, 28);
			this.ControllerSettingsBtn.TabStop = false;
			this.ControllerSettingsBtn.Text = "Controller";
			this.ToolTip.SetToolTip(this.ControllerSettingsBtn, "Controller settings");
			this.ControllerSettingsBtn.Click += new System.EventHandler(this.OnSettingsClick);
			// 
			// SettingsBtn
			// 
			this.SettingsBtn.FlatAppearance.BorderSize = 0;
			this.SettingsBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SettingsBtn.Location = new System.Drawing.Point(907, 3);
			this.SettingsBtn.Name = "SettingsBtn";
			this.SettingsBtn.Size = new System.Drawing.Size(63, 28);
			this.SettingsBtn.TabStop = false;
			this.SettingsBtn.Text = "Options";
			this.ToolTip.SetToolTip(this.SettingsBtn, "Options");
			this.SettingsBtn.Click += new System.EventHandler(this.OnEnvironmentOptionsClick);
			// 
			// HeadPanel
			// 
			this.HeadPanel.Controls.Add(this.NewBtn);
			this.HeadPanel.Controls.Add(this.OpenBtn);
			this.HeadPanel.Controls.Add(this.SaveAllBtn);
			this.HeadPanel.Controls.Add(this.PrintBtn);
			this.HeadPanel.Controls.Add(this.label1);
			this.HeadPanel.Controls.Add(this.CutBtn);
			this.HeadPanel.Controls.Add(this.CopyBtn);
			this.HeadPanel.Controls.Add(this.PasteBtn);
			this.HeadPanel.Controls.Add(this.UndoBtn);
			this.HeadPanel.Controls.Add(this.label2);
			this.HeadPanel.Controls.Add(this.FindBtn);
			this.HeadPanel.Controls.Add(this.FindNextBtn);
			this.HeadPanel.Controls.Add(this.FindAllBtn);
			this.HeadPanel.Controls.Add(this.label3);
			this.HeadPanel.Controls.Add(this.CompileBtn);
			this.HeadPanel.Controls.Add(this.DownloadBtn);
			this.HeadPanel.Controls.Add(this.label4);
			this.HeadPanel.Controls.Add(this.ConnectBtn);
			this.HeadPanel.Controls.Add(this.ControllerSettingsBtn);
			this.HeadPanel.Controls.Add(this.SettingsBtn);
			this.HeadPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.HeadPanel.Name = "HeadPanel";
			this.HeadPanel.Size = new System.Drawing.Size(200, 34);
			// 
			// StatusStrip
			// 
			this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.ActionStatusLabel,
			this.DeviceStatusLabel,
			this.ConnectStatusLed,
			this.ConnectStatusLabel,
			this.ModeStatusLabel,
			this.LineStatusLabel,
			this.ColumnStatusLabel});
			this.StatusStrip.Name = "StatusStrip";
			this.StatusStrip.Size = new System.Drawing.Size(1184, 24);
			// 
			// ActionStatusLabel
			// 
			this.ActionStatusLabel.Name = "ActionStatusLabel";
			this.ActionStatusLabel.Spring = true;
			this.ActionStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ActionStatusLabel.Text = "Ready";
			// 
			// DeviceStatusLabel
			// 
			this.DeviceStatusLabel.Name = "DeviceStatusLabel";
			this.DeviceStatusLabel.AutoSize = false;
			this.DeviceStatusLabel.Size = new System.Drawing.Size(90, 19);
			this.DeviceStatusLabel.Text = "";
			// 
			// ConnectStatusLed
			// 
			this.ConnectStatusLed.Name = "ConnectStatusLed";
			this.ConnectStatusLed.Image = Codepad.Properties.Resources.Led_off;
			this.ConnectStatusLed.Text = "";
			// 
			// ConnectStatusLabel
			// 
			this.ConnectStatusLabel.Name = "ConnectStatusLabel";
			this.ConnectStatusLabel.AutoSize = false;
			this.ConnectStatusLabel.Size = new System.Drawing.Size(200, 19);
			this.ConnectStatusLabel.Text = "";
			// 
			// ModeStatusLabel
			// 
			this.ModeStatusLabel.Name = "ModeStatusLabel";
			this.ModeStatusLabel.AutoSize = false;
			this.ModeStatusLabel.Size = new System.Drawing.Size(90, 19);
			this.ModeStatusLabel.Text = "";
			// 
			// LineStatusLabel
			// 
			this.LineStatusLabel.Name = "LineStatusLabel";
			this.LineStatusLabel.AutoSize = false;
			this.LineStatusLabel.Size = new System.Drawing.Size(60, 19);
			this.LineStatusLabel.Text = "Ln";
			// 
			// ColumnStatusLabel
			// 
			this.ColumnStatusLabel.Name = "ColumnStatusLabel";
			this.ColumnStatusLabel.AutoSize = false;
			this.ColumnStatusLabel.Size = new System.Drawing.Size(60, 19);
			this.ColumnStatusLabel.Text = "Col";
			// 
			// ProjectFolderBtn
			// 
			this.ProjectFolderBtn.FlatAppearance.BorderSize = 0;
			this.ProjectFolderBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ProjectFolderBtn.Location = new System.Drawing.Point(2, 2);
			this.ProjectFolderBtn.Name = "ProjectFolderBtn";
			this.ProjectFolderBtn.Size = new System.Drawing.Size(56, 24);
			this.ProjectFolderBtn.TabStop = false;
			this.ProjectFolderBtn.Text = "Folder";
			this.ToolTip.SetToolTip(this.ProjectFolderBtn, "Choose the working folder");
			this.ProjectFolderBtn.Click += new System.EventHandler(this.OnProjectFolderBtnClick);
			// 
			// ProjectRefreshBtn
			// 
			this.ProjectRefreshBtn.FlatAppearance.BorderSize = 0;
			this.ProjectRefreshBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ProjectRefreshBtn.Location = new System.Drawing.Point(60, 2);
			this.ProjectRefreshBtn.Name = "ProjectRefreshBtn";
			this.ProjectRefreshBtn.Size = new System.Drawing.Size(63, 24);
			this.ProjectRefreshBtn.TabStop = false;
			this.ProjectRefreshBtn.Text = "Refresh";
			this.ToolTip.SetToolTip(this.ProjectRefreshBtn, "Refresh");
			this.ProjectRefreshBtn.Click += new System.EventHandler(this.OnProjectRefreshBtnClick);
			// 
			// ProjectSelectBtn
			// 
			this.ProjectSelectBtn.FlatAppearance.BorderSize = 0;
			this.ProjectSelectBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ProjectSelectBtn.Location = new System.Drawing.Point(125, 2);
			this.ProjectSelectBtn.Name = "ProjectSelectBtn";
			this.ProjectSelectBtn.Size = new System.Drawing.Size(56, 24);
			this.ProjectSelectBtn.TabStop = false;
			this.ProjectSelectBtn.Text = "Select";
			this.ToolTip.SetToolTip(this.ProjectSelectBtn, "Select or unselect the project file");
			this.ProjectSelectBtn.Click += new System.EventHandler(this.OnSelectProjectBtnClick);
			// 
			// ProjectToolPanel
			// 
			this.ProjectToolPanel.Controls.Add(this.ProjectFolderBtn);
			this.ProjectToolPanel.Controls.Add(this.ProjectRefreshBtn);
			this.ProjectToolPanel.Controls.Add(this.ProjectSelectBtn);
			this.ProjectToolPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.ProjectToolPanel.Name = "ProjectToolPanel";
			this.ProjectToolPanel.Size = new System.Drawing.Size(200, 28);
			// 
			// ProjectHeader
			// 
			this.ProjectHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ProjectHeader.Name = "ProjectHeader";
			this.ProjectHeader.Text = "Project";
			this.ProjectHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ProjectCloseButton
			// 
			this.ProjectCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.ProjectCloseButton.FlatAppearance.BorderSize = 0;
			this.ProjectCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ProjectCloseButton.Name = "ProjectCloseButton";
			this.ProjectCloseButton.Size = new System.Drawing.Size(24, 24);
			this.ProjectCloseButton.TabStop = false;
			this.ProjectCloseButton.Text = "X";
			this.ToolTip.SetToolTip(this.ProjectCloseButton, "Close");
			this.ProjectCloseButton.Click += new System.EventHandler(this.OnProjectCloseClick);
			// 
			// ProjectHeaderPanel
			// 
			this.ProjectHeaderPanel.Controls.Add(this.ProjectHeader);
			this.ProjectHeaderPanel.Controls.Add(this.ProjectCloseButton);
			this.ProjectHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.ProjectHeaderPanel.Name = "ProjectHeaderPanel";
			this.ProjectHeaderPanel.Size = new System.Drawing.Size(200, 24);
			// 
			// ProjectTab
			// 
			this.ProjectTab.FlatAppearance.BorderSize = 0;
			this.ProjectTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ProjectTab.Location = new System.Drawing.Point(2, 0);
			this.ProjectTab.Name = "ProjectTab";
			this.ProjectTab.Size = new System.Drawing.Size(63, 24);
			this.ProjectTab.TabStop = false;
			this.ProjectTab.Text = "Project";
			// 
			// RepositoryTab
			// 
			this.RepositoryTab.FlatAppearance.BorderSize = 0;
			this.RepositoryTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.RepositoryTab.Location = new System.Drawing.Point(67, 0);
			this.RepositoryTab.Name = "RepositoryTab";
			this.RepositoryTab.Size = new System.Drawing.Size(84, 24);
			this.RepositoryTab.TabStop = false;
			this.RepositoryTab.Text = "Repository";
			this.RepositoryTab.Visible = false;
			// 
			// ProjectTabPanel
			// 
			this.ProjectTabPanel.Controls.Add(this.ProjectTab);
			this.ProjectTabPanel.Controls.Add(this.RepositoryTab);
			this.ProjectTabPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ProjectTabPanel.Name = "ProjectTabPanel";
			this.ProjectTabPanel.Size = new System.Drawing.Size(200, 26);
			// 
			// ProjectPanel
			// 
			this.ProjectPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ProjectPanel.Name = "ProjectPanel";
			// 
			// EditorTabPanel
			// 
			this.EditorTabPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.EditorTabPanel.Name = "EditorTabPanel";
			this.EditorTabPanel.Size = new System.Drawing.Size(200, 30);
			// 
			// EditorPanel
			// 
			this.EditorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.EditorPanel.Name = "EditorPanel";
			// 
			// OutputHeader
			// 
			this.OutputHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.OutputHeader.Name = "OutputHeader";
			this.OutputHeader.Text = "Build";
			this.OutputHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// OutputCloseButton
			// 
			this.OutputCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.OutputCloseButton.FlatAppearance.BorderSize = 0;
			this.OutputCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.OutputCloseButton.Name = "OutputCloseButton";
			this.OutputCloseButton.Size = new System.Drawing.Size(24, 24);
			this.OutputCloseButton.TabStop = false;
			this.OutputCloseButton.Text = "X";
			this.ToolTip.SetToolTip(this.OutputCloseButton, "Close");
			this.OutputCloseButton.Click += new System.EventHandler(this.OnOutputCloseClick);
			// 
			// OutputHeaderPanel
			// 
			this.OutputHeaderPanel.Controls.Add(this.OutputHeader);
			this.OutputHeaderPanel.Controls.Add(this.OutputCloseButton);
			this.OutputHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.OutputHeaderPanel.Name = "OutputHeaderPanel";
			this.OutputHeaderPanel.Size = new System.Drawing.Size(200, 24);
			// 
			// BuildTab
			// 
			this.BuildTab.FlatAppearance.BorderSize = 0;
			this.BuildTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BuildTab.Location = new System.Drawing.Point(2, 0);
			this.BuildTab.Name = "BuildTab";
			this.BuildTab.Size = new System.Drawing.Size(49, 24);
			this.BuildTab.TabStop = false;
			this.BuildTab.Text = "Build";
			this.BuildTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// FindTab
			// 
			this.FindTab.FlatAppearance.BorderSize = 0;
			this.FindTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.FindTab.Location = new System.Drawing.Point(53, 0);
			this.FindTab.Name = "FindTab";
			this.FindTab.Size = new System.Drawing.Size(98, 24);
			this.FindTab.TabStop = false;
			this.FindTab.Text = "Find Results";
			this.FindTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// TraceTab
			// 
			this.TraceTab.FlatAppearance.BorderSize = 0;
			this.TraceTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.TraceTab.Location = new System.Drawing.Point(153, 0);
			this.TraceTab.Name = "TraceTab";
			this.TraceTab.Size = new System.Drawing.Size(63, 24);
			this.TraceTab.TabStop = false;
			this.TraceTab.Text = "Console";
			this.TraceTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// SetupTab
			// 
			this.SetupTab.FlatAppearance.BorderSize = 0;
			this.SetupTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SetupTab.Location = new System.Drawing.Point(218, 0);
			this.SetupTab.Name = "SetupTab";
			this.SetupTab.Size = new System.Drawing.Size(63, 24);
			this.SetupTab.TabStop = false;
			this.SetupTab.Text = "Monitor";
			this.SetupTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// DebugTab
			// 
			this.DebugTab.FlatAppearance.BorderSize = 0;
			this.DebugTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.DebugTab.Location = new System.Drawing.Point(283, 0);
			this.DebugTab.Name = "DebugTab";
			this.DebugTab.Size = new System.Drawing.Size(49, 24);
			this.DebugTab.TabStop = false;
			this.DebugTab.Text = "Debug";
			this.DebugTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// ScopeTab
			// 
			this.ScopeTab.FlatAppearance.BorderSize = 0;
			this.ScopeTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ScopeTab.Location = new System.Drawing.Point(334, 0);
			this.ScopeTab.Name = "ScopeTab";
			this.ScopeTab.Size = new System.Drawing.Size(49, 24);
			this.ScopeTab.TabStop = false;
			this.ScopeTab.Text = "Scope";
			this.ScopeTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnOutputTabChanged);
			// 
			// OutputTabPanel
			// 
			this.OutputTabPanel.Controls.Add(this.BuildTab);
			this.OutputTabPanel.Controls.Add(this.FindTab);
			this.OutputTabPanel.Controls.Add(this.TraceTab);
			this.OutputTabPanel.Controls.Add(this.SetupTab);
			this.OutputTabPanel.Controls.Add(this.DebugTab);
			this.OutputTabPanel.Controls.Add(this.ScopeTab);
			this.OutputTabPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.OutputTabPanel.Name = "OutputTabPanel";
			this.OutputTabPanel.Size = new System.Drawing.Size(200, 26);
			// 
			// OutputPanel
			// 
			this.OutputPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.OutputPanel.Name = "OutputPanel";
			// 
			// ContextHeader
			// 
			this.ContextHeader.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ContextHeader.Name = "ContextHeader";
			this.ContextHeader.Text = "Help";
			this.ContextHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ContextCloseButton
			// 
			this.ContextCloseButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.ContextCloseButton.FlatAppearance.BorderSize = 0;
			this.ContextCloseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.ContextCloseButton.Name = "ContextCloseButton";
			this.ContextCloseButton.Size = new System.Drawing.Size(24, 24);
			this.ContextCloseButton.TabStop = false;
			this.ContextCloseButton.Text = "X";
			this.ToolTip.SetToolTip(this.ContextCloseButton, "Close");
			this.ContextCloseButton.Click += new System.EventHandler(this.OnContextCloseClick);
			// 
			// ContextHeaderPanel
			// 
			this.ContextHeaderPanel.Controls.Add(this.ContextHeader);
			this.ContextHeaderPanel.Controls.Add(this.ContextCloseButton);
			this.ContextHeaderPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.ContextHeaderPanel.Name = "ContextHeaderPanel";
			this.ContextHeaderPanel.Size = new System.Drawing.Size(200, 24);
			// 
			// ChartItemsBox
			// 
			this.ChartItemsBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ChartItemsBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.ChartItemsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ChartItemsBox.Name = "ChartItemsBox";
			this.ChartItemsBox.SelectedIndexChanged += new System.EventHandler(this.OnChartItemSelected);
			// 
			// NavigateHomeButton
			// 
			this.NavigateHomeButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.NavigateHomeButton.FlatAppearance.BorderSize = 0;
			this.NavigateHomeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.NavigateHomeButton.Name = "NavigateHomeButton";
			this.NavigateHomeButton.Size = new System.Drawing.Size(48, 24);
			this.NavigateHomeButton.TabStop = false;
			this.NavigateHomeButton.Text = "Home";
			this.ToolTip.SetToolTip(this.NavigateHomeButton, "Home");
			this.NavigateHomeButton.Click += new System.EventHandler(this.OnHelpNavigateHomeClick);
			// 
			// NavigateForwardButton
			// 
			this.NavigateForwardButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.NavigateForwardButton.FlatAppearance.BorderSize = 0;
			this.NavigateForwardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.NavigateForwardButton.Name = "NavigateForwardButton";
			this.NavigateForwardButton.Size = new System.Drawing.Size(26, 24);
			this.NavigateForwardButton.TabStop = false;
			this.NavigateForwardButton.Text = ">";
			this.ToolTip.SetToolTip(this.NavigateForwardButton, "Forward");
			this.NavigateForwardButton.Click += new System.EventHandler(this.OnHelpNavigateForwardClick);
			// 
			// NavigateBackwardButton
			// 
			this.NavigateBackwardButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.NavigateBackwardButton.FlatAppearance.BorderSize = 0;
			this.NavigateBackwardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.NavigateBackwardButton.Name = "NavigateBackwardButton";
			this.NavigateBackwardButton.Size = new System.Drawing.Size(26, 24);
			this.NavigateBackwardButton.TabStop = false;
			this.NavigateBackwardButton.Text = "<";
			this.ToolTip.SetToolTip(this.NavigateBackwardButton, "Back");
			this.NavigateBackwardButton.Click += new System.EventHandler(this.OnHelpNavigateBackClick);
			// 
			// ContextToolPanel
			// 
			this.ContextToolPanel.Controls.Add(this.ChartItemsBox);
			this.ContextToolPanel.Controls.Add(this.NavigateHomeButton);
			this.ContextToolPanel.Controls.Add(this.NavigateForwardButton);
			this.ContextToolPanel.Controls.Add(this.NavigateBackwardButton);
			this.ContextToolPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.ContextToolPanel.Name = "ContextToolPanel";
			this.ContextToolPanel.Padding = new System.Windows.Forms.Padding(2);
			this.ContextToolPanel.Size = new System.Drawing.Size(200, 30);
			// 
			// HelpTab
			// 
			this.HelpTab.FlatAppearance.BorderSize = 0;
			this.HelpTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.HelpTab.Location = new System.Drawing.Point(2, 0);
			this.HelpTab.Name = "HelpTab";
			this.HelpTab.Size = new System.Drawing.Size(42, 24);
			this.HelpTab.TabStop = false;
			this.HelpTab.Text = "Help";
			this.HelpTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnContextTabChanged);
			// 
			// PropertyTab
			// 
			this.PropertyTab.FlatAppearance.BorderSize = 0;
			this.PropertyTab.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.PropertyTab.Location = new System.Drawing.Point(46, 0);
			this.PropertyTab.Name = "PropertyTab";
			this.PropertyTab.Size = new System.Drawing.Size(84, 24);
			this.PropertyTab.TabStop = false;
			this.PropertyTab.Text = "Properties";
			this.PropertyTab.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnContextTabChanged);
			// 
			// ToolboxTabPanel
			// 
			this.ToolboxTabPanel.Controls.Add(this.HelpTab);
			this.ToolboxTabPanel.Controls.Add(this.PropertyTab);
			this.ToolboxTabPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.ToolboxTabPanel.Name = "ToolboxTabPanel";
			this.ToolboxTabPanel.Size = new System.Drawing.Size(200, 26);
			// 
			// ContextPanel
			// 
			this.ContextPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ContextPanel.Name = "ContextPanel";
			// 
			// OutputSplitter
			// 
			this.OutputSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.OutputSplitter.Name = "OutputSplitter";
			this.OutputSplitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.OutputSplitter.Panel1.Controls.Add(this.EditorPanel);
			this.OutputSplitter.Panel1.Controls.Add(this.EditorTabPanel);
			this.OutputSplitter.Panel2.Controls.Add(this.OutputPanel);
			this.OutputSplitter.Panel2.Controls.Add(this.OutputHeaderPanel);
			this.OutputSplitter.Panel2.Controls.Add(this.OutputTabPanel);
			this.OutputSplitter.Size = new System.Drawing.Size(750, 673);
			this.OutputSplitter.SplitterDistance = 450;
			// 
			// ContextSplitter
			// 
			this.ContextSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ContextSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.ContextSplitter.Name = "ContextSplitter";
			this.ContextSplitter.Panel1.Controls.Add(this.OutputSplitter);
			this.ContextSplitter.Panel2.Controls.Add(this.ContextPanel);
			this.ContextSplitter.Panel2.Controls.Add(this.ContextToolPanel);
			this.ContextSplitter.Panel2.Controls.Add(this.ContextHeaderPanel);
			this.ContextSplitter.Panel2.Controls.Add(this.ToolboxTabPanel);
			this.ContextSplitter.Size = new System.Drawing.Size(974, 673);
			this.ContextSplitter.SplitterDistance = 750;
			// 
			// ProjectSplitter
			// 
			this.ProjectSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ProjectSplitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.ProjectSplitter.Name = "ProjectSplitter";
			this.ProjectSplitter.Panel1.Controls.Add(this.ProjectPanel);
			this.ProjectSplitter.Panel1.Controls.Add(this.ProjectToolPanel);
			this.ProjectSplitter.Panel1.Controls.Add(this.ProjectHeaderPanel);
			this.ProjectSplitter.Panel1.Controls.Add(this.ProjectTabPanel);
			this.ProjectSplitter.Panel2.Controls.Add(this.ContextSplitter);
			this.ProjectSplitter.Size = new System.Drawing.Size(1178, 673);
			this.ProjectSplitter.SplitterDistance = 200;
			// 
			// WorkspacePanel
			// 
			this.WorkspacePanel.Controls.Add(this.ProjectSplitter);
			this.WorkspacePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WorkspacePanel.Name = "WorkspacePanel";
			this.WorkspacePanel.Padding = new System.Windows.Forms.Padding(3);
			// 
			// ProjectImages
			// 
			this.ProjectImages.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.ProjectImages.ImageSize = new System.Drawing.Size(16, 16);
			this.ProjectImages.TransparentColor = System.Drawing.Color.Transparent;
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.ProjectRoot);
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.ProjectFolder);
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.ProjectImports);
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.CodeFile);
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.ProjectFile);
			this.ProjectImages.Images.Add(Codepad.Properties.Resources.ProtectedFile);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1184, 761);
			this.Controls.Add(this.WorkspacePanel);
			this.Controls.Add(this.HeadPanel);
			this.Controls.Add(this.StatusStrip);
			this.Controls.Add(this.MainMenu);
			this.KeyPreview = true;
			this.MainMenuStrip = this.MainMenu;
			this.Name = "MainForm";
			this.Text = "Codepad";
			this.Activated += new System.EventHandler(this.OnFormActivated);
			this.Deactivate += new System.EventHandler(this.OnFormDeactivated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
			this.Load += new System.EventHandler(this.OnFormLoading);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressed);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnKeyUp);
			this.ToolboxTabPanel.ResumeLayout(false);
			this.ContextToolPanel.ResumeLayout(false);
			this.ContextHeaderPanel.ResumeLayout(false);
			this.OutputTabPanel.ResumeLayout(false);
			this.OutputHeaderPanel.ResumeLayout(false);
			this.ProjectTabPanel.ResumeLayout(false);
			this.ProjectHeaderPanel.ResumeLayout(false);
			this.ProjectToolPanel.ResumeLayout(false);
			this.OutputSplitter.Panel1.ResumeLayout(false);
			this.OutputSplitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.OutputSplitter)).EndInit();
			this.OutputSplitter.ResumeLayout(false);
			this.ContextSplitter.Panel1.ResumeLayout(false);
			this.ContextSplitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ContextSplitter)).EndInit();
			this.ContextSplitter.ResumeLayout(false);
			this.ProjectSplitter.Panel1.ResumeLayout(false);
			this.ProjectSplitter.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ProjectSplitter)).EndInit();
			this.ProjectSplitter.ResumeLayout(false);
			this.WorkspacePanel.ResumeLayout(false);
			this.HeadPanel.ResumeLayout(false);
			this.StatusStrip.ResumeLayout(true);
			this.StatusStrip.PerformLayout();
			this.ChartContextMenu.ResumeLayout(false);
			this.EditorContextMenu.ResumeLayout(false);
			this.MainMenu.ResumeLayout(true);
			this.MainMenu.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
