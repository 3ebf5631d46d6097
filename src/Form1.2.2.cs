/*
 * Runs the main form's startup, shutdown and several UI helpers. On load it creates every control
 * handle, starts the serial-reading and port-search threads, and runs an online version check. The
 * navigation tree is rebuilt from NavigationTreeDefinitions, dropping nodes by the profile for the
 * trimmed global function, the hardware features enabled on the hardware panel, and article
 * numbers. Two Wi-Fi checkboxes on different panels mirror each other and trigger that rebuild.
 * Background work reaches controls through SafeInvoke, which drops calls during shutdown and runs
 * each action with change tracking suppressed; timers pause while the window is moved or resized.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Management;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace CyteTo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Handles are created first because SafeInvoke silently drops any update aimed at a
        /// control without a handle, so background threads started below could otherwise lose their
        /// first status updates.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            // Create Handles right now on the UI thread for all controls in the tree
            EnsureControlHandlesCreated(this);

            _continue = true;
            COMstatus.Text = "closed";
            COMstatus.BackColor = Color.Red;

            // Both threads are background threads, so they cannot keep the process alive if the
            // one-second joins in Form1_FormClosing time out.
            _readThread = new Thread(ThreadReadCOM) { IsBackground = true, Name = "ReadCOMThread" };
            _readThread.Start();
            _searchComThread = new Thread(SearchCOMports) { IsBackground = true, Name = "SearchCOMThread" };
            _searchComThread.Start();

            Console.WriteLine("{thread1:{hallo:123}}");
           

            PanelDevice.Visible = true;
            // Awaited last, after the threads are running; RunOnlineVersionCheckAsync catches its
            // own exceptions, so this async void handler does not throw from here.
            await RunOnlineVersionCheckAsync();
        }
   
        /// <summary>
        /// Rebuilds the whole tree instead of hiding nodes, so old TreeNode objects are discarded;
        /// only names carry over, both the selected node's name and which root nodes were expanded.
        /// </summary>
        private void ApplyTreeVisibilityForGlobalFunction(string globalFunction, bool expandRootNodes = true)
        {
            string normalizedGlobalFunction = NormalizeGlobalFunction(globalFunction);
            NavigationVisibilityProfile profile = ResolveNavigationVisibilityProfile(normalizedGlobalFunction);
            HashSet<string> enabledHardwareFeatures = GetEnabledNavigationHardwareFeatures();
            string? preferredNodeName = treeView1.SelectedNode?.Name;
            // Only root nodes are scanned, so expansion of nested nodes is not restored after a
            // rebuild.
            HashSet<string> expandedNodeNames = new HashSet<string>(
                treeView1.Nodes.Cast<TreeNode>().Where(node => node.IsExpanded).Select(node => node.Name),
                StringComparer.Ordinal);
            // An empty set means a first build or a tree with every root collapsed; both are
            // treated as having no state to restore.
            bool hasPreviousTreeState = expandedNodeNames.Count > 0;

            // Raised for the length of the rebuild and cleared in finally, so it is reset even if
            // building a node throws.
            _isUpdatingNavigationTree = true;
            treeView1.BeginUpdate();
            try
            {
                treeView1.Nodes.Clear();

                foreach (NavigationNodeDefinition definition in NavigationTreeDefinitions)
                {
                    TreeNode? node = CreateVisibleTreeNode(
                        definition,
                        profile,
                        normalizedGlobalFunction,
                        enabledHardwareFeatures);

                    if (node != null)
                    {
                        treeView1.Nodes.Add(node);
                    }
                }

                // With no previous state every root ends collapsed; otherwise only roots whose
                // names were expanded before are reopened.
                foreach (TreeNode node in treeView1.Nodes)
                {
                    if (hasPreviousTreeState && expandedNodeNames.Contains(node.Name))
                    {
                        node.Expand();
                    }
                    else
                    {
                        node.Collapse();
                    }
                }

                TreeNode? selectedNode;
                // Selection rule: with no previous state, only roots are searched for the old
                // name, falling back to the first root. With state and expandRootNodes, the whole
                // tree is searched, then the first leaf. Otherwise the first root is used.
                // Example: old selection "b" is a child of an expanded root; the second branch
                // finds "b" and the first branch would not.
                if (!hasPreviousTreeState)
                {
                    selectedNode = treeView1.Nodes.Cast<TreeNode>()
                        .FirstOrDefault(node => string.Equals(node.Name, preferredNodeName, StringComparison.Ordinal))
                        ?? (treeView1.Nodes.Count > 0 ? treeView1.Nodes[0] : null);
                }
                else if (expandRootNodes)
                {
                    selectedNode = FindNodeByName(treeView1.Nodes, preferredNodeName) ?? GetFirstSelectableNode(treeView1.Nodes);
                }
                else
                {
                    selectedNode = treeView1.Nodes.Count > 0 ? treeView1.Nodes[0] : null;
                }

                // An empty tree leaves SelectedNode untouched.
                if (selectedNode != null)
                {
                    treeView1.SelectedNode = selectedNode;
                }
            }
            finally
            {
                treeView1.EndUpdate();
                _isUpdatingNavigationTree = false;
            }
        }

        /// <summary>
        /// Null, empty or blank input maps to the generic name; otherwise the value is trimmed, so
        /// " X " matches key "X".
        /// </summary>
        private static string NormalizeGlobalFunction(string? globalFunction)
        {
            if (string.IsNullOrWhiteSpace(globalFunction))
            {
                return GlobalFunctionGenericDisplayName;
            }

            return globalFunction.Trim();
        }

        /// <summary>
        /// Unknown functions fall back to the generic profile; if that key is absent too, the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private static NavigationVisibilityProfile ResolveNavigationVisibilityProfile(string globalFunction)
        {
            return NavigationVisibilityProfiles.TryGetValue(globalFunction, out NavigationVisibilityProfile? profile)
                ? profile
                : NavigationVisibilityProfiles[GlobalFunctionGenericDisplayName];
        }

        /// <summary>
        /// Text fields count as enabled when they read ON or DETECT in any case after trimming;
        /// paired checkboxes enable a feature if either one is checked. The set ignores case, so
        /// definitions may spell feature names in any case.
        /// </summary>
        private HashSet<string> GetEnabledNavigationHardwareFeatures()
        {
            HashSet<string> enabledFeatures = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string? ads1115Status = PanelHWModules?.I2C_ADS1115?.Text?.Trim();
            if (string.Equals(ads1115Status, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(ads1115Status, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureAds1115);
            }

            string? max31865Status = PanelHWModules?.I2C_MAX31865?.Text?.Trim();
            if (string.Equals(max31865Status, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(max31865Status, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureMax31865);
            }

            string? mpu9250Status = PanelHWModules?.I2C_IMU9250?.Text?.Trim();
            if (string.Equals(mpu9250Status, "ON", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(mpu9250Status, "DETECT", StringComparison.OrdinalIgnoreCase))
            {
                enabledFeatures.Add(HardwareFeatureMpu9250);
            }

            if ((PanelHWModules?.portRS232x1?.Checked == true) || (PanelHWModules?.portRS232x2?.Checked == true))
            {
                enabledFeatures.Add(HardwareFeatureRs232Rs485);
            }

            if ((PanelHWModules?.checkBox1?.Checked == true) || (PanelHWModules?.checkBox2?.Checked == true))
            {
                enabledFeatures.Add(HardwareFeatureCan);
            }

            if (PanelHWModules?.SysWifionoff?.Checked == true)
            {
                enabledFeatures.Add(HardwareFeatureWifi);
            }

            if (PanelHWModules?.SysSFTP?.Checked == true)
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

            return enabledFeatures;
        }

        /// <summary>
        /// Filters recursively in a fixed order: profile-hidden names, then required hardware, then
        /// article numbers, then children. A rejected node drops its whole subtree, so children are
        /// never checked against a hidden parent.
        /// </summary>
        private static TreeNode? CreateVisibleTreeNode(
            NavigationNodeDefinition definition,
            NavigationVisibilityProfile profile,
            string globalFunction,
            ISet<string> enabledHardwareFeatures)
        {
            if (profile.HiddenNodeNames.Contains(definition.Name))
            {
                return null;
            }

            // Every listed feature must be enabled. Example: features {A, B} with only A enabled
            // returns null.
            if (definition.HardwareFeatures.Count > 0 &&
                definition.HardwareFeatures.Any(feature => !enabledHardwareFeatures.Contains(feature)))
            {
                return null;
            }

            // A non-empty article list restricts the node to those global functions, compared
            // case-insensitively.
            if (definition.ArticleNumbers.Count > 0 &&
                !definition.ArticleNumbers.Contains(globalFunction, StringComparer.OrdinalIgnoreCase))
            {
                return null;
            }

            List<TreeNode> visibleChildren = new List<TreeNode>();
            foreach (NavigationNodeDefinition childDefinition in definition.Children)
            {
                TreeNode? childNode = CreateVisibleTreeNode(childDefinition, profile, globalFunction, enabledHardwareFeatures);
                if (childNode != null)
                {
                    visibleChildren.Add(childNode);
                }
            }

            // Only nodes that had children defined and lost all of them are dropped; leaf
            // definitions are never removed by this rule.
            if (definition.HideWhenEmpty && definition.Children.Count > 0 && visibleChildren.Count == 0)
            {
                return null;
            }

            // Name is set so FindNodeByName and the expansion lookup in
            // ApplyTreeVisibilityForGlobalFunction can match nodes after a rebuild.
            return new TreeNode(definition.Text, visibleChildren.ToArray())
            {
                Name = definition.Name,
                Text = definition.Text
            };
        }

        /// <summary>
        /// Depth-first pre-order search with ordinal comparison; the first match wins, so a parent
        /// beats a same-named descendant.
        /// </summary>
        private static TreeNode? FindNodeByName(TreeNodeCollection nodes, string? nodeName)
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

                TreeNode? childMatch = FindNodeByName(node.Nodes, nodeName);
                if (childMatch != null)
                {
                    return childMatch;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first leaf in depth-first order; a node with children is never returned
        /// itself, and the result is null only for an empty collection.
        /// </summary>
        private static TreeNode? GetFirstSelectableNode(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Nodes.Count == 0)
                {
                    return node;
                }

                TreeNode? selectableChild = GetFirstSelectableNode(node.Nodes);
                if (selectableChild != null)
                {
                    return selectableChild;
                }
            }

            return null;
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
        /// Setting target.Checked raises the target's CheckedChanged, which re-enters here with
        /// roles swapped; the flag makes that nested call return at once, so the tree is rebuilt
        /// once, by the outer call.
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

            // Rebuilt because the hardware-panel Wi-Fi box feeds HardwareFeatureWifi in
            // GetEnabledNavigationHardwareFeatures.
            ApplyTreeVisibilityForGlobalFunction(PanelDevice.globalfct.Text);
            // When Wi-Fi is switched off while the network panel is showing, the selection handler
            // is replayed for the current node so the displayed panel follows the new tree.
            if (!source.Checked && PanelNetwork.Visible && treeView1.SelectedNode != null)
            {
                treeView1_AfterSelect(treeView1, new TreeViewEventArgs(treeView1.SelectedNode));
            }
        }
        /// <summary>
        /// A null or blank result is logged and leaves the label as it was; otherwise the label is
        /// shown only when IsNewerVersion reports a newer version and hidden when not.
        /// </summary>
        public async Task GetOnlineVersion()
        {
            string currentVersion = System.Windows.Forms.Application.ProductVersion;
            string? latestVersion = await UpdateChecker.CheckForUpdateAsync(currentVersion);

            if (string.IsNullOrWhiteSpace(latestVersion))
            {
                AppendDebug("PC update check failed: version file could not be read." + Environment.NewLine);
                return;
            }

            bool updateAvailable = UpdateChecker.IsNewerVersion(latestVersion, currentVersion);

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

        /// <summary>
        /// Skipped while the window is moved or resized, while a check is already running, or
        /// during shutdown; the in-progress flag is reset in finally, so a failed check does not
        /// block later ones.
        /// </summary>
        private async Task RunOnlineVersionCheckAsync()
        {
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
                AppendDebug("PC update check error: " + ex.Message + Environment.NewLine);
            }
            finally
            {
                _isUpdateCheckInProgress = false;
            }
        }

        /// <summary>
        /// Flags are set before the port is closed so SafeInvoke drops late callbacks and the
        /// threads see they must stop; each thread then gets up to one second to finish.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            _isShuttingDown = true;
            _pause = true;
            _continue = false;
            COMportOKtoUse = false;
            try
            {
                if (_serialPort != null)
                {
                    _serialPort.Close();
                }
            }
            catch
            {
                // Ignore close faults while the UI is shutting down.
            }

            if (_readThread != null && _readThread.IsAlive)
            {
                _readThread.Join(1000);
            }

            if (_searchComThread != null && _searchComThread.IsAlive)
            {
                _searchComThread.Join(1000);
            }
        }

        /// <summary>
        /// Entering a move or resize is handled before the base processes the message, and leaving
        /// it after, so timers stay stopped during the whole modal size-move loop.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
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
        /// Repeated calls with the same state are ignored, so saved timer states are not
        /// overwritten by a second enter. On exit, only timers that were running before are
        /// restarted, and none are restarted during shutdown.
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

                if (timer1 != null)
                {
                    timer1.Stop();
                }

                if (timer2 != null)
                {
                    timer2.Stop();
                }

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

        /// <summary>
        /// Queued through SafeInvoke, so the caller does not wait when called off the UI thread.
        /// Unchanged values return early, so repeated identical status reports do not repaint the
        /// control.
        /// </summary>
        private void SetComStatusAsync(string text, Color backColor, bool useVisualStyleBackColor)
        {
            SafeInvoke(COMstatus, () =>
            {
                if (COMstatus.Text == text &&
                    COMstatus.BackColor == backColor &&
                    COMstatus.UseVisualStyleBackColor == useVisualStyleBackColor)
                {
                    return;
                }

                COMstatus.UseVisualStyleBackColor = useVisualStyleBackColor;
                COMstatus.Text = text;
                COMstatus.BackColor = backColor;
            });
        }

        /// <summary>
        /// Calls are dropped during shutdown or when the control is null, disposed or without a
        /// handle. Off the UI thread the action is posted with BeginInvoke and runs later; on the
        /// UI thread it runs at once. Both paths suppress change tracking.
        /// </summary>
        private void SafeInvoke(Control control, Action action)
        {
            if (_isShuttingDown || control == null || control.IsDisposed || !control.IsHandleCreated)
            {
                return;
            }

            try
            {
                if (control.InvokeRequired)
                {
                    control.BeginInvoke(new Action(() => ExecuteWithoutChangeTracking(action)));
                }
                else
                {
                    ExecuteWithoutChangeTracking(action);
                }
            }
            catch (ObjectDisposedException)
            {
                // Ignore late callbacks while the form is closing.
            }
            catch (InvalidOperationException)
            {
                // Ignore late callbacks while the form is closing.
            }
            catch (InvalidAsynchronousStateException)
            {
                // Ignore async UI callbacks that reach a handle that is already gone.
            }
        }

        /// <summary>
        /// A counter is used instead of a flag so nested calls work: with two levels active it
        /// stays above zero until the outer action finishes.
        /// </summary>
        private void ExecuteWithoutChangeTracking(Action action)
        {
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

        /// <summary>
        /// Reading Handle forces creation. If that throws, descent into that control's children
        /// stops, so their handles may stay uncreated.
        /// </summary>
        private void EnsureControlHandlesCreated(Control control)
        {
            if (control == null || control.IsDisposed) return;

            try
            {
                _ = control.Handle;
            }
            catch
            {
                // Ignore late handle creation issues during shutdown.
                return;
            }
            foreach (Control child in control.Controls)
                EnsureControlHandlesCreated(child);
        }
    }
}
