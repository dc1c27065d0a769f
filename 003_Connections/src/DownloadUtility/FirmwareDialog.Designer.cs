namespace DownloadUtility
{
    partial class FirmwareDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareDialog));
            this.DownloadBtn = new System.Windows.Forms.Button();
            this.CancelBtn = new System.Windows.Forms.Button();
            this.PrevBtn = new System.Windows.Forms.Button();
            this.NextBtn = new System.Windows.Forms.Button();
            this.Page1Panel = new System.Windows.Forms.Panel();
            this.SizeLabel = new System.Windows.Forms.Label();
            this.DateLabel = new System.Windows.Forms.Label();
            this.InfoLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.FirmwareBox = new System.Windows.Forms.ComboBox();
            this.HeadPanel = new System.Windows.Forms.Panel();
            this.Page1Header = new System.Windows.Forms.Label();
            this.LogoPanel = new System.Windows.Forms.Panel();
            this.FirmwareLogo = new System.Windows.Forms.PictureBox();
            this.Page2Panel = new System.Windows.Forms.Panel();
            this.WarnPictureBox = new System.Windows.Forms.PictureBox();
            this.WarnLabel = new System.Windows.Forms.Label();
            this.ProgressLabel = new System.Windows.Forms.Label();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.Page2HeadPanel = new System.Windows.Forms.Panel();
            this.Page2Header = new System.Windows.Forms.Label();
            this.Page1Panel.SuspendLayout();
            this.HeadPanel.SuspendLayout();
            this.LogoPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareLogo)).BeginInit();
            this.Page2Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WarnPictureBox)).BeginInit();
            this.Page2HeadPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DownloadBtn
            // 
            this.DownloadBtn.Enabled = false;
            this.DownloadBtn.Location = new System.Drawing.Point(334, 249);
            this.DownloadBtn.Name = "DownloadBtn";
            this.DownloadBtn.Size = new System.Drawing.Size(102, 32);
            this.DownloadBtn.TabIndex = 15;
            this.DownloadBtn.Text = "Download";
            this.DownloadBtn.UseVisualStyleBackColor = true;
            this.DownloadBtn.Click += new System.EventHandler(this.OnDownloadClick);
            // 
            // CancelBtn
            // 
            this.CancelBtn.Location = new System.Drawing.Point(453, 249);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new System.Drawing.Size(102, 32);
            this.CancelBtn.TabIndex = 12;
            this.CancelBtn.Text = "Cancel";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // PrevBtn
            // 
            this.PrevBtn.Enabled = false;
            this.PrevBtn.Location = new System.Drawing.Point(119, 249);
            this.PrevBtn.Name = "PrevBtn";
            this.PrevBtn.Size = new System.Drawing.Size(90, 32);
            this.PrevBtn.TabIndex = 15;
            this.PrevBtn.Text = "< Prev";
            this.PrevBtn.UseVisualStyleBackColor = true;
            this.PrevBtn.Click += new System.EventHandler(this.OnPrevClick);
            // 
            // NextBtn
            // 
            this.NextBtn.Enabled = false;
            this.NextBtn.Location = new System.Drawing.Point(225, 249);
            this.NextBtn.Name = "NextBtn";
            this.NextBtn.Size = new System.Drawing.Size(90, 32);
            this.NextBtn.TabIndex = 14;
            this.NextBtn.Text = "Next >";
            this.NextBtn.UseVisualStyleBackColor = true;
            this.NextBtn.Click += new System.EventHandler(this.OnNextClick);
            // 
            // Page1Panel
            // 
            this.Page1Panel.Controls.Add(this.SizeLabel);
            this.Page1Panel.Controls.Add(this.DateLabel);
            this.Page1Panel.Controls.Add(this.InfoLabel);
            this.Page1Panel.Controls.Add(this.VersionLabel);
            this.Page1Panel.Controls.Add(this.FirmwareBox);
            this.Page1Panel.Controls.Add(this.HeadPanel);
            this.Page1Panel.Location = new System.Drawing.Point(119, 12);
            this.Page1Panel.Name = "Page1Panel";
            this.Page1Panel.Size = new System.Drawing.Size(436, 222);
            this.Page1Panel.TabIndex = 16;
            // 
            // SizeLabel
            // 
            this.SizeLabel.AutoSize = true;
            this.SizeLabel.Location = new System.Drawing.Point(21, 172);
            this.SizeLabel.Name = "SizeLabel";
            this.SizeLabel.Size = new System.Drawing.Size(54, 20);
            this.SizeLabel.TabIndex = 5;
            this.SizeLabel.Text = "<size>";
            // 
            // DateLabel
            // 
            this.DateLabel.AutoSize = true;
            this.DateLabel.Location = new System.Drawing.Point(21, 151);
            this.DateLabel.Name = "DateLabel";
            this.DateLabel.Size = new System.Drawing.Size(59, 20);
            this.DateLabel.TabIndex = 4;
            this.DateLabel.Text = "<date>";
            // 
            // InfoLabel
            // 
            this.InfoLabel.AutoSize = true;
            this.InfoLabel.Location = new System.Drawing.Point(-1, 129);
            this.InfoLabel.Name = "InfoLabel";
            this.InfoLabel.Size = new System.Drawing.Size(38, 20);
            this.InfoLabel.TabIndex = 3;
            this.InfoLabel.Text = "Info:";
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Location = new System.Drawing.Point(-1, 50);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(131, 20);
            this.VersionLabel.TabIndex = 2;
            this.VersionLabel.Text = "Available updates:";
            // 
            // FirmwareBox
            // 
            this.FirmwareBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.FirmwareBox.DropDownHeight = 200;
            this.FirmwareBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FirmwareBox.FormattingEnabled = true;
            this.FirmwareBox.IntegralHeight = false;
            this.FirmwareBox.Location = new System.Drawing.Point(1, 73);
            this.FirmwareBox.Name = "FirmwareBox";
            this.FirmwareBox.Size = new System.Drawing.Size(433, 28);
            this.FirmwareBox.TabIndex = 1;
            this.FirmwareBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawItem);
            this.FirmwareBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnMeasureItem);
            this.FirmwareBox.SelectedIndexChanged += new System.EventHandler(this.OnSelectionChanged);
            // 
            // HeadPanel
            // 
            this.HeadPanel.BackColor = System.Drawing.Color.Gainsboro;
            this.HeadPanel.Controls.Add(this.Page1Header);
            this.HeadPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeadPanel.Location = new System.Drawing.Point(0, 0);
            this.HeadPanel.Name = "HeadPanel";
            this.HeadPanel.Size = new System.Drawing.Size(436, 29);
            this.HeadPanel.TabIndex = 0;
            // 
            // Page1Header
            // 
            this.Page1Header.AutoSize = true;
            this.Page1Header.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Page1Header.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Page1Header.Location = new System.Drawing.Point(3, 4);
            this.Page1Header.Name = "Page1Header";
            this.Page1Header.Size = new System.Drawing.Size(132, 20);
            this.Page1Header.TabIndex = 0;
            this.Page1Header.Text = "Select Firmware...";
            // 
            // LogoPanel
            // 
            this.LogoPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.LogoPanel.Controls.Add(this.FirmwareLogo);
            this.LogoPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LogoPanel.Location = new System.Drawing.Point(0, 0);
            this.LogoPanel.Name = "LogoPanel";
            this.LogoPanel.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.LogoPanel.Size = new System.Drawing.Size(101, 297);
            this.LogoPanel.TabIndex = 17;
            // 
            // FirmwareLogo
            // 
            this.FirmwareLogo.BackColor = System.Drawing.Color.Transparent;
            this.FirmwareLogo.Image = ((System.Drawing.Image)(resources.GetObject("FirmwareLogo.Image")));
            this.FirmwareLogo.Location = new System.Drawing.Point(0, 12);
            this.FirmwareLogo.Name = "FirmwareLogo";
            this.FirmwareLogo.Size = new System.Drawing.Size(101, 120);
            this.FirmwareLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.FirmwareLogo.TabIndex = 0;
            this.FirmwareLogo.TabStop = false;
            // 
            // Page2Panel
            // 
            this.Page2Panel.Controls.Add(this.WarnPictureBox);
            this.Page2Panel.Controls.Add(this.WarnLabel);
            this.Page2Panel.Controls.Add(this.ProgressLabel);
            this.Page2Panel.Controls.Add(this.ProgressBar);
            this.Page2Panel.Controls.Add(this.Page2HeadPanel);
            this.Page2Panel.Location = new System.Drawing.Point(119, 12);
            this.Page2Panel.Name = "Page2Panel";
            this.Page2Panel.Size = new System.Drawing.Size(436, 222);
            this.Page2Panel.TabIndex = 18;
            // 
            // WarnPictureBox
            // 
            this.WarnPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("WarnPictureBox.Image")));
            this.WarnPictureBox.Location = new System.Drawing.Point(7, 61);
            this.WarnPictureBox.Name = "WarnPictureBox";
            this.WarnPictureBox.Size = new System.Drawing.Size(50, 50);
            this.WarnPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.WarnPictureBox.TabIndex = 5;
            this.WarnPictureBox.TabStop = false;
            // 
            // WarnLabel
            // 
            this.WarnLabel.AutoEllipsis = true;
            this.WarnLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.WarnLabel.Location = new System.Drawing.Point(63, 64);
            this.WarnLabel.Name = "WarnLabel";
            this.WarnLabel.Size = new System.Drawing.Size(365, 56);
            this.WarnLabel.TabIndex = 4;
            this.WarnLabel.Text = "If the download will not start at all, first press the download button and then p" +
    "ower up the controller.";
            // 
            // ProgressLabel
            // 
            this.ProgressLabel.AutoSize = true;
            this.ProgressLabel.Location = new System.Drawing.Point(-1, 149);
            this.ProgressLabel.Name = "ProgressLabel";
            this.ProgressLabel.Size = new System.Drawing.Size(68, 20);
            this.ProgressLabel.TabIndex = 2;
            this.ProgressLabel.Text = "Progress:";
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(3, 172);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(430, 23);
            this.ProgressBar.TabIndex = 1;
            // 
            // Page2HeadPanel
            // 
            this.Page2HeadPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Page2HeadPanel.Controls.Add(this.Page2Header);
            this.Page2HeadPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.Page2HeadPanel.Location = new System.Drawing.Point(0, 0);
            this.Page2HeadPanel.Name = "Page2HeadPanel";
            this.Page2HeadPanel.Size = new System.Drawing.Size(436, 29);
            this.Page2HeadPanel.TabIndex = 0;
            // 
            // Page2Header
            // 
            this.Page2Header.AutoSize = true;
            this.Page2Header.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Page2Header.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Page2Header.Location = new System.Drawing.Point(3, 4);
            this.Page2Header.Name = "Page2Header";
            this.Page2Header.Size = new System.Drawing.Size(162, 20);
            this.Page2Header.TabIndex = 0;
            this.Page2Header.Text = "Download Firmware...";
            // 
            // FirmwareDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(572, 297);
            this.Controls.Add(this.LogoPanel);
            this.Controls.Add(this.PrevBtn);
            this.Controls.Add(this.NextBtn);
            this.Controls.Add(this.DownloadBtn);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.Page1Panel);
            this.Controls.Add(this.Page2Panel);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FirmwareDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Firmware update";
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            this.Page1Panel.ResumeLayout(false);
            this.Page1Panel.PerformLayout();
            this.HeadPanel.ResumeLayout(false);
            this.HeadPanel.PerformLayout();
            this.LogoPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FirmwareLogo)).EndInit();
            this.Page2Panel.ResumeLayout(false);
            this.Page2Panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.WarnPictureBox)).EndInit();
            this.Page2HeadPanel.ResumeLayout(false);
            this.Page2HeadPanel.PerformLayout();
            this.ResumeLayout(false);

        }


        #endregion

        private Connections.Controller Connection;
        private System.Windows.Forms.Button DownloadBtn;
        private System.Windows.Forms.Button CancelBtn;
        private System.Windows.Forms.Button PrevBtn;
        private System.Windows.Forms.Button NextBtn;
        private System.Windows.Forms.Panel Page1Panel;
        private System.Windows.Forms.Panel LogoPanel;
        private System.Windows.Forms.PictureBox FirmwareLogo;
        private System.Windows.Forms.Panel HeadPanel;
        private System.Windows.Forms.Label Page1Header;
        private System.Windows.Forms.ComboBox FirmwareBox;
        private System.Windows.Forms.Panel Page2Panel;
        private System.Windows.Forms.Panel Page2HeadPanel;
        private System.Windows.Forms.Label Page2Header;
        private System.Windows.Forms.Label ProgressLabel;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.PictureBox WarnPictureBox;
        private System.Windows.Forms.Label WarnLabel;
        private System.Windows.Forms.Label SizeLabel;
        private System.Windows.Forms.Label DateLabel;
        private System.Windows.Forms.Label InfoLabel;
        private string Folder = "";
    }
}
