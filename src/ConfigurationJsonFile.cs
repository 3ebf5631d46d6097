/*
 * Reads and writes configuration files in the form the logger's USB import takes: the settings
 * object wrapped as {"cfgWriteAvi": ...}, indented UTF-8 without a byte order mark.
 */
using System.IO;
using System.Text;
using System.Text.Json;

namespace CyteTo
{
    internal static class ConfigurationJsonFile
    {
        public static string Serialize(object root)
        {
            return JsonSerializer.Serialize(new { cfgWriteAvi = root },
                new JsonSerializerOptions { WriteIndented = true });
        }

        public static void Write(string path, string json)
        {
            File.WriteAllText(path, json, new UTF8Encoding(false));
        }

        /// <summary>
        /// Parses the file after checking its size; the caller disposes the document.
        /// </summary>
        public static JsonDocument Read(string path, int maxBytes)
        {
            if (new FileInfo(path).Length > maxBytes)
                throw new InvalidDataException(
                    "The configuration file exceeds " + (maxBytes / 1024) + " KiB.");
            return JsonDocument.Parse(File.ReadAllBytes(path));
        }
    }
}
