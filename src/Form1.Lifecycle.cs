/*
 * Holds the main form's navigation, startup, Wi-Fi, window-move and serial-worker logic. The
 * navigation tree is filtered by the set of enabled features, which is read from the module
 * panel's controls. Each node definition is checked against the visibility profile, the article
 * number and that set, recursively. Loading the form starts two background serial threads and then
 * an online version check. Worker-thread UI updates go through SafeInvoke, and the shared
 * `_isShuttingDown` flag stops the retry loop, the timer restarts and any UI work that is still
 * queued.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ChartLegend = System.Windows.Forms.DataVisualization.Charting.Legend;
using Timer = System.Windows.Forms.Timer;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns a case-insensitive set of feature keys. A module counts as enabled only when its
        /// text, once trimmed, is "ON" or "DETECT" in any case. Each checkbox pair counts if either
        /// box is checked.
        /// </summary>
        private HashSet<string> GetEnabledNavigationHardwareFeatures()
        {
            var enabledFeatures = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // If the panel or the control is missing, the chain gives null, which matches neither
            // string, so the feature is left out rather than throwing.
            var scanMode = PanelHWModules?.I2C_ADS1115?.Text?.Trim();
            if (string.Equals(scanMode, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(scanMode, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureAds1115);
            }

            scanMode = PanelHWModules?.I2C_MAX31865?.Text?.Trim();
            if (string.Equals(scanMode, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(scanMode, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureMax31865);
            }

            scanMode = PanelHWModules?.I2C_IMU9250?.Text?.Trim();
            if (string.Equals(scanMode, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(scanMode, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureMpu9250);
            }

            // Either of the two ports enables the one shared feature key, and a set ignores the
            // duplicate.
            if (PanelHWModules?.portRS232x1?.Checked == true ||
                PanelHWModules?.portRS232x2?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureRs232Rs485);
            }

            if (PanelHWModules?.checkBox1?.Checked == true ||
                PanelHWModules?.checkBox2?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureCan);
            }

            if (PanelHWModules?.SysWifionoff?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureWifi);
            }

            // SFTP and the FTP server both map to the same feature key.
            if (PanelHWModules?.SysSFTP?.Checked == true ||
                PanelHWModules?.SysFTPServer?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureSftp);
            }

            if (PanelHWModules?.SysS3AWS?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureAwsS3);
            }

            if (PanelHWModules?.SysMQTTAWS?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureAwsMqtt);
            }

            if (PanelHWModules?.SysMqttCora?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureCoraMqtt);
            }

            return enabledFeatures;
        }

        /// <summary>
        /// Returns null when the node must be hidden, otherwise a new TreeNode holding only its
        /// visible children. The tests run in order: the profile's hidden names, then the required
        /// features, then the article numbers. An empty feature or article list means no
        /// restriction.
        /// </summary>
        private static TreeNode CreateVisibleTreeNode(
            NavigationNodeDefinition definition,
            NavigationVisibilityProfile profile,
            string articleNumber,
            ISet<string> enabledHardwareFeatures)
        {
            if (profile.HiddenNodeNames.Contains(definition.Name))
            {
                return null;
            }

            // Every required feature must be enabled. For example, a node that requires {A, B}
            // while only A is enabled is dropped together with its whole subtree.
            if (definition.HardwareFeatures.Count > 0 &&
                definition.HardwareFeatures.Any(feature => !enabledHardwareFeatures.Contains(feature)))
            {
                return null;
            }

            // The article number is compared ignoring case against the node's allowed list.
            if (definition.ArticleNumbers.Count > 0 &&
                !definition.ArticleNumbers.Contains(articleNumber, StringComparer.OrdinalIgnoreCase))
            {
                return null;
            }

            var visibleChildren = new List<TreeNode>();
            // Children are filtered by the same rules, and a hidden child removes all of its
            // descendants too.
            foreach (var child in definition.Children)
            {
                var visibleChild = CreateVisibleTreeNode(child, profile, articleNumber, enabledHardwareFeatures);
                if (visibleChild != null)
                {
                    visibleChildren.Add(visibleChild);
                }
            }

            // A node is dropped here only if its definition had children and all of them were
            // filtered out. Leaf definitions are never removed by HideWhenEmpty.
            if (definition.HideWhenEmpty && definition.Children.Count > 0 && visibleChildren.Count == 0)
            {
                return null;
            }

            // Name is set so that FindNodeByName can locate the node later.
            return new TreeNode(definition.Text, visibleChildren.ToArray())
            {
                Name = definition.Name,
                Text = definition.Text
            };
        }

        /// <summary>
        /// Depth-first search that checks each parent before its children and returns the first
        /// node whose Name matches exactly, case-sensitive. A blank name returns null without
        /// walking the tree.
        /// </summary>
        private static TreeNode FindNodeByName(TreeNodeCollection nodes, string nodeName)
        {
            if (string.IsNullOrWhiteSpace(nodeName))
            {
                return null;
            }

            foreach (TreeNode node in nodes)
            {
                if (string.Equals(node.Name, nodeName, StringComparison.Ordinal))
                {
                    return node;
                }

                var childMatch = FindNodeByName(node.Nodes, nodeName);
                if (childMatch != null)
                {
                    return childMatch;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first leaf in depth-first order, so a node with children is never returned
        /// itself. Returns null for an empty collection.
        /// </summary>
        private static TreeNode GetFirstSelectableNode(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    return node;
                }

                var childMatch = GetFirstSelectableNode(node.Nodes);
                if (childMatch != null)
                {
                    return childMatch;
                }
            }

            return null;
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // Handles are created first because SafeInvoke drops any action while the form has no
            // handle, and the worker threads started below may post updates right away.
            EnsureControlHandlesCreated(this);
            // Set true before the threads start, and set false again in Form1_FormClosing.
            _continue = true;
            COMstatus.Text = "closed";
            COMstatus.BackColor = Color.Red;

            // Background threads do not keep the process alive after the form closes.
            _readThread = new Thread(ThreadReadCOM)
            {
                IsBackground = true,
                Name = "ReadCOMThread"
            };
            _readThread.Start();

            _searchComThread = new Thread(SearchCOMports)
            {
                IsBackground = true,
                Name = "SearchCOMThread"
            };
            _searchComThread.Start();

            Console.WriteLine("{thread1:{hallo:123}}");
            PanelDevice.Visible = true;
            // Awaited last, so a slow network does not hold up the serial threads, which are
            // already running.
            await RunOnlineVersionCheckAsync();
        }

        private void SysWifionoff_CheckedChanged(object sender, EventArgs e)
        {
            SyncWifiCheckboxes(PanelHWModules.SysWifionoff, PanelNetwork.SysWifionoff2);
        }

        private void SysWifionoff2_CheckedChanged(object sender, EventArgs e)
        {
            SyncWifiCheckboxes(PanelNetwork.SysWifionoff2, PanelHWModules.SysWifionoff);
        }

        /// <summary>
        /// Setting target.Checked raises the other box's CheckedChanged, which calls back in here.
        /// The flag makes that nested call return at once, so the boxes don't bounce and the tree
        /// is rebuilt only once. The flag is cleared in finally even if a handler throws.
        /// </summary>
        private void SyncWifiCheckboxes(CheckBox source, CheckBox target)
        {
            if (_syncingWifiCheckboxes)
            {
                return;
            }

            _syncingWifiCheckboxes = true;
            try
            {
                if (target.Checked != source.Checked)
                {
                    target.Checked = source.Checked;
                }
            }
            finally
            {
                _syncingWifiCheckboxes = false;
            }

            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text, true);
            // When Wi-Fi is switched off while the network panel is showing, AfterSelect is raised
            // again for the current node so the panel is refreshed.
            if (!source.Checked && PanelNetwork.Visible && treeView1.SelectedNode != null)
            {
                treeView1_AfterSelect(treeView1, new TreeViewEventArgs(treeView1.SelectedNode));
            }
        }

        public async Task GetOnlineVersion()
        {
            var currentVersion = Application.ProductVersion;
            var latestVersion = await UpdateChecker.CheckForUpdateAsync(currentVersion);
            // An empty or whitespace result is treated as failure: it is logged and the update
            // label is left as it is.
            if (string.IsNullOrWhiteSpace(latestVersion))
            {
                AppendDebug("PC update check failed: version file could not be read." + Environment.NewLine);
                return;
            }

            var updateAvailable = UpdateChecker.IsNewerVersion(latestVersion, currentVersion);
            // The label is hidden when there is no newer version and shown with that version
            // otherwise.
            SafeInvoke(SWUpdateAvailable, () =>
            {
                SWUpdateAvailable.Visible = updateAvailable;
                if (updateAvailable)
                {
                    SWUpdateAvailable.Text = "Software update available: " + latestVersion;
                    SWUpdateAvailable.BringToFront();
                }
            });
        }

        private async Task RunOnlineVersionCheckAsync()
        {
            // The check is skipped while the window is being moved or resized, while another check
            // is running, or during shutdown. The in-progress flag stops checks from overlapping.
            if (_isWindowMoveOrResizeActive || _isUpdateCheckInProgress || _isShuttingDown)
            {
                return;
            }

            _isUpdateCheckInProgress = true;
            try
            {
                await GetOnlineVersion();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a network failure can't escape into the async void
                // Form1_Load.
                AppendDebug("PC update check error: " + ex.Message + Environment.NewLine);
            }
            finally
            {
                _isUpdateCheckInProgress = false;
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The flags are set before the port is released so that worker loops, timer restarts
            // and queued SafeInvoke actions stop instead of touching a closing form.
            _isShuttingDown = true;
            _pause = true;
            _continue = false;
            COMportOKtoUse = false;
            ReleaseSerialPort(null);
        }

        protected override void WndProc(ref Message m)
        {
            // Enter is handled before base.WndProc so the timers stop before the modal move loop
            // begins; exit is handled after base returns, when the loop has ended.
            if (m.Msg == WM_ENTERSIZEMOVE)
            {
                SetWindowMoveOrResizeActive(true);
            }

            base.WndProc(ref m);

            if (m.Msg == WM_EXITSIZEMOVE)
            {
                SetWindowMoveOrResizeActive(false);
            }
        }

        /// <summary>
        /// Does nothing when the state doesn't change. On entry it records which timers were
        /// running and stops them. On exit it restarts only those, unless shutdown has begun.
        /// Example: timer1 running and timer2 stopped means only timer1 restarts.
        /// </summary>
        private void SetWindowMoveOrResizeActive(bool active)
        {
            if (_isWindowMoveOrResizeActive == active)
            {
                return;
            }

            _isWindowMoveOrResizeActive = active;
            if (active)
            {
                _timer1WasEnabledBeforeMoveOrResize = timer1 != null && timer1.Enabled;
                _timer2WasEnabledBeforeMoveOrResize = timer2 != null && timer2.Enabled;
                timer1?.Stop();
                timer2?.Stop();
                return;
            }

            if (_isShuttingDown)
            {
                return;
            }

            if (timer1 != null && _timer1WasEnabledBeforeMoveOrResize)
            {
                timer1.Start();
            }

            if (timer2 != null && _timer2WasEnabledBeforeMoveOrResize)
            {
                timer2.Start();
            }
        }

        private void SetComStatusAsync(string text, Color backColor, bool useVisualStyleBackColor = false, bool enableButton = true)
        {
            SafeInvoke(COMstatus, () =>
            {
                // This runs on every call, even when the status values below are unchanged.
                UpdateNavigationConnectionState(false);
                // The button's properties are written only when something differs from what is
                // already shown.
                if (COMstatus.Text == text &&
                    COMstatus.BackColor == backColor &&
                    COMstatus.UseVisualStyleBackColor == useVisualStyleBackColor &&
                    COMstatus.Enabled == enableButton)
                {
                    return;
                }

                COMstatus.Enabled = enableButton;
                COMstatus.UseVisualStyleBackColor = useVisualStyleBackColor;
                COMstatus.Text = text;
                COMstatus.BackColor = backColor;
            });
        }

        private void SafeInvoke(Control control, Action action)
        {
            // The action is dropped silently when shutting down, when the control or form is
            // disposed, or when the form has no handle yet.
            if (_isShuttingDown || control == null || control.IsDisposed || IsDisposed || !IsHandleCreated)
            {
                return;
            }

            try
            {
                if (InvokeRequired)
                {
                    // From another thread the action is queued with BeginInvoke. It checks
                    // shutdown and disposal again when it runs, because the form may close in
                    // between.
                    BeginInvoke(new Action(() =>
                    {
                        if (!_isShuttingDown && !control.IsDisposed)
                        {
                            ExecuteWithoutChangeTracking(action);
                        }
                    }));
                }
                else
                {
                    ExecuteWithoutChangeTracking(action);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (InvalidAsynchronousStateException)
            {
            }
        }

        private void ExecuteWithoutChangeTracking(Action action)
        {
            // A counter rather than a bool, so nested calls stay suppressed until the outermost
            // one finishes. The decrement is in finally so an exception can't leave tracking
            // switched off.
            _changeTrackingSuppressionCount++;
            try
            {
                action();
            }
            finally
            {
                _changeTrackingSuppressionCount--;
            }
        }

        private void EnsureControlHandlesCreated(Control control)
        {
            if (control == null || control.IsDisposed)
            {
                return;
            }

            try
            {
                // Reading Handle forces the window handle to be created. If that fails, the
                // control's children are skipped.
                _ = control.Handle;
            }
            catch
            {
                return;
            }

            foreach (Control child in control.Controls)
            {
                EnsureControlHandlesCreated(child);
            }
        }

        public void ThreadReadCOM()
        {
            RunSerialWorker(ThreadReadCOMCore, "configuration worker");
        }

        /// <summary>
        /// After an exception the worker is logged, the disconnect is handled, the loop waits 250
        /// ms and runs the worker again. A normal return ends the loop, and so does shutdown.
        /// </summary>
        private void RunSerialWorker(Action worker, string operation)
        {
            while (!_isShuttingDown)
            {
                try
                {
                    worker();
                }
                catch (Exception ex)
                {
                    LogSerialEvent(operation, ex);
                    HandleSerialDisconnect();
                    Thread.Sleep(250);
                    continue;
                }

                break;
            }
        }
    }
}
