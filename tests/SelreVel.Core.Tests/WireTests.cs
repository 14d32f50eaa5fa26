using System;
using System.Text;
using SelreVel.Core.API.FFPage;
using SelreVel.Core.API.News;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.Instruments.Legacy;
using SelreVel.Core.Msg;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>Framing and headers of the asap messages, and BytePacker's packing rules.</summary>
    public class WireTests
    {
        [Fact]
        public void BytePacker_PacksLittleEndianAndZeroTerminatedStrings()
        {
            byte[] b = new byte[16];
            BytePacker.pack2ByteNum(b, 0, 0x1234);
            BytePacker.pack4ByteNum(b, 2, -2);
            BytePacker.writeString(b, "AB", 6, 3);
            Assert.Equal(new byte[] { 0x34, 0x12, 0xFE, 0xFF, 0xFF, 0xFF, (byte)'A', (byte)'B', 0 }, new ArraySegment<byte>(b, 0, 9));
            Assert.Equal(0x1234, BytePacker.unpack2ByteNum(b, 0));
            Assert.Equal(-2, BytePacker.unpack4ByteNum(b, 2));
            Assert.Equal("AB", BytePacker.unpackString(b, 6));
            BytePacker.pack2ByteNum(b, 0, 0xFFFE);
            Assert.Equal(-2, BytePacker.unpack2ByteSigned(b, 0));
        }

        [Fact]
        public void BytePacker_Long2Short_KeepsHundredthsBelow32768_AndScalesAbove()
        {
            byte[] b = new byte[2];
            BytePacker.packLong2Short(b, 0, 32767u);
            Assert.Equal(32767, BytePacker.unpack2ByteNum(b, 0));
            BytePacker.packLong2Short(b, 0, 40049u);               // rounds to 400, flagged by 0x8000
            Assert.Equal(0x8000 | 400, BytePacker.unpack2ByteNum(b, 0));
            BytePacker.packLong2Short(b, 0, BytePacker.MAX_FOUR_BYTE_2_TWO_BYTE_VAL);
            Assert.Equal(0, BytePacker.unpack2ByteNum(b, 0));
        }

        [Fact]
        public void Frame_LengthAndType_HandleTheTwoByteControlFrames()
        {
            byte[] keepAlive = { 0xFE, 0xFF };
            Assert.Equal(2, BaseMelneRag.getMsgLen(keepAlive, 0));
            Assert.Equal(VSPConstants.KeepAliveMsgType, BaseMelneRag.getMsgType(keepAlive));
            Assert.Equal(VSPConstants.SocketCloseMsgType, BaseMelneRag.getMsgType(new byte[] { 0xFF, 0xFF }));
            Assert.Equal(65533, BaseMelneRag.getMsgType(null));

            byte[] resp = new byte[17];
            BytePacker.pack2ByteNum(resp, 0, 15);
            BytePacker.pack2ByteNum(resp, 2, VSPConstants.ASAPC_SERVER_SYNC_RESPONSE);
            Assert.Equal(17, BaseMelneRag.getMsgLen(resp, 0));
            Assert.Equal(1409, BaseMelneRag.getMsgType(resp));
        }

        [Fact]
        public void Factory_DispatchesByFrameType_AndRejectsUnknownTypes()
        {
            Assert.IsType<KeepAlive>(MelneRagFactory.create(new byte[] { 0xFE, 0xFF }));
            byte[] ssl = new byte[10];
            BytePacker.pack2ByteNum(ssl, 0, 8);
            BytePacker.pack2ByteNum(ssl, 2, VSPConstants.ASAPC_CONFIRM_SSL_SESSION);
            BytePacker.pack2ByteNum(ssl, 4, 2);
            Assert.IsType<ServerOpenSSL>(MelneRagFactory.create(ssl));
            byte[] other = new byte[17];
            BytePacker.pack2ByteNum(other, 0, 15);
            BytePacker.pack2ByteNum(other, 2, 0x1234);
            Assert.ThrowsAny<Exception>(() => MelneRagFactory.create(other));
        }

        [Fact]
        public void Request_Header_HasLengthTypeServiceAndSequence()
        {
            GetServerInfoRqst rqst = new GetServerInfoRqst(5);
            byte[] b = rqst.Bytes;
            Assert.Equal(17, b.Length);
            Assert.Equal(15, BytePacker.unpack2ByteNum(b, 0));
            Assert.Equal(1412, BytePacker.unpack2ByteNum(b, 2));
            Assert.Equal(Services.GET_AWDSINFO, b[4]);
            Assert.Equal(5, BytePacker.unpack2ByteNum(b, 6));
        }

        [Fact]
        public void GetBarsRqst_PacksBodyAndCapsTheBarCount()
        {
            DateTime start = new DateTime(2024, 1, 2, 9, 30, 45);
            GetBarsRqst rqst = new GetBarsRqst(77, 1000, start, start.AddDays(1), 5, 1, 2);
            byte[] b = rqst.Bytes;
            Assert.Equal(Services.GET_BARS, b[4]);
            Assert.Equal(77, BytePacker.unpack4ByteNum(b, 17));
            Assert.Equal(250, BytePacker.unpack2ByteNum(b, 21));
            Assert.Equal(5, BytePacker.unpack2ByteNum(b, 23));
            // Times travel as whole minutes counted from 1900-01-01 10:00 (the server's base).
            int minutes = (int)(new DateTime(2024, 1, 2, 9, 30, 0) - new DateTime(1900, 1, 1, 10, 0, 0)).TotalMinutes;
            Assert.Equal(minutes, BytePacker.unpack4ByteNum(b, 25));
            Assert.Equal(minutes + 1440, BytePacker.unpack4ByteNum(b, 29));
        }

        [Fact]
        public void Reply_ServerInfo_ReadsFeedWidthAndName_AndReturnCodes()
        {
            byte[] b = new byte[64];
            BytePacker.pack2ByteNum(b, 0, b.Length - 2);
            BytePacker.pack2ByteNum(b, 2, VSPConstants.ASAPC_SERVER_SYNC_RESPONSE);
            b[5] = 1;                                           // last packet, service code 0
            BytePacker.pack2ByteNum(b, 17, 8);
            BytePacker.pack2ByteNum(b, 19, 5);
            BytePacker.writeString(b, "srv1", 37, 10);
            GetServerInfoResp resp = new GetServerInfoResp(b);
            Assert.Equal(8, resp.Feed);
            Assert.Equal(5, resp.IDayBarWidth);
            Assert.Equal("srv1", resp.ServerName);
            Assert.True(resp.wasSuccessful());
            Assert.True(resp.SignalBit);
            b[4] = (byte)SystemRetCode.SYSTEM_REJECT;
            Assert.False(new GetServerInfoResp(b).wasSuccessful());
        }

        [Fact]
        public void Notice_Alert_KeepsTheTextAfterTheStatusBarFlag()
        {
            byte[] b = new byte[28];
            BytePacker.pack2ByteNum(b, 0, b.Length - 2);
            BytePacker.pack4ByteNum(b, 17, 7);                 // handle
            b[21] = 1;                                          // status-bar flag
            BytePacker.writeString(b, "Hello", 22, 6);
            AlertNotice notice = new AlertNotice(b);
            Assert.True(notice.DisplayOnStatusBar);
            Assert.Equal("Hello", notice.Text);
        }

        [Fact]
        public void Reply_DTNNewsCategory_ReadsTheMenuChoiceAfterTheName()
        {
            byte[] b = new byte[32];
            BytePacker.pack2ByteNum(b, 0, b.Length - 2);
            BytePacker.pack2ByteNum(b, 2, VSPConstants.ASAPC_SERVER_SYNC_RESPONSE);
            BytePacker.pack2ByteNum(b, 17, 3);                  // category
            BytePacker.writeString(b, "Stocks", 19, 7);
            BytePacker.writeString(b, "M12", 26, 4);
            GetDTNNewsCategoriesResp resp = new GetDTNNewsCategoriesResp(b);
            Assert.Equal("Stocks", resp.Name);
            Assert.Equal("M12", resp.MenuChoice);
        }

        private static byte[] Reply(int size)
        {
            byte[] b = new byte[size];
            BytePacker.pack2ByteNum(b, 0, b.Length - 2);
            BytePacker.pack2ByteNum(b, 2, VSPConstants.ASAPC_SERVER_SYNC_RESPONSE);
            b[5] = 1;
            return b;
        }

        [Fact]
        public void Reply_DTNCategories_WithZeroEntries_FinishAtTheFirstReply()
        {
            DTNCategoryAccumulator acc = new DTNCategoryAccumulator();
            Assert.True(acc.AddMessage(new GetDTNNewsCategoriesResp(Reply(19))));
            Assert.Empty(acc.Categories);
        }

        [Fact]
        public void Reply_NewsIndex_SwitchesToTheIndexOnceTheAttributesFillTheirBuffer()
        {
            byte[] first = Reply(23);
            BytePacker.pack2ByteNum(first, 19, 3);              // compressed index size
            BytePacker.pack2ByteNum(first, 21, 2);              // compressed attribute size
            IndexBuilder builder = new IndexBuilder(null);
            Assert.False(builder.AddNextMessage(new GetNewsIndexResp(first)));
            Assert.False(builder.AddNextMessage(new GetNewsIndexResp(Reply(17 + 2))));
            Assert.True(builder.AddNextMessage(new GetNewsIndexResp(Reply(17 + 3))));
        }

        [Fact]
        public void NewsFilter_OrBindsLoosest_AndAndNotChainsToTheLeft()
        {
            string error = null;
            Assert.True(NewsFilter.NewsFilterFactory("oil,gas&gold", ref error).SearchKeywords(new[] { "oil" }));
            Assert.False(NewsFilter.NewsFilterFactory("oil%gas%gold", ref error).SearchKeywords(new[] { "oil", "gas", "gold" }));
            Assert.True(NewsFilter.NewsFilterFactory("oil%gas%gold", ref error).SearchKeywords(new[] { "oil" }));
        }

        [Fact]
        public void BridgeObject_TruncatedUpdate_GivesNoUpdates()
        {
            byte[] b = new byte[20];
            BytePacker.pack2ByteNum(b, 0, 3);                   // three updates announced
            BytePacker.pack2ByteNum(b, 2, 1);
            BytePacker.pack4ByteNum(b, 4, 60000000);
            byte[] first = { 1, 2, 2, 0, (byte)'A', (byte)'B' };
            Array.Copy(first, 0, b, 8, first.Length);
            byte[] second = { 3, 4, 5, 0, (byte)'C', (byte)'D' }; // five text bytes, two sent
            Array.Copy(second, 0, b, 14, second.Length);
            BridgeObject bo = new BridgeObject(b);
            Assert.Equal(0, bo.Count);
            Assert.Null(bo.Updates);
        }

        [Fact]
        public void BridgeSymbol_BlankIsKept_AndSigilIsConvertedWithItsPrefix()
        {
            Assert.Equal("", PreprocessSymbol.Process("  ", "", "", AspenFeed.BRIDGE));
            Assert.Equal("US\\BRK" + PreprocessSymbol.KeyWhenIssued, PreprocessSymbol.Process("US\\BRK=", "", "", AspenFeed.BRIDGE));
        }

        [Fact]
        public void CreateContractRqst_SendsANineteenCharacterSymbolWhole()
        {
            // The symbol field is 20 bytes, zero-terminated: 19 characters fit.
            CreateContractRqst rqst = new CreateContractRqst(1, 2, 2, "ABCDEFGHIJKLMNOPQRS", "desc", null);
            Assert.Equal("ABCDEFGHIJKLMNOPQRS", rqst.Symbol);
            Assert.Equal("desc", rqst.Description);
        }

        [Fact]
        public void LegacyStock_TradeSide_KeepsDividendTypeAndMarketCenter()
        {
            byte[] raw = new byte[512];
            BytePacker.pack2ByteNum(raw, 317, 0x0123);  // dividend type 3, market center 0x12
            LegacyStock stock = new LegacyStock(raw);
            stock.TradeSide = 2;
            Assert.Equal(2, stock.TradeSide);           // rereads the word
            Assert.Equal(3, stock.DivType);
            Assert.Equal(0x12, stock.MarketCenter);
        }

        [Fact]
        public void NoDataInstrument_HasNoTicks()
        {
            NoDataInstrument inst = new NoDataInstrument("ABC", "");
            Assert.Empty(inst.MasterTableTicks);
        }
    }
}
