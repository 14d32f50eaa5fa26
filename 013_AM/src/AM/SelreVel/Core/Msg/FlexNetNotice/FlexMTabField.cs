/*
 * Models single market-table fields as small read-only objects, each pairing one MTabField tag
 * with an int, long or float value. The abstract root stores the tag, and IntField, LongField and
 * FloatField add the typed value. Every concrete nested class fixes its tag in its constructor, so
 * callers supply only the value. BigString builds a debug line by chaining overrides: the value
 * class puts the runtime type name first, calls the root for the tag text and then adds the value.
 */
namespace AM.SelreVel.Core.Msg.FlexNetNotice
{
    /// <summary>
    /// It is abstract with a protected constructor, so only derived types can create instances; all
    /// of them are nested inside it and reach that constructor through base(field).
    /// </summary>
    abstract class FlexMTabField
    {
        /// <summary>
        /// Set once by the constructor and exposed read-only through Field, so the tag of a field
        /// object never changes.
        /// </summary>
        private MTabField field;

        protected FlexMTabField(MTabField field)
        {
            this.field = field;
        }

        internal MTabField Field { get => field; }
        
        /// <summary>
        /// Returns only the tag part, such as "Field: MTAB_bid". Enum ToString gives the member
        /// name, or the bare number for a value outside the enum.
        /// </summary>
        internal virtual string BigString()
        {
            return "Field: " + Field.ToString();
        }
        /// <summary>
        /// Members take implicit values counting up from 0 in declaration order, so MTAB_high is 0,
        /// MTAB_bid is 26 and MTAB_vwap_ext is 81. Inserting or reordering members shifts every
        /// later value.
        /// </summary>
        internal enum MTabField
        {
            MTAB_high,
            MTAB_low,
            MTAB_prev,
            MTAB_open,
            MTAB_volume,
            MTAB_tvol,
            MTAB_high52,
            MTAB_low52,
            MTAB_condition,
            MTAB_high52_alert,
            MTAB_low52_alert,
            MTAB_eps,
            MTAB_yield,
            MTAB_byield,
            MTAB_ayield,
            MTAB_yield_hst,
            MTAB_yield_chg,
            MTAB_settle,
            MTAB_oi,
            MTAB_open2,
            MTAB_close,
            MTAB_close2,
            MTAB_tot_oi,
            MTAB_tot_vol,
            MTAB_up_doc,
            MTAB_chksum,
            MTAB_bid,
            MTAB_ask,
            MTAB_trade,
            MTAB_last,
            MTAB_last_time,
            MTAB_vwap,
            MTAB_bid_sz,
            MTAB_ask_sz,
            MTAB_bid_ask_base,
            MTAB_bid_1,
            MTAB_ask_1,
            MTAB_bid_sz_1,
            MTAB_ask_sz_1,
            MTAB_bid_tb_1,
            MTAB_ask_tb_1,
            MTAB_bid_2,
            MTAB_ask_2,
            MTAB_bid_sz_2,
            MTAB_ask_sz_2,
            MTAB_bid_tb_2,
            MTAB_ask_tb_2,
            MTAB_bid_3,
            MTAB_ask_3,
            MTAB_bid_sz_3,
            MTAB_ask_sz_3,
            MTAB_bid_tb_3,
            MTAB_ask_tb_3,
            MTAB_bid_4,
            MTAB_ask_4,
            MTAB_bid_sz_4,
            MTAB_ask_sz_4,
            MTAB_bid_tb_4,
            MTAB_ask_tb_4,
            MTAB_value,
            MTAB_expire,
            MTAB_tradeside,
            MTAB_all_field_request,
            MTAB_mflag,
            MTAB_new_bid_sz,
            MTAB_new_ask_sz,
            MTAB_bid_ext_1,
            MTAB_ask_ext_1,
            MTAB_bid_ext_2,
            MTAB_ask_ext_2,
            MTAB_bid_ext_3,
            MTAB_ask_ext_3,
            MTAB_bid_ext_4,
            MTAB_ask_ext_4,
            MTAB_trade_flags,
            MTAB_status,
            MTAB_idx_buyvol_ext,
            MTAB_idx_volume_ext,
            MTAB_buy_value,
            MTAB_sell_value,
            MTAB_ato_vol,
            MTAB_vwap_ext,
            /// <summary>
            /// Has the value 82, which equals the number of members above it.
            /// </summary>
            MTAB_past_end
        }

        /// <summary>
        /// Adds an int value to the tag; it is abstract, so only the concrete nested classes below
        /// are ever created.
        /// </summary>
        abstract internal class IntField : FlexMTabField
        {
            private int value;

            /// <summary>
            /// Stores the value as given, with no range check, so any int, including a negative
            /// one, is kept.
            /// </summary>
            internal IntField(MTabField field, int value) : base(field)
            {
                this.value = value;
            }

            /// <summary>
            /// Inside IntField the simple name Value binds to this property and not to the nested
            /// Value class, because the class's own members are searched before those of the
            /// enclosing type.
            /// </summary>
            internal int Value { get => value; }
            
            /// <summary>
            /// Example trace for new High(5): "High" + "Field: MTAB_high" + " Value: 5" gives
            /// "HighField: MTAB_high Value: 5". There is no space between the type name and the
            /// root's text.
            /// </summary>
            internal override string BigString()
            {
                return GetType().Name + base.BigString() + " Value: " + Value.ToString();
            }
        }

        /// <summary>
        /// The same pattern with a 64-bit value, used below only by BuyVolumeExt, VolumeExt,
        /// BuyValue and SellValue.
        /// </summary>
        abstract internal class LongField : FlexMTabField
        {
            private long value;

            internal LongField(MTabField field, long value) : base(field)
            {
                this.value = value;
            }

            internal long Value { get => value; }
            
            /// <summary>
            /// Formats the same way as IntField.BigString; GetType().Name yields the concrete
            /// subclass, such as VolumeExt, not LongField.
            /// </summary>
            internal override string BigString()
            {
                return GetType().Name + base.BigString() + " Value: " + Value.ToString();
            }
        }

        /// <summary>
        /// A single-precision value, used below only by the five yield classes: Yield, BYield,
        /// AYield, YieldHist and YieldChg.
        /// </summary>
        abstract internal class FloatField : FlexMTabField
        {
            private float value;

            internal FloatField(MTabField field, float value) : base(field)
            {
                this.value = value;
            }

            internal float Value { get => value; }
            
            internal override string BigString()
            {
                // float.ToString() follows the current culture, so the same value can print as 1.5
                // or 1,5 depending on the thread's culture.
                return GetType().Name + base.BigString() + " Value: " + Value.ToString();
            }
        }

        /// <summary>
        /// Each concrete class passes a fixed MTabField to its base, so a value can never be paired
        /// with the wrong tag.
        /// </summary>
        internal class High : IntField
        {
            internal High(int value) : base(MTabField.MTAB_high, value) { }
        }

        internal class Low : IntField
        {
            internal Low(int value) : base(MTabField.MTAB_low, value) { }
        }

        internal class Prev : IntField
        {
            internal Prev(int value) : base(MTabField.MTAB_prev, value) { }
        }

        internal class Open : IntField
        {
            internal Open(int value) : base(MTabField.MTAB_open, value) { }
        }

        /// <summary>
        /// The class name is shorter than its tag, so BigString prints "VolField: MTAB_volume";
        /// when tracing output, search by the tag as well as the class name.
        /// </summary>
        internal class Vol : IntField
        {
            internal Vol(int value) : base(MTabField.MTAB_volume, value) { }
        }

        internal class TVol : IntField
        {
            internal TVol(int value) : base(MTabField.MTAB_tvol, value) { }
        }

        internal class High52 : IntField
        {
            internal High52(int value) : base(MTabField.MTAB_high52, value) { }
        }

        internal class Low52 : IntField
        {
            internal Low52(int value) : base(MTabField.MTAB_low52, value) { }
        }

        internal class Condition : IntField
        {
            internal Condition(int value) : base(MTabField.MTAB_condition, value) { }
        }

        internal class High52Alert : IntField
        {
            internal High52Alert(int value) : base(MTabField.MTAB_high52_alert, value) { }
        }

        internal class Low52Alert : IntField
        {
            internal Low52Alert(int value) : base(MTabField.MTAB_low52_alert, value) { }
        }

        /// <summary>
        /// EPS, with tag 11, is the last int field before the float-valued yield group, whose tags
        /// run from 12 to 16.
        /// </summary>
        internal class EPS : IntField
        {
            internal EPS(int value) : base(MTabField.MTAB_eps, value) { }
        }
            
        /// <summary>
        /// Yield is the first float field, with tag 12, and the group keeps the enum's order:
        /// Yield, BYield, AYield, YieldHist, YieldChg.
        /// </summary>
        internal class Yield : FloatField
        {
            internal Yield(float value) : base(MTabField.MTAB_yield, value) { }
        }

        internal class BYield : FloatField
        {
            internal BYield(float value) : base(MTabField.MTAB_byield, value) { }
        }

        internal class AYield : FloatField
        {
            internal AYield(float value) : base(MTabField.MTAB_ayield, value) { }
        }

        /// <summary>
        /// Its tag is spelled MTAB_yield_hst, and BigString shows that spelling next to the class
        /// name YieldHist.
        /// </summary>
        internal class YieldHist : FloatField
        {
            internal YieldHist(float value) : base(MTabField.MTAB_yield_hst, value) { }
        }

        internal class YieldChg : FloatField
        {
            internal YieldChg(float value) : base(MTabField.MTAB_yield_chg, value) { }
        }
            
        /// <summary>
        /// Settle returns to int values; from here every class is based on IntField until the
        /// LongField group near the end.
        /// </summary>
        internal class Settle : IntField
        {
            internal Settle(int value) : base(MTabField.MTAB_settle, value) { }
        }

        internal class OI : IntField
        {
            internal OI(int value) : base(MTabField.MTAB_oi, value) { }
        }

        internal class Open2 : IntField
        {
            internal Open2(int value) : base(MTabField.MTAB_open2, value) { }
        }

        /// <summary>
        /// Close has tag 20 and Close2 has tag 21, right after Open2 at 19.
        /// </summary>
        internal class Close : IntField
        {
            internal Close(int value) : base(MTabField.MTAB_close, value) { }
        }

        internal class Close2 : IntField
        {
            internal Close2(int value) : base(MTabField.MTAB_close2, value) { }
        }

        internal class TotOI : IntField
        {
            internal TotOI(int value) : base(MTabField.MTAB_tot_oi, value) { }
        }
        
        internal class TotVol : IntField
        {
            internal TotVol(int value) : base(MTabField.MTAB_tot_vol, value) { }
        }

        internal class UpDoc : IntField
        {
            internal UpDoc(int value) : base(MTabField.MTAB_up_doc, value) { }
        }

        internal class ChkSum : IntField
        {
            internal ChkSum(int value) : base(MTabField.MTAB_chksum, value) { }
        }
            
        /// <summary>
        /// Bid, Ask, Trade and Last carry tags 26 to 29, in declaration order.
        /// </summary>
        internal class Bid : IntField
        {
            internal Bid(int value) : base(MTabField.MTAB_bid, value) { }
        }

        internal class Ask : IntField
        {
            internal Ask(int value) : base(MTabField.MTAB_ask, value) { }
        }

        internal class Trade : IntField
        {
            internal Trade(int value) : base(MTabField.MTAB_trade, value) { }
        }

        internal class Last : IntField
        {
            internal Last(int value) : base(MTabField.MTAB_last, value) { }
        }
            
        internal class LastTime : IntField
        {
            internal LastTime(int value) : base(MTabField.MTAB_last_time, value) { }
        }

        /// <summary>
        /// VWAP (tag 31) and VWAPExt (tag 81) are separate tags, and each holds an int.
        /// </summary>
        internal class VWAP : IntField
        {
            internal VWAP(int value) : base(MTabField.MTAB_vwap, value) { }
        }
            
        /// <summary>
        /// BidSize and AskSize use tags 32 and 33; the per-level sizes BidSize1 to AskSize4 have
        /// tags of their own.
        /// </summary>
        internal class BidSize : IntField
        {
            internal BidSize(int value) : base(MTabField.MTAB_bid_sz, value) { }
        }

        internal class AskSize : IntField
        {
            internal AskSize(int value) : base(MTabField.MTAB_ask_sz, value) { }
        }
            
        /// <summary>
        /// BidAskBase has tag 34, the value just before the first depth level.
        /// </summary>
        internal class BidAskBase : IntField
        {
            internal BidAskBase(int value) : base(MTabField.MTAB_bid_ask_base, value) { }
        }
        /// <summary>
        /// The depth classes are named BidDeltaN while their tags are MTAB_bid_N. Each level N from
        /// 1 to 4 has six classes (BidDelta, AskDelta, BidSize, AskSize, BidTB, AskTB), and their
        /// tags are declared in that same order.
        /// </summary>
        internal class BidDelta1 : IntField
        {
            internal BidDelta1(int value) : base(MTabField.MTAB_bid_1, value) { }
        }

        internal class AskDelta1 : IntField
        {
            internal AskDelta1(int value) : base(MTabField.MTAB_ask_1, value) { }
        }

        internal class BidSize1 : IntField
        {
            internal BidSize1(int value) : base(MTabField.MTAB_bid_sz_1, value) { }
        }

        internal class AskSize1 : IntField
        {
            internal AskSize1(int value) : base(MTabField.MTAB_ask_sz_1, value) { }
        }

        internal class BidTB1 : IntField
        {
            internal BidTB1(int value) : base(MTabField.MTAB_bid_tb_1, value) { }
        }

        internal class AskTB1 : IntField
        {
            internal AskTB1(int value) : base(MTabField.MTAB_ask_tb_1, value) { }
        }

        /// <summary>
        /// Level 2 tags start at MTAB_bid_2 = 41, six after MTAB_bid_1 = 35, which matches the six
        /// tags per level.
        /// </summary>
        internal class BidDelta2 : IntField
        {
            internal BidDelta2(int value) : base(MTabField.MTAB_bid_2, value) { }
        }

        internal class AskDelta2 : IntField
        {
            internal AskDelta2(int value) : base(MTabField.MTAB_ask_2, value) { }
        }

        internal class BidSize2 : IntField
        {
            internal BidSize2(int value) : base(MTabField.MTAB_bid_sz_2, value) { }
        }

        internal class AskSize2 : IntField
        {
            internal AskSize2(int value) : base(MTabField.MTAB_ask_sz_2, value) { }
        }

        internal class BidTB2 : IntField
        {
            internal BidTB2(int value) : base(MTabField.MTAB_bid_tb_2, value) { }
        }

        internal class AskTB2 : IntField
        {
            internal AskTB2(int value) : base(MTabField.MTAB_ask_tb_2, value) { }
        }

        /// <summary>
        /// Level 3 starts at tag 47 and level 4 at tag 53.
        /// </summary>
        internal class BidDelta3 : IntField
        {
            internal BidDelta3(int value) : base(MTabField.MTAB_bid_3, value) { }
        }

        internal class AskDelta3 : IntField
        {
            internal AskDelta3(int value) : base(MTabField.MTAB_ask_3, value) { }
        }

        internal class BidSize3 : IntField
        {
            internal BidSize3(int value) : base(MTabField.MTAB_bid_sz_3, value) { }
        }

        internal class AskSize3 : IntField
        {
            internal AskSize3(int value) : base(MTabField.MTAB_ask_sz_3, value) { }
        }

        internal class BidTB3 : IntField
        {
            internal BidTB3(int value) : base(MTabField.MTAB_bid_tb_3, value) { }
        }

        internal class AskTB3 : IntField
        {
            internal AskTB3(int value) : base(MTabField.MTAB_ask_tb_3, value) { }
        }

        internal class BidDelta4 : IntField
        {
            internal BidDelta4(int value) : base(MTabField.MTAB_bid_4, value) { }
        }

        internal class AskDelta4 : IntField
        {
            internal AskDelta4(int value) : base(MTabField.MTAB_ask_4, value) { }
        }

        internal class BidSize4 : IntField
        {
            internal BidSize4(int value) : base(MTabField.MTAB_bid_sz_4, value) { }
        }

        internal class AskSize4 : IntField
        {
            internal AskSize4(int value) : base(MTabField.MTAB_ask_sz_4, value) { }
        }

        internal class BidTB4 : IntField
        {
            internal BidTB4(int value) : base(MTabField.MTAB_bid_tb_4, value) { }
        }

        /// <summary>
        /// MTAB_ask_tb_4 = 58 closes the depth block, and MTAB_value follows at 59.
        /// </summary>
        internal class AskTB4 : IntField
        {
            internal AskTB4(int value) : base(MTabField.MTAB_ask_tb_4, value) { }
        }

        /// <summary>
        /// Built from outside as new FlexMTabField.Value(n); the Value property it inherits from
        /// IntField returns n, so the type and the property share one name.
        /// </summary>
        internal class Value : IntField
        {
            internal Value(int value) : base(MTabField.MTAB_value, value) { }
        }
            
        internal class Expire : IntField
        {
            internal Expire(int value) : base(MTabField.MTAB_expire, value) { }
        }
            
        internal class TradeSide : IntField
        {
            internal TradeSide(int value) : base(MTabField.MTAB_tradeside, value) { }
        }
            
        internal class AllFieldRequest : IntField
        {
            internal AllFieldRequest(int value) : base(MTabField.MTAB_all_field_request, value) { }
        }
            
        internal class MFlag : IntField
        {
            internal MFlag(int value) : base(MTabField.MTAB_mflag, value) { }
        }

        /// <summary>
        /// The extension tags alternate bid and ask per level, from MTAB_bid_ext_1 = 66 to
        /// MTAB_ask_ext_4 = 73, and these classes follow the same order.
        /// </summary>
        internal class BidExt1 : IntField
        {
            internal BidExt1(int value) : base(MTabField.MTAB_bid_ext_1, value) { }
        }

        internal class AskExt1 : IntField
        {
            internal AskExt1(int value) : base(MTabField.MTAB_ask_ext_1, value) { }
        }

        internal class BidExt2 : IntField
        {
            internal BidExt2(int value) : base(MTabField.MTAB_bid_ext_2, value) { }
        }

        internal class AskExt2 : IntField
        {
            internal AskExt2(int value) : base(MTabField.MTAB_ask_ext_2, value) { }
        }

        internal class BidExt3 : IntField
        {
            internal BidExt3(int value) : base(MTabField.MTAB_bid_ext_3, value) { }
        }

        internal class AskExt3 : IntField
        {
            internal AskExt3(int value) : base(MTabField.MTAB_ask_ext_3, value) { }
        }

        internal class BidExt4 : IntField
        {
            internal BidExt4(int value) : base(MTabField.MTAB_bid_ext_4, value) { }
        }

        internal class AskExt4 : IntField
        {
            internal AskExt4(int value) : base(MTabField.MTAB_ask_ext_4, value) { }
        }

        /// <summary>
        /// TradeFlags and Status take tags 74 and 75 and keep their bits in a plain int; nothing
        /// here splits out individual flags.
        /// </summary>
        internal class TradeFlags : IntField
        {
            internal TradeFlags(int value) : base(MTabField.MTAB_trade_flags, value) { }
        }
            
        internal class Status : IntField
        {
            internal Status(int value) : base(MTabField.MTAB_status, value) { }
        }

        /// <summary>
        /// The class name drops the idx_ part of its tag MTAB_idx_buyvol_ext (76), so BigString
        /// shows two different names.
        /// </summary>
        internal class BuyVolumeExt : LongField
        {
            internal BuyVolumeExt(long value) : base(MTabField.MTAB_idx_buyvol_ext, value) { }
        }

        internal class VolumeExt : LongField
        {
            internal VolumeExt(long value) : base(MTabField.MTAB_idx_volume_ext, value) { }
        }

        internal class BuyValue : LongField
        {
            internal BuyValue(long value) : base(MTabField.MTAB_buy_value, value) { }
        }

        internal class SellValue : LongField
        {
            internal SellValue(long value) : base(MTabField.MTAB_sell_value, value) { }
        }

        /// <summary>
        /// Takes an int even though it sits among the long-valued fields, so a long argument must
        /// be cast explicitly, and anything above int.MaxValue cannot be passed unchanged.
        /// </summary>
        internal class ATOVolume : IntField
        {
            internal ATOVolume(int value) : base(MTabField.MTAB_ato_vol, value) { }
        }

        /// <summary>
        /// Also takes an int, unlike the long-valued ext volume classes; its tag, 81, is the last
        /// one before MTAB_past_end.
        /// </summary>
        internal class VWAPExt : IntField
        {
            internal VWAPExt(int value) : base(MTabField.MTAB_vwap_ext, value) { }
        }

    }
}
