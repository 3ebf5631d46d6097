using System;
using System.Configuration;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CyteTo.Tests
{
    [Collection("logger")]
    public class OnlineJobTests
    {
        private readonly LoggerFixture _logger;

        public OnlineJobTests(LoggerFixture logger) { _logger = logger; }

        [Fact]
        public void NewerVersionOnlineShowsTheUpdateLinkAndAnEqualOneHidesIt()
        {
            // tests/App.config points the program's UpdateVersionUrl at this machine.
            string url = ConfigurationManager.AppSettings["UpdateVersionUrl"];
            string current = typeof(Form1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];
            var version = new Version(current);
            string served = new Version(version.Major, version.Minor, version.Build + 1).ToString();
            var listener = new HttpListener();
            listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
            listener.Start();
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext request;
                    try { request = listener.GetContext(); }
                    catch (Exception) { return; }
                    byte[] body = Encoding.ASCII.GetBytes(request.Request.Url.AbsolutePath == new Uri(url).AbsolutePath ? served + "\n" : "");
                    request.Response.OutputStream.Write(body, 0, body.Length);
                    request.Response.Close();
                }
            });
            try
            {
                var link = _logger.Named<LinkLabel>("SWUpdateAvailable");
                var timer = (Timer)typeof(Form1).GetField("timer2", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_logger.Form);
                Action tick = () => typeof(Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timer, new object[] { EventArgs.Empty });

                _logger.Ui(tick);
                _logger.WaitUntil(() => link.Visible, 20, "the update link");
                Assert.Equal("Software update available: " + served, _logger.Ui(() => link.Text));

                served = current;
                _logger.Ui(tick);
                _logger.WaitUntil(() => !link.Visible, 20, "the update link to hide");
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
