using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Xunit;

namespace velritix.Tests
{
    /// <summary>
    /// Quotes from the page (issue 17) through Form1 and ServerHandler to the stand-in server, whose
    /// output names each request's service: RegisterQuoteSymbol, UnRegisterSymbol and
    /// ClearAllRegisterQuoteSymbol up to the WPF step. The field values for the page are built
    /// through the core's price fields, which hold a WPF Color that Mono can't load, so no
    /// NotifyQuoteSymbol reaches the page here. Runs under Xvfb.
    /// </summary>
    public class QuoteJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();
        private JsHandler _page;
        private readonly List<string> _seen = new List<string>();
        private static int _session;

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>Opens the window and logs in as DEMO, as the page does; gives the session's ServerHandler.</summary>
        private JsHandler LoggedIn(out mellaRex.ServerHandler handler)
        {
            Form1 form = new Form1();
            form.Show();
            JsHandler page = _page = (JsHandler)typeof(Form1).GetField("_jsHandler", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            string key = (string)typeof(Form1).GetField("ENCODE_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            string pwd = (string)typeof(Form1).GetMethod("DecryptText", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { key, "demo123" });
            Send(page, "LoginRequest", "\"LoginName\":\"DEMO\",\"Password\":" + JsonConvert.ToString(pwd) + ",\"WSA_Url\":\"127.0.0.1:" + _server.Port + "\",\"MetaData\":{}");
            Assert.True(Until(() => _seen.Any(m => m.Contains("BrareLor.LoginResponse, BrareLor")), 30));
            Assert.Contains("\"ErrorCode\":0,", _seen.First(m => m.Contains("BrareLor.LoginResponse, BrareLor")));
            // A page load clears the session's symbols (HandleLoadStartedPage): let it pass first.
            Until(() => false, 4);
            handler = ((mellaRex.ClientSession)typeof(Form1).GetField("_cs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Server;
            return page;
        }

        private static void Send(JsHandler page, string type, string fields)
        {
            if (type == "LoginRequest")
                _session++;
            page.sendMessageToClient("promptUser", "{\"$type\":\"BrareLor." + type + ", BrareLor\",\"ClientSessionID\":\"t-q" + _session + "\"," + fields + "}");
        }

        /// <summary>Pumps the window and polls the page's messages (kept in _seen), as the page does, until the condition holds or the time is up.</summary>
        private bool Until(Func<bool> done, int seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(seconds))
            {
                if (done())
                    return true;
                string msg = _page.webGetMessageFromClient();
                if (msg != null)
                    _seen.Add(msg);
                Application.DoEvents();
            }
            return false;
        }

        private int Requests(int service)
        {
            return Regex.Matches(_server.Log, " request " + service + "\\r?\\n").Count;
        }

        private static string State(mellaRex.ServerHandler handler, string symbol)
        {
            Dictionary<string, mellaRex.StateAndLastTimeSymbol> symbols = handler.GetSymbolCollection();
            return symbols.ContainsKey(symbol) ? symbols[symbol].State : null;
        }

        [Fact]
        public void RegisteredSymbolsAreLookedUpAndWatchedUnregisteredGoStaleAndClearAllStopsTheirUpdates()
        {
            mellaRex.ServerHandler handler;
            JsHandler page = LoggedIn(out handler);
            _server.ClearLog();

            // Field pairs (group char, bit mask char): group 1 bit 6 is LAST (id 6), group 32 (' ') bit 7
            // is the fundamental UpdateTime (id 255), so each symbol is asked for its fundamentals too.
            Send(page, "RegisterQuoteSymbol", "\"FieldPositionIDPair\":\"\\u0001@ \\u0080\",\"symbol\":[\"ACME\",\"GLOBX\"]");
            Assert.True(Until(() => State(handler, "ACME") == "WATCHING" && State(handler, "GLOBX") == "WATCHING" && Requests(84) == 2, 20));
            Assert.Equal(2, Requests(16));   // GetSymbol
            Assert.Equal(2, Requests(10));   // GetContract
            Assert.Equal(new[] { "Last", "UpdateTime" }, handler.GetSymbolCollection()["ACME"].WatchFieldNames.OrderBy(n => n));

            // Unregistered, a symbol is kept as stale (its updates go on until it is evicted or cleared).
            Send(page, "UnRegisterSymbol", "\"Symbol\":[\"ACME\"]");
            Assert.True(Until(() => State(handler, "ACME") == "STALE", 10));
            Assert.Equal("WATCHING", State(handler, "GLOBX"));
            Assert.Equal(0, Requests(14));

            Send(page, "ClearAllRegisterQuoteSymbol", "\"RequestID\":\"clear-1\"");
            Assert.True(Until(() => Regex.IsMatch(_server.Log, "stop updates (ACME,GLOBX|GLOBX,ACME)\\r?\\n"), 10));
            Assert.Equal(1, Requests(14));   // StopUpdates
            Assert.Empty(handler.GetSymbolCollection());
        }
    }
}
