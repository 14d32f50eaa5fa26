using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SelreVel.Core.API.Main;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>
    /// A connection that opens, logs in and reads server info and time from the stand-in server
    /// (stubs/Server, started here on a free port of 127.0.0.1 with its own data).
    /// </summary>
    public class ConnectionTests
    {
        private static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
            return done();
        }

        private static Process StartServer(out int port)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string root = Path.GetDirectoryName(typeof(ConnectionTests).Assembly.Location);
            while (!Directory.Exists(Path.Combine(root, "stubs", "Server", "data")))
                root = Path.GetDirectoryName(root);
            Process server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"",
                Path.Combine(root, "stubs", "Server", "bin", "Release", "Server.exe"), port, Path.Combine(root, "stubs", "Server", "data")))
            { UseShellExecute = false, RedirectStandardOutput = true });
            server.BeginOutputReadLine();   // read, so the server never blocks on a full pipe
            int p = port;
            WaitFor(() => { try { new TcpClient("127.0.0.1", p).Close(); return true; } catch (SocketException) { return false; } });
            return server;
        }

        [Fact]
        public void OpenLogInAndRead_ServerInfoAndTime()
        {
            CoreMain core = UberMgr.Instance.CoreMain;
            Assert.True(WaitFor(() => core.Initialized));
            int port;
            Process server = StartServer(out port);
            try
            {
                core.OpenConnection("127.0.0.1:" + port, "DEMO", "demo123", "", false);

                Assert.True(WaitFor(() => core.ConInfo.Validated));
                Assert.True(WaitFor(() => core.ConInfo.ConnectedServerInfo.ServerName == "STANDIN"));
                Assert.True(WaitFor(() => Math.Abs((core.TimeKeeper.UtcNow - DateTime.UtcNow).TotalMinutes) < 2));
            }
            finally
            {
                server.Kill();
            }
        }
    }
}
