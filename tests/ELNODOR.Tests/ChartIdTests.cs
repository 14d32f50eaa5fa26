using System;
using ELNODOR.ChartAdapter;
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
    }
}
