using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace CyteTo
{
    partial class Panel_HUG
    {
        private IContainer components = null;
        
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }
        
        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TitleLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.ConfigName = new System.Windows.Forms.TextBox();
            this.FileTable = new System.Windows.Forms.DataGridView();
            this.SlotColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.FilenameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CanIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.HelpLabel = new System.Windows.Forms.Label();
            this.ExportButton = new System.Windows.Forms.Button();
            this.LoadButton = new System.Windows.Forms.Button();
            this.hexDec = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.FileTable)).BeginInit();
            this.SuspendLayout();
            // 
            // TitleLabel
            // 
            this.TitleLabel.AutoSize = true;
            this.TitleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TitleLabel.Location = new System.Drawing.Point(12, 10);
            this.TitleLabel.Name = "TitleLabel";
            this.TitleLabel.Size = new System.Drawing.Size(216, 20);
            this.TitleLabel.TabIndex = 0;
            this.TitleLabel.Text = "HUG 5.0 — CAN file mapping";
            // 
            // VersionLabel
            // 
            this.VersionLabel.AutoSize = true;
            this.VersionLabel.Location = new System.Drawing.Point(12, 40);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(101, 13);
            this.VersionLabel.TabIndex = 1;
            this.VersionLabel.Text = "Configuration name:";
            // 
            // ConfigName
            // 
            this.ConfigName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ConfigName.Location = new System.Drawing.Point(116, 36);
            this.ConfigName.MaxLength = 63;
            this.ConfigName.Name = "ConfigName";
            this.ConfigName.Size = new System.Drawing.Size(124, 20);
            this.ConfigName.TabIndex = 0;
            this.ConfigName.TextChanged += new System.EventHandler(this.ConfigurationControlChanged);
            // 
            // FileTable
            // 
            this.FileTable.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.FileTable.AllowUserToAddRows = false;
            this.FileTable.AllowUserToDeleteRows = false;
            this.FileTable.AllowUserToResizeRows = false;
            this.FileTable.BackgroundColor = System.Drawing.SystemColors.Window;
            this.FileTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.FileTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.SlotColumn,
            this.EnabledColumn,
            this.FilenameColumn,
            this.CanIdColumn});
            this.FileTable.Location = new System.Drawing.Point(12, 66);
            this.FileTable.Name = "FileTable";
            this.FileTable.RowHeadersVisible = false;
            this.FileTable.RowTemplate.Height = 20;
            this.FileTable.Size = new System.Drawing.Size(426, 265);
            this.FileTable.TabIndex = 3;
            this.FileTable.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.FileTable_CellValueChanged);
            this.FileTable.CurrentCellDirtyStateChanged += new System.EventHandler(this.FileTable_CurrentCellDirtyStateChanged);
            // 
            // SlotColumn
            // 
            this.SlotColumn.HeaderText = "#";
            this.SlotColumn.Name = "SlotColumn";
            this.SlotColumn.ReadOnly = true;
            this.SlotColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.SlotColumn.Width = 30;
            // 
            // EnabledColumn
            // 
            this.EnabledColumn.HeaderText = "Enabled";
            this.EnabledColumn.Name = "EnabledColumn";
            this.EnabledColumn.Width = 55;
            // 
            // FilenameColumn
            // 
            this.FilenameColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.FilenameColumn.HeaderText = "Filename pattern";
            this.FilenameColumn.MaxInputLength = 48;
            this.FilenameColumn.Name = "FilenameColumn";
            this.FilenameColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.FilenameColumn.ToolTipText = "YYYY/YY: year; MM: month; DD: day; HH: hour (24h); mm: minute. Example: YYMM_pf1" +
    "; #1–#12: use the file of that row. Case-sensitive; .csv is added automatically.";
            // 
            // CanIdColumn
            // 
            this.CanIdColumn.HeaderText = "CAN ID (dec / 0x)";
            this.CanIdColumn.MaxInputLength = 10;
            this.CanIdColumn.Name = "CanIdColumn";
            this.CanIdColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CanIdColumn.Width = 120;
            // 
            // HelpLabel
            // 
            this.HelpLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.HelpLabel.Location = new System.Drawing.Point(12, 335);
            this.HelpLabel.Name = "HelpLabel";
            this.HelpLabel.Size = new System.Drawing.Size(426, 13);
            this.HelpLabel.TabIndex = 4;
            this.HelpLabel.Text = "Files: <pattern>.csv | Copy avi50cfg.json to USB root.";
            this.HelpLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ExportButton
            // 
            this.ExportButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.ExportButton.Location = new System.Drawing.Point(248, 33);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(60, 25);
            this.ExportButton.TabIndex = 1;
            this.ExportButton.Text = "Save";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // LoadButton
            // 
            this.LoadButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.LoadButton.Location = new System.Drawing.Point(313, 33);
            this.LoadButton.Name = "LoadButton";
            this.LoadButton.Size = new System.Drawing.Size(60, 25);
            this.LoadButton.TabIndex = 2;
            this.LoadButton.Text = "Load";
            this.LoadButton.UseVisualStyleBackColor = true;
            this.LoadButton.Click += new System.EventHandler(this.LoadButton_Click);
            // 
            // hexDec
            // 
            this.hexDec.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.hexDec.Location = new System.Drawing.Point(379, 33);
            this.hexDec.Name = "hexDec";
            this.hexDec.Size = new System.Drawing.Size(60, 25);
            this.hexDec.TabIndex = 5;
            this.hexDec.Text = "Dec/Hex";
            this.hexDec.UseVisualStyleBackColor = true;
            // 
            // Panel_HUG
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hexDec);
            this.Controls.Add(this.TitleLabel);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.ConfigName);
            this.Controls.Add(this.FileTable);
            this.Controls.Add(this.HelpLabel);
            this.Controls.Add(this.ExportButton);
            this.Controls.Add(this.LoadButton);
            this.Name = "Panel_HUG";
            this.Size = new System.Drawing.Size(450, 348);
            ((System.ComponentModel.ISupportInitialize)(this.FileTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private Label TitleLabel;
        private Label VersionLabel;
        private TextBox ConfigName;
        public DataGridView FileTable;
        private Label HelpLabel;
        private Button ExportButton;
        private Button LoadButton;
        private DataGridViewTextBoxColumn SlotColumn;
        private DataGridViewCheckBoxColumn EnabledColumn;
        private DataGridViewTextBoxColumn FilenameColumn;
        private DataGridViewTextBoxColumn CanIdColumn;
        private Button hexDec;
    }
}
