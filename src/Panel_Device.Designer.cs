using System;
using System.CodeDom.Compiler;

namespace CyteTo
{
    partial class Panel_Device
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
            if (disposing && (components != null)) {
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
            this.DeviceName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.DeviceFW = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.globalfct = new System.Windows.Forms.ComboBox();
            this.rTBproduct = new System.Windows.Forms.RichTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.hardwareID = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // DeviceName
            // 
            this.DeviceName.Location = new System.Drawing.Point(100, 40);
            this.DeviceName.Name = "DeviceName";
            this.DeviceName.Size = new System.Drawing.Size(120, 20);
            this.DeviceName.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Device Name";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(289, 20);
            this.label1.TabIndex = 11;
            this.label1.Text = "General device information and settings";
            // 
            // DeviceFW
            // 
            this.DeviceFW.AutoSize = true;
            this.DeviceFW.Location = new System.Drawing.Point(100, 82);
            this.DeviceFW.Name = "DeviceFW";
            this.DeviceFW.Size = new System.Drawing.Size(16, 13);
            this.DeviceFW.TabIndex = 13;
            this.DeviceFW.Text = "...";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 82);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Device Firmware";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 121);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Lorsatec article no:";
            // 
            // globalfct
            // 
            this.globalfct.FormattingEnabled = true;
            this.globalfct.Items.AddRange(new object[] {
            "generic",
            "C51076",
            "C51014",
            "M53766",
            "M53766-HUG",
            "CORA 5.0",
            "DWO 5.0",
            "HUG 5.0"});
            this.globalfct.Location = new System.Drawing.Point(105, 118);
            this.globalfct.Name = "globalfct";
            this.globalfct.Size = new System.Drawing.Size(115, 21);
            this.globalfct.TabIndex = 17;
            this.globalfct.Text = "generic";
            this.globalfct.SelectedIndexChanged += new System.EventHandler(this.globalfct_SelectedIndexChanged);
            // 
            // rTBproduct
            // 
            this.rTBproduct.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rTBproduct.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.rTBproduct.Location = new System.Drawing.Point(256, 118);
            this.rTBproduct.Name = "rTBproduct";
            this.rTBproduct.Size = new System.Drawing.Size(167, 52);
            this.rTBproduct.TabIndex = 19;
            this.rTBproduct.Text = "";
            this.rTBproduct.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(11, 157);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 23;
            this.label4.Text = "Hardware ID";
            // 
            // hardwareID
            // 
            this.hardwareID.BackColor = System.Drawing.SystemColors.Control;
            this.hardwareID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.hardwareID.Location = new System.Drawing.Point(106, 157);
            this.hardwareID.Name = "hardwareID";
            this.hardwareID.ReadOnly = true;
            this.hardwareID.Size = new System.Drawing.Size(120, 13);
            this.hardwareID.TabIndex = 22;
            this.hardwareID.Text = "...";
            // 
            // Panel_Device
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label4);
            this.Controls.Add(this.hardwareID);
            this.Controls.Add(this.rTBproduct);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.globalfct);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.DeviceFW);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DeviceName);
            this.Controls.Add(this.label3);
            this.Name = "Panel_Device";
            this.Size = new System.Drawing.Size(450, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label label1;
        protected internal System.Windows.Forms.TextBox DeviceName;
        public System.Windows.Forms.Label DeviceFW;
        public System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        public System.Windows.Forms.ComboBox globalfct;
        private System.Windows.Forms.RichTextBox rTBproduct;
        public System.Windows.Forms.Label label4;
        public System.Windows.Forms.TextBox hardwareID;
    }
}
