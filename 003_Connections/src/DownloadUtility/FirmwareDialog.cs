/*
 * Presents a two-page firmware update wizard over a shared connection to a controller. The
 * constructor fills the combo box with update files from a folder, and each selection shows that
 * file's date and size and can enable Next. Next brings the second panel to the front; Download
 * subscribes to the connection's progress and error events and starts the transfer. Both pages are
 * panels at the same location, so BringToFront alone decides which one shows. Cancel and Escape
 * stop a running download or, when none is running, close the dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DownloadUtility
{
    public partial class FirmwareDialog : Form
    {
        public FirmwareDialog(Connections.Controller controller, string folder)
        {
            InitializeComponent();
            
            Folder = folder;
            Connection = controller;

            Page1Panel.BringToFront();

            InfoLabel.Text = "";
            DateLabel.Text = "";
            SizeLabel.Text = "";

            // The list is filled only after InitializeComponent has created FirmwareBox, and only
            // after Folder is set, because selecting an item reads Firmware.
            LookForUpdatefiles(folder, controller.DeviceName);
        }

        /// <summary>
        /// An .os file is listed only if its name contains a space followed by the device name, in
        /// any case: for device "X1", "fw 3 x1.os" matches and "fwX1.os" does not. With a null
        /// device, every .os file is listed. .cod and .hex files are listed whatever the device.
        /// The extension checks are case-sensitive, so ".OS" is skipped. A missing folder leaves
        /// the list empty, and Next stays disabled.
        /// </summary>
        void LookForUpdatefiles(string folder, string device = null)
        {
            if (Directory.Exists(folder))
            {
                var files = Directory.GetFiles(folder);
                foreach (var f in files)
                {
                    var fname = Path.GetFileNameWithoutExtension(f);
                    var fext = Path.GetExtension(f);
                    if (String.Compare(fext, ".os") == 0)
                    {
                        if (device != null)
                        {
                            if (fname.IndexOf(" " + device, StringComparison.OrdinalIgnoreCase) < 0)
                                continue;
                        }
                        FirmwareBox.Items.Add(fname + fext);
                        // The first entry is selected again after every add, so the first file
                        // listed is the one selected.
                        FirmwareBox.SelectedIndex = 0;
                    }
                    else if (String.Compare(fext, ".cod") == 0 || String.Compare(fext, ".hex") == 0)
                    {
                        FirmwareBox.Items.Add(fname + fext);
                        FirmwareBox.SelectedIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// If the file no longer exists, the labels and Next keep their previous state.
        /// </summary>
        void OnSelectionChanged(object sender, EventArgs e)
        {
            if (File.Exists(Firmware))
            {
                var dt = File.GetLastWriteTime(Firmware);
                var fi = new FileInfo(Firmware);
                var size = fi.Length;

                InfoLabel.Text = "File information:";
                DateLabel.Text = "Built: " + dt.ToShortDateString() + " " + dt.ToShortTimeString();
                SizeLabel.Text = "Size:  " + size.ToString() + " bytes";

                NextBtn.Enabled = (FirmwareBox.Text != "");
            }
        }

        string Firmware
        {
            // The path is the folder and the shown item text joined by a backslash. Both the
            // selection handler and the download handler rely on it.
            get { return Folder + "\\" + FirmwareBox.Text; }
        }

        void OnPrevClick(object sender, EventArgs e)
        {
            Page1Panel.BringToFront();
            NextBtn.Enabled = true;
            PrevBtn.Enabled = false;
            DownloadBtn.Enabled = false;
        }

        void OnNextClick(object sender, EventArgs e)
        {
            Page2Panel.BringToFront();
            PrevBtn.Enabled = true;
            NextBtn.Enabled = false;
            DownloadBtn.Enabled = true;
            ProgressBar.Value = 0;
            DownloadBtn.Focus();
        }

        void OnDownloadClick(object sender, EventArgs e)
        {
            if (File.Exists(Firmware))
            {
                // Removing before adding keeps exactly one subscription of each handler when
                // Download is clicked more than once.
                Connection.ProgressMessage -= OnDownloadProgress;
                Connection.ErrorMessage -= OnDownloadError;
                Connection.ProgressMessage += OnDownloadProgress;
                Connection.ErrorMessage += OnDownloadError;

                Connection.DownloadFile(Firmware);
                // DownloadFile gives no result, so IsDownload is read straight after it to tell
                // whether the transfer started.
                if (Connection.IsDownload)
                {
                    DownloadBtn.Enabled = false;
                    PrevBtn.Enabled = false;
                    NextBtn.Enabled = false;
                    CancelBtn.Focus();
                }
                else
                    MessageDlg.Show("Download error!", "Can't initiate firmware update! Please check connection to controller.", MessageDlgButtons.OK, MessageDlgIcon.Error);
            }
            else
                MessageDlg.Show("Firmware file not found!", "Upps, the firmware update file could not be found - check the updates folder.", MessageDlgButtons.OK, MessageDlgIcon.Error);
        }

        void OnDownloadProgress(object sender, Connections.ProgressEventArgs e)
        {
            if (e.Progress < 100)
            {
                // Because Progress is below 100 here, Progress + 1 is at most 100 and stays within
                // the default Maximum. For example, 99 is set as 100 and then as 99.
                ProgressBar.Value = e.Progress + 1;
                ProgressBar.Value = e.Progress;
            }
            else
            {
                // At 100 or more the transfer is ended and the dialog result is set to OK. Maximum
                // is then lowered to the current Value, so the bar is drawn full.
                Connection.DownloadCancel();
                DialogResult = DialogResult.OK;
                ProgressBar.Maximum = ProgressBar.Value;
            }
        }

        void OnDownloadError(object sender, Connections.FaultEventArgs e)
        {
            MessageDlg.Show("Download error!", e.Error, MessageDlgButtons.OK, MessageDlgIcon.Error);
            Connection.DownloadCancel();

            // Next is not re-enabled here, so the user either retries on this page or goes back
            // with Prev.
            DownloadBtn.Enabled = true;
            PrevBtn.Enabled = true;
            DownloadBtn.Focus();
            ProgressBar.Value = 0;
        }

        void OnCancelClick(object sender, EventArgs e)
        {
            if (Connection.IsDownload)
            {
                Connection.DownloadCancel();

                DownloadBtn.Enabled = true;
                DownloadBtn.Focus();
                PrevBtn.Enabled = true;
                NextBtn.Enabled = true;
                ProgressBar.Value = 0;
            }
            else
                Close();
        }

        /// <summary>
        /// 27 is the Escape character. KeyPreview lets the form see it before the focused control
        /// does.
        /// </summary>
        void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 27)
                OnCancelClick(sender, e);
        }
        void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            // "Wg" has both an ascender and a descender, so its height covers any line of text.
            // One pixel is added as a margin.
            var size = e.Graphics.MeasureString("Wg", Font).ToSize();
            e.ItemHeight = size.Height + 1;
        }
        void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            // Drawing goes into an off-screen buffer that is then rendered. A zero-sized area
            // would give an empty buffer, so it is skipped.
            if (e.Bounds.Width > 0 && e.Bounds.Height > 0)
            {
                var buffer = BufferedGraphicsManager.Current;
                using var grfx = buffer.Allocate(e.Graphics, e.Bounds);
                // Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
                if (Type.GetType("Mono.Runtime") != null) grfx.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);

                var rect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                using var textbrush = new SolidBrush(SystemColors.WindowText);
                using var backbrush = new SolidBrush(SystemColors.Window);

                // An index of -1 occurs when no item is being drawn, so an empty string is drawn
                // then.
                var fname = e.Index >= 0 ? FirmwareBox.Items[e.Index].ToString() : "";

                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    backbrush.Color = Color.DarkGray;
                    textbrush.Color = Color.White;
                }

                grfx.Graphics.FillRectangle(backbrush, rect);
                grfx.Graphics.DrawString(fname, e.Font, textbrush, rect.Left + 2, rect.Top + 1);
                grfx.Render();
                // Mono draws the buffer only once the target is flushed.
                e.Graphics.Flush();
            }
        }
    }
}
