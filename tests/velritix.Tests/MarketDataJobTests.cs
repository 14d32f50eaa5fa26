using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using static velritix.Tests.TestWindow;

namespace velritix.Tests
{
    /// <summary>
    /// Market-data jobs from the page (issue 17) through Form1, ServerHandler and CClientSocket to the
    /// stand-in server (stubs/Server, started here on a free port with a copy of its data): symbol
    /// lookup, X-ticker and native time-and-sales bars. Runs under Xvfb.
    /// Quotes (NotifyQuoteSymbol) and OHLC bar rows are built through the core's price fields, which hold
    /// a WPF Color that Mono can't load: those jobs are followed in the code, their rules are tested in
    /// BarBuildRuleTests.
    /// </summary>
    public class MarketDataJobTests : IDisposable
    {
        private readonly StandInServer _server = new StandInServer();

        public MarketDataJobTests()
        {
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void SymbolLookupAnswersKnownSymbolsQMacrosAndTheUnknownSymbolsErrorCode()
        {
            JsHandler page = LoggedIn(_server.Port, out _, settle: true);
            Send(page, "GetSymbolRequest", ",\"Symbol\":\"ACME\",\"RequestID\":\"sym-1\"");
            string reply = PollFor(page, "BrareLor.GetSymbolResponse, BrareLor", "\"sym-1\"");
            Assert.NotNull(reply);
            Assert.Contains("\"LookupSymbol\":\"ACME\"", reply);
            Assert.Contains("\"$values\":[\"ACME\"]", reply);
            Assert.Contains("\"ErrorCode\":0,", reply);

            // Asked again, the program answers from its own cache.
            Send(page, "GetSymbolRequest", ",\"Symbol\":\"ACME\",\"RequestID\":\"sym-2\"");
            Assert.Contains("\"ErrorMessage\":\"Instrument is valid.\"", PollFor(page, "BrareLor.GetSymbolResponse, BrareLor", "\"sym-2\""));

            Send(page, "GetSymbolRequest", ",\"Symbol\":\"@STOCKS.MAIN\",\"RequestID\":\"sym-3\"");
            reply = PollFor(page, "BrareLor.GetSymbolResponse, BrareLor", "\"LookupSymbol\":\"@STOCKS.MAIN\"");
            Assert.NotNull(reply);
            Assert.Contains("\"$values\":[\"ACME\",\"GLOBX\"]", reply);
            Assert.Contains("\"ErrorCode\":0,", reply);

            Send(page, "GetSymbolRequest", ",\"Symbol\":\"NOSUCH\",\"RequestID\":\"sym-4\"");
            reply = PollFor(page, "BrareLor.GetSymbolResponse, BrareLor", "\"sym-4\"");
            Assert.NotNull(reply);
            Assert.Contains("\"ErrorCode\":107,", reply);
            Assert.Contains("Instrument is not defined.", reply);
        }

        [Fact]
        public void XTickerSendsTradesWithTheirSideUntilUnregistered()
        {
            JsHandler page = LoggedIn(_server.Port, out _, settle: true);
            const string ticker = ",\"XTickerID\":7,\"RefreshTimer\":0,\"InstConflactionTimer\":0,\"CoalesceTimer\":0,\"Type\":0,\"InstList\":\"ZETA,OMEGA\"";
            Send(page, "RegisterXTicker", ticker + ",\"Flags\":3,\"RequestID\":\"xt-1\"");
            string reply = PollFor(page, "BrareLor.XTickerResponse, BrareLor", "\"xt-1\"");
            Assert.NotNull(reply);
            Assert.Contains("\"ErrorCode\":0,\"Flags\":3,\"XTickerID\":7", reply);

            // The server replays a tick of each symbol every 5 s; each trade names its symbol and carries its
            // scaled price (2 decimals: ZETA 9.80-10.00, OMEGA 50.00-52.40).
            List<string> seen = new List<string>();
            string zeta = PollFor(page, seen, "BrareLor.NotifyXTicker, BrareLor", "\"Symbol\":\"ZETA\"");
            string omega = PollFor(page, seen, "BrareLor.NotifyXTicker, BrareLor", "\"Symbol\":\"OMEGA\"");
            Assert.NotNull(zeta);
            Assert.NotNull(omega);
            Assert.Contains("\"XTickerID\":7", zeta);
            Assert.Matches("\"Trade\":\"(9[89]\\d|1000)\"", zeta);
            Assert.Matches("\"Trade\":\"(5[01]\\d\\d|52[0-4]\\d)\"", omega);
            Assert.Matches("\"TradeSide\":\"[BS]\"", zeta);
            Assert.Matches("\"Volume\":\"\\d+\"", zeta);
            Assert.All(seen.Where(m => m.Contains("BrareLor.NotifyXTicker, BrareLor")), m => Assert.Matches("\"Symbol\":\"(ZETA|OMEGA)\"", m));

            Send(page, "UnRegisterXTicker", ticker + ",\"Flags\":3,\"RequestID\":\"xt-2\"");
            reply = PollFor(page, "BrareLor.XTickerResponse, BrareLor", "\"xt-2\"");
            Assert.NotNull(reply);
            Assert.Contains("\"Flags\":16384,", reply);
            Assert.Null(PollFor(page, 12, "BrareLor.NotifyXTicker, BrareLor"));
        }

        [Fact]
        public void NativeTimeAndSalesBarsComeAsRowsUpToBarBack()
        {
            JsHandler page = LoggedIn(_server.Port, out _, settle: true);
            Send(page, "GetSymbolRequest", ",\"Symbol\":\"ACME\",\"RequestID\":\"sym-1\"");
            Assert.NotNull(PollFor(page, "BrareLor.GetSymbolResponse, BrareLor", "\"sym-1\""));

            Send(page, "GetBarsRequest", ",\"RequestID\":\"bars-ts\",\"Symbol\":\"ACME\",\"RequestTime\":\"2024-06-04T16:00:00\",\"BarBack\":4,\"BarForward\":0,\"IsTimeAndSale\":true,\"BarWidth\":0");
            string reply = PollFor(page, "BrareLor.GetBarsResponse, BrareLor", "\"bars-ts\"");
            Assert.NotNull(reply);
            Assert.Contains("\"Flag\":4,\"ErrorCode\":0,", reply);
            // The newest four ticks of ACME's file, oldest first, as "time,price,size".
            Assert.Contains("\"$values\":[\"2024-06-04 09:58:02,24.7,100\",\"2024-06-04 09:58:07,24.69,400\",\"2024-06-04 09:58:19,24.69,1900\",\"2024-06-04 09:58:32,24.7,1200\"]", reply);

            // A symbol the program has not looked up gets no bars request at all.
            Send(page, "GetBarsRequest", ",\"RequestID\":\"bars-x\",\"Symbol\":\"GLOBX\",\"RequestTime\":\"2024-06-04T16:00:00\",\"BarBack\":4,\"BarForward\":0,\"IsTimeAndSale\":true,\"BarWidth\":0");
            Assert.Null(PollFor(page, 6, "BrareLor.GetBarsResponse, BrareLor", "\"bars-x\""));
        }
    }
}
