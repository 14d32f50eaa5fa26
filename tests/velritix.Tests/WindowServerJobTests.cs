using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Window jobs that need a session (issue 19), on the stand-in server (stubs/Server, a copy of its data in
    /// a temp dir): the File Manager lists the user's client data and shows a file; the session's state calls;
    /// the FF Library, Notification log, Send Notification and Volume at price windows, opened as their menus
    /// open them, over the blackbox (the server's log shows the requests).
    /// </summary>
    public class WindowServerJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private readonly ConsoleCapture _out = new ConsoleCapture();
        private readonly string _user;

        public WindowServerJobTests()
        {
            _user = Path.Combine(_server.Data, "clientdata", "user", "DEMO");
            File.WriteAllText(Path.Combine(_user, "layout.xml"), "<layout/>");
        }

        public void Dispose()
        {
            _out.Dispose();
            _server.Dispose();
        }

        [Fact]
        public void FileManagerListsViewsAndListsByWildcard()
        {
            LoggedIn(_server.Port, out Form1 form);
            string viewed = null, wildcard = null;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            int step = 0;
            timer.Tick += (s, e) =>
            {
                FileManagerForm fm = Application.OpenForms.OfType<FileManagerForm>().FirstOrDefault();
                if (fm == null)
                    return;
                // Result messages are answered.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    box.DialogResult = DialogResult.Yes;
                    return;
                }
                TreeView tree = Get<TreeView>(fm, "tvClientData");
                Func<string, ToolStripButton> button = b => Get<ToolStripButton>(fm, b);
                if (step == 0 && Find(tree.Nodes, "prefs.txt") != null)
                {
                    tree.SelectedNode = Find(tree.Nodes, "prefs.txt");
                    button("btnViewFile").PerformClick();
                    step = 1;
                }
                else if (step == 1 && Application.OpenForms.OfType<FileManagerViewDataForm>().Any())
                {
                    FileManagerViewDataForm view = Application.OpenForms.OfType<FileManagerViewDataForm>().First();
                    viewed = view.txtData.Text;
                    view.Close();
                    // The wildcard list's button (Find) is hidden in the designer: its handler is called.
                    typeof(FileManagerForm).GetMethod("btnWildCard_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(fm, new object[] { null, EventArgs.Empty });
                    step = 5;
                }
                else if (step == 5 && Find(tree.Nodes, "layout.xml") != null && Find(tree.Nodes, "prefs.txt") == null)
                {
                    wildcard = string.Join(",", tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                    step = 6;
                }
                if (step == 6 || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    fm.Close();
                }
            };
            timer.Start();
            typeof(Form1).GetMethod("fileManagerToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.True(step == 6, "stopped at step " + step);
            Assert.Contains("Layout=default", viewed);
            Assert.Equal("layout.xml", wildcard);
        }

        [Fact]
        public void FFLibraryShowsTreePagesPageListSearchAndStatistics()
        {
            LoggedIn(_server.Port, out Form1 form);
            string tree = null, pages = null, ids = null, found = null, stat = null;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                FFLibraryForm ff = Application.OpenForms.OfType<FFLibraryForm>().FirstOrDefault();
                if (ff == null)
                    return;
                TreeView tv = Get<TreeView>(ff, "tvFF");
                if (tree == null && tv.Nodes.Count > 0 && Get<ListView>(ff, "lsvFFPage").Items.Count > 0 && Get<ListView>(ff, "lsvPageID").Items.Count > 0)
                {
                    tree = string.Join("|", tv.Nodes.Cast<TreeNode>().Select(n => n.Text + "[" + n.Nodes.Count + "]")) + " " + Get<ToolStripStatusLabel>(ff, "lblTreeStatus").Text;
                    pages = Get<ToolStripStatusLabel>(ff, "lblFFAllResult").Text;
                    ids = Get<ToolStripStatusLabel>(ff, "lblTotalPageID").Text;
                    Get<ToolStripTextBox>(ff, "txtInputText").Text = "acme";
                    typeof(FFLibraryForm).GetMethod("btnSearch_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ff, new object[] { null, EventArgs.Empty });
                    Get<NumericUpDown>(ff, "numPageID").Value = 101;
                    typeof(FFLibraryForm).GetMethod("btnWriteFFStat_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ff, new object[] { null, EventArgs.Empty });
                }
                if (tree != null && Get<ListView>(ff, "lsvResult").Items.Count > 0 && Get<ToolStripStatusLabel>(ff, "lblWriteStatStatus").Text.Contains("Write FF stat"))
                {
                    found = string.Join(",", Get<ListView>(ff, "lsvResult").Items.Cast<ListViewItem>().Select(i => i.Text)) + " " + Get<ToolStripStatusLabel>(ff, "lblResulCount").Text;
                    stat = Get<ToolStripStatusLabel>(ff, "lblWriteStatStatus").Text;
                }
                if (stat != null || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    ff.Close();
                }
            };
            timer.Start();
            // The Lite item of the FF Library menu: its text is the permission sent.
            typeof(Form1).GetMethod("ffLibraryToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { Get<ToolStripMenuItem>(form, "liteFFPermisionToolStripMenuItem"), EventArgs.Empty });
            // Lite sees the range 100-102 of ff/tree.csv (K102 has no file), not 200; the library lists every page.
            Assert.Equal("(100 - 102): Market pages[3] 1 Nodes,Page Not found: 1 Pages", tree);
            Assert.Equal("3 Pages,K=3 pages", pages);
            Assert.Equal("2 pages", ids);
            Assert.Equal("100,101 2 Pages(s)", found);
            Assert.EndsWith(": Write FF stat success", stat);
            Assert.EndsWith(",DEMO,101,Lite,Direct\n", File.ReadAllText(Path.Combine(_server.Data, "ff", "stats.csv")));
        }

        [Fact]
        public void SendNotificationPushesAndBroadcastsOnlyWhereIsAdminAllows()
        {
            JsHandler page = LoggedIn(_server.Port, out Form1 form);
            string refused = null;
            bool broadcast = false;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
                if (box != null)
                {
                    refused = string.Join("|", box.Controls.Cast<Control>().Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)));
                    box.DialogResult = DialogResult.OK;
                    return;
                }
                MsgForm msg = Application.OpenForms.OfType<MsgForm>().FirstOrDefault(f => f.Visible);
                if (msg == null)
                    return;
                msg.txtMessage.Text = broadcast ? "To all" : "Hello from the test";
                msg.chkboxIncludeTime.Checked = false;
                msg.cboxSpecifiedMessageType.Text = broadcast ? "BROADCAST" : "ALERT";
                msg.DialogResult = DialogResult.OK;
            };
            timer.Start();
            MethodInfo menu = typeof(Form1).GetMethod("notificationToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            menu.Invoke(form, new object[] { null, EventArgs.Empty });
            Assert.True(Wait(() => { lock (_server.Log) return _server.Log.ToString().Contains("Hello from the test"); }, 20), _server.Log.ToString());
            // The push reaches the named user's (here the sender's) sessions as a desktop notice, which the page's
            // GetNotification gives.
            Assert.Contains("aps", Notification(page, null, "Hello from the test"));
            // A broadcast goes out only where IsAdmin allows it (Mono maps the administrator role to root):
            // otherwise it is refused and not sent.
            broadcast = true;
            menu.Invoke(form, new object[] { null, EventArgs.Empty });
            Wait(() => { lock (_server.Log) return _server.Log.ToString().Contains("To all"); }, 3);
            timer.Stop();
            lock (_server.Log)
            {
                if (Form1.IsAdmin())
                    Assert.Null(refused);
                else
                    Assert.Contains("Don't have permission send broadcast message", refused);
                Assert.Equal(Form1.IsAdmin(), _server.Log.ToString().Contains("To all"));
            }
        }

        [Fact]
        public void NotificationLogShowsTokensLogAndSettings()
        {
            string file = Path.Combine(_server.Data, "notifications.json");
            JObject records = JObject.Parse(File.ReadAllText(file));
            foreach (string[] m in new[] { new[] { "DEMO", "PriceAlert", "Last", "ZETA crossed 12.00", "-26" }, new[] { "DEMO", "BroadCast", "SETSummary", "Market closes higher", "-2" },
                new[] { "DEMO", "BroadCast", "Holiday", "Closed on Friday", "-1" }, new[] { "DEMO", "PriceAlert", "Last", "Old alert", "-200" }, new[] { "ADMIN", "PriceAlert", "Last", "Admin's alert", "-1" } })
                ((JArray)records["Log"]).Add(new JObject { ["Login"] = m[0], ["Type"] = m[1], ["SubType"] = m[2], ["Message"] = m[3], ["SentTime"] = DateTime.Now.AddHours(int.Parse(m[4])) });
            File.WriteAllText(file, records.ToString());
            LoggedIn(_server.Port, out Form1 form);
            string tokens = null, log = null, settings = null;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                NotificationLogForm nl = Application.OpenForms.OfType<NotificationLogForm>().FirstOrDefault();
                if (nl == null)
                    return;
                ListView tok = Get<ListView>(nl, "lsvToken"), set = Get<ListView>(nl, "lsvNotiSetting");
                if (tok.Items.Count > 0 && set.Items.Count > 0 && Get<TextBox>(nl, "txtViewLog").Text.Length > 0)
                {
                    tokens = string.Join(",", tok.Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[1].Text)) + " " + Get<ToolStripStatusLabel>(nl, "lblTotalToken").Text;
                    settings = string.Join(",", set.Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[2].Text)) + " " + Get<ToolStripStatusLabel>(nl, "lblNotificationSetting").Text;
                    log = Get<TextBox>(nl, "txtViewLog").Text + Get<ToolStripStatusLabel>(nl, "lblNotificationLog").Text;
                }
                if (log != null || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    nl.Close();
                }
            };
            timer.Start();
            typeof(Form1).GetMethod("notifcationLogToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            // An administrator asks for every user's tokens and settings, anyone else for their own; the login
            // subscribed this desktop (its APPID) as DEMO's.
            if (Form1.IsAdmin())
            {
                Assert.Equal("tok-demo-1/DEMO,tok-admin-1/ADMIN," + Form1.APPID + "/DEMO Total = 3 token(s)", tokens);
                Assert.Equal("DEMO/False,ADMIN/False Total = 2 username(s)", settings);
            }
            else
            {
                Assert.Equal("tok-demo-1/DEMO," + Form1.APPID + "/DEMO Total = 2 token(s)", tokens);
                Assert.Equal("DEMO/False Total = 1 username(s)", settings);
            }
            // DEMO's messages of the last 7 days, of the types and subtypes the window asks for, newest first.
            Assert.Equal(new[] { "Market closes higher", "ZETA crossed 12.00" }, log.Split('\n').Where(l => l.StartsWith("Message : ")).Select(l => l.Substring(10).TrimEnd('\r')));
            Assert.EndsWith("Username[DEMO],Total = 2 message(s)", log);
        }

        [Fact]
        public void VolumeAtPriceAsksForASymbolAndListsItsPriceLevels()
        {
            LoggedIn(_server.Port, out Form1 form);
            string levels = null, totals = null;
            bool sent = false;
            Timer timer = new Timer { Interval = 200 };
            Stopwatch sw = Stopwatch.StartNew();
            timer.Tick += (s, e) =>
            {
                FormVAPClient vap = Application.OpenForms.OfType<FormVAPClient>().FirstOrDefault();
                if (vap == null)
                    return;
                ListView lv = Get<ListView>(vap, "lvVAP");
                if (!sent)
                {
                    sent = true;
                    Get<TextBox>(vap, "txtSymbol").Text = "zeta";
                    Get<NumericUpDown>(vap, "numDaysBack").Value = 2;
                    typeof(FormVAPClient).GetMethod("btnSendReq_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vap, new object[] { null, EventArgs.Empty });
                }
                else if (lv.Items.Count > 0)
                {
                    levels = string.Join("|", lv.Items.Cast<ListViewItem>().Select(i => string.Join(" ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(c => c.Text))));
                    totals = Get<TextBox>(vap, "txtTotalVolume").Text + " " + Get<TextBox>(vap, "txtTotalPriceBar").Text + " " + Get<Label>(vap, "lblTotalDays").Text + " " + Get<TextBox>(vap, "txtSpread").Text;
                }
                if (levels != null || sw.Elapsed > TimeSpan.FromSeconds(60))
                {
                    timer.Stop();
                    vap.Close();
                }
            };
            timer.Start();
            typeof(Form1).GetMethod("volumeAtPriceToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            lock (_server.Log)
                Assert.Contains("\"MsgType\":\"VAPRequest\",\"UpdRealtime\":\"Subscribe\",\"Data\":{\"Symbol\":\"ZETA\",\"DaysBack\":\"2\"", _server.Log.ToString());
            // ZETA's ticks of its last two trade days (stubs/Server/data/ticks/ZETA.csv) by price: sell, buy, auction, total.
            Assert.Equal("9.80 0 3,500 0 3,500|9.85 6,000 0 0 6,000|9.90 4,000 1,500 0 5,500|9.95 3,000 2,000 0 5,000|10.00 0 5,000 0 5,000", levels);
            Assert.Equal("25,000 5 (2 days) 0.05", totals);
        }
    }
}
