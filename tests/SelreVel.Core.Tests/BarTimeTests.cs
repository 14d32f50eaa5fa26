using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.TimeSeries;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using Xunit;
using VOCV = SelreVel.Core.BaseCache.Instruments.VOCVBuilder.VOCV;

namespace SelreVel.Core.Tests
{
    /// <summary>The bar times that the chart time managers build.</summary>
    public class BarTimeTests
    {
        [Fact]
        public void AnIntradaySessionGivesOneTimePerBarFromOpenToClose()
        {
            DateTime open = new DateTime(2024, 6, 3, 13, 30, 0), close = new DateTime(2024, 6, 3, 20, 0, 0);
            List<List<VOCV>> sessions = new List<List<VOCV>> { new List<VOCV> { new VOCV(open, open, open, close, close, close, open.Date, 0) } };
            IntraDayTimeMgr mgr = new IntraDayTimeMgr(new BarWindowState(new DateTime(2024, 6, 3, 15, 0, 0), 3, 0),
                new BarWidthVal(BarWidthVal.BarWidthType.MINUTE, 30), null, sessions, new DataRules(false, false, false, true));

            Assert.True(Task.Run(() => mgr.Initialize()).Wait(10000), "the build does not end");
            Assert.Contains(new DateTime(2024, 6, 3, 14, 30, 0), mgr.TimeArray);
            Assert.Contains(new DateTime(2024, 6, 3, 15, 0, 0), mgr.TimeArray);
        }

        [Fact]
        public void ALiveRenkoChartKeepsTheNewestTimesOfEveryInstrument()
        {
            DateTime t0 = new DateTime(2024, 6, 3, 10, 0, 0);
            Func<int, List<PriceUnitBar>> bars = first => Enumerable.Range(first, 4)
                .Select(i => new PriceUnitBar(t0.AddMinutes(i), 10, 9, DirectionField.Direction.UP, 9, 10)).ToList();
            PriceUnitTimeMgr mgr = new PriceUnitTimeMgr(new BarWindowState(DateTime.MaxValue, 2, 0),
                new BarWidthVal(BarWidthVal.BarWidthType.RENKO, 0), null, new List<List<PriceUnitBar>> { bars(0), bars(4) });

            mgr.Initialize();
            Assert.Equal(Enumerable.Range(4, 4).Select(i => t0.AddMinutes(i)), mgr.TimeArray);
        }
    }
}
