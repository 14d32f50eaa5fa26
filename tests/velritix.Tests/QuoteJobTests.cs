using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static velritix.Tests.TestWindow;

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
    }
}
