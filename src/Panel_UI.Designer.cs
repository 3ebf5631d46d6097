namespace CyteTo
{
    partial class Panel_UI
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
            this.LEDsignal = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.LEDbrtness = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.BuzzerAction = new System.Windows.Forms.ComboBox();
            this.BuzzerTest = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.KeyAction = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(15, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(121, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "UI (Key, LED)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 53);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "LED signal";
            // 
            // LEDsignal
            // 
            this.LEDsignal.FormattingEnabled = true;
            this.LEDsignal.Items.AddRange(new object[] { "USB Stick", "TCP/IP Link", "LED Test" });
            this.LEDsignal.Location = new System.Drawing.Point(130, 50);
            this.LEDsignal.Name = "LEDsignal";
            this.LEDsignal.Size = new System.Drawing.Size(120, 21);
            this.LEDsignal.TabIndex = 2;
            this.LEDsignal.Text = "USB Stick";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(20, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(78, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "LED brightness";
            // 
            // LEDbrtness
            // 
            this.LEDbrtness.Location = new System.Drawing.Point(130, 80);
            this.LEDbrtness.Name = "LEDbrtness";
            this.LEDbrtness.Size = new System.Drawing.Size(120, 20);
            this.LEDbrtness.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 113);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(39, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Buzzer";
            // 
            // BuzzerAction
            // 
            this.BuzzerAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BuzzerAction.FormattingEnabled = true;
            this.BuzzerAction.Items.AddRange(new object[] { "Off", "On" });
            this.BuzzerAction.Location = new System.Drawing.Point(130, 110);
            this.BuzzerAction.Name = "BuzzerAction";
            this.BuzzerAction.Size = new System.Drawing.Size(120, 21);
            this.BuzzerAction.TabIndex = 6;
            // 
            // BuzzerTest
            // 
            this.BuzzerTest.Location = new System.Drawing.Point(265, 109);
            this.BuzzerTest.Name = "BuzzerTest";
            this.BuzzerTest.Size = new System.Drawing.Size(90, 23);
            this.BuzzerTest.TabIndex = 7;
            this.BuzzerTest.Text = "Test buzzer";
            this.BuzzerTest.UseVisualStyleBackColor = true;
            this.BuzzerTest.Click += new System.EventHandler(this.BuzzerTest_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(20, 143);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Key action";
            // 
            // KeyAction
            // 
            this.KeyAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KeyAction.FormattingEnabled = true;
            this.KeyAction.Items.AddRange(new object[] { "No action" });
            this.KeyAction.Location = new System.Drawing.Point(130, 140);
            this.KeyAction.Name = "KeyAction";
            this.KeyAction.Size = new System.Drawing.Size(120, 21);
            this.KeyAction.TabIndex = 9;
            // 
            // Panel_UI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.LEDsignal);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.LEDbrtness);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.BuzzerAction);
            this.Controls.Add(this.BuzzerTest);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.KeyAction);
            this.Name = "Panel_UI";
            this.Size = new System.Drawing.Size(450, 340);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.ComboBox LEDsignal;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.TextBox LEDbrtness;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.ComboBox BuzzerAction;
        private System.Windows.Forms.Button BuzzerTest;
        private System.Windows.Forms.Label label5;
        public System.Windows.Forms.ComboBox KeyAction;

    }
}
