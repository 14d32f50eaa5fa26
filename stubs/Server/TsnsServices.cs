// Stand-in for the market-data server (stubs/Server): the blackbox answers computed for the page's symbol
// search (1), the notification server (24 from the Notification log and Send Notification windows, 35 the
// desktop's subscription at login, and the desktop notice 34 that a push gives) and the chart's bar cache
// (43, answered as 44), from the request and the records in symbols.json, notifications.json and bars/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    partial class Session
    {
        static readonly object notificationsLock = new object();

        /// <summary>The answer to a blackbox request of type 1, 24, 35 or 44 (43); null for the other types.</summary>
        JToken Computed(int type, string request)
        {
            switch (type)
            {
                case 1: return SymbolSearch(Parse(request));
                case 24: case 35: lock (notificationsLock) return Notification(Parse(request));
                case 44: return TimeSeries(Parse(request));
                default: return null;
            }
        }

        static JObject Parse(string text)
        {
            try { return JObject.Parse(text); } catch (JsonException) { return new JObject(); }
        }

        static bool Same(string a, JToken b) => string.Equals(a, (string)b, StringComparison.OrdinalIgnoreCase);

        /// <summary>{"Query": words}: the symbols whose symbol or description holds every word (no words: all).</summary>
        JToken SymbolSearch(JObject m)
        {
            var words = ((string)m["Query"] ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<Quote> all;
            lock (data.Quotes) all = data.Quotes.ToList();
            return new JObject
            {
                ["Result"] = "OK",
                ["Symbols"] = new JArray(all.Where(q => words.All(w => (q.Symbol + " " + q.Description).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(q => new JObject { ["Symbol"] = q.Symbol, ["Name"] = q.Description })),
            };
        }

        // ---- notification server (TSNS messages, by their "$type"): notifications.json holds the records ----
        /// <summary>
        /// Tokens (UserToken fields), Settings (TSNSNotificationSetting fields) and Log (Login, MessageID, Message,
        /// Type, SubType, CustomData, SentTime): GetToken and GetNotificationSettings list a user's (Params SearchText)
        /// or everyone's; the message log lists the LoginName's messages of the last GetBackDay days of the asked
        /// types and subtypes, sorted by time, at most AmountOfNotification; a push adds a message to each named
        /// login's log (every user's for a BROADCAST) and sends it to their sessions as a desktop notice (34); the
        /// desktop's subscription records its token.
        /// </summary>
        JToken Notification(JObject m)
        {
            var file = data.P("notifications.json");
            var r = (JObject)DataStore.Json(File.ReadAllText(file));
            string type = ((string)m["$type"] ?? "").Split(',')[0], who = (string)m["Params"]?["SearchText"];
            Func<JToken, bool> asked = x => who == null || Same(who, x["Username"]);
            switch (type == "TSNS.GetSpecificedMethodName" ? (string)m["MethodName"] : type)
            {
                case "GetToken":
                    return new JObject { ["$type"] = "TSNS.ListOfUserToken, TSNS", ["UserTokens"] = new JArray(r["Tokens"].Where(asked)) };
                case "GetNotificationSettings":
                    return new JObject { ["$type"] = "TSNS.ListOfNotificationSettings, TSNS", ["NotificationSettings"] = new JArray(r["Settings"].Where(asked)) };
                case "TSNS.GetNotificationMessageLog":
                    {
                        var types = m["MessageType"] as JObject;   // type -> its subtypes (null: any); none: every type
                        int days = (int?)m["GetBackDay"] ?? 0, most = (int?)m["AmountOfNotification"] ?? -1;
                        var logs = r["Log"].Where(x => Same((string)m["LoginName"], x["Login"]) && (days <= 0 || (DateTime)x["SentTime"] >= DateTime.Now.AddDays(-days))
                            && (types == null || types.Properties().Any(p => Same(p.Name, x["Type"]) && (p.Value.Type == JTokenType.Null || p.Value["$values"].Any(s => Same((string)s, x["SubType"]))))));
                        logs = (bool?)m["IsSortByTimeDecending"] == true ? logs.OrderByDescending(x => (DateTime)x["SentTime"]) : logs.OrderBy(x => (DateTime)x["SentTime"]);
                        return new JObject { ["$type"] = "TSNS.NotificationMessageLogs, TSNS", ["ErrorCode"] = 0, ["Logs"] = new JArray(most < 0 ? logs : logs.Take(most)) };
                    }
                case "TSNS.PushNotifcationMessage": case "TSNS.BroadcastMessage":
                    {
                        var custom = (JObject)m["CustomData"] ?? new JObject();
                        custom.Remove("$type");
                        var to = Same("BROADCAST", custom["Type"]) ? ((JArray)DataStore.Json(File.ReadAllText(data.P("users.json")))).Select(u => (string)u["Login"])
                            : m["ListOfLoginName"]["$values"].Select(x => (string)x);
                        foreach (var login in to.Distinct(StringComparer.OrdinalIgnoreCase))
                        {
                            ((JArray)r["Log"]).Add(new JObject { ["Login"] = login, ["MessageID"] = m["MessageID"], ["Message"] = m["Content"], ["Type"] = custom["Type"],
                                ["SubType"] = custom["SubType"], ["CustomData"] = custom.ToString(Formatting.None), ["SentTime"] = DateTime.Now });
                            var notice = new JObject(custom) { ["alert"] = m["Content"], ["MessageID"] = m["MessageID"] };
                            var b = Wire.BlackboxNotice(34, Encoding.UTF8.GetBytes(notice.ToString(Formatting.None)), false);
                            lock (Program.Sessions)
                                foreach (var s in Program.Sessions.Where(s => string.Equals(s.login, login, StringComparison.OrdinalIgnoreCase))) s.Send(b);
                        }
                        break;
                    }
                case "TSNS.SubscribeMessage":
                    {
                        var token = Parse((string)m["MetaData"] ?? "");   // the device's AppName, AppVersion, DeviceType...
                        token["TokenID"] = m["DeviceTokenID"]; token["Username"] = m["Username"]; token["ServiceID"] = m["ServiceID"];
                        token["DeviceName"] = m["DeviceName"]; token["OS"] = m["OSName"]; token["OSVersion"] = m["OSVersion"]; token["UpdateTime"] = DateTime.Now;
                        r["Tokens"].Where(x => (string)x["TokenID"] == (string)token["TokenID"]).ToList().ForEach(x => x.Remove());
                        ((JArray)r["Tokens"]).Add(token);
                        break;
                    }
                default:
                    return new JObject { ["$type"] = "TSNS.TSNSSimpleResponse, TSNS", ["ErrorCode"] = 1, ["ErrorMessage"] = "not served: " + type };
            }
            File.WriteAllText(file, "// Data of the stand-in market-data server (stubs/Server); not real market data.\n" + r.ToString(Formatting.Indented));
            return new JObject { ["$type"] = "TSNS.TSNSSimpleResponse, TSNS", ["ErrorCode"] = 0 };
        }

        // ---- time-series service (005's TSS request messages, by APIUrl) ----
        /// <summary>The last change of a symbol's bars/ files (UTC).</summary>
        DateTime BarsEdited(string symbol) => new[] { data.P("bars", symbol + ".csv"), data.P("bars", symbol + ".daily.csv") }
            .Where(File.Exists).Select(File.GetLastWriteTimeUtc).DefaultIfEmpty(DateTime.MinValue).Max();

        /// <summary>
        /// ValidateLastEdit: the symbols whose bars/ file changed after the last edit the client holds for them.
        /// GetBars: the symbol's bars of the bar type (3 minutes of BarWidth, 4 days, 5 weeks, 6 months, 7 quarters,
        /// 8 years) from StartDate to EndDate (RequestType 2) or NumBack up to RefDate and NumFwd after it, with the
        /// bars file's last edit. Stats/Pump is taken; other requests are not supported.
        /// </summary>
        JToken TimeSeries(JObject m)
        {
            var answer = new JObject { ["RequestId"] = m["RequestId"], ["ErrCode"] = 0 };
            switch ((string)m["APIUrl"])
            {
                case "TimeSeries/ValidateLastEdit":
                    answer["ClearSymbols"] = new JArray(((JObject)m["LastEditOfSymbols"] ?? new JObject()).Properties()
                        .Where(p => BarsEdited(p.Name) > (DateTime)p.Value).Select(p => p.Name));
                    break;
                case "TimeSeries/GetBars":
                    {
                        string symbol = (string)m["Symbol"];
                        int type = (int)m["BarType"], back = (int)m["NumBack"];
                        Func<DateTime, DateTime> period = type == 5 ? d => d.AddDays(-(int)d.DayOfWeek) : type == 6 ? d => new DateTime(d.Year, d.Month, 1)
                            : type == 7 ? d => new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1) : type == 8 ? (Func<DateTime, DateTime>)(d => new DateTime(d.Year, 1, 1)) : null;
                        var bars = type == 3 ? data.Bars(symbol, Math.Max(1, (int)m["BarWidth"])) : period == null ? data.Bars(symbol, 1440) : Bar.Group(data.Bars(symbol, 1440), period);
                        DateTime at = (DateTime)m["RefDate"];
                        var hit = (int)m["RequestType"] == 2 ? bars.Where(x => x.T >= (DateTime)m["StartDate"] && x.T <= (DateTime)m["EndDate"]).ToList()
                            : bars.Where(x => x.T <= at).Reverse().Take(back).Reverse().Concat(bars.Where(x => x.T > at).Take((int)m["NumFwd"])).ToList();
                        answer["ErrCode"] = data.BySymbol(symbol) == null ? -10006 : hit.Count == 0 ? 2 : hit.Count < back ? 1 : 0;   // symbol error, empty, not enough data
                        answer["Bars"] = new JArray(hit.Select(x => new JObject { ["D"] = DateTime.SpecifyKind(x.T, DateTimeKind.Utc), ["O"] = x.O, ["H"] = x.H, ["L"] = x.L, ["C"] = x.C, ["V"] = x.V, ["OI"] = x.OI }));
                        answer["LastEditTime"] = BarsEdited(symbol);
                        answer["UpdateType"] = m["UpdateType"];
                        break;
                    }
                case "Stats/Pump": break;
                default: answer["ErrCode"] = -10005; break;   // not supported
            }
            return answer;
        }
    }
}
