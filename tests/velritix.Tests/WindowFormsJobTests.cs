using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Window forms opened from the window's menus (issue 19): Symbol info (SIL), System info, the log console's
    /// tables, AAA permission, Market screen and PSIMS, on the stand-in server (stubs/Server, a copy of its data in
    /// a temp dir) where they need one. The browser stand-in writes every script the program runs in the page to
    /// standard output; the tests read it there.
    /// </summary>
    public class WindowFormsJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private readonly ConsoleCapture _out = new ConsoleCapture();

        public void Dispose()
        {
            _out.Dispose();
            Form1._strDebugKeySetting = "";   // the debug key the log console test sets is process-wide
            _server.Dispose();
        }

        /// <summary>The button of a dialog laid out by DialogLayout, by its text.</summary>
        private static Button ButtonOf(Form form, string text)
        {
            return form.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).First(b => b.Text == text);
        }

        /// <summary>
        /// The page answers the two scripts the window runs (the symbol cache as CSV, its date and catalog from local
        /// storage); the CSV is read through Jet, which only Windows has: elsewhere the grid stays empty.
        /// </summary>
        [Fact]
        public void SymbolInfoShowsThePagesSymbolCache()
        {
            Form1 form = new Form1();
            form.Show();
            string page = Path.Combine(Path.GetTempPath(), "sil-" + Guid.NewGuid().ToString("N") + ".page");
            File.WriteAllLines(page, new[]
            {
                JsonConvert.SerializeObject(new { script = "angular.element(document.body).injector().get('symbolInfoLookupDataService').getCacheDataCSVFormat();",
                    result = "SymbolName,ExchangeID\r\nACME,1\r\nGLOBX,1\r\n" }),
                JsonConvert.SerializeObject(new { script = "localStorage.cacheSymbolsInfo;", result = "{\"updateDate\":\"2026-01-05T17:00:00\",\"catalogId\":42}" }),
            });
            Get<CefSharp.WinForms.ChromiumWebBrowser>(form, "_browser").Load(page);
            Assert.True(Wait(() => _out.Text.Contains("[page] end of script"), 20));
            Click(form, "silToolStripMenuItem_Click");
            SILForm sil = null;
            Assert.True(Wait(() => (sil = Application.OpenForms.OfType<SILForm>().FirstOrDefault(f => f.Visible)) != null, 10));
            Assert.Equal("Last update: 05 Jan 2026 17:00:00", sil.lblLastUpdate.Text);
            Assert.Equal("Catalog ID: 42", sil.lblCatalogId.Text);
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Assert.Equal("2 Symbol(s)", sil.lblTotalSymbol.Text);
            else
                Assert.Null(sil.dataGridSIL.DataSource);
            sil.Close();
            File.Delete(page);
        }

        /// <summary>The System info menu opens the System info form.</summary>
        [Fact]
        public void SystemInfoMenuOpensSystemInfo()
        {
            Form1 form = new Form1();
            form.Show();
            bool opened = false;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                SystemInfo_Form si = Application.OpenForms.OfType<SystemInfo_Form>().FirstOrDefault();
                if (si == null || sw.Elapsed < TimeSpan.FromSeconds(3))
                    return;
                opened = true;
                timer.Stop();
                si.Close();
            };
            timer.Start();
            Click(form, "SysInfoToolStripMenuItem_Click");
            Assert.True(opened);
        }

        /// <summary>
        /// After login the log console, opened from its menu, lists the server's exchanges and holidays (stubs/Server/
        /// data/server.json); a holiday list shows its dates; with a debug key set the blackbox tab lists each request
        /// with its reply, and the log shows the App, WSA and BlackBox lines.
        /// </summary>
        [Fact]
        public void LogConsoleShowsExchangesHolidaysBlackboxAndLogs()
        {
            LoggedIn(_server.Port, out Form1 form);
            Timer timer = new Timer { Interval = 100 };
            string dates = null;
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && (f is DebugKey.DebugKeyForm || f is ResultTextViewForm));
                if (dlg is DebugKey.DebugKeyForm)
                {
                    dlg.Controls.OfType<TableLayoutPanel>().First().Controls.OfType<TextBox>().First().Text = "debug";
                    dlg.DialogResult = DialogResult.OK;
                }
                else if (dlg != null)
                {
                    dates = dlg.Text + ": " + ((ResultTextViewForm)dlg).txtResult.Text.Replace("\r\n", ",").Replace("\n", ",");
                    dlg.Close();
                }
            };
            timer.Start();
            Click(form, "debugKeyToolStripMenuItem_Click");
            Get<JsHandler>(form, "_jsHandler").sendMessageToClient("promptUser",
                "{\"$type\":\"BrareLor.BlackboxRequest, BrareLor\",\"ClientSessionID\":\"t-j19\",\"RequestID\":\"bb-log\",\"TypeOfService\":1,\"Data\":\"{}\",\"IsLast\":true,\"IsCompress\":false}");
            Click(form, "logToolStripMenuItem1_Click");
            LogFrm log = Get<LogFrm>(form, "_logFrm");
            ListView lines = Get<ListView>(log, "lvwLog");
            Func<string> text = () => string.Join("\n", lines.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
            Assert.True(Wait(() => log.Visible && text().Contains("BlackBox: Blackbox Response To Web Type : 1 ,"), 20), text());

            Assert.Equal("0 1 MAIN Main board 1 1 0|1 2 IDX Indices 2 1 0", string.Join("|", log.lsvExchangeInfo.Items.Cast<ListViewItem>()
                .Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(7).Select(c => c.Text)))));
            Assert.Equal("1 Main market", string.Join("|", log.lsvHoliday.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text)));
            Get<TabControl>(log, "tabControl1").SelectedTab = Get<TabPage>(log, "tabHoliday");
            log.lsvHoliday.Items[0].Selected = true;
            Click(log, "lsvHoliday_DoubleClick");
            timer.Stop();
            Assert.Equal("Main market: 25/Dec/2024,01/May/2024,15/Apr/2024,01/Jan/2024,", dates);

            Click(log, "btnBlackboxRefresh_Click");
            TreeNode bb = Get<TreeView>(log, "trvBlackbox").Nodes[0];
            Assert.Contains("Req Type:SymbolInfoServiceLookupSymbolResponse(1) - Resp Type:SymbolInfoServiceLookupSymbolResponse(1)", bb.Text);
            Assert.Equal("bb-log", bb.Tag);
            Assert.StartsWith("{\"Result\":\"OK\",\"Symbols\":[{\"Symbol\":\"ACME\"", bb.Nodes[1].Text);
            Assert.Contains("App: Login success", text());
            Assert.Contains("WSA: LogDebug , BrareLor.BlackboxRequest", text());
        }

        /// <summary>
        /// The AAA permission window asks the page for its stored permission data (executeByApp), shows the page's
        /// answer, and saves valid JSON back into the page's session storage; invalid JSON is refused.
        /// </summary>
        [Fact]
        public void AAAPermissionShowsThePagesPermissionsAndSavesOnlyValidJson()
        {
            LoggedIn(_server.Port, out Form1 form);
            JsHandler page = Get<JsHandler>(form, "_jsHandler");
            string shown = null, refused = null;
            int step = 0;
            Timer timer = new Timer { Interval = 100 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    refused = box.Text;
                    box.DialogResult = DialogResult.OK;
                    return;
                }
                AAAPermissionForm aaa = Application.OpenForms.OfType<AAAPermissionForm>().FirstOrDefault(f => f.Visible);
                if (aaa == null)
                    return;
                if (step == 0 && _out.Text.Contains("[script] executeByApp(\"sessionStorage.getItem(\\\"ss_PermissionData\\\")\",\"AAAPermission\")"))
                {
                    // The page's answer: the stored item as a JSON string.
                    page.sendMessageToClient("ControlApplicationAPI", JsonConvert.SerializeObject(new { AAAPermission = JsonConvert.SerializeObject("{\"Chart\":true}") }));
                    step = 1;
                }
                else if (step == 1 && aaa.txtAAAPermission.Text.Contains("Chart"))
                {
                    shown = aaa.txtAAAPermission.Text;
                    aaa.txtAAAPermission.Text = "{\"Chart\":";
                    // Clicked from the message loop, not this tick, so the timer answers the message box it opens.
                    aaa.BeginInvoke((MethodInvoker)(() => ButtonOf(aaa, "Save").PerformClick()));
                    step = 2;
                }
                else if (step == 2 && refused != null)
                {
                    aaa.txtAAAPermission.Text = "{\"Chart\":false}";
                    aaa.BeginInvoke((MethodInvoker)(() => ButtonOf(aaa, "Save").PerformClick()));
                    step = 3;
                }
                if ((step == 3 && _out.Text.Contains("[script] sessionStorage[")) || sw.Elapsed > TimeSpan.FromSeconds(30))
                {
                    timer.Stop();
                    aaa.Close();
                }
            };
            timer.Start();
            Click(form, "aAAPermissionToolStripMenuItem_Click");
            Assert.True(step == 3, "stopped at step " + step);
            Assert.Equal("{\"Chart\":true}", shown.Replace(" ", "").Replace("\r", "").Replace("\n", ""));
            Assert.Equal("Invalid JSON", refused);
            string[] saves = _out.Text.Split('\n').Where(l => l.StartsWith("[script] sessionStorage[")).ToArray();
            Assert.Equal(new[] { "[script] sessionStorage[\"ss_PermissionData\"]=\"{\\\"Chart\\\":false}\";" }, saves.Select(l => l.TrimEnd('\r')));
        }

        /// <summary>
        /// Market screen and PSIMS send the request typed in as a blackbox request of their service (9 and 28) and show
        /// the server's reply (computed from symbols.json and psims/Holdings.csv).
        /// </summary>
        [Fact]
        public void MarketScreenAndPSIMSSendToTheirServicesAndShowTheReply()
        {
            LoggedIn(_server.Port, out Form1 form);
            Func<string, string, string> send = (handler, request) =>
            {
                string reply = null;
                Timer timer = new Timer { Interval = 200 };
                Stopwatch sw = Stopwatch.StartNew();
                timer.Tick += (s, e) =>
                {
                    BlackboxServiceForm dlg = Application.OpenForms.OfType<BlackboxServiceForm>().FirstOrDefault(f => f.Visible);
                    if (dlg == null)
                        return;
                    if (dlg.txtRequest.Text.Length == 0)
                    {
                        dlg.txtRequest.Text = request;
                        ButtonOf(dlg, "Send").PerformClick();
                    }
                    else if (dlg.txtResponse.Text.Length > 0)
                        reply = dlg.Text + ": " + dlg.txtResponse.Text;
                    if (reply != null || sw.Elapsed > TimeSpan.FromSeconds(30))
                    {
                        timer.Stop();
                        dlg.Close();
                    }
                };
                timer.Start();
                Click(form, handler);
                return reply;
            };
            string screen = send("MarketScreenToolStripMenuItem_Click", "{\"$type\":\"BrareLor.MarketScreenRequest, BrareLor\",\"RequestID\":\"ms-7\",\"Type\":\"TopGainers\",\"Query\":\"Exchange=1\",\"IsGetCommand\":true}");
            string psims = send("pSIMSToolStripMenuItem_Click", "{\"$type\":\"BrareLor.PSIMSRequest, BrareLor\",\"PageName\":\"Holdings\",\"Params\":[\"DEMO\"]}");
            Assert.Contains("blackbox 9: {\"$type\":\"BrareLor.MarketScreenRequest, BrareLor\",\"RequestID\":\"ms-7\"", _server.Log);
            Assert.Contains("blackbox 28: {\"$type\":\"BrareLor.PSIMSRequest, BrareLor\",\"PageName\":\"Holdings\"", _server.Log);
            Assert.StartsWith("Market Screen Service: {\"$type\":\"BrareLor.MarketScreenResponse, BrareLor\",\"Type\":\"TopGainers\",\"RequestID\":\"ms-7\"", screen);
            // symbols.json's exchange-1 symbols that gained against Prev, the biggest gain first (ZETA fell)
            Assert.Contains("\"Rows\":[[\"OMEGA\",\"52.40\",\"2.40\",\"4.80\",\"310000\"],[\"ACME\",\"25.50\",\"0.50\",\"2.00\",\"1250000\"],[\"GLOBX\",\"102.75\",\"1.25\",\"1.23\",\"640000\"]]", screen);
            // psims/Holdings.csv's rows of the user named in Params
            Assert.StartsWith("PSIMS: {\"$type\":\"BrareLor.PSIMSResponse, BrareLor\",\"ErrorCode\":0,", psims);
            Assert.Equal("[{\"TableName\":\"Holdings\",\"RowCount\":2,\"Columns\":[\"User\",\"Symbol\",\"Volume\",\"AvgCost\"],\"Rows\":[[\"DEMO\",\"ACME\",\"1000\",\"24.10\"],[\"DEMO\",\"ZETA\",\"5000\",\"10.40\"]]}]",
                (string)Newtonsoft.Json.Linq.JObject.Parse(psims.Substring("PSIMS: ".Length))["Data"]);
        }
    }
}
