using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    /// <summary>
    /// Runs the simulated logger (stubs/logger_sim.py) on a pseudo-terminal and the program's main
    /// window on its own UI thread, connected to it. tests/run.sh sets up the environment
    /// (LD_PRELOAD of the modem-line stand-in, FAKE_MODEM_LOG, Xvfb).
    /// </summary>
    public sealed class LoggerFixture : IDisposable
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public readonly string RunDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyteto-test-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
        public Form1 Form;
        public string PortName;
        private Process _simulator;

        public LoggerFixture()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FAKE_MODEM_LOG")), "run the tests with tests/run.sh");
            StartSimulator();
            var created = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // Mono's WindowsFormsSynchronizationContext posts through one control made on the
                // first thread that made any control (maybe a unit test's, with no message loop),
                // so the program's awaits on this thread would never resume: they go to the form.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                Form = new Form1();
                SynchronizationContext.SetSynchronizationContext(new FormContext(Form));
                Form.Shown += delegate { created.Set(); };
                Application.Run(Form);
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(created.Wait(TimeSpan.FromSeconds(60)), "the main window did not open");
            WaitConnected();
        }

        public string StatePath => Path.Combine(RunDir, "state.json");
        public string LogPath => Path.Combine(RunDir, "logger.log");

        /// <summary>
        /// Starts the simulator on a free /dev/ttyUSB number, with a new log; extra arguments go
        /// to it.
        /// </summary>
        public void StartSimulator(params string[] arguments)
        {
            int n = 40;
            while (File.Exists("/dev/ttyUSB" + n)) n++;
            PortName = "/dev/ttyUSB" + n;
            File.Delete(LogPath);
            var start = new ProcessStartInfo("python3",
                "\"" + Path.Combine(Root, "stubs", "logger_sim.py") + "\" --port " + n + " --modem-log \"" + Environment.GetEnvironmentVariable("FAKE_MODEM_LOG")
                + "\" --log \"" + LogPath + "\" --state \"" + StatePath + "\" " + string.Join(" ", arguments)) { UseShellExecute = false };
            _simulator = Process.Start(start);
            WaitUntil(() => File.Exists(PortName), 10, "the simulator's port");
        }

        public void StopSimulator()
        {
            if (_simulator == null || _simulator.HasExited) return;
            Process.Start("kill", "-TERM " + _simulator.Id).WaitForExit();
            _simulator.WaitForExit(5000);
        }

        public void Ui(Action action) => Form.Invoke(action);
        public T Ui<T>(Func<T> function) => (T)Form.Invoke(function);

        public T Panel<T>() where T : Control => Ui(() => Form.Controls.OfType<T>().Single());
        public T Named<T>(string name) where T : Control => Ui(() => (T)Form.Controls.Find(name, true).First());

        /// <summary>Polls the condition on the UI thread every 100 ms.</summary>
        public void WaitUntil(Func<bool> condition, int seconds, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!(Form == null || !Form.IsHandleCreated ? condition() : Ui(condition)))
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("waited " + seconds + " s for " + what);
                Thread.Sleep(100);
            }
        }

        /// <summary>Connected with a configuration read: the status shows the port in green.</summary>
        public void WaitConnected(int seconds = 60)
        {
            Button status = Named<Button>("COMstatus");
            try { WaitUntil(() => status.Text == PortName && status.BackColor == System.Drawing.Color.Green, seconds, "the connection"); }
            catch (TimeoutException e)
            {
                // What the program and the simulator saw last, for a run where no connection comes.
                string Tail(string path) => !File.Exists(path) ? "none" : string.Join(" | ", File.ReadAllLines(path)
                    .Where(line => !line.TrimStart().StartsWith("at ")).Reverse().Take(6).Reverse().Select(line => line.Length > 160 ? line.Substring(0, 160) : line));
                throw new TimeoutException(e.Message + " (status: " + Ui(() => status.Text) + "; serial log: "
                    + Tail(Path.Combine(Path.GetTempPath(), "CyteTo", "CyteTo-serial.log")) + "; simulator: " + Tail(LogPath) + ")", e);
            }
        }

        /// <summary>Selects a page in the navigation tree, as a click on it does.</summary>
        public void Open(string nodeName)
        {
            TreeView tree = Named<TreeView>("treeView1");
            Ui(() =>
            {
                TreeNode node = tree.Nodes.Find(nodeName, true).First();
                node.Parent?.Expand();
                tree.SelectedNode = node;
            });
        }

        /// <summary>Clicks the button once it can be clicked, as a user waits for it.</summary>
        public void Click(Button button)
        {
            WaitUntil(() => button.Enabled, 20, button.Name + " to be enabled");
            Ui(() => button.PerformClick());
        }

        /// <summary>
        /// Waits for a message box (or any other modal window), answers it and returns its text.
        /// The click that opens it must be started with BeginInvoke.
        /// </summary>
        public string Answer(DialogResult result, int seconds = 10)
        {
            Form dialog = null;
            WaitUntil(() => (dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Visible)) != null, seconds, "a dialog");
            return Ui(() =>
            {
                string text = string.Join(" ", dialog.Controls.Cast<Control>().Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t))) + " " + dialog.Text;
                dialog.DialogResult = result;
                dialog.Close();
                return text;
            });
        }

        public void BeginClick(Button button)
        {
            WaitUntil(() => button.Enabled, 20, button.Name + " to be enabled");
            Form.BeginInvoke(new Action(() => button.PerformClick()));
        }

        /// <summary>What the simulator holds now.</summary>
        public JsonElement State()
        {
            for (int attempt = 0; ; attempt++)
            {
                try { using (var document = JsonDocument.Parse(File.ReadAllText(StatePath))) return document.RootElement.Clone(); }
                catch (IOException) when (attempt < 10) { Thread.Sleep(50); }
            }
        }

        /// <summary>The texts of the simulator's log lines of one kind (RX, CMD, WRITE, ...).</summary>
        public string[] Log(string kind) => File.ReadAllLines(LogPath)
            .Select(line => line.Split(new[] { ' ' }, 3)).Where(parts => parts.Length >= 2 && parts[1] == kind)
            .Select(parts => parts.Length > 2 ? parts[2] : "").ToArray();

        private sealed class FormContext : SynchronizationContext
        {
            private readonly Control _form;
            public FormContext(Control form) { _form = form; }
            public override void Post(SendOrPostCallback callback, object state) => _form.BeginInvoke(callback, state);
            public override void Send(SendOrPostCallback callback, object state) => _form.Invoke(callback, state);
            public override SynchronizationContext CreateCopy() => this;
        }

        public void Dispose()
        {
            try { Ui(() => Form.Close()); } catch (Exception) { }
            StopSimulator();
        }
    }

    [CollectionDefinition("logger")]
    public class LoggerCollection : ICollectionFixture<LoggerFixture> { }
}
