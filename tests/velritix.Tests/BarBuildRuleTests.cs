using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using mellaRex;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// The rules the market-data jobs rest on (issue 17), taken directly where they are WPF-free: bar
    /// building from smaller bars (BarBuild and ServerHandler.5-7: session slots, week and month ranges,
    /// next-page dates, first/last flags) and the page's field/position pairs for quotes.
    /// </summary>
    public class BarBuildRuleTests
    {
        private static readonly ServerHandler Handler = (ServerHandler)FormatterServices.GetUninitializedObject(typeof(ServerHandler));

        private static object Call(string name, params object[] args)
        {
            return typeof(ServerHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(Handler, args);
        }

        private static TimeSeries Bar(string time, int open, int high, int low, int close, long volume, long oi)
        {
            return new TimeSeries { dt = DateTime.Parse(time), Open = open, High = high, Low = low, Close = close, TicksOrVol = volume, OpenInterest = oi };
        }

        private static List<TimeRange> FiveMinuteRanges()
        {
            List<TimeRange> ranges = new List<TimeRange>();
            for (int i = 0; i < 3; i++)
                ranges.Add(new TimeRange { StartTime = DateTime.Parse("2024-06-03 10:00").AddMinutes(5 * i), EndTime = DateTime.Parse("2024-06-03 10:04:59").AddMinutes(5 * i) });
            return ranges;
        }

        [Fact]
        public void BuildMakesOneBarPerRangeFromTheBarsInIt()
        {
            List<TimeSeries> series = new List<TimeSeries>
            {
                Bar("2024-06-03 10:00", 10, 12, 9, 11, 100, 5),
                Bar("2024-06-03 10:02", 11, 15, 10, 14, 50, 6),
                Bar("2024-06-03 10:05", 14, 14, 13, 13, 20, 7),
                Bar("2024-06-03 10:20", 1, 99, 1, 1, 1000, 1),   // in no range
            };
            List<TimeSeries> bars = BarBuild.Build(series, FiveMinuteRanges(), true);
            Assert.Equal(2, bars.Count);   // the empty 10:10 range makes no bar
            Assert.Equal(new object[] { DateTime.Parse("2024-06-03 10:00"), 10, 15, 9, 14, 150L, 6L },
                new object[] { bars[0].dt, bars[0].Open, bars[0].High, bars[0].Low, bars[0].Close, bars[0].TicksOrVol, bars[0].OpenInterest });
            Assert.Equal(new object[] { DateTime.Parse("2024-06-03 10:05"), 14, 14, 13, 13, 20L, 7L },
                new object[] { bars[1].dt, bars[1].Open, bars[1].High, bars[1].Low, bars[1].Close, bars[1].TicksOrVol, bars[1].OpenInterest });
        }

        [Fact]
        public void TheOldestRangeCutByThePageEdgeWaitsForOlderDataUnlessFinal()
        {
            List<TimeSeries> series = new List<TimeSeries>
            {
                Bar("2024-06-03 10:03", 10, 12, 9, 11, 100, 0),   // its range began at 10:00: older bars may still come
                Bar("2024-06-03 10:06", 14, 14, 13, 13, 20, 0),
            };
            List<TimeSeries> partial = BarBuild.Build(series, FiveMinuteRanges(), false);
            Assert.Single(partial);
            Assert.Equal(DateTime.Parse("2024-06-03 10:06"), partial[0].dt);
            Assert.Equal(2, BarBuild.Build(series, FiveMinuteRanges(), true).Count);
        }

        [Fact]
        public void MinuteSlotsAreCutAtMidnightAndFollowTheSession()
        {
            Assert.Equal(DateTimeOffset.Parse("2024-06-04 00:00 +00:00"), Handler.incrementData(DateTimeOffset.Parse("2024-06-03 23:30 +00:00"), 60));
            Assert.Equal(DateTimeOffset.Parse("2024-06-03 10:15 +00:00"), Handler.incrementData(DateTimeOffset.Parse("2024-06-03 10:00 +00:00"), 15));

            // A 09:30-16:00 (UTC) session in 60-minute slots: the slot holding the open, then each hour to the close.
            List<Dt> session = new List<Dt> { new Dt { open = new DateTime(2024, 6, 3, 9, 30, 0, DateTimeKind.Utc), close = new DateTime(2024, 6, 3, 16, 0, 0, DateTimeKind.Utc) } };
            List<TimeRange> slots = Handler.calDateTime(60, session);
            Assert.Equal(8, slots.Count);
            Assert.Equal(new DateTime(2024, 6, 3, 9, 0, 0), slots[0].StartTime);
            Assert.Equal(new DateTime(2024, 6, 3, 10, 0, 0).AddTicks(-1), slots[0].EndTime);
            Assert.Equal(new DateTime(2024, 6, 3, 10, 0, 0), slots[1].StartTime);
            Assert.Equal(new DateTime(2024, 6, 3, 10, 59, 59), slots[1].EndTime);
            Assert.Equal(new DateTime(2024, 6, 3, 16, 0, 0), slots[7].StartTime);
        }

        [Fact]
        public void WeeksRunMondayToSundayAndMonthsFirstToLastDay()
        {
            List<TimeRange> weeks = (List<TimeRange>)Call("GenTimeRange", DateTime.Parse("2024-06-05"), DateTime.Parse("2024-06-12"), INumTypeOfTimeSeries.BarWidth.Weekly);
            Assert.Equal(2, weeks.Count);   // the week holding the end is added after the loop
            Assert.Equal(DateTime.Parse("2024-06-03"), weeks[0].StartTime);
            Assert.Equal(DateTime.Parse("2024-06-09 23:59:59"), weeks[0].EndTime);
            Assert.Equal(DateTime.Parse("2024-06-10"), weeks[1].StartTime);

            List<TimeRange> months = (List<TimeRange>)Call("GenTimeRange", DateTime.Parse("2024-01-15"), DateTime.Parse("2024-03-10"), INumTypeOfTimeSeries.BarWidth.Monthly);
            Assert.Equal(3, months.Count);
            Assert.Equal(DateTime.Parse("2024-01-01"), months[0].StartTime);
            Assert.Equal(DateTime.Parse("2024-02-01"), months[1].StartTime);
            Assert.Equal(DateTime.Parse("2024-02-29"), months[1].EndTime);
            Assert.Equal(DateTime.Parse("2024-03-31"), months[2].EndTime);
        }

        [Fact]
        public void NextPagesSkipWeekends()
        {
            Assert.Equal(DateTime.Parse("2024-06-07"), Handler.getTmpStartDate(DateTime.Parse("2024-06-09")));   // Sunday -> Friday
            Assert.Equal(DateTime.Parse("2024-06-07"), Handler.getTmpStartDate(DateTime.Parse("2024-06-10")));   // Monday -> Friday
            Assert.Equal(DateTime.Parse("2024-06-10"), Handler.getTmpEndDate(DateTime.Parse("2024-06-07")));     // Friday -> Monday
        }

        [Fact]
        public void FirstAndLastAnswerFlagsFollowTheBarBackCount()
        {
            Func<int, int, int, int, int> flag = (counted, respCounter, toClient, serverFlag) =>
                (int)Call("chkFirstAndLastResp", counted, 5, new TempCounter { respCounter = respCounter, responseToClient = toClient }, serverFlag);
            Assert.Equal((int)EMessageRespErr.FoundFirstBarData, flag(5, 1, 1, 0));    // first answer holds all bars back
            Assert.Equal((int)EMessageRespErr.Barback_2, flag(3, 1, 1, 0));            // first answer, more pages to come
            Assert.Equal((int)EMessageRespErr.Barback_1, flag(3, 2, 2, 0));            // a later page, still short
            Assert.Equal((int)EMessageRespErr.GetToUseLimitDataErr, flag(6, 2, 2, 0)); // a later page reaching bars back
            Assert.Equal((int)EMessageRespErr.FoundFirstBarDataAndDataAvailabilityIssue, flag(3, 1, 1, 2));
            Assert.Equal((int)EMessageRespErr.BarBackIncompleteError, flag(3, 2, 2, 2));
        }

        [Fact]
        public void QuoteFieldPositionPairsNameTheFieldIds()
        {
            Dictionary<char, char> pairs = new Dictionary<char, char>();
            object[] args = { "\u0002\u0008A\u0001Z", pairs };   // the odd last char is no pair
            Call("AddTempField", args);
            pairs = (Dictionary<char, char>)args[1];
            Assert.Equal(2, pairs.Count);
            List<int> ids = new List<int>();
            args = new object[] { ids, pairs };
            Call("ConvertAsciiToID", args);
            // key byte 2, bit 3 -> 3 + 8 * (2 - 1); key 'A' (65), bit 0 -> 8 * 64
            Assert.Equal(new List<int> { 11, 512 }, (List<int>)args[0]);
        }

        [Fact]
        public void QMacroSymbolsHaveAnAtAndADotOrASecondAt()
        {
            Assert.True(ServerHandler.IsQMacroSymbol("@STOCKS.MAIN"));
            Assert.True(ServerHandler.IsQMacroSymbol("@TOP@MAIN"));
            Assert.False(ServerHandler.IsQMacroSymbol("@STOCKS"));
            Assert.False(ServerHandler.IsQMacroSymbol("@@A"));
            Assert.False(ServerHandler.IsQMacroSymbol("ACME"));
        }
    }
}
