/*
 * Wraps one 512-byte market table record as an instrument. Most properties read or write fixed
 * offsets in the record's byte array, a few flag words are cached in fields at construction, and
 * union and type-specific members return defaults here. Static factories pick the concrete
 * subclass from the type word and the union mask bits, and each constructor copies the raw bytes
 * into an array taken from a shared static pool. Updates build a new instance from a copy of the
 * current bytes and apply the notice to that instance. Price notices flow through last_put_con and
 * do_last_put_con, which adjust quotes, trade, high, low, tick direction bits and counters;
 * update_bars and update_ticks then write the current bar and the 15-slot tick array. A static
 * tick stamp counter and a static scratch buffer are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AM.SelreVel.Core.API;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.Instruments;
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Msg.FlexNetNotice;
using AM.SelreVel.Core.Util;


namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// LegacyInstriment - base class for all Legacy Instruments.
    /// </summary>
    internal class LegacyInstrument : InstrumentData
    {
        #region constants

        // Instrument types
        /// <summary>Bond Type Mask</summary>
        const int T_BOND = 0x008;

        // Instrument Masks
        /// <summary>Future Mask</summary>
        const int M_FUT = 0x001;
        /// <summary>Stock Mask</summary>
        const int M_STK = 0x002;
        /// <summary>Forex Mask</summary>
        const int M_FX = 0x004;
        /// <summary>Index Mask</summary>
        const int M_IX = 0x008;
        /// <summary>Option Mask</summary>
        const int M_OPT = 0x020;
        /// <summary>Spread Mask</summary>
        const int M_SPR = 0x080;


        // max occurances of certain data fields
        const int MAXPERIODS = 4;
        const int MAX_FORWARDS = 7;
        const int MAX_SES_HIGH_LOWS = 2;
        const int MAX_DIV = 1;
        const int MAX_BID_ASK = 6;
        /// <summary>
        /// Also the 15-bit mask that sizeCheck applies to a stored size word. Bit 0x8000 is the
        /// separate scaling flag, so 32767 is the largest unscaled size a word can hold.
        /// </summary>
        const int MAX_BID_ASK_DELTA = 32767;

        // MTAB - Market Table structure constants
        const int MTAB_BLK_SZ = 512;
        /// <summary>
        /// Size of the common block. The offset chain below ends at MIN_TICK_OFFSET + MIN_TICK_LEN
        /// = 233 + 2 = 235, which is where the union starts.
        /// </summary>
        const int MTAB_COMMON_SZ = 235;
        const int _MTAB_UNION_SZ = 88;
        const int TICK_SIZE = 12;
        const int TICKBUFLEN = 15;
        /// <summary>
        /// Padding that fills out the 512-byte block: 512 - (235 + 88 + 12 * 15) = 512 - 503 = 9
        /// bytes.
        /// </summary>
        const int MTAB_PAD = MTAB_BLK_SZ - ((MTAB_COMMON_SZ + _MTAB_UNION_SZ + TICK_SIZE * TICKBUFLEN));
        const int MTAB_LEN = 512;

        // common element offsets and lengths
        const int INUM_OFFSET = 0;
        const int INUM_LEN = 4;
        /// <summary>
        /// Each offset is the previous offset plus the previous length, so inserting or resizing a
        /// field shifts every later field. For instance, SYMBOL starts at 4 and TYPE at 4 + 42 =
        /// 46.
        /// </summary>
        const int SYMBOL_OFFSET = (INUM_OFFSET + INUM_LEN);
        const int SYMBOL_LEN = 42;
        const int TYPE_OFFSET = (SYMBOL_OFFSET + SYMBOL_LEN);
        const int TYPE_LEN = 2;
        const int DOLLARS_OFFSET = (TYPE_OFFSET + TYPE_LEN);
        const int DOLLARS_LEN = 4;
        const int VLTY_OFFSET = (DOLLARS_OFFSET + DOLLARS_LEN);
        const int VLTY_LEN = 2;
        const int OPN_CLS_OFFSET = (VLTY_OFFSET + VLTY_LEN);
        /// <summary>
        /// Each session entry is 5 bytes: a signed 2-byte open time, a signed 2-byte close time and
        /// a 1-byte time zone code, as getOpenCloseTime reads them. The 4 entries span offsets 54
        /// to 73.
        /// </summary>
        const int OPN_CLS_SIZE = 5; // the size of an Opn_Cls in the MTab
        const int OPN_CLS_LEN = (MAXPERIODS * OPN_CLS_SIZE);
        const int UNION_MASK_OFFSET = (OPN_CLS_OFFSET + OPN_CLS_LEN);
        const int UNION_MASK_LEN = 2;
        const int EXCHANGE_OFFSET = (UNION_MASK_OFFSET + UNION_MASK_LEN);
        const int EXCHANGE_LEN = 2;
        const int TRULE_OFFSET = (EXCHANGE_OFFSET + EXCHANGE_LEN);
        const int TRULE_LEN = 2;
        const int SCALE_OFFSET = (TRULE_OFFSET + TRULE_LEN);
        const int SCALE_LEN = 2;
        /// <summary>
        /// The 2-byte scale word at offset 80 packs several values: bits 0-4 hold the scale, bits
        /// 8-9 hold the TS adjustment (shifted down by 8), and the remaining bits are single flags.
        /// The instance reads the word through the cached scale_mask field.
        /// </summary>
        const int SCALE_MASK = 0x001F;
        const int DELAYED_MASK = 0x0020;
        const int CASH_SETTLE_MASK = 0x0040;
        const int USER_EXPIRE_MASK = 0x0080;
        const int TSADJUST_SHIFT = 8;
        const int TSADJUST_MASK = 0x0300;
        const int SHIFT_MASK = 0x0400;
        const int BASE100_MASK = 0x0800;
        const int HALF64_MASK = 0x1000;
        const int INFO_FILE_MASK = 0x2000;
        const int YEST_VOL_MASK = 0x4000;
        const int YOI_VOL_MASK = 0x8000;
        const int HOL_ID_OFFSET = (SCALE_OFFSET + SCALE_LEN);
        const int HOL_ID_LEN = 1;
        const int USAGE_OFFSET = (HOL_ID_OFFSET + HOL_ID_LEN);
        const int USAGE_LEN = 1;
        const int CURTYPE_OFFSET = (USAGE_OFFSET + USAGE_LEN);
        const int CURTYPE_LEN = 1;
        const int TICKSTAMP_OFFSET = (CURTYPE_OFFSET + CURTYPE_LEN);
        const int TICKSTAMP_LEN = 4;
        const int CYCLE_OFFSET = (TICKSTAMP_OFFSET + TICKSTAMP_LEN);
        const int CYCLE_LEN = 2;
        const int UPDOC_OFFSET = (CYCLE_OFFSET + CYCLE_LEN);
        const int UPDOC_LEN = 2;
        const int LAST_OFFSET = (UPDOC_OFFSET + UPDOC_LEN);
        const int LAST_LEN = 4;
        const int TRADE_OFFSET = (LAST_OFFSET + LAST_LEN);
        const int TRADE_LEN = 4;
        const int BID_OFFSET = (TRADE_OFFSET + TRADE_LEN);
        const int BID_LEN = 4;
        const int ASK_OFFSET = (BID_OFFSET + BID_LEN);
        const int ASK_LEN = 4;
        const int HIGH_OFFSET = (ASK_OFFSET + ASK_LEN);
        const int HIGH_LEN = 4;
        const int LOW_OFFSET = (HIGH_OFFSET + HIGH_LEN);
        const int LOW_LEN = 4;
        const int PREV_OFFSET = (LOW_OFFSET + LOW_LEN);
        const int PREV_LEN = 4;
        const int NET_OFFSET = (PREV_OFFSET + PREV_LEN);
        const int NET_LEN = 4;
        const int OPEN_OFFSET = (NET_OFFSET + NET_LEN);
        const int OPEN_LEN = 4;
        const int LAST_TIME_OFFSET = (OPEN_OFFSET + OPEN_LEN);
        const int LAST_TIME_LEN = 4;
        const int VALUE_OFFSET = (LAST_TIME_OFFSET + LAST_TIME_LEN);
        const int VALUE_LEN = 4;
        /// <summary>
        /// HACK shares the 4 bytes of VALUE, so Adjust and Value read the same bytes at offset 133.
        /// </summary>
        const int HACK_OFFSET = VALUE_OFFSET;
        const int HACK_LEN = 4;
        const int SCALE_FACTOR_OFFSET = (VALUE_OFFSET + VALUE_LEN);
        const int SCALE_FACTOR_LEN = 4;
        /// <summary>
        /// Masks over the scale factor field at offset 137. init reads only the field's first 2
        /// bytes into scale_factor, and the properties below test that cached copy.
        /// </summary>
        const int SCALE_FACTOR_MASK = 0x001F;
        const int MULT_DIV_MASK = 0x0020;
        const int VOL1_MASK = 0x0040;
        const int SPANSWE_MASK = 0x0080;
        const int OPT_YEAR_MASK = 0x0100;
        const int EQ_MONTH_MASK = 0x0200;
        const int FEED_OCA_MASK = 0x0400;
        const int STALE_MASK = 0x0800;
        const int VOLUME_OFFSET = (SCALE_FACTOR_OFFSET + SCALE_FACTOR_LEN);
        const int VOLUME_LEN = 4;
        const int TVOL_OFFSET = (VOLUME_OFFSET + VOLUME_LEN);
        const int TVOL_LEN = 4;
        const int DNTICK_OFFSET = (TVOL_OFFSET + TVOL_LEN);
        const int DNTICK_LEN = 4;
        const int UPTICK_OFFSET = (DNTICK_OFFSET + DNTICK_LEN);
        const int UPTICK_LEN = 4;
        const int HIGH52_OFFSET = (UPTICK_OFFSET + UPTICK_LEN);
        const int HIGH52_LEN = 4;
        const int LOW52_OFFSET = (HIGH52_OFFSET + HIGH52_LEN);
        const int LOW52_LEN = 4;
        const int CBAR_OFFSET = (LOW52_OFFSET + LOW52_LEN);
        /// <summary>
        /// The current bar is six 4-byte ints in the order low, open, high, close, ticks, time, as
        /// the CBar property reads and writes them. It spans offsets 165 to 188.
        /// </summary>
        const int CBAR_LEN = 24; // use this as size rather than LOW, OPEN, HIGH CLOSE, TICKS, TIME
        const int HOLD_PRICE_OFFSET = (CBAR_OFFSET + CBAR_LEN);
        const int HOLD_PRICE_LEN = 4;
        const int HOLD_LAST_OFFSET = (HOLD_PRICE_OFFSET + HOLD_PRICE_LEN);
        const int HOLD_LAST_LEN = 4;
        const int HOLD_TIME_OFFSET = (HOLD_LAST_OFFSET + HOLD_LAST_LEN);
        const int HOLD_TIME_LEN = 4;
        const int HOLD_SIZE_OFFSET = (HOLD_TIME_OFFSET + HOLD_TIME_LEN);
        const int HOLD_SIZE_LEN = 2;
        const int HOLD_BATE_OFFSET = (HOLD_SIZE_OFFSET + HOLD_SIZE_LEN);
        const int HOLD_BATE_LEN = 2;
        const int AVG_DELTA_OFFSET = (HOLD_BATE_OFFSET + HOLD_BATE_LEN);
        const int AVG_DELTA_LEN = 2;
        const int BATE_OFFSET = (AVG_DELTA_OFFSET + AVG_DELTA_LEN);
        const int BATE_LEN = 2;
        const int LAST_SIZE_OFFSET = (BATE_OFFSET + BATE_LEN);
        const int LAST_SIZE_LEN = 2;
        const int TRADE_SIZE_OFFSET = (LAST_SIZE_OFFSET + LAST_SIZE_LEN);
        const int TRADE_SIZE_LEN = 2;
        const int BID_SIZE_OFFSET = (TRADE_SIZE_OFFSET + TRADE_SIZE_LEN);
        const int BID_SIZE_LEN = 2;
        const int ASK_SIZE_OFFSET = (BID_SIZE_OFFSET + BID_SIZE_LEN);
        const int ASK_SIZE_LEN = 2;
        const int TRADE_TOD_OFFSET = (ASK_SIZE_OFFSET + ASK_SIZE_LEN);
        const int TRADE_TOD_LEN = 2;
        const int BID_TOD_OFFSET = (TRADE_TOD_OFFSET + TRADE_TOD_LEN);
        const int BID_TOD_LEN = 2;
        const int ASK_TOD_OFFSET = (BID_TOD_OFFSET + BID_TOD_LEN);
        const int ASK_TOD_LEN = 2;
        const int TICKCNT_OFFSET = (ASK_TOD_OFFSET + ASK_TOD_LEN);
        const int TICKCNT_LEN = 1;
        const int LAST_EXCH_OFFSET = (TICKCNT_OFFSET + TICKCNT_LEN);
        const int LAST_EXCH_LEN = 1;
        const int TRADE_EXCH_OFFSET = (LAST_EXCH_OFFSET + LAST_EXCH_LEN);
        const int TRADE_EXCH_LEN = 1;
        const int BID_EXCH_OFFSET = (TRADE_EXCH_OFFSET + TRADE_EXCH_LEN);
        const int BID_EXCH_LEN = 1;
        const int ASK_EXCH_OFFSET = (BID_EXCH_OFFSET + BID_EXCH_LEN);
        const int ASK_EXCH_LEN = 1;
        const int CONDITION_OFFSET = (ASK_EXCH_OFFSET + ASK_EXCH_LEN);
        const int CONDITION_LEN = 1;
        const int XLISTS_OFFSET = (CONDITION_OFFSET + CONDITION_LEN);
        const int XLISTS_LEN = 2;
        /// <summary>
        /// Bits of the 2-byte xlists word at offset 229: the low 3 bits hold a small count and the
        /// rest are flags. The word is cached in the xlists field and written back by
        /// flushXlistsField.
        /// </summary>
        const int XLISTS_MASK = 0x0007;
        const int CHECK_TICS_MASK = 0x0008;
        const int NEWDAY_MASK = 0x0010;
        const int ACTIVE_MASK = 0x0020;
        const int OPT_ULIST_MASK = 0x0040;
        const int VOL_FLAG_MASK = 0x0080;
        const int NEWS_ALERT_MASK = 0x0100;
        const int HIGH52_ALERT_MASK = 0x0200;
        const int LOW52_ALERT_MASK = 0x0400;
        const int IN_BASKET_MASK = 0x0800;
        const int WS_IN_SYNCH_MASK = 0x1000;
        const int CHK_RAP_MASK = 0x2000;
        const int FEED_RSVD1_MASK = 0x4000;
        const int FEED_RSVD2_MASK = 0x8000;
        const int TRADE_BATE_OFFSET = (XLISTS_OFFSET + XLISTS_LEN);
        const int TRADE_BATE_LEN = 2;
        const int MIN_TICK_OFFSET = (TRADE_BATE_OFFSET + TRADE_BATE_LEN);
        const int MIN_TICK_LEN = 2;

        // MTab Union Members - occupy a union in memory, therefore all the same offset
        // Only one exists for a given instrument object
        //
        // Note: any changes in these elements also need to be reflected in the derived type-specific
        // merge section below!
        protected const int MTAB_UNION_OFFSET = (MIN_TICK_OFFSET + MIN_TICK_LEN);
        /// <summary>
        /// The union spans offsets 235 to 322. This class returns defaults for the members that
        /// live there.
        /// </summary>
        const int MTAB_UNION_LEN = _MTAB_UNION_SZ;

        // pad to 512 bytes 
				// Note: using image info - CBAR_OFFSET + _MTAB_UNION_SZ + TICK_SIZE * TICKBUFLEN;
        const int PAD_OFFSET = 323;
        /// <summary>
        /// The tick array starts at 323 + 9 = 332, and its 15 ticks of 12 bytes end exactly at byte
        /// 512. Each tick holds a 4-byte price at +0, a 4-byte time at +4, a 2-byte size word at +8
        /// and a 2-byte bate at +10.
        /// </summary>
        const int PAD_LEN = MTAB_PAD;

        // Ticka[] (ordered from oldest to latest)
        const int TICKA_OFFSET = (PAD_OFFSET + PAD_LEN);

        /// <summary>
        /// static date values
        /// </summary>
        const int DOC_MONDAY = 0;
        const int DOC_TUESDAY = 1;
        const int DOC_WEDNESDAY = 2;
        const int DOC_THURSDAY = 3;
        const int DOC_FRIDAY = 4;
        const int DOC_SATURDAY = 5;
        const int DOC_SUNDAY = 6;
        const int DOC_WEEK = 7;
        /// <summary>
        /// Minutes in a day. Times of day are computed as hour * 60 + minute (0 to 1439), so 1440
        /// is written to the TOD fields to mark them as holding no time.
        /// </summary>
        const int DAY = 1440;

        #endregion constants

        // this is the server-side integer instrument number
        // do not confuse with 'instNum', which is only within the local Cache and opaque to the
        // data provider.
        private int inum;
        /// <summary>
        /// Cached copies of the scale, scale factor and xlists words, filled by init. The flag
        /// properties test these fields rather than the bytes, so any setter that changes a bit
        /// must also write the word back to myRawData.
        /// </summary>
        private int scale_mask;
        private int scale_factor;
        /// <summary>
        /// Lazily decoded current bar. The CBar setter writes the bytes and resets this to null, so
        /// the next read decodes again.
        /// </summary>
        private BarBuffer cached_CBar;
        /// <summary>
        /// Only NewDay, NewsAlert, packHigh52Alert and packLow52Alert write this word back to the
        /// record. The High52Alert and Low52Alert setters change only this field.
        /// </summary>
        private int xlists;

        /// <summary>flags flex contracts - updated from flex notices</summary>
        private bool isFlex;


        /// <summary>new instrument latest tickstamp</summary>
        private static int curtickstamp;

        /// <summary>lower nybble masks for price adjustment, indexed by nybble count - 1</summary>
        private static int[] nybbleMask = new int[] { 0xF, 0xFF, 0xFFF, 0xFFFF, 0xFFFFF, 0xFFFFFF, 0xFFFFFFF, -1 };

        /// <summary>
        /// factory factory 
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="length"></param>
        /// <returns>instance of LegacyInstrument</returns>
        public static LegacyInstrument LegacyInstrumentFactory(byte[] msg, int offset, int length) {
            // Reads the type word (offset 46) and the union mask word (offset 74) from the message
            // at the given offset. The bond test uses the type word and every other test uses the
            // union mask. The checks run in order and the first match picks the subclass, so a
            // mask with both 0x004 and 0x002 set yields LegacyForex. A record matching none
            // becomes a plain LegacyInstrument.
            int type = BytePacker.unpack2ByteNum(msg, offset + TYPE_OFFSET);
            int union_mask = BytePacker.unpack2ByteNum(msg, offset + UNION_MASK_OFFSET);

            if (LegacyInstrument.getIsBond(type)) return new LegacyBond(msg, offset, length);
            if (LegacyInstrument.getIsForex(union_mask)) return new LegacyForex(msg, offset, length);
            if (LegacyInstrument.getIsStock(union_mask)) return new LegacyStock(msg, offset, length);
            if (LegacyInstrument.getIsIndex(union_mask)) return new LegacyIndex(msg, offset, length);
            if (LegacyInstrument.getIsFuture(union_mask)) return new LegacyFuture(msg, offset, length);
            if (LegacyInstrument.getIsOption(union_mask)) return new LegacyOption(msg, offset, length);
            if (LegacyInstrument.getIsSpread(union_mask)) return new LegacySpread(msg, offset, length);

            LegacyInstrument unknown = new LegacyInstrument(msg, offset, length);
            return unknown;
        }


        /// <summary>
        /// update factory - creates the type specific instrument from a full MTAB
        /// </summary>
        /// <param name="newRawData"></param>
        /// <returns></returns>
        private static LegacyInstrument LegacyInstrumentUpdateFactory(byte[] newRawData) 
        {
            // Same dispatch as LegacyInstrumentFactory, but on a full record starting at index 0.
            // The update paths use it to build the successor instance. The chosen constructor
            // copies the bytes into its own pooled array, so the caller keeps its own array.
            int type = BytePacker.unpack2ByteNum(newRawData, TYPE_OFFSET);
            int union_mask = BytePacker.unpack2ByteNum(newRawData, UNION_MASK_OFFSET);

            if (LegacyInstrument.getIsBond(type)) return new LegacyBond(newRawData);
            if (LegacyInstrument.getIsForex(union_mask)) return new LegacyForex(newRawData);
            if (LegacyInstrument.getIsStock(union_mask)) return new LegacyStock(newRawData);
            if (LegacyInstrument.getIsIndex(union_mask)) return new LegacyIndex(newRawData);
            if (LegacyInstrument.getIsFuture(union_mask)) return new LegacyFuture(newRawData);
            if (LegacyInstrument.getIsOption(union_mask)) return new LegacyOption(newRawData);
            if (LegacyInstrument.getIsSpread(union_mask)) return new LegacySpread(newRawData);

            LegacyInstrument unknown = new LegacyInstrument(newRawData);
            return unknown;
        }


        /// <summary>
        /// packet constructor - called from factory
        /// </summary>
        /// <param name="msg"></param>
        protected LegacyInstrument(byte[] msg, int offset, int length) {
            // Takes an array from the shared pool and copies as many bytes from msg, starting at
            // offset, as that array holds. msg must therefore contain at least that many bytes
            // past offset, or the copy throws IndexOutOfRangeException.
            myRawData = myByteArraySet.getByteArray();
            for (int indx = 0; indx < myRawData.Length; indx++) {
                myRawData[indx] = msg[indx + offset];
            }
            // Only clears the local parameter; the caller's array is unaffected.
            msg = null;

            // setup general memory pointers
            init();
        }

        /// <summary>
        /// For use by update
        /// </summary>
        /// <param name="newRawData"></param>
        protected LegacyInstrument(byte[] newRawData)
        {
            // CopyTo writes newRawData into the pooled array starting at index 0, so newRawData
            // must not be longer than that array.
            myRawData = myByteArraySet.getByteArray();
            newRawData.CopyTo(myRawData, 0);
            newRawData = null;

            // setup general memory pointers
            init();
        }

        /// <summary>
        /// setup general memory pointers
        /// </summary>
        private void init() {
            // Must run after myRawData is filled. It caches the server inum plus the scale, scale
            // factor and xlists words that the flag properties read later.
            inum = BytePacker.unpack4ByteNum(myRawData, INUM_OFFSET);
            scale_mask = BytePacker.unpack2ByteNum(myRawData, SCALE_OFFSET);
            scale_factor = BytePacker.unpack2ByteNum(myRawData, SCALE_FACTOR_OFFSET);
            xlists = BytePacker.unpack2ByteNum(myRawData, XLISTS_OFFSET);
        }


        /// <summary>
        /// One static pool shared by all instances, built with a set size of 4 and a block size of
        /// MTAB_BLK_SZ. Constructors take arrays from it, and the update paths hand temporary or
        /// failed arrays back through recycleByteArray.
        /// </summary>
        private static ByteArraySet byteArraySet
            = new ByteArraySet(MtabSetSize, MTAB_BLK_SZ);
        private const int MtabSetSize = 4; // would otherwise be MAXIQ2CACHE
        /// <summary>
        /// byteArraySet is a set of arrays of bytes
        /// </summary>
        internal static ByteArraySet myByteArraySet
        {
            get { return byteArraySet; }
        }

        // Raw Data for this instrument (recieved as a MTAB directly from data provider
        // via the api)
        /// <summary>
        /// MTAB instrument market data bytes
        /// </summary>
        protected byte[] myRawData;
        /// <summary>
        /// Scratch space for one full tick array (15 * 12 = 180 bytes). It is shared by all
        /// instances and used only by tick_flush.
        /// </summary>
        private static byte[] tmpBuf = new byte[TICK_SIZE * TICKBUFLEN];

        
        /// <summary>
        /// Update (create a new inst with updated data)
        /// </summary>
        /// <param name="notice"></param>
        public LegacyInstrument UpdateFromFlexExtendedNotice(FlexExtendedNotice notice)
        {
            // create a new instance of the instrument - all other data is comes from previous version
            LegacyInstrument newInst = LegacyInstrumentUpdateFactory(myRawData);
            // Builds a successor from a copy of this instance's bytes, marks it as flex and
            // applies the notice fields in order. A checksum field is compared against the fields
            // applied before it, so its position in notice.Fields matters. On a mismatch the
            // successor's array goes back to the pool and null is returned.
            newInst.isFlex = true;

            // Update the new instance of the instrument with this notices fields
            foreach (FlexMTabField fld in notice.Fields)
            {
                if (!updateMtabField(newInst, fld)) {
                    // The successor is dropped here, so its raw array is handed back to the pool
                    // before null is returned.
                    myByteArraySet.recycleByteArray(newInst.LegacyContractRawBytes);  // return byte array back since we have failure
                    return null;
                }
            }

            return newInst;  // return the new instrument object containing the updated information
        }

        /// <summary>
        /// AS_chksum()function from ivd's ass_check.c
        /// </summary>
        /// <param name="inst">most recently updated instrument data</param>
        /// <returns>checksum</returns>
        private ushort AS_chksum(LegacyInstrument inst)
        {
            // Sums the main price, volume and time fields as ints. LastTime is converted back to
            // minutes since 1900 and UpDOC to days since 1900. Special values enter the sum
            // unchanged.
            ushort sum;
            int ps = inst.Open + inst.High + inst.Low + inst.Trade + inst.Bid + inst.Ask +
                     inst.Volume + inst.Last + (int)AspenDate.getMinsSince1900(inst.LastTime) + inst.Prev + (int)AspenDate.getDaysSince1900(inst.UpDOC);

            // Folds the int sum into 16 bits by adding its low half to its upper half shifted
            // down. For example, ps = 0x00012345 gives 0x2345 + 0x1 = 0x2346. For negative sums
            // the arithmetic shift carries the sign into the upper part before the ushort cast
            // truncates.
            sum = (ushort)(((ps) & 0xFFFF) + (ps >> 16));

            return sum;
        }

        /// <summary>New day - as based on iq2.proc.reqmktab_recs() and iq2.newday()</summary>
        /// <param name="inst">legacy instrument which is establishing a new day.</param>
        private void new_day(LegacyInstrument inst)
        {
            // Resets an instrument for a new trading day. It chooses the closing value that
            // becomes Prev, clears the day's prices, quotes, counters and flags, and advances the
            // tick stamp and cycle. Derivatives take Settle as the new Prev and fall back to
            // Trade.
            int settle_or_trade;

            // Set settle_or_trade - commodities
            if (inst is LegacyDerivative)
            {
                settle_or_trade = ((LegacyDerivative)inst).Settle;
                // Values below -2147483640 are treated as special markers rather than prices, so a
                // derivative without a real settle falls back to its trade.
                if (settle_or_trade < -2147483640) {
                    // use trade
                    settle_or_trade = inst.Trade;
                }
            }
            else
            {
                settle_or_trade = inst.Trade;
            }

            // setup previous units to be this instrument's trade if not a special
            if (settle_or_trade >= -2147483640) {
                // If the chosen value is special as well, Prev keeps its old value.
                inst.Prev = settle_or_trade;
            }

            // Portion from iq2.newday();
            inst.Net = inst.Volume = inst.Last = inst.Trade = inst.High = inst.Low = inst.Open = InstEnums.NoNum;

            // clear bid ask values
            if (inst.InstType != InstrumentType.FX && inst.InstType != InstrumentType.SPREAD)
            {
                // Forex and spread instruments keep their bid and ask across the day change. All
                // other types lose the quote price, size, exchange and time of day.
                inst.Ask = inst.Bid = InstEnums.NoNum;
                inst.AskSize = inst.BidSize = 0;
                // 32 is the space character, used for an empty exchange code. DAY (1440) marks a
                // time of day as unset.
                inst.AskExch = inst.BidExch = 32; // space
                inst.AskTOD = inst.BidTOD = LegacyInstrument.DAY;
            }

            // extra clearing items - update other parameters
            inst.UpTick = inst.DnTick = 0;
            inst.TVol = 0;
            inst.TradeExch = 32; // space
            // Pre-increments the shared static counter, so each stamping across all instances gets
            // a value one above the previous one.
            inst.Tickstamp = ++curtickstamp;
            inst.Cycle++;
            inst.TradeTOD = LegacyInstrument.DAY;

            // Equity - unique footer addition per EQD:iq2.c, newday_footer_updates()
            inst.HoldPrice = InstEnums.NoNum;

            // set new day bit and clear news alert bit
            // note:  These bits are held in the Instrument object, not the MTAB.
            inst.NewDay = true;
            // The NewDay and NewsAlert setters also write the xlists word back into the record
            // bytes.
            inst.NewsAlert = false;
            // ClearBate writes 0 to the bate word at offset 207; TradeBate is left as it was.
            inst.ClearBate();  // original code removes all bate bits, we leave this to tick arrival, e.g. 10x scaled settlements.

            // clear size
            inst.LastSize = 0;

            // clear exchanges
            inst.LastExch = 32; // space

            // clear VWAP and value - computed on new day
            inst.VWAP = inst.Value = InstEnums.NoNum;
            // Volume was set to NoNum in the chained assignment above and is overwritten with 0
            // here. VWAP has an empty setter in this class, so the chain only leaves Value at
            // NoNum.
            inst.Volume = 0; // VWAP is weighted by volume

            // clear expired derivative specific info
            if (inst is LegacyDerivative)
            {
                // clear settle - upon new day expired derivative have their settle cleared
                ((LegacyDerivative)inst).TotVol = ((LegacyDerivative)inst).Settle = InstEnums.NoNum;

                // by contrast this is after the new day
                ((LegacyDerivative)inst).Open2 = ((LegacyDerivative)inst).Close2 = ((LegacyDerivative)inst).Close = InstEnums.NoNum;

                // These derivative and option setters are empty in this class. They take effect
                // only where the subclass overrides them.
                if (inst is LegacyOption) {
                    // main tick loop: updates_options()  iq2.ptick.c
                    ((LegacyOption)inst).UPriceAsk = ((LegacyOption)inst).UPriceBid = InstEnums.NoNum;
                }
            }
        }


        /// <summary>
        /// Flex update of MTab.  Sets up virtual update 
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool updateMtabField(LegacyInstrument inst, FlexMTabField field)
        {
            // Applies one flex field to the successor and returns false only for a checksum
            // mismatch. Unlisted fields and the all-field request fall through and return true.
            // Many target setters are empty in this class, so those fields take effect only where
            // a derived type overrides them.
            switch (field.Field)
            {
                // trade
                case FlexMTabField.MTabField.MTAB_high: {
                    inst.High = ((FlexMTabField.High)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_low:
                {
                    inst.Low = ((FlexMTabField.Low)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_prev:
                {
                    inst.Prev = ((FlexMTabField.Prev)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_open:
                {
                    inst.Open = ((FlexMTabField.Open)field).Value;
                    break;
                }
                
                // volume
                case FlexMTabField.MTabField.MTAB_volume:
                {
                    inst.Volume = ((FlexMTabField.Vol)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_tvol:
                {
                    inst.TVol = ((FlexMTabField.TVol)field).Value;
                    break;
                }

                // our 52 high
                case FlexMTabField.MTabField.MTAB_high52:
                {
                    inst.High52 = ((FlexMTabField.High52)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_low52:
                {
                    inst.Low52 = ((FlexMTabField.Low52)field).Value;
                    break;
                }
                // condition codes
                case FlexMTabField.MTabField.MTAB_condition:
                {
                    inst.Condition = ((FlexMTabField.Condition)field).Value;
                    break;
                }

                // 52 high/low - fire alert status
                case FlexMTabField.MTabField.MTAB_high52_alert: {
                    // Alert values go through the pack helpers. These set the bit for any nonzero
                    // value and also write the xlists word to the record.
                    inst.packHigh52Alert(((FlexMTabField.High52Alert)field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_low52_alert:
                {
                    inst.packLow52Alert(((FlexMTabField.Low52Alert)field).Value);
                    break;
                }

                // eps, yield, yield_hst, yield_chg
                case FlexMTabField.MTabField.MTAB_eps:
                    {
                        // EPS and the yield setters are empty in this class.
                        inst.EPS = ((FlexMTabField.EPS)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_yield:
                    {
                        inst.Yield = ((FlexMTabField.Yield)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_byield:
                    {
                        inst.BYield = ((FlexMTabField.BYield)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_ayield:
                    {
                        inst.AYield = ((FlexMTabField.AYield)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_yield_hst:
                    {
                        inst.YieldHst = ((FlexMTabField.YieldHist)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_yield_chg:
                    {
                        inst.YieldChg = ((FlexMTabField.YieldChg)field).Value;
                        break;
                    }

                // settle
                case FlexMTabField.MTabField.MTAB_settle:
                    {
                        // The Settle and OI setters are empty here too. The value lands only for
                        // derived types that override them.
                        inst.Settle = ((FlexMTabField.Settle)field).Value;
                        break;
                    }

                // open interest
                case FlexMTabField.MTabField.MTAB_oi:
                    {
                        inst.OI = ((FlexMTabField.OI)field).Value;
                        break;
                    }

                //////////////  Not used in these app's DCM - yet need to merge for market data elsewhere in exchange!
                case FlexMTabField.MTabField.MTAB_open2:
                    {
                        inst.Open2 = ((FlexMTabField.Open2)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_close:
                    {
                        inst.Close = ((FlexMTabField.Close)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_close2:
                    {
                        inst.Close2 = ((FlexMTabField.Close2)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_tot_oi:
                    {
                        inst.TotOI = ((FlexMTabField.TotOI)field).Value;
                        break;
                    }
                case FlexMTabField.MTabField.MTAB_tot_vol:
                    {
                        inst.TotVol = ((FlexMTabField.TotVol)field).Value;
                        break;
                    }

                // up_doc -  recalculate
                case FlexMTabField.MTabField.MTAB_up_doc:
                {
                    // Stores the raw day count and bumps the cycle. If the count modulo 7 is 0 to
                    // 4 (Monday to Friday under the DOC_ constants), it runs new_day, which bumps
                    // the cycle a second time and takes its own tick stamp before the one below.
                    // Example: RawDOC 45005 gives 45005 % 7 = 2, a Wednesday, so new_day runs.
                    inst.packUpDOC(((FlexMTabField.UpDoc) field).Value);
                    inst.Cycle++;
                    // a weekday update (monday to friday) establishes a new day
                    if ((inst.RawDOC % DOC_WEEK) <= DOC_FRIDAY) {
                        new_day(inst);
                    }
                    inst.Tickstamp = ++curtickstamp;
                    break;
                }
                
                // check sum
                case FlexMTabField.MTabField.MTAB_chksum:
                {
                    // The checksum is computed on the successor as modified by the fields applied
                    // so far. A mismatch aborts the whole notice.
                    if(AS_chksum(inst) != ((FlexMTabField.ChkSum) field).Value) return false;
                    break;
                }

                // trade
                case FlexMTabField.MTabField.MTAB_bid:
                {
                    inst.Bid = ((FlexMTabField.Bid) field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask:
                {
                    inst.Ask = ((FlexMTabField.Ask)field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_trade:
                {
                    inst.Trade = ((FlexMTabField.Trade) field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_last:
                {
                    inst.Last = ((FlexMTabField.Last) field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_last_time:
                {
                    inst.packLastTime(((FlexMTabField.LastTime) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_vwap:
                {
                    inst.VWAP = ((FlexMTabField.VWAP) field).Value;
                    break;
                }
                
                
                case FlexMTabField.MTabField.MTAB_bid_sz:
                {
                    inst.BidSize = ((FlexMTabField.BidSize) field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_sz:
                {
                    inst.AskSize = ((FlexMTabField.AskSize) field).Value;
                    break;
                }

               
                // Stock Specific -  Bid/Ask Base
                case FlexMTabField.MTabField.MTAB_bid_ask_base:
                {
                     // The stock depth-of-book setters are empty in this class. The index argument
                     // 0 to 3 selects the level for types that override them.
                     inst.setStockBidAskBase(((FlexMTabField.BidAskBase) field).Value);
                     break;
                }

                case FlexMTabField.MTabField.MTAB_bid_1: {
                    inst.setStockBidDelta(0, ((FlexMTabField.BidDelta1) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_1: {
                    inst.setStockAskDelta(0, ((FlexMTabField.AskDelta1) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_sz_1: {
                    inst.setStockBidSize(0, ((FlexMTabField.BidSize1) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_sz_1: {
                    inst.setStockAskSize(0, ((FlexMTabField.AskSize1)field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_tb_1: {
                    inst.setStockBidTB(0, ((FlexMTabField.BidTB1) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_tb_1: {
                    inst.setStockAskTB(0, ((FlexMTabField.AskTB1) field).Value);
                    break;
                }

                case FlexMTabField.MTabField.MTAB_bid_2: {
                    inst.setStockBidDelta(1, ((FlexMTabField.BidDelta2) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_2: {
                    inst.setStockAskDelta(1, ((FlexMTabField.AskDelta2) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_sz_2: {
                    inst.setStockBidSize(1, ((FlexMTabField.BidSize2) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_sz_2: {
                    inst.setStockAskSize(1, ((FlexMTabField.AskSize2) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_tb_2: {
                    inst.setStockBidTB(1, ((FlexMTabField.BidTB2) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_tb_2: {
                    inst.setStockAskTB(1, ((FlexMTabField.AskTB2) field).Value);
                    break;
                }

                case FlexMTabField.MTabField.MTAB_bid_3: {
                    inst.setStockBidDelta(2, ((FlexMTabField.BidDelta3) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_3: {
                    inst.setStockAskDelta(2, ((FlexMTabField.AskDelta3) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_sz_3: {
                    inst.setStockBidSize(2, ((FlexMTabField.BidSize3) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_sz_3: {
                    inst.setStockAskSize(2, ((FlexMTabField.AskSize3) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_tb_3: {
                    inst.setStockBidTB(2, ((FlexMTabField.BidTB3) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_tb_3: {
                    inst.setStockAskTB(2, ((FlexMTabField.AskTB3) field).Value);
                    break;
                }

                case FlexMTabField.MTabField.MTAB_bid_4: {
                    inst.setStockBidDelta(3, ((FlexMTabField.BidDelta4) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_4: {
                    inst.setStockAskDelta(3, ((FlexMTabField.AskDelta4) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_sz_4: {
                    inst.setStockBidSize(3, ((FlexMTabField.BidSize4) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_sz_4: {
                    inst.setStockAskSize(3, ((FlexMTabField.AskSize4) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_bid_tb_4: {
                    inst.setStockBidTB(3, ((FlexMTabField.BidTB4) field).Value);
                    break;
                }
                case FlexMTabField.MTabField.MTAB_ask_tb_4: {
                    inst.setStockAskTB(3, ((FlexMTabField.AskTB4) field).Value);
                    break;
                }

                // Derivative Specific - value (commodities)
                case FlexMTabField.MTabField.MTAB_value:
                {
                    // Value shares its bytes with Adjust at offset 133.
                    inst.Value = ((FlexMTabField.Value) field).Value;
                    break;
                }
                case FlexMTabField.MTabField.MTAB_expire:
                {
                    // pack_Expire is empty in this class.
                    inst.pack_Expire(((FlexMTabField.Expire) field).Value);
                    break;
                }

                // Option Specific
                case FlexMTabField.MTabField.MTAB_tradeside:
                {
                    // TradeSide's setter is empty in this class.
                    inst.TradeSide = ((FlexMTabField.TradeSide) field).Value;
                    break;
                }

                //
                case FlexMTabField.MTabField.MTAB_all_field_request:
                {
                    // Nothing to apply; the request is accepted and the loop moves on to the next
                    // field.
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Adjust the lower portion of the price number by replacing it with the lower portion sent in.
        /// 
        /// First we nybblemask the part price, then we clear the lower nybbles of the price - so that the
        /// two won't overlap, then we merge the two together again with a simple or.
        /// </summary>
        /// <param name="price"></param>
        /// <param name="newPartPrice"></param>
        /// <param name="nybbleCount"></param>
        /// <returns></returns>
        private static int adjustPrice(int price, int newPartPrice, int nybbleCount)
        {
            // nybbleCount must be 1 to 8, indexing nybbleMask from 0 to 7; callers call this only
            // when PriceCnt > 0. Example: price 0x12345678 with newPartPrice 0x9AB and count 2
            // keeps 0x123456 and takes 0xAB, giving 0x123456AB. With count 8 the mask is -1 and
            // the whole price is replaced.
            price &= ~nybbleMask[nybbleCount - 1];        // our initial price with nybblemask counter cleared out
            price |= (newPartPrice & nybbleMask[nybbleCount - 1]); // newPartPrice nybblemasked then added back in
            return price;
        }

        /// <summary>
        /// Replaces the bid quote directly from an R_BID notice without recording a tick. Each part
        /// of the notice overrides the stored value only when it is positive; otherwise the stored
        /// value is kept.
        /// </summary>
        private static void rbid(LegacyInstrument newInst, FlexPriceNotice notice) {
            int price = newInst.Bid;
            // Reads the raw size word rather than BidSize, because BidSize decodes it. The raw
            // word is written back unchanged when the notice has no volume.
            int size = BytePacker.unpack2ByteNum(newInst.myRawData, BID_SIZE_OFFSET);
            int exch = newInst.BidExch;
            int time = newInst.BidTOD;

            if (notice.PriceCnt > 0) {
                price = adjustPrice(price, notice.Price, notice.PriceCnt);
            }

            if (notice.Volume > 0) {
                // The volume is re-encoded into the stored size form; for example, 500 becomes 5 |
                // 0x8000.
                size = reverseSizeCheck(notice.Volume);
            }

            if (notice.Exch > 0) {
                exch = notice.Exch;
            }

            if (notice.Time > 0) {
                int minutesSince1900 = notice.Time;
                DateTime d = AspenDate.minsSince1900Factory(minutesSince1900); // convert to a date object
                // The time of day here is the hour and minute of the converted notice time, with
                // no time zone conversion. do_last_put_con, by contrast, converts through the
                // first session's zone.
                time = d.Hour * 60 + d.Minute;
            }

            // update our data object
            newInst.Bid = price;
            newInst.BidSize = size;
            newInst.BidExch = exch;
            newInst.BidTOD = time;
        }

        /// <summary>
        /// Mirror of rbid for the ask side, using the ask offsets and properties.
        /// </summary>
        private static void rask(LegacyInstrument newInst, FlexPriceNotice notice) {
            int price = newInst.Ask;
            int size = BytePacker.unpack2ByteNum(newInst.myRawData, ASK_SIZE_OFFSET);
            int exch = newInst.AskExch;
            int time = newInst.AskTOD;

            if (notice.PriceCnt > 0) {
                price = adjustPrice(price, notice.Price, notice.PriceCnt);
            }

            if (notice.Volume > 0) {
                size = reverseSizeCheck(notice.Volume);
            }

            if (notice.Exch > 0) {
                exch = notice.Exch;
            }

            if (notice.Time > 0) {
                int minutesSince1900 = notice.Time;
                DateTime d = AspenDate.minsSince1900Factory(minutesSince1900); // convert to a date object
                time = d.Hour * 60 + d.Minute;
            }

            // update our data object
            newInst.Ask = price;
            newInst.AskSize = size;
            newInst.AskExch = exch;
            newInst.AskTOD = time;
        }


        /// <summary>
        /// UpdateFromFlexFlexPriceNotice
        /// </summary>
        /// <param name="notice"></param>
        /// <returns>new legacy instrument</returns>
        public LegacyInstrument UpdateFromFlexPriceNotice(FlexPriceNotice notice) {
            //
            // create a new instrument object containing previous data from the old instrument and new data as provided by the notice
            // 
            LegacyInstrument newInst = LegacyInstrumentUpdateFactory(myRawData);
            // Builds a successor from a copy of this instance's bytes and marks it flex. R_BID and
            // R_ASK replace only the quote. Every other notice type goes through last_put_con,
            // which acts only on ASK, BID, SETTLE and TRADE.
            newInst.isFlex = true;

            if (notice.getType() == FlexSingleContractNotice.NOTICE_TYPE.R_BID) {
                rbid(newInst, notice);
            }
            else if (notice.getType() == FlexSingleContractNotice.NOTICE_TYPE.R_ASK) {
                rask(newInst, notice);
            }
            else {
                last_put_con(newInst, notice);    // last, ask, bid, settle, trade
            }

            return newInst;   // returning the new instrument that has been updated with the notice information
        }


        /// <summary>
        /// Mark a preceeding settlement tick as adjusted if necessary.
        /// </summary>
        /// <param name="inst">instrument to access MTAB Ticka array from.</param>
        /// <returns>true if needed and performed, else false.</returns>
        static private bool filter_previous_settle(LegacyInstrument inst) {
            // Acts only when the current bate is a settle. It walks back up to 15 tick slots from
            // the newest and sets bit 0x0400 on the first settle tick it finds.
            if (inst.Bate.MyBateCode != AspenBate.BateCode.SETTLE) return false;

            for (int j = 1; j <= TICKBUFLEN; j++) {
                int idx;

                // Indices wrap around the 15-slot array. With TickCnt = 2 the scan visits 1, 0,
                // then 14, 13 and so on.
                if ((idx = inst.TickCnt - j) < 0) idx += TICKBUFLEN;

                AspenBate bate;
                if ((bate = inst.getTickBate(idx)).MyBateCode == AspenBate.BateCode.SETTLE) {
                    inst.setTickBate(idx, bate.PackedBate | 0x0400);  // adjusted tick bit
                    return true;
                }
            }
            return false;
        }

        /// <summary>Called from UpdateFromFlexPriceNotice</summary>
        /// <param name="inst"></param>
        /// <param name="notice"></param>
        private void last_put_con(LegacyInstrument inst, FlexPriceNotice notice)
        {
            // Chooses the price, bate, size, time and exchange for an ask, bid, settle or trade
            // notice, filling any part the notice leaves at zero from the instrument, and hands
            // them to do_last_put_con. Other notice types return without changing anything.
            int price;
            int bate;
            int time;
            int tickSize;
            int exch;

            //
            // Setup defaults depending on type of notice
            //
            if (notice.Time > 0) {
                // Notice times are minutes since 1900, and the fallback converts LastTime back to
                // the same scale.
                time = notice.Time;
            } else {
                time = (int) AspenDate.getMinsSince1900(inst.LastTime);
            }

            if (notice.Exch > 0) {
                exch = notice.Exch;
            } else {
                exch = inst.LastExch;
            }

            switch (notice.getType())
            {
                case FlexSingleContractNotice.NOTICE_TYPE.ASK:
                    // update instrument for new ask
                    price = inst.Ask;

                    if (notice.PriceCnt > 0) {
                        // subtract and put adjust in new part of price.
                        price = adjustPrice(inst.Ask, notice.Price, notice.PriceCnt);
                    }
                    // Bate codes in the low 3 bits are 1 trade, 2 bid, 3 ask and 4 settle;
                    // do_last_put_con switches on these.
                    bate = 3; // ask

                    if (notice.Volume > 0) {
                        tickSize = notice.Volume;
                    }
                    else {
                        // Sizes read through AskSize are decoded, and a raw 0 reads as NoNum. In
                        // that case the notice's own nonpositive volume is used instead.
                        tickSize = (inst.AskSize == InstrumentData.NoNum) ? notice.Volume : inst.AskSize;
                    }
                    break;

                case FlexSingleContractNotice.NOTICE_TYPE.BID:
                    // update instrument for new bid
                    price = inst.Bid;

                    if (notice.PriceCnt > 0) {
                        // subtract and put adjust in new part of price.
                        price = adjustPrice(inst.Bid, notice.Price, notice.PriceCnt);
                    }
                    bate = 2; // bid

                    if (notice.Volume > 0) {
                        tickSize = notice.Volume;
                    }
                    else {
                        tickSize = (inst.BidSize == InstrumentData.NoNum) ? notice.Volume : inst.BidSize;
                    }
                    break;

                case FlexSingleContractNotice.NOTICE_TYPE.SETTLE:
                    // update inst for derivative settle
                    price = inst.Settle;

                    if (notice.PriceCnt > 0) {
                        // subtract and put adjust in new part of price.
                        price = adjustPrice(inst.Settle, notice.Price, notice.PriceCnt);
                    }
                    bate = 4; // settle

                    if (notice.Volume > 0) {
                        tickSize = notice.Volume;
                    } else {
                        // A settle without volume carries size 0.
                        tickSize = 0;
                    }
                    break;

                case FlexSingleContractNotice.NOTICE_TYPE.TRADE:
                    // update inst for trade
                    price = inst.Trade;

                    if (notice.PriceCnt > 0) {
                        // subtract and put adjust in new part of price.
                        price = adjustPrice(inst.Trade, notice.Price, notice.PriceCnt);
                    }
                    bate = 1; // trade

                    if (notice.Volume > 0) {
                        tickSize = notice.Volume;
                    }
                    else {
                        tickSize = (inst.TradeSize == InstrumentData.NoNum) ? notice.Volume : inst.TradeSize;
                    }
                    break;
                default:
                    // Notice types without a case leave the successor exactly as copied.
                    return; // ignore
            }

            // Done populating default inst values based on notice type.
            // Ignore SpecialNumbers and if all's well perform the last_put_con operation.
            if (price >= Instrument.MinNum) {
                // tickSize is a decoded size. reverseSizeCheck encodes it for the raw fields,
                // while the decoded value is passed on as the tick volume. Example: tickSize 300
                // gives newTickSize 3 | 0x8000 and newTickVolume 300.
                int newTickSize = reverseSizeCheck(tickSize);
                do_last_put_con(inst, price, bate, time, newTickSize, tickSize, exch);
            }
        }

        
        
        /// <summary>
        /// do_last_put_con
        /// From ptick.c
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="newPrice"></param>
        /// <param name="newBate"></param>
        /// <param name="newTime"></param>
        /// <param name="newTickSize"></param>
        /// <param name="newTickVolume"></param>
        /// <param name="newExch"></param>
        private void do_last_put_con(LegacyInstrument inst, int newPrice, int newBate, int newTime, int newTickSize, int newTickVolume, int newExch)
        {
            // Applies one price event to the successor in this order: last and time, quote
            // clearing rules, the bate-specific quote update, high/low, trade fields and tick
            // direction, counters and net change, current bar, tick array, then tick stamp and
            // cycle. clear_bid and clear_ask drop the stored quote, uplo and locp enable the new
            // high/low tests, and bars enables update_bars.
            bool clear_bid, clear_ask, uplo, locp, bars;
            int update_units;   // 0 - no update, 1 - append trade, 2 - range only
            int compare_price;
            // For Market Table update results:  (one or more sessions to eod with 0x100 bit or'ed in.)
            bool chkRep = true;

            // Captures the previous trade before anything changes, since the trade fields are
            // overwritten later and the tick direction compares against this value.
            compare_price = inst.Trade;
            inst.Last = newPrice;
            // keep the flag, new high/low and tick direction bits of the current bate
            newBate |= inst.Bate.PackedBate & 0x02F8;
            // The raw last time is stored as minutes since 1900, the scale that update_bars and
            // update_ticks read through LastTimeRaw.
            inst.packLastTime(newTime);

            // Calculate TOD relative to trade location exchange - however equity lists, by design are referenced to their local exchange
            DateTime tmpTime = AspenDate.minsSince1900Factory(newTime);
            // Uses the time zone of the first session entry. The resulting minutes of day, 0 to
            // 1439, go into the bid, ask and trade TOD fields.
            AspenTimeZoneInfo tz = inst.OpenCloseTimes[0].TZInfo;
            DateTime tmpTimeInUTC = AspenTimeZoneInfo.ConvertToUTC(tz, tmpTime);
            int timeOfDayRelativeToExchange = tmpTimeInUTC.Hour * 60 + tmpTimeInUTC.Minute;

            // LastSize takes the encoded size word, and its getter decodes it with sizeCheck.
            inst.LastSize = newTickSize;
            inst.LastExch = newExch;
            InstEnums.TradeRules trule = inst.TradeRules;

            // PRCXBA clears a quote that the price reaches or crosses; HLXBA clears only one it
            // strictly crosses. With bid 100 and ask 104, a price of 100 clears the bid under
            // PRCXBA but not under HLXBA. The bid and ask cases below reset their own flag
            // afterwards.
            if ((trule & InstEnums.TradeRules.PRCXBA) != 0)
            {
                clear_bid = (newPrice <= inst.Bid);
                clear_ask = (newPrice >= inst.Ask);
            }
            else if ((trule & InstEnums.TradeRules.HLXBA) != 0)
            {
                clear_bid = (newPrice < inst.Bid);
                clear_ask = (newPrice > inst.Ask);
            }
            else
                clear_bid = clear_ask = false;
            // PRCOHL makes this price the day's open, high and low.
            if ((trule & InstEnums.TradeRules.PRCOHL) != 0) inst.Low = inst.High = inst.Open = newPrice;

            uplo = locp = bars = false;
            update_units = 0;

            // Dispatches on the low 3 bits of the bate, which last_put_con set to 1 through 4.
            switch (newBate & 0x07)
            {
                case 1:   // trade
                    locp = uplo = bars = true;
                    update_units = 1;

                    // TRDXBA removes both quotes on any trade.
                    if ((trule & InstEnums.TradeRules.TRDXBA) != 0) clear_bid = clear_ask = true;

                    break;

                case 2:   // bid
                    clear_bid = false;
                    // The new bid is stored before the MIDTRD average, which reads the current
                    // ask.
                    inst.BidSize = newTickSize;
                    inst.Bid = newPrice;
                    inst.BidTOD = timeOfDayRelativeToExchange;
                    inst.BidExch = newExch;

                    if ((trule & InstEnums.TradeRules.MIDTRD) != 0)
                    {
                        int temp2;
                        if ((temp2 = inst.Ask) != InstEnums.NoNum)
                        {
                            // MIDTRD turns the midpoint into the traded price: bid 100 and ask 104
                            // give (100 + 104) >> 1 = 102. If the ask is NoNum, the flags stay
                            // false and no trade or bar update follows.
                            newPrice = (newPrice + temp2) >> 1;
                            locp = uplo = bars = true;
                            update_units = 1;
                        }
                    }
                    else
                    {
                        // BIDLO and BIDHI let a bid set a new low or high.
                        locp = ((trule & InstEnums.TradeRules.BIDLO) != 0);
                        uplo = ((trule & InstEnums.TradeRules.BIDHI) != 0);

                        // BIDTRD treats the bid as a trade. A bid outside the day's range whose
                        // high/low flag is off downgrades to update_units = 2, which skips the
                        // trade fields; under HLRANGE it also skips the tick entry. When BIDTRD is
                        // off and ChkRap is set, the bid adds no tick entry.
                        if ((trule & InstEnums.TradeRules.BIDTRD) != 0)
                        {
                            bars = true;
                            update_units = 1;

                            // If marketTable.trule has SHOWRANGE, then bit can be reset.
                            if ((locp == false && (newPrice < inst.Low)) ||
                                (uplo == false && (newPrice > inst.High)))
                            {
                                update_units = 2;
                                if ((trule & InstEnums.TradeRules.HLRANGE) != 0)
                                {
                                    chkRep = false;
                                }
                            }
                        }
                        else if (inst.ChkRap == true) chkRep = false;
                    }

                    break;

                case 3:   // ask
                    {
                        // The ask case mirrors the bid case, using the ASKLO, ASKHI and ASKTRD
                        // rules and the bid as the MIDTRD partner.
                        clear_ask = false;
                        inst.AskSize = newTickSize;
                        inst.Ask = newPrice;
                        inst.AskTOD = timeOfDayRelativeToExchange;
                        inst.AskExch = newExch;

                        if ((trule & InstEnums.TradeRules.MIDTRD) != 0)
                        {
                            int temp2;
                            if ((temp2 = inst.Bid) != InstEnums.NoNum)
                            {
                                newPrice = (newPrice + temp2) >> 1;
                                uplo = locp = bars = true;
                                update_units = 1;
                            }
                        }
                        else
                        {
                            locp = ((trule & InstEnums.TradeRules.ASKLO) != 0);
                            uplo = ((trule & InstEnums.TradeRules.ASKHI) != 0);

                            if ((trule & InstEnums.TradeRules.ASKTRD) != 0)
                            {
                                bars = true;
                                update_units = 1;

                                // If marketTable.trule has SHOWRANGE, then bit can be reset.
                                if ((locp == false && (newPrice < inst.Low)) ||
                                    (uplo == false && (newPrice > inst.High)))
                                {
                                    update_units = 2;
                                    if ((trule & InstEnums.TradeRules.HLRANGE) != 0)
                                    {
                                        chkRep = false;
                                    }
                                }
                            }
                            else if (inst.ChkRap == true) chkRep = false;
                        }
                        break;
                    }

                // A settle counts as a trade update, may set a new high or low, and clears both
                // quotes. Only derivatives store it in Settle.
                case 4:   // settle
                    update_units = 1;
                    uplo = locp = true;
                    clear_bid = clear_ask = true;

                    // "SETTLE" is applicable to derivatives only.
                    // All other instrument types skip the update to "settle"
                    if (inst is LegacyDerivative) {
                        inst.Settle = newPrice;
                    }
                    break;
            }

            // Clearing writes the empty quote state: NoNum price, zero size, DAY time and a space
            // exchange.
            if (clear_bid)
            {
                inst.Bid = InstEnums.NoNum;
                inst.BidSize = 0;
                inst.BidTOD = LegacyInstrument.DAY;
                inst.BidExch = 32; // space
            }

            if (clear_ask) {
                inst.Ask = InstEnums.NoNum;
                inst.AskSize = 0;
                inst.AskTOD = LegacyInstrument.DAY;
                inst.AskExch = 32;  // space
            }

            // Bit 0x40 marks a new high. It is recomputed on each allowed test, and a price equal
            // to the current high still sets it.
            if (uplo) {
                newBate &= ~0x40;   // new high

                if (newPrice >= inst.High)
                {
                    newBate |= 0x40;
                    inst.High = newPrice;
                    update_units = 1;
                }
            }

            if (locp) {
                newBate &= ~0x80;   // new low

                // Bit 0x80 marks a new low. A stored low below -2147483640 is a special marker, so
                // the first real price always becomes the low.
                if (newPrice <= inst.Low ||
                    inst.Low < -2147483640)  // the first maxnum instrument
                {
                    newBate |= 0x80;
                    inst.Low = newPrice;
                    update_units = 1;
                }
            }

            // Update units indicates trade sequence, therefore skip this for a "new day" no trade - leads to blanks
            if (update_units > 0)
            {
                // update_units 1 records the trade fields. Value 2 leaves them alone but still
                // runs the volume, direction, counter and bar steps below.
                if (update_units == 1)
                {
                    // With no previous trade, the direction is measured against Prev.
                    if (compare_price == InstEnums.NoNum) compare_price = inst.Prev;

                    inst.Trade = newPrice;
                    inst.TradeTOD = timeOfDayRelativeToExchange;
                    inst.TradeExch = newExch;
                    inst.TradeSize = newTickSize;
                }

                // Because this API pass doesn't have all of the data as required, it's corrected on the other end...
                if (newTickVolume > 1 && inst.InstType.Type != 1)
                     inst.Volume = inst.TVol;

                // Ticks uses prev, so this check is needed - original comparison used is interesting (newPrice >pinst.Prev)
                if (newPrice > compare_price && !(compare_price < -2147483640))
                {
                    // Tick direction: a price above a real compare price sets 0x10 and clears
                    // 0x20, a price below sets 0x20 and clears 0x10, and an equal price clears
                    // both. With compare 100 and price 105, the bate gains 0x10 and UpTick grows
                    // by the tick volume. When the compare price is special, the direction bits
                    // keep their old values.
                    newBate &= ~0x20;   // down tick
                    newBate |= 0x10;    // up tick
                }
                else if (newPrice < compare_price)
                {
                    newBate &= ~0x10;
                    newBate |= 0x20;
                }
                else if (newPrice == compare_price)
                {
                    newBate &= ~0x10;
                    newBate &= ~0x20;
                }

                // set or clear the flag and collapse bits
                if (newExch == 0x40) {
                    // Exchange 0x40 sets 0x200 and clears 0x08, exchange 0x80 does the reverse,
                    // and any other exchange clears both.
                    newBate |= 0x200;
                    newBate &= ~0x08;
                } else if (newExch == 0x80) {
                    newBate &= ~0x200;
                    newBate |= 0x08;
                } else {
                    newBate &= ~0x200;
                    newBate &= ~0x08;
                }

                // TradeBate and Bate each get their own AspenBate built from the same word.
                inst.TradeBate = new AspenBate( newBate);
                inst.Bate = new AspenBate(newBate);

                // The tick volume, not the encoded size, feeds the up/down tick counters. An
                // unchanged price adds to neither.
                if ((newBate & 0x10) != 0)
                    inst.UpTick += newTickVolume;
                else if ((newBate & 0x20) != 0)
                    inst.DnTick += newTickVolume;

                // Net is the change from Prev (for example, 105 - 100 = 5) and is left alone while
                // Prev is special.
                if (! (inst.Prev < -2147483640))
                {
                    inst.Net = newPrice - inst.Prev;
                }

               	// The first real price of the day becomes the open.
               	if (inst.Open < -2147483640)
               	    inst.Open = newPrice;

                // Only trades, MIDTRD midpoints and BIDTRD/ASKTRD quotes set bars; settles do not
                // reach update_bars.
                if (bars) update_bars(inst, newPrice, newTime, newTickVolume);
            }
            else inst.Bate = new AspenBate(newBate);

            // check if this'll provoke a new null update
            if (chkRep)
            {
                // update_ticks appends the last price, time, size and bate to the tick array. A
                // false chkRep therefore suppresses only that entry, not the other updates.
                update_ticks(inst);
            }

            // Every call that reaches here ends with a fresh stamp from the shared counter and one
            // more cycle.
            inst.Tickstamp = ++curtickstamp;
            inst.Cycle++;
        }

        /// <summary>
        /// update bars - as based on iq2.pintra.update_bars() 
        /// </summary>
        /// <param name="inst">legacy instrument to be updated</param>
        /// <param name="newPrice">new trade price</param>
        /// <param name="newTime">new trade time</param>
        /// <param name="newTickVolume">new trade volume</param>
        private static void update_bars(LegacyInstrument inst, int newPrice, int newTime, int newTickVolume)
        {
            // Merges the price into the current bar stored in the record. The bar covers barWidth
            // units of LastTimeRaw starting at cbar.Time: a time inside that span extends the bar,
            // and a later one starts a new bar.
            BarBuffer cbar;
            int barWidth;

            // use configuration server intraday bar width in all cases  - theoretically 60 secs per bar
            barWidth = mellaRex.DefaultConfig.ServerIntradayBarWidth;  //bar_width;
            // CBar returns the cached decoded bar. The object is changed in place and then
            // assigned back, so the setter writes the bytes and drops the cache.
            cbar = inst.CBar;

            //set the current bar's time to 0 if necessary  - if bar time is greater than latest inst's last time - this can happen after a reload ot market data
            if (cbar.Time > inst.LastTimeRaw)
                cbar.Time = 0;  // clear current bar time

            // if we don't have a new bar then update the existing bar's values
            if (inst.LastTimeRaw < cbar.Time + barWidth)
            {
                // Inside the span. Example with barWidth 5 and cbar.Time 1000: a last time of 1004
                // stays in this bar because 1004 < 1005, while 1005 starts a new one.
                cbar.Close = newPrice;

                if (newPrice > cbar.High) cbar.High = newPrice;
                if (newPrice < cbar.Low) cbar.Low = newPrice;
                if (newTickVolume > 0) cbar.Ticks += newTickVolume;
            }
            else // set up a new bar
            {
                // A new bar starts with this price as open, high, low and close, and with this
                // tick's volume as its ticks, or 0 when the volume is not positive.
                if (newTickVolume > 0) cbar.Ticks = newTickVolume;
                else cbar.Ticks = 0;

                // The new bar's time is LastTimeRaw rounded down to a multiple of barWidth; for
                // example, 1007 with width 5 gives 1005.
                cbar.Close = cbar.Open = cbar.High = cbar.Low = newPrice;
				
                // Rounding on MTAB times is critical to get the open to compare with the right bar times
                cbar.Time = (inst.LastTimeRaw / barWidth) * barWidth;
            }
            inst.CBar = cbar;
        }

        /// <summary>
        /// update ticks - as based on iq2.pintra.update_ticks()
        /// </summary>
        /// <param name="inst"></param>
        private static void update_ticks(LegacyInstrument inst)
        {
            // Appends the latest trade to the tick array. Nothing is written when Last is a
            // special value or the raw last time is 0.
            int price;	// in 10ths

            if ((price = inst.Last) < -2147483640) return;

            int time;
            if ((time = inst.LastTimeRaw) == 0)
            {
                return;
            }

            // if the tick buffer is full, flush the base values by removing the oldest
            if (inst.TickCnt >= TICKBUFLEN)
            {
                // At 15 stored ticks, tick_flush runs and leaves TickCnt at 0, so the next tick
                // goes to slot 0 and TickCnt becomes 1; otherwise the tick goes to slot TickCnt.
                // The stored bate word combines the current bate with the last exchange shifted in
                // by AspenBate.shiftCharExchange, and the size is the raw encoded word.
                tick_flush(inst);
            }

            // Write latest tick into the next (as yet unused) position in the Ticka array in the specified instrument entry.
            int backNum = inst.TickCnt++;

            // Write a complete tick -- time, price, size and musage for oldest usable index.
            // Instead of using getters and setters (inefficient blocks of ~10-20 bytes to unpack a 2 byte #),
            // Use this value store and pack them together directly into the raw data for a speedy read write operation.
            inst.setFullTick(backNum, time, price, inst.LastSizeRaw, inst.Bate.PackedBate | AspenBate.shiftCharExchange((char)(inst.LastExch)));
        }

        /// <summary>
        /// tick_flush - as from iq2.produpt.tick_flush()
        /// </summary>
        /// <param name="inst"></param>
        private static void tick_flush(LegacyInstrument inst)
        {
            // The finally block sets TickCnt to 0 in every case, including when a copy throws and
            // the empty catch absorbs it. The move step runs only for a count below 15, while
            // update_ticks calls this method at a count of 15 or more.
            try
            {
                // move the remaining ticks of a partly filled buffer to the front
                if (inst.TickCnt < TICKBUFLEN)
                {
                    int offset;
                    // offset is the number of slots from TickCnt to the end; with TickCnt 5 it is
                    // 10.
                    offset = TICKBUFLEN - inst.TickCnt;
                    // Saves slots TickCnt to 14 (5 to 14 in the example) into the shared tmpBuf.
                    inst.copyTicksTo(inst.TickCnt, tmpBuf, offset);
                    for (int indx = 0; indx < inst.TickCnt; indx ++)
                    {
                        // Copies slots offset to 14 down into 0 to TickCnt - 1. With TickCnt 5,
                        // slots 10 to 14 go to 0 to 4.
                        inst.copyTick(offset + indx, indx);
                    }
                    // Writes the saved block back starting at slot TickCnt, which is slots 5 to 14
                    // in the example.
                    inst.copyTicksFrom(tmpBuf, inst.TickCnt, offset);
                }
            }
            catch (Exception)
            {
                // pass
            }
            finally
            {
                inst.TickCnt = 0;
            }
        }


        #region object maintainence
        /// <summary>
        /// Builds a successor from a server record update. A message of exactly 512 bytes replaces
        /// the whole record. Otherwise it is a delta over a copy of this record, read as repeated
        /// pairs of a skip byte and a length byte, each pair followed by that many data bytes.
        /// </summary>
        public LegacyInstrument UpdateFromNotice(byte[] msg, int msgLen, int checkSum)
        {
            byte[] newRawData;
            LegacyInstrument newInst;

            // create a new raw byte array from the last instrument and the notice
            newRawData = myByteArraySet.getByteArray();

            // msg must hold at least MTAB_BLK_SZ bytes in this case.
            if (msgLen == MTAB_BLK_SZ)
            {
                Array.Copy(msg, 0, newRawData, 0, MTAB_BLK_SZ);
            }
            else
            {
                myRawData.CopyTo(newRawData, 0);
                // apply the update
                int offset, di;
                offset = 0;
                // MTAB is 512 bytes and must always come through that way to satisfy checksum...

                di = 0;
                // Parsing stops at the smaller of msgLen and msg.Length.
                int msgEnd = Math.Min(msgLen, msg.Length);
                do
                {
                    if (di >= msgEnd) break;
                    // Example: the bytes 10, 4, a, b, c, d, 2, 1, e skip to offset 10, copy a to d
                    // into 10 to 13 and move on to 14, then skip 2 to 16 and copy e into 16,
                    // ending at offset 17.
                    offset += msg[di++];  // move up the offset counter by the offset counter number
                    if (offset >= MTAB_BLK_SZ) break;
                    if (di >= msgEnd) break;
                    // A length of 0 copies nothing, so a (skip, 0) pair only advances the offset.
                    // This lets skips longer than 255 be chained.
                    int len = msg[di++];  // grap copy size length
                    if (len > 0)
                    {
                        // A length that would run past the record end or past the message stops
                        // parsing. Bytes copied before that point stay applied.
                        if (len > MTAB_BLK_SZ - offset || len > msgEnd - di) break;
                        Array.Copy(msg, di, newRawData, offset, len);
                        offset += len;
                        di += len;
                    }
                } while (offset < MTAB_BLK_SZ);
            }
            // do the new object
            newInst = LegacyInstrumentUpdateFactory(newRawData);
            // The factory's constructor has already copied newRawData into its own pooled array,
            // so the temporary array goes back to the pool here.
            myByteArraySet.recycleByteArray(newRawData);

            return newInst;
        }
        #endregion

        /// <summary>
        /// LegacyContractRawBytes returns the raw 512 byte instrument.
        /// </summary>
        internal override byte[] LegacyContractRawBytes
        {
            // Returns the live record array itself, so writes through it change this instance.
            get { return myRawData; }
        }

        /// <summary>
        /// for size processing - from php/_helpers/sizeCheck.inc
        /// </summary>
        /// <param name="origSize"></param>
        /// <returns></returns>
        internal static int sizeCheck(int origSize)
        {
            // Decodes a stored size word: the low 15 bits are the count and bit 0x8000 means
            // hundreds. 0x8005 gives 5 * 100 = 500, 250 stays 250, and 0x8000 gives 0.
            int newSize;
            newSize = origSize & MAX_BID_ASK_DELTA;  // & 32767
            if ((origSize & 32768) != 0) // & 0x8000
            {
                newSize *= 100;
            }
            return newSize;
        }

        /// <summary>
        /// for size processing - from php/_helpers/sizeCheck.inc
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        private static int reverseSizeCheck(int size) {
            // Encodes a size for storage, the inverse of sizeCheck for multiples of 100. 500
            // becomes 5 | 0x8000 = 0x8005, 250 stays 250, and 0 becomes 0x8000, which decodes back
            // to 0.
            if (size % 100 == 0) {
                size /= 100;
                size |= 0x8000;
            }
            return size;
        }

        
        #region static contract type methods
        private static bool getIsBond(int type) 
        { // mask T_BOND constant
            // Bonds are detected from the type word; the other kinds are detected from the union
            // mask.
            return (type & T_BOND) != 0; 
        }

        private static bool getIsStock(int mask){   // & M_STK constant
            return (mask & M_STK) != 0;
        }
        private static bool getIsForex(int mask){   // & M_FX constant
            return (mask & M_FX) != 0;
        }
        private static bool getIsIndex(int mask){   // & M_IX constant
            return (mask & M_IX) != 0;
        }
        private static bool getIsFuture(int mask){   // & M_FUT constant
            return (mask & M_FUT) != 0;
        }
        private static bool getIsOption(int mask){   // & M_OPT constant
            return (mask & M_OPT) != 0;
        }
        private static bool getIsSpread(int mask){   // & M_SPR constant
            return (mask & M_SPR) != 0;
        }
        #endregion

        #region base inst information
        internal override int LegacyInstrumentSize {
            get { return MTAB_BLK_SZ; }
        }

        #region rules of  engagement
        public override int MaxPeriods
        {
            get { return MAXPERIODS; }
        }

        public override int MaxBidAsk
        {
            get { return MAX_BID_ASK; }
        }

        public override int MaxBidAskDelta
        {
            get { return MAX_BID_ASK_DELTA; }
        }

        public override int MaxDivs
        {
            get { return MAX_DIV; }
        }

        public override int MaxForwards
        {
            get { return MAX_FORWARDS; }
        }

        public override int MaxSesHighLows
        {
            get { return MAX_SES_HIGH_LOWS; }
        }

        /// <summary>
        /// 15 ticks, filling bytes 332 to 511.
        /// </summary>
        public override int TickBufLen
        {
            get { return TICKBUFLEN; }
        }
        #endregion


        // this is the server-side integer instrument number
        // do not confuse with 'instNum', which is only within the local Cache and opaque to the
        // data provider.
        /// <summary>
        /// instrument number (inum) as assigned by server
        /// </summary>
        public override int ServerInum
        {
            get { return inum; }
        }

        internal override string Symbol {
            get {
                // Decoded once and cached, so later writes to the symbol bytes are not seen by
                // this getter.
                if (mySymbol == null)
                {
                   mySymbol =  BytePacker.unpackString(myRawData, SYMBOL_OFFSET);
                }
                return mySymbol;
            }
        }

        internal override string Description {
            get {
                if (myDescription == null)
                {
                    // The description is read from the same 42-byte area as the symbol, starting
                    // one byte past the symbol's length. It is also cached after the first read.
                    myDescription = BytePacker.unpackString(myRawData, SYMBOL_OFFSET + Symbol.Length + 1);
                }
                return myDescription;
            }
            set
            {
                // Writes at the same position the getter reads, passing value.Length + 1 as the
                // length.
                BytePacker.writeString(myRawData, value, SYMBOL_OFFSET + Symbol.Length + 1, (value.Length+1));
            }
        }

        /// <summary>
        /// flags flex contracts - instead of notices
        /// </summary>
        public override bool IsFlex {
            get { return isFlex; }
            set { isFlex = value; }
        }

    
        /// <summary>
        /// Reads the 2-byte exchange number at offset 76 directly from the record on each call.
        /// </summary>
        public override int ExchNum {
            get { return BytePacker.unpack2ByteNum(myRawData, EXCHANGE_OFFSET); }
        }

        internal override void SetExchNum(int value) {
            BytePacker.pack2ByteNum(myRawData, EXCHANGE_OFFSET, value);
        }

        /// <summary>
        /// Built from the same type word the factory tests for the bond bit.
        /// </summary>
        public override InstrumentType InstType {
            get { return InstrumentType.getInstrument(BytePacker.unpack2ByteNum(myRawData, TYPE_OFFSET)); }
        }

        public override float Dollars {
            // The 4 float bytes are read with BitConverter, so they follow the machine's byte
            // order, while the other numeric fields go through BytePacker.
            get { return BitConverter.ToSingle(myRawData, DOLLARS_OFFSET); }
        }

        public override void SetDollars(float value) {
            Array.Copy(BitConverter.GetBytes(value), 0, myRawData, DOLLARS_OFFSET, DOLLARS_LEN);
        }

        public override int Volatility {
            get { return BytePacker.unpack2ByteNum(myRawData, VLTY_OFFSET); }
        }

        internal override void SetVolatility(int value) {
            BytePacker.pack2ByteNum(myRawData, VLTY_OFFSET, value);
        }

        /// <summary>
        /// Trade rules are read from the record on each access, so do_last_put_con sees the rules
        /// of the copied record.
        /// </summary>
        public override InstEnums.TradeRules TradeRules {
            get { return (InstEnums.TradeRules)BytePacker.unpack2ByteNum(myRawData, TRULE_OFFSET); }
        }


        public override InstEnums.ScaleFactors Scale {
            get {
                // Scale and the flags below test the scale word cached by init, not the record
                // bytes.
                return (InstEnums.ScaleFactors)((int)scale_mask & SCALE_MASK);
            }
        }

        internal override void SetScale(InstEnums.ScaleFactors value)
        {
            // Replaces only bits 0 to 4, keeps the other flags, and writes the whole word back.
            // For example, scale_mask 0x0823 with value 5 becomes 0x0825.
            scale_mask &= ~SCALE_MASK;
            scale_mask |= ((int)value & SCALE_MASK);
            BytePacker.pack2ByteNum(myRawData, SCALE_OFFSET, scale_mask);
        }

        public override bool Delayed {
            get { return (scale_mask & DELAYED_MASK) != 0; }
        }

        public override bool CashSettlement {
            get { return (scale_mask & CASH_SETTLE_MASK) != 0; }
        }

        public override bool UserExpire {
            get { return (scale_mask & USER_EXPIRE_MASK) != 0; }
        }

        /// <summary>
        /// Bits 8 and 9 give a value from 0 to 3; for example, a word of 0x0200 gives 2.
        /// </summary>
        public override int TSAdjust {
            get { return (scale_mask & TSADJUST_MASK) >> TSADJUST_SHIFT; }
        }

        public override bool Shift {
            get { return (scale_mask & SHIFT_MASK) != 0; }
        }

        public override bool Base100 {
            get { return (scale_mask & BASE100_MASK) != 0; }
        }

        internal override void SetBase100(bool value) {
            // Same read-modify-write as SetScale, for the single BASE100 bit.
            scale_mask &= ~BASE100_MASK;
            if (value) scale_mask |= BASE100_MASK;
            BytePacker.pack2ByteNum(myRawData, SCALE_OFFSET, scale_mask);
        }

        public override bool Half64ths {
            get { return (scale_mask & HALF64_MASK) != 0; }
        }

        public override bool InInfoFile {
            get { return (scale_mask & INFO_FILE_MASK) != 0; }
        }

        public override bool YesterdaysVol {
            get { return (scale_mask & YEST_VOL_MASK) != 0; }
        }

        public override bool YesterdaysOI {
            get { return (scale_mask & YOI_VOL_MASK) != 0; }
        }

        /// <summary>
        /// Single-byte fields are read straight from the record and range from 0 to 255.
        /// </summary>
        public override int HolidayID {
            get { return myRawData[HOL_ID_OFFSET]; }
        }

        public override int Usage {
            get { return myRawData[USAGE_OFFSET]; }
        }

        public override int CurrencyType {
            get { return myRawData[CURTYPE_OFFSET]; }
        }

        internal override void SetCurrencyType(int value) {
            myRawData[CURTYPE_OFFSET] = (byte)value;
        }

        /// <summary>
        /// The tick stamp and cycle are written on every price update and day change.
        /// </summary>
        public override int Tickstamp {
            get { return BytePacker.unpack4ByteNum(myRawData, TICKSTAMP_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, TICKSTAMP_OFFSET, value); }
        }

        public override int Cycle {
            get { return BytePacker.unpack2ByteNum(myRawData, CYCLE_OFFSET); }
            set { BytePacker.pack2ByteNum(myRawData, CYCLE_OFFSET, value); }
        }

        /// <summary>
        /// Stored as a 2-byte day count since 1900. RawDOC exposes the same number for the weekday
        /// test in updateMtabField.
        /// </summary>
        public override DateTime UpDOC {
            get { return AspenDate.daysSince1900Factory(BytePacker.unpack2ByteNum(myRawData, UPDOC_OFFSET)); }
        }

        private int RawDOC {
            get { return BytePacker.unpack2ByteNum(myRawData, UPDOC_OFFSET); }
        }

        private void packUpDOC(int value) {
            BytePacker.pack2ByteNum(myRawData, UPDOC_OFFSET, value);
        }

        /// <summary>
        /// Price fields are 4-byte ints read and written directly in this instance's record array.
        /// </summary>
        public override int Last {
            get { return BytePacker.unpack4ByteNum(myRawData, LAST_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, LAST_OFFSET, value); }
        }

        public override int Trade {
            get { return BytePacker.unpack4ByteNum(myRawData, TRADE_OFFSET);}
            set { BytePacker.pack4ByteNum(myRawData, TRADE_OFFSET, value); }
        }

        public override int Bid {
            get { return BytePacker.unpack4ByteNum(myRawData, BID_OFFSET);}
            set {BytePacker.pack4ByteNum(myRawData, BID_OFFSET, value); }
        }

        public override int Ask {
            get { return BytePacker.unpack4ByteNum(myRawData, ASK_OFFSET);}
            set {BytePacker.pack4ByteNum(myRawData, ASK_OFFSET, value); }
        }

        public override int High {
            get { return BytePacker.unpack4ByteNum(myRawData, HIGH_OFFSET);}
            set {BytePacker.pack4ByteNum(myRawData,HIGH_OFFSET, value); }
        }

        public override int Low {
            get { return BytePacker.unpack4ByteNum(myRawData, LOW_OFFSET);}
            set {BytePacker.pack4ByteNum(myRawData, LOW_OFFSET, value); }
        }

        public override int Prev {
            get { return BytePacker.unpack4ByteNum(myRawData, PREV_OFFSET);}
            set {BytePacker.pack4ByteNum(myRawData,PREV_OFFSET, value); }
        }

        public override int Net {
            get { return BytePacker.unpack4ByteNum(myRawData, NET_OFFSET);}
            set { BytePacker.pack4ByteNum(myRawData, NET_OFFSET, value); }
        }

        public override int Open {
            get { return BytePacker.unpack4ByteNum(myRawData, OPEN_OFFSET);}
            set { BytePacker.pack4ByteNum(myRawData, OPEN_OFFSET, value); }
        }

        // Note: not a legacy market table element
        public override int VWAP {
            // VWAP always reads 0 and ignores writes in this class.
            get { 
                //to avoid crash until changes of dcm is properly integrated
                return 0;
                }
			set {
			    }
        }

        public override DateTime LastTime {
            get { return AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myRawData, LAST_TIME_OFFSET));}
        }

        // Value is in the same field as hack
        public override int Value {
            get { return BytePacker.unpack4ByteNum(myRawData, VALUE_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, VALUE_OFFSET, value); }
        }

        /// <summary>
        /// LastTimeRaw - flushable field, use LastTime in clients
        /// </summary>
        private int LastTimeRaw {
            // Raw minutes since 1900, the scale used by update_bars, update_ticks and AS_chksum's
            // conversion.
            get { return BytePacker.unpack4ByteNum(myRawData, LAST_TIME_OFFSET); }
        }
        /// <summary>
        /// LastTimeRaw - flushable field, use LastTime in clients
        /// </summary>
        /// <param name="value"></param>
        private void packLastTime(int value) {
            BytePacker.pack4ByteNum(myRawData, LAST_TIME_OFFSET, value);
        }

        /// <summary>
        /// Bits 0 to 4 of the cached scale factor word. The flags below test higher bits of the
        /// same word.
        /// </summary>
        public override int ScaleFactor {
            get { return (int)(scale_factor & SCALE_FACTOR_MASK); }
        }

        public override bool MultDiv {
            get { return (scale_factor & MULT_DIV_MASK) != 0; }
        }

        public override bool Volume1 {
            get { return (scale_factor & VOL1_MASK) != 0; }
        }

        public override bool SpansWE {
            get { return (scale_factor & SPANSWE_MASK) != 0; }
        }

        public override bool OptHasYearCode {
            get { return (scale_factor & OPT_YEAR_MASK) != 0; }
        }

        public override bool EquityMonthCodes {
            get { return (scale_factor & EQ_MONTH_MASK) != 0; }
        }

        public override bool FeedSetOCA {
            get { return (scale_factor & FEED_OCA_MASK) != 0; }
        }

        public override bool Stale {
            get { return (scale_factor & STALE_MASK) != 0; }
        }

        public override int Volume {
            get { return BytePacker.unpack4ByteNum(myRawData, VOLUME_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, VOLUME_OFFSET, value); }
        }

        public override int TVol {
            get { return BytePacker.unpack4ByteNum(myRawData, TVOL_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, TVOL_OFFSET, value); }
        }

        public override int DnTick {
            get { return BytePacker.unpack4ByteNum(myRawData, DNTICK_OFFSET);}
            set { BytePacker.pack4ByteNum(myRawData, DNTICK_OFFSET, value); }
        }

        public override int UpTick {
            get { return BytePacker.unpack4ByteNum(myRawData, UPTICK_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, UPTICK_OFFSET, value); }
        }

        public override int High52 {
            get { return BytePacker.unpack4ByteNum(myRawData, HIGH52_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, HIGH52_OFFSET, value); }
        }

        public override int Low52 {
            get { return BytePacker.unpack4ByteNum(myRawData, LOW52_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, LOW52_OFFSET, value); }
        }

        /// <summary>
        /// Returns the same stored value as High52.
        /// </summary>
        public override int MidPrice {
            get { return High52; }
        }

        /// <summary>
        /// Reads the VALUE bytes, since HACK_OFFSET equals VALUE_OFFSET.
        /// </summary>
        public override int Adjust {
            get { return BytePacker.unpack4ByteNum(myRawData,HACK_OFFSET); }
        }

        #region CBar
        public override BarBuffer CBar
        {
            get
            {
                // Decodes the six bar ints on first access and reuses that object until the setter
                // clears it.
                if (cached_CBar == null) cached_CBar = new BarBuffer(
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET), //low
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 4), //open
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 8), // high
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 12), // close
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 16), //ticks
                        BytePacker.unpack4ByteNum(myRawData, CBAR_OFFSET + 20)// time
                );
                return cached_CBar;
            }
            set
            {
                // Writes in the same order the getter reads: low, open, high, close, ticks, time.
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 0, value.Low);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 4, value.Open);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 8, value.High);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 12, value.Close);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 16, (int)value.Ticks);
                BytePacker.pack4ByteNum(myRawData, CBAR_OFFSET + 20, value.Time);
                // Clearing the cache makes the next read decode the bytes just written.
                cached_CBar = null;
            }
        }
        #endregion

        // Equity specific
        public override int HoldPrice {
            get { return BytePacker.unpack4ByteNum(myRawData, HOLD_PRICE_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, HOLD_PRICE_OFFSET, value); }
        }

        public override int HoldLast {
            get { return BytePacker.unpack4ByteNum(myRawData, HOLD_LAST_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, HOLD_LAST_OFFSET, value);  }
        }

        public override DateTime HoldTime {
            get { return AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myRawData, HOLD_TIME_OFFSET));}
        }
        public void pack_HoldTime(int holdtime)
        {
            BytePacker.pack4ByteNum(myRawData, HOLD_TIME_OFFSET, holdtime);
        }

        public override int HoldSize {
            // Size getters decode with sizeCheck, while the setters store the encoded word as
            // given, so callers pass values from reverseSizeCheck.
            get { return sizeCheck(BytePacker.unpack2ByteNum(myRawData, HOLD_SIZE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, HOLD_SIZE_OFFSET, value); }
        }

        public override AspenBate HoldBate {
            get { return new AspenBate(BytePacker.unpack2ByteNum(myRawData, HOLD_BATE_OFFSET)); }
        }
        public void pack_HoldBate(int holdbate)
        {
            BytePacker.pack2ByteNum(myRawData, HOLD_BATE_OFFSET, holdbate);
        }

        public override int AvgDelta {
            get { return BytePacker.unpack2ByteNum(myRawData, AVG_DELTA_OFFSET); }
            set { BytePacker.pack2ByteNum(myRawData, AVG_DELTA_OFFSET, value); }
        }

        private void ClearBate() {
            // Clears only the bate word; TradeBate and the hold bate keep their values.
            BytePacker.pack2ByteNum(myRawData, BATE_OFFSET, 0); 
        }

        /// <summary>
        /// Each read builds a new AspenBate from the stored word, so the record changes only
        /// through the setter.
        /// </summary>
        public override AspenBate Bate {
            get { return new AspenBate(BytePacker.unpack2ByteNum(myRawData, BATE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, BATE_OFFSET, value.PackedBate); }
        }

        public override int LastSize {
            get { return sizeCheck(BytePacker.unpack2ByteNum(myRawData, LAST_SIZE_OFFSET));}
            set { BytePacker.pack2ByteNum(myRawData, LAST_SIZE_OFFSET, value); }
        }

        /// <summary>
        /// The undecoded size word, copied into tick entries as it is.
        /// </summary>
        private int LastSizeRaw {
            get { return BytePacker.unpack2ByteNum(myRawData, LAST_SIZE_OFFSET); }
        }

        public override int TradeSize {
            // A raw word of 0 reads as NoNum, and any other word is decoded. last_put_con relies
            // on this to detect a missing size.
            get { return (BytePacker.unpack2ByteNum(myRawData, TRADE_SIZE_OFFSET) == 0) ? InstrumentData.NoNum : sizeCheck(BytePacker.unpack2ByteNum(myRawData, TRADE_SIZE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, TRADE_SIZE_OFFSET, value); }
        }

        public override int BidSize {
            get { return (BytePacker.unpack2ByteNum(myRawData, BID_SIZE_OFFSET) == 0) ? InstrumentData.NoNum : sizeCheck(BytePacker.unpack2ByteNum(myRawData, BID_SIZE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, BID_SIZE_OFFSET, value); }
        }

        public override int AskSize {
            get { return (BytePacker.unpack2ByteNum(myRawData, ASK_SIZE_OFFSET) == 0) ? InstrumentData.NoNum : sizeCheck(BytePacker.unpack2ByteNum(myRawData, ASK_SIZE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, ASK_SIZE_OFFSET, value); }
        }

        public override int TradeTOD {
            get { return BytePacker.unpack2ByteNum(myRawData, TRADE_TOD_OFFSET); }
            set { BytePacker.pack2ByteNum(myRawData, TRADE_TOD_OFFSET, value); }
        }

        public override int BidTOD {
            get { return BytePacker.unpack2ByteNum(myRawData, BID_TOD_OFFSET);}
            set { BytePacker.pack2ByteNum(myRawData, BID_TOD_OFFSET, value); }
        }

        public override int AskTOD {
            get { return BytePacker.unpack2ByteNum(myRawData, ASK_TOD_OFFSET);}
            set { BytePacker.pack2ByteNum(myRawData, ASK_TOD_OFFSET, value); }
        }

        /// <summary>
        /// The tick count is one byte; update_ticks flushes before the count passes 15.
        /// </summary>
        public override int TickCnt {
            get { return myRawData[TICKCNT_OFFSET];}
            set { myRawData[TICKCNT_OFFSET] = (byte)value;}
        }

        /// <summary>
        /// Exchange codes are single bytes, and 32 (a space) marks an empty code.
        /// </summary>
        public override int LastExch {
            get { return myRawData[LAST_EXCH_OFFSET]; }
            set { myRawData[LAST_EXCH_OFFSET] = (byte)value; }
        }

        public override int TradeExch {
            get { return myRawData[TRADE_EXCH_OFFSET]; }
            set { myRawData[TRADE_EXCH_OFFSET] = (byte)value; }
        }

        public override int BidExch {
            get { return myRawData[BID_EXCH_OFFSET]; }
            set { myRawData[BID_EXCH_OFFSET] = (byte)value; }
        }

        public override int AskExch {
            get { return myRawData[ASK_EXCH_OFFSET]; }
            set { myRawData[ASK_EXCH_OFFSET] = (byte)value; }
        }

        // CONDITION_OFFSET
        public override int Condition {
            get { return myRawData[CONDITION_OFFSET]; }
            set { myRawData[CONDITION_OFFSET] = (byte)value; }
        }

        // xlists functions:: xlists is a merged word of bits and ints

        /// <summary>Save xlists bits</summary>
        private void flushXlistsField() {
            // Writes the cached xlists word to offset 229.
            BytePacker.pack2ByteNum(myRawData, XLISTS_OFFSET, xlists);
        }

        /// <summary>
        /// The low 3 bits, giving 0 to 7.
        /// </summary>
        public override int XLists {
            get { return xlists & XLISTS_MASK; }
        }

        public override bool CheckTics {
            get { return (xlists & CHECK_TICS_MASK) != 0; }
        }

        public override bool NewDay {
            get { return (xlists & NEWDAY_MASK) != 0; }
            set {
                // Setters that flush keep the cached word and the record bytes in step.
                xlists &= ~NEWDAY_MASK;     // reset bit
                if (value) xlists |= NEWDAY_MASK;
                flushXlistsField();
            }
        }

        public override bool Active {
            get { return (xlists & ACTIVE_MASK) != 0; }
        }

        public override bool OptUList {
            get { return (xlists & OPT_ULIST_MASK) != 0; }
        }

        public override bool VolFlag {
            get { return (xlists & VOL_FLAG_MASK) != 0; }
        }

        public override bool NewsAlert {
            get { return (xlists & NEWS_ALERT_MASK) != 0; }
            set {
                xlists &= ~NEWS_ALERT_MASK;     // reset bit
                if (value) xlists |= NEWS_ALERT_MASK;
                flushXlistsField();
            }
        }

        public override bool High52Alert {
            get { return (xlists & HIGH52_ALERT_MASK) != 0; }
            set {
                // Changes only the cached word. The record keeps the old bit until a later flush
                // writes xlists.
                if (value) xlists |= HIGH52_ALERT_MASK; else xlists &= ~HIGH52_ALERT_MASK;
            }
        }

        /// <summary>
        /// Any nonzero value sets the bit, and the word is then flushed to the record.
        /// </summary>
        private void packHigh52Alert(int value) {
            if (value != 0) xlists |= HIGH52_ALERT_MASK; else xlists &= ~HIGH52_ALERT_MASK;
            flushXlistsField();
        }

        public override bool Low52Alert {
            get { return (xlists & LOW52_ALERT_MASK) != 0; }
            set {
                if (value) xlists |= LOW52_ALERT_MASK; else xlists &= ~LOW52_ALERT_MASK;
            }
        }

        private void packLow52Alert(int value) {
            if (value != 0) xlists |= LOW52_ALERT_MASK; else xlists &= ~LOW52_ALERT_MASK;
            flushXlistsField();
        }

        public override bool InBasket {
            get { return (xlists & IN_BASKET_MASK) != 0; }
        }

        public override bool WSInSync {
            get { return (xlists & WS_IN_SYNCH_MASK) != 0; }
        }

        public override bool ChkRap {
            get { return (xlists & CHK_RAP_MASK) != 0; }
        }

        public override bool FeedRsvd1 {
            get { return (xlists & FEED_RSVD1_MASK) != 0; }
        }

        public override bool FeedRsvd2 {
            get { return (xlists & FEED_RSVD2_MASK) != 0; }
        }
        // end xlists functions

        // TradeBate
        public override AspenBate TradeBate {
            // Written together with Bate at the end of a trade update in do_last_put_con.
            get { return new AspenBate( BytePacker.unpack2ByteNum(myRawData, TRADE_BATE_OFFSET)); }
            set { BytePacker.pack2ByteNum(myRawData, TRADE_BATE_OFFSET, value.PackedBate); }
        }

        // MinTick
        public override int MinTick {
            get { return BytePacker.unpack2ByteNum(myRawData, MIN_TICK_OFFSET); }
        }
        internal override void SetMinTick(int value) {
            BytePacker.pack2ByteNum(myRawData, MIN_TICK_OFFSET, value);
        }
        #endregion base

        #region Union Items
        // Ticka array index 
        protected override TimeAndSalesTick getTick(int indx) {
                // Tick i starts at 332 + 12 * i (tick 2 at 356, for example). The time is
                // converted from minutes since 1900 and the size word is decoded with sizeCheck.
                int offset = TICKA_OFFSET + (indx * TICK_SIZE);
                return new TimeAndSalesTick(              
                    AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myRawData, offset + 4)),  // Time - minutes since 1900
                    BytePacker.unpack4ByteNum(myRawData, offset),  // Price
                    LegacyInstrument.sizeCheck(BytePacker.unpack2ByteNum(myRawData, offset + 8)), // Size
                    new AspenBate(BytePacker.unpack2ByteNum(myRawData, offset + 10))   // Bate
                );
        }

        /// <summary>
        /// Copies one 12-byte tick slot within the record; used by tick_flush.
        /// </summary>
        private void copyTick(int sourceIndx, int destIndx)
        {
            int sourceOffset = TICKA_OFFSET + (sourceIndx * TICK_SIZE);
            int destOffset = TICKA_OFFSET + (destIndx * TICK_SIZE);
            Array.Copy(myRawData, sourceOffset, myRawData, destOffset, TICK_SIZE);
        }

        /// <summary>
        /// copyTicksTo - copy a ticka array from the index to a given size to a destination
        /// </summary>
        /// <param name="sourceIndx"></param>
        /// <param name="destArray"></param>
        /// <param name="count"></param>
        private void copyTicksTo(int sourceIndx, byte[] destArray, int count) {
            // Copies count ticks starting at sourceIndx to the start of destArray, which must hold
            // count * 12 bytes.
            int sourceoffset = TICKA_OFFSET + (sourceIndx * TICK_SIZE);
            Array.Copy(myRawData, sourceoffset, destArray, 0, count * TICK_SIZE);
        }
        /// <summary>
        /// copyTicksFrom - copy a given number of ticks from a source into the ticka array at the index
        /// </summary>
        /// <param name="destIndx"></param>
        /// <param name="sourceArray"></param>
        /// <param name="count"></param>
        private void copyTicksFrom(byte[] sourceArray, int destIndx, int count) {
            // Reverse of copyTicksTo: count ticks from the start of sourceArray land at destIndx.
            int destoffset = TICKA_OFFSET + (destIndx * TICK_SIZE);
            Array.Copy(sourceArray, 0, myRawData, destoffset, count * TICK_SIZE);
        }


        // Tick bate only
        private AspenBate getTickBate(int indx){
                // The bate word at +10 of the tick slot, as read and set by
                // filter_previous_settle.
                int offset = TICKA_OFFSET + (indx * TICK_SIZE);
                return new AspenBate(BytePacker.unpack2ByteNum(myRawData, offset + 10));  // ticka.bate;  
        }

        private void setTickBate(int indx, int bate) {
            int offset = TICKA_OFFSET + (indx * TICK_SIZE);
            BytePacker.pack2ByteNum(myRawData, offset + 10, bate);
        }

        // Tick set all data
        private void setFullTick(int indx, int date, int price, int checkedSize, int bate) {
            // Writes price, time, encoded size and bate into one slot, matching the layout getTick
            // reads.
            int offset = TICKA_OFFSET + (indx * TICK_SIZE);

            BytePacker.pack4ByteNum(myRawData, offset, price);
            BytePacker.pack4ByteNum(myRawData, offset + 4, date);
            BytePacker.pack2ByteNum(myRawData, offset + 8, checkedSize);
            BytePacker.pack2ByteNum(myRawData, offset + 10, bate);
        }

        internal override void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ) {
                // The cached session times are dropped first, so the next read sees the new entry.
                ClearCachedOpenCloseTimes();
                // trading results
                int local_offset = OPN_CLS_OFFSET + (indx * OPN_CLS_SIZE);
                // Entry indx starts at 54 + 5 * indx. Open and close are 2-byte values and the
                // zone is a single byte.
                BytePacker.pack2ByteNum(myRawData, local_offset, openTime);
                BytePacker.pack2ByteNum(myRawData, local_offset + 2, closeTime);
                myRawData[local_offset + 4] = (byte)tZ;
        }

        protected override OpenCloseTime getOpenCloseTime(int indx) {
                int local_offset = OPN_CLS_OFFSET + (indx * OPN_CLS_SIZE);
                // Open and close are read as signed 2-byte values. Equal values mean the entry
                // holds no session, and OpenCloseTime.Empty is returned.
                int OpenTime = BytePacker.unpack2ByteSigned(myRawData, local_offset);
                int ClosingTime = BytePacker.unpack2ByteSigned(myRawData, local_offset + 2);

                if (OpenTime == ClosingTime)  // no session, so no limits?
                {
                    return OpenCloseTime.Empty;
                }
                else
                {
                    int TZInfo = myRawData[local_offset + 4];
                    return new OpenCloseTime(OpenTime, ClosingTime, TZInfo);
                }
        }
        #endregion

        #region EQUITY Only
        /// <summary>
        /// Union and type-specific members from here on return fixed defaults (0, false, empty
        /// strings or zeroed structures) and ignore writes in this class.
        /// </summary>
        public override int BidAskBase {
            get { return 0; }
        }

        public override int EPS {
            get { return 0; }
            set { }
        }

        public override int DivType {
            get { return 0; }
        }

        public override int MarketCenter {
            get { return 0; }
        }

        public override int BidTickInd {
            get { return 0; }
        }

        #region STOCK Spec - bid ask
        // union with: TradeSide // Use 0x0500 for this union fields '  '05' '0050 search
        public override int TradeSide {
            get { return 0; }
            set { }
        }

        // ==> MTAB::union_field - moved merging to MTAB+26

        protected override BidAsk getStockBid(int indx)
        {
            // Depth-of-book reads give a NoNum price, zero size and false here, whatever the
            // index.
            return new BidAsk(InstrumentData.NoNum, 0, 0, false);
        }

        protected override BidAsk getStockAsk(int indx)
        {
            return new BidAsk(InstrumentData.NoNum, 0, 0, false);
        }
        #endregion

        // ==> MTAB::union_field - moved merging to MTAB+57

        protected override Dividend getDividend(int indx) {
            return new Dividend(0, 0, 0);  // Dividend not used so far
        }
        #endregion

        #region BOND ONLY
        // ==> MTAB::union_field - moved merging to MTAB+24

        public override float Yield {
            get { return 0; }
            set { }
        }

        public override float BYield {
            get { return 0; }
            set { }
        }

        public override float AYield {
            get { return 0; }
            set { }
        }

        public override float YieldHst {
            get { return 0; }
            set { }
        }

        public override float YieldChg {
            get { return 0; }
            set { }
        }

        public override int Coupon {
            get { return 0; }
        }

        public override string Issuer {
            get { return ""; }
        }

        public override int Rating {
            get { return 0; }
        }

        public override int Payments {
            get { return 0; }
        }

        public override int Mature {
            get { return 0; }
        }

        public override int CallDate {
            get { return 0; }
        }

        public override string Bank {
            get { return ""; }
        }
        #endregion

        #region FOREX ONLY
        public override int FxDOC {
            get { return 0; }
        }

        public override int FxMod {
            get { return 0; }
        }

        public override int FxPre {
            get { return 0; }
        }

        public override int FxPost {
            get { return 0; }
        }


        public override int TS1Low {
            get { return 0; }
        }
        #endregion


        #region  DERIV ONLY

        #region LIST ONLY
        public override int FwdTerm {
            get { return 0; }
        }

        #region Forwards
        // union with: int UCode  // Underlying for future contracts

        public override string ContribID {
            get { return ""; }
        }


        protected override int getForward(int indx) {
            return 0;
        }
        #endregion
        #endregion

        #region List specific, but also used by stocks!
        public override int Settle {
            get { return 0; }
            set { }
        }

        public override int OI {
            get { return 0; }
            set { }
        }
        #endregion


        #region COMMODITY ONLY

        public override int Open2 {
            get { return 0; }
            set { }
        }

        public override int Close {
            get { return 0; }
            set { }
        }

        public override int Close2 {
            get { return 0; }
            set { }
        }

        public override int TotOI {
            get { return 0; }
            set { }
        }

        public override int TotVol {
            get { return 0; }
            set { }
        }
        #endregion

        #region Commodity Ticks
        /// <summary>
        /// Expire reads DateTime.MinValue, and both expiry setters are empty here.
        /// </summary>
        public override DateTime Expire { get { return DateTime.MinValue; } }        
        
        internal override void SetExpire(DateTime value) {
        }
        internal override void pack_Expire(int value) {
        }
        #endregion
        #endregion DERIV ONLY

        #region LIST & INDEX

        public override int Ask5Price {
            get { return 0; }
        }

        public override int Ask5Size {
            get { return 0; }
        }

        public override int Bid5Price {
            get { return 0; }
        }

        public override int Bid5Size {
            get { return 0; }
        }


        public override int SesLast {
            get { return 0; }
        }

        public override int SesOpen {
            get { return 0; }
        }
          
        public override int SesPrev {
            get { return 0; }
        }

        public override int SesTVol {
            get { return 0; }
        }

        public override int SesUpTick {
            get { return 0; }
        }

        public override int SesDnTick {
            get { return 0; }
        }
        #endregion

        #region session high/lows
        protected override int getSesHigh(int indx) {
            return 0;
        }

        protected override int getSesLow(int indx) {
            return 0;
        }
        #endregion


        #region private OPTION ONLY
        public override int Strike {
            get { return 0; }
            set {}
        }

        internal override void SetStrike(int value) {
        }

        public override float OrgStrike {
            get { return 0; }
            set { }
        }

        public override int UScale {
            get { return 0; }
            set { }
        }

        public override int TimeFrame {
            get { return 0; }
            set { }
        }

        public override int StrikeScale {
            get { return 0; }
        }

        internal override void SetStrikeScale(InstEnums.ScaleFactors value) {
        }

        public override bool European {
            get { return false; }
        }

        internal override void SetEuropean(bool value) {
        }

        public override bool UserStrike {
            get { return false; }
        }

        public override bool TrackingUPrice {
            get { return false; }
        }

        public override int UPriceRecent {
            get {  return 0; }
            set { }
        }
        public override int UPriceBid {
            get { return 0; }
            set { }
        }
        public override int UPriceAsk {
            get { return 0; }
            set { }
        }


        public override string USymb {
            get { return ""; }
        }

        internal override void SetUSymb(string value) {
        }
        #endregion private OPTION ONLY


        #region public SPREADS (& implied volatility)only
        public override OBidAsk OBid {
            get { return new OBidAsk(0, 0, 0); }
        }

        public override OBidAsk OAsk {
            get { return new OBidAsk(0, 0, 0); }
        }

        public override SpreadLeg SpreadLeg1 {
            get { return new SpreadLeg(0, 0, 0, 0, 0); }
        }

        public override SpreadLeg SpreadLeg2 {
            get { return new SpreadLeg(0, 0, 0, 0, 0); }
        }
        #endregion

        #region set bid ask overrides: to be overriden in STOCK
        /// <summary>
        /// The stock bid/ask setters do nothing here, so depth fields from updateMtabField are
        /// dropped for instruments built as this class.
        /// </summary>
        protected override void setStockBidAskBase(int value) {
            return ;
        }

        protected override void setStockBidDelta(int indx, int value) {
            return ;
        }

        protected override void setStockAskDelta(int indx, int value) {
            return ;
        }

        protected override void setStockBidSize(int indx, int value) {
            return ;
        }

        protected override void setStockAskSize(int indx, int value) {
            return ;
        }

        protected override void setStockBidTB(int indx, int value) {
            return ;
        }

        protected override void setStockAskTB(int indx, int value) {
            return ;
        }
        #endregion
    }
}
