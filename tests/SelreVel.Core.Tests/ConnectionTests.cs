using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SelreVel.Core.API.Main;
using SelreVel.Core.Msg;
using SelreVel.Core.Util;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>A connection that opens, logs in and reads server info and time from a server on 127.0.0.1.</summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Test fixture standing in for the data server until the stand-in server lands: it confirms
        /// the pseudo-SSL open and answers login (75), server info (3), version (0), time zone text
        /// (5) and time (4); other requests go unanswered.
        /// </summary>
        private sealed class Fixture : IDisposable
        {
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            internal readonly DateTime ServerUtc = DateTime.UtcNow.AddHours(3);
            internal int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }
            internal string Login;
            internal byte[] LoginFrame;

            internal Fixture()
            {
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private static byte[] Reply(byte[] rqst, int len)
            {
                byte[] r = new byte[len];
                BytePacker.pack2ByteNum(r, 0, len - 2);
                BytePacker.pack2ByteNum(r, 2, VSPConstants.ASAPC_SERVER_SYNC_RESPONSE);
                r[5] = 1;                                             // last packet
                r[6] = rqst[6]; r[7] = rqst[7];                       // echo the sequence number
                return r;
            }

            public void Dispose()
            {
                listener.Stop();
                if (client != null) client.Close();
            }

            private TcpClient client;

            private void Serve()
            {
                try
                {
                    client = listener.AcceptTcpClient();
                    Answer(client.GetStream());
                }
                catch (Exception)
                {
                    // the test is over and the connection closed
                }
            }

            private void Answer(NetworkStream s)
            {
                {
                    byte[] len = new byte[2];
                    while (Read(s, len, 2))
                    {
                        int n = BytePacker.unpack2ByteNum(len, 0);
                        if (n >= 0xFFFE) continue;                    // keep-alive, socket close
                        byte[] m = new byte[n + 2];
                        Array.Copy(len, m, 2);
                        if (!Read(s, m, n, 2)) return;
                        byte[] r = null;
                        if (BytePacker.unpack2ByteNum(m, 2) == VSPConstants.ASAPC_OPEN_SSL_SESSION)
                        {
                            r = new byte[10];
                            BytePacker.pack2ByteNum(r, 0, 8);
                            BytePacker.pack2ByteNum(r, 2, VSPConstants.ASAPC_CONFIRM_SSL_SESSION);
                            BytePacker.pack2ByteNum(r, 4, 2);         // session opened
                        }
                        else switch (m[4])
                        {
                            case Services.VALIDATE_LU:
                                Login = BytePacker.unpackString(m, 17);
                                LoginFrame = m;
                                r = Reply(m, 37);
                                BytePacker.pack4ByteNum(r, 17, 0x207F);
                                break;
                            case Services.GET_AWDSINFO:
                                r = Reply(m, 66);
                                BytePacker.pack2ByteNum(r, 17, 6);
                                BytePacker.pack2ByteNum(r, 19, 1);
                                BytePacker.pack2ByteNum(r, 21, 11);
                                BytePacker.writeString(r, "fixture", 37, 10);
                                break;
                            case Services.GET_VERSION:
                                r = Reply(m, 50);
                                r[41] = 4;
                                break;
                            case Services.GET_TZ_TEXT:
                                byte[] text = Encoding.ASCII.GetBytes("11 600 UTC\r\n");
                                r = Reply(m, 19 + text.Length);
                                BytePacker.pack2ByteNum(r, 17, text.Length);
                                Array.Copy(text, 0, r, 19, text.Length);
                                break;
                            case Services.GET_AWDSTIME:
                                r = Reply(m, 23);
                                TimeSpan t = ServerUtc - new DateTime(1900, 1, 1, 10, 0, 0);
                                BytePacker.pack4ByteNum(r, 17, (int)t.TotalMinutes);
                                BytePacker.pack2ByteNum(r, 21, ServerUtc.Second);
                                break;
                        }
                        if (r != null) s.Write(r, 0, r.Length);
                    }
                }
            }

            private static bool Read(NetworkStream s, byte[] b, int count, int offset = 0)
            {
                while (count > 0)
                {
                    int got = s.Read(b, offset, count);
                    if (got <= 0) return false;
                    offset += got; count -= got;
                }
                return true;
            }
        }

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
            using (Fixture server = new Fixture())
            {
                core.OpenConnection("127.0.0.1:" + server.Port, "trader", "secret", "", false);

                Assert.True(WaitFor(() => core.ConInfo.Validated));
                Assert.Equal("TRADER", server.Login.ToUpperInvariant());
                // The password travels scrambled, never as its text.
                Assert.DoesNotContain("secret", Encoding.ASCII.GetString(server.LoginFrame));
                Assert.True(WaitFor(() => core.ConInfo.ConnectedServerInfo.ServerName == "fixture"));
                Assert.Equal(6, core.ConInfo.ConnectedServerInfo.Feed.Number);
                // The time reply moves the core's clock to the server's (three hours ahead here).
                Assert.True(WaitFor(() => Math.Abs((core.TimeKeeper.UtcNow - server.ServerUtc).TotalMinutes) < 2));
            }
        }
    }
}
