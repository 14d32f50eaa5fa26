using System;
using System.Linq;
using SQLiteEntity;
using Xunit;

namespace SQLiteEntity.Tests
{
    [Collection("SQLiteManager statics")]
    public class BarStoreTests
    {
        [Fact]
        public void BarsStoredAreLookedUpAgain()
        {
            using (var folder = new CacheFolder())
            {
                var mgr = new SQLiteManager();
                try
                {
                    var req = CacheFolder.DailyRequest("PTT", 5);
                    Assert.Null(mgr.LookupLocalDB(req)); // a miss maps the symbol for the reply

                    var resp = new GetBarsResponseMessage { Bars = CacheFolder.DailyBars(5), LastEditTime = DateTime.UtcNow.AddDays(-30) };
                    Assert.EndsWith("0.db", mgr.StoreDB(req, resp));

                    DbStudyCache cache = mgr.LookupLocalDB(CacheFolder.DailyRequest("PTT", 5));
                    Assert.NotNull(cache);
                    Assert.Equal(new double[] { 100, 101, 102, 103, 104 }, cache.CloseSeries);
                    Assert.Equal(resp.Bars.Select(b => b.D), cache.TimeSeries);
                    Assert.Equal(1004, cache.VolumeSeries.Last());

                    // another bar width of the same symbol is still a miss
                    var weekly = CacheFolder.DailyRequest("PTT", 5);
                    weekly.BarType = 5;
                    Assert.Null(mgr.QueryLocalDBStudyCache(weekly, true, false));
                }
                finally
                {
                    mgr.Dispose();
                }
            }
        }
    }
}
