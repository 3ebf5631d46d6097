/*
 * Finds, opens and watches the logger's serial connection, and runs the configuration reset flows
 * that rely on it. A long-running worker probes each present port in turn. For each one it drains
 * pending output, sends a ping and waits for a line naming the firmware; only then does
 * ConfirmSerialConnection mark the port usable. Once a port is active, the same worker polls it.
 * It splits incoming text into protocol messages, which are queued for the UI thread, and complete
 * debug lines, and it sends whatever outgoing text was left in COMoutString. The active connection
 * lives in _serialPort and is only swapped under _serialLifecycleSync. A port that is closing
 * blocks new probes until its cleanup has finished and a 500 ms cooldown has passed. Every
 * disconnect path ends in CompleteSerialDisconnect, which cancels pending operations and clears
 * all buffers, while timer1_Tick enforces the deadlines of reset and save operations.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Starts the default-settings reset by storing the defaults JSON as the last config write,
        /// clearing the retry count, setting the pending flag and arming a 10 second deadline.
        /// CheckDwoMaintenanceResetTimeout reads that deadline on each timer1_Tick. All of this
        /// state is set before the write is queued, so it already describes the reset in progress
        /// once the command is on its way.
        /// </summary>
        private void StartDwoMaintenanceReset()
        {
            _lastConfigWriteJson = CreateDwoMaintenanceDefaultsJson();
            _configWriteRetryCount = 0;
            _dwoMaintenanceResetPending = true;
            _dwoMaintenanceResetDeadlineUtc = DateTime.UtcNow.AddSeconds(10);

            // Marks the cached configuration as no longer valid, because the device's settings are
            // about to change.
            ConfigReadisValid = false;
            PanelDWO.SetDefaultSettingsResetBusy(true);
            COMstatus.UseVisualStyleBackColor = false;
            COMstatus.Text = "Configuring DWO default values...";
            COMstatus.BackColor = Color.Yellow;

            // QueueSerialWrite returns false when the firmware gate rejects the command, when the
            // port is not ready, or when the connection refuses the write. In every one of those
            // cases the pending state is rolled back and the same lost-connection warning is
            // shown.
            if (!QueueSerialWrite(_lastConfigWriteJson))
            {
                FinishDwoMaintenanceReset();
                _lastConfigWriteJson = string.Empty;
                MessageBox.Show(this, "The device connection was lost. No reset has been confirmed. Please reconnect the device.", "Maintenance", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            AppendDebug("ContiDWO maintenance: writing default settings" + Environment.NewLine);
        }

        /// <summary>
        /// Ends a pending reset and reports whether one was actually pending, so a second call
        /// returns false and changes nothing. The panel's busy state is cleared through SafeInvoke
        /// because this can run off the UI thread, for example from the disconnect path.
        /// </summary>
        private bool FinishDwoMaintenanceReset()
        {
            if (!_dwoMaintenanceResetPending)
                return false;

            _dwoMaintenanceResetPending = false;
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            SafeInvoke(this, () => PanelDWO?.SetDefaultSettingsResetBusy(false));
            return true;
        }

        /// <summary>
        /// Called on every timer1_Tick and does nothing until a reset is pending and its deadline
        /// has passed. For example, a reset started at time T is given up at the first tick at or
        /// after T + 10 s, and the user is warned that no save confirmation arrived.
        /// </summary>
        private void CheckDwoMaintenanceResetTimeout()
        {
            if (!_dwoMaintenanceResetPending || DateTime.UtcNow < _dwoMaintenanceResetDeadlineUtc)
                return;

            FinishDwoMaintenanceReset();
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            AppendDebug("ContiDWO maintenance: no save confirmation received" + Environment.NewLine);
            MessageBox.Show(this, "The device did not confirm that the default settings were saved. Please reconnect and check the configuration.", "Reset not confirmed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Sends the config reset command, then waits one second on the thread pool and requests a
        /// full configuration read. The delay gives the device time to apply its defaults before it
        /// is asked for them.
        /// </summary>
        private void ResetConfigurationToDefaults()
        {
            PanelConfiguration.SetResetConfigurationBusy(true);
            SafeInvoke(COMstatus, () =>
            {
                COMstatus.Text = "Resetting config...";
                COMstatus.BackColor = Color.Yellow;
            });

            // The command goes through SendJsonCommand, and the busy flag set above is only
            // cleared by the delayed task below.
            SendJsonCommand("{\"cfgCmdAvi\":{\"config_reset_defaults\":true}}");
            _ = Task.Run(async () =>
            {
                await Task.Delay(1000).ConfigureAwait(false);
                // Skips the re-read if the form started shutting down during the one-second wait.
                if (_isShuttingDown)
                    return;

                InvalidateConfigReadState();
                // Both timestamps are set to MinValue so that no earlier receive time or hold-off
                // deadline remains when the fresh read is requested.
                _lastSerialReceiveUtc = DateTime.MinValue;
                _configReadNotBeforeUtc = DateTime.MinValue;
                TryRequestFullConfigRead();
                PanelConfiguration.SetResetConfigurationBusy(false);
            });
        }
        /// <summary>
        /// Collects the top-level properties of a configuration object for a later restore, leaving
        /// out metadata properties and any "end" marker; the "end" check ignores case. Keys are
        /// compared ordinally, so names that differ only in case are kept apart, and if a name
        /// repeats, its later value wins. Each value is cloned so it stays valid after its
        /// JsonDocument is disposed. Example: {"a":1,"End":0,"b":2} gives the keys a and b, as long
        /// as neither is a metadata name. A non-object element makes EnumerateObject throw.
        /// </summary>
        private static Dictionary<string, JsonElement> ReadConfigurationRestoreValues(JsonElement configuration)
        {
            var values = new Dictionary<string, JsonElement>(StringComparer.Ordinal);
            foreach (JsonProperty property in configuration.EnumerateObject())
            {
                if (!IsConfigurationMetadataProperty(property.Name) && !string.Equals(property.Name, "end", StringComparison.OrdinalIgnoreCase))
                    values[property.Name] = property.Value.Clone();
            }
            return values;
        }

        /// <summary>
        /// Prepares for a full config read after the device has been hardware reset. It invalidates
        /// the read state and sets a not-before time of now plus _hardwareResetConfigReadDelay. It
        /// also discards pending outgoing text, partial input and queued messages, so nothing from
        /// before the reset gets parsed.
        /// </summary>
        private void ScheduleFullConfigReadAfterHardwareReset()
        {
            InvalidateConfigReadState();
            _lastSerialReceiveUtc = DateTime.MinValue;
            _configReadNotBeforeUtc = DateTime.UtcNow + _hardwareResetConfigReadDelay;
            COMoutString = "";
            COMinString = "";
            // Input fragments and the message queue each have their own lock, which the serial
            // worker also takes while it appends to them.
            lock (_serialInputSync)
                COMinStringCollect = "";
            lock (_receivedJsonSync)
                _receivedJsonMessages.Clear();

            SafeInvoke(COMstatus, () => COMstatus.Text = "Reading config...");
            SafeInvoke(COMstatus, () => COMstatus.BackColor = Color.Yellow);

            // The ESP restarts before JSON command handling is available.
            // Delay the full config read until the device can answer.
            _ = Task.Run(async () =>
            {
                await Task.Delay(_hardwareResetConfigReadDelay).ConfigureAwait(false);
                if (_isShuttingDown)
                    return;

                TryRequestFullConfigRead();
            });
        }

        /// <summary>
        /// Builds a new copy/paste/cut context menu on each right click, and each entry acts on the
        /// RootCA box of PanelMQTT. The menu is shown at e.Location, which is in the coordinates of
        /// the control that raised the event, but it is placed relative to RootCA.
        /// </summary>
        private void RootCA_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Kontextmenue erstellen
                var contextMenu = new ContextMenuStrip
                {
                    Items =
                {
                    new ToolStripMenuItem("Copyss", null, (s, ev) => { PanelMQTT.RootCA.Copy(); }),
                    new ToolStripMenuItem("Insert", null, (s, ev) => { PanelMQTT.RootCA.Paste(); }),
                    new ToolStripMenuItem("Cut", null, (s, ev) => { PanelMQTT.RootCA.Cut(); })
                }
                };

                contextMenu.Show(PanelMQTT.RootCA, e.Location);
            }
        }
        /// <summary>
        /// Passes the port name to the firmware update panel through SafeInvoke, so the serial
        /// worker can call this without touching the control directly.
        /// </summary>
        private void SetFirmwareSerialPortAsync(string portName)
        {
            SafeInvoke(PanelFWUpdate, () => PanelFWUpdate.SerialPortNumber = portName);
        }

        /// <summary>
        /// Appends one line to the serial log file for each event: a round-trip ("o") timestamp
        /// with its UTC offset, the managed thread id, the operation and, if given, the exception
        /// text on the lines that follow. The lock serializes writers inside this process, while
        /// the share flags let other processes keep reading, appending to or deleting the file.
        /// Every exception is swallowed, so logging can never break a serial operation.
        /// </summary>
        private static void LogSerialEvent(string operation, Exception? error = null)
        {
            try
            {
                string line = DateTimeOffset.Now.ToString("o", System.Globalization.CultureInfo.InvariantCulture) + " [thread " + Environment.CurrentManagedThreadId.ToString() + "] " + operation + (error == null ? string.Empty : Environment.NewLine + error) + Environment.NewLine;
                lock (_serialLogSync)
                {
                    // Creates the log directory on every call, so a folder deleted while the
                    // program runs is recreated.
                    Directory.CreateDirectory(Path.GetDirectoryName(SerialLogFilePath)!);
                    using FileStream stream = new FileStream(SerialLogFilePath, FileMode.Append, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete);
                    using StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
                    writer.Write(line);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads _serialPort once with Volatile.Read, so the null check and IsOpen apply to the
        /// same connection even if another thread replaces it at the same moment.
        /// </summary>
        private static bool IsSerialConnectionReady()
        { var port = Volatile.Read(ref _serialPort); return !_isShuttingDown && !_serialResetInProgress && COMportOKtoUse && port != null && port.IsOpen; }
        /// <summary>
        /// A new probe is allowed only when no earlier connection is still closing and the cooldown
        /// tick set by QueueSerialPortCleanup has passed.
        /// </summary>
        private static bool CanReconnectSerial()
        { return !_isShuttingDown && _serialClosingPorts.IsEmpty && DateTime.UtcNow.Ticks >= Interlocked.Read(ref _nextSerialConnectUtcTicks); }

        /// <summary>
        /// Disposes a connection at most once: TryAdd fails for a connection that is already
        /// closing, and a null argument is ignored. When its cleanup task finishes, the next
        /// connect time is set 500 ms ahead before the connection leaves the closing set. Because
        /// of that order, a reader who sees an empty set also sees the new cooldown. For example,
        /// if cleanup completes at T, CanReconnectSerial stays false until T + 500 ms.
        /// </summary>
        private static void QueueSerialPortCleanup(SerialPortConnection? connection)
        {
            if (connection == null || !_serialClosingPorts.TryAdd(connection, 0))
                return;

            connection.Dispose();
            _ = connection.CleanupCompleted.ContinueWith(task =>
            {
                Interlocked.Exchange(ref _nextSerialConnectUtcTicks, DateTime.UtcNow.AddMilliseconds(500).Ticks);
                _serialClosingPorts.TryRemove(connection, out _);
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// With no argument, this releases whatever connection is active. With a candidate
        /// argument, the active state is cleared only if that candidate really is the active
        /// connection.
        /// </summary>
        private static void ReleaseSerialPort(SerialPortConnection? expected = null)
        {
            lock (_serialLifecycleSync)
            {
                SerialPortConnection? current = Volatile.Read(ref _serialPort);
                if (expected != null && !ReferenceEquals(current, expected))
                {
                    // A replaced candidate may never become the active connection.
                    // Its cleanup must not clear or invalidate the new active port.
                    QueueSerialPortCleanup(expected);
                    return;
                }

                // The active connection is queued for cleanup before the field is cleared. Because
                // this happens inside the lifecycle lock, no new connection can be installed in
                // between.
                QueueSerialPortCleanup(current);
                Interlocked.Exchange(ref _serialPort, null);
                COMportOKtoUse = false;
            }
        }

        /// <summary>
        /// Creates the serial connection and installs it as the active connection before it is
        /// opened, and refuses if a connection already exists, a pause, update or reset is running,
        /// or cleanup is still pending. COMportOKtoUse stays false until ConfirmSerialConnection
        /// accepts this connection, so writes are refused until then.
        /// </summary>
        private SerialPortConnection CreateSerialConnection(string port)
        {
            lock (_serialLifecycleSync)
            {
                if (_pause || _firmwareUpdateInProgress || _serialResetInProgress || !CanReconnectSerial() || _serialPort != null)
                    throw new InvalidOperationException("Serial connection is paused or cleanup is pending.");

                // 115200 baud, 8 data bits, no parity, one stop bit and no handshake, with DTR and
                // RTS asserted. Reads and writes time out after 500 ms.
                var device = new SerialPortDevice(new System.IO.Ports.SerialPort(port, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One)
                {
                    Handshake = System.IO.Ports.Handshake.None,
                    DtrEnable = true,
                    RtsEnable = true,
                    ReadTimeout = 500,
                    WriteTimeout = 500
                });

                var connection = new SerialPortConnection(device, HandleSerialFault, LogSerialEvent, 3000);
                Interlocked.Exchange(ref _serialPort, connection);
                LogSerialEvent(port + " opening");
                return connection;
            }
        }

        /// <summary>
        /// Fault callback handed to every connection. The faulty connection is always queued for
        /// cleanup, but the shared state is cleared and the disconnect completed only if it is
        /// still the active connection. A fault from an older candidate therefore leaves the
        /// current port alone.
        /// </summary>
        private void HandleSerialFault(SerialPortConnection connection, string operation, Exception error)
        {
            LogSerialEvent(connection.PortName + " " + operation, error);
            lock (_serialLifecycleSync)
            {
                QueueSerialPortCleanup(connection);
                if (!ReferenceEquals(Volatile.Read(ref _serialPort), connection))
                    return;

                Interlocked.Exchange(ref _serialPort, null);
                COMportOKtoUse = false;
            }

            // Runs outside the lifecycle lock, since CompleteSerialDisconnect posts UI work and
            // takes other locks.
            CompleteSerialDisconnect();
        }

        /// <summary>
        /// Accepts a candidate only if it is still the active connection, is open, and no shutdown,
        /// pause, firmware update or serial reset is under way. The check runs twice: once before
        /// the previous session's state is cleared and once after. The second check catches changes
        /// made while that work ran outside the lock, and only then is the port marked usable.
        /// </summary>
        private bool ConfirmSerialConnection(SerialPortConnection connection)
        {
            lock (_serialLifecycleSync)
            {
                if (!ReferenceEquals(Volatile.Read(ref _serialPort), connection) || !connection.IsOpen ||
                    _isShuttingDown || _pause || _firmwareUpdateInProgress || _serialResetInProgress)
                {
                    return false;
                }
            }

            // A new USB session can expose updated firmware on the same COM name.
            // Clear the previous session's compatibility/capability state before
            // any protocol work for the actual connected device.
            InvalidateConfigReadState();
            SafeInvoke(this, ResetChangeTrackingState);

            lock (_serialLifecycleSync)
            {
                if (!ReferenceEquals(Volatile.Read(ref _serialPort), connection) || !connection.IsOpen ||
                    _isShuttingDown || _pause || _firmwareUpdateInProgress || _serialResetInProgress)
                {
                    return false;
                }
                COMportOKtoUse = true;
                LogSerialEvent(connection.PortName + " connected");
                return true;
            }
        }

        /// <summary>
        /// The firmware gate runs first, so a command the connected firmware does not accept is
        /// refused even while the port is fine. The connection's own QueueWrite result is passed
        /// back as the final answer.
        /// </summary>
        private bool QueueSerialWrite(string text)
        {
            if (!FirmwareAllowsCommand(text))
                return false;
            var port = Volatile.Read(ref _serialPort);
            return !_isShuttingDown && !_firmwareUpdateInProgress && !_serialResetInProgress && COMportOKtoUse && port != null && port.QueueWrite(text);
        }
        /// <summary>
        /// Runs the discovery and read loop below on the worker that RunSerialWorker provides.
        /// </summary>
        public void SearchCOMports()
        { RunSerialWorker(SearchCOMportsCore, "COM discovery/read worker"); }

        /// <summary>
        /// Loops until shutdown, with a base step of about 10 ms. When no connection is active, it
        /// probes ports; once one is active, it polls it. COM_offline_timer counts polling steps
        /// that had no outgoing request. ListCOMActive records whether the last scan found any port
        /// at all.
        /// </summary>
        private void SearchCOMportsCore()
        {
            int COM_offline_timer = 0;
            bool ListCOMActive = false;
            DateTime lastStatusUpdateUtc = DateTime.MinValue;
            string? lastStatusText = null;
            bool lastManualPause = false;

            Console.WriteLine("start COM search");
            COMinString = "";
            COMportOKtoUse = false;
            while (true)
            {
                if (_isShuttingDown)
                    return;

                Thread.Sleep(10);

                // A serial reset and a firmware update both own the port, so the worker just idles
                // until they are done.
                if (_serialResetInProgress)
                {
                    Thread.Sleep(10);
                    continue;
                }

                // Firmware Update owns SerialPortNumber. Do not start a new probe while an update is running.
                // Long ESP32 flash reads could otherwise collide with a second serial worker write.
                if (_firmwareUpdateInProgress)
                {
                    Thread.Sleep(90);
                    continue;
                }

                // No active connection: either wait, show the pause state, or probe the present
                // ports one by one.
                if (_serialPort == null)
                {
                    if (!CanReconnectSerial())
                    {
                        Thread.Sleep(90);
                        continue;
                    }

                    if (_pause)
                    {
                        bool manualPause = _manualComPauseActive;
                        string statusText = manualPause ? "Paused" : PortAvifound;
                        Color statusBackColor = manualPause ? Color.MistyRose : Color.Yellow;
                        bool statusUseVisualStyleBackColor = !manualPause;
                        DateTime now = DateTime.UtcNow;
                        // While paused, the status is refreshed only when its text or the manual
                        // flag changes, or once a second, to keep UI invocations low.
                        if (statusText != lastStatusText || manualPause != lastManualPause || now - lastStatusUpdateUtc >= TimeSpan.FromSeconds(1))
                        {
                            SetComStatusAsync(statusText, statusBackColor, statusUseVisualStyleBackColor);
                            if (PanelFWUpdate != null)
                            {
                                SetFirmwareSerialPortAsync(PortAvifound);
                            }
                            lastStatusUpdateUtc = now;
                            lastStatusText = statusText;
                            lastManualPause = manualPause;
                        }
                        Thread.Sleep(90);
                        continue;
                    }
                    lastStatusText = null;

                    // Sets the remembered port to COM0 before each scan; the status label shows
                    // this value if every probe fails.
                    PortAvifound = "COM0";

                    if (ListCOMports.InvokeRequired)
                    {
                        SafeInvoke(ListCOMports, () => ListCOMports.Text = "");
                    }

                    LoggerComPortCleanup.Port[] ports;
                    try { ports = LoggerComPortCleanup.GetPresentPorts(); }
                    catch (Exception ex) { Console.WriteLine("COM discovery failed: " + ex.Message); Thread.Sleep(250); continue; }
                    ListCOMActive = false;
                    foreach (var device in ports)
                    {
                        // Stops the scan as soon as shutdown, a closing port, a pause or an
                        // installed connection makes further probing wrong.
                        if (_isShuttingDown || !CanReconnectSerial() || _pause || Volatile.Read(ref _serialPort) != null)
                            break;

                        string port = device.PortName;
                        string instanceId = device.InstanceId;
                        ListCOMActive = true;

                        if (ListCOMports.InvokeRequired)
                        {
                            SafeInvoke(ListCOMports, () => ListCOMports.Text += "\r\n" + port + ": ");
                            Console.WriteLine(port); // Ausgabe des Ports in der Konsole
                        }

                        if (COMstatus.InvokeRequired)
                        {
                            SafeInvoke(COMstatus, () => COMstatus.Text = "Try: " + port);
                            SafeInvoke(COMstatus, () => COMstatus.BackColor = Color.Yellow);
                        }
                        else
                        {
                            COMstatus.Text = "Try: " + port;
                            COMstatus.BackColor = Color.Yellow;
                        }

                        SerialPortConnection? serialConnection = null;
                        try
                        {
                            // CreateSerialConnection throws when the gate is closed. That lands in
                            // the catch below, which releases the candidate and reports the port
                            // as in use.
                            serialConnection = CreateSerialConnection(port);
                            lock (_serialPortSync)
                            {
                                if (_isShuttingDown)
                                    break;

                                serialConnection.Open();
                                Console.WriteLine("Serielle Schnittstelle geöffnet");

                                if (serialConnection.IsOpen)
                                {
                                    // Pending ESP error lines can contain parentheses and brackets at any position.
                                    // Never parse that stream as JSON while it is being drained or searching for FW.
                                    var drainWatch = System.Diagnostics.Stopwatch.StartNew();
                                    try
                                    {
                                        // Discards whatever the device was already printing, for
                                        // up to 2 s or until the first read throws. Lines read
                                        // here are never parsed, only echoed to the debug view
                                        // when it is enabled.
                                        while (!_isShuttingDown && drainWatch.ElapsedMilliseconds < 2000)
                                        {
                                            string drained = serialConnection.ReadLine();
                                            _lastSerialReceiveUtc = DateTime.UtcNow;
                                            Console.WriteLine("Empfangen: " + drained);
                                            if (ShowESPDebug.Checked)
                                                AppendDebug(drained + Environment.NewLine);
                                        }
                                    }
                                    catch (Exception ex) { Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message); }

                                    // Starts COMinStringCollect empty right after the ping is
                                    // written, so the polling loop starts from a clean buffer once
                                    // this port is confirmed.
                                    serialConnection.Write("{\"sys\":{\"ping\":\"check\"}}");
                                    COMinStringCollect = "";

                                    System.Threading.Thread.Sleep(100);
                                    var pingWatch = System.Diagnostics.Stopwatch.StartNew();
                                    try
                                    {
                                        string readBack = "";
                                        // Waits up to 2 s for the ping reply. A read timeout ends
                                        // the wait early, and only a line containing both "reply"
                                        // and "FW" counts as a firmware answer.
                                        while (!_isShuttingDown && pingWatch.ElapsedMilliseconds < 2000)
                                        {
                                            try { readBack = serialConnection.ReadLine(); _lastSerialReceiveUtc = DateTime.UtcNow; if (ShowESPDebug.Checked && !string.IsNullOrEmpty(readBack)) AppendDebug(readBack + Environment.NewLine); }
                                            catch (TimeoutException) { break; }
                                            if (readBack.Contains("reply") && readBack.Contains("FW"))
                                                break;
                                        }
                                        // ConfirmSerialConnection runs only when the reply
                                        // matched, because of the short-circuit. Any other outcome
                                        // releases the candidate by reference, so the active state
                                        // is never cleared for a different connection.
                                        if (readBack.Contains("reply") && readBack.Contains("FW") && ConfirmSerialConnection(serialConnection))
                                        {
                                            // If no version can be read from the reply, a null
                                            // version is passed, and SetFirmwareCompatibility is
                                            // called with it.
                                            SetFirmwareCompatibility(Panel_FWUpdate.TryGetFirmwarePingVersion(readBack, out string? connectedDeviceVersion) ? connectedDeviceVersion : null);
                                            // Remove any stale identity from the previous session. The full read fills it.
                                            SafeInvoke(this, () => { PanelDevice.hardwareID.Text = "Not reported"; PanelDevice.DeviceName.Text = "Not read"; });
                                            // ESP-FW 2.2+ no longer answers cfg ID. It reports the hardware profile
                                            // in the normal buffer-info reply; opening DWO never reads it again.
                                            if (SupportsDeviceInformationRead(readBack))
                                                ScheduleDeviceInformationRefresh();
                                            // The port's instance id is remembered only when a
                                            // firmware version can be read from the reply.
                                            if (Panel_FWUpdate.TryGetFirmwarePingVersion(readBack, out _))
                                                LoggerComPortCleanup.Remember(instanceId, port);
                                            COM_offline_timer = 0;
                                            _continue = true;
                                            PortAvifound = port;
                                            SetFirmwareSerialPortAsync(PortAvifound);
                                            string detectedPort = PortAvifound;
                                            SafeInvoke(ListCOMports, () => ListCOMports.Text += "Lorsatec found");

                                            if (Panel_FWUpdate.TryGetFirmwarePingVersion(readBack, out string connectedVersion))
                                                WarnIfFirmwareIsNewer(connectedVersion);
                                            SafeInvoke(COMstatus, () =>
                                            {
                                                UpdateNavigationConnectionState(false);
                                                // Without a firmware profile, the legacy text is
                                                // shown. With a profile, the port name turns green
                                                // once the configuration is valid; until then, a
                                                // yellow reading message is shown.
                                                COMstatus.Text = _firmwareProfile == null ? LegacyConnectionStatusText : (ConfigReadisValid ? detectedPort : "Reading device configuration...");
                                                COMstatus.BackColor = ConfigReadisValid ? Color.Green : Color.Yellow;
                                            });

                                            Console.WriteLine(port); // Ausgabe des Ports in der Konsole
                                        }
                                        else
                                        {
                                            // No firmware reply, or the confirmation was refused:
                                            // drop this candidate and go on to the next port.
                                            COMportOKtoUse = false;
                                            ReleaseSerialPort(serialConnection);
                                            serialConnection = null;
                                        }
                                    }
                                    catch (TimeoutException)
                                    {
                                        Console.WriteLine("Fehler beim Lesen - no Lorsatec 5.0 ??");
                                        COMportOKtoUse = false;
                                        ReleaseSerialPort(serialConnection);
                                        serialConnection = null;
                                    }
                                    catch (Exception ex) { Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message); }

                                }

                            }
                            // A connection that was created but did not stay open is treated as in
                            // use by another program and released.
                            if (serialConnection != null && !serialConnection.IsOpen)
                            {
                                if (ListCOMports.InvokeRequired)
                                {
                                    SafeInvoke(ListCOMports, () => ListCOMports.Text += "in use");
                                    Console.WriteLine(port); // Ausgabe des Ports in der Konsole
                                }

                                if (COMstatus.InvokeRequired)
                                {
                                    SafeInvoke(COMstatus, () => COMstatus.Text = PortAvifound);
                                    SafeInvoke(COMstatus, () => COMstatus.BackColor = Color.Yellow);
                                    SetFirmwareSerialPortAsync(PortAvifound);
                                }
                                else
                                {
                                    COMstatus.Text = PortAvifound;
                                    COMstatus.BackColor = Color.Yellow;
                                    SetFirmwareSerialPortAsync(PortAvifound);
                                }

                                COM_offline_timer = 0;
                                _continue = true;
                                ListCOMActive = false;
                                ReleaseSerialPort(serialConnection);
                                serialConnection = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            LogSerialEvent(port + " discovery/handshake", ex);
                            SafeInvoke(ListCOMports, () => ListCOMports.Text += "in use");
                            Console.WriteLine(port); // Ausgabe des Ports in der Konsole

                            SafeInvoke(COMstatus, () => COMstatus.Text = PortAvifound);
                            SafeInvoke(COMstatus, () => COMstatus.BackColor = Color.Yellow);
                            SetFirmwareSerialPortAsync(PortAvifound);
                            COM_offline_timer = 0;
                            _continue = true;
                            ListCOMActive = false;
                            ReleaseSerialPort(serialConnection);
                            serialConnection = null;
                        }
                        // Stops at the first confirmed port, so the remaining ports are not
                        // opened.
                        if (COMportOKtoUse)
                            break;
                    }
                    // When no port was present, the usable flag is cleared, and a failed scan
                    // waits 250 ms before the next one.
                    if (!ListCOMActive)
                        COMportOKtoUse = false;
                    if (!COMportOKtoUse)
                        System.Threading.Thread.Sleep(250);
                }
                else
                {
                    // Connected branch. The IMU read state is captured before this step's input is
                    // handled and is passed to QueueImuAccelerationReadIfNeeded later in the step.
                    bool wasImuAccelerationReadActive = PanelIMU != null && PanelIMU.IsImuAccelerationReadActive;
                    QueueBufferInfoReadIfNeeded();
                    QueueCan1LossInfoReadIfNeeded();
                    QueueDeviceTimeReadIfNeeded();
                    QueueGpsGnssSystemStatusReadIfNeeded();

                    var serialPort = Volatile.Read(ref _serialPort);
                    lock (_serialPortSync)
                    {
                        try
                        {
                            // A connection that vanished or closed is handled as a disconnect, and
                            // the loop starts again from discovery.
                            if (serialPort == null || !serialPort.IsOpen)
                            {
                                HandleSerialDisconnect();
                                continue;
                            }

                            try
                            {
                                // Reads only when bytes are waiting, so an idle port costs no read
                                // timeout.
                                if (serialPort.BytesToRead > 0)
                                {
                                    string data = serialPort.ReadExisting();
                                    if (!string.IsNullOrEmpty(data))
                                    {
                                        _lastSerialReceiveUtc = DateTime.UtcNow;
                                        string cleanData = StripAnsiEscapeSequences(data);

                                        lock (_serialInputSync)
                                        {
                                            // Keeps the unparsed tail across reads, so a message
                                            // split over two reads is joined before extraction.
                                            COMinStringCollect += cleanData;

                                            // Newline, CRLF and unwrapped brace-balanced JSON are equivalent message boundaries.
                                            // Parsing occurs later on the UI thread, not in this serial worker.
                                            var received = ExtractAviProtocolMessages(COMinStringCollect, out string remaining);
                                            COMinStringCollect = remaining;
                                            // COMinString shows "JSON" when messages were
                                            // extracted. It is cleared when the buffer is empty or
                                            // holds no protocol prefix, and it is left unchanged
                                            // while a partial message is still pending.
                                            if (received.Count > 0)
                                            {
                                                COMinString = "JSON"; // keep the existing receive indicator independent of parsing on the UI thread
                                                lock (_receivedJsonSync)
                                                    foreach (string json in received) _receivedJsonMessages.Enqueue(json);
                                            }
                                            else if (string.IsNullOrEmpty(COMinStringCollect) || !COMinStringCollect.Contains(AviProtocolPrefix))
                                            {
                                                COMinString = string.Empty;
                                            }
                                        }

                                        // ESP_LOG can arrive without a newline (for example immediately before
                                        // restart). Never forward that as unterminated bytes into a read-only
                                        // multiline TextBox; flush only complete lines and keep a bounded fragment.
                                        lock (_serialDebugBuffer)
                                        {
                                            // The same cleaned text is also split into complete
                                            // lines for the debug view. Lines end at '\n' and have
                                            // a trailing '\r' trimmed, so "abc\r\nde" shows "abc"
                                            // and keeps "de" for the next read.
                                            _serialDebugBuffer.Append(cleanData);
                                            while (true)
                                            {
                                                string pending = _serialDebugBuffer.ToString();
                                                int lineEnd = pending.IndexOf('\n');
                                                if (lineEnd < 0) break;
                                                string line = pending.Substring(0, lineEnd).TrimEnd('\r');
                                                // Lines containing the "cora_mqtt_pass" key are
                                                // never shown.
                                                if (ShowESPDebug.Checked && !line.Contains("\"cora_mqtt_pass\""))
                                                    AppendDebug(FormatEspDebugLine(line) + Environment.NewLine);
                                                _serialDebugBuffer.Remove(0, lineEnd + 1);
                                            }
                                            // Caps a fragment that never ends by keeping only its
                                            // last MaxDebugOutputChars characters.
                                            if (_serialDebugBuffer.Length > MaxDebugOutputChars)
                                                _serialDebugBuffer.Remove(0, _serialDebugBuffer.Length - MaxDebugOutputChars);
                                        }
                                    }
                                }
                            }
                            catch (TimeoutException) { }

                            QueueImuAccelerationReadIfNeeded(wasImuAccelerationReadActive);
                            QueuePt100ReadIfNeeded();
                            QueueAnalogReadIfNeeded();

                            // Takes the pending outgoing text and clears it in one atomic step, so
                            // text set by another thread at the same moment is either sent now or
                            // kept for the next step, never lost or sent twice.
                            string requestText = Interlocked.Exchange(ref COMoutString, string.Empty);
                            if (!string.IsNullOrEmpty(requestText))
                            {
                                QueueSerialWrite(requestText);
                                COM_offline_timer = 0;
                                // After a send, the loop goes straight to its next step without
                                // counting an offline step.
                                continue;
                            }

                            COM_offline_timer++;
                        }
                        catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                        {
                            HandleSerialDisconnect();
                            Console.WriteLine("Serial connection lost: " + ex.Message);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Releases whatever connection is active and then runs the shared disconnect cleanup.
        /// </summary>
        private void HandleSerialDisconnect()
        {
            ReleaseSerialPort();
            CompleteSerialDisconnect();
        }

        /// <summary>
        /// Shared end of every disconnect. It drops the firmware identity, fails pending saves with
        /// a disconnect reason, and empties all input, output, message and debug buffers under
        /// their own locks. It also cancels restores and queued configuration saves, and marks the
        /// configuration read as invalid. The firmware panel is not told while an update or serial
        /// reset is running, since those operations own the port.
        /// </summary>
        private void CompleteSerialDisconnect()
        {
            _firmwareProfile = null;
            _deviceFirmwareVersion = string.Empty;
            CompleteNormalConfigurationWrite(false);
            LogSerialEvent("Disconnected; pending commands cancelled");
            ResetDeviceInformationRefresh();
            if (!_firmwareUpdateInProgress && !_serialResetInProgress)
                PanelFWUpdate?.NotifySerialDisconnected();
            CompletePt100CalibrationSave(false, "Disconnected before save confirmation.");
            CompleteImuCalibrationSave(false, "Disconnected before save confirmation.");
            SafeInvoke(this, () => PanelIMU?.SetCalibrationDisconnected());
            SafeInvoke(this, () => PanelPT100?.SetTemperatureUnavailable("Disconnected"));
            COMportOKtoUse = false;
            COMoutString = "";
            COMinString = "";
            lock (_serialInputSync)
                COMinStringCollect = "";
            lock (_receivedJsonSync)
                _receivedJsonMessages.Clear();
            lock (_serialDebugBuffer)
                _serialDebugBuffer.Clear();
            _lastSerialReceiveUtc = DateTime.MinValue;
            _lastConfigWriteJson = string.Empty;
            _configWriteRetryCount = 0;
            CancelConfigurationRestoreOperation();
            lock (_configurationSaveSync)
            {
                _configurationSavePending = false;
                _configurationSaveValues.Clear();
            }
            InvalidateConfigReadState();

            SetComStatusAsync("Disconnected", Color.Red, false);
        }
        /// <summary>
        /// Deadlines are checked first, on every tick, so they expire even while the window is
        /// being moved or resized. All other UI work after the early return is skipped until the
        /// move or resize ends.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            CheckNormalConfigurationWriteTimeout();
            UpdateNavigationConnectionState(false);
            CheckDwoMaintenanceResetTimeout();
            CheckResetDiagnosticsTimeout();
            CheckImuCalibrationTimeout();
            // The PT100 save deadline is checked inline. On expiry, the save fails with a retry
            // message and the config write state is cleared.
            if (_pt100CalibrationSavePending && DateTime.UtcNow >= _pt100CalibrationSaveDeadlineUtc)
            {
                CompletePt100CalibrationSave(false, "No save confirmation from ESP; try again.");
                _lastConfigWriteJson = string.Empty;
                _configWriteRetryCount = 0;
            }

            // Keep Win32 resizing modal messages unobstructed. UI updates
            // resume immediately after WM_EXITSIZEMOVE/WM_ENTERIDLE.
            if (_isWindowMoveOrResizeActive)
                return;

            FlushPendingDebugOutput();
            TryRequestDeviceInformationRefresh();
            // The debug log size is refreshed at most every 3 seconds, not on every tick.
            if (DateTime.UtcNow >= _nextDebugLogSizeUpdateUtc)
            {
                UpdateDebugLogSize();
                _nextDebugLogSizeUpdateUtc = DateTime.UtcNow.AddSeconds(3);
            }
            QueueUsbStickInfoReadIfNeeded();
            QueueUsbMscDiagnosticReadIfNeeded();
            QueueWiFiInfoReadIfNeeded();
            QueueInternetPingReadIfNeeded();
        }

        private void DebugOutput_MouseLeave(object sender, EventArgs e)
        {

        }

        private void DebugOutput_MouseEnter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Changes the status only while the manual pause is active. Otherwise the status is left
        /// as the serial worker last set it.
        /// </summary>
        private void UpdateComPauseAppearance()
        {
            if (COMstatus == null) return;

            if (_manualComPauseActive)
            {
                COMstatus.UseVisualStyleBackColor = false;
                COMstatus.BackColor = Color.MistyRose;
                COMstatus.Text = "Paused";
                return;
            }
        }

        private void Form1_MouseEnter(object sender, EventArgs e)
        {
            Console.WriteLine("Maus ist über dem Formular.");
            // Moving the pointer onto the form resumes probing, unless the user paused manually or
            // a firmware update is running.
            if (!_manualComPauseActive && !_firmwareUpdateInProgress)
            {
                _pause = false;
            }
        }

        private void Form1_MouseLeave(object sender, EventArgs e)
        {
            Console.WriteLine("Maus hat das Formular verlassen.");
            // Leaving the form pauses probing unless the user paused manually or StayAlive is
            // checked. The pause blocks new probes and confirmations, but the polling branch of an
            // active connection does not check it.
            if (!_manualComPauseActive && !StayAlive.Checked)
            {
                _pause = true;
                WaitUntilPause = 5;
            }
        }

        private void LEDbrtness_TextChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Runs the online version check on each tick of this timer, awaiting it on the UI thread.
        /// </summary>
        private async void timer2_Tick(object sender, EventArgs e)
        {
            await RunOnlineVersionCheckAsync();
        }

    }
}
