namespace CyteTo
{
using System.Drawing;
using System.Windows.Forms;

public partial class Panel_DateTime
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
            components = new System.ComponentModel.Container();
            label5 = new Label();
            label1 = new Label();
            DeviceTime = new TextBox();
            label3 = new Label();
            button1 = new Button();
            button2 = new Button();
            LokalUTCtime = new TextBox();
            localusertime = new TextBox();
            SynctimeGPS = new CheckBox();
            checkBox2 = new CheckBox();
            SynctimeSNTP = new CheckBox();
            ntpserver = new TextBox();
            contextMenuStrip1 = new ContextMenuStrip(components);
            timeoffset = new TextBox();
            label2 = new Label();
            SynctimeManual = new CheckBox();
            UseTimeSlew = new CheckBox();
            foundGPStime = new Label();
            foundSNTPtime = new Label();
            SuspendLayout();
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new System.Drawing.Point(30, 210);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(62, 13);
            label5.TabIndex = 18;
            label5.Text = "Time server";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(10, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(113, 20);
            label1.TabIndex = 17;
            label1.Text = "Time and Date";
            // 
            // DeviceTime
            // 
            DeviceTime.Enabled = false;
            DeviceTime.Location = new System.Drawing.Point(145, 32);
            DeviceTime.Name = "DeviceTime";
            DeviceTime.Size = new System.Drawing.Size(120, 20);
            DeviceTime.TabIndex = 15;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(11, 35);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(119, 13);
            label3.TabIndex = 16;
            label3.Text = "Date and time in device";
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(14, 61);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(116, 23);
            button1.TabIndex = 19;
            button1.Text = "Set to UTC time";
            button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(14, 89);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(116, 23);
            button2.TabIndex = 20;
            button2.Text = "Set to user time";
            button2.UseVisualStyleBackColor = true;
            // 
            // LokalUTCtime
            // 
            LokalUTCtime.Enabled = false;
            LokalUTCtime.Location = new System.Drawing.Point(145, 63);
            LokalUTCtime.Name = "LokalUTCtime";
            LokalUTCtime.Size = new System.Drawing.Size(120, 20);
            LokalUTCtime.TabIndex = 21;
            // 
            // localusertime
            // 
            localusertime.Location = new System.Drawing.Point(145, 91);
            localusertime.Name = "localusertime";
            localusertime.Size = new System.Drawing.Size(120, 20);
            localusertime.TabIndex = 22;
            localusertime.Text = "yyyy/MM/dd HH:mm:ss";
            // 
            // SynctimeGPS
            // 
            SynctimeGPS.AutoSize = true;
            SynctimeGPS.Location = new System.Drawing.Point(14, 157);
            SynctimeGPS.Name = "SynctimeGPS";
            SynctimeGPS.Size = new System.Drawing.Size(194, 17);
            SynctimeGPS.TabIndex = 23;
            SynctimeGPS.Text = "Use GPS/GNSS signal to sync time";
            SynctimeGPS.UseVisualStyleBackColor = true;
            SynctimeGPS.CheckedChanged += SynctimeGPS_CheckedChanged;
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.Checked = true;
            checkBox2.CheckState = CheckState.Checked;
            checkBox2.Enabled = true;
            checkBox2.Location = new System.Drawing.Point(14, 241);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new System.Drawing.Size(209, 17);
            checkBox2.TabIndex = 24;
            checkBox2.Text = "Use time zone setting for time stamping";
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // SynctimeSNTP
            // 
            SynctimeSNTP.AutoSize = true;
            SynctimeSNTP.Location = new System.Drawing.Point(14, 183);
            SynctimeSNTP.Name = "SynctimeSNTP";
            SynctimeSNTP.Size = new System.Drawing.Size(205, 17);
            SynctimeSNTP.TabIndex = 25;
            SynctimeSNTP.Text = "Use network time (SNTP) to sync time";
            SynctimeSNTP.UseVisualStyleBackColor = true;
            // 
            // ntpserver
            // 
            ntpserver.Location = new System.Drawing.Point(98, 207);
            ntpserver.Name = "ntpserver";
            ntpserver.Size = new System.Drawing.Size(135, 20);
            ntpserver.TabIndex = 26;
            ntpserver.Text = "ntp.web.de";
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // timeoffset
            // 
            timeoffset.Enabled = true;
            timeoffset.Location = new System.Drawing.Point(111, 264);
            timeoffset.Name = "timeoffset";
            timeoffset.Size = new System.Drawing.Size(52, 20);
            timeoffset.TabIndex = 28;
            timeoffset.Text = "0";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Enabled = true;
            label2.Location = new System.Drawing.Point(30, 267);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(77, 13);
            label2.TabIndex = 29;
            label2.Text = "Offset (+/- min)";
            // 
            // SynctimeManual
            // 
            SynctimeManual.AutoSize = true;
            SynctimeManual.Location = new System.Drawing.Point(14, 134);
            SynctimeManual.Name = "SynctimeManual";
            SynctimeManual.Size = new System.Drawing.Size(119, 17);
            SynctimeManual.TabIndex = 30;
            SynctimeManual.Text = "Manuall time setting";
            SynctimeManual.UseVisualStyleBackColor = true;
            // 
            // UseTimeSlew
            // 
            UseTimeSlew.AutoSize = true;
            UseTimeSlew.Location = new System.Drawing.Point(14, 301);
            UseTimeSlew.Name = "UseTimeSlew";
            UseTimeSlew.Size = new System.Drawing.Size(154, 17);
            UseTimeSlew.TabIndex = 31;
            UseTimeSlew.Text = "Use time slew at diff <5 min";
            UseTimeSlew.UseVisualStyleBackColor = true;
            // 
            // foundGPStime
            // 
            foundGPStime.AutoSize = true;
            foundGPStime.ForeColor = SystemColors.ControlDark;
            foundGPStime.Location = new System.Drawing.Point(265, 161);
            foundGPStime.Name = "foundGPStime";
            foundGPStime.Size = new System.Drawing.Size(13, 13);
            foundGPStime.TabIndex = 32;
            foundGPStime.Text = "..";
            // 
            // foundSNTPtime
            // 
            foundSNTPtime.AutoSize = true;
            foundSNTPtime.ForeColor = SystemColors.ControlDark;
            foundSNTPtime.Location = new System.Drawing.Point(265, 187);
            foundSNTPtime.Name = "foundSNTPtime";
            foundSNTPtime.Size = new System.Drawing.Size(104, 13);
            foundSNTPtime.TabIndex = 33;
            foundSNTPtime.Text = "Diff last SNTP: none";
            // 
            // Panel_DateTime
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(foundSNTPtime);
            Controls.Add(foundGPStime);
            Controls.Add(UseTimeSlew);
            Controls.Add(SynctimeManual);
            Controls.Add(label2);
            Controls.Add(timeoffset);
            Controls.Add(ntpserver);
            Controls.Add(SynctimeSNTP);
            Controls.Add(checkBox2);
            Controls.Add(SynctimeGPS);
            Controls.Add(localusertime);
            Controls.Add(LokalUTCtime);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(label5);
            Controls.Add(label1);
            Controls.Add(DeviceTime);
            Controls.Add(label3);
            Name = "Panel_DateTime";
            Size = new System.Drawing.Size(450, 340);
            ResumeLayout(false);
            PerformLayout();
        }

    #endregion

    public Label label5;
    public Label label1;
    protected internal TextBox DeviceTime;
    public Label label3;
    private Button button1;
    private Button button2;
    protected internal TextBox LokalUTCtime;
    protected internal TextBox localusertime;
    private CheckBox SynctimeGPS;
    private CheckBox checkBox2;
    private CheckBox SynctimeSNTP;
    private TextBox ntpserver;
    private ContextMenuStrip contextMenuStrip1;
    private TextBox timeoffset;
    public Label label2;
    private CheckBox SynctimeManual;
    private CheckBox UseTimeSlew;
    public Label foundGPStime;
    public Label foundSNTPtime;
}
}
