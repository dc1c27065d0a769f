/*
 * Builds and runs the IDE's main window: the constructor creates the editor tabs, project browser,
 * context views (properties, help), output views (build, trace, setup, debug, scope, find results)
 * and the target controller, and subscribes this form to their events. On load, settings are read
 * from named registry sections, applied through SetEnvironmentOptions, and the saved window layout
 * is restored. After that, previously open files and a file named on the command line are opened.
 * Colours flow one way: SetEnvironmentOptions calls SetColorTheme, which calls SetBackColor and
 * recolours the views. Editor defaults are stored on EditorList and copied into each editor that
 * NewEditor creates, choosing a chart or code editor by file extension.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Codepad.Properties;

namespace Codepad
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Filter strings in the FileDialog.Filter format, with description and pattern alternating
		/// and separated by '|'; the save list keeps only the .bas and .vis entries plus All files.
		/// </summary>
		const string OpenAnyFilters = "Embedded BASIC Scripts (*.bas)|*.bas|Frontend VISU Pages (*.vis)|*.vis|Compiled Code files (*.cod)|*.cod|System update files (*.os)|*.os|Hex Include files (*.inc)|*.inc|List files (*.lst)|*.lst|All files (*.*)|*.*";
        const string SaveAsFilters = "Embedded BASIC Scripts (*.bas)|*.bas|Frontend VISU Pages (*.vis)|*.vis|All files (*.*)|*.*";
		/// <summary>
		/// Bare executable file names, with no folder part.
		/// </summary>
		const string BasicEmulator = "Emulator.exe";
		const string VisuViewer = "Viewer.exe";
		const string NewFileName = "NewFile";
		/// <summary>
		/// Gets splash screen.
		/// </summary>
		readonly SplashScreen Splash = new SplashScreen();
		/// <summary>
		/// Starts as the system window colour and is replaced by SetColorTheme; it becomes the
		/// background of the side and output views and of the three selected tab buttons.
		/// </summary>
		Color ThemeColor = SystemColors.Window;
		OptionsDialog EnvironmentOptions;
		/// <summary>
		/// Each of these three holds the selected tab button of one panel; SetColorTheme paints
		/// them and SaveWindowLayout stores their Text, so none may be null by the time either
		/// runs.
		/// </summary>
		Button CurrentOutputTab;
		Button CurrentBrowserTab;
		Button CurrentContextTab;
		Editor CurrentEditor;
		/// <summary>
		/// EditorList also carries the editor defaults (font, colours, tab and marker settings)
		/// that NewCodeEditor and NewChartEditor copy into every new editor.
		/// </summary>
		EditorTabs EditorTabs;
		EditorList EditorList;
		RecentFiles RecentFiles;
		ProjectView ProjectView;
		HelpView HelpView;
		FindListBox FindResults;
		BuildListBox BuildOutput;
		Terminal.TraceTextBox TraceOutput;
		DebugGridView DebugOutput;
		SetupGridView SetupOutput;
		PropertyView PropertyView;
		Find Find;
		Scope ScopeOutput;
		/// <summary>
		/// Created with this form as its argument; its debug, trace and status events are routed to
		/// handlers of this form.
		/// </summary>
		Connections.Controller Controller;
		BuildProcess BuildProcess;
		System.ComponentModel.IContainer components;
		Panel WorkspacePanel;
		StatusStrip StatusStrip;
		ToolStripStatusLabel ActionStatusLabel;
		SplitContainer ProjectSplitter;
		SplitContainer OutputSplitter;
		Panel ProjectToolPanel;
		Button ProjectSelectBtn;
		Button ProjectRefreshBtn;
		Button ProjectFolderBtn;
		Panel ProjectHeaderPanel;
		Button ProjectCloseButton;
		Label ProjectHeader;
		Panel ProjectTabPanel;
		Button RepositoryTab;
		Button ProjectTab;
		Panel EditorTabPanel;
		Panel OutputTabPanel;
		Button FindTab;
		Button TraceTab;
		Button BuildTab;
		Panel OutputHeaderPanel;
		Button OutputCloseButton;
		Label OutputHeader;
		Button ScopeTab;
		ImageList ProjectImages;
		Panel EditorPanel;
		ToolTip ToolTip;
		Panel ProjectPanel;
		Panel OutputPanel;
		Panel HeadPanel;
		Button NewBtn;
		Button PrintBtn;
		Button SaveAllBtn;
		Button OpenBtn;
		MenuStrip MainMenu;
		ToolStripMenuItem FileMenuItem;
		ToolStripMenuItem NewMenuItem;
		ToolStripMenuItem CodeFileMenuItem;
		ToolStripMenuItem TextFileMenuItem;
		ToolStripMenuItem OpenMenuItem;
		ToolStripMenuItem RecentFilesMenuItem;
		ToolStripMenuItem file1ToolStripMenuItem;
		ToolStripMenuItem file2ToolStripMenuItem;
		ToolStripMenuItem file3ToolStripMenuItem;
		ToolStripMenuItem file4ToolStripMenuItem;
		ToolStripMenuItem file5ToolStripMenuItem;
		ToolStripMenuItem file6ToolStripMenuItem;
		ToolStripMenuItem file7ToolStripMenuItem;
		ToolStripMenuItem file8ToolStripMenuItem;
		ToolStripMenuItem file9ToolStripMenuItem;
		ToolStripMenuItem file10ToolStripMenuItem;
		ToolStripSeparator FileMenuSeparator1;
		ToolStripMenuItem SaveMenuItem;
		ToolStripMenuItem SaveAsMenuItem;
		ToolStripMenuItem CloseMenuItem;
		ToolStripMenuItem SaveAllMenuItem;
		ToolStripMenuItem CloseAllMenuItem;
		ToolStripSeparator FileMenuSeparator2;
		ToolStripMenuItem PrintMenuItem;
		ToolStripSeparator FileMenuSeparator3;
		ToolStripMenuItem ExitMenuItem;
		ToolStripMenuItem EditMenuItem;
		ToolStripMenuItem UndoMenuItem;
		ToolStripMenuItem RedoMenuItem;
		ToolStripSeparator EditMenuSeparator1;
		ToolStripMenuItem CutMenuItem;
		ToolStripMenuItem CopyMenuItem;
		ToolStripMenuItem PasteMenuItem;
		ToolStripMenuItem DeleteMenuItem;
		ToolStripMenuItem SelectAllMenuItem;
		ToolStripSeparator EditMenuSeparator3;
		ToolStripMenuItem FindMenuItem;
		ToolStripMenuItem FindAllMenuItem;
		ToolStripMenuItem FindNextMenuItem;
		ToolStripMenuItem FindPreviousMenuItem;
		ToolStripMenuItem ReplaceMenuItem;
		ToolStripMenuItem PlatformMenuItem;
		ToolStripMenuItem SettingsMenuItem;
		ToolStripSeparator ControllerMenuSeparator1;
		ToolStripMenuItem ConnectMenuItem;
		ToolStripMenuItem DisconnectMenuItem;
		ToolStripSeparator ControllerMenuSeparator2;
		ToolStripMenuItem FirmwareMenuItem;
		ToolStripSeparator ControllerMenuSeparator3;
		ToolStripMenuItem ResetMenuItem;
		ToolStripMenuItem BuildMenuItem;
		ToolStripMenuItem CompileMenuItem;
		ToolStripMenuItem DownloadMenuItem;
		ToolStripMenuItem ViewMenuItem;
		ToolStripMenuItem ProjectViewMenuItem;
		ToolStripMenuItem OutputViewMenuItem;
		ToolStripMenuItem HelpMenuItem;
		ToolStripMenuItem ManualMenuItem;
		ToolStripSeparator HelpMenuSeparator2;
		ToolStripMenuItem OnlineMenuItem;
		ToolStripMenuItem LanguageMenuItem;
		ToolStripMenuItem SamplesMenuItem;
		ToolStripMenuItem SupportMenuItem;
		ToolStripSeparator HelpMenuSeparator3;
		ToolStripMenuItem AboutMenuItem;
		ToolStripSeparator toolStripSeparator3;
		ToolStripSeparator EditMenuSeparator4;
		ContextMenuStrip EditorContextMenu;
		ToolStripMenuItem SourceCutContextItem;
		ToolStripStatusLabel LineStatusLabel;
		ToolStripStatusLabel ColumnStatusLabel;
		ToolStripStatusLabel ModeStatusLabel;
		ToolStripStatusLabel ConnectStatusLabel;
		ToolStripStatusLabel ConnectStatusLed;
		ToolStripMenuItem SourceCopyContextItem;
		ToolStripMenuItem SourcePasteContextItem;
		ToolStripMenuItem SourceDeleteContextItem;
		ToolStripMenuItem SourceUndoContextItem;
		ToolStripSeparator SeparatorItem2;
		ToolStripSeparator SeparatorItem3;
		ToolStripMenuItem SourceSelectAllContextItem;
		ToolStripMenuItem SourceRedoContextItem;
		ToolStripSeparator FileMenuSeparator4;
		Button SettingsBtn;
		Button CompileBtn;
		Button DownloadBtn;
		Button FindNextBtn;
		Button FindBtn;
		Button FindAllBtn;
		Label label1;
		Label label2;
		Button ConnectBtn;
		Label label4;
		Label label3;
		Button CutBtn;
		Button PasteBtn;
		Button CopyBtn;
		Button UndoBtn;
		Button ControllerSettingsBtn;
		ToolStripSeparator ToolMenuSeparator2;
		ToolStripMenuItem ToolOptionsMenuItem;
		ToolStripSeparator SeparatorItem4;
		ToolStripMenuItem SourceOutliningContextItem;
		ToolStripMenuItem SourceCollapsContextItem;
		ToolStripMenuItem SourceToggleContextItem;
		Button DebugTab;
		SplitContainer ContextSplitter;
		Panel ContextHeaderPanel;
		Button ContextCloseButton;
		Label ContextHeader;
		Panel ToolboxTabPanel;
		Button PropertyTab;
		Button HelpTab;
		ToolStripMenuItem ContextViewMenuItem;
		Panel ContextPanel;
		ToolStripSeparator SeparatorItem1;
		ToolStripMenuItem SourceGotoDefinitionContextItem;
		ToolStripStatusLabel DeviceStatusLabel;
		ToolStripMenuItem ContextMenuItem;
		ToolStripSeparator HelpMenuSeparator1;
		Button SetupTab;
		ContextMenuStrip ChartContextMenu;
		ToolStripMenuItem ChartAddContextItem;
		ToolStripSeparator toolStripSeparator7;
		ToolStripMenuItem ChartUndoContextItem;
		ToolStripMenuItem ChartRedoContextItem;
		ToolStripSeparator toolStripSeparator8;
		ToolStripMenuItem ChartCutContextItem;
		ToolStripMenuItem ChartCopyContextItem;
		ToolStripMenuItem ChartPasteContextItem;
		ToolStripMenuItem ChartDeleteContextItem;
		ToolStripSeparator toolStripSeparator9;
		ToolStripMenuItem ChartSelectAllContextItem;
		ToolStripMenuItem ChartAddButtonContextItem;
		ToolStripMenuItem ChartAddDigitsContextItem;
		ToolStripMenuItem ChartAddShapeContextItem;
		Panel ContextToolPanel;
		Button NavigateForwardButton;
		Button NavigateBackwardButton;
		Button NavigateHomeButton;
		ToolStripMenuItem ChartAddImageContextItem;
		ToolStripMenuItem AddNewTextContextItem;
		ToolStripMenuItem FormFileMenuItem;
		PageItemsView ChartItemsBox;
		ToolStripSeparator toolStripSeparator10;
		ToolStripMenuItem ChartBringToFrontContextItem;
		ToolStripMenuItem ChartSendBackContextItem;
		ToolStripSeparator toolStripSeparator11;
		ToolStripSeparator toolStripSeparator12;
		ToolStripMenuItem StartEmulatorMenuItem;
		ToolStripMenuItem StartViewerMenuItem;
		ToolStripSeparator ToolMenuSeparator1;
		
		public MainForm()
		{
			// Must come first, because every line below reads controls that the designer code
			// creates.
			InitializeComponent();
			
			// Startup defaults for the selected tabs; RestoreWindowLayout later passes the saved
			// tab names to PresetOutputTab and PresetContextTab.
			CurrentOutputTab = BuildTab;
			CurrentContextTab = HelpTab;
			CurrentBrowserTab = ProjectTab;
			
            ProjectSplitter.SplitterWidth = 6;
            OutputSplitter.SplitterWidth = 6;

			// Only constructed here; its values are read from the registry in OnFormLoading and
			// again each time the options dialog opens.
			EnvironmentOptions = new OptionsDialog();
			// Each menu gets its own renderer built on the theme colour table; the main menu uses
			// 18-pixel images and both context menus use 16-pixel images.
			MainMenu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
			MainMenu.ImageScalingSize = new Size(18, 18);
			ChartContextMenu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
			ChartContextMenu.ImageScalingSize = new Size(16, 16);
			EditorContextMenu.Renderer = new ToolStripProfessionalRenderer(new Themes.ThemeColorTable());
			EditorContextMenu.ImageScalingSize = new Size(16, 16);
			
			
			Find = new Find();
			// The capacity of 10 equals the number of file1 to file10 menu items declared above.
			RecentFiles = new RecentFiles(10);
			EditorList = new EditorList();
			// This is assigned, not subscribed, so OpenFile is a plain delegate member and this
			// assignment replaces any earlier handler.
			EditorList.OpenFile = OnReopenFile;
			EditorTabs = new EditorTabs(EditorTabPanel);
			EditorTabs.TabClosed += OnEditorTabClosed;
			EditorTabs.TabChanged += OnEditorTabChange;
			EditorTabs.TabClosing += OnEditorTabClosing;
			EditorTabs.DragEnter += OnEditorTabDragEnter;
			EditorTabs.DragDrop += OnEditorTabDragDrop;
			// Enables dropping onto the tab strip, so the DragEnter and DragDrop handlers above
			// can receive drops.
			EditorTabs.AllowDrop = true;
			
			// The project browser fills ProjectPanel, and a double click in it goes to the same
			// handler as the file-open command.
			ProjectView = new ProjectView(this.ProjectPanel);
			ProjectView.SelectedProjectChanged += OnSelectedProjectChanged;
			ProjectView.AfterSelect += OnProjectSelectionChanged;
			ProjectView.FileRenamed += OnProjectFileRenamed;
			ProjectView.FileDeleted += OnProjectFileDeleted;
			ProjectView.DoubleClick += OnFileOpenClick;
			ProjectView.ImageList = ProjectImages;
			
			// PropertyView and HelpView are both built on ContextPanel; HelpView reports back and
			// forward availability through one shared handler.
			PropertyView = new PropertyView(ContextPanel);
			PropertyView.PropertyChanged += OnPropertyChanged;
			
			HelpView = new HelpView(ContextPanel);
			HelpView.CanGoBackChanged += OnCanNavigateChange;
			HelpView.CanGoForwardChanged += OnCanNavigateChange;
			
			// All six output views below are built on the same OutputPanel.
			BuildOutput = new BuildListBox(OutputPanel);
			BuildOutput.FileSelected += OnOutputMessageClick;

			TraceOutput = new Terminal.TraceTextBox(OutputPanel);
			TraceOutput.SendData += OnTraceSendData;
			
			SetupOutput = new SetupGridView(OutputPanel);
			SetupOutput.ReadRequest += OnSetupReadData;
			SetupOutput.WriteRequest += OnSetupWriteData;
			
			DebugOutput = new DebugGridView(OutputPanel);

			ScopeOutput = new Scope(OutputPanel);
			ScopeOutput.StartRecording += OnScopeStartRecording;

			FindResults = new FindListBox(OutputPanel);
			FindResults.HorizontalScrollbar = true;
			FindResults.FileSelected += OnFindResultClick;
			
			// Controller is created after the output views, which its debug and trace messages are
			// routed to.
			Controller = new Connections.Controller(this);
			Controller.DebugMessage += OnDebugMessage;
			Controller.TraceMessage += OnTraceMessage;
			Controller.StatusChanged += OnConnectStatusChange;
			
			// Preload the code editor assemblies
			new CodeEditor(null, "", false).Dispose();
		}
		
		void OnFormActivated(object sender, EventArgs e)
		{
			// EditorList.AutoReload is true only while this form is active and is switched off
			// again by the deactivate handler.
			EditorList.AutoReload = true;
		}
		
		void OnFormDeactivated(object sender, EventArgs e)
		{
			EditorList.AutoReload = false;
		}
		
		void OnKeyUp(object sender, KeyEventArgs e)
		{
			
		}
		
		void OnKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Tab moves to the next editor tab and Ctrl+Shift+Tab to the previous one; every
			// other key is ignored here.
			if	(e.Control && e.KeyCode == Keys.Tab) {
				if (!e.Shift)
					EditorTabs.SelectNextTab();
				else
					EditorTabs.SelectPreviousTab();
			}
		}
		
		void OnKeyPressed(object sender, KeyPressEventArgs e)
		{
			
		}
		
		/// <summary>
		/// The order matters: options are loaded before SetEnvironmentOptions, and
		/// SetEnvironmentOptions runs before files are reopened or opened. Editors copy
		/// EditorList's font and settings only when they are created, so this order gives reopened
		/// files the configured settings.
		/// </summary>
		void OnFormLoading(object sender, EventArgs e)
		{
			// Element 0 is the program path, so a file to open must be at index 1; only that one
			// argument is looked at.
			string[] args = Environment.GetCommandLineArgs();
			
			//
			// 設定を読み込み
			//
			EnvironmentOptions.LoadFromRegistry("Options");

			RecentFiles.LoadFromRegistry("RecentFiles");

			ScopeOutput.LoadFromRegistry("ScopeSetup");

			ProjectView.LoadFromRegistry("Browser");

			Controller.LoadFromRegistry("TargetConnect");

			Find.LoadFromRegistry("SearchHistory");

			SetEnvironmentOptions();
			
			//
			// UIのレイアウト設定を復元
			//
			RestoreWindowLayout();
			
			//
			// 以前開いていたファイルを開き直す
			//

			if (EnvironmentOptions.ReopenLastFiles) {
				// The saved editor list is reopened only when the ReopenLastFiles option is set.
				EditorList.LoadFromRegistry("Editor");
			}

			//
			// プログラム引数で指定されたファイルを開く
			//
			if (args.Length > 1 && File.Exists(args[1])) {
				// The command-line file is opened after the reopened files; a path that does not
				// exist is skipped without any message.
				OpenFile(args[1]);
			}
			
			//
			// ステータスバーを「起動」に
			//
			UpdateStatusbar(Status.Init);
		}
		
		/// <summary>
		/// Writes the window and panel layout to the WindowLayout registry section. For a maximized
		/// window it stores RestoreBounds, so the normal size survives a later restore. For a
		/// minimized window the state, position and size are not written, so the earlier stored
		/// values remain. Splitter distances, collapsed flags and the names of the selected tabs
		/// are always written.
		/// </summary>
		void SaveWindowLayout()
		{
			RegSection keyData = new RegSection("WindowLayout", false);
			if	(WindowState == FormWindowState.Maximized) {
				keyData.SetWindowState("WindowState", WindowState);
				keyData.SetPoint("WindowPos", RestoreBounds.Location);
				keyData.SetSize("WindowSize", RestoreBounds.Size);
			} else if (WindowState != FormWindowState.Minimized) {
				keyData.SetWindowState("WindowState", WindowState);
				keyData.SetPoint("WindowPos", Location);
				keyData.SetSize("WindowSize", Size);
			}
			keyData.SetInteger("OutputHeight", OutputSplitter.SplitterDistance);
			keyData.SetBool("OutputVisible", !OutputSplitter.Panel2Collapsed);
            keyData.SetInteger("BrowserWidth", ProjectSplitter.SplitterDistance);
			keyData.SetBool("BrowserVisible", !ProjectSplitter.Panel1Collapsed);
            keyData.SetInteger("ToolboxWidth", ContextSplitter.SplitterDistance);
			keyData.SetBool("ToolboxVisible", !ContextSplitter.Panel2Collapsed);
			// The selected tabs are stored by their button Text, and RestoreWindowLayout passes
			// that text back to the preset methods.
			keyData.SetString("ContextTab", CurrentContextTab.Text);
			keyData.SetString("OutputTab", CurrentOutputTab.Text);
			keyData.Close();
		}
		
		/// <summary>
		/// Reads the WindowLayout section with defaults of (100,50) and 800x600. If the stored
		/// rectangle does not touch any screen, the window falls back to (120,50) and 1500x950.
		/// Collapsed flags default to false, so on first start the browser, output and toolbox
		/// panels are collapsed.
		/// </summary>
		void RestoreWindowLayout()
		{
			RegSection keyData = new RegSection("WindowLayout", false);
			Point location = keyData.GetPoint("WindowPos", new Point(100, 50));
			Size size = keyData.GetSize("WindowSize", new Size(800, 600));
			if	(!IsVisibleOnAnyScreen(location, size)) {
				location = new Point(120, 50);
				size = new Size(1500, 950);
			}
			// Manual start position is required; otherwise Windows chooses its own location and
			// ignores the Location set next.
			this.StartPosition = FormStartPosition.Manual;
			Location = location;
			Size = size;
			// Maximized state is applied only after Location and Size, so the stored normal bounds
			// become the window's restore bounds.
			if	(keyData.GetWindowState("WindowState", FormWindowState.Normal) == FormWindowState.Maximized) {
				WindowState = FormWindowState.Maximized;
			}
			// Each panel's collapsed state is set before its splitter distance; the default
			// distances are 250 for output height, 200 for browser width and 800 for toolbox
			// width.
			OutputSplitter.Panel2Collapsed = !keyData.GetBool("OutputVisible", false);
			OutputSplitter.SplitterDistance = keyData.GetInteger("OutputHeight", 250);
			ProjectSplitter.Panel1Collapsed = !keyData.GetBool("BrowserVisible", false);
			ProjectSplitter.SplitterDistance = keyData.GetInteger("BrowserWidth", 200);
			ContextSplitter.Panel2Collapsed = !keyData.GetBool("ToolboxVisible", false);
			ContextSplitter.SplitterDistance = keyData.GetInteger("ToolboxWidth", 800);
			// An empty string is passed when no tab name was saved.
			PresetOutputTab(keyData.GetString("OutputTab", ""));
			PresetContextTab(keyData.GetString("ContextTab", ""));
			
			keyData.Close();
		}
		
		/// <summary>
		/// Returns true when the rectangle overlaps the working area of at least one screen, even
		/// by a single pixel. For example, with one 1920x1080 screen at the origin, location
		/// (-2000,50) and size 800x600 span x from -2000 to -1200, so nothing overlaps and the
		/// result is false.
		/// </summary>
		bool IsVisibleOnAnyScreen(Point location, Size size)
		{
			Rectangle rectangle = new Rectangle(location, size);
			foreach (Screen screen in Screen.AllScreens) {
				if	(screen.WorkingArea.IntersectsWith(rectangle)) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Uses a fixed light grey background (220,220,220) and near-black text (20,20,20) for the
		/// frame panels and status labels, whatever theme is chosen.
		/// </summary>
		void SetBackColor()
		{
			Color color = Color.FromArgb(220, 220, 220);
			Color forecolor = Color.FromArgb(20, 20, 20);
			ProjectSplitter.Panel1.BackColor = color;
			ProjectSplitter.Panel2.BackColor = color;
			OutputSplitter.Panel1.BackColor = color;
			OutputSplitter.Panel2.BackColor = color;
			ProjectTabPanel.BackColor = color;
			ToolboxTabPanel.BackColor = color;
			OutputTabPanel.BackColor = color;
			WorkspacePanel.BackColor = color;
			EditorTabPanel.BackColor = color;
			StatusStrip.BackColor = color;
			EditorPanel.BackColor = color;	
			EditorTabs.BackColor = color;
			ConnectStatusLabel.ForeColor= forecolor;
			ActionStatusLabel.ForeColor = forecolor;
			DeviceStatusLabel.ForeColor = forecolor;
			ColumnStatusLabel.ForeColor = forecolor;
			LineStatusLabel.ForeColor = forecolor;
			ModeStatusLabel.ForeColor = forecolor;
		}
		
		/// <summary>
		/// Any theme name other than "Night" or "Shade", including an empty one, takes the default
		/// branch with white editors and views.
		/// </summary>
		void SetColorTheme(string theme)
		{
			SetBackColor();
			switch (theme) {
				case "Night":
					EditorList.BackColor = Color.FromArgb(251, 251, 250);
					ThemeColor = Color.FromArgb(240, 240, 240);
					ScopeOutput.InverseView = true;
					break;
				case "Shade":
					EditorList.BackColor = Color.FromArgb(255, 255, 255);
					ThemeColor = Color.FromArgb(248, 248, 248);
					break;
				default:
					EditorList.BackColor = Color.FromArgb(255, 255, 255);
					ThemeColor = Color.FromArgb(255, 255, 255);
					ScopeOutput.InverseView = false;
					break;
			}
			
			HelpView.BackColor = ThemeColor;	
			ProjectView.BackColor = ThemeColor;	
			PropertyView.BackColor = ThemeColor;	
			ChartItemsBox.BackColor = ThemeColor;	
			
			BuildOutput.BackColor = ThemeColor;
			SetupOutput.BackColor = ThemeColor;
			DebugOutput.BackColor = ThemeColor;
			FindResults.BackColor = ThemeColor;
			TraceOutput.BackColor = ThemeColor;	
			ScopeOutput.BackColor = ThemeColor;
			
			// The tab strip text is set to a lightened sky blue in every theme.
			EditorTabs.ForeColor = ControlPaint.Light(Color.SkyBlue, 1.2f);
			
			// Only the selected tab buttons are recoloured. Their border, pressed and hover
			// colours all equal ThemeColor, so the selected tab merges with the view below it and
			// does not change on mouse-over.
			CurrentOutputTab.BackColor = ThemeColor;
			CurrentOutputTab.FlatAppearance.BorderColor = ThemeColor;
			CurrentOutputTab.FlatAppearance.MouseDownBackColor = ThemeColor;
			CurrentOutputTab.FlatAppearance.MouseOverBackColor = ThemeColor;
			
			CurrentContextTab.BackColor = ThemeColor;
			CurrentContextTab.FlatAppearance.BorderColor = ThemeColor;
			CurrentContextTab.FlatAppearance.MouseDownBackColor = ThemeColor;
			CurrentContextTab.FlatAppearance.MouseOverBackColor = ThemeColor;
			
			CurrentBrowserTab.BackColor = ThemeColor;
			CurrentBrowserTab.FlatAppearance.BorderColor = ThemeColor;
			CurrentBrowserTab.FlatAppearance.MouseDownBackColor = ThemeColor;
			CurrentBrowserTab.FlatAppearance.MouseOverBackColor = ThemeColor;
		}
		
		void OnEnvironmentOptionsClick(object sender, EventArgs e)
		{
			// Values are reloaded from the registry before the dialog opens, so it starts from the
			// stored settings rather than from edits left over after a cancelled dialog.
			EnvironmentOptions.LoadFromRegistry("Options");

			// Values are saved and applied only when the dialog returns OK; on any other result
			// the registry and the UI stay as they were.
			if (EnvironmentOptions.ShowDialog(this) == DialogResult.OK) {
				//
				//  設定を再取得・保存する
				//
				EnvironmentOptions.SaveToRegistry("Options");

				SetEnvironmentOptions();
			}
		}
		
		
		/// <summary>
		/// Pushes option values into the trace terminal, the project browser and EditorList.
		/// EditorList only stores the defaults here; NewCodeEditor and NewChartEditor copy them
		/// into editors as they are created.
		/// </summary>
		void SetEnvironmentOptions()
		{
			//
			//  設定を反映させる
			//
			SetColorTheme(EnvironmentOptions.ColorTheme);
			TraceOutput.CRLFIn = EnvironmentOptions.CRLFIn;
			TraceOutput.CRLFOut = EnvironmentOptions.CRLFOut;
			TraceOutput.LocalEcho = EnvironmentOptions.LocalEcho;
			TraceOutput.FormatAsHex = EnvironmentOptions.FormatAsHex;

			ProjectView.ModulesFolder = EnvironmentOptions.ModulesFolder;

			EditorList.Font = EnvironmentOptions.EditorFont;
			EditorList.TabIndent = EnvironmentOptions.TabIndents;
			EditorList.TabsAndSpaces = EnvironmentOptions.TabsAndSpaces;
			EditorList.AutoReloadMode = EnvironmentOptions.AutoReloadMode;
			EditorList.EndOfLineMarkers = EnvironmentOptions.EndOfLineMarkers;
			EditorList.HighlightCursorLine = EnvironmentOptions.HighlightCursorLine;
		}

		/// <summary>
		/// The extension is lower-cased before the comparison, so "Page.VIS" also opens a chart
		/// editor. Any other extension, or none, opens a code editor.
		/// </summary>
		Editor NewEditor(string filename)
		{
			if (Path.GetExtension(filename).ToLower() == ".vis") {
				return NewChartEditor(filename);
			}
			
			return NewCodeEditor(filename);
		}
		
		/// <summary>
		/// Besides the events a chart editor gets, a code editor also reports mode changes; both
		/// its tab and space markers follow the single TabsAndSpaces setting.
		/// </summary>
		CodeEditor NewCodeEditor(string filename)
		{
			// The editor is placed on EditorPanel, and code folding starts from the DefaultFolding
			// option.
			CodeEditor code = new CodeEditor(EditorPanel, filename, EnvironmentOptions.DefaultFolding);
			code.ModeChange += OnEditorModeChange;
			code.CaretPosition += OnEditorPosition;
			code.ModifyChange += OnEditorModifyChange;
			code.FileNameChanged += OnEditorFilenameChanged;
			code.SelectionChanged += OnEditorSelectionChanged;
			code.FileSaving += OnEditorFileSaving;
			
			code.ContextMenuStrip = EditorContextMenu;

			code.Font = EditorList.Font;
			code.BackColor = EditorList.BackColor;
			
			code.TabIndent = EditorList.TabIndent;
			code.ShowTabs = EditorList.TabsAndSpaces;
			code.ShowSpaces = EditorList.TabsAndSpaces;
			code.ShowEOLMarkers = EditorList.EndOfLineMarkers;
			code.ShowCursorLine = EditorList.HighlightCursorLine;
			code.Visible = true;
			return code;
		}
		
		ChartEditor NewChartEditor(string filename)
		{
			// Chart editors get the chart context menu and share the single ChartItemsBox view of
			// this form.
			ChartEditor chart = new ChartEditor(EditorPanel, filename);

			chart.CaretPosition += OnEditorPosition;
			chart.ModifyChange += OnEditorModifyChange;
			chart.FileNameChanged += OnEditorFilenameChanged;
			chart.SelectionChanged += OnEditorSelectionChanged;
			chart.FileSaving += OnEditorFileSaving;
			
			chart.ContextMenuStrip = ChartContextMenu;

			chart.Font = EditorList.Font;
			chart.BackColor = EditorList.BackColor;
			
			chart.ChartItemsBox = ChartItemsBox;
			chart.Visible = true;
			return chart;
		}
		
		/// <summary>
		/// Sender must be an Editor. The tab tooltip is updated only if a tab for that editor is
		/// found. The modify-change handler is then called with a null EventArgs, so that handler
		/// must cope with a null e.
		/// </summary>
		void OnEditorFilenameChanged(object sender, EventArgs e)
		{
			Editor editor = sender as Editor;
			Tab tab = EditorTabs.FindTab(editor);
			if (tab != null) {
				ToolTip.SetToolTip(tab, editor.FileName);
			}
			OnEditorModifyChange(editor, null);
		}
	}
}
