/*
 * Edits a twelve-row table of filename patterns and CAN IDs and converts it to and from a JSON
 * configuration. ApplyConfiguration fills the grid from a validated HugSettings, ReadConfiguration
 * reads it back, and CreateUsbConfigurationJson adds optional folder, bitrate and termination
 * values for saving. CAN ID cells hold display text whose meaning depends on showHexCanIds, so
 * every read goes through TryParseDisplayedCanId and every write through FormatCanId. The
 * applyingConfiguration flag keeps programmatic updates from raising ConfigurationChanged, which
 * otherwise fires on each user edit and once after a load.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Text.Json;
namespace CyteTo
{
    public partial class Panel_HUG : UserControl
    {
        /// <summary>
        /// Raised after user edits to the name or any grid cell, and once after a successful file
        /// load; never during programmatic refills.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// While true, ConfigurationControlChanged swallows change notifications caused by the
        /// panel rewriting its own controls.
        /// </summary>
        private bool applyingConfiguration;
        /// <summary>
        /// Carried unchanged from the last applied configuration into every settings object read
        /// back from the grid.
        /// </summary>
        private uint legacyConfigVersion;
        /// <summary>
        /// Decides how ID cell text is both shown and parsed, so it may only change together with
        /// rewriting every ID cell, as SetIdDisplayMode does.
        /// </summary>
        private bool showHexCanIds;
        /// <summary>
        /// Fallback general settings used when no provider is set; a file load overwrites only the
        /// keys present in that file.
        /// </summary>
        private HugGeneralSettings generalConfiguration = new HugGeneralSettings();

        /// <summary>
        /// When set, its result replaces generalConfiguration in the exported JSON.
        /// </summary>
        public Func<HugGeneralSettings> GeneralConfigurationProvider { get; set; }
        /// <summary>
        /// Receives only the general values found in a loaded file; absent ones stay null.
        /// </summary>
        public Action<HugGeneralSettings> GeneralConfigurationLoaded { get; set; }

        public Panel_HUG()
        {
            InitializeComponent();
            // A broken user settings file falls back to decimal display instead of failing
            // construction.
            try { showHexCanIds = Properties.Settings.Default.HugCanIdHex; }
            catch (ConfigurationErrorsException) { showHexCanIds = false; }
            UpdateIdColumnHeader();
            hexDec.Click += HexDec_Click;
            FileTable.CellEndEdit += FileTable_CellEndEdit;
            FileTable.HandleCreated += delegate { FitTableToRows(); };
            FileTable.ColumnHeadersHeightChanged += delegate { FitTableToRows(); };
            FileTable.RowHeightChanged += delegate { FitTableToRows(); };
            // Starts with the default settings so the grid always holds twelve rows, which
            // ReadConfiguration indexes directly; the defaults must pass Validate or construction
            // throws.
            ApplyConfiguration(new HugSettings());
        }

        private string FormatCanId(uint id)
        {
            // For example, 256 is shown as "0x100" in hex mode and as "256" in decimal mode.
            return showHexCanIds
                ? "0x" + id.ToString("X", CultureInfo.InvariantCulture)
                : id.ToString(CultureInfo.InvariantCulture);
        }

        private bool TryParseDisplayedCanId(string text, out uint id)
        {
            text = (text ?? "").Trim();
            // Text with an explicit 0x prefix is parsed by the shared parser in either mode, so a
            // pasted "0x1A" still works while decimal is shown.
            if (!showHexCanIds || text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return HugSettings.TryParseCanId(text, out id);
            // Hex mode without a prefix: "1A" gives 26, while "20000000" gives 536870912, one
            // above the 1FFFFFFF limit, and is rejected.
            return uint.TryParse(
                    text,
                    NumberStyles.AllowHexSpecifier,
                    CultureInfo.InvariantCulture,
                    out id) &&
                id <= 536870911u;
        }

        private void UpdateIdColumnHeader()
        {
            CanIdColumn.HeaderText = showHexCanIds ? "CAN ID (hex)" : "CAN ID (dec)";
        }

        private bool SetIdDisplayMode(bool hexadecimal)
        {
            // Commits a pending edit first so the cell being typed in is converted too.
            FileTable.EndEdit();
            // Every ID is parsed under the old mode before anything changes, so one bad row aborts
            // the switch with the grid untouched.
            uint?[] ids = new uint?[FileTable.Rows.Count];
            for (int r = 0; r < FileTable.Rows.Count; r++)
            {
                string text = Convert.ToString(FileTable.Rows[r].Cells["CanIdColumn"].Value);
                // Blank cells stay blank in the new mode.
                if (String.IsNullOrWhiteSpace(text)) continue;
                uint id;
                if (!TryParseDisplayedCanId(text, out id))
                {
                    MessageBox.Show(
                        this,
                        "Please correct the CAN ID in row " + (r + 1) +
                        " before changing the display.",
                        "Invalid CAN ID",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    return false;
                }
                ids[r] = id;
            }
            bool wasApplyingConfiguration = applyingConfiguration;
            // The IDs themselves do not change, so rewriting the cells must not report a
            // configuration change; the previous flag is restored rather than cleared in case a
            // refill is already in progress.
            applyingConfiguration = true;
            try
            {
                showHexCanIds = hexadecimal;
                UpdateIdColumnHeader();
                for (int r = 0; r < ids.Length; r++)
                    if (ids[r].HasValue)
                        FileTable.Rows[r].Cells["CanIdColumn"].Value =
                            FormatCanId(ids[r].Value);
            }
            finally { applyingConfiguration = wasApplyingConfiguration; }
            return true;
        }

        private void HexDec_Click(object sender, EventArgs e)
        {
            // The preference is saved only after every row converted; if saving fails, the display
            // stays switched for this session.
            if (!SetIdDisplayMode(!showHexCanIds))
                return;
            try
            {
                Properties.Settings.Default.HugCanIdHex = showHexCanIds;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex) when (ex is IOException
                || ex is UnauthorizedAccessException
                || ex is ConfigurationErrorsException)
            {
                MessageBox.Show(this, ex.Message, "Could not save display preference",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FileTable_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Only ID cells are normalised; the header row has index -1.
            if (e.RowIndex < 0 || e.ColumnIndex != CanIdColumn.Index) return;
            DataGridViewCell cell = FileTable.Rows[e.RowIndex].Cells[e.ColumnIndex];
            uint id;
            // Rewrites accepted text in canonical form, such as "ff" becoming "0xFF" in hex mode;
            // unparsable text is left as typed so ReadConfiguration can report its row.
            if (TryParseDisplayedCanId(Convert.ToString(cell.Value), out id))
                cell.Value = FormatCanId(id);
        }

        private void FitTableToRows()
        {
            // An empty grid has no rows to measure, so the layout is left alone.
            if (FileTable.Rows.Count == 0) return;
            int borders = FileTable.BorderStyle == BorderStyle.None ? 0 : 1 + 1;
            // Sizes the grid to show every row without scrolling, for example a 23-pixel header
            // plus twelve 20-pixel rows plus 2 border pixels gives 265.
            FileTable.Height =
                FileTable.ColumnHeadersHeight +
                FileTable.Rows.GetRowsHeight(DataGridViewElementStates.Visible) +
                borders;
            // The help line follows the grid and the control ends at its bottom, so the whole
            // panel shrinks or grows with the rows.
            HelpLabel.Top = FileTable.Bottom + 4;
            HelpLabel.Height = HelpLabel.Font.Height;
            Height = HelpLabel.Bottom;
        }

        // Export
        public bool TryGetConfiguration(out HugSettings settings, out string error)
        {
            // Reads all twelve rows, including those whose filename would be skipped on export.
            return ReadConfiguration(false, out settings, out error);
        }

        private bool ReadConfiguration(bool onlyValidFilenames,
            out HugSettings settings, out string error)
        {
            // Commits a pending edit so the value being typed is included.
            FileTable.EndEdit();
            settings = new HugSettings
            {
                config_version = legacyConfigVersion,
                config_name = ConfigName.Text
            };
            error = null;
            // Assumes exactly twelve rows, which ApplyConfiguration always creates.
            for (int i = 0; i < HugSettings.FileCount; i++)
            {
                DataGridViewRow row = FileTable.Rows[i];
                bool enabled = Convert.ToBoolean(row.Cells["EnabledColumn"].Value ?? false);
                string filename = Convert.ToString(row.Cells["FilenameColumn"].Value) ?? "";
                // On export, rows with an invalid filename are left out entirely even if enabled,
                // so settings.files may hold fewer than twelve entries.
                if (onlyValidFilenames && !HugSettings.IsValidFilename(filename))
                    continue;
                string idText = Convert.ToString(row.Cells["CanIdColumn"].Value) ?? "";
                // A disabled row with a blank ID is read as 0, while an enabled row with a blank
                // ID fails parsing below.
                if (String.IsNullOrWhiteSpace(idText) && !enabled) idText = "0";
                uint canId;
                if (!TryParseDisplayedCanId(idText, out canId))
                {
                    settings = null;
                    // The message matches the current display mode, since the same text means a
                    // different number in each mode.
                    error = "Row " + (i + 1) + (showHexCanIds ?
                        ": enter a hexadecimal CAN ID from 0 to 1FFFFFFF." :
                        ": enter a decimal CAN ID from 0 to 536870911 (or use a 0x prefix).");
                    return false;
                }
                // Entries are numbered from 1 to match the slot column.
                settings.files.Add(new HugFileSettings
                {
                    entry = i + 1,
                    enabled = enabled,
                    filename = filename,
                    can_id = canId
                });
            }
            // Row-level parsing succeeding does not end the checks; the whole settings object must
            // still pass Validate.
            return settings.Validate(out error);
        }

        public void ApplyConfiguration(HugSettings settings)
        {
            string error;
            // Invalid settings are rejected before any control changes, so a failed call leaves
            // the panel as it was.
            if (settings == null || !settings.Validate(out error))
                throw new ArgumentException("Invalid HUG configuration.", "settings");
            applyingConfiguration = true;
            try
            {
                legacyConfigVersion = settings.config_version;
                ConfigName.Text = settings.config_name;
                // The grid is rebuilt from scratch, one row per slot from 1 to 12, whatever number
                // of entries the settings carry.
                FileTable.Rows.Clear();
                for (int i = 0; i < HugSettings.FileCount; i++)
                {
                    HugFileSettings file = settings.GetRow(i + 1);
                    FileTable.Rows.Add(i + 1, file.enabled, file.filename, FormatCanId(file.can_id));
                }
                FitTableToRows();
            }
            finally { applyingConfiguration = false; }
        }

        public string CreateUsbConfigurationJson()
        {
            HugSettings settings;
            string error;
            // Throws when the rows are invalid, which ExportButton_Click catches as
            // InvalidOperationException.
            if (!ReadConfiguration(true, out settings, out error))
                throw new InvalidOperationException(error);

            HugGeneralSettings general = GeneralConfigurationProvider?.Invoke() ?? generalConfiguration;
            var root = new Dictionary<string, object>
            {
                { "global_fn", "HUG" },
                { "f1_mtd", 6 },
                { "customer", new
                    {
                        type = "HUG",
                        version = 3,
                        settings = settings
                    }
                }
            };
            // Optional keys are written only when set, and termination is written as 1 or 0.
            if (general.FolderName != null) root["folder_name"] = general.FolderName;
            if (general.Can1Bitrate.HasValue) root["twai_speed"] = general.Can1Bitrate.Value;
            if (general.Can1Termination.HasValue)
                root["can_int_term"] = general.Can1Termination.Value ? 1 : 0;
            return ConfigurationJsonFile.Serialize(root);
        }

        public void SaveConfigurationFile(string path)
        {
            ConfigurationJsonFile.Write(path, CreateUsbConfigurationJson());
        }

        // Import
        public void LoadConfigurationFile(string path)
        {
            using (JsonDocument document = ConfigurationJsonFile.Read(path, 32768))
            {
                JsonElement root = document.RootElement;
                JsonElement wrapper, customer, type, version, customerSettings, files;
                // The conditions short-circuit in order, so each property is read only after its
                // kind has been checked; schemas 1, 2 and 3 are accepted, config_version must fit
                // a uint, and at most twelve file entries are allowed.
                if (root.ValueKind != JsonValueKind.Object
                    || !root.TryGetProperty("cfgWriteAvi", out wrapper)
                    || wrapper.ValueKind != JsonValueKind.Object
                    || !wrapper.TryGetProperty("customer", out customer)
                    || customer.ValueKind != JsonValueKind.Object
                    || !customer.TryGetProperty("type", out type)
                    || type.ValueKind != JsonValueKind.String
                    || type.GetString() != "HUG"
                    || !customer.TryGetProperty("version", out version)
                    || version.ValueKind != JsonValueKind.Number
                    || !version.TryGetInt32(out int schema)
                    || (schema != 1 && schema != 2 && schema != 3)
                    || !customer.TryGetProperty("settings", out customerSettings)
                    || customerSettings.ValueKind != JsonValueKind.Object
                    || !customerSettings.TryGetProperty("config_version", out JsonElement configVersion)
                    || configVersion.ValueKind != JsonValueKind.Number
                    || !configVersion.TryGetUInt32(out uint _)
                    || !customerSettings.TryGetProperty("files", out files)
                    || files.ValueKind != JsonValueKind.Array
                    || files.GetArrayLength() > HugSettings.FileCount)
                    throw new InvalidDataException(
                        "Expected a HUG JSON configuration with schema version 1, 2 or 3.");
                // Every file entry is type-checked here so FromJson only sees entries with a
                // boolean enabled, a string filename and a uint can_id.
                foreach (JsonElement file in files.EnumerateArray())
                {
                    if (file.ValueKind != JsonValueKind.Object
                        || !file.TryGetProperty("enabled", out JsonElement _)
                        || (file.GetProperty("enabled").ValueKind != JsonValueKind.True
                            && file.GetProperty("enabled").ValueKind != JsonValueKind.False)
                        || !file.TryGetProperty("filename", out JsonElement filenameElement)
                        || filenameElement.ValueKind != JsonValueKind.String
                        || !file.TryGetProperty("can_id", out JsonElement _)
                        || file.GetProperty("can_id").ValueKind != JsonValueKind.Number
                        || !file.GetProperty("can_id").TryGetUInt32(out uint _))
                        throw new InvalidDataException(
                            "Each file entry needs enabled, filename and a numeric CAN ID.");
                }
                HugSettings loaded = HugSettings.FromJson(customerSettings, schema);
                string error;
                if (loaded == null || !loaded.Validate(out error))
                    throw new InvalidDataException("Invalid HUG file entries.");

                var general = new HugGeneralSettings();
                // The general values are read from the cfgWriteAvi object, next to customer, and
                // are all optional.
                if (wrapper.TryGetProperty("folder_name", out JsonElement folder))
                {
                    if (folder.ValueKind != JsonValueKind.String
                        || folder.GetString().Length > 63)
                        throw new InvalidDataException(
                            "Folder name must be text with at most 63 characters.");
                    general.FolderName = folder.GetString();
                }
                if (wrapper.TryGetProperty("twai_speed", out JsonElement speed))
                {
                    uint bitrate;
                    // Only the listed bitrates are accepted; any other number, or a non-number,
                    // rejects the whole file.
                    if (speed.ValueKind != JsonValueKind.Number
                        || !speed.TryGetUInt32(out bitrate)
                        || Array.IndexOf(new uint[] { 25000u, 50000u, 100000u, 125000u, 250000u, 500000u, 1000000u }, bitrate) < 0)
                        throw new InvalidDataException("Unsupported CAN-Bus(1) baud rate.");
                    general.Can1Bitrate = bitrate;
                }
                if (wrapper.TryGetProperty("can_int_term", out JsonElement termination))
                {
                    // Termination accepts a JSON boolean or the numbers 0 and 1, the form
                    // CreateUsbConfigurationJson writes.
                    if (termination.ValueKind == JsonValueKind.True
                        || termination.ValueKind == JsonValueKind.False)
                        general.Can1Termination = termination.GetBoolean();
                    else
                    {
                        int flag;
                        if (termination.ValueKind != JsonValueKind.Number
                            || !termination.TryGetInt32(out flag)
                            || (flag != 0 && flag != 1))
                            throw new InvalidDataException(
                                "CAN-Bus(1) termination must be 0, 1 or a boolean.");
                        general.Can1Termination = flag == 1;
                    }
                }

                // Applied only after every check has passed, so a rejected file leaves the grid
                // and general settings unchanged.
                ApplyConfiguration(loaded);
                // Keys missing from the file keep their previous values rather than being cleared.
                if (general.FolderName != null) generalConfiguration.FolderName = general.FolderName;
                if (general.Can1Bitrate.HasValue) generalConfiguration.Can1Bitrate = general.Can1Bitrate;
                if (general.Can1Termination.HasValue)
                    generalConfiguration.Can1Termination = general.Can1Termination;
                if (GeneralConfigurationLoaded != null) GeneralConfigurationLoaded(general);
            }
            // Raised here because ApplyConfiguration suppresses the per-control notifications
            // during the refill.
            if (ConfigurationChanged != null) ConfigurationChanged(this, EventArgs.Empty);
        }

        private void LoadButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "JSON configuration (*.json)|*.json";
                dialog.FileName = "avi50cfg.json";
                dialog.CheckFileExists = true;
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                // Only file, format and access errors are shown to the user; any other exception
                // propagates.
                try { LoadConfigurationFile(dialog.FileName); }
                catch (Exception ex) when (ex is IOException
                    || ex is InvalidDataException
                    || ex is UnauthorizedAccessException
                    || ex is JsonException)
                {
                    MessageBox.Show(this, ex.Message, "Could not load HUG configuration",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            HugSettings settings;
            string error;
            // Checked before the save dialog opens so the user is not asked for a path when rows
            // are invalid; SaveConfigurationFile reads the rows again.
            if (!ReadConfiguration(true, out settings, out error))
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
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                try { SaveConfigurationFile(dialog.FileName); }
                catch (Exception ex) when (ex is IOException
                    || ex is UnauthorizedAccessException
                    || ex is InvalidOperationException)
                {
                    MessageBox.Show(this, ex.Message, "Could not save HUG configuration",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void FileTable_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A checkbox click otherwise stays uncommitted until the cell loses focus, so
            // CellValueChanged and ConfigurationChanged would lag behind the tick.
            if (FileTable.IsCurrentCellDirty && FileTable.CurrentCell is DataGridViewCheckBoxCell)
                FileTable.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void ConfigurationControlChanged(object sender, EventArgs e)
        {
            if (!applyingConfiguration && ConfigurationChanged != null)
                ConfigurationChanged(this, EventArgs.Empty);
        }

        private void FileTable_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cell changes have row index -1 and are ignored.
            if (e.RowIndex >= 0) ConfigurationControlChanged(sender, EventArgs.Empty);
        }
    }
}
