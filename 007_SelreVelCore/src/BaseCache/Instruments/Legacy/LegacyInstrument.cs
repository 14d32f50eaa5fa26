/*
 * Wraps one 512-byte legacy master-table record and exposes its fields as typed properties that
 * read and write the byte array at fixed offsets through BytePacker. Two static factories read the
 * union mask and build the matching subclass. Every UpdateFrom method works copy-on-write: it
 * builds a new instance from a copy of the current bytes, applies a raw delta block, a flex field
 * list or a flex price notice to that copy, and returns it, leaving the original unchanged. Price
 * notices reach either rbid/rask, which only set one side's quote, or last_put_con and
 * do_last_put_con. Those apply trade rules to bid, ask, trade, high/low, tick totals and
 * direction, then update the current bar, the 14-slot tick ring at the end of the record, the
 * trend list, a process-wide tickstamp and the cycle counter. Record arrays come from a shared
 * static pool, and sizes may carry a round-up flag, either in the top bit of a 32-bit size or in
 * the Mflag byte.
 */
#region Using Directives

using System;
using System.Threading;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.FlexNetNotice;
using SelreVel.Core.Util;
using SelreVel.Logging;

#endregion

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// Base of the legacy instrument family. Most properties decode myRawData on every access
    /// instead of keeping copies. The exceptions are inum, scale_mask, scale_factor and xlists,
    /// which init caches, and the lazily built Symbol, Description and CBar values. Members that
    /// the plain record cannot supply return fixed values, ignore writes or throw
    /// NotImplementedException.
    /// </summary>
    internal class LegacyInstrument : InstrumentData
    {
        private static readonly ILog log
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Byte offset and length of each field inside the record. Several names share the same
        /// bytes: DOLLARS and ATO_VOLUME at 48, VLTY and TRADE_FLAGS at 52, VALUE and HACK at 133,
        /// the HOLD_* block with BUY_VALUE/SELL_VALUE and NEW_LAST_SIZE from 189, AVG_DELTA and
        /// SUB_EXCHANGE at 205, and PAD and MF at 323. Writing through one name therefore changes
        /// what the others read.
        /// </summary>
        private const int INUM_OFFSET = 0;
        private const int INUM_LEN = 4;
        private const int SYMBOL_OFFSET = 4;
        private const int SYMBOL_LEN = 42;
        /// <summary>
        /// The two-byte type code. The factories read it only for log text, while InstType and the
        /// type checks in new_day, CalculateActualVolume and AvgBuy/AvgSell decode it.
        /// </summary>
        private const int TYPE_OFFSET = 46;
        private const int TYPE_LEN = 2;
        private const int DOLLARS_OFFSET = 48;
        private const int DOLLARS_LEN = 4;
        private const int VLTY_OFFSET = 52;
        private const int VLTY_LEN = 2;
        private const int ATO_VOLUME_OFFSET = 48;
        private const int TRADE_FLAGS_OFFSET = 52;
        private const int TRADE_FLAGS_LEN = 2;
        private const int OPN_CLS_OFFSET = 54;
        private const int OPN_CLS_LEN = 20;
        /// <summary>
        /// Bit mask that the getIs* helpers test to choose the subclass; the byte just before it is
        /// returned by TradingDOWs.
        /// </summary>
        private const int UNION_MASK_OFFSET = 74;
        private const int UNION_MASK_LEN = 2;
        private const int EXCHANGE_OFFSET = 76;
        private const int EXCHANGE_LEN = 2;
        private const int TRULE_OFFSET = 78;
        private const int TRULE_LEN = 2;
        private const int SCALE_OFFSET = 80;
        private const int SCALE_LEN = 2;
        private const int HOL_ID_OFFSET = 82;
        private const int HOL_ID_LEN = 1;
        private const int USAGE_OFFSET = 83;
        private const int USAGE_LEN = 1;
        private const int CURTYPE_OFFSET = 84;
        private const int CURTYPE_LEN = 1;
        private const int TICKSTAMP_OFFSET = 85;
        private const int TICKSTAMP_LEN = 4;
        private const int CYCLE_OFFSET = 89;
        private const int CYCLE_LEN = 2;
        private const int UPDOC_OFFSET = 91;
        private const int UPDOC_LEN = 2;
        private const int LAST_OFFSET = 93;
        private const int LAST_LEN = 4;
        private const int TRADE_OFFSET = 97;
        private const int TRADE_LEN = 4;
        private const int BID_OFFSET = 101;
        private const int BID_LEN = 4;
        private const int ASK_OFFSET = 105;
        private const int ASK_LEN = 4;
        private const int HIGH_OFFSET = 109;
        private const int HIGH_LEN = 4;
        private const int LOW_OFFSET = 113;
        private const int LOW_LEN = 4;
        private const int PREV_OFFSET = 117;
        private const int PREV_LEN = 4;
        private const int NET_OFFSET = 121;
        private const int NET_LEN = 4;
        private const int OPEN_OFFSET = 125;
        private const int OPEN_LEN = 4;
        private const int LAST_TIME_OFFSET = 129;
        private const int LAST_TIME_LEN = 4;
        private const int VALUE_OFFSET = 133;
        private const int VALUE_LEN = 4;
        /// <summary>
        /// VALUE and HACK cover the same four bytes, and Value, Adjust and the MTAB_VALUE flex
        /// field all read or write them.
        /// </summary>
        private const int HACK_OFFSET = 133;
        private const int HACK_LEN = 4;
        private const int SCALE_FACTOR_OFFSET = 137;
        private const int SCALE_FACTOR_LEN = 4;
        private const int VOLUME_OFFSET = 141;
        private const int VOLUME_LEN = 4;
        private const int TVOL_OFFSET = 145;
        private const int TVOL_LEN = 4;
        private const int DNTICK_OFFSET = 149;
        private const int DNTICK_LEN = 4;
        private const int UPTICK_OFFSET = 153;
        private const int UPTICK_LEN = 4;
        private const int HIGH52_OFFSET = 157;
        private const int HIGH52_LEN = 4;
        private const int LOW52_OFFSET = 161;
        private const int LOW52_LEN = 4;
        /// <summary>
        /// Six four-byte ints for the current bar, in the order the CBar setter writes them: Low,
        /// Open, High, Close, Ticks, Time. The 24 bytes run from 165 up to 189.
        /// </summary>
        private const int CBAR_OFFSET = 165;
        private const int CBAR_LEN = 6 * 4;
        private const int HOLD_PRICE_OFFSET = 189;
        private const int HOLD_PRICE_LEN = 4;
        private const int HOLD_LAST_OFFSET = 193;
        private const int HOLD_LAST_LEN = 4;
        private const int HOLD_TIME_OFFSET = 197;
        private const int HOLD_TIME_LEN = 4;
        private const int HOLD_SIZE_OFFSET = 201;
        private const int HOLD_SIZE_LEN = 2;
        private const int HOLD_BATE_OFFSET = 203;
        private const int HOLD_BATE_LEN = 2;
        /// <summary>
        /// BUY_VALUE and SELL_VALUE are each 48 bits, a four-byte low part followed by a two-byte
        /// high part. The BuyValue/SellValue setters write them and AvgBuy/AvgSell read them back.
        /// </summary>
        protected const int BUY_VALUE_OFFSET = 189;
        protected const int BUY_VALUE_LEN = 4;
        protected const int BUY_VALUE_HI_OFFSET = 193;
        protected const int BUY_VALUE_HI_LEN = 2;
        protected const int SELL_VALUE_OFFSET = 195;
        protected const int SELL_VALUE_LEN = 4;
        protected const int SELL_VALUE_HI_OFFSET = 199;
        protected const int SELL_VALUE_HI_LEN = 2;
        private const int NEW_LAST_SIZE_OFFSET = 201;
        private const int NEW_LAST_SIZE_LEN = 4;
        private const int AVG_DELTA_OFFSET = 205;
        private const int AVG_DELTA_LEN = 2;
        protected const int SUB_EXCHANGE_OFFSET = 205;
        private const int SUB_EXCHANGE_LEN = 1;
        protected const int AVGPRICE_EXT_OFFSET = 206;
        private const int AVGPRICE_EXT_LEN = 1;
        private const int BATE_OFFSET = 207;
        private const int BATE_LEN = 2;
        private const int LAST_SIZE_OFFSET = 209;
        private const int LAST_SIZE_LEN = 2;
        private const int TRADE_SIZE_OFFSET = 211;
        private const int TRADE_SIZE_LEN = 2;
        private const int BID_SIZE_OFFSET = 213;
        private const int BID_SIZE_LEN = 2;
        private const int ASK_SIZE_OFFSET = 215;
        private const int ASK_SIZE_LEN = 2;
        private const int TRADE_TOD_OFFSET = 217;
        private const int TRADE_TOD_LEN = 2;
        private const int BID_TOD_OFFSET = 219;
        private const int BID_TOD_LEN = 2;
        private const int ASK_TOD_OFFSET = 221;
        private const int ASK_TOD_LEN = 2;
        private const int TICKCNT_OFFSET = 223;
        private const int TICKCNT_LEN = 1;
        private const int LAST_EXCH_OFFSET = 224;
        private const int LAST_EXCH_LEN = 1;
        private const int TRADE_EXCH_OFFSET = 225;
        private const int TRADE_EXCH_LEN = 1;
        private const int BID_EXCH_OFFSET = 226;
        private const int BID_EXCH_LEN = 1;
        private const int ASK_EXCH_OFFSET = 227;
        private const int ASK_EXCH_LEN = 1;
        private const int CONDITION_OFFSET = 228;
        private const int CONDITION_LEN = 1;
        private const int XLISTS_OFFSET = 229;
        private const int XLISTS_LEN = 2;
        private const int TRADE_BATE_OFFSET = 231;
        private const int TRADE_BATE_LEN = 2;
        private const int MIN_TICK_OFFSET = 233;
        private const int MIN_TICK_LEN = 2;
        /// <summary>
        /// The type-specific union starts right after the 235-byte common part (MTAB_COMMON_SZ). It
        /// runs for 88 bytes, up to the Mflag byte at 323.
        /// </summary>
        protected const int MTAB_UNION_OFFSET = 235;
        private const int MTAB_UNION_LEN = 88;
        /// <summary>
        /// MTAB_BLK_SZ bounds the delta parser in UpdateFromNotice. MTAB_LEN is the size of each
        /// pooled array and of a full snapshot message; both are 512.
        /// </summary>
        private const int MTAB_BLK_SZ = 512;
        private const int MTAB_COMMON_SZ = 235;
        /// <summary>
        /// Each tick slot is 12 bytes: price (4), minutes-since-1900 time (4), size (2) and bate
        /// flags (2). With 14 slots starting at TICKA_OFFSET, 344 + 14 × 12 = 512, so the ring
        /// fills the record to its end.
        /// </summary>
        private const int TICK_SIZE = 12;
        private const int TICKBUFLEN = 14;
        private const int MTAB_PAD = 21;
        private const int MTAB_LEN = 512;

        private const int PAD_OFFSET = 323;

        /// <summary>
        /// The Mflag byte. It holds the round-up bits below and the MTAB_V4EXT bit that switches
        /// sizes to their four-byte fields.
        /// </summary>
        public const int MF_OFFSET = 323;

        // mflag bits
        private const int MF_LEN = 1;
        /// <summary>
        /// Each round-up bit belongs to one stored total: DNTICK to LotDnTick, UPTICK to LotUpTick,
        /// VOLUME to LotVolume, BUYVOL to High52 (which doubles as the buy volume) and PROJVOL to
        /// TVol. The setters set or clear these bits, and the *Raw getters and the volume getters
        /// read them.
        /// </summary>
        public const byte DNTICK_ROUND_UP = (byte) 0x01;
        public const byte UPTICK_ROUND_UP = (byte) 0x02;
        public const byte VOLUME_ROUND_UP = (byte) 0x04;
        public const byte BUYVOL_ROUND_UP = (byte) 0x08;
        public const byte PROJVOL_ROUND_UP = (byte) 0x10;
        public const byte EXTDELTA_PRICE = (byte) 0x40;
        public const byte MTAB_V4EXT = (byte) 0x80;
        /// <summary>
        /// A 32-bit size may carry a round-up mark in its top bit. INTSIZE_MASK removes the mark to
        /// get the magnitude. For example, 0x80000007 means 7 marked as rounded up.
        /// </summary>
        public const uint INTSIZE_ROUND_UP = 0x80000000;
        public const int INTSIZE_MASK = 0x7FFFFFFF;

        /// <summary>
        /// Four-byte size fields that LotBidSize, LotAskSize and LotTradeSize use when
        /// hasMTABExtensionSupport is true. Without it those properties use the two-byte fields in
        /// the common part. In this mode the round-up mark stays inside the stored value itself.
        /// </summary>
        public const int NEW_BID_SIZE_OFFSET = 324;
        public const int NEW_BID_SIZE_LEN = 4;
        public const int NEW_BID_SIZE2_OFFSET = 328;
        public const int NEW_BID_SIZE2_LEN = 4;
        public const int NEW_ASK_SIZE_OFFSET = 332;
        public const int NEW_ASK_SIZE_LEN = 4;
        public const int NEW_ASK_SIZE2_OFFSET = 336;
        public const int NEW_ASK_SIZE2_LEN = 4;
        public const int NEW_TRADE_SIZE_OFFSET = 340;
        public const int NEW_TRADE_SIZE_LEN = 4;

        private const int PAD_LEN = 21;

        /// <summary>
        /// Start of the 14-slot tick ring, which getTick, setFullTick and the copy helpers address
        /// as TICKA_OFFSET + index × TICK_SIZE.
        /// </summary>
        private const int TICKA_OFFSET = 344;

        /// <summary>
        /// Copies taken from the record by init. SetScale and SetBase100 keep scale_mask in step
        /// with the bytes, and the XLists, NewDay, NewsAlert and pack*Alert setters write xlists
        /// back.
        /// </summary>
        private int inum;
        private int scale_mask;
        private int scale_factor;
        /// <summary>
        /// Lazily decoded CBar. The CBar setter clears it after writing the bytes, so the next read
        /// decodes again.
        /// </summary>
        private BarBuffer cached_CBar;

        private int xlists;

        /// <summary>
        /// Set to true on every instance built by the flex update paths and exposed through IsFlex.
        /// </summary>
        private bool isFlex;

        /// <summary>
        /// Counter shared by every instance in the process. Interlocked.Increment hands out the
        /// next value, so concurrent updates on different threads still get distinct, rising
        /// tickstamps.
        /// </summary>
        private static int curtickstamp;

        /// <summary>
        /// Number of arrays the shared pool is created with. Each array is MTAB_LEN bytes.
        /// </summary>
        private const int MtabSetSize = 4;
        /// <summary>
        /// Size limits for splitting one large trade across several tick slots in update_ticks.
        /// </summary>
        private const int MAX_1TICK_VOL = 3276700;
        private const int MAX_2TICK_VOL = 3309467;

        /// <summary>
        /// Entry k keeps the low 4 × (k + 1) bits, and the last entry, -1, keeps all 32.
        /// adjustPrice indexes it with a nybble count from 1 to 8.
        /// </summary>
        private static int[] nybbleMask =
            { 0xF, 0xFF, 0xFFF, 0xFFFF, 0xFFFFF, 0xFFFFFF, 0xFFFFFFF, -1 };

        /// <summary>
        /// Shared pool for record arrays. Constructors take arrays from it, and UpdateFromNotice
        /// and the failed flex update path return arrays to it.
        /// </summary>
        private static ByteArraySet byteArraySet = new ByteArraySet(MtabSetSize, MTAB_LEN);

        /// <summary>
        /// Scratch space for one full ring of ticks, shared by all instances. tick_flush locks on
        /// it while rotating.
        /// </summary>
        private static byte[] tmpBuf = new byte[TICKBUFLEN * TICK_SIZE];

        /// <summary>
        /// This instance's record bytes, taken from the pool. LegacyContractRawBytes hands out this
        /// same array.
        /// </summary>
        protected byte[] myRawData;

        /// <summary>
        /// Builds the subclass that matches the union mask from a record that starts at offset
        /// inside msg. The bit tests run in a fixed order (bond 0x40, forex 0x04, stock 0x02, index
        /// 0x08, future 0x01, option 0x20, spread 0x80) and the first hit wins. A mask of 0x03, for
        /// example, yields a stock, not a future.
        /// </summary>
        public static LegacyInstrument LegacyInstrumentFactory(byte[] msg, int offset, int length)
        {
            int type = BytePacker.unpack2ByteNum(msg, offset + TYPE_OFFSET);
            int bits = BytePacker.unpack2ByteNum(msg, offset + UNION_MASK_OFFSET);

            log.Debug("Found type " + type + ", mask " + bits);

            if (getIsBond(bits))
            {
                log.Debug("Found a bond");
                return new LegacyBond(msg, offset, length);
            }

            if (getIsForex(bits))
            {
                log.Debug("Found a Forex");
                return new LegacyForex(msg, offset, length);
            }
            if (getIsStock(bits))
            {
                log.Debug("Found a Stock");
                return new LegacyStock(msg, offset, length);
            }

            if (getIsIndex(bits))
            {
                log.Debug("Found a Index");
                return new LegacyIndex(msg, offset, length);
            }

            if (getIsFuture(bits))
            {
                log.Debug("Found a Future");
                return new LegacyFuture(msg, offset, length);
            }

            if (getIsOption(bits))
            {
                log.Debug("Found an Option");
                return new LegacyOption(msg, offset, length);
            }

            if (getIsSpread(bits))
            {
                log.Debug("Found a Spread");
                return new LegacySpread(msg, offset, length);
            }

            // No known bit was set. A plain LegacyInstrument is still returned so the caller has a
            // usable object, and the error log includes its symbol.
            LegacyInstrument instrument = new LegacyInstrument(msg, offset, length);
            log.Error("No good contracts type found type " + type + ", mask " + bits + ", symb:" + instrument.Symbol);
            return instrument;
        }

        /// <summary>
        /// Same dispatch as LegacyInstrumentFactory, but for a whole record at index 0. Every
        /// update path builds its new instance through here. The chosen constructor copies
        /// newRawData into a fresh pooled array, so the caller keeps ownership of the array it
        /// passed.
        /// </summary>
        private static LegacyInstrument LegacyInstrumentUpdateFactory(byte[] newRawData)
        {
            int type = BytePacker.unpack2ByteNum(newRawData, TYPE_OFFSET);
            int bits = BytePacker.unpack2ByteNum(newRawData, UNION_MASK_OFFSET);

            log.Debug("Found type " + type + ", mask " + bits);

            if (getIsBond(bits))
            {
                log.Debug("Found a bond");
                return new LegacyBond(newRawData);
            }

            if (getIsForex(bits))
            {
                log.Debug("Found a Forex");
                return new LegacyForex(newRawData);
            }

            if (getIsStock(bits))
            {
                log.Debug("Found a Stock");
                return new LegacyStock(newRawData);
            }

            if (getIsIndex(bits))
            {
                log.Debug("Found a Index");
                return new LegacyIndex(newRawData);
            }

            if (getIsFuture(bits))
            {
                log.Debug("Found a Future");
                return new LegacyFuture(newRawData);
            }

            if (getIsOption(bits))
            {
                log.Debug("Found an Option");
                return new LegacyOption(newRawData);
            }

            if (getIsSpread(bits))
            {
                log.Debug("Found a Spread");
                return new LegacySpread(newRawData);
            }

            LegacyInstrument instrument = new LegacyInstrument(newRawData);
            log.Error("No good contracts type found type " + type + ", mask " + bits + ", symb:" + instrument.Symbol);
            return instrument;
        }

        /// <summary>
        /// Copies one pooled array's worth of bytes (MTAB_LEN) starting at offset. msg must hold at
        /// least offset + 512 bytes, or the loop throws IndexOutOfRangeException.
        /// </summary>
        protected LegacyInstrument(byte[] msg, int offset, int length)
        {
            myRawData = myByteArraySet.getByteArray();
            for (int inx = 0; inx < myRawData.Length; inx++)
                myRawData[inx] = msg[inx + offset];

            // Runs only after the copy, because it decodes the cached fields from myRawData.
            init();

            // Replays the trend direction of every tick already stored in the snapshot. This seeds
            // the trend list of an instrument built from a full record. The update constructor
            // below skips this step.
            foreach (TimeAndSalesTick tick in MasterTableTicks) update_trend(tick.Bate, this);
        }

        /// <summary>
        /// Copy constructor used by the update paths. CopyTo requires newRawData to be no longer
        /// than the pooled array, and a shorter source leaves the tail bytes as they were in the
        /// pooled array.
        /// </summary>
        protected LegacyInstrument(byte[] newRawData)
        {
            myRawData = myByteArraySet.getByteArray();

            newRawData.CopyTo(myRawData, 0);

            init();
        }

        /// <summary>
        /// Must run after myRawData is filled. These cached copies are read by ServerInum, Scale,
        /// ScaleFactor, XLists and the other flag properties, and no later raw write refreshes them
        /// except through the setters that update both.
        /// </summary>
        private void init()
        {
            inum = BytePacker.unpack4ByteNum(myRawData, INUM_OFFSET);
            scale_mask = BytePacker.unpack2ByteNum(myRawData, SCALE_OFFSET);
            scale_factor = BytePacker.unpack2ByteNum(myRawData, SCALE_FACTOR_OFFSET);
            xlists = BytePacker.unpack2ByteNum(myRawData, XLISTS_OFFSET);
        }

        /// <summary>
        /// Exposes the shared pool to subclasses and to the constructors.
        /// </summary>
        internal static ByteArraySet myByteArraySet => byteArraySet;

        /// <summary>
        /// Applies each flex field to a copy of this record, in list order. If a checksum field
        /// does not match the copy's state at that point, the copy's array goes back to the pool
        /// and null is returned. Otherwise the updated copy is returned and this instance stays
        /// unchanged.
        /// </summary>
        internal override InstrumentData UpdateFromFlexExtendedNotice(FlexExtendedNotice notice, bool flexLargeVolume)
        {
            LegacyInstrument newInst = LegacyInstrumentUpdateFactory(myRawData);

            newInst.isFlex = true;

            // Each notice field is cast to FlexMTabField, so a field of any other type throws
            // InvalidCastException.
            foreach (FlexFieldNotice fieldNotice in notice.Fields)
                if (!updateMtabField(newInst, (FlexMTabField)fieldNotice))
                {
                    // Returns the failed copy's array to the pool. The half-applied instance must
                    // not be used after this.
                    myByteArraySet.recycleByteArray(newInst.LegacyContractRawBytes);
                    return null;
                }

            return newInst;
        }

        /// <summary>
        /// Sums the main price, volume and date fields into an int and folds it to 16 bits by
        /// adding the high half to the low half. For example, temp 0x00012345 gives 0x2345 + 0x1 =
        /// 0x2346. The cast to ushort drops any carry, so 0x0002FFFF gives 0xFFFF + 2 = 0x10001 and
        /// the result is 0x0001.
        /// </summary>
        private ushort AS_chksum(LegacyInstrument inst)

        {
            // The time fields enter as minutes and days since 1900, the same units the record
            // stores.
            int temp = inst.Open + inst.High + inst.Low + inst.Trade + inst.Bid + inst.Ask +
                       inst.LotVolume + inst.Last + (int)AspenDate.getMinsSince1900(inst.LastTime) + inst.Prev +
                       AspenDate.getDaysSince1900(inst.UpDOC);
            return (ushort)((temp & 0xFFFF) + (temp >> 16));
        }

        /// <summary>
        /// Rolls the record over to a new session. The closing price becomes Prev, the day's trade,
        /// volume, tick and bate fields are reset, and Tickstamp and Cycle are bumped so readers
        /// see a change.
        /// </summary>
        private void new_day(LegacyInstrument inst)

        {
            // Remember the last trade price as the new previous close.
            int closeprice;
            // Derivatives take the settle price as the close when one is present. Here "present"
            // means not at or below -2147483640, the cut-off this class uses throughout for absent
            // prices. Everything else takes the last trade. On this base class Settle returns 0.
            if (inst is LegacyDerivative && inst.Settle >= -2147483640)
                closeprice = inst.Settle;
            else
                closeprice = inst.Trade;
            // If no usable close exists, Prev keeps yesterday's value instead of becoming absent.
            if (closeprice >= -2147483640) inst.Prev = closeprice;

            // Clear all trade related fields to null or 0
            inst.Last = inst.Trade = inst.High = inst.Low = inst.Open = inst.Net = InstEnums.NoNum;
            inst.LotVolume = InstEnums.NoNum;

            // Only the low five bits of the type code count. Types 3 and 13 keep their bid and ask
            // across the rollover, and every other type clears quote price, size, exchange and
            // time of day.
            switch (inst.InstType.Type & 31)
            {
                case 3:
                case 13:
                    break;
                default:
                    inst.Bid = inst.Ask = InstEnums.NoNum;
                    inst.LotBidSize = inst.LotAskSize = 0;
                    inst.BidExch = inst.AskExch = 32;
                    inst.BidTOD = inst.AskTOD = DAY;
                    break;
            }

            // The tick totals are set to NoNum. Because the LotDnTick/LotUpTick setters check
            // hasMTABExtensionSupport, the round-up bits in Mflag are cleared as well.
            inst.LotDnTick = inst.LotUpTick = InstrumentData.NoNum;
            inst.TVol = 0;
            inst.TradeExch = 32;
            // Takes a new process-wide stamp and bumps Cycle, so change detection by stamp or
            // cycle notices the rollover.
            inst.Tickstamp = Interlocked.Increment(ref curtickstamp);
            ++inst.Cycle;
            inst.TradeTOD = DAY;
            inst.HoldPrice = InstEnums.NoNum;
            inst.NewDay = true;
            inst.NewsAlert = false;
            inst.ClearBate();
            inst.LotLastSize = 0;
            inst.LastExch = 32;
            inst.Value = inst.High52 = inst.Low52 = InstEnums.NoNum;
            inst.LotTradeSize = 0;

            // Clear derivative specific fields to null or 0,
            // both from trade and settlement related fields.

            inst.setVWAP(InstEnums.NoNum);
            // The VWAP decimals byte lives at AVGPRICE_EXT_OFFSET (206).
            inst.setVWAPExt(0);

            // Index records also hold a buy volume and a volume of their own, which are reset
            // here.
            if (inst is LegacyIndex)
            {
                ((LegacyIndex)inst).BuyVol = InstrumentData.NoNumLong;
                ((LegacyIndex)inst).Volume = 0;
            }

            // Derivative-only fields. The base-class setters for these names ignore writes, so
            // these lines only have an effect where a subclass overrides them.
            if (inst is LegacyDerivative)
            {
                inst.TotVol = inst.Settle = InstEnums.NoNum;
                inst.Close = inst.Close2 = inst.Open2 = InstEnums.NoNum;
                if (inst is LegacyOption)
                    inst.UPriceAsk = inst.UPriceBid = InstEnums.NoNum;
            }
        }

        /// <summary>
        /// Applies one flex field to inst and returns false only when a checksum field fails. Most
        /// cases go through the property setters, so extension-mode size handling and round-up
        /// flags apply. MTAB_VOLUME, MTAB_TVOL and MTAB_HIGH52 write the raw bytes directly, so
        /// their Mflag round-up bits are left as they were. A field code not listed here is logged
        /// and skipped, and processing continues.
        /// </summary>
        private bool updateMtabField(LegacyInstrument inst, FlexMTabField fld)
        {
            switch (fld.Field)
            {
                case FlexFieldNotice.MTAB_HIGH:
                    inst.High = ((FlexMTabField.High)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_LOW:
                    inst.Low = ((FlexMTabField.Low)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_PREV:
                    inst.Prev = ((FlexMTabField.Prev)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_OPEN:
                    inst.Open = ((FlexMTabField.Open)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_VOLUME:
                    // The long value is cast to int, so values above int.MaxValue wrap before they
                    // are stored.
                    BytePacker.pack4ByteNum(inst.myRawData, VOLUME_OFFSET, (int)((FlexMTabField.Vol)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_TVOL:
                    BytePacker.pack4ByteNum(inst.myRawData, TVOL_OFFSET, (int)((FlexMTabField.TVol)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_HIGH52:
                    BytePacker.pack4ByteNum(inst.myRawData, HIGH52_OFFSET, ((FlexMTabField.High52)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_LOW52:
                    inst.Low52 = ((FlexMTabField.Low52)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_CONDITION:
                    inst.Condition = ((FlexMTabField.Condition)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_ALERT:
                    inst.packHigh52Alert(((FlexMTabField.High52Alert)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ALERT2:
                    inst.packLow52Alert(((FlexMTabField.Low52Alert)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_EPS:
                    inst.EPS = ((FlexMTabField.EPS)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_YIELD:
                    inst.Yield = ((FlexMTabField.Yield)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_BYIELD:
                    inst.BYield = ((FlexMTabField.BYield)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_AYIELD:
                    inst.AYield = ((FlexMTabField.AYield)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_YIELDHST:
                    inst.YieldHst = ((FlexMTabField.YieldHist)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_YIELDCHG:
                    inst.YieldChg = ((FlexMTabField.YieldChg)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_SETTLE:
                    inst.Settle = ((FlexMTabField.Settle)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_OPENINT:
                    inst.OI = ((FlexMTabField.OI)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_OPEN2:
                    inst.Open2 = ((FlexMTabField.Open2)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_CLOSE:
                    inst.Close = ((FlexMTabField.Close)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_CLOSE2:
                    inst.Close2 = ((FlexMTabField.Close2)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_TOTOI:
                    inst.TotOI = ((FlexMTabField.TotOI)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_TOTVOL:
                    inst.TotVol = ((FlexMTabField.TotVol)fld).Value;
                    break;
                // A change of update date also bumps Cycle and takes a new tickstamp, like a
                // session rollover.
                case FlexFieldNotice.MTAB_UPDOC:
                    inst.packUpDOC(((FlexMTabField.UpDoc)fld).Value);
                    ++inst.Cycle;
                    inst.Tickstamp = Interlocked.Increment(ref curtickstamp);
                    break;
                case FlexFieldNotice.MTAB_CHKSUM:
                    // The checksum covers the record as it stands after the fields that came
                    // before it in the notice. Fields listed after the checksum are not covered.
                    if (AS_chksum(inst) != ((FlexMTabField.ChkSum)fld).Value) return false;
                    break;
                case FlexFieldNotice.MTAB_BID:
                    inst.Bid = ((FlexMTabField.Bid)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_ASK:
                    inst.Ask = ((FlexMTabField.Ask)fld).Value;

                    break;
                case FlexFieldNotice.MTAB_TRADE:
                    inst.Trade = ((FlexMTabField.Trade)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_LAST:
                    inst.Last = ((FlexMTabField.Last)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_LASTTIME:
                    inst.packLastTime(((FlexMTabField.LastTime)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_VWAP:
                    inst.setVWAP(((FlexMTabField.VWAP)fld).Value);
                    break;
                // The plain and EX_..._SIZE2 codes both feed the same lot size. In extension mode
                // the value goes to the four-byte field.
                case FlexFieldNotice.MTAB_BIDSIZE:
                case FlexFieldNotice.MTAB_EX_BID_SIZE2:
                    inst.LotBidSize = ((FlexMTabField.BidSize)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_ASKSIZE:
                case FlexFieldNotice.MTAB_EX_ASK_SIZE2:
                    inst.LotAskSize = ((FlexMTabField.AskSize)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_BIDASK_BASE:
                    inst.setStockBidAskBase(((FlexMTabField.BidAskBase)fld).Value);
                    break;

                // The per-level depth setters are empty methods on this base class, so these cases
                // change nothing unless a subclass overrides them.
                case FlexFieldNotice.MTAB_BID_DELTA1:
                    inst.setStockBidDelta(0, ((FlexMTabField.BidDelta1)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_DELTA1:
                    inst.setStockAskDelta(0, ((FlexMTabField.AskDelta1)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_SIZE1:
                    inst.setStockBidSize(0, ((FlexMTabField.BidSize1)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_SIZE1:
                    inst.setStockAskSize(0, ((FlexMTabField.AskSize1)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_TB1:
                    inst.setStockBidTB(0, ((FlexMTabField.BidTB1)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_TB1:
                    inst.setStockAskTB(0, ((FlexMTabField.AskTB1)fld).Value);
                    break;

                case FlexFieldNotice.MTAB_BID_DELTA2:
                    inst.setStockBidDelta(1, ((FlexMTabField.BidDelta2)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_DELTA2:
                    inst.setStockAskDelta(1, ((FlexMTabField.AskDelta2)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_SIZE2:
                    inst.setStockBidSize(1, ((FlexMTabField.BidSize2)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_SIZE2:
                    inst.setStockAskSize(1, ((FlexMTabField.AskSize2)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_TB2:
                    inst.setStockBidTB(1, ((FlexMTabField.BidTB2)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_TB2:
                    inst.setStockAskTB(1, ((FlexMTabField.AskTB2)fld).Value);
                    break;

                case FlexFieldNotice.MTAB_BID_DELTA3:
                    inst.setStockBidDelta(2, ((FlexMTabField.BidDelta3)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_DELTA3:
                    inst.setStockAskDelta(2, ((FlexMTabField.AskDelta3)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_SIZE3:
                    inst.setStockBidSize(2, ((FlexMTabField.BidSize3)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_SIZE3:
                    inst.setStockAskSize(2, ((FlexMTabField.AskSize3)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_TB3:
                    inst.setStockBidTB(2, ((FlexMTabField.BidTB3)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_TB3:
                    inst.setStockAskTB(2, ((FlexMTabField.AskTB3)fld).Value);
                    break;

                case FlexFieldNotice.MTAB_BID_DELTA4:
                    inst.setStockBidDelta(3, ((FlexMTabField.Bid4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_DELTA4:
                    inst.setStockAskDelta(3, ((FlexMTabField.Ask4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_SIZE4:
                    inst.setStockBidSize(3, ((FlexMTabField.BidSize4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_SIZE4:
                    inst.setStockAskSize(3, ((FlexMTabField.AskSize4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_BID_TB4:
                    inst.setStockBidTB(3, ((FlexMTabField.BidTB4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_ASK_TB4:
                    inst.setStockAskTB(3, ((FlexMTabField.AskTB4)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_VALUE:
                    inst.Value = ((FlexMTabField.ValueFld)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EXPIRE:
                    inst.Expire = AspenDate.minsSince1900Factory(((FlexMTabField.Expire)fld).Value);
                    break;
                case FlexFieldNotice.MTAB_TRADE_SIDE:
                    inst.TradeSide = ((FlexMTabField.TradeSide)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_UNION_REDEF:
                    // Replaces the whole Mflag byte, including MTAB_V4EXT. Fields applied after
                    // this one may therefore read and write sizes at different offsets than those
                    // applied before it.
                    inst.Mflag = (byte)(((FlexMTabField.MFlag)fld).Value & 0xFF);
                    break;
                case FlexFieldNotice.MTAB_EX_BID0:
                case FlexFieldNotice.MTAB_EX_BID_SIZE0:
                case FlexFieldNotice.MTAB_EX_ASK0:
                case FlexFieldNotice.MTAB_EX_ASK_SIZE0:
                case FlexFieldNotice.MTAB_EX_BID1:
                case FlexFieldNotice.MTAB_EX_BID_SIZE1:
                case FlexFieldNotice.MTAB_EX_ASK1:
                case FlexFieldNotice.MTAB_EX_ASK_SIZE1:
                    // The level and side come from the distance above MTAB_EX_BID0: the distance
                    // divided by 2 gives the level, and an odd distance sets the second flag. A
                    // field 3 above MTAB_EX_BID0, for example, becomes level 1 with the flag true.
                    int offset = fld.Field - FlexFieldNotice.MTAB_EX_BID0;
                    inst.setBidAskExt(offset / 2, offset % 2 == 1, ((FlexMTabField.IntField)fld).Value);
                    break;
                case 260:
                    inst.TradeFlags = ((FlexMTabField.TradeFlags)fld).Value;
                    break;
                // Only index records take this field, and they store it as Status. For other types
                // the field is accepted and ignored.
                case FlexFieldNotice.MTAB_EX_ATO_VOLUME:
                    if (inst is LegacyIndex)
                        inst.Status = ((FlexMTabField.Status)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_VOL0:
                    if (inst is LegacyIndex)
                        inst.BuyVol = ((FlexMTabField.BuyVolumeExt)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_VOL1:
                    if (inst is LegacyIndex)
                        inst.Volume = ((FlexMTabField.VolumeExt)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_VAL0:
                    // The BuyValue and SellValue setters split the value into a four-byte low part
                    // and a two-byte high part.
                    inst.BuyValue = ((FlexMTabField.BuyValue)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_VAL1:
                    inst.SellValue = ((FlexMTabField.SellValue)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_ATO_VOLUME2:
                    inst.ATOVolumeRaw = ((FlexMTabField.ATOVolume)fld).Value;
                    break;
                case FlexFieldNotice.MTAB_EX_VWAP_DEC:
                    inst.setVWAPExt((sbyte)((FlexMTabField.VWAPExt)fld).Value);
                    break;
                // Accepted on purpose with no effect, which keeps it out of the unknown-field
                // warning.
                case FlexFieldNotice.MTAB_TRADEDUPLICATION:
                    break;
                default:
                    log.Warn("Unknown field " + fld.Field);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Replaces only the low 4 × nybbleCount bits of price with the same bits from newPartPrice
        /// and keeps the upper bits. For example, price 0x12345, part 0x0A and count 2 use mask
        /// 0xFF and give 0x1230A. A count of 8 replaces the whole value. Counts outside 1 to 8
        /// would index outside nybbleMask.
        /// </summary>
        private static int adjustPrice(int price, int newPartPrice, int nybbleCount)
        {
            price &= ~nybbleMask[nybbleCount - 1];
            price |= newPartPrice & nybbleMask[nybbleCount - 1];
            return price;
        }

        /// <summary>
        /// Updates only the bid-side fields the notice carries. PriceCnt &gt; 0 patches the low
        /// nybbles of the current bid, Volume &gt;= 0 sets the size, Exch &gt;= 0 sets the exchange
        /// and Time &gt; 0 sets the time of day. Fields the notice leaves out keep their current
        /// values. No tick, bar, trend, tickstamp or cycle is touched here.
        /// </summary>
        private static void rbid(LegacyInstrument newInst, FlexPriceNotice notice)
        {
            int price = newInst.Bid;
            int volume = newInst.LotBidSize;
            int exch = newInst.BidExch;
            int tod = newInst.BidTOD;

            if (notice.PriceCnt > 0) price = adjustPrice(price, notice.Price, notice.PriceCnt);
            // In extension mode the notice's raw volume, which may carry a round-up mark, is
            // stored as is. Otherwise the volume goes through reverseSizeCheck before it goes into
            // the two-byte field.
            if (notice.Volume >= 0)
                if (newInst.hasMTABExtensionSupport())
                    volume = notice.VolumeRaw;
                else
                    volume = InstrumentData.reverseSizeCheck((int)notice.Volume);
            if (notice.Exch >= 0) exch = notice.Exch;
            // The time becomes minutes past midnight of the decoded time, with no time-zone
            // conversion. For example, 09:30 gives 9 × 60 + 30 = 570.
            if (notice.Time > 0)
            {
                DateTime time = AspenDate.minsSince1900Factory(notice.Time);
                tod = time.Hour * 60 + time.Minute;
            }

            newInst.Bid = price;
            newInst.LotBidSize = volume;
            newInst.BidExch = exch;
            newInst.BidTOD = tod;
        }

        /// <summary>
        /// Ask-side twin of rbid, with the same per-field rules and the same lack of tick or stamp
        /// updates.
        /// </summary>
        private static void rask(LegacyInstrument newInst, FlexPriceNotice notice)
        {
            int price = newInst.Ask;
            int volume = newInst.LotAskSize;
            int exch = newInst.AskExch;
            int tod = newInst.AskTOD;

            if (notice.PriceCnt > 0) price = adjustPrice(price, notice.Price, notice.PriceCnt);
            if (notice.Volume >= 0)
                if (newInst.hasMTABExtensionSupport())
                    volume = notice.VolumeRaw;
                else
                    volume = InstrumentData.reverseSizeCheck((int)notice.Volume);
            if (notice.Exch >= 0) exch = notice.Exch;
            if (notice.Time > 0)
            {
                DateTime time = AspenDate.minsSince1900Factory(notice.Time);
                tod = time.Hour * 60 + time.Minute;
            }

            newInst.Ask = price;
            newInst.LotAskSize = volume;
            newInst.AskExch = exch;
            newInst.AskTOD = tod;
        }

        /// <summary>
        /// Routes R_BID and R_ASK notices to rbid and rask, and sends every other type through
        /// last_put_con on a copy of this record. The copy is returned even when last_put_con
        /// leaves it unchanged, for example for a notice type it does not handle.
        /// </summary>
        internal override InstrumentData UpdateFromFlexPriceNotice(FlexPriceNotice notice, ServerInfo serverInfo)
        {
            LegacyInstrument newInst = LegacyInstrumentUpdateFactory(myRawData);

            newInst.isFlex = true;

            if (notice.getType() == FlexPriceNotice.NOTICE_TYPE.R_BID)
                rbid(newInst, notice);
            else if (notice.getType() == FlexPriceNotice.NOTICE_TYPE.R_ASK)
                rask(newInst, notice);
            else
                last_put_con(newInst, notice, serverInfo);

            return newInst;
        }

        /// <summary>
        /// Filtering all previous settlement price to be last from same contract.
        /// </summary>
        /// <param name="inst"></param>
        private static bool filter_previous_settle(LegacyInstrument inst)
        {
            // This checks the bate stored before the new settle is applied, so it only acts when
            // the record's previous update was itself a settle.
            if (inst.Bate.MyBateCode != AspenBate.BateCode.SETTLE)
                return false;
            // Walks the ring backwards from the newest slot, wrapping past slot 0. For example,
            // with TickCnt 2 it visits slots 1, 0, 13, 12 and so on. Only the nearest earlier
            // settle tick is marked, and the loop stops there.
            for (int cnt = 1; cnt <= TICKBUFLEN; ++cnt)
            {
                int pen;
                if ((pen = inst.TickCnt - cnt) < 0)
                    pen += TICKBUFLEN;
                AspenBate tickBate = inst.getTickBate(pen);
                // filter settle tick
                if (tickBate.MyBateCode == AspenBate.BateCode.SETTLE)
                {
                    // Sets flag 0x400 in that tick's bate. The price, time and size of the tick
                    // are left as they were.
                    inst.setTickBate(pen, tickBate.PackedBate | 0x400);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turns a TRADE, BID, ASK or SETTLE notice into a complete set of tick values and passes
        /// them to do_last_put_con. Missing time, exchange, price nybbles and volume are filled
        /// from the record's current state. Other notice types return at once, and a price below
        /// Instrument.MinNum is dropped without any change.
        /// </summary>
        private void last_put_con(LegacyInstrument inst, FlexPriceNotice notice, ServerInfo server)

        {
            long newTickVolume = 0;
            int newTickSize = 0;
            int newTime;
            // Time is in minutes since 1900. Without one in the notice, the last stored trade time
            // is reused.
            if (notice.Time > 0)
                newTime = notice.Time;
            else
                newTime = (int)AspenDate.getMinsSince1900(inst.LastTime);

            int newExch;
            if (notice.Exch >= 0)
                newExch = notice.Exch;
            else
                newExch = inst.LastExch;

            int newPrice;
            int newBate;
            switch (notice.getType())
            {
                default: return;
                case FlexPriceNotice.NOTICE_TYPE.ASK:
                    newPrice = inst.Ask;
                    if (notice.PriceCnt > 0) newPrice = adjustPrice(newPrice, notice.Price, notice.PriceCnt);
                    // Bate codes set here: 1 trade, 2 bid, 3 ask, 4 settle. do_last_put_con
                    // switches on the low three bits.
                    newBate = 3;
                    // A notice without volume falls back to the side's current size, but only when
                    // that size is positive. With none, the tick volume stays 0.
                    if (notice.Volume >= 0)
                    {
                        newTickVolume = notice.Volume;
                        if (hasMTABExtensionSupport()) newTickSize = notice.VolumeRaw;
                    }
                    else if (inst.LotAskSize > 0)
                    {
                        newTickVolume = inst.LotAskSize;
                        if (hasMTABExtensionSupport()) newTickSize = inst.AskSizeRaw;
                    }

                    break;
                case FlexPriceNotice.NOTICE_TYPE.BID:
                    newPrice = inst.Bid;
                    if (notice.PriceCnt > 0) newPrice = adjustPrice(newPrice, notice.Price, notice.PriceCnt);
                    newBate = 2;
                    if (notice.Volume >= 0)
                    {
                        newTickVolume = notice.Volume;
                        if (hasMTABExtensionSupport()) newTickSize = notice.VolumeRaw;
                    }
                    else if (inst.LotBidSize > 0)
                    {
                        newTickVolume = inst.LotBidSize;
                        if (hasMTABExtensionSupport()) newTickSize = inst.BidSizeRaw;
                    }

                    break;
                case FlexPriceNotice.NOTICE_TYPE.SETTLE:
                    // The settle price is patched from inst.Settle, which this base class returns
                    // as 0. In extension mode the tick size for a settle is always the plain
                    // volume, even when it is 0.
                    newPrice = inst.Settle;
                    if (notice.PriceCnt > 0) newPrice = adjustPrice(newPrice, notice.Price, notice.PriceCnt);
                    newBate = 4;
                    if (notice.Volume >= 0) newTickVolume = notice.Volume;
                    if (hasMTABExtensionSupport()) newTickSize = (int)newTickVolume;

                    break;
                case FlexPriceNotice.NOTICE_TYPE.TRADE:
                    newPrice = inst.Trade;
                    if (notice.PriceCnt > 0) newPrice = adjustPrice(newPrice, notice.Price, notice.PriceCnt);
                    newBate = 1;
                    if (notice.Volume >= 0)
                    {
                        newTickVolume = notice.Volume;
                        if (hasMTABExtensionSupport()) newTickSize = notice.VolumeRaw;
                    }
                    else if (inst.LotTradeSize > 0)
                    {
                        newTickVolume = inst.LotTradeSize;
                        if (hasMTABExtensionSupport()) newTickSize = inst.TradeSizeRaw;
                    }

                    break;
            }


            if (newPrice >= Instrument.MinNum)
            {
                // On the DTN feed, before a new settle is applied, an earlier settle tick is
                // marked by filter_previous_settle.
                if (server.Feed.Equals(AspenFeed.DTN) && newBate == 4)
                {
                    filter_previous_settle(inst);
                }

                int checkedTradeSize = 0;

                // In extension mode the raw, possibly round-up-marked size is used as is.
                // Otherwise the volume is reduced through reverseSizeCheck for the two-byte
                // fields.
                if (hasMTABExtensionSupport())
                    checkedTradeSize = newTickSize;
                else
                    checkedTradeSize = InstrumentData.reverseSizeCheck((int)newTickVolume);

                do_last_put_con(inst, server, newPrice, newBate, newTime, checkedTradeSize, newTickVolume, newExch);
            }
        }

        /// <summary>
        /// Applies one priced event to inst. It sets Last and the last time, size and exchange. It
        /// then decides from the trade rules which quote sides to clear, whether the event counts
        /// as a trade (addvol) and whether it moves High and Low. It recomputes the direction and
        /// exchange bits of the bate, adds to the up- or down-tick total, updates Net, Open and the
        /// current bar, then records trend and tick and stamps the record. On the Reuters feed a
        /// MIDTRD rule is handled as BIDHI plus ASKLO.
        /// </summary>
        private void do_last_put_con(LegacyInstrument inst, ServerInfo server,
            int newPrice, int newBate, int newTime, int newTickSize, long newTickVolume, int newExch)

        {
            int oldTrade = inst.Trade;
            var oldBate = inst.Bate;
            // Set to false only when the rules say a bid or ask should not enter the tick ring.
            bool add_tick = true;

            /**
             * Establish Trade Rules.
             */
            InstEnums.TradeRules traderules = inst.TradeRules;
            /**
             * Reuter specific, use same as on DTN.
             */
            if (server.Feed.Equals(AspenFeed.REUTERS) && traderules == InstEnums.TradeRules.MIDTRD)
                traderules = InstEnums.TradeRules.BIDHI | InstEnums.TradeRules.ASKLO;

            // Last always takes the raw event price. For a mid-trade bid or ask, newPrice becomes
            // the midpoint further down, but Last keeps the quote price.
            inst.Last = newPrice;

            // Except on the TH feed, the high/low, direction and exchange bits (mask 0x2F8) carry
            // over from the previous bate. They are recomputed below only on the paths that touch
            // them.
            if (server.Feed != AspenFeed.TH)
                newBate |= (oldBate.PackedBate & 0x2F8);

            inst.packLastTime(newTime);
            DateTime temp_time = AspenDate.minsSince1900Factory(newTime);
            // Times of day are shown in the zone of the first open/close period, so the UTC minute
            // is converted before the minutes past midnight are taken.
            DateTime adj_time = AspenTimeZoneInfo.ConvertFromUTC(inst.OpenCloseTimes[0].TZInfo, temp_time);

            int newTOD = adj_time.Hour * 60 + adj_time.Minute;

            inst.LotLastSize = newTickSize;
            inst.LastExch = newExch;

            /**
             * Should the new tick invalidate cleared bid/ask?
             */
            bool clearBid;
            bool clearAsk;
            // PRCXBA clears a bid at or above the price and an ask at or below it. HLXBA does the
            // same with strict comparisons. Without either rule nothing is cleared at this stage.
            if ((traderules & InstEnums.TradeRules.PRCXBA) != 0)
            {
                clearBid = newPrice <= inst.Bid;
                clearAsk = newPrice >= inst.Ask;
            }
            else if ((traderules & InstEnums.TradeRules.HLXBA) != 0)
            {
                clearBid = newPrice < inst.Bid;
                clearAsk = newPrice > inst.Ask;
            }
            else
            {
                clearBid = clearAsk = false;
            }


            /* Should the new tick set Open? */
            if ((traderules & InstEnums.TradeRules.PRCOHL) != 0) inst.High = inst.Low = inst.Open = newPrice;

            bool set_high;
            bool set_low;
            bool new_bar;

            // Flags for this event. A PRCOHL rule has already reset High, Low and Open to the new
            // price on every event. addvol is 0 when the event is not counted as a trade, 1 when
            // it updates the Trade fields, and 2 when it only affects direction and tick totals.
            set_high = set_low = new_bar = false;
            int addvol = 0;


            switch (newBate & 7)
            {
                // A trade always tests the high and low, starts or extends a bar and counts as a
                // trade. With TRDXBA it also clears both quote sides.
                case 1:
                    set_high = set_low = new_bar = true;
                    addvol = 1;
                    if ((traderules & InstEnums.TradeRules.TRDXBA) != 0) clearBid = clearAsk = true;
                    break;

                // A bid never clears itself. Its price, size, time and exchange are stored first.
                case 2:
                    clearBid = false;
                    inst.LotBidSize = newTickSize;
                    inst.Bid = newPrice;
                    inst.BidTOD = newTOD;
                    inst.BidExch = newExch;
                    if ((traderules & InstEnums.TradeRules.MIDTRD) != 0)
                    {
                        int ask = inst.Ask;
                        if (ask != InstEnums.NoNum)
                        {
                            // With MIDTRD and an ask present, the bid becomes a trade at the
                            // midpoint. For example, bid 100 and ask 103 give (100 + 103) >> 1 =
                            // 101. Without an ask, the bid neither trades nor moves High or Low.
                            newPrice = (newPrice + ask) >> 1;
                            set_high = set_low = new_bar = true;
                            addvol = 1;
                        }
                    }
                    else
                    {
                        // Otherwise BIDLO or BIDHI let the bid move Low or High, and BIDTRD makes
                        // it count as a trade.
                        set_low = (traderules & InstEnums.TradeRules.BIDLO) != 0;
                        set_high = (traderules & InstEnums.TradeRules.BIDHI) != 0;
                        if ((traderules & InstEnums.TradeRules.BIDTRD) != 0)
                        {
                            new_bar = true;
                            addvol = 1;
                            // A bid outside the day's range on a side it may not move only counts
                            // as addvol 2. With HLRANGE it is also kept out of the tick ring.
                            if (!set_low && newPrice < inst.Low || !set_high && newPrice > inst.High)

                            {
                                addvol = 2;
                                if ((traderules & InstEnums.TradeRules.HLRANGE) != 0) add_tick = false;
                            }
                        }
                        else if (inst.ChkRap)
                        {
                            // A bid that does not count as a trade is kept out of the tick ring
                            // when ChkRap is set.
                            add_tick = false;
                        }
                    }

                    break;

                // Mirror of the bid case for an ask, with ASKLO, ASKHI and ASKTRD in place of the
                // bid rules.
                case 3:
                    clearAsk = false;
                    inst.LotAskSize = newTickSize;
                    inst.Ask = newPrice;
                    inst.AskTOD = newTOD;
                    inst.AskExch = newExch;
                    if ((traderules & InstEnums.TradeRules.MIDTRD) != 0)
                    {
                        int bid = inst.Bid;
                        if (bid != InstEnums.NoNum)
                        {
                            newPrice = (newPrice + bid) >> 1;
                            set_high = set_low = new_bar = true;
                            addvol = 1;
                        }
                    }
                    else
                    {
                        set_low = (traderules & InstEnums.TradeRules.ASKLO) != 0;
                        set_high = (traderules & InstEnums.TradeRules.ASKHI) != 0;
                        if ((traderules & InstEnums.TradeRules.ASKTRD) != 0)
                        {
                            new_bar = true;
                            addvol = 1;
                            if (!set_low && newPrice < inst.Low || !set_high && newPrice > inst.High)

                            {
                                addvol = 2;
                                if ((traderules & InstEnums.TradeRules.HLRANGE) != 0) add_tick = false;
                            }
                        }
                        else if (inst.ChkRap)
                        {
                            add_tick = false;
                        }
                    }

                    break;

                // A settle counts as a trade, tests high and low, and clears both quote sides.
                // Only derivatives store it as Settle.
                case 4:
                    addvol = 1;
                    set_high = set_low = clearBid = clearAsk = true;
                    if (inst is LegacyDerivative)
                    {
                        inst.Settle = newPrice;
                    }

                    break;
            }

            // Clearing sets the price to NoNum, the size to 0, the time to DAY and the exchange to
            // 32.
            if (clearBid)
            {
                inst.Bid = InstEnums.NoNum;
                inst.LotBidSize = 0;
                inst.BidTOD = DAY;
                inst.BidExch = 32;
            }

            if (clearAsk)
            {
                inst.Ask = InstEnums.NoNum;
                inst.LotAskSize = 0;
                inst.AskTOD = DAY;
                inst.AskExch = 32;
            }

            // The new-high bit 0x40 is set only when this event reaches or passes the high.
            // Reaching the high also forces addvol to 1, so a bid or ask that sets the high
            // updates the Trade fields.
            if (set_high)
            {
                newBate &= ~0x40;
                if (newPrice >= inst.High)
                {
                    newBate |= 0x40;
                    inst.High = newPrice;
                    addvol = 1;
                }
            }


            if (set_low)
            {
                newBate &= ~0x80;
                // A Low at or below -2147483640 counts as absent, so the first price of the day
                // always becomes the low.
                if (newPrice <= inst.Low || inst.Low < -2147483640)
                {
                    newBate |= 0x80;
                    inst.Low = newPrice;
                    addvol = 1;
                }
            }

            if (addvol != 0)
            {
                if (addvol == 1)
                {
                    // First trade since the Trade field was cleared. Prev becomes the basis for
                    // the direction test, and the tick totals and volume restart from 0.
                    if (oldTrade == InstEnums.NoNum)
                    {
                        oldTrade = inst.Prev;
                        inst.LotDnTick = inst.LotUpTick = 0;
                        inst.LotVolume = 0;
                    }


                    inst.Trade = newPrice;
                    inst.TradeTOD = newTOD;
                    inst.TradeExch = newExch;
                    inst.LotTradeSize = newTickSize;
                }

                // Up and down bits are exclusive. An equal price clears both, and a higher price
                // only counts as up when oldTrade is a real price above -2147483640.
                if (newPrice > oldTrade && oldTrade >= -2147483640)
                {
                    newBate &= ~0x20;
                    newBate |= 0x10;
                }
                else if (newPrice < oldTrade)
                {
                    newBate &= ~0x10;
                    newBate |= 0x20;
                }
                else if (newPrice == oldTrade)
                {
                    newBate &= ~0x10;
                    newBate &= ~0x20;
                }

                // Exchange-code bits 0x40 and 0x80 map to bate bits 0x200 and 0x08. When neither
                // is set, both bate bits are cleared.
                if ((newExch & 0x40) == 0x40)
                {
                    newBate |= 0x200;
                    newBate &= ~0x08;
                }
                else if ((newExch & 0x80) == 0x80)
                {
                    newBate &= ~0x200;
                    newBate |= 0x08;
                }
                else
                {
                    newBate &= ~0x200;
                    newBate &= ~0x08;
                }

                // Bate and TradeBate get the finished bits, and oldBate is reused so the trend
                // below sees the same value.
                inst.TradeBate = inst.Bate = oldBate = new AspenBate(newBate);

                // In extension mode the total and the tick size are added with sumRoundUpSize. The
                // setter then moves the combined round-up mark into Mflag. Otherwise the plain
                // volume is added to the lot total.
                if ((newBate & 0x10) != 0)
                {
                    if (hasMTABExtensionSupport())
                        inst.LotUpTick = sumRoundUpSize(inst.UpTickRaw, newTickSize);
                    else
                        inst.LotUpTick += (int)newTickVolume;
                }
                else if ((newBate & 0x20) != 0)
                {
                    if (hasMTABExtensionSupport())
                        inst.LotDnTick = sumRoundUpSize(inst.DnTickRaw, newTickSize);
                    else
                        inst.LotDnTick += (int)newTickVolume;
                }


                // Net is updated only when Prev is present, so a record without Prev keeps its
                // earlier Net.
                if (inst.Prev >= -2147483640)
                    inst.Net = newPrice - inst.Prev;

                if (inst.Open < -2147483640)
                    inst.Open = newPrice;

                // Only trades and mid-trades (new_bar) update the current bar. Bids and asks that
                // count only through BIDTRD or ASKTRD also set new_bar.
                if (new_bar)
                    update_bars(inst, newPrice, newTime, newTickVolume, newTickSize, server.IDayBarWidth);
            }
            else
            {
                // Events that count as no trade still store their bits, but leave Trade, the tick
                // totals, Net, Open and the bar alone.
                inst.Bate = oldBate = new AspenBate(newBate);
            }

            // Trend is recorded for every event, and update_trend itself decides from the trade
            // rules whether this bate adds a direction.
            update_trend(oldBate, inst);

            if (add_tick)
                update_ticks(inst);

            // Every event ends with a new tickstamp and a Cycle bump, even when only Last changed.
            inst.Tickstamp = Interlocked.Increment(ref curtickstamp);
            ++inst.Cycle;
        }

        /// <summary>
        /// Extends or replaces the single current bar that CBar keeps in the record. Bar times are
        /// in minutes since 1900, aligned down to a multiple of minsPerBar. For example, with
        /// 5-minute bars, a trade at minute 1003 opens the bar at 1000. A trade at 1004 extends it,
        /// because 1004 &lt; 1000 + 5, and a trade at 1005 starts a new bar.
        /// </summary>
        private static void update_bars(LegacyInstrument inst, int newPrice, int newTime, long newTickVolume,
            int newTickVolumeRaw, int minsPerBar)

        {
            BarBuffer currentBar = inst.CBar;
            // A bar stamped later than the current trade time is treated as stale. Setting its
            // time to 0 forces a fresh bar below, unless minsPerBar reaches past the trade time.
            if (currentBar.Time > inst.LastTimeRaw)
                currentBar.Time = 0;


            if (inst.LastTimeRaw < currentBar.Time + minsPerBar)
            {
                currentBar.Close = newPrice;


                if (newPrice > currentBar.High) currentBar.High = newPrice;


                if (newPrice < currentBar.Low) currentBar.Low = newPrice;


                // Ticks holds volume. In extension mode the raw sizes are added with
                // sumRoundUpSize so the round-up mark combines correctly, and ticks with no volume
                // add nothing.
                if (newTickVolume > 0)
                    if (inst.hasMTABExtensionSupport())
                        currentBar.Ticks = sumRoundUpSize(currentBar.TicksRaw, newTickVolumeRaw);
                    else
                        currentBar.Ticks += newTickVolume;
            }
            else
            {
                // A new bar starts with this tick's volume, or with 0 when the tick had none, and
                // all four prices equal the trade price.
                if (newTickVolume > 0)
                    if (inst.hasMTABExtensionSupport())
                        currentBar.Ticks = newTickVolumeRaw;
                    else
                        currentBar.Ticks = newTickVolume;
                else
                    currentBar.Ticks = 0;
                currentBar.Close = currentBar.Open = currentBar.Low = currentBar.High = newPrice;
                currentBar.Time = inst.LastTimeRaw / minsPerBar * minsPerBar;
            }

            // Writing back through the setter stores the six ints and drops the cached bar, so the
            // next CBar read decodes the stored values.
            inst.CBar = currentBar;
        }

        /// <summary>
        /// Appends the current Last event to the 14-slot tick ring. First, a full ring is rotated
        /// by tick_flush. Sizes too large for one two-byte slot are split across several slots. The
        /// last event's exchange is folded into the bate bits.
        /// </summary>
        private static void update_ticks(LegacyInstrument inst)

        {
            int newPrice = inst.Last;
            // No tick is written without a present price or a nonzero time.
            if (newPrice < -2147483640) return;
            int newTime = inst.LastTimeRaw;
            if (newTime == 0) return;

            // Add a new trade tick
            int s;
            var newBate = inst.Bate;
            // The exchange code is shifted into the stored bate bits by
            // AspenBate.shiftCharExchange.
            int bits = newBate.PackedBate | AspenBate.shiftCharExchange((char)inst.LastExch);

            int newSize = inst.LotLastSize;
            // We may need to hack special size encoding for over 32k contracts

            if (inst.hasMTABExtensionSupport() && newSize > 32768)
            {
                // In extension mode, sizes over 32768 need splitting when they are not a whole
                // multiple of 100 or exceed MAX_1TICK_VOL. Whole hundreds up to that limit fit
                // into one slot through reverseSizeCheck.
                if (newSize % 100 > 0 || newSize > MAX_1TICK_VOL)
                {
                    // For example, 7,000,050 gives 7,000,050 / 3,276,700 + 1 = 3 slots and a
                    // leftover of 7,000,050 - 2 × 3,276,700 = 446,650. One more slot is added when
                    // the leftover exceeds MAX_BID_ASK_DELTA.
                    int numTicks = newSize / MAX_1TICK_VOL + 1;
                    int leftOver = newSize % MAX_1TICK_VOL;

                    if (leftOver > MAX_BID_ASK_DELTA) ++numTicks;

                    // A split that would need more slots than the ring has is reduced to a single
                    // tick with size 0.
                    if (numTicks > TICKBUFLEN)
                    {
                        numTicks = 1;
                        newSize = 0;
                    }

                    // The ring is flushed early when the split would not fit in the free slots, so
                    // all parts of one trade stay together.
                    if (inst.TickCnt + numTicks > TICKBUFLEN)
                        tick_flush(inst);

                    // First the regular total, flag to not sweep orders on this tick

                    if (numTicks > 1)
                    {
                        // Every part except the last carries 0x100. getTick uses it to sum the
                        // parts back into one trade.
                        bits |= 0x100; // Don't sweep orders
                        // Each full part is written with size 65535 and takes MAX_1TICK_VOL off
                        // the remainder. For example, 7,000,050 writes two such parts and leaves
                        // 446,650.
                        while (newSize > MAX_2TICK_VOL)
                        {
                            s = inst.TickCnt++;
                            inst.setFullTick(s, newTime, newPrice, 65535, bits);
                            newSize -= MAX_1TICK_VOL;
                        }

                        // A leftover too big for the last slot keeps only its remainder modulo
                        // 100. The rest goes into the part written here.
                        if (leftOver > MAX_BID_ASK_DELTA) leftOver %= 100;
                        s = inst.TickCnt++;
                        inst.setFullTick(s, newTime, newPrice, InstrumentData.reverseSizeCheck(newSize - leftOver),
                            bits);
                        // If the stored last size carries the round-up mark, the last part gets
                        // bate bit 0x800. getTick ignores this bit when it matches parts.
                        if ((inst.LastSizeRaw & INTSIZE_ROUND_UP) != 0) bits |= 0x800;

                        // The final part written below stores this leftover size without passing
                        // it through reverseSizeCheck.
                        newSize = leftOver;
                    }
                }
                else
                {
                    // A single-slot size in extension mode still flushes a full ring, then stores
                    // its size in the reduced two-byte form.
                    if (inst.TickCnt >= TICKBUFLEN)
                        tick_flush(inst);

                    // the small (as in modulo 100) hack, sent as obsolete high to pre 4.3.1
                    newSize = InstrumentData.reverseSizeCheck(newSize);
                }
            }
            else
            {
                // Check if we need to flush the buffer

                if (inst.TickCnt >= TICKBUFLEN)
                    tick_flush(inst);
                // the small hack, sent as obsolete high to pre 4.3.1
                newSize = InstrumentData.reverseSizeCheck(newSize);
            }

            // TickCnt is the next free slot. Its setter keeps only five bits, so the rotation in
            // tick_flush is what keeps it within the 14 slots.
            s = inst.TickCnt++;
            inst.setFullTick(s, newTime, newPrice, newSize, bits);
        }

        /// <summary>
        /// Adds an UP, DOWN or FLAT entry to the trend, based on the bate's extension bits. Trades
        /// always count. Settles count unless filtered. Asks count only under MIDTRD or ASKTRD, and
        /// bids only under BIDTRD or MIDTRD. Every other bate adds nothing.
        /// </summary>
        private static void update_trend(AspenBate bate, LegacyInstrument inst)
        {
            // send Trend event after Tick Flush
            InstEnums.TradeRules traderules = inst.TradeRules;

            // send event for Ask if MIDTRD             or   Ask if ASKTRD
            if (bate.MyBateCode == AspenBate.BateCode.ASK &&
                (traderules & (InstEnums.TradeRules.MIDTRD | InstEnums.TradeRules.ASKTRD)) != 0 ||
                // send event for Bid if BIDTRD or MIDTRD or
                (bate.MyBateCode == AspenBate.BateCode.BID &&
                 (traderules & (InstEnums.TradeRules.BIDTRD | InstEnums.TradeRules.MIDTRD)) != 0 ||
                 // send event for Trade or
                 bate.MyBateCode == AspenBate.BateCode.TRADE || bate.MyBateCode == AspenBate.BateCode.SETTLE &&
                 !bate.IsFiltered))
            {
                // send direction flag depends on tick.
                if ((bate.MyBateExtension & AspenBate.BateExtension.UPTICK) != 0)
                    inst.AddTrend(DirectionField.Direction.UP);
                else if ((bate.MyBateExtension & AspenBate.BateExtension.DNTICK) != 0)
                    inst.AddTrend(DirectionField.Direction.DOWN);
                else
                    inst.AddTrend(DirectionField.Direction.FLAT);
            }
        }

        /// <summary>
        /// Makes room in the ring by rotating it so the slots after the write position come first
        /// and the newest slots come last, then sets TickCnt to 0. For example, with TickCnt 3 the
        /// old slots 3–13 move to 0–10 and slots 0–2 move to 11–13. A full ring with TickCnt 14 is
        /// not rotated, only reset.
        /// </summary>
        private static void tick_flush(LegacyInstrument inst)

        {
            try
            {
                // A rotation is only needed when the write position is inside the ring.
                if (inst.TickCnt < TICKBUFLEN)
                {
                    int fill = TICKBUFLEN - inst.TickCnt;
                    lock (tmpBuf)
                    {
                        inst.copyTicksTo(inst.TickCnt, tmpBuf, fill);
                        // Copies from the highest slot down because source and destination
                        // overlap. Copying upwards would overwrite slots before they were moved.
                        for (int inx = inst.TickCnt - 1; inx >= 0; --inx) inst.copyTick(inx, fill + inx);
                        inst.copyTicksFrom(tmpBuf, 0, fill);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
            }
            finally
            {
                // Runs even when the copy throws, so the caller always writes next at slot 0, even
                // if the ring order is left partly rotated.
                inst.TickCnt = 0;
            }
        }

        /// <summary>
        /// Builds a new instance from either a full 512-byte snapshot or a delta block applied to a
        /// copy of this record. checkSum is not read here. The delta is a run of (skip, length,
        /// data) groups. For example, bytes 4, 2, AA, BB, 3, 1, CC write AA BB at offsets 4–5 and
        /// CC at offset 9.
        /// </summary>
        public LegacyInstrument UpdateFromNotice(byte[] msg, int msgLen, int checkSum)

        {
            byte[] newRawData = myByteArraySet.getByteArray();
            // A message exactly MTAB_LEN long replaces the whole record. Any other length is read
            // as a delta.
            if (msgLen == MTAB_LEN)
            {
                Array.Copy(msg, 0, newRawData, 0, MTAB_LEN);
            }
            else
            {
                // A delta starts from this record's current bytes, so ranges it does not cover
                // keep their values.
                myRawData.CopyTo(newRawData, 0);

                int end = Math.Min(msgLen, msg.Length);
                int offset = 0;
                int data = 0;
                do

                {
                    if (data >= end) break;

                    // The skip byte is added to the offset where the last copy ended, so an offset
                    // can only move forward. A zero skip continues directly after the last copy.
                    offset += msg[data++];

                    // The parser stops when the skip reaches the end of the record or when the
                    // message runs out of bytes.
                    if (offset >= MTAB_BLK_SZ) break;

                    if (data >= end) break;

                    int len = msg[data++];
                    if (len > 0)
                    {
                        // The copy length is cut to what fits both in the record and in the
                        // remaining message, so a short or oversized group cannot write outside
                        // either array.
                        len = Math.Min(len, Math.Min(MTAB_BLK_SZ - offset, end - data));
                        Array.Copy(msg, data, newRawData, offset, len);
                        offset += len;
                        data += len;
                    }
                } while (offset < MTAB_BLK_SZ);
            }

            // The factory copies the bytes into its own pooled array, which is why the work array
            // can go straight back to the pool on the next line.
            LegacyInstrument newInst = LegacyInstrumentUpdateFactory(newRawData);
            myByteArraySet.recycleByteArray(newRawData);
            return newInst;
        }

        /// <summary>
        /// Returns the live array, not a copy, so writes through it change this instance. It is
        /// also the array that gets recycled when a flex update fails.
        /// </summary>
        internal override byte[] LegacyContractRawBytes => myRawData;

        /// <summary>
        /// The long overloads below only cast to int before delegating, so values outside the int
        /// range wrap first.
        /// </summary>
        protected static int clearRoundUpSize(long origSize)
        {
            return clearRoundUpSize((int)origSize);
        }

        /// <summary>
        /// Removes the round-up mark. For example, 0x80000007 becomes 7.
        /// </summary>
        protected static int clearRoundUpSize(int origSize)
        {
            return origSize & INTSIZE_MASK;
        }

        protected static int markRoundUpSize(long size)
        {
            return markRoundUpSize((int)size);
        }

        /// <summary>
        /// Sets the top bit. For example, 7 becomes 0x80000007, a negative int.
        /// </summary>
        protected static int markRoundUpSize(int size)
        {
            return size | int.MinValue;
        }

        protected static int sumRoundUpSize(long size1, long size2)
        {
            return sumRoundUpSize((int)size1, (int)size2);
        }

        protected static int sumRoundUpSize(int size1, long size2)
        {
            return sumRoundUpSize(size1, (int)size2);
        }

        /// <summary>
        /// Adds two possibly marked sizes. The magnitudes are added, 1 is taken off when both are
        /// marked, and the result is marked when exactly one input was marked. For example, 5↑ + 3↑
        /// gives 7 unmarked, 5↑ + 3 gives 8↑, and 5 + 3 gives 8.
        /// </summary>
        protected static int sumRoundUpSize(int size1, int size2)
        {
            int result = (size1 & INTSIZE_MASK) + (size2 & INTSIZE_MASK);
            if ((size1 & INTSIZE_ROUND_UP) != 0 && (size2 & INTSIZE_ROUND_UP) != 0) --result;
            result |= ((size1 & int.MinValue) ^ (size2 & int.MinValue));
            return result;
        }

        /// <summary>
        /// Each helper tests one bit of the union mask. The factories check them in a fixed order,
        /// so several bits may be set and the first match wins.
        /// </summary>
        private static bool getIsBond(int mask)
        {
            return (mask & 0x40) != 0;
        }

        private static bool getIsStock(int mask)
        {
            return (mask & 0x02) != 0;
        }

        private static bool getIsForex(int mask)
        {
            return (mask & 0x04) != 0;
        }

        private static bool getIsIndex(int mask)
        {
            return (mask & 0x08) != 0;
        }

        private static bool getIsFuture(int mask)
        {
            return (mask & 0x01) != 0;
        }

        private static bool getIsOption(int mask)
        {
            return (mask & 0x20) != 0;
        }

        private static bool getIsSpread(int mask)
        {
            return (mask & 0x80) != 0;
        }

        /// <summary>
        /// Fixed capacities of the legacy record: four open/close periods (the 20 bytes at
        /// OPN_CLS_OFFSET), four quote levels and a single dividend.
        /// </summary>
        internal override int LegacyInstrumentSize => MTAB_LEN;

        public override int MaxPeriods => 4;

        public override int MaxBidAsk => 4;

        public override int MaxBidAskDelta => MAX_BID_ASK_DELTA;

        public override int MaxDivs => 1;

        public override int MaxForwards => 7;

        public override int MaxSesHighLows => 2;

        /// <summary>
        /// The ring size is fixed at 14 and cannot be set.
        /// </summary>
        public override int TickBufLen
        {
            get => TICKBUFLEN;
            set => throw new NotImplementedException();
        }

        public override int ServerInum
        {
            get => inum;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The symbol is decoded from SYMBOL_OFFSET on first read and then cached. It is never
        /// refreshed, because nothing in this class writes the symbol.
        /// </summary>
        internal override string Symbol
        {
            get
            {
                if (mySymbol == null) mySymbol = BytePacker.unpackString(myRawData, SYMBOL_OFFSET);

                return mySymbol;
            }
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The description starts one byte after the end of the symbol, so it depends on Symbol
        /// being decoded first.
        /// </summary>
        internal override string Description
        {
            get
            {
                if (myDescription == null)
                    myDescription = BytePacker.unpackString(myRawData, SYMBOL_OFFSET + Symbol.Length + 1);

                return myDescription;
            }
            // Writes value.Length + 1 bytes after the symbol but leaves myDescription as it is. A
            // getter that has already run keeps returning its earlier string.
            set => BytePacker.writeString(myRawData, value, SYMBOL_OFFSET + Symbol.Length + 1, value.Length + 1);
        }

        public override bool IsFlex
        {
            get => isFlex;
            set => isFlex = value;
        }

        public override int ExchNum
        {
            get => BytePacker.unpack2ByteNum(myRawData, EXCHANGE_OFFSET);
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The setter for ExchNum throws. Changes go through SetExchNum, which writes the two bytes
        /// directly.
        /// </summary>
        internal override void SetExchNum(int value)
        {
            BytePacker.pack2ByteNum(myRawData, EXCHANGE_OFFSET, value);
        }

        public override InstrumentType InstType
        {
            get => InstrumentType.getInstrument(BytePacker.unpack2ByteNum(myRawData, TYPE_OFFSET));
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The record has no dollar value. The getter returns 0 and SetDollars discards its
        /// argument.
        /// </summary>
        public override float Dollars
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override void SetDollars(float value)
        {
        }

        public override int Volatility
        {
            get => BytePacker.unpack2ByteNum(myRawData, VLTY_OFFSET);
            set => throw new NotImplementedException();
        }

        internal override void SetVolatility(int value)
        {
            BytePacker.pack2ByteNum(myRawData, VLTY_OFFSET, value);
        }

        /// <summary>
        /// Tests the top bit of the two bytes at 52, which Volatility and TradeFlags share. The
        /// TradeFlags setter always sets this bit, so any write to TradeFlags turns on the
        /// extension2 averages and ATO volume.
        /// </summary>
        private bool hasMTABExtension2()
        {
            return
                (BytePacker.unpack2ByteNum(myRawData, VLTY_OFFSET) &
                 0x8000) ==
                0x8000;
        }

        /// <summary>
        /// Flags are returned only when the 0x8000 marker is present, masked with
        /// MAX_BID_ASK_DELTA. The setter masks the value the same way and adds the marker.
        /// </summary>
        public override int TradeFlags
        {
            get
            {
                var ext = BytePacker.unpack2ByteNum(myRawData, TRADE_FLAGS_OFFSET);
                return (ext & 0x8000) == 0x8000 ? ext & MAX_BID_ASK_DELTA : 0;
            }
            set => BytePacker.pack2ByteNum(myRawData, TRADE_FLAGS_OFFSET, (value & MAX_BID_ASK_DELTA) | 0x8000);
        }

        public override InstEnums.TradeRules TradeRules
        {
            get => (InstEnums.TradeRules)BytePacker.unpack2ByteNum(myRawData, TRULE_OFFSET);
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The low five bits of scale_mask give the scale. The higher bits are separate flags read
        /// by Delayed, CashSettlement, UserExpire, TSAdjust, Shift, Base100 and the rest below.
        /// </summary>
        public override InstEnums.ScaleFactors Scale
        {
            get => (InstEnums.ScaleFactors)(scale_mask & 0x1F);
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Replaces only the five scale bits and writes scale_mask back to the record, so the
        /// cached copy and the bytes agree.
        /// </summary>
        internal override void SetScale(InstEnums.ScaleFactors value)
        {
            scale_mask &= ~(0x1F);
            scale_mask |= ((int)value & 0x1F);
            BytePacker.pack2ByteNum(myRawData, SCALE_OFFSET, scale_mask);
        }

        public override bool Delayed
        {
            get => (scale_mask & 0x20) != 0;
            set => throw new NotImplementedException();
        }

        public override bool CashSettlement
        {
            get => (scale_mask & 0x40) != 0;
            set => throw new NotImplementedException();
        }

        public override bool UserExpire
        {
            get => (scale_mask & 0x80) != 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Bits selected by TSADJUST_MASK, shifted down by 8.
        /// </summary>
        public override int TSAdjust
        {
            get => (scale_mask & TSADJUST_MASK) >> 8;
            set => throw new NotImplementedException();
        }

        public override bool Shift
        {
            get => (scale_mask & 0x400) != 0;
            set => throw new NotImplementedException();
        }

        public override bool Base100
        {
            get => (scale_mask & 0x800) != 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Same cache-then-write pattern as SetScale, for bit 0x800.
        /// </summary>
        internal override void SetBase100(bool value)
        {
            scale_mask &= ~(0x800);
            if (value)
                scale_mask |= 0x800;
            BytePacker.pack2ByteNum(myRawData, SCALE_OFFSET, scale_mask);
        }

        public override bool Half64ths
        {
            get => (scale_mask & 0x1000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool InInfoFile
        {
            get => (scale_mask & 0x2000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool YesterdaysVol
        {
            get => (scale_mask & 0x4000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool YesterdaysOI
        {
            get => (scale_mask & 0x8000) != 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// One-byte fields read straight from the record.
        /// </summary>
        public override int HolidayID
        {
            get => myRawData[HOL_ID_OFFSET];
            set => throw new NotImplementedException();
        }

        public override int Usage
        {
            get => myRawData[USAGE_OFFSET];
            set => throw new NotImplementedException();
        }

        public override int CurrencyType
        {
            get => myRawData[CURTYPE_OFFSET];
            set => throw new NotImplementedException();
        }

        internal override void SetCurrencyType(int value)
        {
            myRawData[CURTYPE_OFFSET] = (byte)value;
        }

        /// <summary>
        /// Stamped from the shared counter at the end of each applied event or date change.
        /// </summary>
        public override int Tickstamp
        {
            get => BytePacker.unpack4ByteNum(myRawData, TICKSTAMP_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, TICKSTAMP_OFFSET, value);
        }

        /// <summary>
        /// Two-byte counter bumped on each applied event, date change and rollover.
        /// </summary>
        public override int Cycle
        {
            get => BytePacker.unpack2ByteNum(myRawData, CYCLE_OFFSET);
            set => BytePacker.pack2ByteNum(myRawData, CYCLE_OFFSET, value);
        }

        /// <summary>
        /// Stored as days since 1900. packUpDOC writes the raw day count used by AS_chksum and the
        /// UpDOC flex field.
        /// </summary>
        public override DateTime UpDOC
        {
            get => AspenDate.daysSince1900Factory(BytePacker.unpack2ByteNum(myRawData, UPDOC_OFFSET));
            set => throw new NotImplementedException();
        }

        private int RawDOC => BytePacker.unpack2ByteNum(myRawData, UPDOC_OFFSET);

        private void packUpDOC(int value)
        {
            BytePacker.pack2ByteNum(myRawData, UPDOC_OFFSET, value);
        }

        /// <summary>
        /// Prices are raw four-byte scaled ints. Scale and ScaleFactor describe how to read them.
        /// </summary>
        public override int Last
        {
            get => BytePacker.unpack4ByteNum(myRawData, LAST_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, LAST_OFFSET, value);
        }

        public override int Trade
        {
            get => BytePacker.unpack4ByteNum(myRawData, TRADE_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, TRADE_OFFSET, value);
        }

        public override int Bid
        {
            get => BytePacker.unpack4ByteNum(myRawData, BID_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, BID_OFFSET, value);
        }

        public override int Ask
        {
            get => BytePacker.unpack4ByteNum(myRawData, ASK_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, ASK_OFFSET, value);
        }

        public override int High
        {
            get => BytePacker.unpack4ByteNum(myRawData, HIGH_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, HIGH_OFFSET, value);
        }

        public override int Low
        {
            get => BytePacker.unpack4ByteNum(myRawData, LOW_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, LOW_OFFSET, value);
        }

        public override int Prev
        {
            get => BytePacker.unpack4ByteNum(myRawData, PREV_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, PREV_OFFSET, value);
        }

        public override int Net
        {
            get => BytePacker.unpack4ByteNum(myRawData, NET_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, NET_OFFSET, value);
        }

        public override int Open
        {
            get => BytePacker.unpack4ByteNum(myRawData, OPEN_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, OPEN_OFFSET, value);
        }

        /// <summary>
        /// This base record reports no VWAP. setVWAPExt only stores the decimals byte.
        /// </summary>
        public override int VWAP => 0;

        public override void setVWAPExt(sbyte ext)
        {
            myRawData[AVGPRICE_EXT_OFFSET] = (byte)ext;
        }

        /// <summary>
        /// Stored as minutes since 1900. LastTimeRaw returns the same int without conversion, and
        /// update_bars and update_ticks compare and store it.
        /// </summary>
        public override DateTime LastTime
        {
            get => AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myRawData, LAST_TIME_OFFSET));
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Stored values at or below -2147483640 come back as NoNumLong. The setter casts to int,
        /// so longs outside the int range wrap.
        /// </summary>
        public override long Value
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, VALUE_OFFSET);
                return val > -2147483640 ? val : InstrumentData.NoNumLong;
            }
            set => BytePacker.pack4ByteNum(myRawData, VALUE_OFFSET, (int)value);
        }

        private int LastTimeRaw => BytePacker.unpack4ByteNum(myRawData, LAST_TIME_OFFSET);

        private void packLastTime(int value)
        {
            BytePacker.pack4ByteNum(myRawData, LAST_TIME_OFFSET, value);
        }

        /// <summary>
        /// The byte at MF_OFFSET. It holds the round-up bits and MTAB_V4EXT, the switch that
        /// hasMTABExtensionSupport reads.
        /// </summary>
        protected byte Mflag
        {
            get => myRawData[MF_OFFSET];
            set => myRawData[MF_OFFSET] = value;
        }

        public override byte SubExchange => myRawData[SUB_EXCHANGE_OFFSET];

        /// <summary>
        /// Low five bits of scale_factor give the factor. The bits above are flags read by MultDiv,
        /// Volume1, SpansWE, OptHasYearCode, EquityMonthCodes, FeedSetOCA and Stale.
        /// </summary>
        public override int ScaleFactor
        {
            get => scale_factor & 0x1F;
            set => throw new NotImplementedException();
        }

        public override bool MultDiv
        {
            get => (scale_factor & 0x20) != 0;
            set => throw new NotImplementedException();
        }

        public override bool Volume1
        {
            get => (scale_factor & 0x40) != 0;
            set => throw new NotImplementedException();
        }

        public override bool SpansWE
        {
            get => (scale_factor & 0x80) != 0;
            set => throw new NotImplementedException();
        }

        public override bool OptHasYearCode
        {
            get => (scale_factor & 0x100) != 0;
            set => throw new NotImplementedException();
        }

        public override bool EquityMonthCodes
        {
            get => (scale_factor & 0x200) != 0;
            set => throw new NotImplementedException();
        }

        public override bool FeedSetOCA
        {
            get => (scale_factor & 0x400) != 0;
            set => throw new NotImplementedException();
        }

        public override bool Stale
        {
            get => (scale_factor & 0x800) != 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// A NoNumLong size passes through unchanged. Any other long is cast to int first.
        /// </summary>
        public long CalculateActualVolume(long size, bool isRoundUp)
        {
            if (size == InstrumentData.NoNumLong) return InstrumentData.NoNumLong;

            return CalculateActualVolume((int)size, isRoundUp);
        }

        /// <summary>
        /// Turns a lot count into units when IsVolumeInLot is true. Type 2 multiplies by 100 and
        /// type 6 by 1000, and a rounded-up count takes off half a lot. For example, 7 lots of type
        /// 2 give 700, or 650 when marked as rounded up. Other types, and counts when IsVolumeInLot
        /// is false, come back unchanged.
        /// </summary>
        public long CalculateActualVolume(int size, bool isRoundUp)
        {
            // Values at or below -2147483640 count as absent and give NoNumLong.
            if (size <= -2147483640) return InstrumentData.NoNumLong;

            if (IsVolumeInLot)
            {
                long vol = size;
                int type = InstType.Type & 0x1F;
                if (type == 2)
                {
                    vol *= 100;
                    if (!isRoundUp) return vol;
                    return vol - 50;
                }

                if (type == 6)
                {
                    vol *= 1000;
                    if (!isRoundUp) return vol;
                    return vol - 500;
                }
            }

            return size;
        }

        /// <summary>
        /// Rebuilds the marked form of the volume from the separate Mflag bit. sumRoundUpSize and
        /// the other *Raw users need the mark in the value itself.
        /// </summary>
        public int VolumeRaw
        {
            get
            {
                if ((Mflag & VOLUME_ROUND_UP) == 0)
                    return LotVolume;
                return markRoundUpSize(LotVolume);
            }
        }

        public override long Volume
        {
            get { return CalculateActualVolume(LotVolume, (Mflag & VOLUME_ROUND_UP) != 0); }
            set { } // NOOP
        }

        public int TVolRaw
        {
            get
            {
                if ((Mflag & PROJVOL_ROUND_UP) == 0)
                    return (int)TVol;
                return markRoundUpSize((int)TVol);
            }
        }

        /// <summary>
        /// Unlike TVol, this reads through LotProjVolume, which maps non-positive values to NoNum.
        /// </summary>
        public override long ProjectedVol
        {
            get { return CalculateActualVolume(LotProjVolume, (Mflag & PROJVOL_ROUND_UP) != 0); }
            set { } // NOOP
        }

        public int DnTickRaw
        {
            get
            {
                if ((Mflag & DNTICK_ROUND_UP) == 0)
                    return LotDnTick;
                return markRoundUpSize(LotDnTick);
            }
        }

        public override long DnTick
        {
            get { return CalculateActualVolume(LotDnTick, (Mflag & DNTICK_ROUND_UP) != 0); }
            set { } // NOOP
        }

        public int UpTickRaw
        {
            get
            {
                if ((Mflag & UPTICK_ROUND_UP) == 0)
                    return LotUpTick;
                return markRoundUpSize(LotUpTick);
            }
        }

        public override long UpTick
        {
            get { return CalculateActualVolume(LotUpTick, (Mflag & UPTICK_ROUND_UP) != 0); }
            set { } // NOOP
        }

        /// <summary>
        /// High52 doubles as the buy volume, so its round-up mark uses the BUYVOL bit.
        /// </summary>
        public int High52Raw
        {
            get
            {
                if ((Mflag & BUYVOL_ROUND_UP) == 0)
                    return High52;
                return markRoundUpSize(High52);
            }
        }

        /// <summary>
        /// When High52 holds a value, the buy volume is that value divided by the scale's
        /// Denominator1. For example, 5000 with a denominator of 100 gives 50. When High52 is
        /// absent, the buy volume is 0 if any volume exists and NoNum if not.
        /// </summary>
        public override int LotBuyVolume
        {
            get
            {
                if (High52 <= -2147483640)
                    return LotVolume > 0 ? 0 : InstrumentData.NoNum;
                return High52 / ((int)AspenScale.scaleFactory(Scale).Denominator1);
            }
        }

        public override long BuyVol
        {
            get { return CalculateActualVolume(LotBuyVolume, (Mflag & BUYVOL_ROUND_UP) != 0); }
            set { } // NOOP

        }
        /// <summary>
        /// Warrant and option analytics do not exist in this record. Each member returns a fixed
        /// empty value.
        /// </summary>
        public override bool IsDW => false;

        public override bool IsWarrant => false;

        public override string PutCallType => "";

        public override bool IsExtensionSymbol => false;

        public override bool HasExtensionSymbol => false;

        public override string ActualSymbol => null;

        public override int Intrinsic => InstrumentData.NoNum;

        public override string Moneyness => "";

        public override int PctMoneyness => InstrumentData.NoNum;

        public override int AllInPremium => InstrumentData.NoNum;

        public override int EffectiveGearing => InstrumentData.NoNum;

        public override int Gearing => InstrumentData.NoNum;

        public override int ExtDelta => InstrumentData.NoNum;

        public override int Sensitivity => InstrumentData.NoNum;

        public override int ImpliedVolatility => InstrumentData.NoNum;

        public override int TimeDecay => InstrumentData.NoNum;

        /// <summary>
        /// Stored values of 0 or less read as NoNum, so a zeroed volume reports as absent.
        /// </summary>
        public override int LotVolume
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, VOLUME_OFFSET);
                return val > 0 ? val : InstrumentData.NoNum;
            }
            set
            {
                // In extension mode a value carrying the round-up mark sets VOLUME_ROUND_UP and is
                // stored without the mark. Any other value clears the bit. Without extension
                // support, the value, including any top bit, is stored as is.
                if (hasMTABExtensionSupport())
                {
                    if (value != InstrumentData.NoNum && (value & INTSIZE_ROUND_UP) != 0)
                    {
                        Mflag |= VOLUME_ROUND_UP;
                        value &= INTSIZE_MASK;
                    }
                    else
                    {
                        Mflag = (byte)(Mflag & ~VOLUME_ROUND_UP);
                    }
                }

                BytePacker.pack4ByteNum(myRawData, VOLUME_OFFSET, value);
            }
        }

        /// <summary>
        /// The same bytes as TVol, but values of 0 or less read as NoNum, while TVol only treats
        /// values at or below -2147483640 as absent.
        /// </summary>
        public override int LotProjVolume
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, TVOL_OFFSET);
                return val > 0 ? val : InstrumentData.NoNum;
            }
        }

        public override long TVol
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, TVOL_OFFSET);
                return val > -2147483640 ? val : InstrumentData.NoNumLong;
            }
            // Same round-up handling as LotVolume, using PROJVOL_ROUND_UP, and the value is cast
            // to int before it is stored.
            set
            {
                if (hasMTABExtensionSupport())
                {
                    if (value != InstrumentData.NoNum && (value & INTSIZE_ROUND_UP) != 0)
                    {
                        Mflag |= PROJVOL_ROUND_UP;
                        value &= INTSIZE_MASK;
                    }
                    else
                    {
                        Mflag = (byte)(Mflag & ~PROJVOL_ROUND_UP);
                    }
                }

                BytePacker.pack4ByteNum(myRawData, TVOL_OFFSET, (int)value);
            }
        }

        /// <summary>
        /// Non-positive values read as 0 while any volume exists and as NoNum otherwise, so a day
        /// with trades but no down-ticks reports 0 instead of absent.
        /// </summary>
        public override int LotDnTick
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, DNTICK_OFFSET);
                return val > 0 ? val : (LotVolume > 0 ? 0 : InstrumentData.NoNum);
            }
            set
            {
                if (hasMTABExtensionSupport())
                {
                    if (value != InstrumentData.NoNum && (value & INTSIZE_ROUND_UP) != 0)
                    {
                        Mflag |= DNTICK_ROUND_UP;
                        value &= INTSIZE_MASK;
                    }
                    else
                    {
                        Mflag = (byte)(Mflag & ~DNTICK_ROUND_UP);
                    }
                }

                BytePacker.pack4ByteNum(myRawData, DNTICK_OFFSET, value);
            }
        }

        /// <summary>
        /// Same reading rule and round-up handling as LotDnTick, with UPTICK_ROUND_UP.
        /// </summary>
        public override int LotUpTick
        {
            get
            {
                int val = BytePacker.unpack4ByteNum(myRawData, UPTICK_OFFSET);
                return val > 0 ? val : (LotVolume > 0 ? 0 : InstrumentData.NoNum);
            }
            set
            {
                if (hasMTABExtensionSupport())
                {
                    if (value != InstrumentData.NoNum && (value & INTSIZE_ROUND_UP) != 0)
                    {
                        Mflag |= UPTICK_ROUND_UP;
                        value &= INTSIZE_MASK;
                    }
                    else
                    {
                        Mflag = (byte)(Mflag & ~UPTICK_ROUND_UP);
                    }
                }

                BytePacker.pack4ByteNum(myRawData, UPTICK_OFFSET, value);
            }
        }

        /// <summary>
        /// Same bytes as the buy volume. The setter handles the round-up mark with BUYVOL_ROUND_UP
        /// in extension mode, while the MTAB_HIGH52 flex field writes the bytes directly.
        /// </summary>
        public override int High52
        {
            get => BytePacker.unpack4ByteNum(myRawData, HIGH52_OFFSET);
            set
            {
                if (hasMTABExtensionSupport())
                {
                    if (value != InstrumentData.NoNum && (value & INTSIZE_ROUND_UP) != 0)
                    {
                        Mflag |= BUYVOL_ROUND_UP;
                        value &= INTSIZE_MASK;
                    }
                    else
                    {
                        Mflag = (byte)(Mflag & ~BUYVOL_ROUND_UP);
                    }
                }

                BytePacker.pack4ByteNum(myRawData, HIGH52_OFFSET, value);
            }
        }

        public override int Low52
        {
            get => BytePacker.unpack4ByteNum(myRawData, LOW52_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, LOW52_OFFSET, value);
        }

        /// <summary>
        /// Another name for High52. Reading and writing it goes through the same bytes and round-up
        /// handling.
        /// </summary>
        public override int MidPrice
        {
            get => High52;
            set => High52 = value;
        }

        /// <summary>
        /// Another name for the four bytes at VALUE_OFFSET, without the absent-value check that
        /// Value applies.
        /// </summary>
        public override int Adjust
        {
            get => BytePacker.unpack4ByteNum(myRawData, VALUE_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, VALUE_OFFSET, value);
        }

        /// <summary>
        /// Decodes the six bar ints once and caches the object. update_bars changes that object and
        /// then assigns it back, so the setter is the only place the bytes change.
        /// </summary>
        public override BarBuffer CBar
        {
            get
            {
                if (cached_CBar == null)
                    cached_CBar = new BarBuffer(BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET),
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 4),
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 8),
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 12),
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 16),
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 20));
                return cached_CBar;
            }
            set
            {
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET, value.Low);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 4, value.Open);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 8, value.High);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 12, value.Close);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 16, (int)value.Ticks);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 20, value.Time);
                // Clearing the cache after the write keeps the getter from returning a decoded
                // object that no longer matches the bytes.
                cached_CBar = null;
            }
        }

        /// <summary>
        /// Average buy price, available only when hasMTABExtension2 is true. It divides the 48-bit
        /// buy value by the buy volume minus any ATO volume. Type 2 first multiplies the value by
        /// the scale's Denominator1. The result is rounded half away from zero, so 1050 / 100 gives
        /// 10.5 and becomes 11.
        /// </summary>
        public override int AvgBuy // Average Buy Price
        {
            get
            {
                if (!hasMTABExtension2())
                    return InstrumentData.NoNum;

                // First, calculate total buy value.
                decimal value = (decimal)((long)BytePacker.unpack2ByteNum(myRawData, LegacyInstrument.BUY_VALUE_HI_OFFSET)
                    << 32);
                // The low four bytes are read as unsigned, so a set top bit adds 2^31 instead of
                // going negative.
                value += (uint)BytePacker.unpack4ByteNum(myRawData, LegacyInstrument.BUY_VALUE_OFFSET);
                // Second, calculate total buy volume.
                long volume =
                    BuyVol -
                    (ATOVolume == InstrumentData.NoNumLong
                        ? 0
                        : ATOVolume);
                // Third, if no value or volume, return NoNum. Otherwise, calculate and return proper value.
                if (value == 140737488355330m || volume == InstrumentData.NoNumLong || volume == 0)
                {
                    // No average when the value equals the fixed constant in the check, or when
                    // the volume is absent or zero. The zero check also guards the division.
                    return InstrumentData.NoNum;
                }

                decimal avgBuy = Math.Round(
                    (InstType.Type & 31) == 2
                        ? value * AspenScale.scaleFactory(Scale).Denominator1 / volume
                        : value / volume, MidpointRounding.AwayFromZero);

                // Averages outside the range from NoNum to int.MaxValue return NoNum instead of
                // throwing in Convert.ToInt32.
                return avgBuy >= InstrumentData.NoNum && avgBuy <= int.MaxValue
                    ? Convert.ToInt32(avgBuy)
                    : InstrumentData.NoNum;
            }
        }

        /// <summary>
        /// Same calculation as AvgBuy with the sell value and SellVol. No ATO volume is taken off
        /// here.
        /// </summary>
        public override int AvgSell
        {
            get
            {
                if (!hasMTABExtension2())
                    return InstrumentData.NoNum;

                // First, calculate total sell value.
                decimal value =
                    (decimal)((long)BytePacker.unpack2ByteNum(myRawData, LegacyInstrument.SELL_VALUE_HI_OFFSET) << 32);
                value += (uint)BytePacker.unpack4ByteNum(myRawData, LegacyInstrument.SELL_VALUE_OFFSET);
                // Second, calculate total sell volume.
                long volume = SellVol;
                // Third, if no value or volume, return NoNum. Otherwise, calculate and return proper value.
                if (value == 140737488355330m || volume == InstrumentData.NoNumLong || volume == 0)
                {
                    return InstrumentData.NoNum;
                }

                decimal avgSell = Math.Round(
                    (InstType.Type & 31) == 2
                        ? value * AspenScale.scaleFactory(Scale).Denominator1 / volume
                        : value / volume, MidpointRounding.AwayFromZero);

                return avgSell >= InstrumentData.NoNum && avgSell <= int.MaxValue
                    ? Convert.ToInt32(avgSell)
                    : InstrumentData.NoNum;
            }
        }

        /// <summary>
        /// Shares offset 48 with DOLLARS, so it occupies bytes 48–51. The top bit is the round-up
        /// mark used by ATOVolume.
        /// </summary>
        protected int ATOVolumeRaw
        {
            get => BytePacker.unpack4ByteNum(myRawData, ATO_VOLUME_OFFSET);
            set => BytePacker.pack4ByteNum(myRawData, ATO_VOLUME_OFFSET, value);
        }

        /// <summary>
        /// Reported only for stock and future records with extension2. The top bit is masked off,
        /// and non-positive values read as 0 when volume exists and as NoNum otherwise.
        /// </summary>
        public override int LotATOVolume
        {
            get
            {
                if (!hasMTABExtension2() || !(this is LegacyStock || this is LegacyFuture)) return InstrumentData.NoNum;
                int val = ATOVolumeRaw & int.MaxValue;
                return val > 0 ? val : (LotVolume > 0 ? 0 : InstrumentData.NoNum);
            }
        }

        public override long ATOVolume
        {
            get { return CalculateActualVolume(LotATOVolume, (ATOVolumeRaw & 0x80000000) != 0); }
        }

        /// <summary>
        /// The HOLD_* offsets share bytes with the buy/sell values and NEW_LAST_SIZE. These
        /// properties return fixed values and ignore writes, so nothing here touches those bytes
        /// through the hold names.
        /// </summary>
        public override int HoldPrice
        {
            get => InstrumentData.NoNum;
            set { }
        }

        public override int HoldLast
        {
            get => InstrumentData.NoNum;
            set { }
        }

        public override DateTime HoldTime
        {
            get => DateTime.MinValue;
            set { }
        }

        public override int HoldSize
        {
            get => InstrumentData.NoNum;
            set { }
        }

        public override AspenBate HoldBate
        {
            get => new AspenBate(0);
            set { }
        }

        public override int AvgDelta
        {
            get => InstrumentData.NoNum;
            set { }
        }

        /// <summary>
        /// Zeroes the bate, so the next event starts without carried high/low, direction or
        /// exchange bits.
        /// </summary>
        private void ClearBate()
        {
            BytePacker.pack2ByteNum(myRawData, BATE_OFFSET, 0);
        }

        /// <summary>
        /// A new AspenBate is decoded on every read. Changing the returned object does not change
        /// the record; only assigning Bate does.
        /// </summary>
        public override AspenBate Bate
        {
            get => new AspenBate(BytePacker.unpack2ByteNum(myRawData, BATE_OFFSET));
            set => BytePacker.pack2ByteNum(myRawData, BATE_OFFSET, value.PackedBate);
        }

        /// <summary>
        /// The round-up mark is taken from the raw four-byte value, where it stays, unlike the
        /// volume totals that keep it in Mflag.
        /// </summary>
        public override long LastSize
        {
            get
            {
                bool roundUp = (LastSizeRaw & INTSIZE_ROUND_UP) != 0;
                return CalculateActualVolume(LotLastSize, roundUp);
            }
            set { } // NOOP
        }

        /// <summary>
        /// A raw 0 reads as NoNum. In extension mode the mark is removed from the four-byte value.
        /// Otherwise the two-byte value is decoded with sizeCheck.
        /// </summary>
        public override int LotLastSize
        {
            get
            {
                if (LastSizeRaw == 0)
                    return InstrumentData.NoNum;

                if (hasMTABExtensionSupport())
                    return clearRoundUpSize(LastSizeRaw);

                return InstrumentData.sizeCheck(LastSizeRaw);
            }
            // The value is stored unchanged in whichever field the current Mflag selects, so a
            // marked value keeps its mark in the bytes.
            set
            {
                if (hasMTABExtensionSupport())
                {
                    BytePacker.pack4ByteNum(myRawData, NEW_LAST_SIZE_OFFSET, value);
                }
                else
                {
                    BytePacker.pack2ByteNum(myRawData, LAST_SIZE_OFFSET, value);
                }
            }
        }

        public override long TradeSize
        {
            get
            {
                bool roundUp = (TradeSizeRaw & INTSIZE_ROUND_UP) != 0;
                return CalculateActualVolume(LotTradeSize, roundUp);
            }
            set { } // NOOP
        }

        /// <summary>
        /// Which field is read depends on the MTAB_V4EXT bit at the time of the call. Changing
        /// Mflag switches all size properties to other bytes.
        /// </summary>
        private int LastSizeRaw
        {
            get
            {
                if (hasMTABExtensionSupport())
                    return BytePacker.unpack4ByteNum(myRawData, NEW_LAST_SIZE_OFFSET);
                return BytePacker.unpack2ByteNum(myRawData, LAST_SIZE_OFFSET);
            }
        }

        public int TradeSizeRaw
        {
            get
            {
                if (hasMTABExtensionSupport())
                    return BytePacker.unpack4ByteNum(myRawData, NEW_TRADE_SIZE_OFFSET);
                return BytePacker.unpack2ByteNum(myRawData, TRADE_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Same storage and decoding rules as LotLastSize, using the trade-size fields.
        /// </summary>
        public override int LotTradeSize
        {
            get
            {
                if (TradeSizeRaw == 0)
                    return InstrumentData.NoNum;

                if (hasMTABExtensionSupport())
                    return clearRoundUpSize(TradeSizeRaw);

                return InstrumentData.sizeCheck(TradeSizeRaw);
            }
            set
            {
                if (hasMTABExtensionSupport())
                {
                    BytePacker.pack4ByteNum(myRawData, NEW_TRADE_SIZE_OFFSET, value);
                }
                else
                {
                    BytePacker.pack2ByteNum(myRawData, TRADE_SIZE_OFFSET, value);
                }
            }
        }

        public override long BidSize
        {
            get
            {
                bool roundUp = (BidSizeRaw & INTSIZE_ROUND_UP) != 0;
                return CalculateActualVolume(LotBidSize, roundUp);
            }
            set { } // NOOP
        }

        public int BidSizeRaw
        {
            get
            {
                if (hasMTABExtensionSupport())
                    return BytePacker.unpack4ByteNum(myRawData, NEW_BID_SIZE_OFFSET);
                return BytePacker.unpack2ByteNum(myRawData, BID_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Same rules as LotLastSize for the bid size. The values rbid and do_last_put_con store
        /// are read back through this property.
        /// </summary>
        public override int LotBidSize
        {
            get
            {
                if (BidSizeRaw == 0)
                    return InstrumentData.NoNum;

                if (hasMTABExtensionSupport())
                    return clearRoundUpSize(BidSizeRaw);

                return InstrumentData.sizeCheck(BidSizeRaw);
            }
            set
            {
                if (hasMTABExtensionSupport())
                {
                    BytePacker.pack4ByteNum(myRawData, NEW_BID_SIZE_OFFSET, value);
                }
                else
                {
                    BytePacker.pack2ByteNum(myRawData, BID_SIZE_OFFSET, value);
                }
            }
        }

        public override long AskSize
        {
            get
            {
                bool roundUp = (AskSizeRaw & INTSIZE_ROUND_UP) != 0;
                return CalculateActualVolume(LotAskSize, roundUp);
            }
            set { } // NOOP
        }

        public int AskSizeRaw
        {
            get
            {
                if (hasMTABExtensionSupport())
                    return BytePacker.unpack4ByteNum(myRawData, NEW_ASK_SIZE_OFFSET);
                return BytePacker.unpack2ByteNum(myRawData, ASK_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Same rules for the ask size, at NEW_ASK_SIZE_OFFSET or ASK_SIZE_OFFSET.
        /// </summary>
        public override int LotAskSize
        {
            get
            {
                if (AskSizeRaw == 0)
                    return InstrumentData.NoNum;

                if (hasMTABExtensionSupport())
                    return clearRoundUpSize(AskSizeRaw);

                return InstrumentData.sizeCheck(AskSizeRaw);
            }
            set
            {
                if (hasMTABExtensionSupport())
                {
                    BytePacker.pack4ByteNum(myRawData, NEW_ASK_SIZE_OFFSET, value);
                }
                else
                {
                    BytePacker.pack2ByteNum(myRawData, ASK_SIZE_OFFSET, value);
                }
            }
        }

        /// <summary>
        /// Minutes past midnight, stored in two bytes. DAY is the value used for a cleared side.
        /// </summary>
        public override int TradeTOD
        {
            get => BytePacker.unpack2ByteNum(myRawData, TRADE_TOD_OFFSET);
            set => BytePacker.pack2ByteNum(myRawData, TRADE_TOD_OFFSET, value);
        }

        public override int BidTOD
        {
            get => BytePacker.unpack2ByteNum(myRawData, BID_TOD_OFFSET);
            set => BytePacker.pack2ByteNum(myRawData, BID_TOD_OFFSET, value);
        }

        public override int AskTOD
        {
            get => BytePacker.unpack2ByteNum(myRawData, ASK_TOD_OFFSET);
            set => BytePacker.pack2ByteNum(myRawData, ASK_TOD_OFFSET, value);
        }

        /// <summary>
        /// Only the low five bits of the byte hold the count. The setter keeps the upper three
        /// bits, and a value of 32 or more wraps within five bits.
        /// </summary>
        public override int TickCnt
        {
            get => myRawData[TICKCNT_OFFSET] & 0x1F;
            set => myRawData[TICKCNT_OFFSET] = (byte)((myRawData[TICKCNT_OFFSET] & ~(0x1F)) | (value & 0x1F));
        }

        public override int LastExch
        {
            get => myRawData[LAST_EXCH_OFFSET];
            set => myRawData[LAST_EXCH_OFFSET] = (byte)value;
        }

        public override int TradeExch
        {
            get => myRawData[TRADE_EXCH_OFFSET];
            set => myRawData[TRADE_EXCH_OFFSET] = (byte)value;
        }

        public override int BidExch
        {
            get => myRawData[BID_EXCH_OFFSET];
            set => myRawData[BID_EXCH_OFFSET] = (byte)value;
        }

        public override int AskExch
        {
            get => myRawData[ASK_EXCH_OFFSET];
            set => myRawData[ASK_EXCH_OFFSET] = (byte)value;
        }

        public override int Condition
        {
            get => myRawData[CONDITION_OFFSET];
            set => myRawData[CONDITION_OFFSET] = (byte)value;
        }

        /// <summary>
        /// Writes the cached xlists back into the record. Setters that skip this call change only
        /// the cached copy until a later flush.
        /// </summary>
        private void flushXlistsField()
        {
            BytePacker.pack2ByteNum(myRawData, XLISTS_OFFSET, xlists);
        }

        /// <summary>
        /// The low three bits. The setter replaces just those bits and flushes.
        /// </summary>
        public override int XLists
        {
            get => xlists & 0x0007;
            set
            {
                xlists &= ~(0x0007);
                xlists |= ((int)value & 0x0007);
                flushXlistsField();
            }
        }

        /// <summary>
        /// Changes only the cached xlists. The record bytes get the bit with the next flush from
        /// another setter.
        /// </summary>
        public override bool CheckTics
        {
            get => (xlists & 0x0008) != 0;
            set
            {
                xlists &= ~(0x0008);
                if (value)
                    xlists |= 0x0008;
            }
        }

        /// <summary>
        /// new_day sets this bit, and the setter writes it back right away.
        /// </summary>
        public override bool NewDay
        {
            get => (xlists & 0x0010) != 0;
            set
            {
                xlists &= ~(0x0010);
                if (value)
                    xlists |= 0x0010;

                flushXlistsField();
            }
        }

        public override bool Active
        {
            get => (xlists & 0x0020) != 0;
            set => throw new NotImplementedException();
        }

        public override bool OptUList
        {
            get => (xlists & 0x0040) != 0;
            set => throw new NotImplementedException();
        }

        public override bool VolFlag
        {
            get => (xlists & 0x0080) != 0;
            set => throw new NotImplementedException();
        }

        public override bool NewsAlert
        {
            get => (xlists & 0x0100) != 0;
            set
            {
                xlists &= ~(0x0100);
                if (value)
                    xlists |= 0x0100;

                flushXlistsField();
            }
        }

        /// <summary>
        /// Like CheckTics, this changes only the cache. The flex path uses packHigh52Alert, which
        /// also flushes.
        /// </summary>
        public override bool High52Alert
        {
            get => (xlists & 0x0200) != 0;
            set
            {
                if (value)
                    xlists |= 0x0200;
                else
                    xlists &= ~(0x0200);
            }
        }

        /// <summary>
        /// Any nonzero value sets the alert bit and zero clears it, and the result is written to
        /// the record.
        /// </summary>
        private void packHigh52Alert(int value)
        {
            if (value != 0)
                xlists |= 0x0200;
            else
                xlists &= ~0x0200;

            flushXlistsField();
        }

        public override bool Low52Alert
        {
            get => (xlists & 0x0400) != 0;
            set
            {
                if (value)
                    xlists |= 0x0400;
                else
                    xlists &= ~0x0400;
            }
        }

        /// <summary>
        /// Same as packHigh52Alert for bit 0x400.
        /// </summary>
        private void packLow52Alert(int value)
        {
            if (value != 0)
                xlists |= 0x0400;
            else
                xlists &= ~0x0400;

            flushXlistsField();
        }

        public override bool InBasket
        {
            get => (xlists & 0x0800) != 0;
            set => throw new NotImplementedException();
        }

        public override bool WSInSync
        {
            get => (xlists & 0x1000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool ChkRap
        {
            get => (xlists & 0x2000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool FeedRsvd1
        {
            get => (xlists & 0x4000) != 0;
            set => throw new NotImplementedException();
        }

        public override bool FeedRsvd2
        {
            get => (xlists & 0x8000) != 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Decoded fresh on each read, like Bate. do_last_put_con writes it only for events that
        /// count as trades.
        /// </summary>
        public override AspenBate TradeBate
        {
            get => new AspenBate(BytePacker.unpack2ByteNum(myRawData, TRADE_BATE_OFFSET));
            set => BytePacker.pack2ByteNum(myRawData, TRADE_BATE_OFFSET, value.PackedBate);
        }

        public override int MinTick
        {
            get => BytePacker.unpack2ByteNum(myRawData, MIN_TICK_OFFSET);
            set => throw new NotImplementedException();
        }

        internal override void SetMinTick(int value)
        {
            BytePacker.pack2ByteNum(myRawData, MIN_TICK_OFFSET, value);
        }

        /// <summary>
        /// Decodes one ring slot. Parts of a split trade, marked 0x100, are summed back into one
        /// tick. A marked part in slot 0, or one whose size has the top bit set, returns SKIP_TICK.
        /// Otherwise the slots before it are walked back while price and time match, the size does
        /// not shrink, and the bate matches with 0x800 ignored. Each match adds its size.
        /// </summary>
        protected override TimeAndSalesTick getTick(int indx)
        {
            int offset = TICKA_OFFSET + indx * TICK_SIZE;
            int newPrice = BytePacker.unpack4ByteNum(myRawData, offset);
            int newTime = BytePacker.unpack4ByteNum(myRawData, offset + 4);
            int newTradeSize = BytePacker.unpack2ByteNum(myRawData, offset + 8);
            int newBats = BytePacker.unpack2ByteNum(myRawData, offset + 10);

            if ((newBats & 0x100) != 0)
            {
                if (indx == 0 || (newTradeSize & 0x8000) != 0)
                    return TimeAndSalesTick.SKIP_TICK;

                int lprice;
                int ltime;
                int lsize;
                int lbats;
                int batsMasked = newTradeSize;
                bool match = false;

                do
                {
                    offset -= TICK_SIZE;
                    lprice = BytePacker.unpack4ByteNum(myRawData, offset);
                    ltime = BytePacker.unpack4ByteNum(myRawData, offset + 4);
                    lsize = BytePacker.unpack2ByteNum(myRawData, offset + 8);
                    lbats = BytePacker.unpack2ByteNum(myRawData, offset + 10);

                    // The walk goes one slot back at a time. batsMasked carries the last matched
                    // size so each earlier part must be at least as large.
                    match = newPrice == lprice && newTime == ltime && lsize >= batsMasked &&
                            lbats == (newBats & ~0x800);
                    batsMasked = lsize;

                    if (match)
                        newTradeSize += InstrumentData.sizeCheck(lsize);
                } while (match && indx-- > 0);

                /* Remove the no-sweep flag. */
                newBats &= ~0x100;
            }
            else
            {
                // A plain tick only has its two-byte size decoded with sizeCheck.
                newTradeSize = InstrumentData.sizeCheck(newTradeSize);
            }

            return new TimeAndSalesTick(AspenDate.minsSince1900Factory(newTime), newPrice, newTradeSize,
                new AspenBate(newBats));
        }

        /// <summary>
        /// Moves one 12-byte slot within the record. tick_flush calls it from high index to low so
        /// overlapping moves do not overwrite data.
        /// </summary>
        private void copyTick(int sourceIndx, int destIndx)
        {
            int sourceOffset = TICKA_OFFSET + sourceIndx * TICK_SIZE;
            int destOffset = TICKA_OFFSET + destIndx * TICK_SIZE;
            Array.Copy(myRawData, sourceOffset, myRawData, destOffset, TICK_SIZE);
        }

        /// <summary>
        /// Copies count slots starting at sourceIndx into the start of destArray. tmpBuf holds all
        /// 14 slots, so any count up to the ring size fits.
        /// </summary>
        private void copyTicksTo(int sourceIndx, byte[] destArray, int count)
        {
            int sourceOffset = TICKA_OFFSET + sourceIndx * TICK_SIZE;
            Array.Copy(myRawData, sourceOffset, destArray, 0, count * TICK_SIZE);
        }

        private void copyTicksFrom(byte[] sourceArray, int destIndx, int count)
        {
            int destOffset = TICKA_OFFSET + destIndx * TICK_SIZE;
            Array.Copy(sourceArray, 0, myRawData, destOffset, count * TICK_SIZE);
        }

        /// <summary>
        /// The bate sits in the last two bytes of a slot. filter_previous_settle reads it and
        /// setTickBate writes it.
        /// </summary>
        private AspenBate getTickBate(int indx)
        {
            int offset = TICKA_OFFSET + indx * TICK_SIZE;
            return new AspenBate(BytePacker.unpack2ByteNum(myRawData, offset + 10));
        }

        private void setTickBate(int indx, int bate)
        {

            int offset = TICKA_OFFSET + indx * TICK_SIZE;
            BytePacker.pack2ByteNum(myRawData, offset + 10, bate);
        }

        /// <summary>
        /// Writes a complete 12-byte slot. The size is cast to int and stored in two bytes, so
        /// callers must pass an already reduced size.
        /// </summary>
        private void setFullTick(int indx, int date, int price, long checkedSize, int bate)
        {
            int offset = TICKA_OFFSET + indx * TICK_SIZE;
            BytePacker.pack4ByteNum(myRawData, offset, price);
            BytePacker.pack4ByteNum(myRawData, offset + 4, date);
            BytePacker.pack2ByteNum(myRawData, offset + 8, (int)checkedSize);
            BytePacker.pack2ByteNum(myRawData, offset + 10, bate);
        }

        /// <summary>
        /// Each of the four periods takes 5 bytes: open (2), close (2) and a one-byte zone. The
        /// cached times are cleared first so the next read decodes the new values.
        /// </summary>
        internal override void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ)

        {
            ClearCachedOpenCloseTimes();

            int offset = OPN_CLS_OFFSET + indx * 5;
            BytePacker.pack2ByteNum(myRawData, offset, openTime);
            BytePacker.pack2ByteNum(myRawData, offset + 2, closeTime);
            myRawData[offset + 4] = ((byte)tZ);
        }

        /// <summary>
        /// Open and close are read as signed 16-bit values. A period whose open equals its close
        /// counts as empty, and its zone byte is not read.
        /// </summary>
        protected override OpenCloseTime getOpenCloseTime(int indx)
        {
            int offset = OPN_CLS_OFFSET + indx * 5;
            int openTime = BytePacker.unpack2ByteSigned(myRawData, offset);
            int closeTime = BytePacker.unpack2ByteSigned(myRawData, offset + 2);
            if (openTime == closeTime)
                return OpenCloseTime.Empty;
            int tZ = myRawData[offset + 4];
            return new OpenCloseTime(openTime, closeTime, tZ);
        }

        /// <summary>
        /// Byte 73, the byte just before the union mask, is also the zone byte of the fourth
        /// open/close period.
        /// </summary>
        public override int TradingDOWs => myRawData[UNION_MASK_OFFSET - 1];

        /// <summary>
        /// Stock, dividend, bond and forex fields this record does not carry. They return 0 or
        /// empty values, and the setters either ignore writes or throw.
        /// </summary>
        public override int BidAskBase
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int EPS
        {
            get => 0;
            set { } // NOOP
        }

        public override int DivType
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int MarketCenter
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int BidTickInd
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int TradeSide
        {
            get => 0;
            set => throw new NotImplementedException();
        }


        /// <summary>
        /// No quote depth is stored. Both sides report BidAsk.Empty for any level.
        /// </summary>
        protected override BidAsk getStockBid(int indx)
        {
            return BidAsk.Empty;
        }

        protected override BidAsk getStockAsk(int indx)
        {
            return BidAsk.Empty;
        }

        protected override Dividend getDividend(int indx)
        {
            return new Dividend(0, 0, 0);
        }

        public override float Yield
        {
            get => 0;
            set { } // NOOP
        }

        public override int Status
        {
            get => 0;
            set { } // NOOP
        }

        public override float BYield
        {
            get => 0;
            set { } // NOOP
        }

        public override float AYield
        {
            get => 0;
            set { } // NOOP
        }

        public override float YieldHst
        {
            get => 0;
            set { } // NOOP
        }

        public override float YieldChg
        {
            get => 0;
            set { } // NOOP
        }

        public override int Coupon
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override string Issuer
        {
            get => "";
            set => throw new NotImplementedException();
        }

        public override int Rating
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int Payments
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int Mature
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int CallDate
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override string Bank
        {
            get => "";
            set => throw new NotImplementedException();
        }

        public override int FxDOC
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int FxMod
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int FxPre
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int FxPost
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int TS1Low
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int FwdTerm
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override string ContribID
        {
            get => "";
            set => throw new NotImplementedException();
        }

        protected override int getForward(int indx)
        {
            return 0;
        }

        /// <summary>
        /// Derivative fields read 0 and ignore writes here. new_day and the flex field cases that
        /// write them have no effect on a base record.
        /// </summary>
        public override int Settle
        {
            get => 0;
            set { } // NOOP
        }

        public override long OI
        {
            get => 0;
            set { } // NOOP
        }

        public override int Open2
        {
            get => 0;
            set { } // NOOP
        }

        public override int Close
        {
            get => 0;
            set { } // NOOP
        }

        public override int Close2
        {
            get => 0;
            set { } // NOOP
        }

        public override int TotOI
        {
            get => 0;
            set { } // NOOP
        }

        public override int TotVol
        {
            get => 0;
            set { } // NOOP
        }

        /// <summary>
        /// No expiry is stored. The getter returns DateTime.MinValue, and SetExpire and pack_Expire
        /// do nothing.
        /// </summary>
        public override DateTime Expire
        {
            get => DateTime.MinValue;
            set => throw new NotImplementedException();
        }

        internal override void SetExpire(DateTime value)
        {
        }

        internal override void pack_Expire(int value)
        {
        }


        public override int Ask5Price => 0;

        public override long Ask5Size => 0;

        public override int Bid5Price => 0;

        public override long Bid5Size => 0;

        public override int SesLast
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int SesOpen
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int SesPrev
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int SesTVol
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int SesUpTick
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int SesDnTick
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int Strike
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        internal override void SetStrike(int value)
        {
        }

        public override float OrgStrike
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int UScale
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int TimeFrame
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int StrikeScale
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        internal override void SetStrikeScale(InstEnums.ScaleFactors value)
        {
        }

        public override bool European
        {
            get => false;
            set => throw new NotImplementedException();
        }

        internal override void SetEuropean(bool value)
        {
        }

        public override bool UserStrike
        {
            get => false;
            set => throw new NotImplementedException();
        }

        public override bool TrackingUPrice
        {
            get => false;
            set => throw new NotImplementedException();
        }

        public override int UPriceRecent
        {
            get => 0;
            set { } // NOOP
        }

        public override int UPriceBid
        {
            get => 0;
            set { } // NOOP
        }

        public override int UPriceAsk
        {
            get => 0;
            set { } // NOOP
        }

        public override String USymb
        {
            get => "";
            set => throw new NotImplementedException();
        }

        internal override void SetUSymb(string value)
        {
        }

        public override OBidAsk OBid
        {
            get => new OBidAsk(0, 0, 0);
            set => throw new NotImplementedException();
        }

        public override OBidAsk OAsk
        {
            get => new OBidAsk(0, 0, 0);
            set => throw new NotImplementedException();
        }

        public override SplitInfo SplitInfo1
        {
            get => new SplitInfo(0f, 0f, 0);
            set => throw new NotImplementedException();
        }

        public override SpreadLeg SpreadLeg1
        {
            get => new SpreadLeg(0, 0, 0, 0, 0);
            set => throw new NotImplementedException();
        }

        public override SpreadLeg SpreadLeg2
        {
            get => new SpreadLeg(0, 0, 0, 0, 0);
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Empty depth setters. updateMtabField's per-level cases call these, so depth fields are
        /// dropped for a base record.
        /// </summary>
        protected override void setStockBidAskBase(int value)
        {
        }

        protected override void setStockBidDelta(int indx, int value)
        {
        }

        protected override void setStockAskDelta(int indx, int value)
        {
        }

        protected override void setStockBidSize(int indx, int value)
        {
        }

        protected override void setStockAskSize(int indx, int value)
        {
        }

        protected override void setStockBidTB(int indx, int value)
        {
        }

        protected override void setStockAskTB(int indx, int value)
        {
        }

        /// <summary>
        /// True when Mflag has bit 0x80. Size fields then use their four-byte forms and round-up
        /// marks, and tick and bar sums use sumRoundUpSize.
        /// </summary>
        protected override bool hasMTABExtensionSupport()
        {
            return (Mflag & MTAB_V4EXT) == MTAB_V4EXT;
        }

        /// <summary>
        /// Extended fields the legacy record has no place for. Both reading and writing throw
        /// NotImplementedException, so callers must not touch them on a legacy instrument.
        /// </summary>
        public override int Prev2D
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Prev1W
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Prev1M
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Prev3M
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Prev1Y
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int SSN_Open1
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int SSN_Open2
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int SSN_Open3
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int OpenVol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Price limits are not stored and always read as NoNum.
        /// </summary>
        public override int Ceiling
        {
            get => InstrumentData.NoNum;
            set => throw new NotImplementedException();
        }

        public override int Floor
        {
            get => InstrumentData.NoNum;
            set => throw new NotImplementedException();
        }

        public override long BigLot_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long OddLot_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Main_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Foreign_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Bid_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Ask_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long BigLot_Value
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long OddLot_Value
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Main_Value
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override long Foreign_Value
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Deals
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Main_Deals
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Buy_Deals
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Sell_Deals
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Div
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Div_Date
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override string BigLot_Ext
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override string OddLot_Ext
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Issues_Up
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Issues_Down
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Issues_Unch
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override string Notes
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Call_Date
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Fwd_Term
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Unused_Flds
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Long_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Short_Vol
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Prev_OI
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int UPrice_Recent
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int UPrice_Bid
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int UPrice_Ask
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int U_Scale
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int Timeframe
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override SpreadLeg Leg1
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override SpreadLeg Leg2
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override string Desc
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override bool IsTick
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec1
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec2
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec3
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec4
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec5
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int BidSec6
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec1
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec2
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec3
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec4
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec5
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int AskSec6
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Reads the four bytes at LOW52_OFFSET, so it always equals Low52.
        /// </summary>
        public override int ProjectedPrice
        {
            get => BytePacker.unpack4ByteNum(myRawData, LOW52_OFFSET);
            set => throw new NotImplementedException();
        }

        public override int ExcludeFlags1
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override int ExMonthFlds
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public override int PMonthsFlds
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// Total volume minus buy volume, with an absent buy volume counted as 0. An absent total
        /// volume comes through from Volume unchanged into the subtraction.
        /// </summary>
        public override long SellVol
        {
            get => Volume - (BuyVol == InstrumentData.NoNumLong ? 0 : BuyVol);
            set => throw new NotImplementedException();
        }

        /// <summary>
        /// The getter always returns NoNumLong, but the setter stores the 48-bit value that AvgBuy
        /// reads. The value is split into a four-byte low part and a two-byte high part, and bits
        /// above 48 are lost.
        /// </summary>
        public override long BuyValue
        {
            get => InstrumentData.NoNumLong;
            set
            {
                BytePacker.pack4ByteNum(myRawData, BUY_VALUE_OFFSET, (int)value);
                BytePacker.pack2ByteNum(myRawData, BUY_VALUE_HI_OFFSET, (int)(value >> 32));
            }
        }

        /// <summary>
        /// Same split storage as BuyValue, for the sell value that AvgSell reads.
        /// </summary>
        public override long SellValue
        {
            get => InstrumentData.NoNumLong;
            set
            {
                BytePacker.pack4ByteNum(myRawData, SELL_VALUE_OFFSET, (int)value);
                BytePacker.pack2ByteNum(myRawData, SELL_VALUE_HI_OFFSET, (int)(value >> 32));
            }
        }

        public override long Imbalance
        {
            get => 0;
            set => throw new NotImplementedException();
        }

        public override long MoneyInOut
        {
            get => InstrumentData.NoNumLong;
            set => throw new NotImplementedException();
        }
    }
}
