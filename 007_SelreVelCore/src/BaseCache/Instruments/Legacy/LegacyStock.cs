/*
 * Decodes stock-specific fields from the raw instrument buffer myRawData: bid/ask depth entries,
 * dividend and market-center flags, EPS, VWAP, buy and sell values, and warrant or DW properties.
 * Each depth entry is six bytes holding a price, a size and a time word. When
 * hasMTABExtensionSupport is true, extra four-byte words at separate offsets supply either wider
 * prices or wider sizes, chosen by bit 0x40 of Mflag through BidAskExt_is_Delta. The dividend-type
 * word is cached in div_type at construction. When ActualSymbol is a non-empty string, several
 * warrant measures are served from the Trade, Ask, Bid or VWAP fields; otherwise they return NoNum
 * or an empty string.
 */
using System;
using SelreVel.Core.Util;
using SelreVel.Core.API;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Instruments;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// This class contains all stock-specific fields. Stock fields are added to the 
    /// end of common instrument fields.
    /// </summary>
    internal class LegacyStock : LegacyInstrument
    {
        // length of one bid/ask entry
        private const int BID_ASK_LEN = 6;
        // bit mask for dividend type
        private const int DIV_TYPE_MASK = 0x0F;
        // bit offset for market center
        private const int MARKETCENTER_SHIFT = 4;
        // bit mask for market center
        private const int MARKETCENTER_MASK = 0x0ff0;
        // bit offset for bid tick indicator
        private const int BIDTICKIND_SHIFT = 12;
        // bit mask for bid tick indicator
        private const int BIDTICKIND_MASK = 0x3000;
        // bit mask for TOD value
        private const int TOD_MASK = 0xfff;// bit mask for TOD value
        private const int BEST_MASK = 0x1000;// meaningless if TOD value is zero

        // bid/ask base offset
        private const int BID_ASK_BASE_OFFSET = 235;
        private const int BID_ASK_BASE_LEN = 4;
        // byte offset for fist bid/ask values
        private const int BID2_OFFSET = 239;
        private const int BID2_LEN = 36;
        private const int ASK2_OFFSET = 275;
        private const int ASK2_LEN = 36;
        /// <summary>
        /// Holds the whole word at DIV_TYPE_OFFSET: bits 0-3 are the dividend type, 4-11 the market
        /// center, 12-13 the bid tick indicator and 14-15 the trade side. It is read at
        /// construction and reloaded by the TradeSide getter.
        /// </summary>
        private int div_type; // dividend type and market center

        // dividend value offset
        private const int DIV_OFFSET = 311;
        private const int DIV_LEN = 4;
        // EPS offset
        private const int EPS_OFFSET = 315;
        private const int EPS_LEN = 2;
        private const int DIV_TYPE_OFFSET = 317;
        private const int DIV_TYPE_LEN = 2;
        private const int AVGPRICE_OFFSET = 319;
        private const int AVGPRICE_LEN = 4;

        // byte offset for 2nd - 5th bid/ask values
        private const int BID_ASK_2TO5_LEN = BID_ASK_LEN * 4;
        /// <summary>
        /// Extension words for depth indices 1 to 3 sit 4 bytes apart starting at 263 (bid) and 299
        /// (ask). Those are the positions where entry 4 of the bid block (239 + 4*6) and of the ask
        /// block (275 + 4*6) would begin. Index 0 uses 328 and 336 instead, and the DELTA constants
        /// below name the same slots.
        /// </summary>
        private const int NEW_BID_SIZE3_OFFSET = 263;
        private const int NEW_BID_SIZE3_LEN = 4;
        private const int NEW_BID_SIZE4_OFFSET = 267;
        private const int NEW_BID_SIZE4_LEN = 4;
        private const int NEW_BID_SIZE5_OFFSET = 271;
        private const int NEW_BID_SIZE5_LEN = 4;
        private const int NEW_ASK_SIZE3_OFFSET = 299;
        private const int NEW_ASK_SIZE3_LEN = 4;
        private const int NEW_ASK_SIZE4_OFFSET = 303;
        private const int NEW_ASK_SIZE4_LEN = 4;
        private const int NEW_ASK_SIZE5_OFFSET = 307;
        private const int NEW_ASK_SIZE5_LEN = 4;

        private const int NEW_BID_DELTA2_OFFSET = 328;//embedded in 2nd bid size
        private const int NEW_BID_DELTA2_LEN = 2;
        private const int NEW_BID_DELTA3_OFFSET = 263;	//embedded in 3st bid size
        private const int NEW_BID_DELTA3_LEN = 2;
        private const int NEW_BID_DELTA4_OFFSET = 267;	//embedded in 4rd bid size
        private const int NEW_BID_DELTA4_LEN = 2;
        private const int NEW_BID_DELTA5_OFFSET = 271;	//embedded in 5th bid size
        private const int NEW_BID_DELTA5_LEN = 2;
        private const int NEW_ASK_DELTA2_OFFSET = 336;	//embedded in 2nd Ask size
        private const int NEW_ASK_DELTA2_LEN = 2;
        private const int NEW_ASK_DELTA3_OFFSET = 299;	//embedded in 3st Ask size
        private const int NEW_ASK_DELTA3_LEN = 2;
        private const int NEW_ASK_DELTA4_OFFSET = 303;	//embedded in 4rd Ask size
        private const int NEW_ASK_DELTA4_LEN = 2;
        private const int NEW_ASK_DELTA5_OFFSET = 307;	//embedded in 5th Ask size
        private const int NEW_ASK_DELTA5_LEN = 2;
        /// <summary>
        /// Largest positive 31-bit signed value, which is the range left after getBidAskDeltaPrice
        /// drops the top bit of an extension word.
        /// </summary>
        private const int MAX_BID_ASK_DELTA_EXT = 0x3fffffff;
        private string _actualSymbol;

        // used when reconstruct the instrument info from byte array
        internal LegacyStock(byte[] msg, int offset, int length) : base(msg, offset, length) { initStock(); }

        internal LegacyStock(byte[] newRawData) : base(newRawData) { initStock(); }

        private void initStock() { div_type = BytePacker.unpack2ByteNum(myRawData, DIV_TYPE_OFFSET); }

        /// <summary>
        /// Four-byte value just before the bid block at 239; setStockBidAskBase writes the same
        /// bytes.
        /// </summary>
        public override int BidAskBase
        {
            get
            {
                return BytePacker.unpack4ByteNum(myRawData, BID_ASK_BASE_OFFSET);
            }
        }

        public override int EPS
        {
            get
            {
                return BytePacker.unpack2ByteNum(myRawData, EPS_OFFSET);
            }
            set
            {
                BytePacker.pack2ByteNum(myRawData, EPS_OFFSET, value);
            }
        }

        /// <summary>
        /// With a word of 0xC123, DivType is 3, MarketCenter is 0x12, BidTickInd is 0 and TradeSide
        /// is 3.
        /// </summary>
        public override int DivType
        {
            get
            {
                return div_type & DIV_TYPE_MASK;
            }
        }

        public override int MarketCenter
        {

            get
            {
                return (div_type & MARKETCENTER_MASK) >> MARKETCENTER_SHIFT;
            }
        }

        public override int BidTickInd
        {
            get
            {
                return (div_type & BIDTICKIND_MASK) >> BIDTICKIND_SHIFT;
            }
        }

        public override int TradeSide
        {
            get
            {
                // Reloads div_type from the buffer first, so a value written through the TradeSide
                // setter shows here, and in the other cached getters, after this getter has run.
                initStock();
                return (div_type >> 14) & 3;
            }
            set
            {
                // The whole word is written, keeping its lower 14 bits (dividend type, market
                // center, bid tick indicator).
                BytePacker.pack2ByteNum(myRawData, DIV_TYPE_OFFSET, (BytePacker.unpack2ByteNum(myRawData, DIV_TYPE_OFFSET) & 0x3FFF) | (value << 14));
            }
        }

        /// <summary>
        /// The index is not used, so every index yields the same dividend. The four bytes at 311
        /// are read both as two two-byte numbers and as one float.
        /// </summary>
        protected override Dividend getDividend(int indx)
        {
            return new Dividend(BytePacker.unpack2ByteNum(myRawData, DIV_OFFSET),
                            BytePacker.unpack2ByteNum(myRawData, DIV_OFFSET + 2),
                            BitConverter.ToSingle(myRawData, DIV_OFFSET));
        }

        protected override bool BidAskExt_is_Delta()
        {
            return ((Mflag & 0x40) == 0x40);
        }

        /// <summary>
        /// Delta mode allows the full 31-bit range of the extension word; otherwise
        /// MAX_BID_ASK_DELTA is used.
        /// </summary>
        public override Int32 MaxBidAskDelta
        {
            get
            {
                return BidAskExt_is_Delta() ? MAX_BID_ASK_DELTA_EXT : MAX_BID_ASK_DELTA;
            }
        }

        /// <summary>
        /// Only indices 0 to 3 are served; any other index returns MaxBidAskDelta. Outside delta
        /// mode the price is the signed two-byte value in the entry itself. In delta mode it comes
        /// from the four-byte extension word, unless the connected server version is unknown or its
        /// build number is below 100, in which case MaxBidAskDelta is returned.
        /// </summary>
        private Int32 getBidAskDeltaPrice(Int32 indx, Boolean isAsk, Int32 offset)
        {
            if ((indx < 0) || (indx > 3))
            {
                return MaxBidAskDelta;
            }

            int delta = BytePacker.unpack2ByteSigned(myRawData, offset);
            if (!BidAskExt_is_Delta())
            {
                return delta;
            }

            API.ServerConnection.ServerVersionInfo verInfo = UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion;
            if ((verInfo == null) || (verInfo.BuildNumber < 100))
            {
                return MaxBidAskDelta;
            }

            if (indx == 0)
                offset = isAsk ? NEW_ASK_DELTA2_OFFSET : NEW_BID_DELTA2_OFFSET;// for legacy reason (always in offset [328 or 336])
            else
                offset = isAsk ? (NEW_ASK_SIZE3_OFFSET + (indx - 1) * 4) : (NEW_BID_SIZE3_OFFSET + (indx - 1) * 4);
            // Shifting left and then arithmetically right drops bit 31 and sign-extends from bit
            // 30: 0x80000005 gives 5, and 0x40000000 gives -1073741824.
            return BytePacker.unpack4ByteNum(myRawData, offset) << 1 >> 1;
        }

        /// <summary>
        /// Bit 31 of the extension word always sets isRoundUp. Outside delta mode the extension
        /// word itself is the size, passed through clearRoundUpSize. In delta mode the same word
        /// holds a price, so the size falls back to the signed two-byte field at offset. Indices
        /// outside 0 to 3 return NoNum with isRoundUp false.
        /// </summary>
        private Int32 getBidAskSize(Int32 indx, Boolean isAsk, Int32 offset, out Boolean isRoundUp)
        {
            isRoundUp = false;
            if ((indx < 0) || (indx > 3))
            {
                return NoNum;
            }
            int extOffset;
            if (indx == 0)
                extOffset = isAsk ? NEW_ASK_DELTA2_OFFSET : NEW_BID_DELTA2_OFFSET;// for legacy reason (always in offset [328 or 336])
            else
                extOffset = isAsk ? (NEW_ASK_SIZE3_OFFSET + (indx - 1) * 4) : (NEW_BID_SIZE3_OFFSET + (indx - 1) * 4);

            Int32 size = BytePacker.unpack4ByteNum(myRawData, extOffset);
            isRoundUp = ((size & 0x80000000) == 0x80000000);//round up flag
            return !BidAskExt_is_Delta() ? clearRoundUpSize(size) : sizeCheck(BytePacker.unpack2ByteSigned(myRawData, offset));//for big size
        }

        /// <summary>
        /// Entry indx starts at 239 + indx*6, with the price, size and time word at +0, +2 and +4.
        /// Without extension support, the two-byte signed price and the unsigned size (through
        /// sizeCheck) are used, and isRoundUp stays false.
        /// </summary>
        protected override BidAsk getStockBid(Int32 indx)
        {
            int offset = BID2_OFFSET + indx * BID_ASK_LEN;
            Int32 price = 0;
            Int64 size = 0;
            Boolean isRoundUp = false;

            if (hasMTABExtensionSupport())
            {
                price = getBidAskDeltaPrice(indx, false, offset);
                size = getBidAskSize(indx, false, offset + 2, out isRoundUp);
            }
            else
            {
                price = BytePacker.unpack2ByteSigned(myRawData, offset);
                size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset + 2));
            }
            // The low 12 bits are the time and bit 0x1000 marks best; the time word is decoded the
            // same way on both paths.
            int tmp = BytePacker.unpack2ByteNum(myRawData, offset + 4);
            int tod = TOD_MASK & tmp;
            bool isBest = (BEST_MASK & tmp) != 0;
            // Lot volumes are scaled by 100, and the round-up flag takes 50 back off: a size of 7
            // with the flag set becomes 650.
            if (this.IsVolumeInLot)
            {
                size *= 100;

                if (isRoundUp)
                {
                    size -= 50;
                }
            }
            return new BidAsk(price, size, tod, isBest);
        }

        /// <summary>
        /// Mirror of getStockBid over the ask block at 275, with isAsk true so the extension word
        /// comes from the ask slots.
        /// </summary>
        protected override BidAsk getStockAsk(Int32 indx)
        {
            int offset = ASK2_OFFSET + indx * BID_ASK_LEN;
            Int32 price = 0;
            Int64 size = 0;
            Boolean isRoundUp = false;

            if (hasMTABExtensionSupport())
            {
                price = getBidAskDeltaPrice(indx, true, offset);
                size = getBidAskSize(indx, true, offset + 2, out isRoundUp);
            }
            else
            {
                price = BytePacker.unpack2ByteSigned(myRawData, offset);
                size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset + 2));
            }

            int tmp = BytePacker.unpack2ByteNum(myRawData, offset + 4);
            int tod = TOD_MASK & tmp;
            bool isBest = (BEST_MASK & tmp) != 0;

            if (this.IsVolumeInLot)
            {
                size *= 100;

                if (isRoundUp)
                {
                    size -= 50;
                }
            }
            return new BidAsk(price, size, tod, isBest);
        }

        public override int VWAP
        {
            get
            {
                int avgPrice = BytePacker.unpack4ByteNum(myRawData, AVGPRICE_OFFSET);
                // The four-digit adjustment applies only when the field is not NoNum, the
                // connected server uses four-digit VWAP and the instrument is not an extension
                // symbol.
                if (avgPrice != NoNum
                    && UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion != null
                    && UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion.Use4DigitVWAP()
                    && (!this.IsExtensionSymbol))//update vwap by scale for new daily summary format
                {
                    byte vwap_scale = myRawData[206];
                    byte scale_mask = (byte)(vwap_scale & 0xe0); //high 3-bits
                    // A non-zero byte at 206 whose top three bits are neither 0x80 nor 0x60 is
                    // added as a signed byte after the price is scaled by 100. For example, 1234
                    // with 0x05 gives 123405, and 0xFF adds -1. VWAPScale must agree, reporting
                    // Scale + 2 in the same cases.
                    if ((vwap_scale != 0) && (scale_mask != 0x80) && (scale_mask != 0x60))
                    {
                        avgPrice = avgPrice * 100 + (sbyte)myRawData[206];
                    }
                }
                return avgPrice;
            }
        }

        /// <summary>
        /// Writes only the four-byte field; the byte at 206, which VWAP and VWAPScale also read, is
        /// left unchanged.
        /// </summary>
        public override void setVWAP(int vwap)
        {
            BytePacker.pack4ByteNum(myRawData, AVGPRICE_OFFSET, vwap);
        }

        /// <summary>
        /// Uses the same conditions as VWAP. It returns Scale when no adjustment applies or the
        /// byte at 206 is zero, and Scale + 2 when VWAP was multiplied by 100. Otherwise it returns
        /// the low five bits of that byte.
        /// </summary>
        public override InstEnums.ScaleFactors VWAPScale
        {
            get
            {
                if (UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion == null
                    || !(UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion.Use4DigitVWAP())
                    || (this.IsExtensionSymbol))
                {
                    return this.Scale;
                }
                else
                {
                    byte vwap_scale = myRawData[206];
                    if (vwap_scale == 0)
                    {
                        return this.Scale;
                    }
                    else
                    {
                        byte scale_mask = (byte)(vwap_scale & 0xe0); //high 3-bits
                        if ((scale_mask != 0x80) && (scale_mask != 0x60))
                        {
                            return (InstEnums.ScaleFactors)((int)this.Scale + 2);
                        }
                        return (InstEnums.ScaleFactors)(myRawData[206] & 0x1f);
                    }
                }
            }
        }
        protected override void setStockBidAskBase(Int32 value)
        {
            BytePacker.pack4ByteNum(myRawData, BID_ASK_BASE_OFFSET, value);
        }

        /// <summary>
        /// These setters write the two-byte price, size and time words of entry indx, at 239 +
        /// indx*6 for bids or 275 + indx*6 for asks, plus 0, 2 or 4.
        /// </summary>
        protected override void setStockBidDelta(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + indx * BID_ASK_LEN, value);
        }

        protected override void setStockAskDelta(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + indx * BID_ASK_LEN, value);
        }

        protected override void setStockBidSize(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + indx * BID_ASK_LEN + 2, value);
        }

        protected override void setStockAskSize(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + indx * BID_ASK_LEN + 2, value);
        }

        protected override void setStockBidTB(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + indx * BID_ASK_LEN + 4, value);
        }

        protected override void setStockAskTB(Int32 indx, Int32 value)
        {
            BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + indx * BID_ASK_LEN + 4, value);
        }

        /// <summary>
        /// Uses the same slot mapping as the readers: index 0 goes to 328 or 336, indices 1 to 3 go
        /// to the four-byte slots from 263 or 299, and any other index writes nothing.
        /// </summary>
        protected override void setBidAskExt(Int32 indx, Boolean isAsk, Int32 value)
        {
            int offset = 0;
            if (indx == 0)
                offset = isAsk ? NEW_ASK_DELTA2_OFFSET : NEW_BID_DELTA2_OFFSET;
            else if (indx > 0 && indx < 4)
                offset = isAsk ? (NEW_ASK_SIZE3_OFFSET + (indx - 1) * 4) : (NEW_BID_SIZE3_OFFSET + (indx - 1) * 4);
            else
                return;
            BytePacker.pack4ByteNum(myRawData, offset, value);
        }

        public override Int64 BuyValue
        {
            get
            {
                // A 48-bit value with its 16 high bits from 193 and its 32 low bits from 189. The
                // low part is cast to uint so a negative int does not sign-extend; a low word read
                // as -1 with a high word of 1 gives 0x1FFFFFFFF. The value 0x800000000002 is
                // reported as NoNumLong.
                Int64 buyValueHighWord = ((Int64)BytePacker.unpack2ByteNum(myRawData, 193)) << 32;
                Int64 buyValueLowWord = (uint)BytePacker.unpack4ByteNum(myRawData, 189);
                Int64 buyValue = buyValueHighWord + buyValueLowWord;
                return (buyValue != 0x800000000002L ? buyValue : NoNumLong);
            }
        }

        public override Int64 SellValue
        {
            get
            {
                // Same 48-bit layout as BuyValue, with the low word at 195 and the high word at
                // 199.
                Int64 sellValueHighWord = ((Int64)BytePacker.unpack2ByteNum(myRawData, 199)) << 32;
                Int64 sellValueLowWord = (uint)BytePacker.unpack4ByteNum(myRawData, 195);
                Int64 sellValue = sellValueHighWord + sellValueLowWord;
                return (sellValue != 0x800000000002L ? sellValue : NoNumLong);
            }
        }

        /// <summary>
        /// Return true if the symbol is a DW symbol
        /// </summary>
        public override Boolean IsDW
        {
            get
            {
                // True when the exchange has extension symbols and SubExchange has any of its low
                // seven bits set. IsWarrant needs SubExchange to be exactly 0, so the two are
                // never both true.
                return (HasExtensionSymbol && ((SubExchange & 0x7f) != 0));
            }
        }

        /// <summary>
        /// Return true if the symbol is a warrant
        /// </summary>
        public override Boolean IsWarrant
        {
            get
            {
                return (HasExtensionSymbol && (SubExchange == 0));
            }
        }

        /// <summary>
        /// Possible translation can be
        /// C = Call, P = Put
        /// </summary>
        public override String PutCallType
        {
            get
            {
                if (HasExtensionSymbol)
                {
                    // Bit 0x80 of SubExchange selects put, so 0x85 gives P and 0x05 gives C.
                    return (((SubExchange & 0x80) == 0x80) ? "P" : "C");
                }
                return "";
            }
        }

        /// <summary>
        /// Return true if the instrument has extension symbol format
        /// </summary>
        public override Boolean HasExtensionSymbol
        {
            get
            {
                // Decided from the exchange number alone, so it can be true while
                // IsExtensionSymbol, which also needs a non-empty ActualSymbol, is false.
                return InstrumentData.IsWarrantOrDWByExch(ExchNum);
            }
        }

        /// <summary>
        /// Return true if the instrument has extension symbol format with actual symbol, and not an empty string
        /// </summary>
        public override Boolean IsExtensionSymbol
        {
            get
            {
                return ((ActualSymbol != null) && (ActualSymbol.Length > 0));
            }
        }

        /// <summary>
        /// Return the actual symbol used by warrant and derivative warrant
        /// Return null if this is not a warrant or derivative warrant
        /// </summary>
        public override String ActualSymbol
        {
            get
            {
                // Only instruments on THREF_EXCHANGE can have an actual symbol; all others get
                // null.
                if (Exchange != THREF_EXCHANGE)
                {
                    return null;
                }
                // The result is cached in _actualSymbol. If the trimmed description has no space,
                // nothing is cached and the work repeats on the next read. Otherwise the first
                // word is kept only when Symbol starts with it and what remains after removing it
                // does not start with an underscore; in other cases the empty string is cached.
                // For example, description "ABC 10 C" with symbol "ABC24C" yields "ABC", while
                // symbol "ABC_1" yields the empty string.
                if (Symbol != null && _actualSymbol == null && Description != null)
                {
                    String desc = Description.Trim();
                    int indx = desc.IndexOf(" ");
                    if (indx > 0)
                    {
                        _actualSymbol = ""; // means no actual symbol
                        desc = desc.Substring(0, indx);
                        if (Symbol.StartsWith(desc))
                        {
                            if (!Symbol.Replace(desc, "").StartsWith("_"))
                            {
                                _actualSymbol = desc; // got actual symbol first part
                            }
                        }
                    }
                }
                return _actualSymbol;
            }
        }


        /// <summary>
        /// This measure and the ones below return NoNum unless IsExtensionSymbol is true. In that
        /// case they read an existing field: Ask for Intrinsic and Gearing, Bid for ExtDelta, VWAP
        /// for Sensitivity, and Trade for the others.
        /// </summary>
        public override Int32 Intrinsic
        {
            get
            {
                return (IsExtensionSymbol ? this.Ask : InstrumentData.NoNum);
            }
        }

        public override String Moneyness
        {
            get
            {
                if (!this.IsExtensionSymbol)
                {
                    return "";
                }

                // Classifies the sign of Trade: 0 is ATM, positive is ITM and negative is OTM; a
                // NoNum trade gives an empty string.
                if (this.Trade != InstrumentData.NoNum)
                {
                    if (this.Trade == 0)
                    {
                        return "ATM";
                    }
                    else if (this.Trade > 0)
                    {
                        return "ITM";
                    }
                    else
                    {
                        return "OTM";
                    }
                }
                return "";
            }
        }

        public override Int32 PctMoneyness
        {
            get
            {
                return (IsExtensionSymbol ? this.Trade : InstrumentData.NoNum);
            }
        }

        public override Int32 AllInPremium
        {
            get
            {
                return (IsExtensionSymbol ? this.Trade : InstrumentData.NoNum);
            }
        }


        public override Int32 EffectiveGearing
        {
            get
            {
                return (IsExtensionSymbol ? this.Trade : InstrumentData.NoNum);
            }
        }

        public override Int32 Gearing
        {
            get
            {
                return (IsExtensionSymbol ? this.Ask : InstrumentData.NoNum);
            }
        }

        public override Int32 ExtDelta
        {
            get
            {
                return (IsExtensionSymbol ? this.Bid : InstrumentData.NoNum);
            }
        }

        public override Int32 Sensitivity
        {
            get
            {
                // Because IsExtensionSymbol is true here, VWAP skips its four-digit adjustment and
                // returns the raw four-byte field.
                return (IsExtensionSymbol ? this.VWAP : InstrumentData.NoNum);
            }
        }

        public override Int32 ImpliedVolatility
        {
            get
            {
                return (IsExtensionSymbol ? this.Trade : InstrumentData.NoNum);
            }
        }

        public override Int32 TimeDecay
        {
            get
            {
                return (IsExtensionSymbol ? this.Trade : InstrumentData.NoNum);
            }
        }

        public override String Issuer
        {
            get
            {
                // Takes the low seven bits of SubExchange, padded to two digits, so 0x85 gives
                // "05".
                return (IsDW ? Convert.ToString(SubExchange & 0x7f).PadLeft(2, '0') : "");
            }
        }
    }
}
