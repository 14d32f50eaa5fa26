// Stand-in for the market-data server (stubs/Server): the blackbox answers of the program's service windows,
// computed from the JSON request and the data files: volume at price (41) from ticks/, the market screen (9)
// from symbols.json, PSIMS (28) from psims/<PageName>.csv and the FF library (45) from ff/ and ff/tree.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    partial class Session
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly object statsLock = new object();

        /// <summary>The answer of a window service (41, 9, 28, 45) to its request; null for the other types.</summary>
        JToken WindowAnswer(int type, string request)
        {
            if (type != 41 && type != 9 && type != 28 && type != 45) return null;
            JObject req;
            try { req = JObject.Parse(request); } catch (JsonException) { return null; }
            string kind = ((string)req["$type"] ?? "").Split(',')[0];
            kind = kind.Substring(kind.LastIndexOf('.') + 1);
            switch (type)
            {
                case 41: return VolumeAtPrice(req);
                case 9: return MarketScreen(kind, req);
                case 28: return Psims(req);
                default: return FFLibrary(kind, req);
            }
        }

        static JObject Typed(string type, JObject o) { o.AddFirst(new JProperty("$type", type)); return o; }
        static double Ms(DateTime t) => (t.ToUniversalTime() - Epoch).TotalMilliseconds;
        static List<string[]> Records(string file) =>
            File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split(',')).ToList();

        // ---- 41 volume at price: the symbol's ticks of its last DaysBack trade days (0: StartDate to EndDate) ----
        JToken VolumeAtPrice(JObject req)
        {
            var d = (JObject)req["Data"];
            string symbol = (string)d["Symbol"];
            int back = (int)d["DaysBack"];
            var all = data.Ticks(symbol);
            var buys = all.Select((t, i) => t.Side(i > 0 ? all[i - 1].P : t.P) == 553).ToList();   // against the tick before it
            var days = all.Select(t => t.T.Date).Distinct().ToList();
            DateTime from = back > 0 ? days.Skip(Math.Max(0, days.Count - back)).FirstOrDefault() : Epoch.AddMilliseconds((double)d["StartDate"]).ToLocalTime().Date;
            DateTime to = back > 0 ? DateTime.MaxValue : Epoch.AddMilliseconds((double)d["EndDate"]).ToLocalTime().Date;
            var levels = new SortedDictionary<double, long[]>();   // price -> sell, buy
            var ticks = new List<Tick>();
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i].T.Date < from || all[i].T.Date > to) continue;
                ticks.Add(all[i]);
                if (!levels.TryGetValue(all[i].P, out var v)) levels[all[i].P] = v = new long[2];
                v[buys[i] ? 1 : 0] += all[i].S;
            }
            var prices = levels.Keys.ToList();
            return new JObject
            {
                ["RequestID"] = req["RequestID"], ["MsgType"] = "VAPResponse",
                ["Data"] = new JObject
                {
                    ["Symbol"] = symbol,
                    ["StartTradeDate"] = ticks.Count == 0 ? 0 : Ms(ticks[0].T.Date),
                    ["LastTradeDate"] = ticks.Count == 0 ? 0 : Ms(ticks[ticks.Count - 1].T.Date),
                    ["LastTime"] = ticks.Count == 0 ? 0 : Ms(ticks[ticks.Count - 1].T),
                    ["Spread"] = prices.Count < 2 ? 0 : prices.Zip(prices.Skip(1), (a, b) => Math.Round(b - a, 8)).Min(),   // the narrowest step between levels
                    ["VAPList"] = new JArray(levels.Select(l => new JObject { ["Price"] = l.Key, ["SellVolume"] = l.Value[0], ["BuyVolume"] = l.Value[1], ["MPVolume"] = 0 })),
                },
            };
        }

        // ---- 9 market screen: symbols passing the Query ("Field>number", also <, =, >=, <=), ranked by the Type ----
        JToken MarketScreen(string kind, JObject req)
        {
            List<Quote> all;
            lock (data.Quotes) all = data.Quotes.ToList();
            var made = File.GetLastWriteTimeUtc(data.P("symbols.json"));
            if (kind == "MarketScreenIsAliveRequest")
                return Typed("BrareLor.MarketScreenIsAliveResponse, BrareLor", new JObject { ["RequestID"] = req["RequestID"], ["IsAliveResult"] = 1, ["ErrorMessage"] = "", ["LastGenerateTime"] = made });
            if (kind == "MarketScreenGetCountRequest")
            {
                var counts = ((JArray)req["Query"] ?? new JArray()).Select(q => Screen(all, (string)q)?.Count ?? -1).ToList();
                return Typed("BrareLor.MarketScreenGetCountResponse, BrareLor", new JObject
                    { ["ErrorCode"] = counts.Contains(-1) ? 1 : 0, ["RequestID"] = req["RequestID"], ["Count"] = new JArray(counts), ["Type"] = "MarketScreenGetCountResponse" });
            }
            string type = (string)req["Type"];
            Func<Quote, double> pct = q => q.Prev == 0 ? 0 : (q.Last - q.Prev) / q.Prev * 100;
            var rows = Screen(all, (string)req["Query"]) ?? new List<Quote>();
            rows = type == "TopGainers" ? rows.Where(q => pct(q) > 0).OrderByDescending(pct).ToList()
                : type == "TopLosers" ? rows.Where(q => pct(q) < 0).OrderBy(pct).ToList()
                : type == "MostActive" ? rows.Where(q => q.Volume > 0).OrderByDescending(q => q.Volume).ToList() : new List<Quote>();
            Func<Quote, double, string> f = (q, v) => v.ToString("F" + q.Decimals, CultureInfo.InvariantCulture);
            return Typed("BrareLor.MarketScreenResponse, BrareLor", new JObject
            {
                ["Type"] = type, ["RequestID"] = req["RequestID"], ["LastGenerateTime"] = made, ["StudyCommand"] = (string)req["Query"] ?? "",
                ["Cols"] = new JArray("Symbol", "Last", "Change", "Change%", "Volume"),
                ["Rows"] = new JArray(rows.Select(q => new JArray(q.Symbol, f(q, q.Last), f(q, q.Last - q.Prev), pct(q).ToString("F2", CultureInfo.InvariantCulture), q.Volume.ToString()))),
            });
        }

        /// <summary>The symbols passing a query (all for none); null for a query that is not "Field op number".</summary>
        static List<Quote> Screen(List<Quote> all, string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return all;
            var m = Regex.Match(query, @"^\s*(\w+)\s*(>=|<=|>|<|=)\s*(-?[\d.]+)\s*$");
            if (!m.Success) return null;
            double n = double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
            return all.Where(q =>
            {
                var v = JObject.FromObject(q).GetValue(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase);
                if (v == null || (v.Type != JTokenType.Integer && v.Type != JTokenType.Float)) return false;
                double x = (double)v;
                switch (m.Groups[2].Value) { case ">": return x > n; case "<": return x < n; case ">=": return x >= n; case "<=": return x <= n; default: return x == n; }
            }).ToList();
        }

        // ---- 28 PSIMS: the table psims/<PageName>.csv (first record: the columns), rows whose i-th value is Params[i] ----
        JToken Psims(JObject req)
        {
            string name = (string)req["PageName"] ?? "";
            var file = data.P("psims", name + ".csv");
            if (!File.Exists(file)) return Typed("BrareLor.PSIMSResponse, BrareLor", new JObject { ["ErrorCode"] = 1 });
            var records = Records(file);
            var p = ((JArray)req["Params"] ?? new JArray()).Select(x => (string)x).ToList();
            var rows = records.Skip(1).Where(r => p.Select((v, i) => string.IsNullOrEmpty(v) || (i < r.Length && string.Equals(r[i], v, StringComparison.OrdinalIgnoreCase))).All(x => x)).ToList();
            var table = new JObject { ["TableName"] = name, ["RowCount"] = rows.Count, ["Columns"] = new JArray(records[0]), ["Rows"] = new JArray(rows.Select(r => new JArray(r))) };
            return Typed("BrareLor.PSIMSResponse, BrareLor", new JObject { ["ErrorCode"] = 0, ["Data"] = new JArray(table).ToString(Formatting.None) });
        }

        /// <summary>An FF page: its number, type letter (K, T), title (its first line's heading), text and time.</summary>
        class FFPage { public int Id; public string Type, Title, Text; public DateTime Time; }

        // ---- 45 FF library: the pages in ff/ and the ranges of ff/tree.csv (first page, last page, title, packages) ----
        JToken FFLibrary(string kind, JObject req)
        {
            var pages = new[] { 0, 1 }.SelectMany(t => data.FFPages(t).Select(id =>   // K pages, then T
            {
                string n = DataStore.FFName(t, id), f = data.P("ff", n), text = File.ReadAllText(f);
                return new FFPage { Id = id, Type = n.Substring(0, 1), Title = Regex.Split(text.Split('\n')[0].Trim(), @"\s{2,}")[0], Text = text, Time = File.GetLastWriteTime(f) };
            })).ToList();
            string package = (string)req["PermissionPackageName"] ?? "";
            var ranges = Records(data.P("ff", "tree.csv")).Where(c => c[3].Split(' ').Contains(package, StringComparer.OrdinalIgnoreCase))
                .Select(c => new { Start = int.Parse(c[0]), End = int.Parse(c[1]), Title = c[2] }).ToList();
            Func<int, bool> visible = id => ranges.Any(r => id >= r.Start && id <= r.End);
            Func<IEnumerable<FFPage>, JObject> props = list => new JObject { ["ErrorCode"] = 0, ["FFProperties"] = new JArray(list
                .Select(p => new JObject { ["PageID"] = p.Id, ["Title"] = p.Title, ["CreateTime"] = p.Time, ["PageType"] = p.Type })) };
            switch (kind)
            {
                case "GetFFTreeRequestMessage":   // the package's ranges, each with a node per page in it
                    return Typed("FFLibrary.GetFFTreeResponsetMessage, FFLibrary", new JObject
                    {
                        ["ErrorCode"] = 0,
                        ["FFTeeeNodes"] = new JArray(ranges.Select(r => new JObject
                        {
                            ["PageID"] = r.Start, ["PageStart"] = r.Start, ["PageEnd"] = r.End, ["Title"] = r.Title,
                            ["Nodes"] = new JArray(Enumerable.Range(r.Start, r.End - r.Start + 1).Select(n => new JObject
                                { ["PageID"] = n, ["PageStart"] = n, ["PageEnd"] = n, ["Title"] = pages.FirstOrDefault(p => p.Id == n)?.Title ?? "Page not found", ["Nodes"] = new JArray() })),
                        })),
                    });
                case "GetALLFFPageRequest":
                    return Typed("FFLibrary.GetALLFFPageResponse, FFLibrary", props(pages));
                case "GetFFPageListRequest":
                    return Typed("FFLibrary.GetFFPageListResponse, FFLibrary", new JObject { ["Pages"] = new JArray(pages.Where(p => visible(p.Id)).Select(p => p.Id)) });
                case "FFSearchRequestMessage":   // the package's pages whose text (title included) holds the query
                    string query = (string)req["Query"] ?? "";
                    return Typed("FFLibrary.FFSearchResponseMessage, FFLibrary", props(pages.Where(p => visible(p.Id) && p.Text.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0)));
                case "FFStatRequestMessage":   // a page the package sees is counted: a record in ff/stats.csv
                    int page = (int)req["PageID"];
                    bool counted = visible(page) && pages.Any(p => p.Id == page);
                    if (counted)
                        lock (statsLock) File.AppendAllText(data.P("ff", "stats.csv"), string.Join(",", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), (string)req["Username"], page, package, (string)req["Action"]) + "\n");
                    return Typed("FFLibrary.FFStatResponseMessage, FFLibrary", new JObject { ["ErrorCode"] = counted ? 0 : 1 });
            }
            return null;
        }
    }
}
