/*
 * Wraps a serial port so that every call runs under one lock and records a start timestamp, which
 * a 100 ms watchdog timer checks. A call that overruns the timeout or throws a connection
 * exception triggers a single fault report: the connection is disposed, then the fault callback
 * runs. Writes can also be queued for a background thread to send. After the queue is completed,
 * that thread disposes the device and completes CleanupCompleted. Dispose only marks the
 * connection as closing; the device is released on the writer thread once any blocked driver call
 * returns.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace CyteTo
{
    /// <summary>
    /// The serial port operations SerialPortConnection uses, so the connection does not depend on
    /// SerialPort itself.
    /// </summary>
    internal interface ISerialPortDevice : IDisposable
    {
        string PortName { get; }
        void Open();
        int BytesToRead { get; }
        string ReadExisting();
        string ReadLine();
        void Write(string text);
        void DiscardInBuffer();
        void DiscardOutBuffer();
        bool RtsEnable { set; }
        bool DtrEnable { set; }
    }

    /// <summary>
    /// Forwards each member straight to the wrapped SerialPort with no extra logic.
    /// </summary>
    internal sealed class SerialPortDevice : ISerialPortDevice, IDisposable
    {
        private readonly SerialPort port;

        public SerialPortDevice(SerialPort port) { this.port = port; }
        public string PortName => port.PortName;
        public void Open() => port.Open();
        public int BytesToRead => port.BytesToRead;
        public string ReadExisting() => port.ReadExisting();
        public string ReadLine() => port.ReadLine();
        public void Write(string text) => port.Write(text);
        public void DiscardInBuffer() => port.DiscardInBuffer();
        public void DiscardOutBuffer() => port.DiscardOutBuffer();
        public bool RtsEnable { set => port.RtsEnable = value; }
        public bool DtrEnable { set => port.DtrEnable = value; }
        public void Dispose() => port.Dispose();
    }

    /// <summary>
    /// Bounds every COM operation with a watchdog and confines new use after
    /// the first transport fault. A blocking driver may keep cleanup pending,
    /// but that pending handle is never exposed for reconnection.
    /// </summary>
    internal sealed class SerialPortConnection : IDisposable
    {
        /// <summary>
        /// Serializes all device access, so a queued write never overlaps a direct call. The writer
        /// thread also takes this lock before disposing the device, so disposal waits for any call
        /// still in progress.
        /// </summary>
        private readonly object ioSync = new object();
        private readonly ISerialPortDevice device;
        /// <summary>
        /// The bounded capacity of 256 limits queued output; QueueWrite treats a full queue as a
        /// fault instead of blocking.
        /// </summary>
        private readonly BlockingCollection<PendingWrite> writes =
            new BlockingCollection<PendingWrite>(256);

        /// <summary>
        /// Completed only by the writer thread, after the device is disposed. Continuations run
        /// asynchronously so awaiting code does not run on that thread.
        /// </summary>
        private readonly TaskCompletionSource<bool> cleanup =
            new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Each queued write stores the epoch current when it was queued. CancelPendingWrites
        /// increments the epoch, and the write is skipped if its stored epoch no longer matches.
        /// </summary>
        private int writeEpoch;

        private readonly Action<SerialPortConnection, string, Exception> fault;
        private readonly Action<string, Exception> log;
        private readonly Timer watchdog;
        private readonly int operationTimeoutMilliseconds;
        private int closing;
        /// <summary>
        /// Lets ReportFault proceed only once, so the fault callback runs at most once per
        /// connection.
        /// </summary>
        private int faultReported;
        private volatile bool open;
        /// <summary>
        /// Stopwatch timestamp of the running operation, or 0 when idle; the watchdog reads it from
        /// another thread.
        /// </summary>
        private long operationStarted;
        private string activeOperation;

        public string PortName { get; }
        public bool IsOpen => open && Volatile.Read(ref closing) == 0;
        public Task CleanupCompleted => cleanup.Task;

        public SerialPortConnection(ISerialPortDevice device,
            Action<SerialPortConnection, string, Exception> fault,
            Action<string, Exception> log,
            int operationTimeoutMilliseconds = 3000)
        {
            this.device = device;
            this.fault = fault;
            this.log = log;
            this.operationTimeoutMilliseconds = operationTimeoutMilliseconds;
            PortName = device.PortName;
            // The watchdog first checks after 100 ms and then every 100 ms, so an overrun is
            // detected up to about 100 ms late.
            watchdog = new Timer(CheckOperation, null, 100, 100);
            // The writer thread is a background thread, so it does not keep the process alive. It
            // also performs the final cleanup.
            new Thread(WriteLoop) { IsBackground = true,
                Name = "COM writer/cleanup " + PortName }.Start();
        }

        private T Execute<T>(string operation, Func<T> action)
        {
            try
            {
                lock (ioSync)
                {
                    // Checked inside the lock, so a caller waiting behind a stalled call fails
                    // immediately once the connection has been disposed.
                    if (Volatile.Read(ref closing) != 0)
                        throw new ObjectDisposedException(PortName);
                    activeOperation = operation;
                    Interlocked.Exchange(ref operationStarted, Stopwatch.GetTimestamp());
                    try
                    {
                        T result = action();
                        // A call that returns after closing began, for example after the watchdog
                        // fired, is reported as disposed and its result is discarded.
                        if (Volatile.Read(ref closing) != 0)
                            throw new ObjectDisposedException(PortName);
                        return result;
                    }
                    finally { Interlocked.Exchange(ref operationStarted, 0); }
                }
            }
            catch (Exception ex) when (IsConnectionException(ex) &&
                !(ex is ObjectDisposedException && Volatile.Read(ref closing) != 0))
            {
                // A ReadLine timeout only means no full line has arrived yet, so it is rethrown
                // without closing the connection. Every other connection exception, including
                // timeouts from other operations, faults the connection first.
                if (!(ex is TimeoutException) || operation != "ReadLine")
                    ReportFault(operation, ex);
                throw;
            }
        }

        internal static bool IsConnectionException(Exception ex)
        {
            return ex is IOException || ex is InvalidOperationException ||
                ex is UnauthorizedAccessException || ex is TimeoutException ||
                ex is Win32Exception || ex is SecurityException;
        }

        private void ReportFault(string operation, Exception ex)
        {
            if (Interlocked.Exchange(ref faultReported, 1) != 0) return;
            // Disposing before the callback runs means IsOpen already reads false inside the
            // callback.
            Dispose();
            try { fault?.Invoke(this, operation, ex); }
            catch (Exception callbackEx) { Log("disconnect callback", callbackEx); }
        }

        private void CheckOperation(object unused)
        {
            long started = Interlocked.Read(ref operationStarted);
            if (started == 0L || Volatile.Read(ref closing) != 0) return;
            double seconds = (Stopwatch.GetTimestamp() - started) /
                (double)Stopwatch.Frequency;
            if (seconds * 1000d >= operationTimeoutMilliseconds &&
                Interlocked.Read(ref operationStarted) == started)
            {
                ReportFault(activeOperation, new IOException("Serial driver operation exceeded " +
                    operationTimeoutMilliseconds + " ms. Cleanup/reconnection waits for the driver to return."));
            }
        }

        private void Log(string operation, Exception ex = null)
        {
            // Errors thrown by the log callback are swallowed, so logging cannot interrupt fault
            // handling or cleanup.
            try { log?.Invoke(PortName + " " + operation, ex); } catch { }
        }

        public void Open() => Execute("Open", delegate
        {
            device.Open();
            // IsOpen becomes true only after the device has opened without throwing.
            open = true;
            return true;
        });

        public int BytesToRead => Execute("BytesToRead", () => device.BytesToRead);
        public string ReadExisting() => Execute("ReadExisting", device.ReadExisting);
        public string ReadLine() => Execute("ReadLine", device.ReadLine);
        public void Write(string text) => Execute("Write", delegate { device.Write(text); return true; });
        public void DiscardInBuffer() => Execute("DiscardInBuffer", delegate
        { device.DiscardInBuffer(); return true; });
        public void DiscardOutBuffer() => Execute("DiscardOutBuffer", delegate
        { device.DiscardOutBuffer(); return true; });
        public bool RtsEnable { set => Execute("RtsEnable", delegate
        { device.RtsEnable = value; return true; }); }
        public bool DtrEnable { set => Execute("DtrEnable", delegate
        { device.DtrEnable = value; return true; }); }

        public void CancelPendingWrites()
        {
            // Incrementing the epoch first makes a write that the writer thread has already taken,
            // but not yet sent, skip its output. The loop then empties everything still queued.
            Interlocked.Increment(ref writeEpoch);
            while (writes.TryTake(out _)) { }
        }

        public void PulseReset()
        {
            CancelPendingWrites();
            Execute("hardware reset pulse", delegate
            {
                device.DiscardInBuffer();
                device.DiscardOutBuffer();
                device.RtsEnable = true;
                device.DtrEnable = false;
                // The lock is held for the whole 2000 ms pause, so direct calls and queued writes
                // wait. The operation timeout must be longer than this pause, or the watchdog
                // reports the pulse as a stalled call.
                Thread.Sleep(2000);
                // If the connection is disposed during the pause, the lines are not toggled again.
                if (Volatile.Read(ref closing) != 0)
                    throw new ObjectDisposedException(PortName);
                device.RtsEnable = true;
                device.DtrEnable = true;
                device.DiscardInBuffer();
                device.DiscardOutBuffer();
                return true;
            });
        }

        public bool QueueWrite(string text)
        {
            if (!IsOpen) return false;
            try
            {
                if (writes.TryAdd(new PendingWrite {
                    Text = text,
                    Epoch = Volatile.Read(ref writeEpoch)
                })) return true;
                // A full queue of 256 pending writes faults and disposes the connection, and the
                // method returns false.
                ReportFault("QueueWrite", new IOException("Serial output queue is full; cancelling this connection."));
            }
            catch (InvalidOperationException) { }
            return false;
        }

        private void WriteLoop()
        {
            try
            {
                // Blocks until an item arrives. The enumeration ends once Dispose has called
                // CompleteAdding and the queue is empty.
                foreach (PendingWrite pending in writes.GetConsumingEnumerable())
                {
                    // After closing begins, the remaining items are drained without being written,
                    // so the loop reaches cleanup quickly.
                    if (Volatile.Read(ref closing) != 0) continue;
                    try
                    {
                        Execute("queued Write", delegate
                        {
                            // The epoch is compared inside the lock, so a cancellation made before
                            // this write acquired the lock suppresses it.
                            if (pending.Epoch == Volatile.Read(ref writeEpoch))
                                device.Write(pending.Text);
                            return true;
                        });
                    }
                    catch (ObjectDisposedException) when (Volatile.Read(ref closing) != 0) { }
                    catch (Exception ex)
                    {
                        // Catches every exception, including kinds Execute does not classify.
                        // Because of the once-only guard in ReportFault, a repeated report has no
                        // effect.
                        ReportFault("queued Write", ex);
                    }
                }
            }
            catch (Exception ex) { ReportFault("writer loop", ex); }
            finally
            {
                // Taking ioSync here makes device disposal wait for any driver call still blocked;
                // while it waits, CleanupCompleted stays incomplete.
                try { lock (ioSync) device.Dispose(); }
                catch (Exception ex) { Log("Dispose failed", ex); }
                finally
                {
                    watchdog.Dispose();
                    Log("cleanup completed");
                    cleanup.TrySetResult(true);
                }
            }
        }

        public void Close() => Dispose();
        public void Dispose()
        {
            // Only the first call proceeds; Close and any later Dispose calls return immediately.
            if (Interlocked.Exchange(ref closing, 1) != 0) return;
            open = false;
            watchdog.Dispose();
            // Completing the queue ends the writer loop, which then releases the device.
            writes.CompleteAdding();
            Log("cleanup requested");
            // Two seconds later this only logs if cleanup has not finished; it has no other
            // effect.
            Task.Delay(2000).ContinueWith(delegate
            {
                if (!cleanup.Task.IsCompleted)
                    Log("cleanup still pending; reconnection suspended");
            }, TaskScheduler.Default);
        }

        private sealed class PendingWrite
        {
            public string Text;
            public int Epoch;
        }
    }
}
