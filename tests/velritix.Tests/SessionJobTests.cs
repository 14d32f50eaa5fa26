using System;
using System.Reflection;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// The page's session jobs (issue 16) through Form1's bridge (JsHandler) and ServerHandler, against the
    /// stand-in server started by the login tests' fixture (ServerLoginTests). Runs under Xvfb.
    /// Login with feature bits, profile and a rejected password is in ServerLoginTests.
    /// </summary>
    public class SessionJobTests : IDisposable
    {
        private readonly ServerLoginTests _server = new ServerLoginTests();

        public void Dispose()
        {
            _server.Dispose();
        }

        private static object Field(Form1 form, string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Send(JsHandler page, string type, string fields)
        {
            page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor." + type + ", BrareLor\",\"ClientSessionID\":\"t-session\"" + fields + "}");
        }

        private JsHandler LoggedIn(out Form1 form)
        {
            JsHandler page = ServerLoginTests.StartWindow(out form);
            Assert.Contains("\"ErrorCode\":0,", _server.Login(page, form, "DEMO", "demo123"));
            return page;
        }

        [Fact]
        public void ConnectWithoutLoginGivesZeroAndAClosedPortTheErrorCode()
        {
            Form1 form;
            JsHandler page = ServerLoginTests.StartWindow(out form);
            Send(page, "ConnectionServiceRequest", ",\"ServiceIP\":\"127.0.0.1:" + _server._port + "\"");
            string reply = ServerLoginTests.PollFor(page, "BrareLor.ConnectionServiceResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.Contains("Connected", reply);

            page = ServerLoginTests.StartWindow(out form);
            Send(page, "ConnectionServiceRequest", ",\"ServiceIP\":\"127.0.0.1:1\"");
            reply = ServerLoginTests.PollFor(page, "BrareLor.ConnectionServiceResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":-3,", reply);
        }

        [Fact]
        public void LoginAfterADroppedConnectionTakesTheRetryPathAndReconnects()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            _server.StopServer();
            Assert.Contains("Connection Down", ServerLoginTests.PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            _server.StartServer();
            string reply = _server.Login(page, form, "DEMO", "demo123");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.Contains("\"Profile\":\"STANDARD\"", reply);
            Assert.True((bool)Field(form, "_isConnected"));
        }

        [Fact]
        public void RetryEndsAtOnceOnARejectedPassword()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            _server.StopServer();
            Assert.NotNull(ServerLoginTests.PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            _server.StartServer();
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            Assert.Contains("\"ErrorCode\":-2,", _server.Login(page, form, "DEMO", "wrong"));
            // No second attempt: the retries (3 to 5 s apart) stop on -2.
            Assert.Null(ServerLoginTests.PollFor(page, "BrareLor.LoginResponse, BrareLor", 8));
            Assert.InRange(sw.Elapsed.TotalSeconds, 0, 20);
        }

        [Fact]
        public void LogoutClosesTheSessionAndCleansTheChartSession()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            mellaRex.ClientSession cs = (mellaRex.ClientSession)Field(form, "_cs");
            Assert.NotNull(cs.AspenChartClient);
            Send(page, "LogoutRequest", "");
            // The server ends the connection on the client's SSL close, and the page hears the line go down.
            Assert.Contains("Connection Down", ServerLoginTests.PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            Assert.Null(cs.AspenChartClient);
        }

        [Fact]
        public void ChangedPasswordIsKeptByTheServer()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            // A wrong old password is refused and changes nothing.
            Send(page, "ChangePasswordRequest", ",\"LoginName\":\"DEMO\",\"Password\":\"nope\",\"NewPassword\":\"fresh42\"");
            Assert.Contains("\"ErrorCode\":-1,", ServerLoginTests.PollFor(page, "BrareLor.ChangePasswordResponse, BrareLor"));
            Assert.Contains("demo123", _server.Users());
            Send(page, "ChangePasswordRequest", ",\"LoginName\":\"DEMO\",\"Password\":\"demo123\",\"NewPassword\":\"fresh42\"");
            string reply = ServerLoginTests.PollFor(page, "BrareLor.ChangePasswordResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.DoesNotContain("demo123", _server.Users());

            JsHandler other = ServerLoginTests.StartWindow(out form);
            Assert.Contains("\"ErrorCode\":-2,", _server.Login(other, form, "DEMO", "demo123"));
            Assert.Contains("\"ErrorCode\":0,", _server.Login(other, form, "DEMO", "fresh42"));
        }

        [Fact]
        public void HeartbeatGetsAKeepAliveBackToThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            while (page.webGetMessageFromClient() != null) { }
            Send(page, "Heartbeat", "");
            // Within 3 s: the server's own keep-alives come only every 20 s from its start.
            Assert.NotNull(ServerLoginTests.PollFor(page, "BrareLor.KeepAliveResponse, BrareLor", 3));
        }

        [Fact]
        public void ServerTimeReachesThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            Send(page, "GetServerTimeRequest", "");
            string reply = ServerLoginTests.PollFor(page, "BrareLor.GetServerTimeResponse, BrareLor");
            // The time goes to the page as UTC milliseconds since 1970 ("\/Date(ms)\/").
            string ms = reply.Substring(reply.IndexOf("Date(") + 5);
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(ms.Substring(0, ms.IndexOf(')'))));
            Assert.InRange(time, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
        }

        [Fact]
        public void LoginElsewhereForcesLogoutOnThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            Form1 second;
            JsHandler other = ServerLoginTests.StartWindow(out second);
            Assert.Contains("\"ErrorCode\":0,", _server.Login(other, second, "DEMO", "demo123"));
            string reply = ServerLoginTests.PollFor(page, "BrareLor.LogoutRequest, BrareLor");
            Assert.Contains("Logged is elsewhere", reply);
            Assert.Contains("\"LogoutCode\":\"-1\"", reply);
        }

        [Fact]
        public void AutoSessionTimeoutStartsTheTimerAndALongAbsenceTurnsALostLineIntoATimeOut()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            Send(page, "AutoSessionTimeout", ",\"IsAuto\":true,\"Timeout\":1,\"isExpire\":true");
            System.Threading.Thread.Sleep(2500);
            Assert.NotEqual(DateTime.MinValue, (DateTime)Field(form, "_timeSinceBackground"));
            Assert.True((bool)Field(form, "_AutoSessionTimeout"));
            // Two minutes gone by: past the page's one-minute limit.
            typeof(Form1).GetField("_timeSinceBackground", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, DateTime.Now.ToUniversalTime().AddMinutes(-2));
            _server.StopServer();
            string reply = ServerLoginTests.PollFor(page, "BrareLor.ConnectionResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":-2,", reply);
            Assert.Contains("Session Time out", reply);
            _server.StartServer();
        }

        [Fact]
        public void WithoutExpiryALostLineStaysAConnectionDown()
        {
            Form1 form;
            JsHandler page = LoggedIn(out form);
            Send(page, "AutoSessionTimeout", ",\"IsAuto\":true,\"Timeout\":1,\"isExpire\":false");
            System.Threading.Thread.Sleep(2500);
            typeof(Form1).GetField("_timeSinceBackground", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, DateTime.Now.ToUniversalTime().AddMinutes(-2));
            _server.StopServer();
            Assert.Contains("\"ErrorCode\":-1,", ServerLoginTests.PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            _server.StartServer();
        }
    }
}
