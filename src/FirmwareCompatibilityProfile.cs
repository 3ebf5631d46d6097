using System;

namespace CyteTo
{
    /// <summary>
    /// Firmware version compatibility profile.
    /// </summary>
    internal sealed class FirmwareCompatibilityProfile
    {
        internal static readonly Version MinimumSupportedVersion = new Version(1, 1, 14, 0);
        private static readonly Version Firmware106 = new Version(1, 0, 6, 0);

        internal readonly string Version;
        internal readonly bool UsesFirmware106Configuration;

        private FirmwareCompatibilityProfile(string version, bool usesFirmware106Configuration)
        {
            Version = version;
            UsesFirmware106Configuration = usesFirmware106Configuration;
        }

        internal static FirmwareCompatibilityProfile Find(string text)
        {
            if (!System.Version.TryParse(text, out System.Version rawVersion))
                return null;

            System.Version parsed = new System.Version(
                rawVersion.Major,
                rawVersion.Minor,
                Math.Max(0, rawVersion.Build),
                Math.Max(0, rawVersion.Revision));

            bool isFirmware106 = parsed == Firmware106;
            if (!isFirmware106 && parsed < MinimumSupportedVersion)
                return null;

            // The profile's Version keeps the caller's text as given, for example "1.0.6", not the
            // padded 1.0.6.0.
            return new FirmwareCompatibilityProfile(text, isFirmware106);
        }
    }
}
