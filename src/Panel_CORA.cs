/*
 * Builds a fixed form with a heading, two resource images and labeled text boxes for a device ID,
 * testplan, vehicle, driver and notes. It has no event handlers, so other code reads and writes
 * the boxes directly through their non-private fields.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_CORA : UserControl
    {
        private IContainer components;
        /// <summary>
        /// InitializeComponent caps this box at 32 characters; the other text boxes have no length
        /// limit set.
        /// </summary>
        internal TextBox CoraDriver;
        private Label CoraDriverLabel;
        public Label label1;
        private ImageList imageList1;
        internal PictureBox PictureBox1;
        internal PictureBox pictureBox2;
        protected internal TextBox CoraID;
        public Label label3;
        protected internal TextBox CoraTestplan;
        public Label label2;
        protected internal TextBox CoraVehicle;
        public Label label4;
        protected internal TextBox CoraNotes;
        public Label label5;

        public Panel_CORA()
        {
            InitializeComponent();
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
            components = new System.ComponentModel.Container();
            label1 = new System.Windows.Forms.Label();
            imageList1 = new System.Windows.Forms.ImageList(components);
            pictureBox2 = new System.Windows.Forms.PictureBox();
            PictureBox1 = new System.Windows.Forms.PictureBox();
            CoraID = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            CoraTestplan = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            CoraVehicle = new System.Windows.Forms.TextBox();
            label4 = new System.Windows.Forms.Label();
            CoraNotes = new System.Windows.Forms.TextBox();
            CoraDriver = new System.Windows.Forms.TextBox();
            CoraDriverLabel = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            label1.Location = new System.Drawing.Point(15, 10);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(140, 20);
            label1.TabIndex = 141;
            label1.Text = "Continental CORA";
            // 
            // imageList1
            // 
            imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            imageList1.ImageSize = new System.Drawing.Size(16, 16);
            imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // pictureBox2
            // 
            pictureBox2.Image = Properties.Resources.conti_field_intelligence;
            pictureBox2.Location = new System.Drawing.Point(346, 48);
            pictureBox2.Name = "pictureBox2";
            pictureBox2.Size = new System.Drawing.Size(92, 84);
            pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pictureBox2.TabIndex = 143;
            pictureBox2.TabStop = false;
            // 
            // PictureBox1
            // 
            PictureBox1.Image = Properties.Resources._202px_Continental_AG_logo;
            PictureBox1.Location = new System.Drawing.Point(346, 10);
            PictureBox1.Name = "PictureBox1";
            PictureBox1.Size = new System.Drawing.Size(92, 33);
            PictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            PictureBox1.TabIndex = 142;
            PictureBox1.TabStop = false;
            // 
            // CoraID
            // 
            CoraID.Location = new System.Drawing.Point(107, 48);
            CoraID.Name = "CoraID";
            CoraID.Size = new System.Drawing.Size(120, 20);
            CoraID.TabIndex = 144;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(17, 51);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(88, 13);
            label3.TabIndex = 145;
            label3.Text = "CORA Device ID";
            // 
            // CoraTestplan
            // 
            CoraTestplan.Location = new System.Drawing.Point(107, 95);
            CoraTestplan.Name = "CoraTestplan";
            CoraTestplan.Size = new System.Drawing.Size(120, 20);
            CoraTestplan.TabIndex = 146;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(17, 98);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(48, 13);
            label2.TabIndex = 147;
            label2.Text = "Testplan";
            // 
            // CoraVehicle
            // 
            CoraVehicle.Location = new System.Drawing.Point(107, 121);
            CoraVehicle.Name = "CoraVehicle";
            CoraVehicle.Size = new System.Drawing.Size(120, 20);
            CoraVehicle.TabIndex = 148;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(17, 124);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(42, 13);
            label4.TabIndex = 149;
            label4.Text = "Vehicle";
            // 
            // CoraNotes
            // 
            CoraNotes.Location = new System.Drawing.Point(107, 167);
            CoraNotes.Name = "CoraNotes";
            CoraNotes.Size = new System.Drawing.Size(120, 20);
            CoraNotes.TabIndex = 150;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(17, 170);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(35, 13);
            label5.TabIndex = 151;
            label5.Text = "Notes";
            // 
            // Panel_CORA
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CoraDriver.Name = "CoraDriver";
            CoraDriver.Location = new System.Drawing.Point(107, 143);
            CoraDriver.Size = new System.Drawing.Size(120, 20);
            CoraDriver.MaxLength = 32;
            CoraDriverLabel.Name = "CoraDriverLabel";
            CoraDriverLabel.Location = new System.Drawing.Point(17, 146);
            CoraDriverLabel.Size = new System.Drawing.Size(80, 13);
            CoraDriverLabel.Text = "Driver";
            Controls.Add(CoraDriver);
            Controls.Add(CoraDriverLabel);
            Controls.Add(CoraNotes);
            Controls.Add(label5);
            Controls.Add(CoraVehicle);
            Controls.Add(label4);
            Controls.Add(CoraTestplan);
            Controls.Add(label2);
            Controls.Add(CoraID);
            Controls.Add(label3);
            Controls.Add(pictureBox2);
            Controls.Add(PictureBox1);
            Controls.Add(label1);
            Name = "Panel_CORA";
            Size = new System.Drawing.Size(450, 340);
            ((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
