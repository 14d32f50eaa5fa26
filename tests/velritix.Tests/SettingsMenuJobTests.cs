using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// The window's settings menus (issue 19): proxy settings, server settings, debug key and exit, run
    /// through Form1's own menu handlers under Xvfb. The browser stand-in writes every page load and every
    /// script the program runs in the page to standard output; the tests read it there. The program's data
    /// folder is a temp dir for each test; the registry values and statics a test changes are put back.
    /// </summary>
    public class SettingsMenuJobTests : IDisposable
    {
        private static readonly string[] ProxyKeys = { "NoProxyServer", "AutoDetectProxy", "ProxyServer", "ProxyPort", "ProxyUsername", "ProxyPassword" };
        private readonly ConsoleCapture _out = new ConsoleCapture();
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "menus-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldDataPath = Form1._strAppDataPath;
        private readonly string[] _oldStatics = { Form1._DefaultURL, Form1._WSAServer, Form1._JACCServer, Form1._strDebugKeySetting };
        private readonly string[] _oldProxy = ProxyKeys.Select(Utilities.ReadRegistryKey).ToArray();

        public SettingsMenuJobTests()
        {
            Form1._strAppDataPath = _dataPath;
        }

        public void Dispose()
        {
            _out.Dispose();
            Form1._strAppDataPath = _oldDataPath;
            Form1._DefaultURL = _oldStatics[0];
            Form1._WSAServer = _oldStatics[1];
            Form1._JACCServer = _oldStatics[2];
            Form1._strDebugKeySetting = _oldStatics[3];
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\AspenDesktop"))
                for (int i = 0; i < ProxyKeys.Length; i++)
                    if (_oldProxy[i] == null)
                        key.DeleteValue(ProxyKeys[i], false);
                    else
                        key.SetValue(ProxyKeys[i], _oldProxy[i]);
        }

        /// <summary>
        /// A proxy on 127.0.0.1 for two requests: the first is asked for credentials (407, Basic), the second
        /// is answered "proxied". Each request's head is added to the log.
        /// </summary>
        private static TcpListener Proxy(StringBuilder log)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                for (int n = 0; n < 2; n++)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StringBuilder head = new StringBuilder();
                        while (!head.ToString().EndsWith("\r\n\r\n"))
                            head.Append((char)stream.ReadByte());
                        lock (log)
                            log.Append(head);
                        string answer = head.ToString().Contains("Proxy-Authorization:")
                            ? "HTTP/1.1 200 OK\r\nContent-Length: 7\r\nConnection: close\r\n\r\nproxied"
                            : "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"p\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n";
                        byte[] bytes = Encoding.ASCII.GetBytes(answer);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                listener.Stop();
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ProxySettingsAreKeptInTheRegistryShownAgainAndPostsGoThroughTheProxy()
        {
            Form1 form = StartWindow();
            StringBuilder seen = new StringBuilder();
            int port = ((IPEndPoint)Proxy(seen).LocalEndpoint).Port;
            Answer<ProxySettingsForm>(dlg =>
            {
                dlg.rbtnManualProxy.Checked = true;
                dlg.txtProxyServer.Text = "127.0.0.1";
                dlg.numProxyPort.Value = port;
                dlg.txtProxyUsername.Text = "puser";
                dlg.txtProxyPassword.Text = "ppass";
            }, DialogResult.OK);
            Click(form, "proxySettingsToolStripMenuItem_Click");
            Assert.Equal(new[] { "0", "0", "127.0.0.1", port.ToString(), "puser", "ppass" },
                ProxyKeys.Select(k => k.StartsWith("Proxy") && k != "ProxyPort" ? Utilities.DecodeParameter(Utilities.ReadRegistryKey(k)) : Utilities.ReadRegistryKey(k)));
            Assert.NotEqual("ppass", Utilities.ReadRegistryKey("ProxyPassword"));

            // The dialog opens on what was kept.
            string shown = null;
            Answer<ProxySettingsForm>(dlg => shown = dlg.rbtnManualProxy.Checked + " " + dlg.txtProxyServer.Text + ":" + dlg.numProxyPort.Value, DialogResult.Cancel);
            Click(form, "proxySettingsToolStripMenuItem_Click");
            Assert.Equal("True 127.0.0.1:" + port, shown);

            // A post goes to the manual proxy, and the kept user and password answer its 407.
            string error = null;
            Assert.Equal("proxied", form.HttpPost("http://velritix.test/api", "a=1", ref error));
            Assert.Contains("POST http://velritix.test/api", seen.ToString());
            Assert.Contains("Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("puser:ppass")), seen.ToString());
        }

        [Fact]
        public void ServerSettingsOpenTheProxyDialogWithoutADebugKeyElseTheServerDialogWhoseChoiceTheNextStartTakes()
        {
            Form1 form = StartWindow();
            bool proxy = false;
            Answer<ProxySettingsForm>(dlg => proxy = true, DialogResult.Cancel);
            Click(form, "serverSettingsToolStripMenuItem_Click");
            Assert.True(proxy);

            Form1._strDebugKeySetting = "dk";
            string page = Path.Combine(Path.GetDirectoryName(typeof(Form1).Assembly.Location), "empty.page");
            Answer<ServerSettingsForm>(dlg =>
            {
                dlg.lblServerURL.Text = page;
                dlg.txtWSAServer.Text = "wsa.test:4530,wsa2.test:4530";
                dlg.txtJACCServer.Text = "jacc.test:4531";
            }, DialogResult.OK);
            // The restart is offered; "No" keeps the program running.
            Answer<Form>(null, DialogResult.No, "MessageBoxForm");
            Click(form, "serverSettingsToolStripMenuItem_Click");
            string xml = File.ReadAllText(Path.Combine(_dataPath, "bin", Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)));
            Assert.Contains("key=\"URL\" value=\"" + page + "\"", xml);
            Assert.Contains("key=\"WSAServer\" value=\"wsa.test:4530,wsa2.test:4530\"", xml);
            Assert.Contains("key=\"JACCServer\" value=\"jacc.test:4531\"", xml);

            // The next start loads the chosen page and takes the first WSA server as its data server.
            Form1._DefaultURL = Form1._WSAServer = "";
            StartWindow();
            Assert.Contains("[load] " + page, _out.Text);
            Assert.Equal("wsa.test:4530", mellaRex.Config.BeltaLia);
        }

        [Fact]
        public void TheDebugKeyMenuSetsTheKeyThatOverridesThePagesDebugKey()
        {
            Form1 form = StartWindow();
            Answer<DebugKey.DebugKeyForm>(dlg => Get<TextBox>(dlg, "txtDebugKey").Text = " dk1 ", DialogResult.OK);
            Click(form, "debugKeyToolStripMenuItem_Click");
            Assert.Equal("dk1", Form1._strDebugKeySetting);

            JsHandler page = Page(form);
            page.sendMessageToClient("ControlApplicationAPI", "{\"OverrideDebugKey\":\"dk1\"}");
            Pump();
            Assert.DoesNotContain("ss_debugkey", _out.Text);
            page.sendMessageToClient("ControlApplicationAPI", "{\"OverrideDebugKey\":\"other\"}");
            Pump();
            Assert.Contains("[script] sessionStorage[\"ss_debugkey\"]=\"dk1\";", _out.Text);
        }

        /// <summary>
        /// Exit ends the program's process, so the window runs in a child process (Mono's C# shell on the built
        /// velritix.exe), which clicks the menu item as the context menu does.
        /// </summary>
        [Fact]
        public void ExitAsksToCloseOpenScreensFirstThenShutsDownAndEndsTheProcess()
        {
            Directory.CreateDirectory(_dataPath);
            string script = Path.Combine(_dataPath, "exit.csx");
            File.WriteAllText(script, @"using System.Reflection; using System.Windows.Forms; using Newtonsoft.Json;
velritix.Form1._strAppDataPath = """ + _dataPath + @""";
var form = new velritix.Form1();
form.Show();
Action pump = () => { for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); } };
pump();
var page = (velritix.JsHandler)typeof(velritix.Form1).GetField(""_jsHandler"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
var exit = (ToolStripMenuItem)typeof(velritix.Form1).GetField(""exitApplicationToolStripMenuItem"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
page.sendMessageToClient(""ControlApplicationAPI"", JsonConvert.SerializeObject(new { OpenNewScreen = JsonConvert.SerializeObject(new { FormID = ""S1"", URL = ""about:blank"" }) }));
pump();
exit.PerformClick();
pump();
Console.WriteLine(""still open"");
page.sendMessageToClient(""ControlApplicationAPI"", JsonConvert.SerializeObject(new { CloseAllForm = """" }));
pump();
exit.PerformClick();
pump();
Console.WriteLine(""still running"");
");
            StringBuilder output = new StringBuilder();
            Process child = Process.Start(new ProcessStartInfo("csharp", "-r:velritix.exe -r:Newtonsoft.Json.dll -r:System.Windows.Forms \"" + script + "\"")
            { WorkingDirectory = Path.GetDirectoryName(typeof(Form1).Assembly.Location), UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            child.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            child.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            child.BeginOutputReadLine();
            child.BeginErrorReadLine();
            bool ended = child.WaitForExit(60000);
            if (!ended)
                child.Kill();
            child.WaitForExit();
            Assert.True(ended, output.ToString());
            string text = output.ToString();
            Assert.Contains("NotifyCommonEvent(\"onClosingForm\"", text);
            Assert.Contains("still open", text);
            Assert.Contains("cef: shutdown", text);
            Assert.DoesNotContain("still running", text);
        }
    }
}
