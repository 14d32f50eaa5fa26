using System;
using System.IO;
using Xunit;
using static velritix.Tests.TestWindow;

// The program window (Windows Forms on one X display) is made by one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace velritix.Tests
{
    /// <summary>
    /// Login through ServerHandler and its CClientSocket to the stand-in server (stubs/Server, started
    /// here on a free port of 127.0.0.1): the page's LoginRequest is validated (service 75), the page
    /// gets a LoginResponse with the server's feature bits and profile, and then the server info.
    /// A wrong password gives the code the program maps a rejected login to. Runs under Xvfb.
    /// </summary>
    public class ServerLoginTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        internal readonly int _port;

        public ServerLoginTests()
        {
            _port = _server.Port;
        }

        /// <summary>Starts the stand-in server on the fixture's port (again after StopServer).</summary>
        internal void StartServer()
        {
            _server.Start();
        }

        internal void StopServer()
        {
            _server.Stop();
        }

        /// <summary>The stand-in's users file, as it is now.</summary>
        internal string Users()
        {
            return File.ReadAllText(Path.Combine(_server.Data, "users.json"));
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void LoginHandsThePageTheServersFeatureBitsProfileAndInfo()
        {
            Form1 form;
            JsHandler page = StartWindow(out form);
            string reply = Login(page, form, _port, "DEMO", "demo123");
            Assert.NotNull(reply);
            Assert.Contains("\"ErrorCode\":0,", reply);
            Assert.Contains("\"FeatureBits\":8319,", reply);
            Assert.Contains("\"Profile\":\"STANDARD\"", reply);

            // The server's info comes after the login reply: ask until its name is there.
            string info = null;
            for (int i = 0; i < 20 && (info == null || !info.Contains("STANDIN")); i++)
            {
                page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor.GetServerInfoRequest, BrareLor\",\"ClientSessionID\":\"t-login\"}");
                info = PollFor(page, 5, "BrareLor.GetServerInfoResponse, BrareLor");
            }
            Assert.NotNull(info);
            Assert.Contains("STANDIN", info);
        }

        [Fact]
        public void RejectedPasswordAndUnknownUserGiveTheLoginErrorCode()
        {
            Form1 form;
            JsHandler page = StartWindow(out form);
            string reply = Login(page, form, _port, "DEMO", "wrong");
            Assert.NotNull(reply);
            Assert.Contains("\"ErrorCode\":-2,", reply);
            Assert.Contains("Username or Password Invalid", reply);

            reply = Login(page, form, _port, "NOBODY", "demo123");
            Assert.NotNull(reply);
            Assert.Contains("\"ErrorCode\":-2,", reply);
        }
    }
}
