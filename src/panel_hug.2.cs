/*
 * A WinForms user control that edits a configuration name and a fixed grid of twelve slots, each
 * with an enabled flag, a filename pattern and a CAN ID, and moves that data to and from a JSON
 * envelope on disk. Loading checks the file's structure, builds a HugSettings through FromJson,
 * validates it, and fills the grid through ApplyConfiguration. Exporting goes the other way:
 * ReadConfiguration parses every displayed CAN ID in the current hex or decimal mode. The
 * applyingConfiguration flag stops grid and text-box change events raised by the code itself from
 * reaching ConfigurationChanged. The table height is refitted whenever its header, rows or handle
 * change, and the help label and control height follow it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;

namespace CyteTo
{
    public class Panel_HUG : UserControl
    {
        /// <summary>
        /// Raised for user-originated changes, not while a configuration is being applied.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>Prevents unsaved settings hydration from being treated as an edit.</summary>
        private bool applyingConfiguration;

        /// <summary>Unknown legacy value, preserved verbatim on export.</summary>
        private uint legacyConfigVersion;

        /// <summary>
        /// When true, IDs are shown as "0x"-prefixed uppercase hex. Unprefixed text is then also
        /// parsed as hex rather than decimal.
        /// </summary>
        private bool showHexCanIds;

        private IContainer components;
        private Label TitleLabel;
        private Label VersionLabel;
        private TextBox ConfigName;
        public DataGridView FileTable;
        private DataGridViewTextBoxColumn SlotColumn;
        private DataGridViewCheckBoxColumn EnabledColumn;
        private DataGridViewTextBoxColumn FilenameColumn;
        private DataGridViewTextBoxColumn CanIdColumn;
        private Label HelpLabel;
        private Button ExportButton;
        private Button LoadButton;
        private Button hexDec;

        public Panel_HUG()
        {
            InitializeComponent();

            // A corrupt user settings file makes this read throw ConfigurationErrorsException, and
            // the display falls back to decimal.
            try { showHexCanIds = Properties.Settings.Default.HugCanIdHex; }
            catch (System.Configuration.ConfigurationErrorsException) { showHexCanIds = false; }
            UpdateIdColumnHeader();
            hexDec.Click += HexDec_Click;
            FileTable.CellEndEdit += FileTable_CellEndEdit;

            // Each of these events changes an input to the height computed in FitTableToRows, so
            // the table is refitted on every one.
            FileTable.HandleCreated += (sender, args) => FitTableToRows();
            FileTable.ColumnHeadersHeightChanged += (sender, args) => FitTableToRows();
            FileTable.RowHeightChanged += (sender, args) => FitTableToRows();

            // Filling the grid from default settings guarantees the twelve rows that
            // ReadConfiguration and SetIdDisplayMode index directly.
            ApplyConfiguration(new HugSettings());
        }

        /// <summary>
        /// For example, 291 is shown as "0x123" in hex mode and as "291" in decimal mode.
        /// </summary>
        private string FormatCanId(uint id)
        {
            return showHexCanIds
                ? "0x" + id.ToString("X", CultureInfo.InvariantCulture)
                : id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// In decimal mode, or whenever the text carries a 0x prefix, HugSettings.TryParseCanId
        /// decides. Only unprefixed text in hex mode is parsed here as bare hex, capped at
        /// 536870911 (0x1FFFFFFF). For example, "1A" gives 26, while "1FFFFFFFF" fits a uint but
        /// fails the cap. Trim matters because AllowHexSpecifier accepts no whitespace. Null
        /// becomes "".
        /// </summary>
        private bool TryParseDisplayedCanId(string text, out uint id)
        {
            text = (text ?? "").Trim();
            return !showHexCanIds || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? HugSettings.TryParseCanId(text, out id)
                : uint.TryParse(
                    text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out id)
                      && id <= 536870911u;
        }

        private void UpdateIdColumnHeader()
        {
            CanIdColumn.HeaderText = showHexCanIds ? "CAN ID (hex)" : "CAN ID (dec)";
        }

        /// <summary>
        /// Returns false and leaves the mode unchanged if any non-blank cell fails to parse. Blank
        /// cells stay blank because their ids slot remains null.
        /// </summary>
        private bool SetIdDisplayMode(bool hexadecimal)
        {
            // Committing first includes an edit still in progress in the parse below. Without it,
            // the stale cell value would be converted.
            FileTable.EndEdit();   // Commit the cell currently being edited.

            uint?[] ids = new uint?[FileTable.Rows.Count];

            // First pass parses every entry before reformatting anything.
            // Otherwise an invalid value could be left half-converted on screen.
            for (int i = 0; i < FileTable.Rows.Count; i++)
            {
                string text = Convert.ToString(
                    FileTable.Rows[i].Cells["CanIdColumn"].Value);
                if (string.IsNullOrWhiteSpace(text))
                    continue;

                if (!TryParseDisplayedCanId(text, out uint id))
                {
                    MessageBox.Show(this,
                        "Please correct the CAN ID in row "
                        + (i + 1) + " before changing the display.",
                        "Invalid CAN ID", MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return false;
                }
                ids[i] = id;
            }

            // The previous flag value is saved and restored rather than reset. Reformatting cells
            // raises CellValueChanged, and this display change must not count as a user edit.
            bool previous = applyingConfiguration;
            applyingConfiguration = true;
            try
            {
                // Display-only change: the device ID/configuration is not touched.
                showHexCanIds = hexadecimal;
                UpdateIdColumnHeader();
                for (int i = 0; i < ids.Length; i++)
                {
                    if (ids[i].HasValue)
                        FileTable.Rows[i].Cells["CanIdColumn"].Value =
                            FormatCanId(ids[i].Value);
                }
            }
            finally
            {
                applyingConfiguration = previous;
            }
            return true;
        }

        private void HexDec_Click(object sender, EventArgs e)
        {
            // The preference is persisted only after every row has been converted. A refused
            // toggle therefore leaves both the screen and the setting as they were.
            if (!SetIdDisplayMode(!showHexCanIds))
                return;

            try
            {
                Properties.Settings.Default.HugCanIdHex = showHexCanIds;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex) when (ex is IOException
                || ex is UnauthorizedAccessException
                || ex is System.Configuration.ConfigurationErrorsException)
            {
                MessageBox.Show(this, ex.Message, "Could not save display preference",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Normalises a valid entry to the current format; in hex mode, "ff" becomes "0xFF".
        /// Invalid text is left as typed, so ReadConfiguration can report its row later.
        /// </summary>
        private void FileTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != CanIdColumn.Index)
                return;

            DataGridViewCell cell = FileTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (TryParseDisplayedCanId(Convert.ToString(cell.Value), out uint id))
                cell.Value = FormatCanId(id);
        }

        /// <summary>
        /// Size the table to its actual header, rows and borders. This keeps the
        /// help label at a fixed distance under the final table size independently
        /// of the WinForms designer/runtime DPI.
        /// </summary>
        private void FitTableToRows()
        {
            // The grid can be empty when a header-height change or handle creation fires before
            // ApplyConfiguration has added the rows.
            if (FileTable.Rows.Count == 0)
                return;

            // Any border style other than None is counted as one pixel at the top and one at the
            // bottom.
            int borders = FileTable.BorderStyle ==
                BorderStyle.None ? 0 : 2;
            FileTable.Height = FileTable.ColumnHeadersHeight
                + FileTable.Rows.GetRowsHeight(DataGridViewElementStates.Visible)
                + borders;

            HelpLabel.Top = FileTable.Bottom + 4;
            HelpLabel.Height = HelpLabel.Font.Height;
            // The control's own height ends at the label, so a host that stacks panels by Height
            // gets no slack below.
            Height = HelpLabel.Bottom;
        }

        /// <summary>Reads the editor without saving or synchronizing anything.</summary>
        public bool TryGetConfiguration(out HugSettings settings, out string error)
        {
            return ReadConfiguration(false, out settings, out error);
        }

        /// <summary>
        /// When onlyValidFilenames is true (export), a row whose filename fails IsValidFilename is
        /// skipped entirely. Its CAN ID is not even parsed, and it is absent from files. Rows 0 to
        /// 11 are read by index, which relies on ApplyConfiguration having built exactly twelve.
        /// </summary>
        private bool ReadConfiguration(bool onlyValidFilenames, out HugSettings settings, out string error)
        {
            FileTable.EndEdit();
            settings = new HugSettings
            {
                config_version = legacyConfigVersion,
                config_name = ConfigName.Text
            };
            error = null;

            for (int i = 0; i < 12; i++)
            {
                DataGridViewRow row = FileTable.Rows[i];
                // An untouched checkbox cell can hold null, which is read as not enabled.
                bool enabled = Convert.ToBoolean(row.Cells["EnabledColumn"].Value ?? false);
                string filename = Convert.ToString(row.Cells["FilenameColumn"].Value) ?? "";

                if (onlyValidFilenames && !HugSettings.IsValidFilename(filename))
                    continue;

                string idText = Convert.ToString(row.Cells["CanIdColumn"].Value) ?? "";
                // A blank ID on a disabled row is stored as 0. A blank ID on an enabled row fails
                // to parse and produces the row error below.
                if (string.IsNullOrWhiteSpace(idText) && !enabled)
                    idText = "0";

                if (!TryParseDisplayedCanId(idText, out uint canId))
                {
                    settings = null;
                    // The row number in the message is 1-based, matching the # column. The hint
                    // follows the current display mode.
                    error = "Row " + (i + 1).ToString() + (showHexCanIds
                        ? ": enter a hexadecimal CAN ID from 0 to 1FFFFFFF."
                        : ": enter a decimal CAN ID from 0 to 536870911 (or use a 0x prefix).");
                    return false;
                }

                settings.files.Add(new HugFileSettings
                {
                    entry = i + 1,
                    enabled = enabled,
                    filename = filename,
                    can_id = canId
                });
            }

            // Rules beyond CAN ID parsing, such as filename checks on the export path, are left to
            // HugSettings.Validate.
            return settings.Validate(out error);
        }

        /// <summary>
        /// Throws before touching any control if the settings are null or fail Validate. The flag
        /// is reset to false afterwards rather than restored, and the grid is rebuilt with exactly
        /// twelve rows, slots 1 to 12, taken from GetRow.
        /// </summary>
        public void ApplyConfiguration(HugSettings settings)
        {
            if (settings == null || !settings.Validate(out _))
                throw new ArgumentException("Invalid HUG configuration.", nameof(settings));

            applyingConfiguration = true;
            try
            {
                // Kept so that an export writes back the same config_version that was loaded.
                legacyConfigVersion = settings.config_version;
                ConfigName.Text = settings.config_name;
                FileTable.Rows.Clear();

                for (int i = 0; i < 12; i++)
                {
                    HugFileSettings f = settings.GetRow(i + 1);
                    FileTable.Rows.Add(new object[]
                    {
                        i + 1, f.enabled, f.filename, FormatCanId(f.can_id)
                    });
                }
                // Adding rows changes the total height without changing any single row's height,
                // so the refit is done explicitly here.
                FitTableToRows();
            }
            finally
            {
                applyingConfiguration = false;
            }
        }

        /// <summary>
        /// Create the complete USB/JSON envelope. Rows whose filename is not valid
        /// are left out; an unparsable CAN ID prevents the export.
        /// </summary>
        public string CreateUsbConfigurationJson()
        {
            // The row-level parse error becomes the exception message. The Save button checks the
            // same condition first, so it can show a warning instead.
            if (!ReadConfiguration(true, out HugSettings settings, out string error))
                throw new InvalidOperationException(error);

            // Preserve the existing USB outer envelope; do not serialize the nested
            // settings object itself as though it were the product JSON.
            var envelope = new
            {
                cfgWriteAvi = new
                {
                    device = "HUG",
                    index = 0,
                    customer = new
                    {
                        type = "HUG",
                        version = 3,
                        settings
                    }
                }
            };
            // The anonymous types serialize with the property names written above. The customer
            // version is always written as 3, whatever schema version was loaded.
            return JsonSerializer.Serialize(envelope, new JsonSerializerOptions
            {
                WriteIndented = true
            });
        }

        public void SaveConfigurationFile(string path)
        {
            // UTF8Encoding(false) writes the file without a byte-order mark.
            File.WriteAllText(path, CreateUsbConfigurationJson(), new UTF8Encoding(false));
        }

        public void LoadConfigurationFile(string path)
        {
            // The 32 KiB cap is checked before reading. A missing file makes FileInfo.Length throw
            // FileNotFoundException, which LoadButton_Click catches as an IOException.
            const int maxConfigurationBytes = 32 * 1024;
            if (new FileInfo(path).Length > maxConfigurationBytes)
                throw new InvalidDataException(
                    "The configuration file exceeds 32 KiB.");

            // Malformed JSON makes Parse throw a JsonException, and the caller reports it like the
            // structural errors.
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8)))
            {
                JsonElement root = document.RootElement;
                // Any missing property, wrong JSON kind, schema version outside 1 to 3,
                // config_version outside the uint range or more than 12 file entries gives the
                // same message. The grid is still untouched at this point.
                if (root.ValueKind != JsonValueKind.Object
                    || !root.TryGetProperty("cfgWriteAvi", out JsonElement envelope)
                    || envelope.ValueKind != JsonValueKind.Object
                    || !envelope.TryGetProperty("customer", out JsonElement customer)
                    || customer.ValueKind != JsonValueKind.Object
                    || !customer.TryGetProperty("type", out JsonElement customerType)
                    || customerType.ValueKind != JsonValueKind.String
                    || customerType.GetString() != "HUG"
                    || !customer.TryGetProperty("version", out JsonElement version)
                    || version.ValueKind != JsonValueKind.Number
                    || !version.TryGetInt32(out int schemaVersion)
                    || (schemaVersion != 1
                        && schemaVersion != 2 && schemaVersion != 3)
                    || !customer.TryGetProperty("settings", out JsonElement settingsJson)
                    || settingsJson.ValueKind != JsonValueKind.Object
                    || !settingsJson.TryGetProperty("config_version", out JsonElement configVersion)
                    || configVersion.ValueKind != JsonValueKind.Number
                    || !configVersion.TryGetUInt32(out uint legacyVersion)
                    || !settingsJson.TryGetProperty("files", out JsonElement files)
                    || files.ValueKind != JsonValueKind.Array
                    || files.GetArrayLength() > 12)
                {
                    throw new InvalidDataException(
                        "Expected a HUG JSON configuration with schema version 1, 2 or 3.");
                }

                // Each entry is checked for shape before FromJson sees it. can_id only has to fit
                // a uint here; any narrower range is left to Validate.
                foreach (JsonElement file in files.EnumerateArray())
                {
                    if (file.ValueKind != JsonValueKind.Object
                        || !file.TryGetProperty("enabled", out JsonElement enabled)
                        || (enabled.ValueKind != JsonValueKind.True
                            && enabled.ValueKind != JsonValueKind.False)
                        || !file.TryGetProperty("filename", out JsonElement filename)
                        || filename.ValueKind != JsonValueKind.String
                        || !file.TryGetProperty("can_id", out JsonElement canId)
                        || canId.ValueKind != JsonValueKind.Number
                        || !canId.TryGetUInt32(out _))
                    {
                        throw new InvalidDataException(
                            "Each file entry needs enabled, filename and a numeric CAN ID.");
                    }
                }

                HugSettings loaded =
                    HugSettings.FromJson(settingsJson, schemaVersion);
                // A null result from FromJson is rejected the same way as settings that fail
                // validation.
                if (loaded == null || !loaded.Validate(out _))
                    throw new InvalidDataException("Invalid HUG file entries.");
                ApplyConfiguration(loaded);
            }
            // ApplyConfiguration suppressed the grid and text-box events, so one change
            // notification is raised here. It is skipped if anything above threw.
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only I/O, access, JSON and data-format exceptions are shown to the user; other exception
        /// types propagate to the caller.
        /// </summary>
        private void LoadButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "JSON configuration (*.json)|*.json";
                dialog.FileName = "avi50cfg.json";
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try { LoadConfigurationFile(dialog.FileName); }
                catch (Exception ex) when (ex is IOException
                    || ex is UnauthorizedAccessException || ex is JsonException
                    || ex is InvalidDataException)
                {
                    MessageBox.Show(this, ex.Message,
                        "Could not load HUG configuration", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            // Validating before the dialog means the user is not asked for a path when the
            // configuration cannot be exported. SaveConfigurationFile reads the grid again on its
            // own.
            if (!ReadConfiguration(true, out _, out string error))
            {
                MessageBox.Show(this, error, "Invalid HUG configuration",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "JSON configuration (*.json)|*.json";
                dialog.FileName = "avi50cfg.json";
                dialog.DefaultExt = "json";
                dialog.AddExtension = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                try { SaveConfigurationFile(dialog.FileName); }
                catch (Exception ex) when (ex is IOException
                    || ex is UnauthorizedAccessException)
                {
                    MessageBox.Show(this, ex.Message,
                        "Could not save HUG configuration", MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Without this, a checkbox click stays uncommitted until the cell loses focus, and
        /// ReadConfiguration would see the old value.
        /// </summary>
        private void FileTable_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commit immediately so the checkbox value is already in the backing cell
            // when CellValueChanged and subsequent validation are raised.
            if (FileTable.IsCurrentCellDirty
                && FileTable.CurrentCell is DataGridViewCheckBoxCell)
                FileTable.CommitEdit(
                    DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Shared by ConfigName.TextChanged and FileTable_CellValueChanged, so both kinds of edit
        /// reach the same guarded notification.
        /// </summary>
        private void ConfigurationControlChanged(object sender, EventArgs e)
        {
            if (!applyingConfiguration)
                ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// CellValueChanged is broader than checkbox state and catches paste/keyboard
        /// edits. Its row index distinguishes header changes (-1) from table-row changes.
        /// </summary>
        private void FileTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                ConfigurationControlChanged(sender, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid's designed size and HelpLabel's location are overwritten at run time by
        /// FitTableToRows. The hexDec click handler is attached in the constructor. CanIdColumn's
        /// 10-character limit fits "0x1FFFFFFF" exactly. The column Name values must match the
        /// string keys used in Cells[...] elsewhere in the control.
        /// </summary>
        private void InitializeComponent()
        {
            TitleLabel = new Label();
            VersionLabel = new Label();
            ConfigName = new TextBox();
            FileTable = new DataGridView();
            SlotColumn = new DataGridViewTextBoxColumn();
            EnabledColumn = new DataGridViewCheckBoxColumn();
            FilenameColumn = new DataGridViewTextBoxColumn();
            CanIdColumn = new DataGridViewTextBoxColumn();
            HelpLabel = new Label();
            ExportButton = new Button();
            LoadButton = new Button();
            hexDec = new Button();
            ((ISupportInitialize)FileTable).BeginInit();
            SuspendLayout();
            //
            // TitleLabel
            //
            TitleLabel.AutoSize = true;
            TitleLabel.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            TitleLabel.Location = new Point(12, 10);
            TitleLabel.Name = "TitleLabel";
            TitleLabel.Size = new Size(216, 20);
            TitleLabel.TabIndex = 0;
            TitleLabel.Text = "HUG 5.0 — CAN file mapping";
            //
            // VersionLabel
            //
            VersionLabel.AutoSize = true;
            VersionLabel.Location = new Point(12, 40);
            VersionLabel.Name = "VersionLabel";
            VersionLabel.Size = new Size(101, 13);
            VersionLabel.TabIndex = 1;
            VersionLabel.Text = "Configuration name:";
            //
            // ConfigName
            //
            ConfigName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            ConfigName.Location = new Point(116, 36);
            ConfigName.MaxLength = 63;
            ConfigName.Name = "ConfigName";
            ConfigName.Size = new Size(124, 20);
            ConfigName.TabIndex = 0;
            ConfigName.TextChanged += ConfigurationControlChanged;
            //
            // FileTable
            //
            FileTable.AllowUserToAddRows = false;
            FileTable.AllowUserToDeleteRows = false;
            FileTable.AllowUserToResizeRows = false;
            FileTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            FileTable.BackgroundColor = SystemColors.Window;
            FileTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            FileTable.Columns.AddRange(new DataGridViewColumn[]
            {
                SlotColumn, EnabledColumn, FilenameColumn, CanIdColumn
            });
            FileTable.Location = new Point(12, 66);
            FileTable.Name = "FileTable";
            FileTable.RowHeadersVisible = false;
            FileTable.RowTemplate.Height = 20;
            FileTable.Size = new Size(426, 265);
            FileTable.TabIndex = 3;
            FileTable.CellValueChanged += FileTable_CellValueChanged;
            FileTable.CurrentCellDirtyStateChanged += FileTable_CurrentCellDirtyStateChanged;
            //
            // SlotColumn
            //
            SlotColumn.HeaderText = "#";
            SlotColumn.Name = "SlotColumn";
            SlotColumn.ReadOnly = true;
            SlotColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            SlotColumn.Width = 30;
            //
            // EnabledColumn
            //
            EnabledColumn.HeaderText = "Enabled";
            EnabledColumn.Name = "EnabledColumn";
            EnabledColumn.Width = 55;
            //
            // FilenameColumn
            //
            FilenameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            FilenameColumn.HeaderText = "Filename pattern";
            FilenameColumn.MaxInputLength = 48;
            FilenameColumn.Name = "FilenameColumn";
            FilenameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            FilenameColumn.ToolTipText = "YYYY/YY: year; MM: month; DD: day; HH: hour (24h); mm: minute. Example: YYMM_pf1; #1–#12: use the file of that row. Case-sensitive; .csv is added automatically.";
            //
            // CanIdColumn
            //
            CanIdColumn.HeaderText = "CAN ID (dec / 0x)";
            CanIdColumn.MaxInputLength = 10;
            CanIdColumn.Name = "CanIdColumn";
            CanIdColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            CanIdColumn.Width = 120;
            //
            // HelpLabel
            //
            HelpLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            HelpLabel.Location = new Point(12, 335);
            HelpLabel.Name = "HelpLabel";
            HelpLabel.Size = new Size(426, 13);
            HelpLabel.TabIndex = 4;
            HelpLabel.Text = "Files: <pattern>.csv | Copy avi50cfg.json to USB root.";
            HelpLabel.TextAlign = ContentAlignment.MiddleRight;
            //
            // ExportButton
            //
            ExportButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            ExportButton.Location = new Point(248, 33);
            ExportButton.Name = "ExportButton";
            ExportButton.Size = new Size(60, 25);
            ExportButton.TabIndex = 1;
            ExportButton.Text = "Save";
            ExportButton.UseVisualStyleBackColor = true;
            ExportButton.Click += ExportButton_Click;
            //
            // LoadButton
            //
            LoadButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            LoadButton.Location = new Point(313, 33);
            LoadButton.Name = "LoadButton";
            LoadButton.Size = new Size(60, 25);
            LoadButton.TabIndex = 2;
            LoadButton.Text = "Load";
            LoadButton.UseVisualStyleBackColor = true;
            LoadButton.Click += LoadButton_Click;
            //
            // hexDec
            //
            hexDec.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            hexDec.Location = new Point(379, 33);
            hexDec.Name = "hexDec";
            hexDec.Size = new Size(60, 25);
            hexDec.TabIndex = 5;
            hexDec.Text = "Dec/Hex";
            hexDec.UseVisualStyleBackColor = true;
            //
            // Panel_HUG
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(hexDec);
            Controls.Add(TitleLabel);
            Controls.Add(VersionLabel);
            Controls.Add(ConfigName);
            Controls.Add(FileTable);
            Controls.Add(HelpLabel);
            Controls.Add(ExportButton);
            Controls.Add(LoadButton);
            Name = "Panel_HUG";
            Size = new Size(450, 348);
            ((ISupportInitialize)FileTable).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
