/*
 * Shows a two-page wizard that lists the ".os" update files in a folder, offers only those
 * matching the controller's device name, and sends the chosen one to the controller. The
 * constructor fills the combo box, and selecting an item shows the file's date and size and
 * enables Next. Next and Prev swap which page panel is in front. Download attaches progress and
 * error handlers to the connection before starting the transfer; those handlers and Cancel then
 * reset or finish the dialog, and closing it detaches them.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace Codepad
{
    public partial class FirmwareDialog : Form
    {
        private Connections.Controller Connection;
        private string Folder = ""; 
        public FirmwareDialog(Connections.Controller controller, string folder)
        {
            InitializeComponent();
            Folder = folder;
            Connection = controller;
            Page1Panel.BringToFront();
            InfoLabel.Text = "";
            DateLabel.Text = "";
            SizeLabel.Text = "";
            // The first item added here changes SelectedIndex from -1 to 0, which raises
            // OnSelectionChanged, so the info labels and Next button are set without user action.
            LookForUpdatefiles(folder, controller.DeviceName);
        }
        private void LookForUpdatefiles(string folder, string device = null)
        {
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    // The comparison is case-sensitive, so a file ending in ".OS" is not listed.
                    if (string.Compare(Path.GetExtension(file), ".os") == 0)
                    {
                        // The device name must sit between spaces in the file name, ignoring case:
                        // device "ABC" matches "Update ABC 1.2" but not "ABC 1.2", which has no
                        // leading space. A null device lists every ".os" file.
                        if ((device == null) || ((name.IndexOf(" " + device + " ", StringComparison.OrdinalIgnoreCase)) != -1))
                        {
                            FirmwareBox.Items.Add(name);
                            // Resetting to 0 on each add keeps the first file selected; only the
                            // first add actually changes the index.
                            FirmwareBox.SelectedIndex = 0;
                        }
                    }
                }
            }
        }
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // If the file has vanished, the labels and Next keep their previous state.
            if (File.Exists(Firmware))
            {
                DateTime modified = File.GetLastWriteTime(Firmware);
                FileInfo info = new FileInfo(Firmware); long size = info.Length;
                InfoLabel.Text = "File information:"; 
                DateLabel.Text = "Built: " + modified.ToShortDateString() + " " + modified.ToShortTimeString();
                SizeLabel.Text = "Size:  " + size.ToString() + " bytes";
                NextBtn.Enabled = FirmwareBox.Text != "";
            }
        }
        /// <summary>
        /// The path is rebuilt from the folder and the item's display text, so it relies on items
        /// being file names without extension.
        /// </summary>
        private string Firmware { get { return Folder + "\\" + FirmwareBox.Text + ".os"; } }
        private void OnPrevClick(object sender, EventArgs e)
        {
            Page1Panel.BringToFront(); 
            NextBtn.Enabled = true; 
            PrevBtn.Enabled = false; 
            DownloadBtn.Enabled = false;
        }
        private void OnNextClick(object sender, EventArgs e)
        {
            Page2Panel.BringToFront(); 
            PrevBtn.Enabled = true; NextBtn.Enabled = false; 
            DownloadBtn.Enabled = true; ProgressBar.Value = 0; DownloadBtn.Focus();
        }
        private void OnDownloadClick(object sender, EventArgs e)
        {
            if (File.Exists(Firmware))
            {
                // Removing before adding leaves exactly one subscription per handler, so repeated
                // Download clicks do not deliver each event twice.
                Connection.ProgressMessage -= OnDownloadProgress;
                Connection.ErrorMessage -= OnDownloadError;
                Connection.ProgressMessage += OnDownloadProgress;
                Connection.ErrorMessage += OnDownloadError;
                Connection.DownloadFile(Firmware);
                // IsDownload is read right after DownloadFile to tell whether the transfer
                // actually started.
                if (Connection.IsDownload)
                {
                    DownloadBtn.Enabled = false; 
                    PrevBtn.Enabled = false; 
                    NextBtn.Enabled = false; 
                    CancelBtn.Focus();
                }
                else MessageDlg.Show("Download error!", "Can't initiate firmware update! Please check connection to controller.",
                                     MessageDlgButtons.OK, MessageDlgIcon.Error);
            }
            else MessageDlg.Show("Firmware file not found!", "Upps, the firmware update file could not be found - check the updates folder.",
                                     MessageDlgButtons.OK, MessageDlgIcon.Error);
        }
        private void OnDownloadProgress(object sender, Connections.ProgressEventArgs e)
        {
            // The guard keeps Progress + 1 at or below 100. Stepping one past the target and back
            // makes the bar show the new position at once rather than animating toward it.
            if (e.Progress < 100)
            {
                ProgressBar.Value = e.Progress + 1;
                ProgressBar.Value = e.Progress;
            }
            else
            {
                // Reaching 100 counts as completion. Setting DialogResult closes the dialog when
                // it was shown modally.
                Connection.DownloadCancel();
                DialogResult = DialogResult.OK;
                // Shrinking the maximum to the current value draws the bar full; for example, a
                // value of 97 with a maximum of 97 is 100%.
                ProgressBar.Maximum = ProgressBar.Value;
            }
        }
        private void OnDownloadError(object sender, Connections.FaultEventArgs e)
        {
            MessageDlg.Show("Download error!", e.Error, MessageDlgButtons.OK, MessageDlgIcon.Error);
            Connection.DownloadCancel();
            // Next stays disabled because the dialog is still on the download page; the user may
            // retry or go back.
            DownloadBtn.Enabled = true;
            PrevBtn.Enabled = true;
            DownloadBtn.Focus();
            ProgressBar.Value = 0;
        }
        private void OnCancelClick(object sender, EventArgs e)
        {
            // While a transfer runs, Cancel only stops it and re-arms the buttons; otherwise it
            // closes the dialog.
            if (Connection.IsDownload)
            {
                Connection.DownloadCancel();
                DownloadBtn.Enabled = true;
                DownloadBtn.Focus();
                PrevBtn.Enabled = true;
                NextBtn.Enabled = true;
                ProgressBar.Value = 0;
            }
            else Close();
        }
        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 27 is Escape. KeyPreview is set on the form, so the key reaches this
            // handler even when a child control has focus.
            if (e.KeyChar == 27) OnCancelClick(sender, e);
        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // A closed dialog takes no events of a later download on the same controller.
            Connection.ProgressMessage -= OnDownloadProgress;
            Connection.ErrorMessage -= OnDownloadError;
            base.OnFormClosed(e);
        }
        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            // "Wg" covers both ascender and descender height, plus one pixel of spacing.
            Size size = e.Graphics.MeasureString("Wg", this.Font).ToSize();
            e.ItemHeight = size.Height + 1;
        }
        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if ((e.Bounds.Width > 0) && (e.Bounds.Height > 0))
            {
                using BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(e.Graphics, e.Bounds);
                // Mono's buffer doesn't shift its drawing to the bounds as .NET's does.
                if (Type.GetType("Mono.Runtime") != null) bg.Graphics.TranslateTransform(-e.Bounds.X, -e.Bounds.Y);
                Rectangle bounds = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                using SolidBrush forebrush = new SolidBrush(SystemColors.WindowText);
                using SolidBrush backbrush = new SolidBrush(SystemColors.Window);
                // Index is -1 when the box draws with no item, which paints only the background.
                string item = e.Index >= 0 ? FirmwareBox.Items[e.Index].ToString() : "";
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    backbrush.Color = Color.DarkGray; forebrush.Color = Color.White;
                }
                bg.Graphics.FillRectangle(backbrush, bounds);
                bg.Graphics.DrawString(item, e.Font, forebrush, bounds.Left + 2, bounds.Top + 1);
                bg.Render();
                // Mono draws the buffer only once the target is flushed.
                e.Graphics.Flush();
            }
        }
    }
}
