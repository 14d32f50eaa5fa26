// Stand-in for the market-data server (stubs/Server): a TCP server on 127.0.0.1 that speaks the
// client's framing ([u16 len][u16 type] ..., 17-byte asap header), answers the pseudo-SSL open,
// keep-alives and the requests in Services.cs, and pushes notices as the data changes.
// Usage: mono Server.exe [port=4530] [dataFolder=stubs/Server/data]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StubServer
{
    static class Program
    {
        public static readonly List<Session> Sessions = new List<Session>();

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 4530;
            string dir = args.Length > 1 ? args[1] : Path.Combine("stubs", "Server", "data");
            var data = new DataStore(dir);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("listening on 127.0.0.1:" + port + ", data " + Path.GetFullPath(dir));
            new Thread(() => Pump(data)) { IsBackground = true, Name = "pump" }.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                var s = new Session(client, data);
                lock (Sessions) Sessions.Add(s);
                new Thread(s.Run) { IsBackground = true, Name = "session" }.Start();
            }
        }

        public static void Log(string text) { Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text); }

        /// <summary>
        /// Once a second: keep-alives every 20 s, ticks replayed from ticks/*.csv every
        /// TickReplaySeconds, and notices for what changed in symbols.json, news/ and ff/.
        /// </summary>
        static void Pump(DataStore data)
        {
            int replay = data.Cfg("TickReplaySeconds", 5);
            for (long n = 1; ; n++)
            {
                Thread.Sleep(1000);
                try
                {
                    Session[] all;
                    lock (Sessions) { Sessions.RemoveAll(s => s.Closed); all = Sessions.ToArray(); }
                    if (n % 20 == 0) foreach (var s in all) s.Send(new byte[] { 0xFE, 0xFF });
                    var changed = data.LoadSymbols();
                    if (replay > 0 && n % replay == 0)
                        foreach (var q in data.Quotes.ToArray())
                            if (Array.Exists(all, s => s.Watches(q.Inum) || s.InTicker(q.Symbol)) && data.ReplayTick(q)) changed.Add(q);
                    var news = data.ScanNews();
                    var pages = data.ScanFF();
                    foreach (var s in all) s.Push(changed, news, pages);
                }
                catch (Exception e) { Log("pump: " + e.Message); }
            }
        }
    }

    partial class Session
    {
        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly DataStore data;
        readonly object sendLock = new object();
        public bool Closed;
        string login = "";

        public Session(TcpClient c, DataStore d) { client = c; stream = c.GetStream(); data = d; }

        public void Send(byte[] frame)
        {
            try { lock (sendLock) stream.Write(frame, 0, frame.Length); }
            catch (Exception) { Closed = true; }
        }

        bool ReadFull(byte[] b, int off, int len)
        {
            while (len > 0)
            {
                int r = stream.Read(b, off, len);
                if (r <= 0) return false;
                off += r; len -= r;
            }
            return true;
        }

        public void Run()
        {
            Program.Log("client " + client.Client.RemoteEndPoint + " connected");
            try
            {
                var lenBuf = new byte[2];
                while (ReadFull(lenBuf, 0, 2))
                {
                    int len = Wire.U2(lenBuf, 0);
                    if (len == Wire.KEEPALIVE) { Send(new byte[] { 0xFE, 0xFF }); continue; }
                    if (len == Wire.SOCKETCLOSE) break;
                    var frame = new byte[len + 2];
                    lenBuf.CopyTo(frame, 0);
                    if (!ReadFull(frame, 2, len)) break;
                    int type = Wire.U2(frame, 2);
                    if (type == Wire.REQUEST) Dispatch(frame);
                    else if (type == 0x585 && frame.Length >= 17) Program.Log("webadmin " + login + ": " + System.Text.Encoding.UTF8.GetString(frame, 17, frame.Length - 17));
                    else if (frame.Length >= 6 && frame[4] == 1) // pseudo-SSL open: confirm with subtype 2, same id
                    {
                        var r = new byte[10];
                        Wire.P2(r, 0, 8); Wire.P2(r, 2, Wire.SSL_CONFIRM); Wire.P2(r, 4, 2);
                        Wire.P4(r, 6, Wire.U4(frame, 6));
                        Send(r);
                    }
                    else if (frame.Length >= 6 && frame[4] == 6) break; // SSL close
                    else Program.Log("ignored frame type 0x" + type.ToString("X"));
                }
            }
            catch (Exception e) { if (!(e is IOException)) Program.Log("session: " + e); }
            Closed = true;
            try { client.Close(); } catch (Exception) { }
            Program.Log("client " + login + " disconnected");
        }
    }
}
