/*
 * Connects the main window to the device controller and manages its docked tool windows.
 * Controller events come in through OnConnectStatusChange, OnDebugMessage and OnTraceMessage and
 * are routed to the monitor, debug, scope and console views. Requests from the monitor and console
 * go out to the controller, and the monitor's read and write requests are dropped while no
 * connection is open. CurrentOutputTab and CurrentContextTab record the selected tab buttons; the
 * Set*Tab methods bring the matching view to the front, restyle the old and new buttons and update
 * the field, and the Preset* methods reset that state. UpdateStatusbar refreshes status labels and
 * toolbar buttons per Status area, and closing the form saves settings only after every editor tab
 * has closed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Terminal;
using Connections;

namespace Codepad
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// The connection state is read once when the menu opens. Settings and Connect are enabled
		/// only while disconnected, and Firmware, Disconnect and Reset only while connected.
		/// </summary>
		private void OnControllerMenuOpening(object sender, EventArgs e)
		{
			bool conn = Controller.IsConnected;
			
			SettingsMenuItem.Enabled = !conn;
			ConnectMenuItem.Enabled = !conn;
			FirmwareMenuItem.Enabled = conn;
			DisconnectMenuItem.Enabled = conn;
			ResetMenuItem.Enabled = conn;
		}

		/// <summary>
		/// The device label is refreshed after the dialog closes, whatever its result, because the
		/// settings may have changed the device name.
		/// </summary>
		private void OnSettingsClick(object sender, EventArgs e)
		{
			var dlg = new SettingsDialog(Controller);

			dlg.ShowDialog(this);
			UpdateStatusbar(Status.Device);
		}

		/// <summary>
		/// Works as a toggle. On a successful connect the output window is shown. If Monitor, Debug
		/// or Scope is already the current tab it is kept, since those views are fed by device
		/// messages; any other tab is replaced by the console.
		/// </summary>
		private void OnConnectClick(object sender, EventArgs e)
		{
			if (Controller.IsConnected == false)
			{
				if (!Controller.Connect())
                {
					MessageDlg.Show("No connection!", "Can't open communication device. Please check, if any other application already uses this device or change connection settings.", MessageDlgButtons.OK, MessageDlgIcon.Error);
				} else
                {
					ShowOutputWindow();
					if (CurrentOutputTab == SetupTab || CurrentOutputTab == DebugTab || CurrentOutputTab == ScopeTab)
						return;
					SetOutputTab(TraceTab);
				}
			}
			else
            {
				Controller.Disconnect();
			}
		}

		private void OnDisconnectClick(object sender, EventArgs e)
		{
			Controller.Disconnect();
		}

		private void OnUpdateClick(object sender, EventArgs e)
		{
			using var dlg = new FirmwareDialog(Controller, Application.StartupPath + @"\updates");

			SetupOutput.Active = false;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				SetOutputTab(TraceTab);
				ShowOutputWindow();
			}
			// Whatever the dialog result, the monitor is active again only if the connection is still
			// there, as OnConnectStatusChange keeps Active equal to IsConnected.
			SetupOutput.Active = Controller.IsConnected;
		}

		private void OnResetClick(object sender, EventArgs e)
		{
			Controller.Reset();
		}

		/// <summary>
		/// Keeps the monitor's Active flag equal to the connection state and refreshes the
		/// connection part of the status bar.
		/// </summary>
		private void OnConnectStatusChange(object sender, EventArgs e)
		{
			SetupOutput.Active = Controller.IsConnected;
			UpdateStatusbar(Status.Connection);
		}

		/// <summary>
		/// If a connection is already open, Connect is not called because of short-circuit
		/// evaluation. The recording is cancelled only when there is no connection and connecting
		/// fails.
		/// </summary>
		private void OnScopeStartRecording(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!Controller.IsConnected && !Controller.Connect())
            {
				MessageDlg.Show("No connection!", "Can't open communication device. Please check, if any other application already uses this device or change connection settings.", MessageDlgButtons.OK, MessageDlgIcon.Error);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// The request's Kind selects the controller read, and Index and Count are passed through
		/// unchanged. Requests are ignored while disconnected, and kinds with no case here do
		/// nothing.
		/// </summary>
		private void OnSetupReadData(object sender, RequestEventArgs e)
		{
			if (!Controller.IsConnected)
				return;

			switch (e.Kind)
			{
				case DataKind.Adc:
					Controller.ReadAdc(e.Index, e.Count);
					break;
				case DataKind.Pwm:
					Controller.ReadPwm(e.Index, e.Count);
					break;
				case DataKind.Port:
					Controller.ReadPort(e.Index, e.Count);
					break;
				case DataKind.Drive:
					Controller.ReadDrive(e.Index, e.Count);
					break;
				case DataKind.Timer:
					Controller.ReadTimer(e.Index, e.Count);
					break;
				case DataKind.Counter:
					Controller.ReadCounter(e.Index, e.Count);
					break;
				case DataKind.Trigger:
					Controller.ReadTrigger(e.Index, e.Count);
					break;
				case DataKind.Register:
					Controller.ReadRegister(e.Index, e.Count);
					break;
				case DataKind.DateTime:
					Controller.ReadDateTime(e.Index, e.Count);
					break;
			}
		}

		/// <summary>
		/// Same dispatch as the read path but passes Values. There is no Adc case, so ADC write
		/// requests fall through the switch and nothing is sent.
		/// </summary>
		private void OnSetupWriteData(object sender, RequestEventArgs e)
		{
			if (!Controller.IsConnected)
				return;

			switch (e.Kind)
			{
				case DataKind.Pwm:
					Controller.WritePwm(e.Index, e.Values);
					break;
				case DataKind.Port:
					Controller.WritePort(e.Index, e.Values);
					break;
				case DataKind.Drive:
					Controller.WriteDrive(e.Index, e.Values);
					break;
				case DataKind.Timer:
					Controller.WriteTimer(e.Index, e.Values);
					break;
				case DataKind.Counter:
					Controller.WriteCounter(e.Index, e.Values);
					break;
				case DataKind.Trigger:
					Controller.WriteTrigger(e.Index, e.Values);
					break;
				case DataKind.Register:
					Controller.WriteRegister(e.Index, e.Values);
					break;
				case DataKind.DateTime:
					Controller.WriteDateTime(e.Index, e.Values);
					break;
			}
		}

		/// <summary>
		/// Routes each device message by kind. Peripheral kinds update the monitor at Index with
		/// Values, Expression adds an Ident/Value pair to the debug list, and the four channel
		/// kinds feed the scope. Kinds with no case are ignored.
		/// </summary>
		private void OnDebugMessage(object sender, DebugEventArgs e)
		{
			switch (e.Kind)
			{
				case DebugEvent.Adc:
					SetupOutput.SetAdc(e.Index, e.Values);
					break;
				case DebugEvent.Pwm:
					SetupOutput.SetPwm(e.Index, e.Values);
					break;
				case DebugEvent.Port:
					SetupOutput.SetPort(e.Index, e.Values);
					break;
				case DebugEvent.Drive:
					SetupOutput.SetDrive(e.Index, e.Values);
					break;
				case DebugEvent.Timer:
					SetupOutput.SetTimer(e.Index, e.Values);
					break;
				case DebugEvent.Counter:
					SetupOutput.SetCounter(e.Index, e.Values);
					break;
				case DebugEvent.Register:
					SetupOutput.SetRegister(e.Index, e.Values);
					break;
				case DebugEvent.DateTime:
					SetupOutput.SetDateTime(e.Index, e.Values);
					break;
				case DebugEvent.Expression:
					DebugOutput.Add(e.Ident, e.Value);
					break;
				case DebugEvent.ChannelA:
				case DebugEvent.ChannelB:
				case DebugEvent.ChannelC:
				case DebugEvent.ChannelD:
					// The value is parsed with a point as the decimal mark whatever the culture. A
					// value that does not parse is dropped without notice. The channel number
					// is the offset from ChannelA, so ChannelA to ChannelD must stay consecutive in
					// the enum; for example, ChannelC gives channel 2.
					if (double.TryParse(e.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value))
						ScopeOutput.AddValue((byte)(e.Kind - DebugEvent.ChannelA), value);
					break;
			}
		}

		private void OnTraceSendData(object sender, SendEventArgs e)
		{
			Controller.SendData(e.Data);
		}

		private void OnTraceMessage(object sender, TraceEventArgs e)
		{
			TraceOutput.Append(e.TraceMessage);
		}

		/// <summary>
		/// Each item is visible only if its executable exists, and enabled according to how many
		/// processes with that name are running when the menu opens. Any process named Viewer or
		/// Emulator counts, not only those started here. The separator is hidden when both items
		/// are hidden.
		/// </summary>
		private void OnToolMenuOpening(object sender, EventArgs e)
		{
			bool viewer = File.Exists(VisuViewer);
			bool emulator = File.Exists(BasicEmulator);

			bool viewerActive = Process.GetProcessesByName("Viewer").Count() != 0;
			bool emulatorAllowed = Process.GetProcessesByName("Emulator").Count() < 10;

			StartViewerMenuItem.Visible = viewer;
			StartViewerMenuItem.Enabled = !viewerActive;   // show only one Viewer 

			StartEmulatorMenuItem.Visible = emulator;
			StartEmulatorMenuItem.Enabled = emulatorAllowed;  // show max 10 Emulators

			ToolMenuSeparator1.Visible = viewer || emulator;
		}

		/// <summary>
		/// Both the field and all six buttons are reset so that SetOutputTab cannot skip the call
		/// as already selected. The name is trimmed, so " Monitor " selects SetupTab. Any unknown
		/// or empty name falls back to the Build tab, and a null name throws.
		/// </summary>
		private void PresetOutputTab(string tabname)
		{
			CurrentOutputTab = null;

			DeselectOutputTab(FindTab);
			DeselectOutputTab(TraceTab);
			DeselectOutputTab(SetupTab);
			DeselectOutputTab(DebugTab);
			DeselectOutputTab(ScopeTab);
			DeselectOutputTab(BuildTab);

			switch (tabname.Trim())
			{
				case "Find Results":
					SetOutputTab(FindTab);
					break;
				case "Console":
					SetOutputTab(TraceTab);
					break;
				case "Monitor":
					SetOutputTab(SetupTab);
					break;
				case "Debug":
					SetOutputTab(DebugTab);
					break;
				case "Scope":
					SetOutputTab(ScopeTab);
					break;
				default:
					SetOutputTab(BuildTab);
					break;
			}
		}

		private void SelectOutputTab(Button seltab)
		{
			seltab.BackColor = this.ThemeColor;
			seltab.ForeColor = SystemColors.WindowText;
			seltab.FlatAppearance.BorderColor = this.ThemeColor;

			seltab.FlatAppearance.MouseDownBackColor = this.ThemeColor;
			seltab.FlatAppearance.MouseOverBackColor = this.ThemeColor;
		}

		private void DeselectOutputTab(Button seltab)
		{
			seltab.ForeColor = SystemColors.WindowText;
			seltab.BackColor = ControlPaint.Light(SystemColors.Control, 0.2f);
			seltab.FlatAppearance.BorderColor = WorkspacePanel.BackColor;

			seltab.FlatAppearance.MouseDownBackColor = Color.Empty;
			seltab.FlatAppearance.MouseOverBackColor = Color.Empty;
		}

		/// <summary>
		/// Reselecting the current tab does nothing. Example: with Console current, choosing Scope
		/// sets the header to the Scope button's text, fronts and focuses the scope view, restyles
		/// the Console button as unselected, highlights Scope and stores it as current.
		/// </summary>
		private void SetOutputTab(Button seltab)
		{
			if (seltab != CurrentOutputTab)
			{
				OutputHeader.Text = seltab.Text;
				if (seltab == BuildTab)
				{
					BuildOutput.BringToFront();
					BuildOutput.Focus();
				}
				else if (seltab == FindTab)
				{
					FindResults.BringToFront();
					FindResults.Focus();
				}
				else if (seltab == TraceTab)
				{
					TraceOutput.BringToFront();
					TraceOutput.Focus();
				}
				else if (seltab == SetupTab)
				{
					SetupOutput.BringToFront();
					SetupOutput.Focus();
				}
				else if (seltab == DebugTab)
				{
					DebugOutput.BringToFront();
					DebugOutput.Focus();
				}
				else if (seltab == ScopeTab)
				{
					ScopeOutput.BringToFront();
					ScopeOutput.Focus();
				}

				if (CurrentOutputTab != null)
					DeselectOutputTab(CurrentOutputTab);

				SelectOutputTab(seltab);
				CurrentOutputTab = seltab;
			}
		}

		/// <summary>
		/// Senders that are not buttons are ignored.
		/// </summary>
		private void OnOutputTabChanged(object sender, MouseEventArgs e)
		{
			if (sender is Button seltab)
				SetOutputTab(seltab);
		}

		/// <summary>
		/// Any name other than "Properties", after trimming, selects the Help tab.
		/// </summary>
		private void PresetContextTab(string tabname)
		{
			CurrentContextTab = null;

			DeselectContextTab(HelpTab);
			DeselectContextTab(PropertyTab);

			if (tabname.Trim() == "Properties")
				SetContextTab(PropertyTab);
			else
				SetContextTab(HelpTab);
		}

		private void SelectContextTab(Button seltab)
		{
			seltab.BackColor = this.ThemeColor;
			seltab.ForeColor = SystemColors.WindowText;
			seltab.FlatAppearance.BorderColor = this.ThemeColor;

			seltab.FlatAppearance.MouseDownBackColor = this.ThemeColor;
			seltab.FlatAppearance.MouseOverBackColor = this.ThemeColor;
		}

		private void DeselectContextTab(Button seltab)
		{
			seltab.ForeColor = SystemColors.WindowText;
			seltab.BackColor = ControlPaint.Light(SystemColors.Control, 0.2f);
			seltab.FlatAppearance.BorderColor = WorkspacePanel.BackColor;

			seltab.FlatAppearance.MouseDownBackColor = Color.Empty;
			seltab.FlatAppearance.MouseOverBackColor = Color.Empty;
		}

		/// <summary>
		/// The Help tab shows the navigation buttons and hides the chart item box with padding 2.
		/// The Property tab reverses this with padding 3. Apart from the view itself, the selection
		/// logic matches SetOutputTab.
		/// </summary>
		private void SetContextTab(Button seltab)
		{
			if (seltab != CurrentContextTab)
			{
				ContextHeader.Text = seltab.Text;
				if (seltab == HelpTab)
				{
					HelpView.BringToFront();
					HelpView.Focus();
					ChartItemsBox.Visible = false;
					NavigateHomeButton.Visible = true;
					NavigateForwardButton.Visible = true;
					NavigateBackwardButton.Visible = true;
					ContextToolPanel.Padding = new Padding(2);
				}
				else if (seltab == PropertyTab)
				{
					PropertyView.BringToFront();
					PropertyView.Focus();
					ChartItemsBox.Visible = true;
					NavigateHomeButton.Visible = false;
					NavigateForwardButton.Visible = false;
					NavigateBackwardButton.Visible = false;
					ContextToolPanel.Padding = new Padding(3);
				}

				if (CurrentContextTab != null)
					DeselectContextTab(CurrentContextTab);

				SelectContextTab(seltab);
				CurrentContextTab = seltab;
			}
		}

		private void OnContextTabChanged(object sender, MouseEventArgs e)
		{
			if (sender is Button seltab)
				SetContextTab(seltab);
		}

		/// <summary>
		/// Panel1 holds the project view, and it takes focus only when shown.
		/// </summary>
		private void ShowProjectWindow(bool visible = true)
		{
			ProjectSplitter.Panel1Collapsed = !visible;
			if (visible)
				ProjectView.Focus();
		}

		private void OnProjectViewMenuItemClick(object sender, EventArgs e)
		{
			// Passing the current collapsed state toggles the window: a hidden window is shown and
			// a shown one is hidden.
			ShowProjectWindow(ProjectSplitter.Panel1Collapsed);
		}

		private void OnProjectCloseClick(object sender, EventArgs e)
		{
			ShowProjectWindow(false);
		}

		private void ShowOutputWindow(bool visible = true)
		{
			OutputSplitter.Panel2Collapsed = !visible;
		}

		private void OnOutputViewMenuItemClick(object sender, EventArgs e)
		{
			ShowOutputWindow(OutputSplitter.Panel2Collapsed);
		}

		private void OnOutputCloseClick(object sender, EventArgs e)
		{
			ShowOutputWindow(false);
		}

		private void ShowContextWindow(bool visible = true)
		{
			ContextSplitter.Panel2Collapsed = !visible;
		}

		private void OnContextViewMenuItemClick(object sender, EventArgs e)
		{
			ShowContextWindow(ContextSplitter.Panel2Collapsed);
		}

		private void OnContextCloseClick(object sender, EventArgs e)
		{
			// Has the same effect as ShowContextWindow(false).
			ContextSplitter.Panel2Collapsed = true;
		}

		/// <summary>
		/// The file is checked again on click because the menu's visibility was worked out when the
		/// menu opened.
		/// </summary>
		private void StartViewerMenuItem_Click(object sender, EventArgs e)
		{
			if (File.Exists(VisuViewer))
				Process.Start(VisuViewer);
		}

		private void StartEmulatorMenuItem_Click(object sender, EventArgs e)
		{
			if (File.Exists(BasicEmulator))
				Process.Start(BasicEmulator);
		}

		/// <summary>
		/// The context window is shown and switched to Help before navigating. A code editor uses
		/// the key from GetPredefined(0, 0) and falls back to the script page when there is no
		/// information or no key. A chart editor uses the selected page item's help key, or the
		/// visu page when no page item is selected. With any other editor, or none, the home page
		/// is shown.
		/// </summary>
		private void OnContextHelpClick(object sender, EventArgs e)
		{
			ShowContextWindow();
			SetContextTab(HelpTab);
			if (CurrentEditor is CodeEditor codeEditor)
			{
				var ci = codeEditor.CodeInformation;
				if (ci != null)
				{
					var key = ci.GetPredefined(0, 0);
					if (key != null)
					{
						HelpView.NavigateTopic(key);
						return;
					}
				}
				HelpView.NavigateScript();
			}
			else if (CurrentEditor is ChartEditor chartEditor)
			{
				if (chartEditor.SelectedItem is ChartPageItem item)
				{
					HelpView.NavigateTopic(item.HelpKey);
					return;
				}
				else
					HelpView.NavigateVisu();
			}
			else
				HelpView.NavigateHome();
		}

		/// <summary>
		/// The file name is relative, so it is resolved against the current working directory.
		/// </summary>
		private void OnShowManualClick(object sender, EventArgs e)
		{
			if (File.Exists("Embedded BASIC.pdf"))
				Process.Start("Embedded BASIC.pdf");
			else
			{
				MessageDlg.Show("Help file not found!", "Sorry, can't find Embedded BASIC.pdf. Please try to repair Your installation or completely reinstall this software.", MessageDlgButtons.OK, MessageDlgIcon.Error);
			}
		}

		private void OnSamplesClick(object sender, EventArgs e)
		{
			Process.Start("http://vendor.example/samples");
		}

		private void OnLanguageClick(object sender, EventArgs e)
		{
			Process.Start("http://vendor.example/language");
		}

		private void OnSupportClick(object sender, EventArgs e)
		{
			Process.Start("mailto://support@vendor.example");
		}

		private void AboutClick(object sender, EventArgs e)
		{
			AboutDialog dlg = new AboutDialog();
			dlg.ShowDialog(this);
		}

		/// <summary>
		/// Init fans out to Mode, Editor, Device and Connection. Editor jumps into Caret with goto,
		/// so it also refreshes cut, copy and undo and the caret position. Chart editors show X/Y
		/// and text editors show Ln/Col. When there is no editor the Caret branch does nothing, and
		/// the placeholders set here remain.
		/// </summary>
		private void UpdateStatusbar(Status status = Status.Init)
		{
			switch (status)
			{
				case Status.Init:
					UpdateStatusbar(Status.Mode);
					UpdateStatusbar(Status.Editor);
					UpdateStatusbar(Status.Device);
					UpdateStatusbar(Status.Connection);
					break;
				case Status.Mode:
					if (CurrentEditor is object)
						ModeStatusLabel.Text = CurrentEditor.Mode.ToString();
					break;
				case Status.Caret:
					if (CurrentEditor is object)
					{
						CutBtn.Enabled = CurrentEditor.CanCut;
						CopyBtn.Enabled = CurrentEditor.CanCopy;
						UndoBtn.Enabled = CurrentEditor.CanUndo;
						PasteBtn.Enabled = CurrentEditor.CanPaste;
						if (CurrentEditor is ChartEditor)
						{
							LineStatusLabel.Text = "X " + CurrentEditor.Line.ToString();
							ColumnStatusLabel.Text = "Y " + CurrentEditor.Column.ToString();
						}
						else
						{
							LineStatusLabel.Text = "Ln " + CurrentEditor.Line.ToString();
							ColumnStatusLabel.Text = "Col " + CurrentEditor.Column.ToString();
						}
					}
					break;
				case Status.Editor:
					if (CurrentEditor is object)
					{
						PasteBtn.Enabled = CurrentEditor.CanPaste;
						ModeStatusLabel.Text = CurrentEditor.Mode.ToString();
						if (CurrentEditor is ChartEditor)
						{
							LineStatusLabel.Text = "X " + CurrentEditor.Line.ToString();
							ColumnStatusLabel.Text = "Y " + CurrentEditor.Column.ToString();
						}
						else
						{
							LineStatusLabel.Text = "Ln " + CurrentEditor.Line.ToString();
							ColumnStatusLabel.Text = "Col " + CurrentEditor.Column.ToString();
						}
					}
					else
					{
						PasteBtn.Enabled = false;
						CutBtn.Enabled = false;
						CopyBtn.Enabled = false;
						UndoBtn.Enabled = false;
						ModeStatusLabel.Text = "";
						LineStatusLabel.Text = "Ln";
						ColumnStatusLabel.Text = "Col";
					}
					FindBtn.Enabled = CurrentEditor is object;
					PrintBtn.Enabled = CurrentEditor is object;
					// Compile stays available without an open editor as long as a project file
					// name is set.
					CompileBtn.Enabled = CurrentEditor is object || ProjectView.ProjectFileName != "";
					SaveAllBtn.Enabled = CurrentEditor is object;
					FindNextBtn.Enabled = CurrentEditor is object;
					goto case Status.Caret;
				case Status.Device:
					DeviceStatusLabel.Text = Controller.DeviceName;
					break;
				case Status.Connection:
					// When connected, the button is highlighted, the LED turns blue and the
					// controller's status text is shown. The settings button is disabled while
					// connected, matching the Controller menu.
					if (Controller.IsConnected)
					{
						ConnectBtn.BackColor = SystemColors.ControlLight;
						ConnectStatusLed.Image = Properties.Resources.Led_blue;
						ConnectStatusLabel.Text = Controller.ConnectStatus;
					}
					else
					{
						ConnectBtn.BackColor = SystemColors.Control;
						ConnectStatusLed.Image = Properties.Resources.Led_off;
						ConnectStatusLabel.Text = string.Empty;
					}
					ControllerSettingsBtn.Enabled = !Controller.IsConnected;
					break;
			}
		}

		/// <summary>
		/// The rectangle is one pixel smaller than the bounds so that the border's right and bottom
		/// edges are drawn inside them. The font is created for each draw and disposed at the end
		/// of the method.
		/// </summary>
		private void OnToolTipDraw(object sender, DrawToolTipEventArgs e)
		{
			var rect = new Rectangle(0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1);
			using var font = new Font("Segoe UI", 9);

			e.DrawBackground();
			e.Graphics.DrawRectangle(SystemPens.ControlDark, rect);
			e.Graphics.DrawString(e.ToolTipText, font, Brushes.Black, new PointF(2, 2));
		}

		/// <summary>
		/// The editor list is saved before CloseAllTabs runs, so it is stored even if closing is
		/// then cancelled. The remaining settings and the window layout are saved only when every
		/// tab closed. Otherwise the form stays open.
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			EditorList.SaveToRegistry("Editor");
			if (EditorTabs.CloseAllTabs())
            {
				EnvironmentOptions.SaveToRegistry("Options");
				RecentFiles.SaveToRegistry("RecentFiles");
				ScopeOutput.SaveToRegistry("ScopeSetup");
				ProjectView.SaveToRegistry("Browser");
				Controller.SaveToRegistry("TargetConnect");
				Find.SaveToRegistry("SearchHistory");

				SaveWindowLayout();
			} else
            {
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Runs only after closing was accepted, and ends any open connection.
		/// </summary>
		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			if (Controller.IsConnected)
			{
				Controller.Disconnect();
			}
		}

		private void OnExitClick(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Disposes the designer's component container, if one exists, before the base form's
		/// cleanup.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
