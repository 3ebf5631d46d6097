/*
 * Lays out a fixed-position panel with broker and port boxes and a three-tab control holding Root
 * CA, client certificate and client key texts in a small monospace font. Other code reads and
 * writes these fields directly through their public or protected internal members. A right-click
 * on the Root CA box offers copy, paste and cut for that box; the key-length box and its label are
 * created hidden.
 */
using System; 
using System.ComponentModel; 
using System.Drawing; 
using System.Text.Json;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_MQTT : System.Windows.Forms.UserControl
    {
        private IContainer components;
        public Label label1;
        protected internal TextBox MQTTBroker;
        public Label Labelbroker;
        protected internal TextBox MQTTPort;
        public Label label2;
        private TabControl tabControl1;
        private TabPage tabRootCA;
        protected internal TextBox MQTTKeyLength;
        public Label label4;
        public RichTextBox RootCA;
        private TabPage tabClientCRT;
        public RichTextBox ClientCRT;
        private TabPage tabClientKey;
        public RichTextBox ClientKey;

        public Panel_MQTT()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a fresh menu on each right-button release and shows it at the mouse point,
        /// relative to RootCA. The items act only on RootCA, the only box this handler is attached
        /// to.
        /// </summary>
        private void RootCA_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenuStrip contextMenu = new ContextMenuStrip();
                contextMenu.Items.Add("Copy", null, new EventHandler((object s, EventArgs ev) => { RootCA.Copy(); }));
                contextMenu.Items.Add("Insert", null, new EventHandler((object s, EventArgs ev) => { RootCA.Paste(); }));
                contextMenu.Items.Add("Cut", null, new EventHandler((object s, EventArgs ev) => { RootCA.Cut(); }));
                contextMenu.Closed += (object s, ToolStripDropDownClosedEventArgs ev) => { BeginInvoke(new Action(contextMenu.Dispose)); };
                contextMenu.Show(RootCA, e.Location);
            }
        }

        private void tabRootCA_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposes components only on an explicit dispose and when it exists, then lets the base
        /// class release the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on the panel and each tab page while positions and sizes are set,
        /// then resumed at the end, so layout runs once instead of after every property change.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.MQTTBroker = new TextBox();
            this.Labelbroker = new Label();
            this.MQTTPort = new TextBox();
            this.label2 = new Label();
            this.tabControl1 = new TabControl();
            this.tabRootCA = new TabPage();
            this.label4 = new Label();
            this.RootCA = new RichTextBox();
            this.tabClientCRT = new TabPage();
            this.ClientCRT = new RichTextBox();
            this.tabClientKey = new TabPage();
            this.ClientKey = new RichTextBox();
            this.MQTTKeyLength = new TextBox();
            this.tabControl1.SuspendLayout();
            this.tabRootCA.SuspendLayout();
            this.tabClientCRT.SuspendLayout();
            this.tabClientKey.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(10, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(187, 20);
            this.label1.TabIndex = 50;
            this.label1.Text = "MQTT Credentials (AWS)";
            // 
            // MQTTBroker
            // 
            this.MQTTBroker.Location = new Point(100, 40);
            this.MQTTBroker.Name = "MQTTBroker";
            this.MQTTBroker.Size = new Size(347, 20);
            this.MQTTBroker.TabIndex = 55;
            // 
            // Labelbroker
            // 
            this.Labelbroker.AutoSize = true;
            this.Labelbroker.Location = new Point(10, 43);
            this.Labelbroker.Name = "Labelbroker";
            this.Labelbroker.Size = new Size(72, 13);
            this.Labelbroker.TabIndex = 56;
            this.Labelbroker.Text = "MQTT Broker";
            // 
            // MQTTPort
            // 
            this.MQTTPort.Location = new Point(100, 66);
            this.MQTTPort.Name = "MQTTPort";
            this.MQTTPort.Size = new Size(59, 20);
            this.MQTTPort.TabIndex = 57;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(10, 69);
            this.label2.Name = "label2";
            this.label2.Size = new Size(60, 13);
            this.label2.TabIndex = 58;
            this.label2.Text = "MQTT Port";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabRootCA);
            this.tabControl1.Controls.Add(this.tabClientCRT);
            this.tabControl1.Controls.Add(this.tabClientKey);
            this.tabControl1.Location = new Point(14, 92);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(436, 214);
            this.tabControl1.TabIndex = 63;
            // 
            // tabRootCA
            // 
            this.tabRootCA.Controls.Add(this.label4);
            this.tabRootCA.Controls.Add(this.RootCA);
            this.tabRootCA.Location = new Point(4, 22);
            this.tabRootCA.Name = "tabRootCA";
            this.tabRootCA.Padding = new Padding(3);
            this.tabRootCA.Size = new Size(428, 188);
            this.tabRootCA.TabIndex = 1;
            this.tabRootCA.Text = "Root CA";
            this.tabRootCA.UseVisualStyleBackColor = true;
            this.tabRootCA.Click += new EventHandler(this.tabRootCA_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(7, 185);
            this.label4.Name = "label4";
            this.label4.Size = new Size(57, 13);
            this.label4.TabIndex = 65;
            this.label4.Text = "Key length";
            this.label4.Visible = false;
            // 
            // RootCA
            // 
            this.RootCA.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RootCA.Font = new Font("Courier New", 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.RootCA.Location = new Point(6, 8);
            this.RootCA.Name = "RootCA";
            this.RootCA.Size = new Size(414, 173);
            this.RootCA.TabIndex = 63;
            this.RootCA.Text = "";
            this.RootCA.MouseUp += new MouseEventHandler(this.RootCA_MouseUp);
            // 
            // tabClientCRT
            // 
            this.tabClientCRT.Controls.Add(this.ClientCRT);
            this.tabClientCRT.Location = new Point(4, 22);
            this.tabClientCRT.Name = "tabClientCRT";
            this.tabClientCRT.Padding = new Padding(3);
            this.tabClientCRT.Size = new Size(428, 188);
            this.tabClientCRT.TabIndex = 2;
            this.tabClientCRT.Text = "Client CRT";
            this.tabClientCRT.UseVisualStyleBackColor = true;
            // 
            // ClientCRT
            // 
            this.ClientCRT.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ClientCRT.Font = new Font("Courier New", 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ClientCRT.Location = new Point(6, 8);
            this.ClientCRT.Name = "ClientCRT";
            this.ClientCRT.Size = new Size(414, 173);
            this.ClientCRT.TabIndex = 64;
            this.ClientCRT.Text = "";
            // 
            // tabClientKey
            // 
            this.tabClientKey.Controls.Add(this.ClientKey);
            this.tabClientKey.Location = new Point(4, 22);
            this.tabClientKey.Name = "tabClientKey";
            this.tabClientKey.Padding = new Padding(3);
            this.tabClientKey.Size = new Size(428, 188);
            this.tabClientKey.TabIndex = 3;
            this.tabClientKey.Text = "Client KEY";
            this.tabClientKey.UseVisualStyleBackColor = true;
            // 
            // ClientKey
            // 
            this.ClientKey.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.ClientKey.Font = new Font("Courier New", 6F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.ClientKey.Location = new Point(6, 8);
            this.ClientKey.Name = "ClientKey";
            this.ClientKey.Size = new Size(414, 173);
            this.ClientKey.TabIndex = 65;
            this.ClientKey.Text = "";
            // 
            // MQTTKeyLength
            // 
            this.MQTTKeyLength.Location = new Point(194, 66);
            this.MQTTKeyLength.Name = "MQTTKeyLength";
            this.MQTTKeyLength.Size = new Size(59, 20);
            this.MQTTKeyLength.TabIndex = 64;
            this.MQTTKeyLength.Visible = false;
            // 
            // Panel_MQTT
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.MQTTKeyLength);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.MQTTPort);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.MQTTBroker);
            this.Controls.Add(this.Labelbroker);
            this.Controls.Add(this.label1);
            this.Name = "Panel_MQTT";
            this.Size = new Size(450, 340);
            this.tabControl1.ResumeLayout(false);
            this.tabRootCA.ResumeLayout(false);
            this.tabRootCA.PerformLayout();
            this.tabClientCRT.ResumeLayout(false);
            this.tabClientKey.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
