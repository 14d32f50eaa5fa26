using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Jobs of the window itself (issue 19): the page's control-API calls and the window menus, run through
    /// Form1 under Xvfb. The browser stand-in writes every script the program runs in the page to standard
    /// output; the tests read it there. The program's data folder is a temp dir for each test.
    /// </summary>
    public class WindowJobTests : IDisposable
    {
        private readonly ConsoleCapture _out = new ConsoleCapture();
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "j19-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldDataPath = Form1._strAppDataPath;

        public WindowJobTests()
        {
            Form1._strAppDataPath = _dataPath;
        }

        public void Dispose()
        {
            _out.Dispose();
            Form1._strAppDataPath = _oldDataPath;
        }

        private static void Api(Form1 form, string fn, string param)
        {
            JsHandler page = Page(form);
            page.sendMessageToClient("ControlApplicationAPI", Newtonsoft.Json.JsonConvert.SerializeObject(new System.Collections.Generic.Dictionary<string, string> { { fn, param } }));
            Pump();
        }

        private string Scripts()
        {
            return _out.Text;
        }

        private static IList Screens(Form1 form)
        {
            return Get<IList>(form, "_lstOfForm");
        }

        [Fact]
        public void ScreensOpenTakeATitleComeToFrontShowInTheWorkspaceAndClose()
        {
            Form1 form = StartWindow();
            Api(form, "OpenNewScreen", "{\"FormID\":\"S1\",\"Title\":\"Screen 1\",\"URL\":\"about:blank\",\"WindowPosition\":\"10,20,300,200\",\"WindowState\":\"0\"}");
            Api(form, "OpenNewScreen", "{\"FormID\":\"S2\",\"Title\":\"Screen 2\",\"URL\":\"about:blank\",\"AlwaysOnTop\":\"true\"}");
            Assert.Equal(2, Screens(form).Count);
            // The same ID opens no second window.
            Api(form, "OpenNewScreen", "{\"FormID\":\"S1\",\"Title\":\"Again\",\"URL\":\"about:blank\"}");
            Assert.Equal(2, Screens(form).Count);

            Api(form, "SetTitle", "{\"FormID\":\"S1\",\"Title\":\"Renamed\"}");
            Api(form, "SendSymbolToScreen", "{\"FormID\":\"S1\",\"Symbol\":\"PTT\"}");
            Api(form, "BringToFront", "{\"FormID\":\"S2\"}");
            ScreenForm s1 = Screens(form).Cast<ScreenForm>().First(f => f.WindowsState.FormID == "S1");
            Assert.Equal("Renamed", s1.Text);

            Api(form, "GetWorkspace", "{\"CallbackFn\":\"ws({0})\"}");
            string ws = Scripts().Split('\n').Last(l => l.StartsWith("[script] ws("));
            Assert.Contains("\\\"FormID\\\":\\\"S1\\\"", ws);
            Assert.Contains("\\\"FormID\\\":\\\"S2\\\"", ws);
            Assert.Contains("about:blank", ws);

            Api(form, "CloseFormByID", "{\"FormID\":\"S1\"}");
            Assert.Equal(1, Screens(form).Count);
            Assert.Contains("NotifyCommonEvent(\"onCloseForm\",'{\"formId\": \"S1\"}')", Scripts());
            Api(form, "CloseAllForm", "");
            Assert.Equal(0, Screens(form).Count);
        }

        [Fact]
        public void StateVariablesAndPageDataGoThroughTheStateFileAndTheCipher()
        {
            Form1 form = StartWindow();
            string state = Path.Combine(_dataPath, "state", "appstate.xml");
            Api(form, "PutVar", "{\"Key\":\"k1\",\"Value\":\"v1\"}");
            Api(form, "PutVar", "{\"Key\":\"k2\",\"Value\":\"v2\"}");
            Api(form, "PutVar", "{\"Key\":\"k1\",\"Value\":\"v3\"}");
            string xml = File.ReadAllText(state);
            Assert.Equal(1, xml.Split(new[] { "key=\"k1\"" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("key=\"k2\"", xml);
            Assert.DoesNotContain("value=\"v", xml);
            Api(form, "GetVar", "{\"Key\":\"k1\",\"CallbackFn\":\"got({0})\"}");
            Assert.Contains("[script] got(\"v3\")", Scripts());

            Api(form, "EncryptData", "{\"Text\":\"zeta\",\"CallbackFn\":\"enc({0})\"}");
            string enc = Scripts().Split('\n').Last(l => l.StartsWith("[script] enc(\"")).Substring("[script] enc(\"".Length).TrimEnd(')', '"');
            Api(form, "DecryptData", "{\"Text\":\"" + enc + "\",\"CallbackFn\":\"dec({0})\"}");
            Assert.Contains("[script] dec(\"zeta\")", Scripts());
            // A text that was never encrypted decodes to "".
            Api(form, "DecryptData", "{\"Text\":\"zeta\",\"CallbackFn\":\"bad({0})\"}");
            Assert.Contains("[script] bad(\"\")", Scripts());

            Api(form, "RemoveVar", "{\"Key\":\"k1\"}");
            xml = File.ReadAllText(state);
            Assert.DoesNotContain("key=\"k1\"", xml);
            Api(form, "GetVar", "{\"Key\":\"k1\",\"CallbackFn\":\"gone({0})\"}");
            Assert.Contains("[script] gone(\"\")", Scripts());
            Assert.Contains("key=\"k2\"", xml);
            Api(form, "RemoveAllVar", "");
            Assert.DoesNotContain("key=\"k2\"", File.ReadAllText(state));
        }

        [Fact]
        public void DeviceClipboardLogBalloonAndParametersCalls()
        {
            Form1 form = StartWindow();
            Api(form, "CopyToClipboard", "{\"Text\":\"copied text\"}");
            Assert.Equal("copied text", Clipboard.GetText());

            Api(form, "GetDeviceInfo", "{\"CallbackFn\":\"dev({0},{1})\"}");
            Assert.Contains("\"" + Environment.MachineName + "\")", Scripts().Split('\n').Last(l => l.StartsWith("[script] dev(")));

            Api(form, "WriteLog", "{\"message\":\"a line from the page\"}");
            Assert.Contains("a line from the page", File.ReadAllText(Path.Combine(_dataPath, "bin", "log", "log.txt")));

            // Without a session the connection state is unknown.
            Api(form, "GetAspenConnectionState", "{\"CallbackFn\":\"con({0})\"}");
            Assert.Contains("[script] con(\"Unknown\")", Scripts());

            Api(form, "InjectAppParameters", "{\"dk_actualshare\":\"true\"}");
            Assert.True(mellaRex.AspenQuote.UseActualShare);
            mellaRex.AspenQuote.UseActualShare = false;

            Api(form, "PlaySound", "none.wav");
        }

        [Fact]
        public void WindowMenusChangeTheWindowAndKeepTheSettingInTheUserConfig()
        {
            Form1 form = StartWindow();
            string config = Path.Combine(_dataPath, "bin", Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));

            Click(form, "showCaptionToolStripMenuItem_Click");
            Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
            Click(form, "alwaysOnTopToolStripMenuItem_Click");
            Assert.True(form.TopMost);
            Click(form, "fullScreenToolStripMenuItem_Click");
            Assert.Equal(Screen.FromControl(form).Bounds, form.Bounds);
            Click(form, "fullScreenToolStripMenuItem_Click");
            Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
            string xml = File.ReadAllText(config);
            Assert.Contains("key=\"ShowCaption\" value=\"false\"", xml);
            Assert.Contains("key=\"AlwaysOnTop\" value=\"true\"", xml);
            Assert.Contains("key=\"FullScreen\" value=\"false\"", xml);

            // Settings that need a restart ask first; "No" keeps the program running.
            Answer<Form>(null, DialogResult.No, "MessageBoxForm");
            Click(form, "tseLiteToolStripMenuItem_Click");
            Answer<Form>(null, DialogResult.No, "MessageBoxForm");
            Click(form, "phoneModeToolStripMenuItem_Click");
            xml = File.ReadAllText(config);
            Assert.Contains("key=\"TSESetting\" value=\"lite\"", xml);
            Assert.Contains("key=\"PhoneMode\" value=\"true\"", xml);

            Click(form, "reloadToolStripMenuItem_Click");
            Assert.True(Scripts().Split('\n').Count(l => l.StartsWith("[load]")) >= 2);

            Answer<AboutBox>(null, DialogResult.OK);
            Click(form, "aboutToolStripMenuItem_Click");
        }

        [Fact]
        public void TwentyPingsOpenTheLogConsoleWhichShowsThePagesLog()
        {
            Form1 form = StartWindow();
            LogFrm log = Get<LogFrm>(form, "_logFrm");
            for (int i = 0; i < 19; i++)
                Api(form, "PingToCon", "");
            Assert.False(log.Visible);
            Api(form, "PingToCon", "");
            Assert.True(log.Visible);
            Page(form).sendMessageToClient("printLog", "a page log line");
            Pump();
            ListView lvw = Get<ListView>(log, "lvwLog");
            Assert.Contains(lvw.Items.Cast<ListViewItem>(), item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(si => si.Text.Contains("Web: a page log line")));
        }
    }
}
