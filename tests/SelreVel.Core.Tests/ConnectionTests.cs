using System;
using System.Threading;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Main;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>
    /// A connection that opens, logs in and reads server info and time from the stand-in server
    /// (stubs/Server, started here on a free port of 127.0.0.1 on a copy of its data).
    /// </summary>
    public class ConnectionTests
    {
        private static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        [Fact]
        public void OpenLogInAndRead_ServerInfoAndTime()
        {
            CoreMain core = UberMgr.Instance.CoreMain;
            Assert.True(WaitFor(() => core.Initialized));
            using (var server = new velritix.Tests.StandInServer())
            {
                core.OpenConnection("127.0.0.1:" + server.Port, "DEMO", "demo123", "", false);

                Assert.True(WaitFor(() => core.ConInfo.Validated));
                Assert.True(WaitFor(() => core.ConInfo.ConnectedServerInfo.ServerName == "STANDIN"));
                Assert.True(WaitFor(() => Math.Abs((core.TimeKeeper.UtcNow - DateTime.UtcNow).TotalMinutes) < 2));
            }
        }

        [Fact]
        public void QMacroNotFound_BeforeAnyHandler_TakesTheState()
        {
            QMacro macro = new QMacro(UberMgr.Instance.CoreMain, "@NOSUCH.MAIN");
            macro.SetNotFound("not found");
            Assert.Equal(QMacro.QMacroState.NOT_FOUND, macro.State);
            Assert.False(macro.PresumeRealTime);
        }
    }
}
