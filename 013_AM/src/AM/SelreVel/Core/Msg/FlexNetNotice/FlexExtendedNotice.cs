/*
 * Turns one binary notice into an ordered list of decoded market fields. The constructor walks the
 * message from byte 5 to the end. Each entry is a one-byte tag followed by a value whose width (1,
 * 2, 4 or 8 bytes, or a 4-byte float) depends on the tag. Two pieces of state carry across
 * entries: the running offset and the most recent MTAB_mflag value. SkipByte reads that flag to
 * decide whether some tags are jumped over or decoded, so a flag entry only affects the tags that
 * come after it. The finished list is exposed through Fields and rendered by BigString.
 */
using System;
using System.Text;
using System.Collections.Generic;

using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.FlexNetNotice {
    /// <summary>
    /// Only inum and type go to the base constructor; the raw message bytes are used only while
    /// this constructor runs and are not stored.
    /// </summary>
    internal class FlexExtendedNotice : FlexSingleContractNotice {
        /// <summary>
        /// Holds the decoded fields in wire order. It contains only entries that were decoded
        /// successfully, never skipped or failed ones. It is filled once, in the constructor.
        /// </summary>
        private IList<FlexMTabField> fields;

        /// <summary>
        /// Given a tag and the current mflag, returns how many value bytes to jump over, or -1 when
        /// the caller should decode the value itself. Bit 128 of mflag picks between the short and
        /// extended forms of sizes and prices, and bit 64 picks between price deltas and their
        /// sizes. Each skip width equals the width the constructor's switch would read for the same
        /// tag, which keeps the offset on the next tag byte. Any tag not listed here always returns
        /// -1.
        /// </summary>
        private int SkipByte(FlexMTabField.MTabField field, byte mflag) {
            // With mflag 192 (128 + 64), both useShort and squares are true. With mflag 128, only
            // useShort is true. With the starting mflag of 0, both are false.
            bool useShort = (mflag & 128) != 0 ? true : false;
            bool squares = (mflag & 64) != 0 ? true : false;

            // -1 is the "decode it" answer, and it is also returned for every case below when its
            // condition does not hold.
            int offset = -1;
            switch (field) {
                // When bit 128 is set, the 2-byte top-of-book sizes are skipped. Without it they
                // are decoded as BidSize/AskSize from 2 bytes.
                case FlexMTabField.MTabField.MTAB_bid_sz:
                case FlexMTabField.MTabField.MTAB_ask_sz:
                    if (useShort)  { offset = 2;}  ;
                    break;
                // The 2-byte level 1–4 price deltas are skipped only when both bits are set. For
                // example, mflag 192 skips MTAB_bid_1 by 2 bytes, while mflag 128 decodes it.
                case FlexMTabField.MTabField.MTAB_bid_1:
                case FlexMTabField.MTabField.MTAB_ask_1:
                case FlexMTabField.MTabField.MTAB_bid_2:
                case FlexMTabField.MTabField.MTAB_ask_2:
                case FlexMTabField.MTabField.MTAB_bid_3:
                case FlexMTabField.MTabField.MTAB_ask_3:
                case FlexMTabField.MTabField.MTAB_bid_4:
                case FlexMTabField.MTabField.MTAB_ask_4:
                   if (useShort & squares) {offset = 2;} ;
                    break;
                // This is the reverse of the delta case. The level 1–4 sizes are skipped when bit
                // 128 is set but bit 64 is clear. So mflag 128 skips MTAB_bid_sz_1, while mflag
                // 192 or 0 decodes it.
                case FlexMTabField.MTabField.MTAB_bid_sz_1:
                case FlexMTabField.MTabField.MTAB_ask_sz_1:
                case FlexMTabField.MTabField.MTAB_bid_sz_2:
                case FlexMTabField.MTabField.MTAB_ask_sz_2:
                case FlexMTabField.MTabField.MTAB_bid_sz_3:
                case FlexMTabField.MTabField.MTAB_ask_sz_3:
                case FlexMTabField.MTabField.MTAB_bid_sz_4:
                case FlexMTabField.MTabField.MTAB_ask_sz_4:
                    if(useShort && !squares ) { offset = 2;} ;
                    break;
                // These two labels have no body and share the code of the ext cases below. So the
                // 4-byte new sizes and the 4-byte level extensions are all skipped by 4 whenever
                // bit 128 is clear, including before any mflag entry has been seen.
                case FlexMTabField.MTabField.MTAB_new_bid_sz:
                case FlexMTabField.MTabField.MTAB_new_ask_sz:

                case FlexMTabField.MTabField.MTAB_bid_ext_1:
                case FlexMTabField.MTabField.MTAB_ask_ext_1:
                case FlexMTabField.MTabField.MTAB_bid_ext_2:
                case FlexMTabField.MTabField.MTAB_ask_ext_2:
                case FlexMTabField.MTabField.MTAB_bid_ext_3:
                case FlexMTabField.MTabField.MTAB_ask_ext_3:
                case FlexMTabField.MTabField.MTAB_bid_ext_4:
                case FlexMTabField.MTabField.MTAB_ask_ext_4:
                if (!useShort) {offset = 4;}  ;
                    break;
                // Both of these carry 2-byte values in the switch, so they are skipped by 2 when
                // bit 128 is clear.
                case FlexMTabField.MTabField.MTAB_trade_flags:
                case FlexMTabField.MTabField.MTAB_status:
                    if (!useShort) { offset = 2; };
                    break;
                // The 8-byte volume totals are skipped by 8 when bit 128 is clear. With bit 128
                // set they are decoded as longs.
                case FlexMTabField.MTabField.MTAB_idx_buyvol_ext:
                case FlexMTabField.MTabField.MTAB_idx_volume_ext:
                    if (!useShort) { offset = 8; };
                    break;
            }


            // The caller treats only values greater than zero as a skip, so the -1 sentinel falls
            // through to decoding.
            return offset;
        }

        /// <summary>
        /// Decodes msg into fields. A malformed or unknown entry never stops parsing. The loop
        /// always runs to the end of the array, and the partial list is kept.
        /// </summary>
        internal FlexExtendedNotice(byte[] msg, int inum, FlexSingleContractNotice.NOTICE_TYPE type)
            : base(inum, type) {
                // Parsing starts after a 5-byte prefix that this class does not read. A message of
                // 5 bytes or fewer yields an empty field list.
                int offset = 5;
                // Starts at 0, so until an MTAB_mflag entry appears, the short forms are decoded
                // and the extended forms are skipped by SkipByte.
                byte mflag = 0;

                fields = new List<FlexMTabField>();
                // Reading the tag byte always advances offset by one before anything can throw, so
                // every pass makes progress and the loop ends.
                while (offset < msg.Length) {
                    FlexMTabField field = null;

                    // Pull out the next byte, read char id
                    // and advance offset past byte
                    int data;
                    long ldata;
                    float calcData;
                    // The tag is a raw byte cast to the enum. No range check is done, so a byte
                    // with no matching member simply matches no case below.
                    FlexMTabField.MTabField mtabField = (FlexMTabField.MTabField)msg[offset++];
                    try {
                        // The skip decision uses the mflag in effect at this point. A later
                        // MTAB_mflag entry changes how later tags are handled, but not earlier
                        // ones.
                        int bytesToSkip = SkipByte(mtabField , mflag);
                        // A skipped entry adds nothing to fields. Only the offset moves past its
                        // value, and the loop goes on to the next tag.
                        if (bytesToSkip > 0) {
                            offset += bytesToSkip;
                            continue;
                        }

                        // The switch has no default branch. For a tag it does not list, field
                        // stays null and offset has moved past the tag byte only, so the following
                        // byte is read as the next tag.
                        switch (mtabField) {

                            // 4-byte integer fields follow the same pattern: read at offset,
                            // advance by 4, wrap the value in the matching field type.
                            case FlexMTabField.MTabField.MTAB_high:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.High(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_low:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Low(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_prev:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Prev(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_open:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Open(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_volume:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Vol(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_tvol:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.TVol(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_high52:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.High52(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_low52:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Low52(data);
                                break;
                            // A one-byte value is read directly, so it ranges from 0 to 255, and
                            // offset moves past it in the same expression.
                            case FlexMTabField.MTabField.MTAB_condition:
                                data = msg[offset++];
                                field = new FlexMTabField.Condition(data);
                                break;
                            // 2-byte fields advance the offset by 2 after
                            // BytePacker.unpack2ByteNum reads them.
                            case FlexMTabField.MTabField.MTAB_high52_alert:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.High52Alert(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_low52_alert:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.Low52Alert(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_eps:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.EPS(data);
                                break;
                            // Floats are read with BitConverter, which uses the machine's byte
                            // order (BitConverter.IsLittleEndian) rather than BytePacker. It
                            // throws when fewer than four bytes remain, and the catch below
                            // handles that.
                            case FlexMTabField.MTabField.MTAB_yield:
                                calcData = BitConverter.ToSingle(msg, offset);

                                offset += 4;
                                field = new FlexMTabField.Yield(calcData);
                                break;
                            case FlexMTabField.MTabField.MTAB_byield:
                                calcData = BitConverter.ToSingle(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BYield(calcData);
                                break;
                            case FlexMTabField.MTabField.MTAB_ayield:
                                calcData = BitConverter.ToSingle(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AYield(calcData);
                                break;
                            case FlexMTabField.MTabField.MTAB_yield_hst:
                                calcData = BitConverter.ToSingle(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.YieldHist(calcData);
                                break;
                            case FlexMTabField.MTabField.MTAB_yield_chg:
                                calcData = BitConverter.ToSingle(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.YieldChg(calcData);
                                break;
                            case FlexMTabField.MTabField.MTAB_settle:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Settle(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_oi:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.OI(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_open2:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Open2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_close:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Close(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_close2:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Close2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_tot_oi:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.TotOI(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_tot_vol:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.TotVol(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_up_doc:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.UpDoc(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_chksum:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.ChkSum(data);
                                break;

                            // The top-of-book prices and trade values are not listed in SkipByte,
                            // so they are always decoded, whatever the mflag value.
                            case FlexMTabField.MTabField.MTAB_bid:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Bid(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Ask(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_trade:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Trade(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_last:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Last(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_last_time:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.LastTime(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_vwap:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.VWAP(data);
                                break;
                            // This case is reached only when bit 128 of mflag is clear. Otherwise
                            // SkipByte has already skipped these 2 bytes.
                            case FlexMTabField.MTabField.MTAB_bid_sz:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidSize(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_sz:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskSize(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_ask_base:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BidAskBase(data);
                                break;

                            // Level 1 price deltas are reached unless mflag has both bits 128 and
                            // 64 set.
                            case FlexMTabField.MTabField.MTAB_bid_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidDelta1(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskDelta1(data);
                                break;
                            // Level sizes are reached unless mflag has bit 128 set and bit 64
                            // clear.
                            case FlexMTabField.MTabField.MTAB_bid_sz_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidSize1(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_sz_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskSize1(data);
                                break;
                            // The tb fields for each level are absent from SkipByte, so they are
                            // always decoded as 2 bytes, whatever the mflag.
                            case FlexMTabField.MTabField.MTAB_bid_tb_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidTB1(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_tb_1:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskTB1(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_bid_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidDelta2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskDelta2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_sz_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidSize2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_sz_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskSize2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_tb_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidTB2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_tb_2:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskTB2(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_bid_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidDelta3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskDelta3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_sz_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidSize3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_sz_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskSize3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_tb_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidTB3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_tb_3:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskTB3(data);
                                break;


                            case FlexMTabField.MTabField.MTAB_bid_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidDelta4(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskDelta4(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_sz_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidSize4(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_sz_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskSize4(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_bid_tb_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.BidTB4(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_tb_4:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.AskTB4(data);
                                break;

                            // Value, Expire and TradeSide are not governed by mflag. Their widths
                            // are 4, 2 and 4 bytes.
                            case FlexMTabField.MTabField.MTAB_value:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.Value(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_expire:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.Expire(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_tradeside:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.TradeSide(data);
                                break;
                            // A single byte, read unsigned, so the value ranges from 0 to 255.
                            case FlexMTabField.MTabField.MTAB_all_field_request:
                                data = msg[offset];
                                ++offset;
                                field = new FlexMTabField.AllFieldRequest(data);
                                break;
                            // The flag is stored before the next pass, so the very next tag is
                            // already judged by SkipByte against it. The flag is also kept in the
                            // list as an MFlag field.
                            case FlexMTabField.MTabField.MTAB_mflag:
                                mflag = msg[offset];
                                field = new FlexMTabField.MFlag(mflag);
                                ++offset;
                                break;

                            // The 4-byte new sizes produce the same BidSize/AskSize types as the
                            // 2-byte MTAB_bid_sz/MTAB_ask_sz. Readers of Fields see one type
                            // whichever width came over the wire. This case is reached only when
                            // bit 128 is set.
                            case FlexMTabField.MTabField.MTAB_new_bid_sz:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                field = new FlexMTabField.BidSize(data);
                                offset += 4;
                                break;
                            case FlexMTabField.MTabField.MTAB_new_ask_sz:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AskSize(data);
                                break;

                            // The 4-byte level extensions are decoded only when mflag has bit 128
                            // set. Otherwise SkipByte jumps over them by 4.
                            case FlexMTabField.MTabField.MTAB_bid_ext_1:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BidExt1(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_ext_1:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AskExt1(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_bid_ext_2:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BidExt2(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_ext_2:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AskExt2(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_bid_ext_3:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BidExt3(data);
                                break;
                            case FlexMTabField.MTabField.MTAB_ask_ext_3:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AskExt3(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_bid_ext_4:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.BidExt4(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_ask_ext_4:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.AskExt4(data);
                                break;

                            // TradeFlags and Status are decoded only when bit 128 is set. Without
                            // it, their 2 bytes are skipped.
                            case FlexMTabField.MTabField.MTAB_trade_flags:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.TradeFlags(data);
                                break;

                            case FlexMTabField.MTabField.MTAB_status:
                                data = BytePacker.unpack2ByteNum(msg, offset);
                                offset += 2;
                                field = new FlexMTabField.Status(data);
                                break;
                            // 8-byte values are read into a long via unpack8ByteNum and advance
                            // the offset by 8. This one and MTAB_idx_volume_ext are reached only
                            // with bit 128 set.
                            case FlexMTabField.MTabField.MTAB_idx_buyvol_ext:
                                ldata = BytePacker.unpack8ByteNum(msg, offset);
                                offset += 8;
                                field = new FlexMTabField.BuyVolumeExt(ldata);
                                break;

                            case FlexMTabField.MTabField.MTAB_idx_volume_ext:
                                ldata = BytePacker.unpack8ByteNum(msg, offset);
                                offset += 8;
                                field = new FlexMTabField.VolumeExt(ldata);
                                break;

                            // Buy and sell values are 8 bytes and are not listed in SkipByte, so
                            // they are always decoded.
                            case FlexMTabField.MTabField.MTAB_buy_value:
                                ldata = BytePacker.unpack8ByteNum(msg, offset);
                                offset += 8;
                                field = new FlexMTabField.BuyValue(ldata);
                                break;

                            case FlexMTabField.MTabField.MTAB_sell_value:
                                ldata = BytePacker.unpack8ByteNum(msg, offset);
                                offset += 8;
                                field = new FlexMTabField.SellValue(ldata);
                                break;

                            // The ATO volume is a 4-byte integer that is always decoded.
                            case FlexMTabField.MTabField.MTAB_ato_vol:
                                data = BytePacker.unpack4ByteNum(msg, offset);
                                offset += 4;
                                field = new FlexMTabField.ATOVolume(data);
                                break;

                            // The byte is cast to sbyte before widening to int, so it is
                            // sign-extended. A raw 254 becomes -2, and a raw 127 stays 127.
                            case FlexMTabField.MTabField.MTAB_vwap_ext:
                                data = (sbyte)msg[offset++];
                                field = new FlexMTabField.VWAPExt(data);
                                break;
                        }
                    } catch (Exception) {
                        field = null;
                    }

                    // Null here covers three cases: a tag with no matching case, an entry whose
                    // decode threw, or (after a skip) nothing at all, since a skip continues
                    // before reaching this point.
                    if (field != null) {
                        fields.Add(field);
                    }
                }
            }

        /// <summary>
        /// Returns the instance's own list, so any change a caller makes to it is visible to later
        /// BigString calls.
        /// </summary>
        internal IList<FlexMTabField> Fields {
                get { return fields; }
            }

        /// <summary>
        /// Builds a one-line dump: the runtime type name, then the base text, then each field's
        /// text, each preceded by " , ".
        /// </summary>
        internal override String BigString() {
            StringBuilder builder = new StringBuilder();

            // GetType().Name gives the runtime class name, so a derived class would print its own
            // name here.
            builder.Append(this.GetType().Name + base.BigString());
            // With two decoded fields, the result reads "FlexExtendedNotice" + base text + " , " +
            // first + " , " + second. With no fields, only the name and base text remain.
            foreach (FlexMTabField field in fields) {
                builder.Append(" , " + field.BigString());  
            }
            return builder.ToString();
        }
    }
}
