using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Setup
{
    // -----------------------------------------------------------------------
    partial class SetupForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupForm));
            this.InstallButton = new System.Windows.Forms.Button();
            this.BottomPanel = new System.Windows.Forms.Panel();
            this.ResultLabel = new System.Windows.Forms.Label();
            this.InstallPathLabel = new System.Windows.Forms.Label();
            this.InstallPathBox = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.DesktopIconBox = new System.Windows.Forms.CheckBox();
            this.FileAssociationBox = new System.Windows.Forms.CheckBox();
            this.LeftPanel = new System.Windows.Forms.Panel();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.HeaderLabel = new System.Windows.Forms.Label();
            this.SetupPicture = new System.Windows.Forms.PictureBox();
            this.CustomerCheckBox = new System.Windows.Forms.CheckBox();
            this.CustomerTextBox = new System.Windows.Forms.TextBox();
            this.CustomerLabel = new System.Windows.Forms.Label();
            this.BottomPanel.SuspendLayout();
            this.LeftPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SetupPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // InstallButton
            // 
            this.InstallButton.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.InstallButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonShadow;
            this.InstallButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.InstallButton.ForeColor = System.Drawing.SystemColors.Control;
            this.InstallButton.Location = new System.Drawing.Point(309, 18);
            this.InstallButton.Name = "InstallButton";
            this.InstallButton.Size = new System.Drawing.Size(136, 32);
            this.InstallButton.TabIndex = 12;
            this.InstallButton.Text = "Install";
            this.InstallButton.UseVisualStyleBackColor = false;
            this.InstallButton.Click += new System.EventHandler(this.OnInstallClick);
            // 
            // BottomPanel
            // 
            this.BottomPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(80)))), ((int)(((byte)(80)))), ((int)(((byte)(80)))));
            this.BottomPanel.Controls.Add(this.ResultLabel);
            this.BottomPanel.Controls.Add(this.InstallButton);
            this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPanel.ForeColor = System.Drawing.Color.DarkSlateGray;
            this.BottomPanel.Location = new System.Drawing.Point(204, 403);
            this.BottomPanel.Name = "BottomPanel";
            this.BottomPanel.Size = new System.Drawing.Size(475, 72);
            this.BottomPanel.TabIndex = 13;
            // 
            // ResultLabel
            // 
            this.ResultLabel.AutoSize = true;
            this.ResultLabel.ForeColor = System.Drawing.Color.White;
            this.ResultLabel.Location = new System.Drawing.Point(28, 24);
            this.ResultLabel.Name = "ResultLabel";
            this.ResultLabel.Size = new System.Drawing.Size(126, 20);
            this.ResultLabel.TabIndex = 17;
            this.ResultLabel.Text = "Start installation...";
            // 
            // InstallPathLabel
            // 
            this.InstallPathLabel.AutoSize = true;
            this.InstallPathLabel.ForeColor = System.Drawing.Color.White;
            this.InstallPathLabel.Location = new System.Drawing.Point(232, 42);
            this.InstallPathLabel.Name = "InstallPathLabel";
            this.InstallPathLabel.Size = new System.Drawing.Size(129, 20);
            this.InstallPathLabel.TabIndex = 14;
            this.InstallPathLabel.Text = "Installation folder:";
            // 
            // InstallPathBox
            // 
            this.InstallPathBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.InstallPathBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.InstallPathBox.ForeColor = System.Drawing.SystemColors.ControlText;
            this.InstallPathBox.Location = new System.Drawing.Point(236, 65);
            this.InstallPathBox.Name = "InstallPathBox";
            this.InstallPathBox.Size = new System.Drawing.Size(376, 27);
            this.InstallPathBox.TabIndex = 15;
            // 
            // BrowseButton
            // 
            this.BrowseButton.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.BrowseButton.FlatAppearance.BorderColor = System.Drawing.SystemColors.ButtonShadow;
            this.BrowseButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.BrowseButton.ForeColor = System.Drawing.SystemColors.Control;
            this.BrowseButton.Location = new System.Drawing.Point(620, 65);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(29, 27);
            this.BrowseButton.TabIndex = 16;
            this.BrowseButton.Text = "...";
            this.BrowseButton.UseVisualStyleBackColor = false;
            this.BrowseButton.Click += new System.EventHandler(this.OnBrowseFolderClick);
            // 
            // DesktopIconBox
            // 
            this.DesktopIconBox.AutoSize = true;
            this.DesktopIconBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.DesktopIconBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DesktopIconBox.ForeColor = System.Drawing.Color.White;
            this.DesktopIconBox.Location = new System.Drawing.Point(257, 134);
            this.DesktopIconBox.Name = "DesktopIconBox";
            this.DesktopIconBox.Size = new System.Drawing.Size(161, 24);
            this.DesktopIconBox.TabIndex = 17;
            this.DesktopIconBox.Text = "Create &Desktop Icon";
            this.DesktopIconBox.UseVisualStyleBackColor = true;
            // 
            // FileAssociationBox
            // 
            this.FileAssociationBox.AutoSize = true;
            this.FileAssociationBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.FileAssociationBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.FileAssociationBox.ForeColor = System.Drawing.Color.White;
            this.FileAssociationBox.Location = new System.Drawing.Point(257, 174);
            this.FileAssociationBox.Name = "FileAssociationBox";
            this.FileAssociationBox.Size = new System.Drawing.Size(327, 24);
            this.FileAssociationBox.TabIndex = 18;
            this.FileAssociationBox.Text = "Associate File Extensions (*.bas,*.lst,*.cod,*.os)";
            this.FileAssociationBox.UseVisualStyleBackColor = true;
            // 
            // LeftPanel
            // 
            this.LeftPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(60)))), ((int)(((byte)(60)))), ((int)(((byte)(60)))));
            this.LeftPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LeftPanel.Controls.Add(this.VersionLabel);
            this.LeftPanel.Controls.Add(this.HeaderLabel);
            this.LeftPanel.Controls.Add(this.SetupPicture);
            this.LeftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.LeftPanel.ForeColor = System.Drawing.Color.DimGray;
            this.LeftPanel.Location = new System.Drawing.Point(0, 0);
            this.LeftPanel.Name = "LeftPanel";
            this.LeftPanel.Size = new System.Drawing.Size(204, 475);
            this.LeftPanel.TabIndex = 19;
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Font = new System.Drawing.Font("Segoe UI", 9F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VersionLabel.ForeColor = System.Drawing.Color.Gainsboro;
            this.VersionLabel.Location = new System.Drawing.Point(122, 48);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(54, 20);
            this.VersionLabel.TabIndex = 2;
            this.VersionLabel.Text = "V3.6.4";
            // 
            // HeaderLabel
            // 
            this.HeaderLabel.AutoSize = true;
            this.HeaderLabel.Font = new System.Drawing.Font("Segoe UI", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HeaderLabel.ForeColor = System.Drawing.Color.Gainsboro;
            this.HeaderLabel.Location = new System.Drawing.Point(22, 20);
            this.HeaderLabel.Name = "HeaderLabel";
            this.HeaderLabel.Size = new System.Drawing.Size(158, 28);
            this.HeaderLabel.TabIndex = 1;
            this.HeaderLabel.Text = "Codepad Editor";
            // 
            // SetupPicture
            // 
            this.SetupPicture.Image = ((System.Drawing.Image)(resources.GetObject("SetupPicture.Image")));
            this.SetupPicture.InitialImage = null;
            this.SetupPicture.Location = new System.Drawing.Point(25, 304);
            this.SetupPicture.Name = "SetupPicture";
            this.SetupPicture.Size = new System.Drawing.Size(155, 118);
            this.SetupPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.SetupPicture.TabIndex = 0;
            this.SetupPicture.TabStop = false;
            // 
            // CustomerCheckBox
            // 
            this.CustomerCheckBox.AutoSize = true;
            this.CustomerCheckBox.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.CustomerCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.CustomerCheckBox.ForeColor = System.Drawing.Color.White;
            this.CustomerCheckBox.Location = new System.Drawing.Point(257, 215);
            this.CustomerCheckBox.Name = "CustomerCheckBox";
            this.CustomerCheckBox.Size = new System.Drawing.Size(232, 24);
            this.CustomerCheckBox.TabIndex = 20;
            this.CustomerCheckBox.Text = "Customer Specific Installation...";
            this.CustomerCheckBox.UseVisualStyleBackColor = true;
            this.CustomerCheckBox.CheckedChanged += new System.EventHandler(this.OnCustomerSelected);
            // 
            // CustomerTextBox
            // 
            this.CustomerTextBox.BackColor = System.Drawing.SystemColors.ControlLight;
            this.CustomerTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CustomerTextBox.Location = new System.Drawing.Point(386, 258);
            this.CustomerTextBox.MaxLength = 10;
            this.CustomerTextBox.Name = "CustomerTextBox";
            this.CustomerTextBox.Size = new System.Drawing.Size(150, 27);
            this.CustomerTextBox.TabIndex = 21;
            this.CustomerTextBox.Visible = false;
            this.CustomerTextBox.TextChanged += new System.EventHandler(this.OnCustomerChanged);
            // 
            // CustomerLabel
            // 
            this.CustomerLabel.AutoSize = true;
            this.CustomerLabel.ForeColor = System.Drawing.Color.White;
            this.CustomerLabel.Location = new System.Drawing.Point(302, 261);
            this.CustomerLabel.Name = "CustomerLabel";
            this.CustomerLabel.Size = new System.Drawing.Size(75, 20);
            this.CustomerLabel.TabIndex = 22;
            this.CustomerLabel.Text = "Customer:";
            this.CustomerLabel.Visible = false;
            // 
            // SetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(70)))), ((int)(((byte)(70)))), ((int)(((byte)(70)))));
            this.ClientSize = new System.Drawing.Size(679, 475);
            this.Controls.Add(this.CustomerLabel);
            this.Controls.Add(this.CustomerTextBox);
            this.Controls.Add(this.CustomerCheckBox);
            this.Controls.Add(this.BottomPanel);
            this.Controls.Add(this.LeftPanel);
            this.Controls.Add(this.FileAssociationBox);
            this.Controls.Add(this.DesktopIconBox);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.InstallPathBox);
            this.Controls.Add(this.InstallPathLabel);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.DarkSlateGray;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Installer";
            this.Load += new System.EventHandler(this.OnFormLoading);
            this.Shown += new System.EventHandler(this.OnFormShow);
            this.BottomPanel.ResumeLayout(false);
            this.BottomPanel.PerformLayout();
            this.LeftPanel.ResumeLayout(false);
            this.LeftPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SetupPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Its design-time text "Install" is compared literally in OnInstallClick to tell the
        /// install state from the Close state.
        /// </summary>
        private System.Windows.Forms.Button InstallButton;
        private System.Windows.Forms.Panel BottomPanel;
        private System.Windows.Forms.Label InstallPathLabel;
        /// <summary>
        /// Holds the install path; InstallPath reads and writes it with a trailing backslash.
        /// </summary>
        private System.Windows.Forms.TextBox InstallPathBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.Label ResultLabel;
        private System.Windows.Forms.CheckBox DesktopIconBox;
        private System.Windows.Forms.CheckBox FileAssociationBox;
        private System.Windows.Forms.Panel LeftPanel;
        private System.Windows.Forms.PictureBox SetupPicture;
        private System.Windows.Forms.CheckBox CustomerCheckBox;
        /// <summary>
        /// Limited to 10 characters and hidden until the customer box is checked. Each text change
        /// re-checks it against the Customers list.
        /// </summary>
        private System.Windows.Forms.TextBox CustomerTextBox;
        private System.Windows.Forms.Label CustomerLabel;
        private System.Windows.Forms.Label HeaderLabel;
        /// <summary>
        /// Its design-time text is replaced by the constructor and again when the form is shown.
        /// </summary>
        private System.Windows.Forms.Label VersionLabel;
    }
}
