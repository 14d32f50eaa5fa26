using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Issue 18's page jobs through Form1 and ServerHandler against the stand-in server (stubs/Server, started
    /// here on a free port with a copy of its data folder): news, fixed-format pages, client data, blackbox
    /// requests and the server's notices. Runs under Xvfb.
    /// </summary>
    public class NewsDataBlackboxJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private readonly List<string> _seen = new List<string>();
        private JsHandler _page;
        private Form1 _form;

        public NewsDataBlackboxJobTests()
        {
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private static int Count(string text, string part)
        {
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        private static string NewsId(string id)
        {
            return BitConverter.ToString(Encoding.ASCII.GetBytes(id.PadRight(32, '\0'))).Replace("-", "");
        }

        private const string Search = ",\"SearchParameter\":{\"ReturnCount\":1,\"DateFrom\":\"2024-01-01T00:00:00\",\"DateTo\":\"2024-12-31T00:00:00\",\"OldestFirst\":false}";

        [Fact]
        public void NewsOpensPagesHeadlinesReadsAStoryAndAlertsUntilTheSessionCloses()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            Send(_page, "OpenNewsServiceRequest", "");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.OpenNewsServiceResponse, BrareLor", "http://127.0.0.1/news/"));

            // Newest first, one a page: the index item, then (next) the older Acme item, then (previous) back.
            Send(_page, "HeadlineRequest", Search + ",\"SessionID\":1,\"TurnAround\":1");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.HeadlineResponse, BrareLor", "\"TurnAround\":1,", "Main board index opens higher"));
            Send(_page, "HeadlineRequest", Search + ",\"IsNext\":true,\"SessionID\":1,\"TurnAround\":2,\"NewsID\":\"" + NewsId("N20240604-0002") + "\",\"DisplayTime\":\"2024-06-04T10:05:00\"");
            string next = PollFor(_page, _seen, "BrareLor.HeadlineResponse, BrareLor", "\"TurnAround\":2,");
            Assert.Contains("Acme Industries reports higher quarterly profit", next);
            Assert.DoesNotContain("Main board index", next);
            Send(_page, "HeadlineRequest", Search + ",\"IsPrev\":true,\"SessionID\":1,\"TurnAround\":3,\"NewsID\":\"" + NewsId("N20240604-0001") + "\",\"DisplayTime\":\"2024-06-04T09:15:00\"");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.HeadlineResponse, BrareLor", "\"TurnAround\":3,", "Main board index opens higher"));

            Send(_page, "StoryRequest", ",\"NEWSID\":\"" + NewsId("N20240604-0001") + "\",\"SessionID\":1,\"TurnAround\":4,\"DisplayTime\":\"2024-06-04T09:15:00\"");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.StoryResponse, BrareLor", "quarterly net profit rose 12 percent"));

            // A headline that arrives while the query is open comes as an alert.
            File.WriteAllText(Path.Combine(_server.Data, "news", "0100.json"), "{\"Id\":\"N20240605-0001\",\"Time\":\"2024-06-05T09:00:00\",\"Source\":\"MKT\",\"Headline\":\"Index closes at a record\",\"Story\":\"-\",\"Symbol\":\"MAINIDX\"}");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.HeadlineResponse, BrareLor", "Index closes at a record"));

            // Once the session is closed, new headlines no longer come; the service closes and opens again.
            Send(_page, "CloseNewsSessionRequest", ",\"SessionID\":1");
            System.Threading.Thread.Sleep(1000);
            File.WriteAllText(Path.Combine(_server.Data, "news", "0101.json"), "{\"Id\":\"N20240605-0002\",\"Time\":\"2024-06-05T10:00:00\",\"Source\":\"MKT\",\"Headline\":\"Late headline\",\"Story\":\"-\",\"Symbol\":\"MAINIDX\"}");
            System.Threading.Thread.Sleep(2500);
            Send(_page, "CloseNewsServiceRequest", "");
            Send(_page, "HeadlineRequest", Search + ",\"SessionID\":2,\"TurnAround\":5");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.OpenNewsServiceResponse, BrareLor"));
            string after = PollFor(_page, _seen, "BrareLor.HeadlineResponse, BrareLor", "\"TurnAround\":5,");
            Assert.Contains("Late headline", after);
            Assert.DoesNotContain(_seen, m => m.Contains("Late headline"));
        }

        [Fact]
        public void FixedFormatPageAndItsNotice()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            Send(_page, "GetFFRequest", ",\"RequestID\":\"ff-1\",\"Page\":100,\"PageType\":0,\"BtMode\":0");
            string page = PollFor(_page, _seen, "BrareLor.GetFFResponse, BrareLor", "ff-1");
            Assert.Contains("MARKET SUMMARY", page);
            Send(_page, "GetFFRequest", ",\"RequestID\":\"ff-2\",\"Page\":100,\"PageType\":0,\"BtMode\":4");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.GetFFResponse, BrareLor", "ff-2", "\"PageNo\":\"101\""));

            File.AppendAllText(Path.Combine(_server.Data, "ff", "K101.txt"), "UPDATED\n");
            File.SetLastWriteTimeUtc(Path.Combine(_server.Data, "ff", "K101.txt"), DateTime.UtcNow.AddMinutes(1));
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.FFNotice, BrareLor", "\"PageID\":101,"));
        }

        [Fact]
        public void APaddedPageUnderAHundredKeepsItsWholeNumber()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            // The server's reply for Thai page 12 (pad "T"): the 154-byte page header (page @2, flags @14: a text
            // page, pad @20) and its text, packed as one byte phase of 160 bytes (stream header 0x89 0xF8).
            byte[] holder = new byte[160];
            holder[2] = 12; holder[14] = 1; holder[20] = (byte)'T';
            Encoding.ASCII.GetBytes("PAGE12").CopyTo(holder, 154);
            byte[] reply = new byte[23 + holder.Length];
            reply[17] = 12; reply[19] = 2 + 160; reply[21] = 0x89; reply[22] = 0xF8;
            holder.CopyTo(reply, 23);
            Assembly app = typeof(Form1).Assembly;
            object rqst = Activator.CreateInstance(app.GetType("AM.SelreVel.Core.Msg.asapClientRqst.GetFFRqst"), BindingFlags.NonPublic | BindingFlags.Instance, null,
                new object[] { 12, 0, new SelreVel.Core.API.Util.BTSearchType(SelreVel.Core.API.Util.BTSearchType.ScanType.BTEQ), 12, 0 }, null);
            rqst.GetType().GetField("RequestID").SetValue(rqst, "ff-12");
            object resp = Activator.CreateInstance(app.GetType("AM.SelreVel.Core.Msg.asapServerResp.GetFFResp"), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reply }, null);
            resp.GetType().GetProperty("Rqst", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(resp, rqst);
            mellaRex.ServerHandler server = Get<mellaRex.ClientSession>(_form, "_cs").Server;
            typeof(mellaRex.ServerHandler).GetMethod("HandleFFResponse", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, new[] { resp });
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.GetFFResponse, BrareLor", "ff-12", "\"PageNo\":\"T12\"", "PAGE12"));
        }

        [Fact]
        public void ClientDataRequestsWorkOnTheServersFolder()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            string home = Path.Combine(_server.Data, "clientdata", "user", "DEMO");
            Send(_page, "ClientDataCreateDirRequest", ",\"ID\":\"cd-1\",\"Branch\":0,\"Path\":\"notes\"");
            Assert.Contains("\"Success\":true", PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-1"));
            Assert.True(Directory.Exists(Path.Combine(home, "notes")));

            Send(_page, "ClientDataWriteFileRequest", ",\"ID\":\"cd-2\",\"Branch\":0,\"Filename\":\"notes/today.txt\",\"Data\":\"buy ACME at 25\"");
            Assert.Contains("\"Success\":true", PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-2"));
            // The reply comes with the request that names the file; its bytes follow in the next one.
            string written = Path.Combine(home, "notes", "today.txt");
            for (int i = 0; i < 50 && new FileInfo(written).Length == 0; i++) System.Threading.Thread.Sleep(100);
            Assert.Equal("buy ACME at 25", File.ReadAllText(written));

            Send(_page, "ClientDataGetFileRequest", ",\"ID\":\"cd-3\",\"Branch\":0,\"Filename\":\"prefs.txt\"");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-3", "Layout=default"));

            Send(_page, "ClientDataGetFileInfoRequest", ",\"ID\":\"cd-4\",\"Branch\":0,\"Path\":\"notes/today.txt\"");
            string info = PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-4");
            Assert.Contains("\"Exists\":true", info);
            Assert.Contains("\"IsDirectory\":false", info);
            Assert.Contains("\"FileSize\":14", info);

            Send(_page, "ClientDataDirRequest", ",\"ID\":\"cd-5\",\"Branch\":0,\"Path\":\"\",\"Recursive\":true");
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-5", "today.txt", "prefs.txt"));

            File.WriteAllText(Path.Combine(home, "notes", "skip.csv"), "x");
            Send(_page, "ClientDataDirExRequest", ",\"ID\":\"cd-6\",\"Branch\":0,\"Path\":\"notes/*.txt\",\"Recursive\":false");
            string dirEx = PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-6");
            Assert.Contains("today.txt", dirEx);
            Assert.DoesNotContain("skip.csv", dirEx);

            Send(_page, "ClientDataRenameRequest", ",\"ID\":\"cd-7\",\"Branch\":0,\"SourcePath\":\"notes/today.txt\",\"DestPath\":\"notes/old.txt\"");
            Assert.Contains("\"Success\":true", PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-7"));
            Assert.True(File.Exists(Path.Combine(home, "notes", "old.txt")));

            Send(_page, "ClientDataDeleteRequest", ",\"ID\":\"cd-8\",\"Branch\":0,\"Path\":\"notes\"");
            Assert.Contains("\"Success\":true", PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-8"));
            Assert.False(Directory.Exists(Path.Combine(home, "notes")));
            Send(_page, "ClientDataDeleteRequest", ",\"ID\":\"cd-9\",\"Branch\":0,\"Path\":\"notes\"");
            Assert.Contains("\"Success\":false", PollFor(_page, _seen, "BrareLor.FileServiceResponse, BrareLor", "cd-9"));
        }

        /// <summary>The page's symbol search (blackbox 1) over the server's symbols: asked in two parts, then compressed.</summary>
        [Fact]
        public void BlackboxRequestsAreJoinedPerRequestIdAndCompressedWhenAsked()
        {
            string symbols = Path.Combine(_server.Data, "symbols.json");
            File.WriteAllText(symbols, File.ReadAllText(symbols).Replace("Acme Industries", "Acme Caf\u00e9 Industries"));
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            Send(_page, "BlackboxRequest", ",\"RequestID\":\"bb-1\",\"TypeOfService\":1,\"Data\":\"{\\\"Query\\\":\\\"caf\u00e9 \",\"IsLast\":false");
            Send(_page, "BlackboxRequest", ",\"RequestID\":\"bb-1\",\"TypeOfService\":1,\"Data\":\"acme\\\"}\",\"IsLast\":true");
            Assert.Contains("[{\\\"Symbol\\\":\\\"ACME\\\",\\\"Name\\\":\\\"Acme Caf\u00e9 Industries\\\"}]", PollFor(_page, _seen, "BrareLor.BlackboxResponse, BrareLor", "bb-1"));

            Send(_page, "BlackboxRequest", ",\"RequestID\":\"bb-2\",\"TypeOfService\":1,\"Data\":\"{\\\"Query\\\":\\\"caf\u00e9 caf\u00e9 caf\u00e9\\\"}\",\"IsLast\":true,\"IsCompress\":true");
            string packed = PollFor(_page, _seen, "BrareLor.BlackboxResponse, BrareLor", "bb-2");
            Assert.Contains("\"IsCompress\":true", packed);
            Assert.Contains("[{\\\"Symbol\\\":\\\"ACME\\\",\\\"Name\\\":\\\"Acme Caf\u00e9 Industries\\\"}]", packed);
        }

        /// <summary>A last part with no RequestID is sent on its own, and its answer reaches the page.</summary>
        [Fact]
        public void BlackboxRequestWithoutRequestIdIsAnswered()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            Send(_page, "BlackboxRequest", ",\"TypeOfService\":1,\"Data\":\"{\\\"Query\\\":\\\"acme\\\"}\",\"IsLast\":true");
            Assert.NotNull(PollFor(_page, _seen, 20, "BrareLor.BlackboxResponse, BrareLor", "\\\"Symbol\\\":\\\"ACME\\\""));
        }

        [Fact]
        public void ServerNoticesReachThePageTheLogWindowAndTheServer()
        {
            _page = LoggedIn(_server.Port, out _form, "ALERTS", "alerts1", _seen);
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.RedAlertMessage, BrareLor", "Trading halted on the main board", "\"BrushForeGround\":14"));
            string reply = PollFor(_page, _seen, "BrareLor.BlackboxResponse, BrareLor", "bb-8");
            Assert.Contains("Done", reply);
            Assert.Contains("\"IsLast\":true", reply);
            Assert.NotNull(PollFor(_page, _seen, "BrareLor.BlackboxResponse, BrareLor", "TriggerType", "Notification"));
            Assert.NotNull(Notification(_page, _seen, "BrareLor.BlackboxResponse, BrareLor", "ACME crossed 105.00", "aps"));

            Form log = (Form)typeof(Form1).GetField("_logFrm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(30) && !(log.Visible && Count(_server.Log, "webadmin ALERTS: ") == 2))
                Application.DoEvents();
            Assert.True(log.Visible);
            Assert.Equal(2, Count(_server.Log, "webadmin ALERTS: "));   // the log text and the device information
        }
        /// <summary>
        /// A chart request from the page reaches the chart client (009) through mellaRex.AspenChart: the client makes
        /// the chart, or (where its model cannot be made) the log console shows the call in the client. The chart
        /// client's replies reach the page as chart JSON ("$type":"AspenChart").
        /// </summary>
        [Fact]
        public void ChartRequestReachesTheChartClientAndItsRepliesReachThePage()
        {
            _page = LoggedIn(_server.Port, out _form, "DEMO", "demo123", _seen);
            Send(_page, "AspenChartMessage", ",\"AspenChartMsg\":{\"$type\":\"ELNODOR.ChartAdapter.Message.SetChartSymbolRequest, ELNODOR\",\"RequestID\":\"ch-1\",\"ChartID\":\"CHART1\",\"SeqID\":1,\"RequireCmdAck\":true,\"LayerIndex\":0,\"Symbol\":\"ACME\"}");
            Form log = (Form)typeof(Form1).GetField("_logFrm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
            ListView lines = (ListView)log.GetType().GetField("lvwLog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(log);
            mellaRex.ClientSession cs = (mellaRex.ClientSession)typeof(Form1).GetField("_cs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
            Assert.True(Wait(() => cs.AspenChartClient.GetChart("CHART1") != null || lines.Items.Cast<ListViewItem>()
                .Any(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(x => x.Text.Contains("ELNODOR.ChartAdapter.AMChartClient.ProcessAspenChartRequest"))), 15));

            ELNODOR.ChartAdapter.Message.AcknowledgeResponse ack = new ELNODOR.ChartAdapter.Message.AcknowledgeResponse();
            ack.ChartID = "CHART1";
            ack.AckReqCmd = "SetChartSymbolRequest";
            cs.AspenChartClient.SendMsgToClient(ack);
            Assert.NotNull(PollFor(_page, _seen, "\"AspenChartMsg\":{\"AckReqCmd\":\"SetChartSymbolRequest\"", "\"RespCallback\":\"ackCommand\"", "\"$type\":\"AspenChart\""));
        }
    }
}
