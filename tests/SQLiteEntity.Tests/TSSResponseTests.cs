using System;
using System.Collections.Generic;
using SelreVel.SQLiteEntity.Message;
using SQLiteEntity;
using Xunit;

namespace SQLiteEntity.Tests
{
    [Collection("SQLiteManager statics")]
    public class TSSResponseTests
    {
        [Fact]
        public void GetBarsReplyIsStoredAndReportedThenValidateLastEditClearsTheSymbol()
        {
            using (var folder = new CacheFolder())
            {
                var mgr = new SQLiteManager();
                try
                {
                    var calls = new List<Tuple<TSSRequestMessage, WatcherDbInfo>>();
                    mgr.RegisterResponseCallback((request, closure) => calls.Add(Tuple.Create(request, (WatcherDbInfo)closure)));

                    var req = CacheFolder.DailyRequest("SCB", 3);
                    Assert.Null(mgr.LookupLocalDB(req));
                    mgr.AddWatcher(new WatcherDbInfo { ChartID = "C1", LayerIndex = 2, Request = req });

                    // the reply as the server sends it, in two chunks
                    string day = DateTime.UtcNow.Date.ToString("yyyy-MM-dd");
                    string reply = "{\"RequestId\":\"" + req.RequestId + "\",\"ErrCode\":0,\"ErrMsg\":\"\",\"IsIncOutsideMkt\":false,\"Bars\":["
                        + "{\"D\":\"" + DateTime.UtcNow.Date.AddDays(-2).ToString("yyyy-MM-dd") + "T00:00:00Z\",\"O\":10.0,\"H\":11.0,\"L\":9.0,\"C\":10.5,\"V\":100,\"B\":60,\"S\":40},"
                        + "{\"D\":\"" + DateTime.UtcNow.Date.AddDays(-1).ToString("yyyy-MM-dd") + "T00:00:00Z\",\"O\":10.5,\"H\":12.0,\"L\":10.0,\"C\":11.5,\"V\":200,\"B\":120,\"S\":80},"
                        + "{\"D\":\"" + day + "T00:00:00Z\",\"O\":11.5,\"H\":13.0,\"L\":11.0,\"C\":12.5,\"V\":300,\"B\":null,\"S\":null,\"VA\":3600}],"
                        + "\"LastEditTime\":\"2026-01-05T00:00:00Z\",\"LastTimeUpdate\":\"" + day + "T09:30:00Z\",\"TimeGap\":null,\"UpdateType\":0}";
                    mgr.HandleTSSResponse(req.GetData(), reply.Substring(0, 100), false);
                    Assert.Empty(calls);
                    mgr.HandleTSSResponse(req.GetData(), reply.Substring(100), true);

                    Assert.Equal(2, calls.Count);
                    var extend = Assert.IsType<LastTimeUpdateMessage>(calls[0].Item1).TseBar;
                    Assert.Equal("SCB", extend.Symbol);
                    Assert.Equal(300, extend.Volume);
                    Assert.Equal(0, extend.BuyVolume);
                    Assert.Equal(3600, extend.Value);
                    Assert.Equal(2, calls[0].Item2.LayerIndex);
                    Assert.Equal(req.RequestId, calls[1].Item1.RequestId);
                    Assert.True(calls[1].Item2.Success);
                    Assert.Equal(TSSErrCode.SUCCESS, ((GetBarsRequestMessage)calls[1].Item2.Request).ResponseTSSErrCode);

                    DbStudyCache cache = mgr.QueryLocalDBStudyCache(CacheFolder.DailyRequest("SCB", 3), true, false);
                    Assert.Equal(new double[] { 10.5, 11.5, 12.5 }, cache.CloseSeries);

                    // the server says the symbol was edited: it leaves the cache
                    var validate = new ValidateLastEditRequestMessage();
                    mgr.HandleTSSResponse(validate.GetData(), "{\"ErrCode\":0,\"ClearSymbols\":[\"SCB\"]}", true);
                    Assert.Null(mgr.QueryLocalDBStudyCache(CacheFolder.DailyRequest("SCB", 3), true, false));
                }
                finally
                {
                    mgr.Dispose();
                }
            }
        }

        [Fact]
        public void EmptyChartReplyWithNoBarsStillReachesTheWatcher()
        {
            using (var folder = new CacheFolder())
            {
                var mgr = new SQLiteManager();
                try
                {
                    var calls = new List<Tuple<TSSRequestMessage, WatcherDbInfo>>();
                    mgr.RegisterResponseCallback((request, closure) => calls.Add(Tuple.Create(request, (WatcherDbInfo)closure)));

                    var req = CacheFolder.DailyRequest("BBL", 3);
                    Assert.Null(mgr.LookupLocalDB(req));
                    mgr.AddWatcher(new WatcherDbInfo { ChartID = "C1", LayerIndex = 0, Request = req });

                    string reply = "{\"RequestId\":\"" + req.RequestId + "\",\"ErrCode\":2,\"ErrMsg\":\"\",\"Bars\":[],\"LastEditTime\":\"2026-01-05T00:00:00Z\"}";
                    mgr.HandleTSSResponse(req.GetData(), reply, true);

                    Assert.Equal(2, calls.Count);
                    Assert.Equal("BBL", Assert.IsType<LastTimeUpdateMessage>(calls[0].Item1).TseBar.Symbol);
                    Assert.Equal(TSSErrCode.EMPTY_CHART, ((GetBarsRequestMessage)calls[1].Item2.Request).ResponseTSSErrCode);
                }
                finally
                {
                    mgr.Dispose();
                }
            }
        }
    }
}
