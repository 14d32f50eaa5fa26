using System;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.TimeServices;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>The server's time zone text (ATZ lines and summer time blocks). The zone list is the process's one, which the connection test fills from the stand-in server too: the names here are its own.</summary>
    public class TimeZoneTextTests
    {
        [Fact]
        public void AtzLines_AndSummerBlocks_BuildTheZones()
        {
            CoreMain core = UberMgr.Instance.CoreMain;
            for (int i = 0; i < 100 && !core.Initialized; i++) System.Threading.Thread.Sleep(50);
            TimeZoneInfoCollection c = TimeZoneInfoCollection.Instance;
            const int seq = int.MaxValue - 1;   // above any piece the stand-in server has sent
            c.AppendTimeZoneTextInfo(seq, "* zones\r\n11 600 UTC\r\n31 100 QST 7 QDT * Test zone\r\n");
            c.AppendTimeZoneTextInfo(seq, "SUMMER 7\r\n03/09/14 02:00 11/02/14 02:00\r\n");
            c.AppendTimeZoneTextInfo(seq - 1, "31 600 XXX\r\n");   // an older piece is dropped
            c.CompleteTimeZoneTextInfo();

            AspenTimeZoneInfo est = c.GetAspenTimeZone(31);
            Assert.Equal("QST", est.StdName);
            Assert.Equal("QDT", est.DstName);
            Assert.Equal(7, est.SummerRule);
            Assert.Equal(-500, est.BaseUtcOffset);
            Assert.True(est.IsDaylightSavingTime(new DateTime(2014, 7, 1)));
            Assert.False(est.IsDaylightSavingTime(new DateTime(2014, 12, 1)));
            Assert.Equal("UTC", c.GetAspenTimeZone(11).StdName);
            Assert.Same(est, c.FindTimeZoneByName("qdt"));
        }
    }
}
