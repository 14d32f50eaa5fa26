using System;
using SelreVel.Utilities;
using Xunit;

namespace SelreVel.Utilities.Tests
{
    public class EpochTimeTests
    {
        [Fact]
        public void DatesAndEpochMillisecondsConvertBothWays()
        {
            var day2 = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            Assert.Equal(86400000.0, day2.ToTimestamp());
            DateTime back = 86400000.0.ToDateTime();
            Assert.Equal(day2, back);
            Assert.Equal(DateTimeKind.Utc, back.Kind);

            var t = new DateTime(2024, 3, 5, 9, 30, 15, 250, DateTimeKind.Utc);
            Assert.Equal(1709631015250.0, t.ToTimestamp());
            Assert.Equal(t, t.ToTimestamp().ToDateTime());
        }

        [Fact]
        public void LocalTimesAreTakenAsTheSameInstantAndMaxValueIsTheSentinel()
        {
            var local = new DateTime(2024, 3, 5, 9, 30, 0, DateTimeKind.Local);
            Assert.Equal(local.ToUniversalTime().ToTimestamp(), local.ToTimestamp());
            Assert.Equal(local.ToUniversalTime(), local.ToTimestamp().ToDateTime());

            Assert.Equal(ExtensionMethods.MAX_TIMESTAMP, DateTime.MaxValue.ToTimestamp());
            Assert.Equal(DateTime.MaxValue, ExtensionMethods.MAX_TIMESTAMP.ToDateTime());
        }
    }
}
