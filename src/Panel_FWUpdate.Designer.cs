namespace CyteTo
{
    partial class Panel_FWUpdate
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.labelFile = new System.Windows.Forms.Label();
            this.FirmwareFile = new System.Windows.Forms.TextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.PortLabel = new System.Windows.Forms.Label();
            this.StartButton = new System.Windows.Forms.Button();
            this.UpdateProgress = new System.Windows.Forms.ProgressBar();
            this.UpdateStatus = new System.Windows.Forms.Label();
            this.openFirmwareDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(123, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Firmware update";
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new System.Drawing.Point(15, 45);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(112, 13);
            this.labelFile.TabIndex = 1;
            this.labelFile.Text = "Firmware image (.bin)";
            // 
            // FirmwareFile
            // 
            this.FirmwareFile.Location = new System.Drawing.Point(15, 62);
            this.FirmwareFile.Name = "FirmwareFile";
            this.FirmwareFile.ReadOnly = true;
            this.FirmwareFile.Size = new System.Drawing.Size(330, 20);
            this.FirmwareFile.TabIndex = 2;
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(350, 60);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(75, 23);
            this.BrowseButton.TabIndex = 3;
            this.BrowseButton.Text = "Browse ...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // PortLabel
            // 
            this.PortLabel.AutoSize = true;
            this.PortLabel.Location = new System.Drawing.Point(15, 95);
            this.PortLabel.Name = "PortLabel";
            this.PortLabel.Size = new System.Drawing.Size(120, 13);
            this.PortLabel.TabIndex = 4;
            this.PortLabel.Text = "Logger port: none found";
            // 
            // StartButton
            // 
            this.StartButton.Location = new System.Drawing.Point(15, 120);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(100, 23);
            this.StartButton.TabIndex = 5;
            this.StartButton.Text = "Start update";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // UpdateProgress
            // 
            this.UpdateProgress.Location = new System.Drawing.Point(15, 155);
            this.UpdateProgress.Name = "UpdateProgress";
            this.UpdateProgress.Size = new System.Drawing.Size(410, 20);
            this.UpdateProgress.TabIndex = 6;
            // 
            // UpdateStatus
            // 
            this.UpdateStatus.Location = new System.Drawing.Point(15, 185);
            this.UpdateStatus.Name = "UpdateStatus";
            this.UpdateStatus.Size = new System.Drawing.Size(410, 60);
            this.UpdateStatus.TabIndex = 7;
            // 
            // openFirmwareDialog
            // 
            this.openFirmwareDialog.Title = "Choose a firmware image";
            // 
            // Panel_FWUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.FirmwareFile);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.PortLabel);
            this.Controls.Add(this.StartButton);
            this.Controls.Add(this.UpdateProgress);
            this.Controls.Add(this.UpdateStatus);
            this.Name = "Panel_FWUpdate";
            this.Size = new System.Drawing.Size(450, 294);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelFile;
        public System.Windows.Forms.TextBox FirmwareFile;
        public System.Windows.Forms.Button BrowseButton;
        public System.Windows.Forms.Label PortLabel;
        public System.Windows.Forms.Button StartButton;
        public System.Windows.Forms.ProgressBar UpdateProgress;
        public System.Windows.Forms.Label UpdateStatus;
        private System.Windows.Forms.OpenFileDialog openFirmwareDialog;
    }
}
