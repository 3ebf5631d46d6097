namespace CyteTo
{
    partial class Panel_UserRawInput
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
            this.label2 = new System.Windows.Forms.Label();
            this.RawInput = new System.Windows.Forms.ComboBox();
            this.SendRaw = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(141, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Manual commands";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(260, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Text to send to the device unchanged (Enter sends):";
            // 
            // RawInput
            // 
            this.RawInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RawInput.FormattingEnabled = true;
            this.RawInput.Location = new System.Drawing.Point(20, 70);
            this.RawInput.Name = "RawInput";
            this.RawInput.Size = new System.Drawing.Size(330, 21);
            this.RawInput.TabIndex = 2;
            this.RawInput.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RawInput_KeyDown);
            // 
            // SendRaw
            // 
            this.SendRaw.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SendRaw.Location = new System.Drawing.Point(360, 69);
            this.SendRaw.Name = "SendRaw";
            this.SendRaw.Size = new System.Drawing.Size(75, 23);
            this.SendRaw.TabIndex = 3;
            this.SendRaw.Text = "Send";
            this.SendRaw.UseVisualStyleBackColor = true;
            this.SendRaw.Click += new System.EventHandler(this.SendRaw_Click);
            // 
            // Panel_UserRawInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.RawInput);
            this.Controls.Add(this.SendRaw);
            this.Name = "Panel_UserRawInput";
            this.Size = new System.Drawing.Size(450, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox RawInput;
        private System.Windows.Forms.Button SendRaw;

    }
}
