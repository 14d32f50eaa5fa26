using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Quotes from the page (issue 17) through Form1 and ServerHandler to the stand-in server, whose
    /// output names each request's service: RegisterQuoteSymbol, UnRegisterSymbol and
    /// ClearAllRegisterQuoteSymbol up to the WPF step (the core's price fields, which hold a WPF
    /// Color, build the field values). Values put in the session's quote table reach the page as
    /// NotifyQuoteSymbol when it polls. Runs under Xvfb.
    /// </summary>
    public class QuoteJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();

        public void Dispose()
        {
            _server.Dispose();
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
            JsHandler page = LoggedIn(_server.Port, out Form1 form, settle: true);
            mellaRex.ServerHandler handler = Get<mellaRex.ClientSession>(form, "_cs").Server;
            _server.ClearLog();

            // Field pairs (group char, bit mask char): group 1 bit 6 is LAST (id 6), group 32 (' ') bit 7
            // is the fundamental UpdateTime (id 255), so each symbol is asked for its fundamentals too.
            Send(page, "RegisterQuoteSymbol", ",\"FieldPositionIDPair\":\"\\u0001@ \\u0080\",\"symbol\":[\"ACME\",\"GLOBX\"]");
            Assert.True(Wait(() => State(handler, "ACME") == "WATCHING" && State(handler, "GLOBX") == "WATCHING" && Requests(84) == 2, 20));
            Assert.Equal(2, Requests(16));   // GetSymbol
            Assert.Equal(2, Requests(10));   // GetContract
            Assert.Equal(new[] { "Last", "UpdateTime" }, handler.GetSymbolCollection()["ACME"].WatchFieldNames.OrderBy(n => n));

            // Unregistered, a symbol is kept as stale (its updates go on until it is evicted or cleared).
            Send(page, "UnRegisterSymbol", ",\"Symbol\":[\"ACME\"]");
            Assert.True(Wait(() => State(handler, "ACME") == "STALE", 10));
            Assert.Equal("WATCHING", State(handler, "GLOBX"));
            Assert.Equal(0, Requests(14));

            Send(page, "ClearAllRegisterQuoteSymbol", ",\"RequestID\":\"clear-1\"");
            Assert.True(Wait(() => Regex.IsMatch(_server.Log, "stop updates (ACME,GLOBX|GLOBX,ACME)\\r?\\n"), 10));
            Assert.Equal(1, Requests(14));   // StopUpdates
            Assert.Empty(handler.GetSymbolCollection());
        }

        private static string[] Fields(string reply)
        {
            JObject o = JObject.Parse(reply);
            Assert.Equal("handleNativeEvent", (string)o["key"]);
            return o["msg"]["FieldValuePair"]["$values"].Select(v => (string)v).ToArray();
        }

        [Fact]
        public void QuoteTableValuesReachThePageOneMessageASymbolAsItPolls()
        {
            JsHandler page = LoggedIn(_server.Port, out Form1 form);
            mellaRex.ServerHandler handler = Get<mellaRex.ClientSession>(form, "_cs").Server;
            handler.AddFieldToQuoteTable("ACME", "006", "12.5");
            handler.AddFieldToQuoteTable("GLOBX", "006", "7.25");
            handler.AddFieldToQuoteTable("ACME", "255", "10:30");

            List<string> seen = new List<string>();
            Assert.Equal(new[] { "00612.5", "25510:30" }, Fields(PollFor(page, seen, "BrareLor.NotifyQuoteSymbol", "\"Symbol\":\"ACME\"")));
            Assert.Equal(new[] { "0067.25" }, Fields(PollFor(page, seen, "BrareLor.NotifyQuoteSymbol", "\"Symbol\":\"GLOBX\"")));
            Assert.Null(PollFor(page, seen, 2, "BrareLor.NotifyQuoteSymbol"));
        }
    }
}
