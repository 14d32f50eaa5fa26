// Stand-in for the market-data server (stubs/Server): the data files under the data folder
// (server.json, users.json, symbols.json, timezones.txt, bars/, ticks/, news/, ff/, psims/, notifications.json,
// clientdata/) and the records built from them (contracts, fundamentals, bars, ticks).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    class Quote
    {
        public string Symbol, Description, Type = "stock";
        public int Inum, Exchange, Decimals = 2, HolidayId, TradeRules, Currency;
        public double Last, Bid, Ask, High, Low, Open, Prev, High52, Low52;
        public long Volume; public int LastSize, BidSize, AskSize, LastSide;
        public DateTime LastTime;
        public JObject Fund;
        [JsonIgnore] public int TickCursor;
        public int Scaled(double v) => (int)Math.Round(v * Math.Pow(10, Decimals));
    }

    class Bar
    {
        public DateTime T; public double O, H, L, C; public long V, OI;
        /// <summary>The bars joined per period (the key of a bar's time).</summary>
        public static List<Bar> Group(IEnumerable<Bar> src, Func<DateTime, DateTime> period) => src.GroupBy(x => period(x.T))
            .Select(g => new Bar { T = g.Key, O = g.First().O, C = g.Last().C, H = g.Max(x => x.H), L = g.Min(x => x.L), V = g.Sum(x => x.V), OI = g.Last().OI })
            .ToList();
    }
    class Tick
    {
        public DateTime T; public double P; public long S; public int Bate;
        /// <summary>The trade side: its bate, else up or level against the price before it is a buy (bid) 553, down a sell (offer) 552.</summary>
        public int Side(double before) => Bate != 0 ? Bate : P >= before ? 553 : 552;
    }
    class NewsItem
    {
        public string Id, Source, Headline, Story, Symbol, Categories, Keywords;
        public DateTime Time;
        public byte[] NewsId { get { var b = new byte[32]; var s = System.Text.Encoding.ASCII.GetBytes(Id ?? ""); Array.Copy(s, b, Math.Min(32, s.Length)); return b; } }
    }

    class DataStore
    {
        public readonly string Dir;
        public JObject Config;
        public List<Quote> Quotes = new List<Quote>();
        public List<NewsItem> News = new List<NewsItem>();
        readonly object usersLock = new object();
        DateTime symbolsStamp;
        readonly HashSet<string> newsFiles = new HashSet<string>();
        readonly Dictionary<string, DateTime> ffStamps = new Dictionary<string, DateTime>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public DataStore(string dir)
        {
            Dir = dir;
            Config = (JObject)DataStore.Json(File.ReadAllText(P("server.json")));
            LoadSymbols();
            ScanNews();
            ScanFF();
        }
        /// <summary>Data files may carry // comments.</summary>
        public static JToken Json(string text) => JToken.Parse(text, new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
        public string P(params string[] parts) => Path.Combine(new[] { Dir }.Concat(parts).ToArray());
        public int Cfg(string key, int def) => Config[key] != null ? (int)Config[key] : def;
        public string CfgS(string key, string def) => (string)Config[key] ?? def;

        // ---- users ----
        /// <summary>0 = good, 101 = unknown user, 117 = wrong password, 115 = account disabled.</summary>
        public int CheckUser(string login, byte[] mangled, out JObject user)
        {
            lock (usersLock)
            {
                var users = (JArray)Json(File.ReadAllText(P("users.json")));
                user = users.OfType<JObject>().FirstOrDefault(u => string.Equals((string)u["Login"], login, StringComparison.OrdinalIgnoreCase));
                if (user == null) return 101;
                if ((bool?)user["Disabled"] == true) return 115;
                return StoredPassword(user) == Wire.Hex(mangled) ? 0 : 117;
            }
        }
        static string StoredPassword(JObject u) => (string)u["PasswordMangled"] ?? Wire.Hex(Wire.Mangle((string)u["Password"] ?? ""));

        public void SetPassword(string login, byte[] mangledNew)
        {
            lock (usersLock)
            {
                var users = (JArray)Json(File.ReadAllText(P("users.json")));
                var u = users.OfType<JObject>().First(x => string.Equals((string)x["Login"], login, StringComparison.OrdinalIgnoreCase));
                u.Remove("Password");
                u["PasswordMangled"] = Wire.Hex(mangledNew);
                File.WriteAllText(P("users.json"), "// Data of the stand-in market-data server (stubs/Server); not real market data.\n" + users.ToString(Formatting.Indented));
            }
        }

        // ---- symbols and quotes ----
        /// <summary>Reloads symbols.json when it changed; returns the quotes whose data changed.</summary>
        public List<Quote> LoadSymbols()
        {
            var changed = new List<Quote>();
            var stamp = File.GetLastWriteTimeUtc(P("symbols.json"));
            if (stamp == symbolsStamp) return changed;
            var fresh = Json(File.ReadAllText(P("symbols.json"))).ToObject<List<Quote>>();   // still being written: throws, read at the next scan
            symbolsStamp = stamp;
            lock (Quotes)
            {
                foreach (var q in fresh)
                {
                    var old = Quotes.FirstOrDefault(x => x.Inum == q.Inum);
                    if (old == null || JsonConvert.SerializeObject(old) != JsonConvert.SerializeObject(q)) changed.Add(q);
                }
                Quotes = fresh;
            }
            return changed;
        }
        public Quote BySymbol(string s)
        {
            lock (Quotes) return Quotes.FirstOrDefault(q => q.Symbol == s) ?? Quotes.FirstOrDefault(q => string.Equals(q.Symbol, s, StringComparison.OrdinalIgnoreCase));
        }
        public Quote ByInum(int inum) { lock (Quotes) return Quotes.FirstOrDefault(q => q.Inum == inum); }

        /// <summary>Moves a symbol one tick along its ticks file; false when it has none.</summary>
        public bool ReplayTick(Quote q)
        {
            var ticks = Ticks(q.Symbol);
            if (ticks.Count == 0) return false;
            var t = ticks[q.TickCursor++ % ticks.Count];
            if (q.TickCursor % ticks.Count == 1) { q.Volume = 0; q.High = q.Low = q.Open = t.P; }
            q.LastSide = t.Side(q.Last);   // X-ticker trade side
            q.Last = t.P; q.LastSize = (int)t.S; q.Volume += t.S; q.LastTime = DateTime.Now;
            q.High = Math.Max(q.High, t.P); q.Low = q.Low == 0 ? t.P : Math.Min(q.Low, t.P);
            double step = Math.Pow(10, -q.Decimals);
            q.Bid = t.P - step; q.Ask = t.P + step;
            return true;
        }

        /// <summary>The 512-byte legacy contract record (offsets as LegacyInstrument reads them).</summary>
        public static byte[] Contract(Quote q)
        {
            var b = new byte[512];
            Wire.P4(b, 0, q.Inum);
            Wire.S(b, 4, q.Symbol, 42);
            if (!string.IsNullOrEmpty(q.Description)) Wire.S(b, 4 + q.Symbol.Length + 1, q.Description, 42 - q.Symbol.Length - 1);
            string type = (q.Type ?? "stock").ToLowerInvariant();
            Wire.P2(b, 46, type == "bond" ? 0x008 : 0);
            int mask = type == "future" ? 0x001 : type == "forex" ? 0x004 : type == "index" ? 0x008 : type == "option" ? 0x020 : type == "spread" ? 0x080 : type == "bond" ? 0 : 0x002;
            Wire.P2(b, 74, mask);
            Wire.P2(b, 76, q.Exchange);
            Wire.P2(b, 78, q.TradeRules);
            Wire.P2(b, 80, q.Decimals & 0x1F);
            b[82] = (byte)q.HolidayId;
            b[84] = (byte)q.Currency;
            Wire.P4(b, 93, q.Scaled(q.Last)); Wire.P4(b, 97, q.Scaled(q.Last));
            Wire.P4(b, 101, q.Scaled(q.Bid)); Wire.P4(b, 105, q.Scaled(q.Ask));
            Wire.P4(b, 109, q.Scaled(q.High)); Wire.P4(b, 113, q.Scaled(q.Low));
            Wire.P4(b, 117, q.Scaled(q.Prev)); Wire.P4(b, 121, q.Scaled(q.Last - q.Prev));
            Wire.P4(b, 125, q.Scaled(q.Open));
            Wire.P4(b, 129, q.LastTime == default(DateTime) ? 0 : Wire.Mins(q.LastTime));
            Wire.P4(b, 141, q.Volume); Wire.P4(b, 145, q.Volume);
            Wire.P4(b, 157, q.Scaled(q.High52)); Wire.P4(b, 161, q.Scaled(q.Low52));
            Wire.P2(b, 209, q.LastSize); Wire.P2(b, 211, q.LastSize);
            Wire.P2(b, 213, q.BidSize); Wire.P2(b, 215, q.AskSize);
            int tod = q.LastTime == default(DateTime) ? 0 : (int)q.LastTime.TimeOfDay.TotalMinutes;
            Wire.P2(b, 217, tod); Wire.P2(b, 219, tod); Wire.P2(b, 221, tod);
            Wire.P2(b, 233, 1);
            return b;
        }

        /// <summary>The 1024-byte fundamental record (offsets as LegacyFundamentalData reads them).</summary>
        public static byte[] Fund(Quote q)
        {
            var b = new byte[1024];
            Wire.S(b, 0, q.Symbol, 42);
            Wire.P4(b, 42, q.Inum);
            Wire.P2(b, 48, q.Exchange);
            Wire.P4(b, 50, Wire.TimeT(DateTime.UtcNow));
            var f = q.Fund ?? new JObject();
            Action<string, int> i4 = (k, o) => { if (f[k] != null) Wire.P4(b, o, (long)f[k]); };
            Action<string, int> fl = (k, o) => { if (f[k] != null) Array.Copy(BitConverter.GetBytes((float)f[k]), 0, b, o, 4); };
            fl("FiveYearGrowth", 102); i4("PercentHeld", 106); i4("SharesOut", 110); i4("SharesShort", 122);
            fl("Beta", 126); fl("ProfitMargin", 130); i4("AvgDayVol", 134);
            Wire.P4(b, 138, q.Scaled(q.High52)); Wire.P4(b, 146, q.Scaled(q.Low52));
            fl("DivYield", 254);
            if (f["WWW"] != null) Wire.S(b, 174, (string)f["WWW"], 48);
            return b;
        }

        // ---- bars and ticks (CSV) ----
        List<Bar> ReadBars(string file)
        {
            var list = new List<Bar>();
            if (!File.Exists(file)) return list;
            foreach (var line in File.ReadAllLines(file))
            {
                var c = line.Split(',');
                if (c.Length < 6 || !DateTime.TryParse(c[0], Inv, DateTimeStyles.None, out var t)) continue;
                list.Add(new Bar { T = t, O = D(c[1]), H = D(c[2]), L = D(c[3]), C = D(c[4]), V = (long)D(c[5]), OI = c.Length > 6 ? (long)D(c[6]) : 0 });
            }
            return list.OrderBy(x => x.T).ToList();
        }
        static double D(string s) => double.Parse(s.Trim(), Inv);

        /// <summary>Bars of a width in minutes (1440 = daily) from bars/SYM.csv (1-minute) or bars/SYM.daily.csv.</summary>
        public List<Bar> Bars(string symbol, int width)
        {
            bool daily = width >= 1440;
            var src = daily ? ReadBars(P("bars", symbol + ".daily.csv")) : new List<Bar>();
            if (src.Count > 0) return src;
            src = ReadBars(P("bars", symbol + ".csv"));
            if (!daily && width <= 1) return src;
            return Bar.Group(src, t => daily ? t.Date : t.Date.AddMinutes(Math.Floor(t.TimeOfDay.TotalMinutes / width) * width));
        }

        public List<Tick> Ticks(string symbol)
        {
            var list = new List<Tick>();
            var file = P("ticks", symbol + ".csv");
            if (!File.Exists(file)) return list;
            foreach (var line in File.ReadAllLines(file))
            {
                var c = line.Split(',');
                if (c.Length < 3 || !DateTime.TryParse(c[0], Inv, DateTimeStyles.None, out var t)) continue;
                list.Add(new Tick { T = t, P = D(c[1]), S = (long)D(c[2]), Bate = c.Length > 3 ? (int)D(c[3]) : 0 });
            }
            return list.OrderBy(x => x.T).ToList();
        }

        // ---- news ----
        /// <summary>Reads news/*.json (an item or a list per file); returns items from files not seen before.</summary>
        public List<NewsItem> ScanNews()
        {
            var added = new List<NewsItem>();
            if (!Directory.Exists(P("news"))) return added;
            foreach (var f in Directory.GetFiles(P("news"), "*.json").OrderBy(x => x))
            {
                if (newsFiles.Contains(f)) continue;
                JToken tok;
                try { tok = Json(File.ReadAllText(f)); }
                catch (JsonException) { continue; }   // still being written: read at the next scan
                newsFiles.Add(f);
                var items = tok is JArray ? tok.ToObject<List<NewsItem>>() : new List<NewsItem> { tok.ToObject<NewsItem>() };
                added.AddRange(items);
            }
            lock (News) News.AddRange(added);
            return added;
        }

        // ---- fixed-format pages: ff/K100.txt, ff/T7.txt ----
        public static string FFName(int type, int page) => (type == 0 ? "K" : "T") + page + ".txt";
        public List<int> FFPages(int type)
        {
            if (!Directory.Exists(P("ff"))) return new List<int>();
            string pre = type == 0 ? "K" : "T";
            return Directory.GetFiles(P("ff"), pre + "*.txt").Select(f => Path.GetFileNameWithoutExtension(f).Substring(1))
                .Where(s => int.TryParse(s, out _)).Select(int.Parse).OrderBy(x => x).ToList();
        }
        /// <summary>Pages (type, number) whose file changed since the last scan.</summary>
        public List<Tuple<int, int>> ScanFF()
        {
            var changed = new List<Tuple<int, int>>();
            if (!Directory.Exists(P("ff"))) return changed;
            foreach (var f in Directory.GetFiles(P("ff"), "*.txt"))
            {
                var st = File.GetLastWriteTimeUtc(f);
                bool known = ffStamps.TryGetValue(f, out var old);
                ffStamps[f] = st;
                var n = Path.GetFileNameWithoutExtension(f);
                if (known && old != st && n.Length > 1 && int.TryParse(n.Substring(1), out int page))
                    changed.Add(Tuple.Create(n[0] == 'K' ? 0 : 1, page));
            }
            return changed;
        }
    }
}
