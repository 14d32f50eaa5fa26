using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SQLiteEntity;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// The chart's local bar cache (TSS, 005) through Form1 and ServerHandler against the stand-in server
    /// (stubs/Server, on a free port with a copy of its data folder). The page's login MetaData EnableTSE
    /// gives the session's chart client its SQLiteManager; the cache folder comes from the page's
    /// InjectAppParameters (the program's data folder, a temp dir here). Runs under Xvfb.
    /// </summary>
    public class TssCacheJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "tss-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldDataPath = Form1._strAppDataPath;

        public TssCacheJobTests()
        {
            Form1._strAppDataPath = _dataPath;
        }

        public void Dispose()
        {
            _server.Dispose();
            Form1._strAppDataPath = _oldDataPath;
            SQLiteManager.SetApplicationDataPath(_oldDataPath);
        }

        private static GetBarsRequestMessage Daily(string symbol)
        {
            return new GetBarsRequestMessage { Symbol = symbol, ChartId = "C1", BarType = 4, BarWidth = 1, NumBack = 3, ActualNumBack = 3 };
        }

        /// <summary>
        /// At login the chart client checks its cache with the server (TimeSeries/ValidateLastEdit, blackbox 43);
        /// the server names the symbols whose bars changed since the last edit the cache holds for them (type 44),
        /// and SQLiteManager.HandleTSSResponse drops them.
        /// </summary>
        [Fact]
        public void TheServersTssReplyAtLoginReachesTheLocalBarCache()
        {
            Form1 form = new Form1();
            form.Show();
            JsHandler page = (JsHandler)typeof(Form1).GetField("_jsHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            page.sendMessageToClient("ControlApplicationAPI", JsonConvert.SerializeObject(new Dictionary<string, string> { { "InjectAppParameters", "{}" } }));

            // The bars a former session's charts left in the cache and looked up (symbols not looked up for three
            // months leave the cache when it opens).
            SQLiteManager earlier = new SQLiteManager();
            foreach (string symbol in new[] { "ACME", "GLOBX" })
            {
                Assert.Null(earlier.LookupLocalDB(Daily(symbol)));
                // the last edit as the server gives it with the bars: its bars file's
                earlier.StoreDB(Daily(symbol), new GetBarsResponseMessage { LastEditTime = File.GetLastWriteTimeUtc(Path.Combine(_server.Data, "bars", symbol + ".daily.csv")), Bars = Enumerable.Range(0, 3).Select(i => new TSSBarResponse { D = DateTime.UtcNow.Date.AddDays(i - 2), O = 10, H = 11, L = 9, C = 10 + i, V = 100 }).ToList() });
                Stopwatch wait = Stopwatch.StartNew();
                while (wait.Elapsed < TimeSpan.FromSeconds(10) && earlier.QueryLocalDBStudyCache(Daily(symbol), true, false, true) == null)
                    Thread.Sleep(50);
            }
            Thread.Sleep(300);   // the map writer saves the symbols
            earlier.Dispose();
            File.SetLastWriteTimeUtc(Path.Combine(_server.Data, "bars", "ACME.daily.csv"), DateTime.UtcNow);   // ACME's bars change

            string key = (string)typeof(Form1).GetField("ENCODE_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string coded = (string)typeof(Form1).GetMethod("DecryptText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { key, "demo123" });
            page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor.LoginRequest, BrareLor\",\"ClientSessionID\":\"t-tss\",\"LoginName\":\"DEMO\",\"Password\":" + JsonConvert.ToString(coded)
                + ",\"WSA_Url\":\"127.0.0.1:" + _server.Port + "\",\"MetaData\":{\"EnableTSE\":\"true\"}}");
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(30) && !_server.Log.Contains("blackbox 43: "))
            {
                page.webGetMessageFromClient();
                Application.DoEvents();
            }
            mellaRex.ClientSession cs = (mellaRex.ClientSession)typeof(Form1).GetField("_cs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            SQLiteManager cache = cs.AspenChartClient.SQLiteMgr;
            sw.Restart();
            while (sw.Elapsed < TimeSpan.FromSeconds(10) && cache.PreValidateLastEditTime(false).Contains("ACME"))
                Thread.Sleep(50);
            Assert.Null(cache.QueryLocalDBStudyCache(Daily("ACME"), true, false));
            Assert.Equal(new double[] { 10, 11, 12 }, cache.QueryLocalDBStudyCache(Daily("GLOBX"), true, false).CloseSeries);
        }
    }
}
