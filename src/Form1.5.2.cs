/*
 * Finds the serial device among the PC's COM ports, keeps a read/write link to it, and lets the
 * user pause or reset that link. SearchCOMports runs as a long polling loop: while _serialPort is
 * null it checks each port's Win32_SerialPort description, opens matching ports and sends a JSON
 * ping, and once a port answers it switches to reading chunks, splitting out protocol messages and
 * debug lines, and writing queued output. The loop, HandleSerialDisconnect, the click handlers and
 * the mouse events share _serialPort (guarded by _serialPortSync), the input buffer
 * (_serialInputSync), the message queue (_receivedJsonSync) and the flags _pause,
 * _manualComPauseActive, _serialResetInProgress and _firmwareUpdatePanelActive. Static helpers
 * convert between display texts and the numeric values for file method, RS232 protocol, storage
 * format, GPS sample rate and aggregation delay.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;
using System.Management;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text.Json;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Blocks until _isShuttingDown is set, sleeping between passes, so it has to run on a
        /// worker thread; controls are updated through SafeInvoke or InvokeRequired checks. Each
        /// pass takes one of two branches: with no port it scans or waits out a pause, and with a
        /// port it does one read/parse/write cycle. The flags checked at the top of each pass let
        /// other threads stop it from touching the port.
        /// </summary>
        public void SearchCOMports()
        {
            // Declared outside the loop, so after a scan it holds the result for the last port
            // that was examined, and the check after the port loop depends on that.
            bool COMportFound = false;


            // These three values throttle the paused status display. It is only sent again when
            // the text changes, when the pause kind changes, or after at least one second has
            // passed.
            DateTime lastComStatusUpdateUtc = DateTime.MinValue;
            string lastDetectedCom = null;
            bool lastManualPause = false;

            Console.WriteLine("start COM search");
            COMinString = "";
            COMportOKtoUse = false;
            while (!_isShuttingDown)
            {
                // This sleep sets the polling rate of the connected branch to roughly one pass per
                // 10 ms plus the work done in that pass.
                Thread.Sleep(10);

                // Set by the pause click and the reset button while they discard and close the
                // port, so the loop keeps away from it until they finish.
                if (_serialResetInProgress)
                {
                    Thread.Sleep(10);
                    continue;
                }

                if (_firmwareUpdatePanelActive)
                {
                    lock (_serialPortSync)
                    {
                        // The flag is checked again inside the lock, so a panel that closed while
                        // this thread waited for the lock does not pause the link. The port is
                        // closed here but not nulled; on the next pass the connected branch sees
                        // it is not open and calls HandleSerialDisconnect.
                        if (_firmwareUpdatePanelActive)
                        {
                            _pause = true;
                            if (_serialPort != null)
                            {
                                _serialPort.Close();
                            }
                        }
                    }
                }

                if (_serialPort == null)
                { //seach COM port with Lorsatec

                    // While paused no ports are scanned. A manual pause shows "Paused" on
                    // MistyRose and passes false as the third argument. Any other pause shows the
                    // last found port name on yellow. With PortAvifound unchanged, the status is
                    // sent again about once per second.
                    if (_pause)
                    {
                        bool manualPause = _manualComPauseActive;
                        string pauseStatusText = manualPause ? "Paused" : PortAvifound;
                        Color pauseStatusColor = manualPause ? Color.MistyRose : Color.Yellow;
                        bool updateComStatus = !manualPause;
                        DateTime nowUtc = DateTime.UtcNow;
                        if (pauseStatusText != lastDetectedCom || manualPause != lastManualPause || nowUtc - lastComStatusUpdateUtc >= TimeSpan.FromSeconds(1))
                        {
                            SetComStatusAsync(pauseStatusText, pauseStatusColor, updateComStatus);
                            if (PanelFWUpdate != null)
                            {
                                SetFirmwareSerialPortAsync(PortAvifound);
                            }

                            lastComStatusUpdateUtc = nowUtc;
                            lastDetectedCom = pauseStatusText;
                            lastManualPause = manualPause;
                        }

                        // Together with the sleep at the top of the loop, each paused pass takes
                        // about 100 ms.
                        Thread.Sleep(90);
                        continue;
                    }

                    // Clearing this makes the first paused pass after a scan resend the status
                    // right away, because any text differs from null.
                    lastDetectedCom = null;

                    // Reset before every scan. It stays at this value unless a port answers the
                    // ping, and the "in use" paths show it in COMstatus.
                    PortAvifound = "COM0";

                    // The list is only cleared when called off the UI thread. On the UI thread
                    // this step is skipped.
                    if (ListCOMports.InvokeRequired)
                    {
                        SafeInvoke(ListCOMports, () =>
                        {
                            ListCOMports.Text = "";
                        });
                    }

                    string[] portNames = SerialPort.GetPortNames();
                    for (int p = 0; p < portNames.Length; p++)
                    {
                        string name = portNames[p];
                        // Backslashes and single quotes are escaped so the name can sit inside the
                        // quoted WQL literal below. A plain name such as COM3 passes through
                        // unchanged.
                        string escapedName = name.Replace("\\", "\\\\").Replace("'", "\\'");
                        using ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_SerialPort WHERE DeviceID = '{escapedName}'");
                        using ManagementObjectCollection searchResults = searcher.Get();
                        // Reset for each port. Only a Win32_SerialPort entry whose Description
                        // contains "Silicon" (case-sensitive) sets it. An error reading the
                        // property is swallowed and leaves it false, and a port with no WMI entry
                        // never matches.
                        COMportFound = false;
                        foreach (ManagementObject port in searchResults)
                        {
                            COMportFound = false;

                            try
                            {
                                if (string.Format("{0}", port["Description"]).Contains("Silicon"))
                                {
                                    COMportFound = true;
                                    break;
                                }
                                COMportFound = false;
                            }
                            catch
                            {
                            }
                        }

                        // Only ports whose description matched are opened and probed. All others
                        // are skipped without being touched.
                        if (COMportFound)
                        {
                            if (ListCOMports.InvokeRequired)
                            {
                                SafeInvoke(ListCOMports, () =>
                                {
                                    ListCOMports.Text = ListCOMports.Text + "\r\n" + name + ": ";
                                });
                                Console.WriteLine(name);
                            }

                            if (COMstatus.InvokeRequired)
                            {
                                SafeInvoke(COMstatus, () =>
                                {
                                    COMstatus.Text = "Try: " + name;
                                });
                                SafeInvoke(COMstatus, () =>
                                {
                                    COMstatus.BackColor = Color.Yellow;
                                });
                            }
                            else
                            {
                                COMstatus.Text = "Try: " + name;
                                COMstatus.BackColor = Color.Yellow;
                            }

                            // 115200 baud, 8N1, no handshake, DTR and RTS raised. The 500 ms
                            // timeouts bound each ReadLine and Write during the probe below.
                            _serialPort = new SerialPort
                            {
                                PortName = name,
                                BaudRate = 115200,
                                Parity = Parity.None,
                                DataBits = 8,
                                StopBits = StopBits.One,
                                Handshake = Handshake.None,
                                // Set the read/write timeouts
                                DtrEnable = true,
                                RtsEnable = true,
                                ReadTimeout = 500,
                                WriteTimeout = 500
                            };


                            //Open and read at the same port
                            try
                            {
                                // The lock is held for the whole probe, which can take about 4 s
                                // (two 2-second windows plus 100 ms). Other code that takes
                                // _serialPortSync, such as the reset button, waits for it to
                                // finish.
                                lock (_serialPortSync)
                                {
                                    _serialPort.Open();
                                    Console.WriteLine("Serielle Schnittstelle geöffnet");
                                    if (_serialPort.IsOpen)
                                    {
                                    // First window: reads and logs whatever lines the device
                                    // sends, for up to 2 s. A ReadLine that times out after 500 ms
                                    // throws, the catch below ends the window early, and the ping
                                    // is still sent.
                                    Stopwatch stopwatch = Stopwatch.StartNew();

                                    try
                                        {
                                        while (!_isShuttingDown && stopwatch.ElapsedMilliseconds < 2000)
                                        {
                                            string initialStatus = _serialPort.ReadLine();
                                            _lastSerialReceiveUtc = DateTime.UtcNow;
                                            Console.WriteLine("Empfangen: " + initialStatus);
                                            if (ShowESPDebug.Checked)
                                            {
                                                AppendDebug(initialStatus + System.Environment.NewLine);
                                            }

                                        }
                                    }
                                    catch (Exception ex)
                                        {
                                            Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message);
                                        }
                                        //Now search with ping on the right Port for Lorsatec 5.0
                                        _serialPort.Write("{\"sys\":{\"ping\":\"check\"}}");
                                        // After the ping is written, the message buffer is emptied
                                        // so the connected branch starts parsing from a clean
                                        // state.
                                        COMinStringCollect = "";

                                        // Gives the device 100 ms to answer before the first read
                                        // of the second window.
                                        Thread.Sleep(100);

                                        stopwatch.Restart();
                                        try
                                        {
                                            string response = "";
                                            // Lines without both "reply" and "FW" are logged and
                                            // skipped. A 500 ms silence raises TimeoutException,
                                            // which breaks out of the window. response keeps the
                                            // last line read, and the decision below rests on it.
                                            while (!_isShuttingDown && stopwatch.ElapsedMilliseconds < 2000)
                                            {
                                                try
                                                {
                                                    response = _serialPort.ReadLine();
                                                    _lastSerialReceiveUtc = DateTime.UtcNow;
                                                    if (ShowESPDebug.Checked && !string.IsNullOrEmpty(response))
                                                    {
                                                        AppendDebug(response + System.Environment.NewLine);
                                                    }

                                                    if (response.Contains("reply") && response.Contains("FW"))
                                                    {
                                                        break;
                                                    }
                                                }
                                                catch (TimeoutException)
                                                {
                                                    break;

                                                }


                                            }
                                            // The port is accepted only if that last line holds
                                            // both "reply" and "FW". _serialPort then stays open,
                                            // which sends the next pass into the connected branch.
                                            if (response.Contains("reply") && response.Contains("FW"))
                                            {//Lorsatec 5.0 found
                                                COMportOKtoUse = true;
                                                _continue = true;
                                                PortAvifound = name;
                                                SetFirmwareSerialPortAsync(PortAvifound);

                                                // The lambdas below use local copies, not the
                                                // PortAvifound field, so they show the values found
                                                // here.
                                                string detectedPort = PortAvifound;
                                                int fwIndex = response.IndexOf("FW", StringComparison.Ordinal);
                                                // Takes up to 8 characters starting at "FW" and
                                                // clips them at the end of the line. If "FW" starts
                                                // at index 20 of a 25-character line, Math.Min(8, 5)
                                                // gives 5 characters.
                                                string detectedFirmware = fwIndex >= 0 ? response.Substring(fwIndex, Math.Min(8, response.Length - fwIndex)) : string.Empty;

                                                SafeInvoke(ListCOMports, () =>
                                                {
                                                    ListCOMports.Text = ListCOMports.Text + "Lorsatec found";
                                                });

                                                SafeInvoke(PanelDevice.DeviceFW, () =>
                                                {
                                                    PanelDevice.DeviceFW.Text = detectedFirmware;
                                                });

                                                SafeInvoke(COMstatus, () =>
                                                {
                                                    COMstatus.Text = detectedPort;
                                                    COMstatus.BackColor = Color.Green;
                                                });

                                                Console.WriteLine(name);

                                            }
                                            else
                                            {//other device in use
                                                // A port that answered with something else is closed
                                                // and nulled, so the for loop goes on to the next
                                                // port.
                                                COMportOKtoUse = false;
                                                _serialPort.Close();
                                                _serialPort = null;
                                            }
                                        }
                                        catch (TimeoutException)
                                        {
                                            Console.WriteLine("Fehler beim Lesen - no Lorsatec 5.0 ??");
                                            COMportOKtoUse = false;
                                            _serialPort.Close();
                                            _serialPort = null;

                                        }
                                        catch (Exception ex)
                                        {
                                            // Any other failure while reading the reply also
                                            // releases the port, so scanning continues with the
                                            // next name.
                                            Console.WriteLine("Fehler beim Lesen von der seriellen Schnittstelle: " + ex.Message);
                                            COMportOKtoUse = false;
                                            _serialPort.Close();
                                            _serialPort = null;


                                        }
                                    }
                                }

                                //if not okay port, it was in use
                                if (_serialPort != null)
                                {
                                    if (!_serialPort.IsOpen)
                                    {
                                        if (ListCOMports.InvokeRequired)
                                        {
                                            SafeInvoke(ListCOMports, () =>
                                            {
                                                ListCOMports.Text = ListCOMports.Text + "in use";
                                            });
                                            Console.WriteLine(name);
                                        }

                                        if (COMstatus.InvokeRequired)
                                        {
                                            SafeInvoke(COMstatus, () =>
                                            {
                                                COMstatus.Text = PortAvifound;
                                            });
                                            SafeInvoke(COMstatus, () =>
                                            {
                                                COMstatus.BackColor = Color.Yellow;
                                            });
                                            SetFirmwareSerialPortAsync(PortAvifound);
                                        }
                                        else
                                        {
                                            COMstatus.Text = PortAvifound;
                                            COMstatus.BackColor = Color.Yellow;
                                            SetFirmwareSerialPortAsync(PortAvifound);
                                        }

                                        _continue = true;
                                        COMportFound = false;
                                        _serialPort.Close();
                                        _serialPort = null;



                                    }
                                }

                            }
                            catch (Exception)
                            {//COM port in use

                                // Reached when Open or the ping write throws, for example when
                                // another program already holds the port. The port is marked "in
                                // use", COMstatus shows PortAvifound in yellow, and the port
                                // object is dropped so the next name can be tried.
                                SafeInvoke(ListCOMports, () =>
                                {
                                    ListCOMports.Text = ListCOMports.Text + "in use";
                                });
                                Console.WriteLine(name);

                                SafeInvoke(COMstatus, () =>
                                {
                                    COMstatus.Text = PortAvifound;
                                });

                                SafeInvoke(COMstatus, () =>
                                {
                                    COMstatus.BackColor = Color.Yellow;
                                });
                                SetFirmwareSerialPortAsync(PortAvifound);
                                _continue = true;
                                COMportFound = false;
                                _serialPort.Close();
                                _serialPort = null;
                            }


                            // Stops the scan at the first port that answered. The open _serialPort
                            // takes the loop into the connected branch on the next pass.
                            if (COMportOKtoUse)
                            {
                                break;
                            }


                        }
                    }

                    // COMportFound holds only the result for the last port examined, so a scan
                    // that ends on a non-matching port clears COMportOKtoUse here.
                    if (!COMportFound)
                    {
                        COMportOKtoUse = false;

                    }

                }
                else
                {//serial link exists - read and write

                    // Read before the lock is taken and passed to QueueImuAccelerationReadIfNeeded
                    // later in the same pass.
                    bool imuReadNow = PanelIMU != null && PanelIMU.IsImuAccelerationReadActive;

                    // These four queue calls run on every connected pass, outside _serialPortSync.
                    QueueBufferInfoReadIfNeeded();
                    QueueCan1LossInfoReadIfNeeded();
                    QueueDeviceTimeReadIfNeeded();
                    QueueGpsGnssSystemStatusReadIfNeeded();

                    lock (_serialPortSync)
                    {
                        try
                        {
                            // The port can be closed by the firmware-panel branch above or fail on
                            // its own. Either way it is torn down here and the next pass scans
                            // again. Using continue leaves the lock.
                            if (_serialPort == null || !_serialPort.IsOpen)
                            {
                                HandleSerialDisconnect();
                                continue;
                            }

                            //read:
                            try
                            {
                                // Reads only when bytes are waiting, so this branch never blocks
                                // on ReadLine. ReadExisting returns whatever is buffered, which
                                // may be part of a message or several messages.
                                if (_serialPort.BytesToRead > 0)
                                {
                                    string chunk = _serialPort.ReadExisting();

                                    if (!string.IsNullOrEmpty(chunk))
                                    {
                                        _lastSerialReceiveUtc = DateTime.UtcNow;
                                        // ANSI escape sequences are removed once, and the cleaned
                                        // text feeds both the protocol parser and the debug
                                        // splitter.
                                        string cleanChunk = StripAnsiEscapeSequences(chunk);

                                        lock (_serialInputSync)
                                        {
                                            // Chunks are appended and every complete protocol
                                            // message is pulled out. The unfinished tail is kept,
                                            // so a message split across two reads is completed on
                                            // a later pass.
                                            COMinStringCollect += cleanChunk;

                                            List<string> jsonMessages = ExtractAviProtocolMessages(COMinStringCollect, out string remainingInputBuffer);
                                            COMinStringCollect = remainingInputBuffer;

                                            if (jsonMessages.Count > 0)
                                            {
                                                // COMinString becomes "JSON" when messages were
                                                // queued. It is cleared when nothing is pending or
                                                // the buffer has no AviProtocolPrefix. Otherwise it
                                                // keeps its value while a partial message waits.
                                                COMinString = "JSON";

                                                // Locks nest here as _serialPortSync, then
                                                // _serialInputSync, then _receivedJsonSync. Code
                                                // that holds more than one of them at a time has to
                                                // take them in this order to avoid deadlock.
                                                lock (_receivedJsonSync)
                                                {
                                                    foreach (string jsonMessage in jsonMessages)
                                                    {
                                                        _receivedJsonMessages.Enqueue(jsonMessage);
                                                    }
                                                }
                                            }
                                            else if (string.IsNullOrEmpty(COMinStringCollect) || !COMinStringCollect.Contains(AviProtocolPrefix))
                                            {
                                                COMinString = string.Empty;
                                            }
                                        }

                                        // A separate buffer splits the stream into lines for the
                                        // debug view. Each complete line is removed whether or not
                                        // ShowESPDebug is checked, so the buffer only keeps the
                                        // unfinished tail. For example, "ab\r\ncd" yields "ab" and
                                        // keeps "cd".
                                        _serialDebugBuffer.Append(cleanChunk);

                                        while (true)
                                        {
                                            string buffer = _serialDebugBuffer.ToString();
                                            int newlineIndex = buffer.IndexOf('\n');
                                            if (newlineIndex < 0)
                                            {
                                                break;
                                            }

                                            string line = buffer.Substring(0, newlineIndex).TrimEnd('\r');

                                            if (ShowESPDebug.Checked)
                                            {
                                                line = FormatEspDebugLine(line);
                                                Console.WriteLine("Empfangen: " + line);
                                                AppendDebug(line + System.Environment.NewLine);
                                            }

                                            _serialDebugBuffer.Remove(0, newlineIndex + 1);
                                        }
                                    }

                                }
                            }
                            catch (TimeoutException)
                            {
                            }

                            // These reads are queued after the incoming data has been handled, and
                            // before this pass's output is written.
                            QueueImuAccelerationReadIfNeeded(imuReadNow);
                            QueuePt100ReadIfNeeded();
                            QueueAnalogReadIfNeeded();

                            //write:
                            if (COMoutString != "")
                            {
                                // The whole pending string is written once per pass and then
                                // cleared. A write that exceeds the 500 ms WriteTimeout throws
                                // TimeoutException, which this catch does not handle.
                                _serialPort.Write(COMoutString);
                                COMoutString = "";
                            }

                        }
                        catch (Exception e) when (e is System.IO.IOException || e is System.InvalidOperationException || e is System.UnauthorizedAccessException)
                        {
                            // Only these three exception types are treated as a lost link. Any
                            // other type is not caught here and leaves SearchCOMports.
                            HandleSerialDisconnect();
                            Console.WriteLine("Serial connection lost: " + e.Message);
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops the current link and every piece of data tied to it. It nulls _serialPort first so
        /// the loop's next pass scans again, then empties the input buffer, the message queue and
        /// the debug buffer so nothing from the old link is parsed later. It sets
        /// _lastSerialReceiveUtc to MinValue, invalidates the config read state, and disposes the
        /// old port, logging only these three exception types. Both calls in SearchCOMports run
        /// with _serialPortSync held.
        /// </summary>
        private void HandleSerialDisconnect()
        {
            SerialPort previousPort = _serialPort;
            _serialPort = null;
            COMportOKtoUse = false;
            COMoutString = "";
            COMinString = "";

            lock (_serialInputSync)
            {
                COMinStringCollect = "";
            }

            lock (_receivedJsonSync)
            {
                _receivedJsonMessages.Clear();
            }

            _serialDebugBuffer.Clear();
            _lastSerialReceiveUtc = DateTime.MinValue;

            InvalidateConfigReadState();

            try
            {
                previousPort?.Dispose();
            }
            catch (Exception e) when (e is System.IO.IOException || e is System.InvalidOperationException || e is System.UnauthorizedAccessException)
            {
                Console.WriteLine("Serial port cleanup: " + e.Message);
            }

            SetComStatusAsync("Disconnected", Color.Red, false);
        }

        /// <summary>
        /// Skipped while the window is being moved or resized. Otherwise it flushes pending debug
        /// text, refreshes the log size at most every 3 seconds, and queues the USB, WiFi and ping
        /// reads.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (_isWindowMoveOrResizeActive)
            {
                return;
            }

            FlushPendingDebugOutput();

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
        /// Only changes the button while a manual pause is active. UseVisualStyleBackColor is
        /// turned off so that the MistyRose BackColor is actually drawn.
        /// </summary>
        private void UpdateComPauseAppearance()
        {
            if (COMstatus == null)
            {
                return;
            }

            if (_manualComPauseActive)
            {
                COMstatus.UseVisualStyleBackColor = false;
                COMstatus.BackColor = Color.MistyRose;
                COMstatus.Text = "Paused";
            }
        }

        /// <summary>
        /// Entering the form resumes polling unless the user paused manually or the firmware update
        /// panel is active.
        /// </summary>
        private void Form1_MouseEnter(object sender, EventArgs e)
        {
            Console.WriteLine("Maus ist über dem Formular.");
            if (!_manualComPauseActive && !_firmwareUpdatePanelActive)
            {
                _pause = false;
            }
        }

        /// <summary>
        /// Leaving the form pauses polling unless a manual pause is already active or StayAlive is
        /// checked.
        /// </summary>
        private void Form1_MouseLeave(object sender, EventArgs e)
        {
            Console.WriteLine("Maus hat das Formular verlassen.");
            if (!_manualComPauseActive && !StayAlive.Checked)
            {
                _pause = true;
                WaitUntilPause = 5;
            }
        }

        private void LEDbrtness_TextChanged(object sender, EventArgs e)
        {

        }



        private async void timer2_Tick(object sender, EventArgs e)
        {
            await RunOnlineVersionCheckAsync();


        }

        /// <summary>
        /// Toggles the manual pause. Pausing raises _serialResetInProgress so the loop keeps away,
        /// clears all buffers and the queue, then discards and closes the port under the lock. The
        /// field is nulled in finally even if closing throws, and the loop then shows "Paused".
        /// Resuming clears the flags and buffers and invalidates the config state. The loop, which
        /// then sees no port and no pause, starts a new scan.
        /// </summary>
        private void COMstatus_Click_1(object sender, EventArgs e)
        {
            if (!_manualComPauseActive)
            {
                _manualComPauseActive = true;
                _pause = true;
                _serialResetInProgress = true;
                COMportOKtoUse = false;
                COMoutString = "";
                COMinString = "";
                lock (_serialInputSync)
                {
                    COMinStringCollect = "";
                }

                lock (_receivedJsonSync)
                {
                    _receivedJsonMessages.Clear();
                }

                lock (_serialPortSync)
                {
                    if (_serialPort != null)
                    {
                        try
                        {
                            if (_serialPort.IsOpen)
                            {
                                _serialPort.DiscardInBuffer();
                                _serialPort.DiscardOutBuffer();
                                _serialPort.Close();
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            _serialPort = null;
                        }
                    }
                }
                _serialResetInProgress = false;
                UpdateComPauseAppearance();
            }
            else
            {
                _manualComPauseActive = false;
                _pause = false;
                _serialResetInProgress = false;
                COMportOKtoUse = false;
                InvalidateConfigReadState();
                COMoutString = "";
                COMinString = "";
                lock (_serialInputSync)
                {
                    COMinStringCollect = "";
                }

                lock (_receivedJsonSync)
                {
                    _receivedJsonMessages.Clear();
                }

                SafeInvoke(COMstatus, () =>
                {
                    COMstatus.Text = "Reconnect...";
                });

                SafeInvoke(COMstatus, () =>
                {
                    COMstatus.BackColor = Color.Yellow;
                });
            }
        }

        /// <summary>
        /// Runs on the UI thread and blocks it for about 2.6 s in total (100 + 2000 + 500 ms). It
        /// pauses the loop, empties the buffers, and waits 100 ms so the loop can reach its reset
        /// check. It then holds RTS high, drops DTR for 2 s, raises DTR again and discards both
        /// port buffers.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            bool wasPaused = _pause;
            bool hardwareResetRequested = false;
            _pause = true;
            _serialResetInProgress = true;

            // Clear all buffers immediately
            COMoutString = "";
            COMinString = "";
            lock (_serialInputSync)
            {
                COMinStringCollect = "";
            }

            lock (_receivedJsonSync)
            {
                _receivedJsonMessages.Clear();
            }

            Thread.Sleep(100);

            try
            {
                lock (_serialPortSync)
                {
                    if (_serialPort == null || !_serialPort.IsOpen)
                    {
                        // With no open port it returns early. The finally block still sleeps 500
                        // ms and restores the previous pause state, but it schedules no config
                        // read.
                        return;
                    }

                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();

                    // Assert RTS first and keep it asserted during reset.
                    _serialPort.RtsEnable = true;
                    _serialPort.DtrEnable = false;
                    Thread.Sleep(2000);

                    // Then pulse DTR while RTS stays asserted.
                    _serialPort.RtsEnable = true;
                    _serialPort.DtrEnable = true;

                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();

                    hardwareResetRequested = true;
                }
            }
            finally
            {
                // Allow UART to stabilize after reset.
                Thread.Sleep(500);
                _serialResetInProgress = false;
                _pause = wasPaused;

                if (hardwareResetRequested)
                {
                    // The full config read is scheduled only when the DTR/RTS sequence actually
                    // ran.
                    ScheduleFullConfigReadAfterHardwareReset();
                }
            }
        }
        /// <summary>
        /// Maps the stored file method value to its display text. Values 0 to 5 round-trip through
        /// GetFileMethodValue, and any other value shows as "One file".
        /// </summary>
        private static string GetFileMethodDisplayName(int value) => value switch
        {
            5 => "R117/R186 format",
            4 => "Off",
            0 => "One file",
            1 => "New file each start",
            2 => "New file each day",
            3 => "New file each hour",
            _ => "One file"
        };

        /// <summary>
        /// Unknown texts fall back to 0, the same value GetFileMethodDisplayName uses for unknown
        /// input.
        /// </summary>
        private static int GetFileMethodValue(string displayName) => displayName switch
        {
            "Off" => 4,
            "One file" => 0,
            "New file each start" => 1,
            "New file each day" => 2,
            "New file each hour" => 3,
            "R117/R186 format" => 5,
            _ => 0
        };

        private static string GetRs232ProtocolDisplayName(int value) => value switch
        {
            2 => "Predefined sensor",
            1 => "GPS/GNSS (NMEA)",
            _ => "Raw UART"
        };

        /// <summary>
        /// "GPS/NMEA" is accepted as a second spelling for 1. Any unknown text gives 0, which shows
        /// as "Raw UART".
        /// </summary>
        private static int GetRs232ProtocolValue(string displayName) => displayName switch
        {
            "Predefined sensor" => 2,
            "GPS/GNSS (NMEA)" or "GPS/NMEA" => 1,
            _ => 0
        };

        private static string GetRs232StorageFormatDisplayName(int value) => value switch
        {
            0 => "OFF",
            2 => "Timestamp Ascii",
            3 => "Timestamp Hex",
            4 => "Lorsatec HEX",
            _ => "RAW"
        };

        /// <summary>
        /// Both "RAW" and "Count" give 1, as does any unknown text. Value 1 always shows as "RAW",
        /// so "Count" does not survive a round trip.
        /// </summary>
        private static int GetRs232StorageFormatValue(string displayName) => displayName switch
        {
            "OFF" => 0,
            "Timestamp Ascii" => 2,
            "Timestamp Hex" => 3,
            "Lorsatec HEX" => 4,
            "RAW" or "Count" => 1,
            _ => 1
        };

        /// <summary>
        /// A number followed by "ms" is read as a period, and any other number as a rate in Hz
        /// converted by 1000 / Hz. Commas count as decimal points and only the first number is
        /// used. For example, "5 Hz" gives 200, "2,5 Hz" gives 400 and "100 ms" gives 100. Empty
        /// text, no number, zero or negative values, and results outside GpsSampleRateMsMin to
        /// 60000 all give GpsSampleRateMsDefault.
        /// </summary>
        private static uint GetGpsSampleRateMilliseconds(string displayText)
        {
            if (string.IsNullOrWhiteSpace(displayText))
            {
                return GpsSampleRateMsDefault;
            }

            string text = displayText.Trim().Replace(',', '.');
            bool isMillisecondText = text.IndexOf("ms", StringComparison.OrdinalIgnoreCase) >= 0;
            Match numberMatch = Regex.Match(text, @"[-+]?\d+(\.\d+)?");

            if (!numberMatch.Success || !double.TryParse(numberMatch.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double parsedValue) || parsedValue <= 0)
            {
                return GpsSampleRateMsDefault;
            }

            // Rounds half away from zero, so a rate of 3 Hz (333.33 ms) becomes 333.
            uint sampleRateMs = (uint)Math.Round(isMillisecondText ? parsedValue : (1000.0 / parsedValue), MidpointRounding.AwayFromZero);
            if (sampleRateMs < GpsSampleRateMsMin || sampleRateMs > 60000)
            {
                return GpsSampleRateMsDefault;
            }

            return sampleRateMs;
        }

        /// <summary>
        /// Out-of-range periods are replaced by GpsSampleRateMsDefault. A period that is at most
        /// the default and divides it evenly is shown as GpsSampleRateMsDefault divided by the
        /// period, with " Hz", so a period equal to the default shows "1 Hz". Every other period is
        /// shown as "&lt;n&gt; ms".
        /// </summary>
        private static string FormatGpsSampleRateText(uint sampleRateMs)
        {
            if (sampleRateMs < GpsSampleRateMsMin || sampleRateMs > 60000)
            {
                sampleRateMs = GpsSampleRateMsDefault;
            }

            if (sampleRateMs <= GpsSampleRateMsDefault && (GpsSampleRateMsDefault % sampleRateMs) == 0)
            {
                return (GpsSampleRateMsDefault / sampleRateMs).ToString(CultureInfo.InvariantCulture) + " Hz";
            }

            return sampleRateMs.ToString(CultureInfo.InvariantCulture) + " ms";
        }

        /// <summary>
        /// Strips a trailing "ms", removes every dot so "1.500ms" becomes 1500, and parses an
        /// unsigned integer. The result is capped at 60000, so "70000" gives 60000. Empty or
        /// unparsable text, including negative numbers, gives 0.
        /// </summary>
        private static uint GetRs232AggregationDelayMilliseconds(string displayText)
        {
            if (string.IsNullOrWhiteSpace(displayText))
            {
                return 0;
            }

            string text = displayText.Trim();
            if (text.EndsWith("ms", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - 2).Trim();
            }

            text = text.Replace(".", string.Empty);
            if (!uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out uint numericDelay))
            {
                return 0;
            }

            return Math.Min(numericDelay, 60000);
        }
    }
}
