using System;
using System.Net.Http;
using System.Threading.Tasks;



namespace CyteTo
{
    // ------------------------------------------------------------
    // UpdateChecker
    // ------------------------------------------------------------
    // Minimal version helper that reads the latest published application
    // version from a plain-text VERSION file and compares it against the running
    // application's version string. Because the app uses a standard .NET version
    // (major.minor[.build[.revision]]), any dot-separated format is supported
    // as long as it can be parsed with System.Version.
    //
    // The VERSION file must contain a single line with the new version string,
    // e.g.:
    //     1.0.1
    // ------------------------------------------------------------
    public class UpdateChecker
    {
        // The appSettings entry UpdateVersionUrl in the program's .config file overrides the
        // published address.
        private static readonly string versionUrl = System.Configuration.ConfigurationManager.AppSettings["UpdateVersionUrl"]
            ?? "https://downloads.example/files/50_PC_App/50_PC_Companion_version.txt";

        // ------------------------------------------------------------
        // CheckForUpdateAsync
        // ------------------------------------------------------------
        // Downloads the latest published version string from the remote
        // VERSION file and compares it to the local app version. The result
        // is written to the console:
        // newer version online -> "Ein Update ist verfügbar! Neueste Version"
        // otherwise            -> "Du hast bereits die neueste Version."
        // Returns the normalized online version, or null on error.
        // ------------------------------------------------------------
        public static async Task<string> CheckForUpdateAsync(string currentVersion)
        {
            try
            {
                // download the file from remote:
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
                using (HttpClient client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(15);
                    client.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
                    {
                        NoCache = true,
                        NoStore = true
                    };

                    string latestVersion = await client.GetStringAsync(versionUrl);
                    latestVersion = latestVersion.Trim();

                    Version onlineVersion;
                    if (!Version.TryParse(latestVersion, out onlineVersion))
                    {
                        Console.WriteLine("Ungültige Online-Version: " + latestVersion);
                        return null;
                    }

                    latestVersion = onlineVersion.ToString();

                    // check for updates:
                    if (IsNewerVersion(latestVersion, currentVersion))
                        Console.WriteLine("Ein Update ist verfügbar! Neueste Version: " + latestVersion);
                    else
                        Console.WriteLine("Du hast bereits die neueste Version.");

                    return latestVersion;
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine("Fehler beim Abrufen der Versionsdatei: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Ein unerwarteter Fehler ist aufgetreten: " + e.Message);
            }

            return null; // return null in case an error was encountered
        }

        // ------------------------------------------------------------
        // IsNewerVersion
        // ------------------------------------------------------------
        // Compares two version strings using System.Version semantics.
        // Any dot-separated format such as "1.0.0.40" is supported
        // as long as it can be parsed by Version.TryParse.
        // ------------------------------------------------------------
        public static bool IsNewerVersion(string latestVersion, string currentVersion)
        {
            if (!Version.TryParse(latestVersion, out Version latest) ||
                !Version.TryParse(currentVersion, out Version current))
                return false;

            return latest > current;
        }
    }
}
