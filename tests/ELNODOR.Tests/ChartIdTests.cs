using System;
using System.Threading;
using System.Threading.Tasks;
using ELNODOR.ChartAdapter;
using SelreVel.Core.API.Util;
using Xunit;

namespace ELNODOR.Tests
{
    public class ChartIdTests
    {
        [Fact]
        public void ChartIdsAreNewGuidsPrefixedByTheirKind()
        {
            string normal = AGChartUtils.GenerateChartId();
            Assert.True(Guid.TryParse(normal, out _));
            Assert.NotEqual(normal, AGChartUtils.GenerateChartId(AGChartUtils.ChartType.NORMAL));

            string table = AGChartUtils.GenerateChartId(AGChartUtils.ChartType.CHART_TABLE);
            Assert.StartsWith("CHARTTABLE-", table);
            Assert.True(Guid.TryParse(table.Substring("CHARTTABLE-".Length), out _));

            string tns = AGChartUtils.GenerateChartId(AGChartUtils.ChartType.TIME_AND_SALES);
            Assert.StartsWith("TIMEANDSALES-", tns);
            Assert.True(Guid.TryParse(tns.Substring("TIMEANDSALES-".Length), out _));
        }

        /// <summary>A chart whose pooled bar queues have all stopped gets a rebuilt, running queue.</summary>
        [Fact]
        public void StoppedBarQueuesAreRebuiltForTheNextChart()
        {
            DelegateQueuePool pool = DelegateQueuePool.Instance;
            pool.InitBarQueuePool(1, ThreadPriority.Normal);
            pool.GetMainBarQueue().Terminate();
            pool.GetExtraBarQueue().Terminate();
            Task<DelegateQueue> main = Task.Run(() => pool.GetMainBarQueue());
            Assert.True(main.Wait(5000));
            Assert.True(main.Result.IsReady());
            Task<DelegateQueue> extra = Task.Run(() => pool.GetExtraBarQueue());
            Assert.True(extra.Wait(5000));
            Assert.True(extra.Result.IsReady());
        }
    }
}
