using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using SQLite;
using SQLiteEntity;
using Xunit;

namespace SQLiteEntity.Tests
{
    [CollectionDefinition("SQLiteManager statics", DisableParallelization = true)]
    public class SQLiteManagerStatics { }

    [Collection("SQLiteManager statics")]
    public class CacheUpkeepTests
    {
        static int LocalBars(SQLiteManager mgr, int numBack)
        {
            DbStudyCache cache = mgr.QueryLocalDBStudyCache(CacheFolder.DailyRequest("KBANK", numBack), true, true);
            return cache == null ? 0 : cache.CloseSeries.Count;
        }

        [Fact]
        public void OversizeSymbolsAreTrimmedStatsCoverYesterdaysSymbolsAndTheCacheClears()
        {
            using (var folder = new CacheFolder())
            {
                var mgr = new SQLiteManager();
                try
                {
                    var req = CacheFolder.DailyRequest("KBANK", 10);
                    Assert.Null(mgr.LookupLocalDB(req));
                    mgr.StoreDB(req, new GetBarsResponseMessage { Bars = CacheFolder.DailyBars(10) });
                    Assert.Equal(10, LocalBars(mgr, 10)); // counting all bars records 10 for the symbol

                    SQLiteManager.SetMaxBarsInCache(3); // keeps 2 x 3 bars
                    mgr.ClearDBIfExceedMaxBars();
                    for (int i = 0; i < 100 && LocalBars(mgr, 10) != 6; i++) Thread.Sleep(50);
                    DbStudyCache kept = mgr.QueryLocalDBStudyCache(CacheFolder.DailyRequest("KBANK", 10), true, false);
                    Assert.Equal(new double[] { 104, 105, 106, 107, 108, 109 }, kept.CloseSeries);
                    Assert.Equal("", mgr.GetStatInfo("")); // nothing mapped before today
                    Thread.Sleep(300); // let the map writer save the symbol
                }
                finally
                {
                    SQLiteManager.SetMaxBarsInCache(1500);
                    mgr.Dispose();
                }

                // the next day: the symbol was mapped yesterday, after the last login
                string yesterday = DateTime.UtcNow.Date.AddDays(-1).ToString("ddMMyyyy");
                using (var conn = new SQLiteConnection(Path.Combine(folder.DbFolder, ".items.db"), true))
                {
                    conn.Execute("update SSS2 set SF = ?", DateTime.UtcNow.Date.AddDays(-1).Ticks);
                    conn.Execute("update CFE set CFV = ? where CFN = 'LAST_LOGIN'", yesterday);
                }
                mgr = new SQLiteManager();
                try
                {
                    JObject stat = JObject.Parse(mgr.GetStatInfo("lite"));
                    Assert.Equal("Stats/Pump", (string)stat["APIUrl"]);
                    Assert.Equal((int)TSEPackageType.LITE, (int)stat["TSEPackage"]);
                    Assert.Equal(new[] { 1 }, stat["StatInfoList"]["KBANK"].ToObject<int[]>()); // daily

                    var calls = new List<TSSRequestMessage>();
                    mgr.RegisterResponseCallback((request, closure) => calls.Add(request));
                    Assert.True(mgr.ClearChartLocalCache());
                    Assert.IsType<TSSClearChartCacheRequestMessage>(Assert.Single(calls));
                    Assert.False(File.Exists(Path.Combine(folder.DbFolder, "0.db")));
                    Assert.Equal(0, LocalBars(mgr, 10));
                    Assert.Equal("", mgr.GetStatInfo(""));
                }
                finally
                {
                    mgr.Dispose();
                }
            }
        }

        [Fact]
        public void SymbolsMappedRightBeforeDisposeAreSaved()
        {
            using (var folder = new CacheFolder())
            {
                var mgr = new SQLiteManager();
                try
                {
                    for (int i = 0; i < 40; i++)
                        Assert.Null(mgr.LookupLocalDB(CacheFolder.DailyRequest("SYM" + i, 3)));
                }
                finally
                {
                    mgr.Dispose();
                }

                using (var conn = new SQLiteConnection(Path.Combine(folder.DbFolder, ".items.db"), true))
                    Assert.Equal(40, conn.ExecuteScalar<int>("select count(*) from SSS"));
            }
        }
    }
}
