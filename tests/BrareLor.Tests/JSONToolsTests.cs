using System;
using System.Collections.Generic;
using BrareLor;
using ELNODOR.ChartAdapter.Message;
using Xunit;

namespace BrareLor.Tests
{
    /// <summary>
    /// Page messages read with JSONTools.JSONToObject and replies written with ObjectToJSON, in the
    /// form the page uses: "$type" names, MS dates and typed lists.
    /// </summary>
    public class JSONToolsTests
    {
        [Fact]
        public void LoginRequestIsReadAndItsReplyWritten()
        {
            string err = null;
            string json = "{\"$type\":\"BrareLor.LoginRequest, BrareLor\",\"ClientSessionID\":\"S1\",\"LoginName\":\"ann\",\"Password\":\"pw\"," +
                "\"Platform\":{\"$type\":\"BrareLor.PlatformInfo, BrareLor\",\"OSName\":\"Linux\"}," +
                "\"MetaData\":{\"$type\":\"System.Collections.Generic.Dictionary`2[[System.String, mscorlib],[System.String, mscorlib]], mscorlib\",\"lang\":\"en\"}}";
            var login = Assert.IsType<LoginRequest>(JSONTools.JSONToObject(json, ref err));
            Assert.Null(err);
            Assert.Equal("S1", login.ClientSessionID);
            Assert.Equal("ann", login.LoginName);
            Assert.Equal("pw", login.Password);
            Assert.Equal("Linux", login.Platform.OSName);
            Assert.Equal("en", login.MetaData["lang"]);

            string reply = JSONTools.ObjectToJSON(new LoginResponse { ClientSessionID = "S1", ErrorCode = 0, FeatureBits = 5, Profile = "p" }, ref err);
            Assert.StartsWith("{\"$type\":\"BrareLor.LoginResponse, BrareLor\",\"ErrorCode\":0,", reply);
            Assert.Contains("\"FeatureBits\":5", reply);
            Assert.Contains("\"ClientSessionID\":\"S1\"", reply);

            string plain = JSONTools.ObjectToJSON(new LoginResponse { ErrorCode = 3 }, ref err, false);
            Assert.DoesNotContain("$type", plain);
            Assert.Contains("\"ErrorCode\":3", plain);
        }

        [Fact]
        public void GetBarsRequestReadsMsDatesAndTheReplyWritesThemWithTypedLists()
        {
            string err = null;
            string json = "{\"$type\":\"BrareLor.GetBarsRequest, BrareLor\",\"RequestID\":\"R7\",\"Symbol\":\"PTT\"," +
                "\"RequestTime\":\"\\/Date(1700000000000)\\/\",\"BarBack\":100,\"BarForward\":0,\"IsTimeAndSale\":false,\"BarWidth\":1}";
            var req = Assert.IsType<GetBarsRequest>(JSONTools.JSONToObject(json, ref err));
            Assert.Equal("R7", req.RequestID);
            Assert.Equal(100, req.BarBack);
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc), req.RequestTime.ToUniversalTime());

            var resp = new GetBarsResponse { RequestID = req.RequestID, Symbol = req.Symbol, NextTime = new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc) };
            resp.TimeSeries.Add("a");
            resp.TimeSeries.Add("b");
            string reply = JSONTools.ObjectToJSON(resp, ref err);
            Assert.Contains("\"NextTime\":\"\\/Date(1700000000000)\\/\"", reply);
            Assert.Contains("\"TimeSeries\":{\"$type\":\"System.Collections.Generic.List`1[[System.String, mscorlib]], mscorlib\",\"$values\":[\"a\",\"b\"]}", reply);

            var back = Assert.IsType<GetBarsResponse>(JSONTools.JSONToObject(reply, ref err));
            Assert.Equal(new List<string> { "a", "b" }, back.TimeSeries);
            Assert.Equal(resp.NextTime, back.NextTime.ToUniversalTime());
        }

        [Fact]
        public void AspenChartMessageCarriesAChartRequestBothWays()
        {
            string err = null;
            string json = "{\"$type\":\"BrareLor.AspenChartMessage, BrareLor\",\"ClientSessionID\":\"S1\"," +
                "\"AspenChartMsg\":{\"$type\":\"ELNODOR.ChartAdapter.Message.SetChartSymbolRequest, ELNODOR\",\"ChartID\":\"C1\",\"RequestID\":\"Q1\",\"SeqID\":4,\"LayerIndex\":1,\"Symbol\":\"AOT\"}}";
            var msg = Assert.IsType<AspenChartMessage>(JSONTools.JSONToObject(json, ref err));
            var rqst = Assert.IsType<SetChartSymbolRequest>(msg.AspenChartMsg);
            Assert.Equal("C1", rqst.ChartID);
            Assert.Equal("SetSymbol", rqst.Command);
            Assert.Equal(4, rqst.SeqID);
            Assert.Equal(1, rqst.LayerIndex);
            Assert.Equal("AOT", rqst.Symbol);

            // Written back, the message keeps its chart request's type name, and its own "$type"
            // is followed by the fixed "AspenChart" the page switches on.
            string reply = JSONTools.ObjectToJSON(msg, ref err);
            Assert.Contains("\"AspenChartMsg\":{\"$type\":\"ELNODOR.ChartAdapter.Message.SetChartSymbolRequest, ELNODOR\"", reply);
            Assert.Contains("\"$type\":\"AspenChart\"", reply);
        }

        [Fact]
        public void UnreadableTextGivesNullAndTheError()
        {
            string err = null;
            Assert.Null(JSONTools.JSONToObject("{\"$type\":\"BrareLor.Heartbeat, OtherAssembly\"}", ref err));
            Assert.Contains("OtherAssembly", err);
        }
    }
}
