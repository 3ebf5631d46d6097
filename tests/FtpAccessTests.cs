using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace CyteTo.Tests
{
    public class FtpAccessTests
    {
        [Fact]
        public void FindsAndDeletesAFileInTheServersFolder()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cyteto-ftp-" + Path.GetRandomFileName())).FullName;
            string file = Path.Combine(Directory.CreateDirectory(Path.Combine(root, "logs")).FullName, "run 1.csv");
            File.WriteAllText(file, "t,v\n");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Debian's python3-pyftpdlib (installed for /usr/bin/python3 by .ci/run).
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m pyftpdlib -i 127.0.0.1 -p {port} -w -d \"{root}\" -u logger -P secret") { UseShellExecute = false, RedirectStandardError = true });
            try
            {
                for (int i = 0; ; i++)
                {
                    try { using (new TcpClient("127.0.0.1", port)) break; }
                    catch (SocketException) when (i < 100) { Thread.Sleep(100); }
                }
                string address = "127.0.0.1:" + port + "/logs";
                Assert.True(FtpAccess.FileExists(address, "logger", "secret", "\\run 1.csv"));
                Assert.False(FtpAccess.FileExists(address, "logger", "wrong", "run 1.csv"));
                Assert.False(FtpAccess.DeleteFile(address, "logger", "secret", "run 2.csv"));
                Assert.True(FtpAccess.DeleteFile(address, "logger", "secret", "run 1.csv"));
                Assert.False(File.Exists(file));
                Assert.False(FtpAccess.FileExists(address, "logger", "secret", "run 1.csv"));
            }
            finally
            {
                server.Kill();
                server.WaitForExit();
            }
        }
    }
}
