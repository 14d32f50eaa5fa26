#if !__MonoCS__
using System;
using System.Collections.Generic;
using System.Text;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.Util;
using SelreVel.Core.API;

namespace SelreVel.Core.Msg.FlexNetNotice
{
    class FlexExtendedNotice : FlexSingleContractNotice
    {
		private const int TOD_MASK = 0xFFF;
		private const int BEST_MASK = 0x1000;
        private IList<FlexMTabField> fields;
        internal IList<FlexMTabField> Fields
        {
            get { return fields; }
        }

        public bool IsTick { get; private set; }

        public NOTICE_TYPE getExtenedNoticeType()
        {
            if (!IsTick)
               return NOTICE_TYPE.EXTENDED;
            foreach (var field in fields)
            {
                switch (field.Field)
                {
                    case FlexMTabField.SettleFld: return NOTICE_TYPE.SETTLE;
                    case FlexMTabField.BidFld: return NOTICE_TYPE.BID;
                    case FlexMTabField.AskFld: return NOTICE_TYPE.ASK;
                    case FlexMTabField.TradeFld: return NOTICE_TYPE.TRADE;
                }
            }
            return NOTICE_TYPE.EXTENDED;
        }
        
        internal FlexExtendedNotice(byte[] msg, int inum, NOTICE_TYPE type, bool V5, bool flexLargeVolume)
            : base(inum, type, V5, flexLargeVolume)
        {
            fields = new List<FlexMTabField>();
			IsTick = false;

            int startOffset = 5;
            while (startOffset < msg.Length)
            {
                FlexMTabField field = null;
                int value = 0;

                int offset;
                int fid = msg[startOffset++];
                int length = -1;

                bool lengthValid = true;

                try
                {
                    if (fid < 0 || fid >= FlexMTabField.mtab_fids.Length)
                        break;

                    if (fid == 254)
                    {
                        length = msg[startOffset++];
                        if(length < 1) {
                            lengthValid = false;
                            length = 0;
                        } else {
                            fid = 256 + msg[startOffset++];
                            length--;
                        }
                    }
                    else
                    {
                        length = FlexMTabField.mtab_fids[fid].size;
                        lengthValid = FlexMTabField.mtab_fids[fid].valid;
                    }
                    if (lengthValid)
                    {
                        offset = startOffset;
                        switch (fid)
                        {
                            case 0: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.High(value); break;
                            case 1: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Low(value); break;
                            case 2: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev(value); break;
                            case 3: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Open(value); break;
                            case 4: value = BytePacker.unpack4ByteNum(msg, offset);
                                    field = flexLargeVolume ? new FlexMTabField.Vol(value&0x00000000FFFFFFFF) : new FlexMTabField.Vol(value);  
                                    break;
                            case 5: value = BytePacker.unpack4ByteNum(msg, offset);
                                    field = flexLargeVolume ? new FlexMTabField.TVol(value&0x00000000FFFFFFFF) : new FlexMTabField.TVol(value);
                                    break;
                            case 6: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.High52(value); break;
                            case 7: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Low52(value); break;
                            case 8: value = msg[offset]; field = new FlexMTabField.Condition(value); break;
                            case 9: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.High52Alert(value); break;
                            case 10: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Low52Alert(value); break;
                            case 11: value = BytePacker.unpack2ByteSigned(msg, offset); field = new FlexMTabField.EPS(value); break;
                            case 12: field = new FlexMTabField.Yield(BitConverter.ToSingle(msg, offset)); break;
                            case 13: field = new FlexMTabField.BYield(BitConverter.ToSingle(msg, offset)); break;
                            case 14: field = new FlexMTabField.AYield(BitConverter.ToSingle(msg, offset)); break;
                            case 15: field = new FlexMTabField.YieldHist(BitConverter.ToSingle(msg, offset)); break;
                            case 16: field = new FlexMTabField.YieldChg(BitConverter.ToSingle(msg, offset)); break;
                            case 17: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Settle(value); break;
                            case 18: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OI(value); break;
                            case 19: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Open2(value); break;
                            case 20: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Close(value); break;
                            case 21: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Close2(value); break;
                            case 22: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.TotOI(value); break;
                            case 23: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.TotVol(value); break;
                            case 24: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.UpDoc(value); break;
                            case 25: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.ChkSum(value); break;
                            case 26: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Bid(value); break;
                            case 27: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Ask(value); break;
                            case 28: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Trade(value); break;
                            case 29: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Last(value); break;
                            case 30: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.LastTime(value); break;
                            case 31: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.VWAP(value); break;
                            case 32: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidSize(value); break;
                            case 33: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskSize(value); break;
                            case 34: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidAskBase(value); break;
                            case 35: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidDelta1(value); break;
                            case 36: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskDelta1(value); break;
                            case 37: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidSize1(value); break;
                            case 38: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskSize1(value); break;
                            case 39: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB1(value); break;
                            case 40: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB1(value); break;
                            case 41: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidDelta2(value); break;
                            case 42: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskDelta2(value); break;
                            case 43: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidSize2(value); break;
                            case 44: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskSize2(value); break;
                            case 45: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB2(value); break;
                            case 46: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB2(value); break;
                            case 47: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidDelta3(value); break;
                            case 48: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskDelta3(value); break;
                            case 49: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidSize3(value); break;
                            case 50: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskSize3(value); break;
                            case 51: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB3(value); break;
                            case 52: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB3(value); break;
                            case 209: length = (msg[offset] & 0x3F) * FlexMTabField.mtab_fids[fid].size; byte[] b1 = new byte[length]; Array.Copy(msg, offset + 1, b1, 0, b1.Length); field = new FlexMTabField.TickA(msg[startOffset++], b1); break;
                            case 83: byte[] b2 = new byte[FlexMTabField.mtab_fids[fid].size]; Array.Copy(msg, offset, b2, 0, b2.Length); field = new FlexMTabField.OCA(b2); break;
                            case 53: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Bid4(value); break;
                            case 54: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Ask4(value); break;
                            case 55: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidSize4(value); break;
                            case 56: length = V5 ? length : 2; value = V5 ? BytePacker.unpack4ByteNum(msg, offset) : BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskSize4(value); break;
                            case 57: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB4(value); break;
                            case 58: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB4(value); break;
                            case 63: //if you are not V5, flag field, otherwise bid5
                                     if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Bid5(value); break; }
                                     else { length = 1; value = msg[offset]; field = new FlexMTabField.MFlag(value);  break;  } //flags
                            case 64:
                                     if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Ask5(value); break; }
                                     else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidSize(value); break; } //BidSize
                            case 65:
                                     if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidSize5(value); break; }
                                     else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskSize(value); break; } //Asksize
                            case 66:
                                     if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskSize5(value); break; }
                                     else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidExt1(value); break; }
                            case 67: 
                                     if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB5(value); break; }
                                     else { length = 4; value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskExt1(value); break; }
                            case 68:
                                     if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB5(value); break;}
                                     else { length = 4; value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidExt2(value); break;  }
                            case 69:
                                      if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Bid6(value); break;  }
                                      else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskExt2(value); break; }
                            case 70:
                                      if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Ask6(value); break;  }
                                      else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidExt3(value); break; }
                            case 71:
                                      if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidSize6(value); break; }
                                      else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskExt3(value); break; }
                            case 72:
                                      if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskSize6(value); break; }
                                      else { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidExt4(value); break; }
                            case 73:
                                      if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTB6(value); break; }
                                      else { length = 4; value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskExt4(value); break; }
                            case 74:
                                      if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTB6(value); break; }
                                      else { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.TradeFlags(value); break; }
                            case 75:
                                      if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.VolHi((long)value << 32); break; }
                                      else { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Status(value); break; }
                            case 76:
                                      if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.TVolHi((long)value << 32); break; }
                                      else { length = 8; field = new FlexMTabField.BuyVolumeExt(BytePacker.unpack8ByteNum(msg, offset)); break; }
                            case 77:
                                      if (V5) { value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ValueHi((long)value << 32); break; }
                                      else { length = 8;  field = new FlexMTabField.VolumeExt(BytePacker.unpack8ByteNum(msg, offset)); break; }
                            case 59: value = BytePacker.unpack4ByteNum(msg, offset);
                                     field = flexLargeVolume ? new FlexMTabField.ValueFld(value&0x00000000FFFFFFFF) : new FlexMTabField.ValueFld(value);
                                     break;
                            case 60: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Expire(value); break;
                            case 61: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.TradeSide(value); break;
                            case 78: if (V5) { field = new FlexMTabField.Inum(inum | 0x40000000); break; }
                                     else { length = 8; field = new FlexMTabField.BuyValue(BytePacker.unpack8ByteNum(msg, offset)); break; }
                            case 79: if (V5) { field = new FlexMTabField.Symbol(BytePacker.unpackString(msg, offset)); break; }
                                     else { length = 8; field = new FlexMTabField.SellValue(BytePacker.unpack8ByteNum(msg, offset)); break; }
                            case 80: if (V5) { value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Type(value); break; }
                                     else { length = 4; value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ATOVolume(value); break; }
                            case 81: if (V5) { field = new FlexMTabField.Dollars(BitConverter.ToSingle(msg, offset)); break; }
                                     else { length = 1; value = (sbyte)msg[offset]; field = new FlexMTabField.VWAPExt(value); break; }
                            case 82: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Volatility(value); break;
                            case 84: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.UnionMask(value); break;
                            case 85: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Exchange(value); break;
                            case 86: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.TRule(value); break;
                            case 87: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.ScaleFlds(value); break;
                            case 88: value = msg[offset]; field = new FlexMTabField.HolidayID(value); break;
                            case 89: value = msg[offset]; field = new FlexMTabField.CurrencyType(value); break;
                            case 90: value = msg[offset]; field = new FlexMTabField.TickCountFlds(value); break;
                            case 92: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.EuroCnvFlds(value); break;
                            case 93: value = BytePacker.unpack2ByteNum(msg, offset);field = new FlexMTabField.ExcludeFlags1Flds(value); break;
                            case 94: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.MinTick(value); break;
                            case 95: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.HackPrice(value); break;
                            case 96: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.RefreshTime(value); break;
                            case 97: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OptExch(value); break;
                            case 98: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.XlistsFlds(value); break;
                            case 99: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.ConditionFlds(value); break;
                            case 100: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.TradeBate(value); break;
                            case 101: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.UnusedShort(value); break;
                            case 102: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AvgDelta(value); break;
                            case 103: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.HoldBate(value); break;
                            case 104: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.HoldPrice(value); break;
                            case 105: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.HoldLast(value); break;
                            case 106: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.HoldTime(value); break;
                            case 107: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.HoldSize(value); break;
                            case 108: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev2D(value); break;
                            case 109: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev1W(value); break;
                            case 110: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev1M(value); break;
                            case 111: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev3M(value); break;
                            case 112: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Prev1Y(value); break;
                            case 113: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SsnOpen1(value); break;
                            case 114: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SsnOpen2(value); break;
                            case 115: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SsnOpen3(value); break;
                            case 116: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OpenVol(value); break;
                            case 117: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Ceiling(value); break;
                            case 118: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Floor(value); break;
                            case 119: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BigLotVol((uint)value); break;
                            case 120: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OddLotVol((uint)value); break;
                            case 121: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.OddVolHi((long)value << 32); break;
                            case 122: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BigVolHi((long)value << 32); break;
                            case 123: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.MainVol((uint)value); break;
                            case 124: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ForeignVol((uint)value);  break;
                            case 125: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.MainVolHi((long)value << 32); break;
                            case 126: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.ForeignVolHi((long)value << 32); break;
                            case 127: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidVol((uint)value); break;
                            case 128: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskVol((uint)value); break;
                            case 129: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidVolHi((long)value << 32); break;
                            case 130: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskVolHi((long)value << 32); break;
                            case 131: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BigLotValue((uint)value); break;
                            case 132: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BigValueHi((long)value << 32); break;
                            case 133: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OddLotValue((uint)value); break;
                            case 134: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.OddValueHi((long)value << 32); break;
                            case 135: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.MainValue((uint)value); break;
                            case 136: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.MainValueHi((long)value << 32); break;
                            case 137: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ForeignValue((uint)value); break;
                            case 138: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ForeignValueHi((long)value << 32); break;
                            case 139: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Deals(value); break;
                            case 140: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.MainDeals(value); break;
                            case 141: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BuyDeals(value); break;
                            case 142: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SellDeals(value); break;
                            case 143: int[] intVal = new int[7];
                                      for (int i = 0; i < 6 * 4; i += 4) { intVal[i / 4] = BytePacker.unpack4ByteNum(msg, offset + i); }
                                      if(flexLargeVolume) { intVal[6] = BytePacker.unpack2ByteNum(msg, offset+24);  }
                                      field = new FlexMTabField.CBar(intVal); 
                                      break;
                            case 144: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.DnTickHi((long)value << 32); break;
                            case 145: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.UpTickHi((long)value << 32); break;
                            case 146: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.DnTick((uint)value); break;
                            case 147: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.UpTick((uint)value); break;
                            case 148: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Tickstamp(value); break;
                            case 149: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Cycle(value); break;
                            case 150: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Net(value); break;
                            case 151: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.LastSize(value); break;
                            case 152: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.TradeSize(value); break;
                            case 153: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BidSize(value); break;
                            case 154: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AskSize(value); break;
                            case 155: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Bate(value); break;
                            case 156: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.TradeTOD(value); break;
                            case 157: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.BidTOD(value); break;
                            case 158: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.AskTOD(value); break;
                            case 159: value = msg[offset]; field = new FlexMTabField.LastExch(value); break;
                            case 160: value = msg[offset]; field = new FlexMTabField.TradeExch(value); break;
                            case 161: value = msg[offset]; field = new FlexMTabField.BidExch(value); break;
                            case 162: value = msg[offset]; field = new FlexMTabField.AskExch(value); break;
                            case 163:
                                BidAsk[] ba1 = new BidAsk[6];
                                int o1 = offset;
                                for (int i = 0; i < 6; i++)
                                {
                                    int p,s,t,tod,best;
                                    long q;
                                    p = BytePacker.unpack4ByteNum(msg, o1); 
                                    q = BytePacker.unpack4ByteNum(msg, o1+4); 
                                    s = BytePacker.unpack2ByteNum(msg, o1 + 8);
                                    tod = s & TOD_MASK;
                                    best = s & BEST_MASK;
                                    o1 += 12;
                                    ba1[i] = new BidAsk(p, q, tod, best!=0);
                                };
                                field = new FlexMTabField.Bid2(ba1);
                                break;
                            case 164:
                                BidAsk[] ba = new BidAsk[6];
                                int o2 = offset;
                                for (int i = 0; i < 6; i++)
                                {
                                    int p,s,t,tod,best;
                                    long q;
                                    p = BytePacker.unpack4ByteNum(msg, o2); 
                                    q = BytePacker.unpack4ByteNum(msg, o2 + 4); 
                                    s = BytePacker.unpack2ByteNum(msg, o2 + 8);
                                    tod = s & TOD_MASK;
                                    best = s & BEST_MASK;
                                    o2 += 12;
                                    ba[i] = new BidAsk(p, q, tod, best!=0);
                                };
                                field = new FlexMTabField.Ask2(ba);
                                break;
                            case 165: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Div(value); break;
                            case 166: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.DivTypeFlds(value); break;
                            case 167: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.DivDate(value); break;
                            case 168: field = new FlexMTabField.BigLotExt(BytePacker.unpackString(msg,offset)); break;
                            case 169:field= new FlexMTabField.OddLotExt(BytePacker.unpackString(msg,offset));break;
                            case 170: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.IssuesUp(value); break;
                            case 171: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.IssuesDn(value); break;
                            case 172: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.IssuesUnch(value); break;
                            case 173: field = new FlexMTabField.Notes(BytePacker.unpackString(msg,offset)); break;
                            case 174: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Status(value); break;
                            case 175: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Coupon(value); break;
                            case 176: field = new FlexMTabField.Issuer(BytePacker.unpackString(msg,offset)); break;
                            case 177: value = msg[offset]; field = new FlexMTabField.Rating(value); break;
                            case 178: value = msg[offset]; field = new FlexMTabField.Payments(value); break;
                            case 179: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.Mature(value); break;
                            case 180: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.CallDate(value); break;
                            case 181: field = new FlexMTabField.Bank(BytePacker.unpackString(msg,offset)); break;
                            case 182: int[] ifwds = new int[7];
                                      for (int i = 0; i < 7; i++) { ifwds[i] = BytePacker.unpack4ByteNum(msg, offset + i * 4); }
                                      field = new FlexMTabField.Forwards(ifwds); 
                                      break;
                            case 183: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.FXDoc(value); break;
                            case 184: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.FXMod(value); break;
                            case 185: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.FXPre(value); break;
                            case 186: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.FXPost(value); break;
                            case 187: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.TS1Low(value); break;
                            case 188: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.FwdTerm(value); break;
                            case 189: field = new FlexMTabField.ContribID(BytePacker.unpackString(msg,offset)); break;
                            case 190: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.PMonthsFlds(value); break;
                            case 191: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.LongVol(value); break;
                            case 192: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.ShortVol(value); break;
                            case 193: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.PrevOI(value); break;
                            case 194: field = new FlexMTabField.USymb(BytePacker.unpackString(msg,offset)); break;
                            case 195: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.UPriceRecent(value); break;
                            case 196: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.UPriceBid(value); break;
                            case 197: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.UPriceAsk(value); break;
                                      case 198:
                                {
                                    BidAsk[] ba3 = new BidAsk[5];
                                    int o3 = offset;
                                    for (int i = 0; i < 5; i++) {
                                        int p,s,t,tod,best;
                                        long q;
                                        p = BytePacker.unpack4ByteNum(msg, o3); 
                                        q = BytePacker.unpack4ByteNum(msg, o3 + 4); 
                                        s = BytePacker.unpack2ByteNum(msg, o3 + 8);
                                        tod = s & TOD_MASK;
                                        best = s & BEST_MASK;
                                        o3 += 12;
                                        ba3[i] = new BidAsk(p, q, tod, best!=0);
                                    };
                                    field = new FlexMTabField.FutBids(ba3);
                                }
                                break;
                            case 199:
                                {
                                    BidAsk[] ba3 = new BidAsk[5];
                                    int o3 = offset;
                                    for (int i = 0; i < 5; i++) {
                                        int p,s,t,tod,best;
                                        long q;
                                        p = BytePacker.unpack4ByteNum(msg, o3); 
                                        q = BytePacker.unpack4ByteNum(msg, o3 + 4); 
                                        s = BytePacker.unpack2ByteNum(msg, o3 + 8);
                                        tod = s & TOD_MASK;
                                        best = s & BEST_MASK;
                                        o3 += 12;
                                        ba3[i] = new BidAsk(p, q, tod, best!=0);
                                    };
                                    field = new FlexMTabField.FutAsks(ba3);
                                }
                                break;
                            case 200: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.Strike(value); break;
                            case 201: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.ExMonthsFlds(value); break;
                            case 202: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.StrikeMultiplierFlds(value); break;
                            case 203: field = new FlexMTabField.OrgStrike(BitConverter.ToSingle(msg, offset)); break;
                            case 204: value = msg[offset]; field = new FlexMTabField.UScale(value); break;
                            case 205: value = msg[offset]; field = new FlexMTabField.Timeframe(value); break;
                            case 206: value = BytePacker.unpack2ByteNum(msg, offset); field = new FlexMTabField.StrikeScaleFlds(value); break;
                            case 207: int lid = BytePacker.unpack4ByteNum(msg, offset);
                                      int lism = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int lisc = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int lit = msg[offset + 10];
                                      int lib = msg[offset + 11];
                                      field = new FlexMTabField.Leg1(new SpreadLeg(lid, lism, lisc, lit, lib)); 
                                      break;
                            case 208: int rid = BytePacker.unpack4ByteNum(msg, offset);
                                      int rism = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int risc = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int rit = msg[offset + 10];
                                      int rib = msg[offset + 11];
                                      field = new FlexMTabField.Leg2(new SpreadLeg(rid, rism, risc, rit, rib)); 
                                      break;
                            case 210: field = new FlexMTabField.Desc(BytePacker.unpackString(msg,offset)); break;
                            case 211:  IsTick = true; break;
                            case 213: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.AvgPrice(value); break;
                            case 215: value = msg[offset]; field = new FlexMTabField.BidSec1(value); break;
                            case 216: value = msg[offset]; field = new FlexMTabField.BidSec2(value); break;
                            case 217: value = msg[offset]; field = new FlexMTabField.BidSec3(value); break;
                            case 218: value = msg[offset]; field = new FlexMTabField.BidSec4(value); break;
                            case 219: value = msg[offset]; field = new FlexMTabField.BidSec5(value); break;
                            case 220: value = msg[offset]; field = new FlexMTabField.BidSec6(value); break;
                            case 221: value = msg[offset]; field = new FlexMTabField.AskSec1(value); break;
                            case 222: value = msg[offset]; field = new FlexMTabField.AskSec2(value); break;
                            case 223: value = msg[offset]; field = new FlexMTabField.AskSec3(value); break;
                            case 224: value = msg[offset]; field = new FlexMTabField.AskSec4(value); break;
                            case 225: value = msg[offset]; field = new FlexMTabField.AskSec5(value); break;
                            case 226: value = msg[offset]; field = new FlexMTabField.AskSec6(value); break;
                            case 229: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BuyVol((uint)value);  break;
                            case 230: value = BytePacker.unpack2ByteNum(msg, offset);  field = new FlexMTabField.BuyVolHi((long)value << 32);  break;
                            case 231: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SellVol((uint)value);  break;
                            case 232: value = BytePacker.unpack2ByteNum(msg, offset);  field = new FlexMTabField.SellVolHi((long)value << 32);  break;
                            case 233: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.BuyValue((uint)value);  break;
                            case 234: value = BytePacker.unpack4ByteNum(msg, offset);  field = new FlexMTabField.BuyValueHi((long)value << 32);  break;
                            case 235: value = BytePacker.unpack4ByteNum(msg, offset); field = new FlexMTabField.SellValue((uint)value);  break;
                            case 236: value = BytePacker.unpack4ByteNum(msg, offset);  field = new FlexMTabField.SellValueHi((long)value << 32);  break;
                            case 237: value = (sbyte)msg[offset]; field = new FlexMTabField.AvgPriceExt(value); break;
                            case 257: value = BytePacker.unpack4ByteNum(msg, offset);  field = new FlexMTabField.ProjectedVol((uint)value);  break;
                            case 258: value = BytePacker.unpack2ByteNum(msg, offset);  field = new FlexMTabField.ProjectedVolHi((long)value << 32);  break;
                            case 259: value = BytePacker.unpack4ByteNum(msg, offset);  field = new FlexMTabField.ProjectedPrice(value);  break;
                            case 260: value = BytePacker.unpack2ByteNum(msg, offset);  field = new FlexMTabField.TradeFlags(value);  break;
                            case 261: float from = BitConverter.ToSingle(msg, offset); 
                                      float to = BitConverter.ToSingle(msg, offset + 4); 
                                      ushort eff = (ushort)BytePacker.unpack2ByteNum(msg, offset + 8);
                                      field = new FlexMTabField.SplitInfoValue(new SplitInfo(from, to, eff));  
                                      break;
                            case 262: field = new FlexMTabField.SubExchange(msg[offset]); break;
                            case 263: field = new FlexMTabField.Imbalance(BytePacker.unpack6ByteSigned(msg,offset)); break;
                            case 264: field = new FlexMTabField.MoneyInOut(BytePacker.unpack8ByteNum(msg, offset)); break;
                            case 265: int id_8 = BytePacker.unpack4ByteNum(msg, offset);
                                      long m_8 = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int s_8 = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int tod_8 = s_8 & TOD_MASK;
                                      int best_8 = s_8 & BEST_MASK;
                                      field = new FlexMTabField.Bid_7(new BidAsk(id_8, m_8, tod_8, best_8 != 0));
                                      break;
                            case 266: int ida_7 = BytePacker.unpack4ByteNum(msg, offset);
                                      long ma_7 = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int sa_7 = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int toda_7 = sa_7 & TOD_MASK;
                                      int besta_7 = sa_7 & BEST_MASK;
                                      field = new FlexMTabField.Ask_7(new BidAsk(ida_7, ma_7, toda_7, besta_7 != 0));
                                      break;
                            case 267: int id = BytePacker.unpack4ByteNum(msg, offset);
                                      long m = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int sb = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int todb = sb & TOD_MASK;
                                      int bestb = sb & BEST_MASK;
                                      field = new FlexMTabField.Bid_8(new BidAsk(id, m, todb, bestb != 0));
                                      break;
                            case 268: int ida = BytePacker.unpack4ByteNum(msg, offset);
                                      long ma = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int sa = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int toda = sa & TOD_MASK;
                                      int besta = sa & BEST_MASK;
                                      field = new FlexMTabField.Ask_8(new BidAsk(ida, ma, toda, besta != 0));
                                      break;
                            case 269: int id_9 = BytePacker.unpack4ByteNum(msg, offset);
                                      long m_9 = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int s_9 = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int tod_9 = s_9 & TOD_MASK;
                                      int best_9 = s_9 & BEST_MASK;
                                      field = new FlexMTabField.Bid_9(new BidAsk(id_9, m_9, tod_9, best_9 != 0));
                                      break;
                            case 270: int ida_9 = BytePacker.unpack4ByteNum(msg, offset);
                                      long ma_9 = BytePacker.unpack4ByteNum(msg, offset + 4);
                                      int sa_9 = BytePacker.unpack2ByteNum(msg, offset + 8);
                                      int toda_9 = sa_9 & TOD_MASK;
                                      int besta_9 = sa_9 & BEST_MASK;
                                      field = new FlexMTabField.Ask_9(new BidAsk(ida_9, ma_9, toda_9, besta_9 != 0));
                                      break;
                               case 255: if(FlexMTabField.parsedFidSizes) { break; }; byte[] b = new Byte[FlexMTabField.mtab_fids[fid].size];
                                         for(int i=0;i<b.Length&&i<msg.Length-offset;i++) { b[i]=msg[offset+i]; }
                                         FlexMTabField.parseFidSizes(b); break;
                            default: break;
                        }
                    }
                }
                catch (Exception)
                {
                    field = null;
                }
                if (length < 0)
                    length = BytePacker.unpackString(msg, startOffset).Length + 1;
                startOffset += length;
                if (field != null)
                    fields.Add(field);
            }
        }
        internal override string BigString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetType().Name + base.BigString());
            foreach (FlexMTabField field in fields)
            {
                sb.Append(" , " + field.BigString());
            }
            return sb.ToString();
        }

    }
}
#endif
