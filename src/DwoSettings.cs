/*
 * Plain settings objects for DWO and HUG configurations, filled from JSON by System.Text.Json.
 * HugSettings.FromJson first checks the schema version and deserializes. It then applies the rules
 * for older schemas: a version 1 filename check and prefix, and clearing row numbers so that list
 * order decides the rows. Last, it runs Validate. Validate, GetRow and IsValidFilename all depend
 * on ReferenceTarget to tell "#n" references apart from filename patterns. A row's number is its
 * entry value, or its list position plus one when entry is 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace CyteTo
{
    public sealed class DwoSettings
    {
        /// <summary>
        /// String properties start as "" rather than null, so a JSON document that omits a key
        /// still yields a non-null value.
        /// </summary>
        public string driver { get; set; } = "";
        public string vehicle_id { get; set; } = "";
        public string logger_id { get; set; } = "";
        public string driver_id { get; set; } = "";
        public string testplan { get; set; } = "";

        public uint g_limit_lateral_mg { get; set; }
        public uint g_limit_longitudinal_mg { get; set; }
        public uint speed_limit_kmh { get; set; }

        // Values the DWO page edits and validates beside the ones above. The defaults pass
        // Panel_DWO's validation, so a configuration without these keys still loads and writes.
        public uint wiper_detection_interval_s { get; set; } = 60;
        public float mount_angle_x_deg { get; set; }
        public float mount_angle_y_deg { get; set; }
        public float mount_angle_z_deg { get; set; }
        public DwoOrientation orientation_longitudinal { get; set; } = DwoOrientation.PlusX;
        public DwoOrientation orientation_lateral { get; set; } = DwoOrientation.PlusY;
        public string pt100_sensor_id { get; set; } = "";
        public string wiper_sensor_id { get; set; } = "";
    }

    /// <summary>
    /// General logger settings carried in a HUG configuration file; null means absent.
    /// </summary>
    public sealed class HugGeneralSettings
    {
        public string FolderName { get; set; }
        public uint? Can1Bitrate { get; set; }
        public bool? Can1Termination { get; set; }
    }

    /// <summary>
    /// An entry of 0 means the row number comes from the entry's position in HugSettings.files.
    /// </summary>
    public sealed class HugFileSettings
    {
        public int entry { get; set; }
        public string filename { get; set; } = "";
        public bool enabled { get; set; }
        public uint can_id { get; set; }
    }

    public sealed class HugSettings
    {
        /// <summary>
        /// FileCount limits both the row numbers and the reference targets "#1" to "#12".
        /// FilenameLength counts UTF-16 characters, not bytes.
        /// </summary>
        public const int FileCount = 12;
        public const int FilenameLength = 48;

        public string config_name { get; set; } = "";
        public uint config_version { get; set; }
        public List<HugFileSettings> files { get; set; } = new List<HugFileSettings>();

        public static HugSettings FromJson(JsonElement json, int schemaVersion)
        {
            if (schemaVersion != 1 && schemaVersion != 2 && schemaVersion != 3) {
                throw new InvalidDataException("Unsupported HUG schema version.");
            }
            // The default serializer options match keys case-sensitively. Missing keys keep the
            // property defaults, while an explicit "files": null arrives as null and is rejected
            // below.
            var settings = JsonSerializer.Deserialize<HugSettings>(json.GetRawText());
            if (settings == null || settings.files == null) {
                throw new InvalidDataException("Invalid HUG settings.");
            }
            // Only version 3 files carry row numbers. Duplicate numbers are left for Validate to
            // reject.
            if (schemaVersion == 3
                && settings.files.Exists(f => f == null || f.entry < 1 || f.entry > FileCount)) {
                throw new InvalidDataException("Each HUG entry needs a row number from 1 to 12.");
            }
            // Any name starting with "#" counts here, including invalid ones such as "#13"
            // (ReferenceTarget returns -1), so versions 1 and 2 reject them all.
            if (schemaVersion < 3
                && settings.files.Exists(f => f != null && ReferenceTarget(f.filename) != 0)) {
                throw new InvalidDataException("File references require HUG schema version 3.");
            }
            // Older schemas have no row numbers, so any value that was read is cleared and rows
            // follow list order.
            if (schemaVersion < 3) {
                foreach (var file in settings.files) {
                    if (file != null) {
                        file.entry = 0;
                    }
                }
            }

            // A version 1 filename may be at most 31 characters. A non-empty name gets "YYMM_" in
            // front, so "trip" becomes "YYMM_trip", and the longest possible result is 36
            // characters, within FilenameLength.
            if (schemaVersion == 1) {
                foreach (var file in settings.files) {
                    if (file == null || file.filename == null || file.filename.Length > 31) {
                        throw new InvalidDataException("Invalid legacy HUG filename.");
                    }
                    if (file.filename.Length > 0) {
                        file.filename = "YYMM_" + file.filename;
                    }
                }
            }

            if (!settings.Validate(out var error)) {
                throw new InvalidDataException(error);
            }
            return settings;
        }

        /// <summary>
        /// Trims the input and accepts an optional case-insensitive "0x" prefix for hex. Decimal
        /// input uses NumberStyles.None, so signs and inner spaces fail. "0x7FF" and "2047" both
        /// give 2047, while "0x" alone and "-1" fail, as does anything above the 29-bit limit
        /// 0x1fffffff.
        /// </summary>
        public static bool TryParseCanId(string value, out uint id)
        {
            value = (value ?? "").Trim();
            bool hex = value.StartsWith("0x", System.StringComparison.OrdinalIgnoreCase);
            if (hex) {
                value = value.Substring(2);
            }
            return uint.TryParse(value,
                hex ? System.Globalization.NumberStyles.AllowHexSpecifier
                    : System.Globalization.NumberStyles.None,
                System.Globalization.CultureInfo.InvariantCulture,
                out id) && id <= 0x1fffffff;
        }

        /// <summary>
        /// Returns 0 for null or a name without "#", 1 to 12 for an exact "#1" to "#12", and -1 for
        /// any other "#" name. For example, "#01" and "#13" both give -1.
        /// </summary>
        public static int ReferenceTarget(string name)
        {
            if (name == null || !name.StartsWith("#", System.StringComparison.Ordinal)) {
                return 0;
            }
            for (int i = 1; i <= FileCount; i++) {
                if (name == "#" + i.ToString(
                    System.Globalization.CultureInfo.InvariantCulture)) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches for the effective row number. When no entry matches, it returns a new disabled
        /// entry that is not added to the list, so a caller reading a missing row sees it as
        /// disabled.
        /// </summary>
        public HugFileSettings GetRow(int number)
        {
            for (int i = 0; i < files.Count; ++i) {
                int row = files[i].entry == 0 ? i + 1 : files[i].entry;
                if (row == number) {
                    return files[i];
                }
            }
            return new HugFileSettings {entry = number};
        }

        /// <summary>
        /// A valid reference passes at once. Otherwise the name needs 1 to 48 ASCII letters,
        /// digits, underscores or hyphens, so "YYMM_trip" passes and "trip.csv" fails.
        /// </summary>
        public static bool IsValidFilename(string name)
        {
            if (ReferenceTarget(name) > 0) {
                return true;
            }
            if (string.IsNullOrEmpty(name) || name.Length > FilenameLength) {
                return false;
            }
            foreach (char c in name) {
                if (!((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')
                    || c == '_' || c == '-')) {
                    return false;
                }
            }
            return true;
        }

        public bool Validate(out string error)
        {
            error = null;
            // The limit is in bytes, so a character such as "ä" uses two of the 63.
            if (config_name == null || System.Text.Encoding.UTF8.GetByteCount(config_name) > 63) {
                error = "Configuration name must fit in 63 UTF-8 bytes.";
                return false;
            }
            foreach (char c in config_name) {
                if (char.IsControl(c)) {
                    error = "Configuration name must not contain control characters.";
                    return false;
                }
            }
            if (files == null || files.Count > FileCount) {
                error = "At most 12 file entries are supported.";
                return false;
            }
            // Enabled rows need unique filenames and CAN IDs; disabled rows
            // are not checked for this.
            var names = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            var ids = new HashSet<uint>();
            var rows = new HashSet<int>();
            // Names are compared ignoring case, so "Trip" and "trip" clash. Reference names skip
            // the name check, so two rows may both point to "#1", but their CAN IDs must still
            // differ.
            for (int i = 0; i < files.Count; ++i) {
                var file = files[i];
                if (file == null || file.filename == null || file.filename.Length > FilenameLength
                    || file.can_id > 0x1fffffff) {
                    error = "Invalid entry in row " + (i + 1) + ".";
                    return false;
                }
                // Mixing implicit and explicit numbers can clash. For example, the second list
                // item with entry 0 is row 2 and collides with any entry that explicitly says 2.
                int row = file.entry == 0 ? i + 1 : file.entry;
                if (row < 1 || row > FileCount || !rows.Add(row)) {
                    error = "Invalid or duplicate row number.";
                    return false;
                }
                if (file.enabled) {
                    if (!IsValidFilename(file.filename)) {
                        error = "Row " + (i + 1)
                            + ": use a filename pattern or a reference #1 to #12.";
                        return false;
                    }
                    if ((ReferenceTarget(file.filename) == 0 && !names.Add(file.filename))
                        || !ids.Add(file.can_id)) {
                        error = "Row " + (i + 1)
                            + ": enabled filenames and CAN IDs must be unique.";
                        return false;
                    }
                }
            }
            // References are checked only after every row has passed the first loop, so no entry
            // here is null and every target row already exists or is missing for good.
            for (int i = 0; i < files.Count; ++i) {
                var source = files[i];
                int target = ReferenceTarget(source.filename);
                if (!source.enabled || target <= 0) {
                    continue;
                }
                int number = source.entry == 0 ? i + 1 : source.entry;
                var dest = GetRow(target);
                // Rejects a row pointing to itself, a target that is disabled or missing (GetRow's
                // placeholder is disabled), a target that is itself a reference (no chains such as
                // #2 to #3 to #4), and a target without a valid pattern.
                if (target == number || !dest.enabled || ReferenceTarget(dest.filename) != 0
                    || !IsValidFilename(dest.filename)) {
                    error = "Row " + number + ": reference must point to an enabled row "
                        + "with a filename pattern.";
                    return false;
                }
            }
            return true;
        }
    }
}
