/*
 * The serial ports the logger may sit on, and the clean-up of disconnected port devices. Discovery
 * probes the present ports (on Windows the ports of the logger's USB-UART bridge, vendor ID 10C4,
 * with ports already seen with a logger first). Ports where a logger answered are remembered in a
 * small file, so that their device entries can be removed once disconnected. Windows keeps such
 * entries and removes them with its pnputil tool, which this class runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace CyteTo
{
    internal static class LoggerComPortCleanup
    {
        private const string BridgeVendorId = "VID_10C4";
        private static readonly object _rememberedSync = new object();
        private static readonly string RememberedPortsPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyteTo", "logger-ports.txt");

        internal sealed class Port
        {
            public Port(string portName, string instanceId)
            {
                PortName = portName;
                InstanceId = instanceId;
            }

            public string PortName { get; }
            public string InstanceId { get; }
        }

        /// <summary>
        /// The ports to probe, remembered logger ports first. Windows lists the bridge's ports
        /// with their device instance IDs; elsewhere every serial port is listed under its own
        /// name, USB ports first.
        /// </summary>
        public static Port[] GetPresentPorts()
        {
            var ports = new List<Port>();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Name, PNPDeviceID FROM Win32_PnPEntity WHERE ClassGuid='{4d36e978-e325-11ce-bfc1-08002be10318}'");
                foreach (ManagementBaseObject device in searcher.Get())
                {
                    string instanceId = device["PNPDeviceID"] as string ?? string.Empty;
                    Match comPortMatch = Regex.Match(device["Name"] as string ?? string.Empty, @"\((COM\d+)\)");
                    if (comPortMatch.Success && instanceId.IndexOf(BridgeVendorId, StringComparison.OrdinalIgnoreCase) >= 0)
                        ports.Add(new Port(comPortMatch.Groups[1].Value, instanceId));
                }
            }
            else
            {
                foreach (string name in SerialPort.GetPortNames().Distinct()
                    .OrderBy(n => n.StartsWith("/dev/ttyS", StringComparison.Ordinal) ? 1 : 0).ThenBy(n => n, StringComparer.Ordinal))
                    ports.Add(new Port(name, name));
            }
            HashSet<string> remembered = ReadRememberedInstanceIds();
            return ports.OrderBy(p => remembered.Contains(p.InstanceId) ? 0 : 1).ToArray();
        }

        /// <summary>
        /// Records that a logger answered on this port. Runs on the serial worker, so it never
        /// throws.
        /// </summary>
        public static void Remember(string instanceId, string portName)
        {
            try
            {
                lock (_rememberedSync)
                {
                    if (ReadRememberedInstanceIds().Contains(instanceId))
                        return;
                    Directory.CreateDirectory(Path.GetDirectoryName(RememberedPortsPath)!);
                    File.AppendAllText(RememberedPortsPath, instanceId + "\t" + portName + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Removes the disconnected port devices that were remembered as loggers.
        /// </summary>
        public static string RemoveDisconnectedLoggerPorts()
        {
            HashSet<string> remembered = ReadRememberedInstanceIds();
            return RemoveDisconnectedPorts(id => remembered.Contains(id));
        }

        /// <summary>
        /// Removes every disconnected port device of the USB-UART bridge's vendor.
        /// </summary>
        public static string RemoveAllDisconnectedBridgePorts()
        {
            return RemoveDisconnectedPorts(id => id.IndexOf(BridgeVendorId, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string RemoveDisconnectedPorts(Func<string, bool> select)
        {
            // Only devices that pnputil lists as disconnected are candidates, so a present port
            // is never removed.
            string listing = RunPnpUtil("/enum-devices /disconnected /class Ports", out int listExitCode);
            if (listExitCode != 0)
                return "Could not list the disconnected ports: " + listing.Trim();
            var failures = new List<string>();
            int removed = 0;
            foreach (Match match in Regex.Matches(listing, @"^\s*Instance ID:\s*(.+?)\s*$", RegexOptions.Multiline))
            {
                string instanceId = match.Groups[1].Value;
                if (!select(instanceId))
                    continue;
                string output = RunPnpUtil("/remove-device \"" + instanceId + "\"", out int exitCode);
                if (exitCode == 0)
                    removed++;
                else
                    failures.Add(instanceId + ": " + output.Trim());
            }
            string result = removed + " disconnected port" + (removed == 1 ? "" : "s") + " removed.";
            return failures.Count == 0 ? result : result + " Not removed: " + string.Join("; ", failures);
        }

        private static string RunPnpUtil(string arguments, out int exitCode)
        {
            var start = new ProcessStartInfo("pnputil", arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using Process process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            exitCode = process.ExitCode;
            return output;
        }

        private static HashSet<string> ReadRememberedInstanceIds()
        {
            var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (File.Exists(RememberedPortsPath))
                    foreach (string line in File.ReadAllLines(RememberedPortsPath))
                        if (line.Length > 0)
                            ids.Add(line.Split('\t')[0]);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
            return ids;
        }
    }
}
