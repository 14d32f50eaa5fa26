// Stand-in for the market-data server (stubs/Server): byte packing, frames, the client's
// compressed-stream form, time units and the password scramble, mirroring what the client's
// parsers read. It is not the real server and shares no code with the project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StubServer
{
    static class Wire
    {
        public const int HDR = 17;                 // asap header length; bodies start here
        public const int REQUEST = 0x584, RESPONSE = 0x581, NOTICE = 0x582;
        public const int SSL_OPEN = 0x583, SSL_CONFIRM = 0x580;   // pseudo-SSL message types
        public const int KEEPALIVE = 0xFFFE, SOCKETCLOSE = 0xFFFF;
        const long BASE_MINUTES = 998777400L;      // the client's origin of "minutes since 1900"
        static readonly DateTime Day0 = new DateTime(1900, 1, 1);

        public static void P2(byte[] b, int o, int v) { b[o] = (byte)v; b[o + 1] = (byte)(v >> 8); }
        public static void P4(byte[] b, int o, long v) { for (int i = 0; i < 4; i++) b[o + i] = (byte)(v >> (8 * i)); }
        public static int U2(byte[] b, int o) => o + 1 < b.Length ? b[o] | (b[o + 1] << 8) : 0;
        public static int U4(byte[] b, int o) => o + 3 < b.Length ? b[o] | (b[o + 1] << 8) | (b[o + 2] << 16) | (b[o + 3] << 24) : 0;
        public static string Z(byte[] b, int o)
        {
            int e = o;
            while (e < b.Length && b[e] != 0) e++;
            return o >= b.Length ? "" : Encoding.ASCII.GetString(b, o, e - o);
        }
        /// <summary>Writes text then a terminating zero, cut to max bytes in all.</summary>
        public static void S(byte[] b, int o, string s, int max)
        {
            if (s == null) return;
            var bytes = Encoding.GetEncoding(1252).GetBytes(s);
            Array.Copy(bytes, 0, b, o, Math.Min(bytes.Length, max - 1));
        }

        public static int Mins(DateTime t) => (int)(t.Ticks / TimeSpan.TicksPerMinute - BASE_MINUTES);
        public static DateTime FromMins(int m) => new DateTime((m + BASE_MINUTES) * TimeSpan.TicksPerMinute);
        public static int Days(DateTime d) => (int)(d.Date - Day0).TotalDays;
        public static int TimeT(DateTime t) => (int)(t - new DateTime(1970, 1, 1)).TotalSeconds;
        public static DateTime FromTimeT(int s) => new DateTime(1970, 1, 1).AddSeconds((uint)s);

        /// <summary>A sync response: [len][0x581][sysRet][svcRet&lt;&lt;1|signal][seq], body at 17.</summary>
        public static byte[] Resp(int seq, int bodyLen, int svcRet = 0, bool signal = false)
        {
            var b = new byte[HDR + bodyLen];
            P2(b, 0, b.Length - 2); P2(b, 2, RESPONSE);
            b[5] = (byte)((svcRet << 1) | (signal ? 1 : 0));
            P2(b, 6, seq);
            return b;
        }
        public static byte[] Notice(int type, int bodyLen)
        {
            var b = new byte[HDR + bodyLen];
            P2(b, 0, b.Length - 2); P2(b, 2, NOTICE); b[4] = (byte)type;
            return b;
        }
        /// <summary>A blackbox notice (146): byte 5 bit 1 compressed, the service type, then its data.</summary>
        public static byte[] BlackboxNotice(int type, byte[] data, bool lzw)
        {
            var b = Notice(146, 1 + data.Length);
            b[5] = (byte)(lzw ? 2 : 0);
            b[17] = (byte)type;
            data.CopyTo(b, 18);
            return b;
        }

        /// <summary>
        /// Encodes values in the stream form the client's decoder reads (bits MSB first):
        /// bytemandatory, reconstruct=0, element size-1 (2 bits), count-1 (8 or 16 bits), then for
        /// each byte phase the bits 1,0, a byte alignment and the raw bytes of that phase.
        /// </summary>
        public static byte[] Compress(byte[] raw, int np)
        {
            int n = raw.Length / np;
            if (n == 0) { raw = new byte[np]; n = 1; }
            var bits = new List<bool>();
            Action<int, int> put = (v, c) => { for (int i = c - 1; i >= 0; i--) bits.Add(((v >> i) & 1) != 0); };
            bool small = n <= 256;
            put(small ? 1 : 0, 1); put(0, 1); put(np - 1, 2); put(n - 1, small ? 8 : 16);
            var outb = new List<byte>();
            for (int ph = 0; ph < np; ph++)
            {
                put(1, 1); put(0, 1);
                while (bits.Count % 8 != 0) bits.Add(false);
                for (int i = 0; i < bits.Count; i += 8)
                {
                    int v = 0;
                    for (int k = 0; k < 8; k++) v = (v << 1) | (bits[i + k] ? 1 : 0);
                    outb.Add((byte)v);
                }
                bits.Clear();
                for (int i = 0; i < n; i++) outb.Add(raw[i * np + ph]);
            }
            return outb.ToArray();
        }
        public static byte[] Ints(IList<int> v)
        {
            var b = new byte[v.Count * 4];
            for (int i = 0; i < v.Count; i++) P4(b, i * 4, v[i]);
            return b;
        }

        /// <summary>The client's password scramble (11 bytes), so a stored password can be checked.</summary>
        public static byte[] Mangle(string password)
        {
            var buf = new byte[11];
            for (int i = 0; i < 11; i++) buf[i] = i < password.Length ? (byte)password[i] : (byte)32;
            uint seed = 1;
            Func<uint> rnd = () => { seed = seed * 214013 + 2531011; return seed >> 16; };
            for (int n = 0; n < 5000; n++)
            {
                int st = n % 11; uint rn = rnd() % 11;
                buf[st] += (byte)(buf[(int)rn] + rnd());
            }
            for (int k = 0; k < 11; k++) buf[k] = (byte)((buf[k] & 0x7F | 0x40) - 1);
            return buf;
        }
        public static string Hex(byte[] b) => BitConverter.ToString(b).Replace("-", "");

        // LZW of the blackbox payloads: the text's UTF-8 bytes read as code page 1252 chars, codes of
        // two bytes (low first), the 256 single bytes as the first codes, the table capped at 65536;
        // the code bytes travel as a 1252 string sent in UTF-8.
        static readonly Encoding Ansi = Encoding.GetEncoding(1252);
        public static byte[] Unlzw(byte[] wire)
        {
            var codes = Ansi.GetBytes(Encoding.UTF8.GetString(wire));
            var dict = new List<byte[]>();
            for (int i = 0; i < 256; i++) dict.Add(new[] { (byte)i });
            var outb = new List<byte>();
            byte[] w = null;
            for (int i = 0; i + 1 < codes.Length; i += 2)
            {
                int k = codes[i] | (codes[i + 1] << 8);
                var entry = k < dict.Count ? dict[k] : w.Concat(new[] { w[0] }).ToArray();
                outb.AddRange(entry);
                if (w != null && dict.Count < 65536) dict.Add(w.Concat(new[] { entry[0] }).ToArray());
                w = entry;
            }
            return outb.ToArray();
        }
        public static byte[] Lzw(byte[] raw)
        {
            var dict = new Dictionary<string, int>();
            for (int i = 0; i < 256; i++) dict[((char)i).ToString()] = i;
            var codes = new List<byte>();
            string w = "";
            foreach (byte c in raw)
            {
                string wc = w + (char)c;
                if (dict.ContainsKey(wc)) { w = wc; continue; }
                codes.Add((byte)dict[w]); codes.Add((byte)(dict[w] >> 8));
                if (dict.Count < 65536) dict[wc] = dict.Count;
                w = ((char)c).ToString();
            }
            if (w != "") { codes.Add((byte)dict[w]); codes.Add((byte)(dict[w] >> 8)); }
            return Encoding.UTF8.GetBytes(Ansi.GetString(codes.ToArray()));
        }

        // Variable-length items of the news (TQ) messages.
        public static void VarLen(List<byte> d, int v)
        {
            if (v < 0x80) d.Add((byte)v);
            else if (v < 0x4000) { d.Add((byte)(0x80 | (v >> 8))); d.Add((byte)v); }
            else { d.Add((byte)(0xC0 | (v >> 16))); d.Add((byte)(v >> 8)); d.Add((byte)v); }
        }
        public static void VarStr(List<byte> d, string s)
        {
            s = s ?? "";
            VarLen(d, s.Length);
            foreach (char c in s) d.Add((byte)c);
        }
        public static int ReadVarLen(byte[] d, ref int o)
        {
            if ((d[o] & 0x80) == 0) return d[o++] & 0x7F;
            if ((d[o] & 0xC0) == 0x80) { int v = ((d[o] & 0x3F) << 8) | d[o + 1]; o += 2; return v; }
            int w = ((d[o] & 0x3F) << 16) | (d[o + 1] << 8) | d[o + 2]; o += 3; return w;
        }
        public static string ReadVarStr(byte[] d, ref int o)
        {
            int n = ReadVarLen(d, ref o);
            var s = new StringBuilder();
            for (int i = 0; i < n && o < d.Length; i++) s.Append((char)d[o++]);
            return s.ToString();
        }
    }
}
