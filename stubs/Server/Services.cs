// Stand-in for the market-data server (stubs/Server): the answer to each request service, computed
// from the request and the data files, laid out as the client's response and notice classes read it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    partial class Session
    {
        readonly HashSet<int> watched = new HashSet<int>();
        readonly Dictionary<int, string[]> tickers = new Dictionary<int, string[]>();   // xticker id -> symbols
        readonly Dictionary<int, int> ffWatch = new Dictionary<int, int>();              // page -> type
        readonly List<int[]> newsQueries = new List<int[]>();                              // clientId, session, query
        readonly Dictionary<int, string> newsQueryText = new Dictionary<int, string>();
        readonly Dictionary<int, List<byte>> blackboxParts = new Dictionary<int, List<byte>>();
        readonly HashSet<string> noticesSent = new HashSet<string>();
        string writePath;
        int writeFirstFlag = -1;
        int newsClientId;
        static int nextNewsClient = 1;

        public bool Watches(int inum) { lock (watched) return watched.Contains(inum); }
        public bool InTicker(string sym) { lock (tickers) return tickers.Values.Any(l => l.Contains(sym)); }

        void Dispatch(byte[] r)
        {
            int svc = r[4], seq = Wire.U2(r, 6);
            Program.Log("request " + svc);
            switch (svc)
            {
                case 0: Version(seq); break;
                case 1: case 75: Validate(r, seq); break;
                case 2: case 20: case 100: Send(Wire.Resp(seq, 0)); break;
                case 3: ServerInfo(seq); break;
                case 4: Time(seq); break;
                case 5: TimeZoneText(seq); break;
                case 6: Holidays(seq); break;
                case 7: Exchanges(seq); break;
                case 8: case 10: case 61: GetContract(r, seq); break;
                case 12: case 14: case 35: StopUpdates(r); break;
                case 16: GetSymbol(r, seq); break;
                case 17: QMacros(r, seq); break;
                case 18: GetTicks(r, seq); break;
                case 19: GetBars(r, seq); break;
                case 26: GetFF(r, seq); break;
                case 84: GetFund(r, seq); break;
                case 96: ClientData(r, seq); break;
                case 97: ThaiNews(r, seq); break;
                case 101: FindMultiple(r, seq); break;
                case 103: XTicker(r, seq); break;
                case 144: NativeBars(r, seq); break;
                case 145: Blackbox(r, seq); break;
                default: Program.Log("service " + svc + " not served"); Send(Wire.Resp(seq, 0, 1)); break;
            }
        }

        // ---- login, server information ----
        void Validate(byte[] r, int seq)
        {
            string name = Wire.Z(r, 17);
            var pw = new byte[11]; Array.Copy(r, 145, pw, 0, 11);
            var newPw = new byte[11]; Array.Copy(r, 157, newPw, 0, 11);
            int code = data.CheckUser(name, pw, out JObject user);
            bool change = newPw.Any(x => x != 0) && !newPw.SequenceEqual(Wire.Mangle(""));
            Program.Log("validate " + name + (change ? " (change password)" : "") + " -> " + code);
            if (code != 0) { Send(Wire.Resp(seq, 0, code)); return; }
            login = name.ToUpperInvariant();
            if (change) data.SetPassword(name, newPw);
            else // the same user logged in elsewhere: the older sessions get a closure notice (type 10)
                lock (Program.Sessions)
                    foreach (var s in Program.Sessions)
                        if (s != this && s.login == login) { var n = Wire.Notice(10, 32); Wire.S(n, 17, "Logged in elsewhere", 32); s.Send(n); }
            var b = Wire.Resp(seq, 20);
            Wire.P4(b, 17, (long)(user["FeatureBits"] ?? 0x207F));
            Wire.S(b, 21, (string)user["Profile"] ?? "", 16);
            Send(b);
        }

        void ServerInfo(int seq)
        {
            var b = Wire.Resp(seq, 48);
            var now = DateTime.Now;
            Wire.P2(b, 17, data.Cfg("Feed", 0));
            Wire.P2(b, 19, data.Cfg("IntradayBarWidth", 1));
            Wire.P2(b, 21, data.Cfg("TimeZone", 0));
            Wire.P2(b, 23, TzText().Length);
            Wire.P4(b, 25, data.Cfg("ServiceMap", 0));
            Wire.P4(b, 29, Wire.Mins(now)); Wire.P2(b, 33, now.Second);
            Wire.S(b, 37, data.CfgS("ServerName", "STANDIN"), 10);
            Wire.P4(b, 47, data.Cfg("SystemID", 1));
            Wire.P2(b, 53, data.Cfg("MaxProfiles", 10));
            Wire.P2(b, 55, data.Cfg("MaxUserConnections", 5));
            Wire.P4(b, 57, data.Cfg("WatchListLimit", 500));
            Wire.P4(b, 61, data.Cfg("PermanentWatchListLimit", 100));
            Send(b);
        }

        void Version(int seq)
        {
            var b = Wire.Resp(seq, 32);
            Wire.P4(b, 21, data.Cfg("BuildNo", 1));
            Wire.S(b, 25, data.CfgS("BuildID", "stand-in"), 16);
            b[41] = (byte)data.Cfg("MtabVersion", 4);
            b[42] = (byte)'L';
            Wire.P2(b, 43, data.Cfg("Version", 1));
            Wire.P2(b, 45, data.Cfg("Maint", 0));
            Send(b);
        }

        void Time(int seq)
        {
            var now = DateTime.Now;
            var b = Wire.Resp(seq, 6);
            Wire.P4(b, 17, Wire.Mins(now)); Wire.P2(b, 21, now.Second);
            Send(b);
        }

        string TzText()
        {
            var f = data.P("timezones.txt");
            return File.Exists(f) ? string.Join("\r\n", File.ReadAllLines(f)) + "\r\n" : "";
        }

        void TimeZoneText(int seq)
        {
            string text = TzText();
            for (int i = 0; i == 0 || i < text.Length; i += 1000)
            {
                string part = text.Substring(i, Math.Min(1000, text.Length - i));
                var b = Wire.Resp(seq, 2 + part.Length + 1, 0, i + 1000 >= text.Length);
                Wire.P2(b, 17, part.Length);
                Wire.S(b, 19, part, part.Length + 1);
                Send(b);
            }
        }

        void Holidays(int seq)
        {
            var lists = (JArray)data.Config["Holidays"] ?? new JArray();
            var main = Wire.Resp(seq, 3);
            Wire.P2(main, 17, lists.Count);
            main[19] = (byte)data.Cfg("GlobalHolidays", 0);
            Send(main);
            int index = 0;
            foreach (JObject h in lists)
            {
                var dates = ((JArray)h["Dates"]).Select(d => DateTime.Parse((string)d, System.Globalization.CultureInfo.InvariantCulture)).ToList();
                string name = (string)h["Name"] ?? "";
                var b = Wire.Resp(seq, 6 + dates.Count * 2 + name.Length + 1);
                Wire.P2(b, 17, index++); Wire.P2(b, 19, (int)h["Id"]); Wire.P2(b, 21, dates.Count);
                for (int i = 0; i < dates.Count; i++) Wire.P2(b, 23 + 2 * i, Wire.Days(dates[i]));
                Wire.S(b, 23 + 2 * dates.Count, name, name.Length + 1);
                Send(b);
            }
        }

        void Exchanges(int seq)
        {
            var list = (JArray)data.Config["Exchanges"] ?? new JArray();
            var main = Wire.Resp(seq, 6);
            Wire.P2(main, 17, list.Count);
            Wire.P2(main, 19, list.Sum(e => ((string)e["Name"] ?? "").Length + 1));
            Wire.P2(main, 21, list.Sum(e => ((string)e["Description"] ?? "").Length + 1));
            Send(main);
            int index = 0;
            foreach (JObject e in list)
            {
                string name = (string)e["Name"] ?? "", desc = (string)e["Description"] ?? "";
                var b = Wire.Resp(seq, 32 + name.Length + 1 + desc.Length + 1);
                Wire.P2(b, 17, index++); Wire.P2(b, 19, (int)e["Exchange"]);
                b[21] = (byte)(int)(e["HolidayId"] ?? 0); b[22] = (byte)(int)(e["Filter"] ?? 0);
                Wire.P2(b, 23, (int)(e["Type"] ?? 0));
                int o = 25;
                foreach (JObject s in ((JArray)e["Sessions"] ?? new JArray()).Take(4))
                {
                    Wire.P2(b, o, (int)s["OpenDay"]); Wire.P2(b, o + 2, (int)s["Open"]); Wire.P2(b, o + 4, (int)s["Close"]);
                    o += 6;
                }
                Wire.S(b, 49, name, name.Length + 1);
                Wire.S(b, 49 + name.Length + 1, desc, desc.Length + 1);
                Send(b);
            }
        }

        // ---- symbols, contracts, quotes ----
        void Watch(int inum, bool on) { lock (watched) { if (on) watched.Add(inum); else watched.Remove(inum); } }

        void GetSymbol(byte[] r, int seq)
        {
            var q = data.BySymbol(Wire.Z(r, 17));
            if (q == null) { Send(Wire.Resp(seq, 0, 107)); return; }   // 107: instrument not defined
            var b = Wire.Resp(seq, 4);
            Wire.P4(b, 17, q.Inum);
            Send(b);
        }

        void GetContract(byte[] r, int seq)
        {
            var q = data.ByInum(Wire.U4(r, 17));
            if (q == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            bool rt = (r[5] & 0x03) != 0;   // original or flex real-time
            Watch(q.Inum, rt);
            var b = Wire.Resp(seq, 2 + 512);
            Wire.P2(b, 17, rt ? 1 : 0);
            Array.Copy(DataStore.Contract(q), 0, b, 19, 512);
            Send(b);
        }

        void StopUpdates(byte[] r)
        {
            if (r[4] != 14) return;
            int n = Wire.U2(r, 17);
            for (int i = 0; i < n; i++) Watch(Wire.U4(r, 19 + 4 * i), false);
            Program.Log("stop updates " + string.Join(",", Enumerable.Range(0, n).Select(i => data.ByInum(Wire.U4(r, 19 + 4 * i))?.Symbol ?? "-")));
        }

        void GetFund(byte[] r, int seq)
        {
            var q = data.ByInum(Wire.U4(r, 25));
            if (q == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            var b = Wire.Resp(seq, 1024);
            Array.Copy(DataStore.Fund(q), 0, b, 17, 1024);
            Send(b);
        }

        void FindMultiple(byte[] r, int seq)
        {
            int flags = r[5];
            bool bySymbol = (flags & 0x04) != 0, contract = (flags & 0x08) != 0, fund = (flags & 0x10) != 0, rt = (flags & 0x01) != 0;
            var found = new List<Quote>();
            for (int o = 25; o < r.Length;)
            {
                if (bySymbol) { string s = Wire.Z(r, o); o += s.Length + 1; if (s.Length > 0) found.Add(data.BySymbol(s)); }
                else { found.Add(data.ByInum(Wire.U4(r, o))); o += 4; }
            }
            var frames = new List<byte[]>();
            for (int i = 0; i < found.Count; i++)
            {
                var q = found[i];
                Func<int, int, byte[]> part = (type, body) => { var f = Wire.Resp(seq, body); f[17] = (byte)type; Wire.P2(f, 18, i); return f; };
                if (q == null) { var f = part(1, 9); f[21] = 2; frames.Add(f); continue; }
                if (bySymbol) { var f = part(1, 9); Wire.P4(f, 22, q.Inum); frames.Add(f); }
                if (contract)
                {
                    Watch(q.Inum, rt);
                    var f = part(2, 7 + 512); Wire.P2(f, 22, rt ? 1 : 0);
                    Array.Copy(DataStore.Contract(q), 0, f, 24, 512); frames.Add(f);
                }
                if (fund) { var f = part(3, 5 + 1024); Array.Copy(DataStore.Fund(q), 0, f, 22, 1024); frames.Add(f); }
            }
            if (frames.Count == 0) { Send(Wire.Resp(seq, 0, 1)); return; }
            frames[frames.Count - 1][5] |= 1;
            foreach (var f in frames) Send(f);
        }

        void QMacros(byte[] r, int seq)
        {
            string macro = Wire.Z(r, 23);
            var list = data.Config["QMacros"]?[macro] as JArray;
            if (list == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            var text = Encoding.ASCII.GetBytes(string.Join(",", list.Select(x => (string)x)));
            var head = Wire.Resp(seq, 4);
            Wire.P4(head, 17, text.Length);
            Send(head);
            var b = Wire.Resp(seq, 1 + text.Length, 0, true);
            b[17] = 1;   // literal, not compressed
            text.CopyTo(b, 18);
            Send(b);
        }

        // ---- bars and ticks ----
        void GetBars(byte[] r, int seq)
        {
            var q = data.ByInum(Wire.U4(r, 17));
            if (q == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            int max = Math.Max(1, Wire.U2(r, 21)), width = Wire.U2(r, 23) & 0x3FFF;
            int a = Wire.U4(r, 25), z = Wire.U4(r, 29);
            DateTime from = Wire.FromMins(Math.Min(a, z)), to = Wire.FromMins(Math.Max(a, z));
            bool daily = width >= 1440;
            var inRange = data.Bars(q.Symbol, width).Where(x => x.T >= (daily ? from.Date : from) && x.T <= to).ToList();
            var bars = inRange.Take(max).ToList();
            var head = Wire.Resp(seq, 6);
            Wire.P4(head, 17, inRange.Count > max ? Wire.Mins(inRange[max].T) : 0);
            Wire.P2(head, 21, bars.Count);
            Send(head);
            if (bars.Count == 0) return;
            var columns = new List<List<int>>
            {
                bars.Select(x => q.Scaled(x.O)).ToList(), bars.Select(x => q.Scaled(x.C)).ToList(),
                bars.Select(x => q.Scaled(x.H)).ToList(), bars.Select(x => q.Scaled(x.L)).ToList(),
                bars.Select(x => (int)x.OI).ToList(), bars.Select(x => (int)x.V).ToList(),
                bars.Select(x => daily ? Wire.Days(x.T) * 1440 : Wire.Mins(x.T)).ToList(),
            };
            foreach (var col in columns) SendStream(seq, Wire.Ints(col), 4);
        }

        void SendStream(int seq, byte[] raw, int np)
        {
            var c = Wire.Compress(raw, np);
            var b = Wire.Resp(seq, c.Length);
            c.CopyTo(b, 17);
            Send(b);
        }

        void GetTicks(byte[] r, int seq)
        {
            var q = data.ByInum(Wire.U4(r, 17));
            if (q == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            int selects = r[5], max = Math.Max(1, Wire.U2(r, 21)), a = Wire.U4(r, 23), z = Wire.U4(r, 27);
            DateTime from = Wire.FromMins(Math.Min(a, z)), to = Wire.FromMins(Math.Max(a, z)).AddMinutes(1);
            // Times travel in whole minutes, so a continuation names its minute and how many ticks
            // of that minute were already sent (next block / start block at 33).
            var inRange = data.Ticks(q.Symbol).Where(t => t.T >= from && t.T < to).ToList();
            inRange = inRange.Skip(Math.Min(Wire.U2(r, 33), inRange.Count(t => t.T < from.AddMinutes(1)))).ToList();
            var ticks = inRange.Take(max).ToList();
            bool more = inRange.Count > max;
            var head = Wire.Resp(seq, 12);
            Wire.P2(head, 19, ticks.Count);
            Wire.P2(head, 21, more ? 0 : 1);
            if (more)
            {
                var next = inRange[max].T;
                var minute = next.AddSeconds(-next.Second).AddMilliseconds(-next.Millisecond);
                Wire.P4(head, 23, Wire.Mins(next));
                Wire.P2(head, 27, (minute == from ? Wire.U2(r, 33) : 0) + ticks.Count(t => t.T >= minute));
            }
            Send(head);
            for (int bit = 1; bit <= 32; bit <<= 1)
            {
                if ((selects & bit) == 0 || (ticks.Count == 0 && bit != 32)) continue;
                if (bit == 16)
                {
                    var raw = new byte[ticks.Count * 2];
                    for (int i = 0; i < ticks.Count; i++) Wire.P2(raw, 2 * i, ticks[i].Bate);
                    SendStream(seq, raw, 2);
                    continue;
                }
                var col = bit == 2 ? ticks.Select(t => q.Scaled(t.P)) : bit == 4 ? ticks.Select(t => (int)t.S)
                        : bit == 8 ? ticks.Select(t => Wire.Mins(t.T)) : ticks.Select(t => 0);
                SendStream(seq, Wire.Ints(col.ToList()), 4);
            }
        }

        void NativeBars(byte[] r, int seq)
        {
            string symbol = Wire.Z(r, 68), requestId = Wire.Z(r, 35);
            var q = data.ByInum(Wire.U4(r, 17)) ?? data.BySymbol(symbol);
            if (q == null) { Send(Wire.Resp(seq, 0, 107)); return; }
            int back = Math.Max(1, Wire.U2(r, 21)), width = Wire.U2(r, 23), a = Wire.U4(r, 25), z = Wire.U4(r, 29);
            DateTime from = Wire.FromMins(Math.Min(a, z)), to = Wire.FromMins(Math.Max(a, z));
            Func<int, int, int, byte[]> head = (flag, count, extra) =>
            {
                var h = Wire.Resp(seq, 43 + symbol.Length + 1 + extra);
                Wire.P2(h, 19, flag); Wire.P2(h, 21, count);
                Wire.S(h, 23, requestId, 33); Wire.S(h, 60, symbol, symbol.Length + 1);
                return h;
            };
            if (Wire.U2(r, 33) == 1)   // time and sales: '|'-joined rows from 21, flag 4 on the last
            {
                var rows = data.Ticks(q.Symbol).Where(t => t.T >= from && t.T <= to).Reverse().Take(back).Reverse()
                    .Select(t => t.T.ToString("yyyy-MM-dd HH:mm:ss") + "," + t.P.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + t.S).ToList();
                for (int i = 0; i == 0 || i < rows.Count; i += 100)
                {
                    string text = string.Join("|", rows.Skip(i).Take(100));
                    var b = Wire.Resp(seq, 4 + text.Length + 1);
                    Wire.P2(b, 19, i + 100 >= rows.Count ? 4 : 0);
                    Wire.S(b, 21, text, text.Length + 1);
                    Send(b);
                }
                return;
            }
            bool daily = width >= 1440;
            var bars = data.Bars(q.Symbol, width).Where(x => x.T >= (daily ? from.Date : from) && x.T <= to).Reverse().Take(back).Reverse().ToList();
            Send(head(4, bars.Count, 0));
            if (bars.Count == 0) return;
            var columns = new List<List<int>>
            {
                bars.Select(x => daily ? Wire.Days(x.T) * 1440 : Wire.Mins(x.T)).ToList(),
                bars.Select(x => q.Scaled(x.O)).ToList(), bars.Select(x => q.Scaled(x.H)).ToList(),
                bars.Select(x => q.Scaled(x.L)).ToList(), bars.Select(x => q.Scaled(x.C)).ToList(),
                bars.Select(x => (int)x.V).ToList(), bars.Select(x => (int)x.OI).ToList(),
            };
            foreach (var col in columns)
            {
                var b = Wire.Resp(seq, col.Count * 4);
                Wire.Ints(col).CopyTo(b, 17);
                Send(b);
            }
        }

        // ---- client data: a real folder per branch (and per user for branch 0) ----
        string CDPath(int branch, string path)
        {
            string root = branch == 0 ? data.P("clientdata", "user", login == "" ? "_anonymous" : login) : data.P("clientdata", "branch" + branch);
            Directory.CreateDirectory(root);
            var full = Path.GetFullPath(Path.Combine(root, (path ?? "").Replace('\\', '/').TrimStart('/')));
            if (!full.StartsWith(Path.GetFullPath(root))) throw new IOException("outside the client-data folder");
            return full;
        }

        void ClientData(byte[] r, int seq)
        {
            int sub = r[17], branch = r[18];
            string path = Wire.Z(r, 19);
            try
            {
                switch (sub)
                {
                    case 1:           // get file: chunks of (len u16, data); SignalBit = more to come
                        var content = File.ReadAllBytes(CDPath(branch, path));
                        for (int i = 0; i == 0 || i < content.Length; i += 20480)
                        {
                            int n = Math.Min(20480, content.Length - i);
                            var b = Wire.Resp(seq, 2 + n, 0, i + 20480 < content.Length);
                            Wire.P2(b, 17, n);
                            Array.Copy(content, i, b, 19, n);
                            Send(b);
                        }
                        return;
                    case 2: case 10:  // write: the first request names the file (its QData marks it), the next ones carry bytes
                        if (writePath == null || r[5] == writeFirstFlag)
                        {
                            writePath = CDPath(branch, path);
                            writeFirstFlag = r[5];
                            Directory.CreateDirectory(Path.GetDirectoryName(writePath));
                            File.WriteAllBytes(writePath, new byte[0]);
                        }
                        else
                        {
                            using (var f = new FileStream(writePath, FileMode.Append)) f.Write(r, 19, r.Length - 19);
                            if (r[5] != 0) writePath = null;   // the last request of the group
                        }
                        break;
                    case 3: case 4:   // directory listing: zero-separated names from the branch root (the asked path first), folders end with '/'
                        var dir = CDPath(branch, path);
                        var opt = sub == 4 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                        string pre = path == "" || path.EndsWith("/") ? path : path + "/";
                        var names = Directory.GetDirectories(dir, "*", opt).Select(d => pre + Rel(dir, d) + "/")
                            .Concat(Directory.GetFiles(dir, "*", opt).Select(f => pre + Rel(dir, f))).ToList();
                        var list = new List<byte>();
                        if (branch == 2) { list.Add(3); list.Add((byte)names.Count); list.Add((byte)(names.Count >> 8)); }
                        foreach (var s in names) { list.AddRange(Encoding.ASCII.GetBytes(s)); list.Add(0); }
                        var d2 = Wire.Resp(seq, 2 + list.Count);
                        Wire.P2(d2, 17, list.Count);
                        list.CopyTo(d2, 19);
                        Send(d2);
                        return;
                    case 5:
                        string src = CDPath(branch, path), dst = CDPath(branch, Wire.Z(r, 19 + path.Length + 1));
                        if (Directory.Exists(src)) Directory.Move(src, dst); else File.Move(src, dst);
                        break;
                    case 6:
                        var del = CDPath(branch, path);
                        if (Directory.Exists(del)) Directory.Delete(del, true); else if (File.Exists(del)) File.Delete(del); else throw new FileNotFoundException(path);
                        break;
                    case 7:           // info: type bits (1 exists, 2 folder), modification FILETIME low/high, size
                        var full = CDPath(branch, path);
                        var info = Wire.Resp(seq, 13);
                        bool isDir = Directory.Exists(full), isFile = File.Exists(full);
                        info[17] = (byte)((isDir || isFile ? 1 : 0) | (isDir ? 2 : 0));
                        if (isDir || isFile)
                        {
                            long ft = (isDir ? Directory.GetLastWriteTimeUtc(full) : File.GetLastWriteTimeUtc(full)).ToFileTimeUtc();
                            Wire.P4(info, 18, ft & 0xFFFFFFFF); Wire.P4(info, 22, ft >> 32);
                            if (isFile) Wire.P4(info, 26, new FileInfo(full).Length);
                        }
                        Send(info);
                        return;
                    case 8: Directory.CreateDirectory(CDPath(branch, path)); break;
                    default: Send(Wire.Resp(seq, 0, 1)); return;
                }
                Send(Wire.Resp(seq, 0));
            }
            catch (Exception e)
            {
                Program.Log("client data " + sub + " " + path + ": " + e.Message);
                Send(Wire.Resp(seq, 0, 1));
            }
        }
        static string Rel(string root, string p) => p.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');

        // ---- Thai news (TQ messages inside service 97 and notice 28) ----
        void ThaiNews(byte[] r, int seq)
        {
            var m = r.Skip(17).ToArray();
            if (m.Length == 0) return;
            var d = new List<byte>();
            switch (m[0])
            {
                case 1:   // open service
                    newsClientId = System.Threading.Interlocked.Increment(ref nextNewsClient);
                    var cfg = data.Config["News"] ?? new JObject();
                    d.Add(2); d.Add((byte)newsClientId); d.Add((byte)(newsClientId >> 8)); d.Add(0);
                    Wire.VarStr(d, (string)cfg["DownloadURL"]); Wire.VarStr(d, (string)cfg["QueryList"]);
                    Wire.VarStr(d, (string)cfg["CategoryList"]); Wire.VarStr(d, "IsSymbolInHeadlineReturn<:c:>1");
                    Wire.VarStr(d, (string)cfg["OpenWebKeyword"]);
                    break;
                case 3:   // close service
                    lock (newsQueries) newsQueries.Clear();
                    d.Add(4); d.Add(m[1]); d.Add(m[2]); d.Add(0);
                    break;
                case 5:   // cancel a query: no reply
                    lock (newsQueries) newsQueries.RemoveAll(x => x[1] == m[3]);
                    return;
                case 6:   // query: headlines matching the text in the time range, newest first
                    {
                        int o = 16;
                        string text = Wire.ReadVarStr(m, ref o);
                        int total = o + 1 < m.Length ? Wire.U2(m, o) : 50;
                        // direction (byte 7): 0 newest first, from the first time back to the second; 1 oldest first, forward.
                        // A page after an anchor (news id + display time after the count) starts past the anchor's time.
                        int start = Math.Min(Wire.U4(m, 8), Wire.U4(m, 12)), end = Math.Max(Wire.U4(m, 8), Wire.U4(m, 12));
                        bool back = m[7] == 0, anchored = o + 2 + 36 <= m.Length;
                        int anchor = anchored ? Wire.U4(m, o + 2 + 32) : 0;
                        var found = Match(text).Where(n => (start == 0 || Wire.TimeT(n.Time) >= start) && (end == 0 || Wire.TimeT(n.Time) <= end)
                            && (!anchored || (back ? Wire.TimeT(n.Time) < anchor : Wire.TimeT(n.Time) > anchor)));
                        var hits = (back ? found.OrderByDescending(n => n.Time) : found.OrderBy(n => n.Time)).Take(total <= 0 ? 50 : total).ToList();
                        if (m[6] != 0) lock (newsQueries) { newsQueries.Add(new[] { Wire.U2(m, 1), m[3], m[4] }); newsQueryText[m[3]] = text; }
                        d.AddRange(new byte[] { 7, m[1], m[2], m[3], m[4], 0, (byte)hits.Count, (byte)(hits.Count >> 8), 0 });
                        Wire.VarLen(d, hits.Count);
                        foreach (var n in hits)
                        {
                            d.AddRange(n.NewsId);
                            var t = new byte[8]; Wire.P4(t, 0, Wire.TimeT(n.Time)); Wire.P4(t, 4, Wire.TimeT(n.Time)); d.AddRange(t);
                            Headline(d, n);
                        }
                        break;
                    }
                case 9:   // story
                    {
                        var id = m.Skip(5).Take(32).ToArray();
                        NewsItem n;
                        lock (data.News) n = data.News.FirstOrDefault(x => x.NewsId.SequenceEqual(id));
                        d.AddRange(new byte[] { 10, m[1], m[2], m[3], m[4], (byte)(n == null ? 1 : 0) });
                        var t = new byte[4]; Wire.P4(t, 0, n == null ? 0 : Wire.TimeT(n.Time)); d.AddRange(t);
                        if (n != null)
                        {
                            Wire.VarStr(d, n.Source); Wire.VarStr(d, n.Headline); Wire.VarLen(d, 0);
                            Wire.VarStr(d, n.Story); Wire.VarLen(d, 0); d.Add(0);
                            Wire.VarStr(d, n.Symbol); Wire.VarStr(d, n.Categories); Wire.VarStr(d, n.Keywords);
                        }
                        break;
                    }
                default: Send(Wire.Resp(seq, 0, 1)); return;
            }
            var b = Wire.Resp(seq, d.Count);
            d.CopyTo(b, 17);
            Send(b);
        }
        static void Headline(List<byte> d, NewsItem n, bool notice = false)
        {
            Wire.VarStr(d, n.Source); Wire.VarStr(d, notice ? n.Source + ">" + n.Headline : n.Headline);   // a notice's headline: "source>text"
            Wire.VarStr(d, n.Symbol); Wire.VarStr(d, n.Categories); Wire.VarStr(d, n.Keywords);
        }
        IEnumerable<NewsItem> Match(string text)
        {
            List<NewsItem> all;
            lock (data.News) all = data.News.ToList();
            var words = (text ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Where(w => w != "%all").ToArray();   // "%all": every item
            return all.Where(n => words.All(w => (n.Headline + " " + n.Story + " " + n.Symbol + " " + n.Categories + " " + n.Keywords + " " + n.Source)
                .IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        // ---- fixed-format pages ----
        void GetFF(byte[] r, int seq)
        {
            int page = Wire.U2(r, 17), mode = Wire.U2(r, 19), type = (r[8] | r[5]) & 1;   // the page-type bit: byte 8 (core) or QData (program)
            var pages = data.FFPages(type);
            int? hit = null;
            switch (mode)
            {
                case 0x01: hit = pages.Where(p => p < page).Cast<int?>().LastOrDefault(); break;
                case 0x03: hit = pages.Where(p => p <= page).Cast<int?>().LastOrDefault(); break;
                case 0x04: hit = pages.Where(p => p > page).Cast<int?>().FirstOrDefault(); break;
                case 0x06: hit = pages.Where(p => p >= page).Cast<int?>().FirstOrDefault(); break;
                case 0x10: hit = pages.Cast<int?>().FirstOrDefault(); break;
                case 0x20: hit = pages.Cast<int?>().LastOrDefault(); break;
                default: if (pages.Contains(page)) hit = page; break;
            }
            if (hit == null) { Send(Wire.Resp(seq, 0, 1)); return; }
            lock (ffWatch) ffWatch[hit.Value] = type;
            // the page as the client's page holder reads it: a 154-byte header (page @2, time in minutes @6,
            // flags @14: 1 = a text page) and then the text
            var file = data.P("ff", DataStore.FFName(type, hit.Value));
            var text = File.ReadAllBytes(file);
            var holder = new byte[154 + text.Length];
            Wire.P2(holder, 2, hit.Value); Wire.P4(holder, 6, Wire.Mins(File.GetLastWriteTime(file))); Wire.P2(holder, 14, 1);
            text.CopyTo(holder, 154);
            var c = Wire.Compress(holder, 1);
            var b = Wire.Resp(seq, 4 + c.Length);
            b[8] = (byte)type;
            Wire.P2(b, 17, hit.Value); Wire.P2(b, 19, c.Length);
            c.CopyTo(b, 21);
            Send(b);
        }

        // ---- blackbox: each answer computed from the request and the data files (WindowServices.cs, TsnsServices.cs); no answer: an empty reply ----
        void Blackbox(byte[] r, int seq)
        {
            int type = r[17];
            if (!blackboxParts.TryGetValue(seq, out var parts)) blackboxParts[seq] = parts = new List<byte>();
            bool lzw = (r[5] & 0x02) != 0;    // compressed request: each part on its own, and so the answer
            parts.AddRange(lzw ? Wire.Unlzw(r.Skip(18).ToArray()) : r.Skip(18).ToArray());
            if ((r[5] & 0x01) == 0) return;   // more parts follow
            blackboxParts.Remove(seq);
            string request = Encoding.UTF8.GetString(parts.ToArray()).Trim();
            Program.Log("blackbox " + type + (lzw ? " (LZW)" : "") + ": " + (request.Length > 200 ? request.Substring(0, 200) + "..." : request));
            if (type == 43) type = 44;   // the time-series service (TSS) answers its requests (43) as type 44
            JToken answer = WindowAnswer(type, request) ?? Computed(type, request);   // 41, 9, 28, 45 (WindowServices.cs); 1, 24, 35, 44 (TsnsServices.cs)
            if (answer == null) { var none = Wire.Resp(seq, 1, 0, true); none[17] = (byte)type; Send(none); return; }   // byte 5 of a blackbox reply: bit 0 last, bit 1 compressed
            var bytes = Encoding.UTF8.GetBytes(answer.Type == JTokenType.String ? (string)answer : answer.ToString(Newtonsoft.Json.Formatting.None));
            for (int i = 0; i == 0 || i < bytes.Length; i += 30000)
            {
                int n = Math.Min(30000, bytes.Length - i);
                var part = bytes.Skip(i).Take(n).ToArray();
                if (lzw) part = Wire.Lzw(part);
                var b = Wire.Resp(seq, 1 + part.Length, lzw ? 1 : 0, i + 30000 >= bytes.Length);   // byte 5: bit 0 last, bit 1 compressed
                b[17] = (byte)type;
                part.CopyTo(b, 18);
                Send(b);
            }
        }

        // ---- X-ticker ----
        void XTicker(byte[] r, int seq)
        {
            int id = Wire.U2(r, 17), flags = Wire.U4(r, 19);
            var syms = Wire.Z(r, 41).Split(new[] { ',', ' ', ';', '|' }, StringSplitOptions.RemoveEmptyEntries);
            lock (tickers) { if ((flags & 16384) != 0) tickers.Remove(id); else tickers[id] = syms; }
            var b = Wire.Resp(seq, 2);
            Wire.P2(b, 17, id);
            Send(b);
        }

        // ---- notices ----
        public void Push(List<Quote> quotes, List<NewsItem> news, List<Tuple<int, int>> pages)
        {
            Notices();
            foreach (var q in quotes)
            {
                if (Watches(q.Inum))
                {
                    var b = Wire.Notice(0, 6 + 512);
                    Wire.P4(b, 17, q.Inum);
                    Array.Copy(DataStore.Contract(q), 0, b, 23, 512);
                    Send(b);
                }
                KeyValuePair<int, string[]>[] tk;
                lock (tickers) tk = tickers.Where(t => t.Value.Contains(q.Symbol)).ToArray();
                foreach (var t in tk) Send(TickerNotice(t.Key, q));
            }
            foreach (var p in pages)
            {
                bool watching;
                lock (ffWatch) watching = ffWatch.TryGetValue(p.Item2, out int type) && type == p.Item1;
                if (!watching) continue;
                var b = Wire.Notice(1, 2);
                b[8] = (byte)p.Item1;
                Wire.P2(b, 17, p.Item2);
                Send(b);
            }
            int[][] queries;
            lock (newsQueries) queries = newsQueries.ToArray();
            foreach (var qy in queries)
                foreach (var n in news.Where(x => Match(newsQueryText[qy[1]]).Contains(x)))
                {
                    var d = new List<byte> { 8, (byte)qy[0], (byte)(qy[0] >> 8), (byte)qy[1], (byte)qy[2] };
                    d.AddRange(n.NewsId); d.Add(1);
                    var t = new byte[8]; Wire.P4(t, 0, Wire.TimeT(n.Time)); Wire.P4(t, 4, Wire.TimeT(n.Time)); d.AddRange(t);
                    Headline(d, n, true);
                    var b = Wire.Notice(28, d.Count);
                    d.CopyTo(b, 17);
                    Send(b);
                }
        }

        /// <summary>
        /// notices/&lt;LOGIN&gt;/*.json, each sent once to that user's sessions after login (files present then
        /// or added later): {"Notice":146,"Type":n,"Data":text or JSON,"Compress":bool} a blackbox notice,
        /// {"Notice":9,"Handle":n,"Timeout":2|3,"Text":"..."} an alert (red banner).
        /// </summary>
        void Notices()
        {
            var dir = data.P("notices", login);
            if (login == "" || !Directory.Exists(dir)) return;
            foreach (var f in Directory.GetFiles(dir, "*.json").OrderBy(x => x))
            {
                if (!noticesSent.Add(f)) continue;
                var n = (JObject)DataStore.Json(File.ReadAllText(f));
                byte[] b;
                if ((int)n["Notice"] == 9)
                {
                    var text = Encoding.ASCII.GetBytes((string)n["Text"] ?? "");
                    b = Wire.Notice(9, 4 + 1 + text.Length + 1);
                    b[5] = 1;                                   // QData 1: display (0 erases)
                    Wire.P4(b, 17, (int?)n["Handle"] ?? 1);
                    b[21] = (byte)((int?)n["Timeout"] ?? 2);
                    text.CopyTo(b, 22);
                }
                else
                {
                    var d = n["Data"];
                    var bytes = Encoding.UTF8.GetBytes(d.Type == JTokenType.String ? (string)d : d.ToString(Newtonsoft.Json.Formatting.None));
                    bool lzw = (bool?)n["Compress"] ?? false;
                    if (lzw) bytes = Wire.Lzw(bytes);
                    b = Wire.BlackboxNotice((int)n["Type"], bytes, lzw);
                }
                Program.Log("notice " + Path.GetFileName(f) + " to " + login);
                Send(b);
            }
        }

        /// <summary>One packet: (id | fields&lt;&lt;12), inum, then symbol and description (string), trade (float), volume (long).</summary>
        static byte[] TickerNotice(int id, Quote q)
        {
            var d = new List<byte>();
            var h = new byte[4]; Wire.P2(h, 0, (id & 0xFFF) | (4 << 12)); Wire.P2(h, 2, q.Inum & 0x1FFF); d.AddRange(h);
            d.Add((byte)(0 | (6 << 5))); d.AddRange(Encoding.ASCII.GetBytes(q.Symbol + "\0" + q.Description + "\0"));   // read as symbol, then description
            d.Add((byte)(1 | (2 << 5))); var p = new byte[4]; Wire.P4(p, 0, q.Scaled(q.Last)); d.AddRange(p);   // trade, scaled long
            d.Add((byte)(4 | (1 << 5))); var side = new byte[2]; Wire.P2(side, 0, q.LastSide); d.AddRange(side);  // bate (side)
            d.Add((byte)(13 | (2 << 5))); var v = new byte[4]; Wire.P4(v, 0, q.Volume); d.AddRange(v);
            var b = Wire.Notice(30, d.Count);
            d.CopyTo(b, 17);
            return b;
        }
    }
}
