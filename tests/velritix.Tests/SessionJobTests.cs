using System;
using System.Reflection;
using Xunit;
using static velritix.Tests.TestWindow;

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

        [Fact]
        public void ConnectWithoutLoginGivesZeroAndAClosedPortTheErrorCode()
        {
            Form1 form;
            JsHandler page = StartWindow(out form);
            Send(page, "ConnectionServiceRequest", ",\"ServiceIP\":\"127.0.0.1:" + _server._port + "\"");
            string reply = PollFor(page, "BrareLor.ConnectionServiceResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.Contains("Connected", reply);

            page = StartWindow(out form);
            Send(page, "ConnectionServiceRequest", ",\"ServiceIP\":\"127.0.0.1:1\"");
            reply = PollFor(page, "BrareLor.ConnectionServiceResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":-3,", reply);
        }

        [Fact]
        public void LoginAfterADroppedConnectionTakesTheRetryPathAndReconnects()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            _server.StopServer();
            Assert.Contains("Connection Down", PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            _server.StartServer();
            string reply = Login(page, form, _server._port, "DEMO", "demo123");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.Contains("\"Profile\":\"STANDARD\"", reply);
            Assert.True(Get<bool>(form, "_isConnected"));
        }

        [Fact]
        public void RetryEndsAtOnceOnARejectedPassword()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            _server.StopServer();
            Assert.NotNull(PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            _server.StartServer();
            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
            Assert.Contains("\"ErrorCode\":-2,", Login(page, form, _server._port, "DEMO", "wrong"));
            // No second attempt: the retries (3 to 5 s apart) stop on -2.
            Assert.Null(PollFor(page, 8, "BrareLor.LoginResponse, BrareLor"));
            Assert.InRange(sw.Elapsed.TotalSeconds, 0, 20);
        }

        [Fact]
        public void LogoutClosesTheSessionAndCleansTheChartSession()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            mellaRex.ClientSession cs = Get<mellaRex.ClientSession>(form, "_cs");
            Assert.NotNull(cs.AspenChartClient);
            Send(page, "LogoutRequest", "");
            // The server ends the connection on the client's SSL close, and the page hears the line go down.
            Assert.Contains("Connection Down", PollFor(page, "BrareLor.ConnectionResponse, BrareLor"));
            // The chart client is cleaned up after the logout is passed on, on the program's message thread.
            Assert.True(Wait(() => cs.AspenChartClient == null, 10));
        }

        [Fact]
        public void ChangedPasswordIsKeptByTheServer()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            // A wrong old password is refused and changes nothing.
            Send(page, "ChangePasswordRequest", ",\"LoginName\":\"DEMO\",\"Password\":\"nope\",\"NewPassword\":\"fresh42\"");
            Assert.Contains("\"ErrorCode\":-1,", PollFor(page, "BrareLor.ChangePasswordResponse, BrareLor"));
            Assert.Contains("demo123", _server.Users());
            Send(page, "ChangePasswordRequest", ",\"LoginName\":\"DEMO\",\"Password\":\"demo123\",\"NewPassword\":\"fresh42\"");
            string reply = PollFor(page, "BrareLor.ChangePasswordResponse, BrareLor");
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.DoesNotContain("demo123", _server.Users());

            JsHandler other = StartWindow(out form);
            Assert.Contains("\"ErrorCode\":-2,", Login(other, form, _server._port, "DEMO", "demo123"));
            Assert.Contains("\"ErrorCode\":0,", Login(other, form, _server._port, "DEMO", "fresh42"));
        }

        [Fact]
        public void HeartbeatGetsAKeepAliveBackToThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            while (page.webGetMessageFromClient() != null) { }
            Send(page, "Heartbeat", "");
            // Within 3 s: the server's own keep-alives come only every 20 s from its start.
            Assert.NotNull(PollFor(page, 3, "BrareLor.KeepAliveResponse, BrareLor"));
        }

        [Fact]
        public void ServerTimeReachesThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            Send(page, "GetServerTimeRequest", "");
            string reply = PollFor(page, "BrareLor.GetServerTimeResponse, BrareLor");
            // The time goes to the page as UTC milliseconds since 1970 ("\/Date(ms)\/").
            string ms = reply.Substring(reply.IndexOf("Date(") + 5);
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(long.Parse(ms.Substring(0, ms.IndexOf(')'))));
            Assert.InRange(time, DateTime.UtcNow.AddMinutes(-2), DateTime.UtcNow.AddMinutes(2));
        }

        [Fact]
        public void LoginElsewhereForcesLogoutOnThePage()
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            Form1 second;
            JsHandler other = StartWindow(out second);
            Assert.Contains("\"ErrorCode\":0,", Login(other, second, _server._port, "DEMO", "demo123"));
            string reply = PollFor(page, "BrareLor.LogoutRequest, BrareLor");
            Assert.Contains("Logged is elsewhere", reply);
            Assert.Contains("\"LogoutCode\":\"-1\"", reply);
        }

        // Logs in, turns the automatic session timeout on (one minute, expiry as given, which the form
        // keeps) and, once its timer runs, puts the last activity two minutes back, past that limit, optionally on another
        // page, and drops the line: the page's reply to the lost line.
        string ReplyToALostLineAfterALongAbsence(bool isExpire, string currentURL = null)
        {
            Form1 form;
            JsHandler page = LoggedIn(_server._port, out form);
            Send(page, "AutoSessionTimeout", ",\"IsAuto\":true,\"Timeout\":1,\"isExpire\":" + (isExpire ? "true" : "false"));
            System.Threading.Thread.Sleep(2500);
            Assert.NotEqual(DateTime.MinValue, Get<DateTime>(form, "_timeSinceBackground"));
            Assert.Equal(isExpire, Get<bool>(form, "_AutoSessionTimeout"));
            typeof(Form1).GetField("_timeSinceBackground", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, DateTime.Now.ToUniversalTime().AddMinutes(-2));
            if (currentURL != null)
                typeof(Form1).GetField("_currentURL", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, currentURL);
            _server.StopServer();
            string reply = PollFor(page, "BrareLor.ConnectionResponse, BrareLor");
            _server.StartServer();
            return reply;
        }

        [Fact]
        public void AutoSessionTimeoutStartsTheTimerAndALongAbsenceTurnsALostLineIntoATimeOut()
        {
            string reply = ReplyToALostLineAfterALongAbsence(true);
            Assert.Contains("\"ErrorCode\":-2,", reply);
            Assert.Contains("Session Time out", reply);
        }

        [Fact]
        public void WithoutExpiryALostLineStaysAConnectionDown()
        {
            Assert.Contains("\"ErrorCode\":-1,", ReplyToALostLineAfterALongAbsence(false));
        }

        [Fact]
        public void OnTheLoginPageALongAbsenceIsNoTimeOut()
        {
            Assert.Contains("\"ErrorCode\":-1,", ReplyToALostLineAfterALongAbsence(true, "http://127.0.0.1/Login.aspx"));
        }
    }
}
