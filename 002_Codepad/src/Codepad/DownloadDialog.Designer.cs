namespace Codepad {
	partial class DownloadDialog
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button DownloadBtn;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.ProgressBar ProgressBar;
		private System.Windows.Forms.Label FilenameLabel;
		private System.Windows.Forms.TextBox FilenameBox;
		private System.Windows.Forms.Button BrowseBtn;
		private System.Windows.Forms.Label ProgressLabel;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.DownloadBtn = new System.Windows.Forms.Button();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.FilenameLabel = new System.Windows.Forms.Label();
			this.FilenameBox = new System.Windows.Forms.TextBox();
			this.BrowseBtn = new System.Windows.Forms.Button();
			this.ProgressLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// DownloadBtn
			// 
			this.DownloadBtn.Location = new System.Drawing.Point(200, 189);
			this.DownloadBtn.Name = "DownloadBtn";
			this.DownloadBtn.Size = new System.Drawing.Size(102, 32);
			this.DownloadBtn.TabIndex = 10;
			this.DownloadBtn.Text = "Download";
			this.DownloadBtn.UseVisualStyleBackColor = true;
			this.DownloadBtn.Click += new System.EventHandler(this.OnDownloadClick);
			// 
			// CancelBtn
			// 
			this.CancelBtn.Location = new System.Drawing.Point(319, 189);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(102, 32);
			this.CancelBtn.TabIndex = 11;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(19, 128);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(401, 23);
			this.ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.ProgressBar.TabIndex = 12;
			// 
			// FilenameLabel
			// 
			this.FilenameLabel.AutoSize = true;
			this.FilenameLabel.Location = new System.Drawing.Point(15, 21);
			this.FilenameLabel.Name = "FilenameLabel";
			this.FilenameLabel.Size = new System.Drawing.Size(106, 20);
			this.FilenameLabel.TabIndex = 13;
			this.FilenameLabel.Text = "Download file:";
			// 
			// FilenameBox
			// 
			this.FilenameBox.Location = new System.Drawing.Point(19, 44);
			this.FilenameBox.Name = "FilenameBox";
			this.FilenameBox.Size = new System.Drawing.Size(368, 27);
			this.FilenameBox.TabIndex = 14;
			// 
			// BrowseBtn
			// 
			this.BrowseBtn.Location = new System.Drawing.Point(393, 44);
			this.BrowseBtn.Name = "BrowseBtn";
			this.BrowseBtn.Size = new System.Drawing.Size(28, 28);
			this.BrowseBtn.TabIndex = 15;
			this.BrowseBtn.Text = "...";
			this.BrowseBtn.UseVisualStyleBackColor = true;
			this.BrowseBtn.Click += new System.EventHandler(this.OnBrowseClick);
			// 
			// ProgressLabel
			// 
			this.ProgressLabel.AutoSize = true;
			this.ProgressLabel.Location = new System.Drawing.Point(15, 105);
			this.ProgressLabel.Name = "ProgressLabel";
			this.ProgressLabel.Size = new System.Drawing.Size(68, 20);
			this.ProgressLabel.TabIndex = 16;
			this.ProgressLabel.Text = "Progress:";
			// 
			// DownloadDialog
			// 
			this.AcceptButton = this.DownloadBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(439, 236);
			this.Controls.Add(this.ProgressLabel);
			this.Controls.Add(this.BrowseBtn);
			this.Controls.Add(this.FilenameBox);
			this.Controls.Add(this.FilenameLabel);
			this.Controls.Add(this.ProgressBar);
			this.Controls.Add(this.DownloadBtn);
			this.Controls.Add(this.CancelBtn);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnClosing);
			this.Shown += new System.EventHandler(this.OnShow);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
