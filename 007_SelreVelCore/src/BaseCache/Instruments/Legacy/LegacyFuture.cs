#if AM_COPY
using AM.SelreVel.Core.API.Instruments;
#else
using SelreVel.Core.API.Instruments;
#endif
using SelreVel.Core.API.Price;
using static SelreVel.Core.API.Util.InstEnums;
#if AM_COPY
using AM.SelreVel.Core.Util;
#else
using SelreVel.Core.Util;
#endif
using Bid = SelreVel.Core.API.Instruments.BidAsk;

#if AM_COPY
// Built a second time in the program's core copy (velritix, AM_COPY), whose instrument factory
// creates it: there the copy's own classes are reached, and the flex extensions of this record have
// no place in the copy's base.
namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy {
#else
namespace SelreVel.Core.BaseCache.Instruments.Legacy {
#endif
    /// <summary>
    /// Reads a futures record in place over the raw buffer; session and bid/ask fields overlap the
    /// same bytes from offset 269 on, so which view applies depends on the record kind.
    /// </summary>
    internal class LegacyFuture : LegacyDerivative {

        private const int SES_HIGH_OFFSET = 269;
        private const int SES_HIGH_LEN = 8;

        private const int SES_LOW_OFFSET = 277;
        private const int SES_LOW_LEN = 8;

        private const int SES_LAST_OFFSET = 285;
        private const int SES_LAST_LEN = 4;

        private const int SES_OPEN_OFFSET = 289;
        private const int SES_OPEN_LEN = 4;

        private const int SES_PREV_OFFSET = 293;
        private const int SES_PREV_LEN = 4;

        private const int SES_TVOL_OFFSET = 297;
        private const int SES_TVOL_LEN = 4;

        private const int SES_UPTICK_OFFSET = 301;
        private const int SES_UPTICK_LEN = 4;

        private const int SES_DNTICK_OFFSET = 305;
        private const int SES_DNTICK_LEN = 4;

        /// <summary>
        /// Shares offset 269 with SES_HIGH_OFFSET; the bid/ask layout reuses the session-high area.
        /// </summary>
        private const int BID_ASK_BASE_OFFSET = 269;
        private const int BASE_LEN = 4;

        private const int BID2_OFFSET = 273;
        private const int BID_ASK_LEN = 6;
        private const int BID_ASK_COUNT = 3;

        /// <summary>
        /// Each level takes BID_ASK_LEN bytes: 2-byte price delta, 2-byte size, 2-byte time/flag
        /// word.
        /// </summary>
        private const int ASK2_OFFSET = 291; // this is a first real ask
        private const int ASK_DELTA_EXT_OFFSET = 309;

        /// <summary>
        /// The low 12 bits of the time word (values 0 to 4095) are kept as todm; bit 12 is the
        /// best-price flag.
        /// </summary>
        private const int TOD_MASK = 0xfff; // newly added miliseconds in TimeOfDay
        private const int BEST_MASK = 0x1000; // newly added Best price flag

        internal LegacyFuture(byte[] msg, int offset, int length) : base(msg, offset, length) { }

        internal LegacyFuture(byte[] newRawData) : base(newRawData) { }

        public override int SesLast {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_LAST_OFFSET); }
        }

        public override int SesOpen {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_OPEN_OFFSET); }
        }

        public override int SesPrev {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_PREV_OFFSET); }
        }

        public override int SesTVol {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_TVOL_OFFSET); }
        }

        public override int SesUpTick {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_UPTICK_OFFSET); }
        }

        public override int SesDnTick {
            get { return BytePacker.unpack4ByteNum(myRawData, SES_DNTICK_OFFSET); }
        }

        protected override int getSesHigh(int indx) {
            // Steps 4 bytes per index from SES_HIGH_OFFSET, so index 1 reads 273, which overlaps
            // BID2_OFFSET.
            return BytePacker.unpack4ByteNum(myRawData, SES_HIGH_OFFSET + indx * 4);
        }

        protected override int getSesLow(int indx) {
            return BytePacker.unpack4ByteNum(myRawData, SES_LOW_OFFSET + indx * 4);
        }

        public override int BidAskBase {
            get { return BytePacker.unpack4ByteNum(myRawData, BID_ASK_BASE_OFFSET); }
        }

        /// <summary>
        /// Levels 0 to 2 come from the main block at 273 + 6*indx, e.g. level 2 at 285; level 3
        /// sits at 243 only when Bid5Price is set; any other index returns Bid.Empty.
        /// </summary>
        protected override Bid getStockBid(int indx) {
            int offset = 0; // zero out indicates there is no Bid

            if (indx >= 0 && indx < BID_ASK_COUNT)
                // read 6 byte number containing bid price and process endian
                offset = BID2_OFFSET + BID_ASK_LEN * indx;
            else if (indx == BID_ASK_COUNT && Bid5Price != NoNum)
                offset = 243;
            else { // no quote, return Bid.Empty
                return BidAsk.Empty;
            }

            // The price here is only a signed 2-byte delta; the full price is rebuilt below from
            // the scale and the extension word.
            int bid = BytePacker.unpack2ByteSigned(myRawData, offset);
            long size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset + 2));
            int tod = BytePacker.unpack2ByteNum(myRawData, offset + 4);
            int todm = tod & TOD_MASK; // milliseconds of TimeOfDay
            bool best = (tod & BEST_MASK) != 0;

            AspenScale scale = AspenScale.scaleFactory(Scale);
            // When both TotOI and TotVol are NoNum the extension area is treated as absent and ext
            // becomes the MaxBidAskDelta marker.
            int ext = TotOI == NoNum && TotVol == NoNum ? MaxBidAskDelta
                    : BytePacker.unpack2ByteSigned(myRawData, 255 + indx * 2);
            // With a base of 1000000 or more, price = Denominator1 * delta + ext, and a missing
            // ext counts as 0; a delta equal to MaxBidAskDelta is left as the no-price marker.
            if (BidAskBase >= 1000000) { // Hex BidAskExt i.e. default to futures
                if (bid != MaxBidAskDelta) {
                    if (ext == MaxBidAskDelta)
                        ext = 0;
                    // For scales 5 to 8 the extension is in the units of the scale four steps
                    // lower, so it is multiplied by that scale's Denominator1 before being added.
                    if ((int) Scale >= 5 && (int) Scale <= 8)
                        ext *= AspenScale.scaleFactory((ScaleFactors) Scale - 4).Denominator1;
                    bid = scale.Denominator1 * bid + ext;
                }
            } else // legacy classic, ext matters only if uncollapsed
                bid = ext == MaxBidAskDelta ? MaxBidAskDelta
                    : bid != MaxBidAskDelta ? bid : scale.Denominator1 * ext;
            return new Bid(bid, size, todm, best);
        }

        /// <summary>
        /// Mirrors getStockBid with asks from 291 + 6*indx, level 3 at 249, and extensions at 309 +
        /// 2*indx.
        /// </summary>
        protected override Bid getStockAsk(int indx) {
            int offset = 0; // zero out indicates there is no Ask

            if (indx >= 0 && indx < BID_ASK_COUNT)
                // read 6 byte number containing Ask price and process endian
                offset = ASK2_OFFSET + BID_ASK_LEN * indx;
            else if (indx == BID_ASK_COUNT && Ask5Price != NoNum)
                offset = 249;
            else { // no quote, return Bid.Empty
                return BidAsk.Empty;
            }

            int ask = BytePacker.unpack2ByteSigned(myRawData, offset);
            long size = sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset + 2));
            int tod = BytePacker.unpack2ByteNum(myRawData, offset + 4);
            int todm = tod & TOD_MASK; // milliseconds of TimeOfDay
            bool best = (tod & BEST_MASK) != 0;

            AspenScale scale = AspenScale.scaleFactory(Scale);
            int ext = TotOI == NoNum && TotVol == NoNum ? MaxBidAskDelta
                    : BytePacker.unpack2ByteSigned(myRawData, ASK_DELTA_EXT_OFFSET + indx * 2);
            if (BidAskBase >= 1000000) { // Hex BidAskExt i.e. default to futures
                if (ask != MaxBidAskDelta) {
                    if (ext == MaxBidAskDelta)
                        ext = 0;
                    if ((int) Scale >= 5 && (int) Scale <= 8)
                        ext *= AspenScale.scaleFactory((ScaleFactors) Scale - 4).Denominator1;
                    ask = scale.Denominator1 * ask + ext;
                }
            } else // legacy classic, ext matters only if uncollapsed
                ask = ext == MaxBidAskDelta ? MaxBidAskDelta
                    : ask != MaxBidAskDelta ? ask : scale.Denominator1 * ext;

            return new Bid(ask, size, todm, best);
        }

        protected override void setStockBidAskBase(int value) {
            BytePacker.pack4ByteNum(myRawData, BID_ASK_BASE_OFFSET, value);
        }

        /// <summary>
        /// Index BID_ASK_COUNT writes the extra level at 243; other indexes are not range-checked,
        /// so callers must pass 0 to 3.
        /// </summary>
        protected override void setStockBidDelta(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 243, value);
            else
                BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + BID_ASK_LEN * indx, value);
        }

        protected override void setStockAskDelta(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 249, value);
            else
                BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + BID_ASK_LEN * indx, value);
        }

        protected override void setStockBidSize(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 245, value);
            else
                BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + BID_ASK_LEN * indx + 2, value);
        }

        protected override void setStockAskSize(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 251, value);
            else
                BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + BID_ASK_LEN * indx + 2, value);
        }

        protected override void setStockBidTB(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 247, value);
            else
                BytePacker.pack2ByteNum(myRawData, BID2_OFFSET + BID_ASK_LEN * indx + 4, value);
        }

        protected override void setStockAskTB(int indx, int value) {
            if (indx == BID_ASK_COUNT)
                BytePacker.pack2ByteNum(myRawData, 253, value);
            else
                BytePacker.pack2ByteNum(myRawData, ASK2_OFFSET + BID_ASK_LEN * indx + 4, value);
        }

#if !AM_COPY
        /// <summary>
        /// Ignores an out-of-range index or a value outside short.MinValue to MAX_BID_ASK_DELTA;
        /// bid extensions start at 255 and ask extensions at 309, 2 bytes each.
        /// </summary>
        protected override void setBidAskExt(int indx, bool isAsk, int value) {
            if (indx < 0 || indx > BID_ASK_COUNT || value < short.MinValue || value > MAX_BID_ASK_DELTA)
                return;
            BytePacker.pack2ByteNum(myRawData, (isAsk ? ASK_DELTA_EXT_OFFSET : 255) + indx * 2, value);
        }

        /// <summary>
        /// Always false, so the extension paths in subclasses' shared logic never apply to this
        /// record.
        /// </summary>
        protected override bool hasMTABExtensionSupport() {
            return false;
        }
#endif

    }

}
