/*
 * Lets the user pick a file and send it through the shared controller while showing its progress.
 * The download click checks that the file name is set and the file exists, attaches the progress
 * and error handlers, starts the transfer and checks IsDownload to see whether it began. Progress
 * events move the bar. At 100 the transfer is stopped and DialogResult is set to OK. Closing is
 * refused while a transfer runs, and Escape acts like Cancel.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Codepad {
	public partial class DownloadDialog : Form
	{
		private readonly Connections.Controller Connection;
		private readonly string DownloadPath = "";

		public DownloadDialog(Connections.Controller controller, string path)
		{
			InitializeComponent();
			Connection = controller;
			DownloadPath = path;
		}

		private void OnShow(Object sender, EventArgs e)
		{
			if(FilenameBox.Text == "") {
				FilenameBox.Focus();
			} else {
				DownloadBtn.Focus();
			}
			ProgressBar.Maximum = 100;
			ProgressBar.Minimum = 0;
		}

		public string Caption {
			get { return this.Text; }
			set { this.Text = value; }
		}

		public string Filename {
			get { return FilenameBox.Text; }
			set { FilenameBox.Text = value; }
		}

		private void OnBrowseClick(Object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			// The file dialog is owned by this borderless form, placed 200 px left of and 100 px
			// above this dialog, rather than by the dialog itself.
			Form hidden = new Form();
			hidden.StartPosition = FormStartPosition.Manual;
			hidden.FormBorderStyle = FormBorderStyle.None;
			hidden.Left = this.Left - 200;
			hidden.Top = this.Top - 100;
			hidden.Hide();
			
			dialog.Title = "Select Download File";
			dialog.Filter = "Compiled code files (*.cod)|*.cod|System update files (*.os)|*.os|Visu package files (*.vpg)|*.vpg|All files (*.*)|*.*";
			dialog.FilterIndex = 0;
			dialog.CheckFileExists = true;
			dialog.InitialDirectory = DownloadPath;
			if (dialog.ShowDialog(hidden) == DialogResult.OK) {
				Caption = "Download " + Path.GetFileNameWithoutExtension(dialog.FileName);
				Filename = dialog.FileName;
				DownloadBtn.Focus();
			}
			hidden.Close();
			hidden.Dispose();
			dialog.Dispose();
		}

		private void OnDownloadClick(Object sender, EventArgs e)
		{
			if(Filename != "") {
				if(File.Exists(Filename)) {
					// Removing the handlers before adding them keeps each one attached once when
					// Download is clicked again after an error or cancel.
					Connection.ProgressMessage -= OnDownloadProgress;
					Connection.ErrorMessage -= OnDownloadError;
					Connection.ProgressMessage += OnDownloadProgress;
					Connection.ErrorMessage += OnDownloadError;
					Connection.DownloadFile(Filename);
					// IsDownload, read right after DownloadFile, tells whether the transfer
					// actually began.
					if(Connection.IsDownload) {
						DownloadBtn.Enabled = false;
						CancelBtn.Focus();
					} else {
						MessageDlg.Show("Download error!","Can't initiate program download! Please check connection to controller.",MessageDlgButtons.OK,MessageDlgIcon.Error);
					}
				} else {
					MessageDlg.Show("File not found!","The compiled code file could not be found! Please check given path and file name.",MessageDlgButtons.OK,MessageDlgIcon.Error);
				}
			} else {
				MessageDlg.Show("No filename specified!","The given filename is empty! Please select path and name of a compiled code file.",MessageDlgButtons.OK,MessageDlgIcon.Error);
			}
		}

		private void OnDownloadProgress(Object sender, Connections.ProgressEventArgs e)
		{
			// This branch only handles 0 to 99, so Progress + 1 never passes Maximum (100).
			if(e.Progress < 100) {
				// Stepping one above the target and then back makes the bar draw the value at
				// once; for 42 it sets 43, then 42.
				ProgressBar.Value = e.Progress + 1;
				ProgressBar.Value = e.Progress;
			} else {
				// If the last value shown was 97, Maximum becomes 97 below and the bar shows full.
				Connection.DownloadCancel();
				DialogResult = DialogResult.OK;
				ProgressBar.Maximum = ProgressBar.Value; // perquè marqui el 100% al final
			}
		}

		private void OnDownloadError(Object sender, Connections.FaultEventArgs e)
		{
			MessageDlg.Show("Download error!",e.Error,MessageDlgButtons.OK,MessageDlgIcon.Error);
			Connection.DownloadCancel();
			DownloadBtn.Enabled = true;
			DownloadBtn.Focus();
			ProgressBar.Value = 0;
		}

		private void OnCancelClick(Object sender, EventArgs e)
		{
			// During a transfer, Cancel only stops it and rearms Download. Otherwise it closes the
			// dialog.
			if(Connection.IsDownload) {
				Connection.DownloadCancel();
				DownloadBtn.Enabled = true;
				DownloadBtn.Focus();
				ProgressBar.Value = 0;
			} else {
				Close();
			}
		}

    		private void OnClosing(Object sender, FormClosingEventArgs e)
    		{
			// While IsDownload is true, every close attempt is refused, so Cancel must stop the
			// transfer first.
			e.Cancel = Connection.IsDownload;
			// A closed dialog takes no events of a later download on the same controller.
			if(!e.Cancel) {
				Connection.ProgressMessage -= OnDownloadProgress;
				Connection.ErrorMessage -= OnDownloadError;
			}
		}

		private void OnKeyPress(Object sender, KeyPressEventArgs e)
		{
			// The designer sets KeyPreview, so the form gets Escape even when a child control has
			// focus.
			if(e.KeyChar == 27) { // ESC
				OnCancelClick(sender,e);
			}
		}
	}
}
