/*
 * Presents three buttons that only raise events: save, restore and reset clicks fire
 * SaveConfigurationRequested, RestoreConfigurationRequested and ResetConfigurationRequested, and
 * subscribers do the actual work. The matching Set...Busy methods let a caller disable a button
 * and change its caption while work runs, then restore it by passing false. Each of these methods
 * can be called from any thread because it re-posts itself to the UI thread first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_Configuration : UserControl
    {
        /// <summary>
        /// InitializeComponent and the Set...Busy methods both use these constants, so passing
        /// false restores exactly the button's initial caption.
        /// </summary>
        private const string SaveButtonDefaultText = "Save Configuration";
        private const string RestoreButtonDefaultText = "Restore Configuration";
        private const string ResetButtonDefaultText = "Reset Configuration";

        private IContainer components;
        public Label label1;
        private Button ConfSave;
        private Button button1;
        private Button button2;
        public Label label5;

        public event EventHandler SaveConfigurationRequested;
        public event EventHandler RestoreConfigurationRequested;
        public event EventHandler ResetConfigurationRequested;

        public Panel_Configuration()
        {
            InitializeComponent();
            ConfSave.Click += new EventHandler(ConfSave_Click);
            button1.Click += new EventHandler(RestoreConfiguration_Click);
            button2.Click += new EventHandler(ResetConfiguration_Click);
        }

        public void SetSaveConfigurationBusy(bool busy)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns without waiting, so a worker thread is
                // not blocked. The queued call runs on the UI thread, where InvokeRequired is
                // false.
                BeginInvoke(new Action(() => SetSaveConfigurationBusy(busy)));
                return;
            }

            ConfSave.Enabled = !busy;
            ConfSave.Text = busy ? "Saving..." : SaveButtonDefaultText;
        }

        public void SetRestoreConfigurationBusy(bool busy)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetRestoreConfigurationBusy(busy)));
                return;
            }

            button1.Enabled = !busy;
            button1.Text = busy ? "Restoring..." : RestoreButtonDefaultText;

            // Allow yellow button color
            button1.UseVisualStyleBackColor = !busy;
            // The restore button turns yellow only while busy and goes back to
            // SystemColors.Control when idle.
            button1.BackColor = busy ? Color.Yellow : SystemColors.Control;
        }

        public void SetResetConfigurationBusy(bool busy)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetResetConfigurationBusy(busy)));
                return;
            }

            button2.Enabled = !busy;
            button2.Text = busy ? "Resetting..." : ResetButtonDefaultText;
        }

        private void ConfSave_Click(object sender, EventArgs e)
        {
            // The null-conditional call means a click does nothing when no handler is subscribed.
            SaveConfigurationRequested?.Invoke(this, EventArgs.Empty);
        }

        private void RestoreConfiguration_Click(object sender, EventArgs e)
        {
            RestoreConfigurationRequested?.Invoke(this, EventArgs.Empty);
        }

        private void ResetConfiguration_Click(object sender, EventArgs e)
        {
            ResetConfigurationRequested?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new System.Windows.Forms.Label();
            ConfSave = new System.Windows.Forms.Button();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            label5 = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(10, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(104, 20);
            label1.TabIndex = 141;
            label1.Text = "Configuration";
            // 
            // ConfSave
            // 
            ConfSave.Location = new System.Drawing.Point(26, 52);
            ConfSave.Name = "ConfSave";
            ConfSave.Size = new System.Drawing.Size(127, 23);
            ConfSave.TabIndex = 142;
            ConfSave.Text = SaveButtonDefaultText;
            ConfSave.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(184, 52);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(127, 23);
            button1.TabIndex = 143;
            button1.Text = RestoreButtonDefaultText;
            button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(26, 216);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(127, 23);
            button2.TabIndex = 144;
            button2.Text = ResetButtonDefaultText;
            button2.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label5.Location = new System.Drawing.Point(29, 242);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(124, 26);
            label5.TabIndex = 145;
            label5.Text = "Reset all configuration \r\nsettings to default values";
            // 
            // Panel_Configuration
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(label5);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(ConfSave);
            Controls.Add(label1);
            Name = "Panel_Configuration";
            Size = new System.Drawing.Size(450, 340);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
