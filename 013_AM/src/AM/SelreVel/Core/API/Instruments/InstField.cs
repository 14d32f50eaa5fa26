/*
 * Catalogues instrument quote fields. Each static InstField pairs a Vals identity with four
 * settings: the object its value is read from (InstrumentData, FundamentalData, the BaseInst
 * itself, or an option marker type), a property name, a formula token and an update field kind.
 * Static initializers run top to bottom, so the registries and marker types exist before each
 * InstFieldFactory call builds a field and files it under its numeric Id and enum name. Callers
 * look fields up by Id or name, and convert field sets to and from BitArrays whose bit positions
 * are the Ids. A field's current value is read from a BaseInst through a direct getter or a cached
 * PropertyInfo, and BuildLocalizedDescriptors later fills in display names and descriptions from
 * resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Globalization;
using AM.SelreVel.Core.API.Instruments;
using mellaRex;
using AM.SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Price;
using FieldType = SelreVel.Core.API.Price.BaseFieldUpdate.FieldType;

namespace AM.SelreVel.Core.API.Instruments
{
    /// <summary>
    /// Each instance is identified only by its Vals value. The public instances are the static
    /// fields created through InstFieldFactory further down. The protected constructors let
    /// subclasses copy or start empty, but they register nothing.
    /// </summary>
    public class InstField : IQuoteField
    {
        /// <summary>
        /// These four Type values are compared with myType to choose the object a field is read
        /// from. They are initialized before any factory call below, because static field
        /// initializers run in declaration order.
        /// </summary>
        private static Type InstDataType = typeof(InstrumentData);
        private static Type FundDataType = typeof(FundamentalData);
        private static Type BaseDataType = typeof(BaseInst);
        /// <summary>
        /// A private empty class serves only as a marker Type, so option fields can be told apart
        /// from every real data type. No property is ever looked up on it.
        /// </summary>
        private static Type OptDataType = typeof(OptionTypeDummyObject);

        /// <summary>
        /// The master registry, keyed by (int)Vals. GetInstField, InstFieldCount, AllFields and
        /// BuildLocalizedDescriptors all read it, and its Count sizes every BitArray built here. It
        /// must stay declared above the static InstField fields, or the first factory call would
        /// find a null dictionary.
        /// </summary>
        private static IDictionary<int, InstField> allFields = new Dictionary<int, InstField>();
        /// <summary>
        /// Lookup by enum member name, e.g. "LAST". It is written with the indexer, so a repeat
        /// registration would replace the earlier entry here without error.
        /// </summary>
        private static IDictionary<string, InstField> valStrings = new Dictionary<string, InstField>();

        /// <summary>
        /// Public mirrors of the two registries: FieldDic maps Id to field and FieldIDDic maps enum
        /// name to Id. AddInstField fills them with Add, which throws on a key already present, so
        /// each Vals can be registered only once. They are separate dictionaries, so changes made
        /// to them from outside do not reach allFields or valStrings.
        /// </summary>
        public static Dictionary<int, InstField> FieldDic = new Dictionary<int, InstField>();
        public static Dictionary<string, int> FieldIDDic = new Dictionary<string, int>();
        /// <summary>
        /// Property name resolved by reflection on the field's data type. Several fields share one
        /// name; for example, UNITS and SCALE both read "Scale".
        /// </summary>
        private string mappingName;
        /// <summary>
        /// Null until BuildLocalizedDescriptors runs. Afterwards it can still be null for a field
        /// that has no formula token and no resource entry.
        /// </summary>
        private string displayName;
        /// <summary>
        /// The constructor sets this to an empty string, and localization replaces it with the
        /// resource text or another empty string.
        /// </summary>
        private string description;

        /// <summary>
        /// Cached reflective accessor. It is null for fields that use propGetter, for option
        /// fields, and when the data type has no public property named mappingName. Every
        /// reflective reader treats null as "no value".
        /// </summary>
        private PropertyInfo propInfo;
        /// <summary>
        /// Direct accessor used in place of reflection for the InstrumentData fields chosen in the
        /// constructor switch; null for every other field.
        /// </summary>
        private PropertyGetter propGetter;
        /// <summary>
        /// The object the value lives on. The Is...Field properties compare it, and
        /// GetFieldFromInstrument uses it to route the read.
        /// </summary>
        private Type myType;
        /// <summary>
        /// The field's identity. Its numeric value is the Id, the dictionary key and the bit
        /// position, and its name is InvariantName.
        /// </summary>
        private Vals val;
        /// <summary>
        /// Value kind reported through UpdateFieldType, e.g. ASPEN_PRICE for quotes or TIME for
        /// timestamps. It is stored as given, and none of the reading code here uses it.
        /// </summary>
        private FieldType updateFieldType;
        /// <summary>
        /// Formula token such as "LAST" or "SYMB". NO_FORMULA marks fields that have none, and that
        /// affects the display-name fallback in BuildLocalizedDescriptors.
        /// </summary>
        private string formulaString;
        /// <summary>
        /// Empty-string marker compared by value in BuildLocalizedDescriptors. It is declared above
        /// the factory calls, so it is already assigned when those calls pass it.
        /// </summary>
        private static string NO_FORMULA = "";

        /// <summary>
        /// Never instantiated; only its Type object is used, through OptDataType.
        /// </summary>
        private class OptionTypeDummyObject { }

        /// <summary>
        /// Members are numbered implicitly from 0 in declaration order. That number is the field's
        /// Id, its registry key and its bit position in the BitArrays built by buildBitArray.
        /// Inserting, removing or reordering a member shifts every later Id, so stored Ids or bit
        /// sets made before such a change would map to different fields.
        /// </summary>
        [Flags]
        public enum Vals
        {
            /// <summary>
            /// VALUE is 0, the enum default. A default-constructed InstField therefore reports Id 0
            /// and compares equal to the VALUE field.
            /// </summary>
            VALUE,
            /// <summary>
            /// These four members hold Ids 1 to 4, although their InstField objects are registered
            /// near the end of the file; the order of registration has no effect on Ids.
            /// </summary>
            FUTURE_BID5PRICE,
            FUTURE_BID5SIZE,
            FUTURE_ASK5PRICE,
            FUTURE_ASK5SIZE,
            TRADE_SIDE,
            /// <summary>
            /// LAST is the seventh member and so has Id 6; the examples in getInstFields and
            /// buildBitArray use it.
            /// </summary>
            LAST,
            ASK,
            ASK2,
            ASK3,
            ASK4,
            ASK5,
            ASK6,
            ASK7,
            /// <summary>
            /// BID comes after ASK and ASK2 to ASK7, so its Id is 14.
            /// </summary>
            BID,
            BID2,
            BID3,
            BID4,
            BID5,
            BID6,
            BID7,
            OPEN,
            OPEN1,
            OPEN2,
            OPR1,
            OPR2,
            CLR1,
            CLR2,
            CHANGE,
            PREV,
            HIGH,
            LOW,
            CLOSE,
            CLOSE1,
            CLOSE2,
            NET,
            VWAP,
            STRIKE,
            SYMBOL,
            LSYMBOL,
            DESCRIPTION,
            EXCHANGE,
            EXCHDESC,
            DOLLARS,
            CURRENCY_TYPE,
            VOLUME,
            TVOL,
            OI,
            TOT_VOL,
            TOT_OI,
            UPTICK,
            DNTICK,
            TREND,
            TRADE,
            BATE,
            LAST_TIME,
            LAST_PRICE1,
            LAST_PRICE2,
            LAST_PRICE3,
            LAST_PRICE4,
            LAST_PRICE5,
            LAST_PRICE6,
            LAST_PRICE7,
            LAST_PRICE8,
            TRADE_SIZE,
            LAST_TICKVOL,
            LAST_TICKVOL1,
            LAST_TICKVOL2,
            LAST_TICKVOL3,
            LAST_TICKVOL4,
            LAST_TICKVOL5,
            LAST_TICKVOL6,
            LAST_TICKVOL7,
            LAST_TICKVOL8,
            LAST_TICKTIME1,
            LAST_TICKTIME2,
            LAST_TICKTIME3,
            LAST_TICKTIME4,
            LAST_TICKTIME5,
            LAST_TICKTIME6,
            LAST_TICKTIME7,
            LAST_TICKTIME8,
            CONDITION,
            BID_EXCH,
            BID_TOD,
            BID_TOD2,
            BID_TOD3,
            BID_TOD4,
            BID_TOD5,
            BID_TOD6,
            BID_TOD7,
            ASK_EXCH,
            ASK_TOD,
            ASK_TOD2,
            ASK_TOD3,
            ASK_TOD4,
            ASK_TOD5,
            ASK_TOD6,
            ASK_TOD7,
            TRADE_EXCH,
            TRADE_TOD,
            LAST_EXCH,
            BID_SIZE,
            BID_SIZE2,
            BID_SIZE3,
            BID_SIZE4,
            BID_SIZE5,
            BID_SIZE6,
            BID_SIZE7,
            ASK_SIZE,
            ASK_SIZE2,
            ASK_SIZE3,
            ASK_SIZE4,
            ASK_SIZE5,
            ASK_SIZE6,
            ASK_SIZE7,
            BEST_BID,
            BEST_BID_SIZE,
            BEST_BID_SOURCE,
            BEST_BID_TIME,
            BEST_ASK,
            BEST_ASK_SIZE,
            BEST_ASK_SOURCE,
            BEST_ASK_TIME,
            EXPIRE,
            OPEN_TIME,
            OPEN_TIME1,
            OPEN_TIME2,
            OPEN_TIME3,
            OPEN_TIME4,
            CLOSE_TIME,
            CLOSE_TIME1,
            CLOSE_TIME2,
            CLOSE_TIME3,
            CLOSE_TIME4,
            INST_TYPE_DESC,
            INST_TYPE,
            UNITS,
            RECENT,
            SETTLE,
            SYMBOL_EXT,
            SYMBOL_BASE,
            EXP_MONTH,
            UPDOC,
            MAX_PERIODS,
            MAX_BID_ASK,
            MAX_DIVS,
            MAX_FORWARDS,
            MAX_SES_HIGH_LOWS,
            EXCH_NUM,
            SERVER_INUM,
            TRADE_RULES,
            SCALE,
            DELAYED,
            CASH_SETTLEMENT,
            USER_EXPIRE,
            TS_ADJUST,
            SHIFT,
            BASE_100,
            HALF_64THS,
            IN_INFO_FILE,
            YESTERDAYS_VOL,
            YESTERDAYS_OI,
            HOLIDAY_ID,
            USAGE,
            TICKSTAMP,
            CYCLE,
            SCALE_FACTOR,
            MULT_DIV,
            VOLUME1,
            SPANS_WE,
            OPT_HAS_YEAR_CODE,
            EQUITY_MONTH_CODES,
            FEED_SET_OCA,
            STALE,
            HIGH52,
            LOW52,
            HOLD_PRICE,
            HOLD_LAST,
            HOLD_TIME,
            HOLD_SIZE,
            HOLD_BATE,
            AVG_DELTA,
            TICK_CNT,
            XLISTS,
            CHECK_TICS,
            NEW_DAY,
            ACTIVE,
            OPT_U_LIST,
            VOL_FLAG,
            NEWS_ALERT,
            HIGH_52_ALERT,
            LOW_52_ALERT,
            IN_BASKET,
            WS_IN_SYNC,
            CHK_RAP,
            FEED_RSVD_1,
            FEED_RSVD_2,
            TRADE_BATE,
            MIN_TICK,
            BID_ASK_BASE,
            EPS,
            DIV_TYPE,
            MARKET_CENTER,
            BID_TICK_IND,
            YIELD,
            BYIELD,
            AYIELD,
            YIELD_HST,
            YIELD_CHG,
            COUPON,
            ISSUER,
            RATING,
            PAYMENTS,
            MATURE,
            CALL_DATE,
            BANK,
            FX_DOC,
            FX_MOD,
            FX_PRE,
            FX_POST,
            TS_1_LOW,
            FWD_TERM,
            CONTRIB_ID,
            SES_LAST,
            SES_OPEN,
            SES_PREV,
            SES_TVOL,
            SES_UP_TICK,
            SES_DN_TICK,
            ORG_STRIKE,
            USCALE,
            TIME_FRAME,
            STRIKE_SCALE,
            EUROPEAN,
            USER_STRIKE,
            TRACKING_UPRICE,
            UPRICE_RECENT,
            UPRICE_BID,
            UPRICE_ASK,
            USYMB,
            TICK_BUF_LEN,
            OBID,
            OASK,
            SPREAD_LEG_1,
            SPREAD_LEG_2,
            TIME_ZONE,
            TIME_ZONE1,
            TIME_ZONE2,
            TIME_ZONE3,
            TIME_ZONE4,
            MID_BID_ASK,
            MID_PRICE,
            ADJUST,
            TRADE_DATE,
            FUND_UPDATETIME,
            FUND_OPSYMBOL,
            FUND_LEAP1,
            FUND_LEAP2,
            FUND_LEAP3,
            FUND_LEAP4,
            FUND_RANK,
            FUND_GROUP,
            FUND_FIVEYEARGROWTH,
            FUND_PERCENTHELD,
            FUND_SHARESOUT,
            FUND_PREFERRED,
            FUND_TREASURYSHARES,
            FUND_SHARESSHORT,
            FUND_BETA,
            FUND_PROFITMARGIN,
            FUND_AVERAGEDAILYVOLUME,
            FUND_HI52,
            FUND_HI52DATE,
            FUND_LO52,
            FUND_LO52DATE,
            FUND_CALENDARYEARHI,
            FUND_CALENDARYEARLO,
            FUND_LIFETIMEHI,
            FUND_LIFETIMELO,
            FUND_YEARENDCLOSE,
            FUND_WEBADDRESS,
            FUND_CALENDARYEARHIDATE,
            FUND_CALENDARYEARLODATE,
            FUND_CONTRACTHI,
            FUND_CONTRACTLO,
            FUND_CONHIDATE,
            FUND_CONLODATE,
            FUND_SIC,
            FUND_SPINDX,
            FUND_DIVYIELD,
            FUND_DIVPERYEAR,
            FUND_EXDIV,
            FUND_EXDIVDATE,
            FUND_DIVREFYEAR,
            FUND_DIV1,
            FUND_DIV2,
            FUND_DIV3,
            FUND_DIV4,
            FUND_DIV5,
            FUND_DIVDATE1,
            FUND_DIVDATE2,
            FUND_DIVDATE3,
            FUND_DIVDATE4,
            FUND_DIVDATE5,
            FUND_DIVYEAR1,
            FUND_DIVYEAR2,
            FUND_DIVYEAR3,
            FUND_DIVYEAR4,
            FUND_DIVYEAR5,
            FUND_DIVRECDATE,
            FUND_EARNREFYEAR,
            FUND_YEAREND,
            FUND_EARNREPORTDATE,
            FUND_CURASSETS,
            FUND_CURLIAB,
            FUND_LONGTERMDEBT,
            FUND_TOTALDEBT,
            FUND_REVENUES1,
            FUND_REVENUES2,
            FUND_REVENUES3,
            FUND_REVENUES4,
            FUND_REVENUES5,
            FUND_NETINCOME1,
            FUND_NETINCOME2,
            FUND_NETINCOME3,
            FUND_NETINCOME4,
            FUND_NETINCOME5,
            FUND_PERATIO,
            FUND_MARKETCAPITAL,
            FUND_SALES,
            FUND_CASHFLOW,
            FUND_CUREARN,
            FUND_DILEARN,
            FUND_LAST12,
            FUND_EPS3YG,
            FUND_EPS5YG,
            FUND_NEXTEARN,
            FUND_PRIOREARN,
            FUND_PRIORDATE,
            FUND_EARNYEAR1,
            FUND_EARNYEAR2,
            FUND_EARNYEAR3,
            FUND_EARNYEAR4,
            FUND_EARNYEAR5,
            FUND_EQUITY1,
            FUND_EQUITY2,
            FUND_EQUITY3,
            FUND_EQUITY4,
            FUND_EQUITY5,
            FUND_BOOKVALPS,
            FUND_ADRRATIO,
            FUND_SPLIT1,
            FUND_SPLIT2,
            FUND_SPLIT3,
            FUND_SPLIT4,
            FUND_SPLIT5,
            FUND_SPLITDATE1,
            FUND_SPLITDATE2,
            FUND_SPLITDATE3,
            FUND_SPLITDATE4,
            FUND_SPLITDATE5,
            FUND_INTEARNCOMM,
            FUND_INTEARNPERIOD,
            FUND_EARNCOMM,
            FUND_FINCOMM,
            FUND_CREDRATING,
            FUND_CRATORG,
            FUND_GROUPDESC,
            FUND_GEN1,
            FUND_GEN2,
            FUND_BUSDESC,
            THEOR,
            OPRICE,
            UPRICE,
            IVLTY,
            VLTY,
            DELTA,
            GAMMA,
            THETA,
            VEGA,
            RHO,
            YRHO,
            ELASTICITY,
            XDAYS,
            XDAYS_REF,
            OBATE,
            UBATE,
            INT_RATE,
            YIELD_RATE,
            FUND_CEILING,
            FUND_FLOOR,
            FUND_PREV1W,
            FUND_PREV1M,
            FUND_PREV3M,
            FUND_PREVYEAR,
            FUND_PREVAVGVOL5D,
            FUND_AVGVOL5D,
            FUND_PREVOI,
            /// <summary>
            /// The last member, so it has the largest Id. BitArrays here are sized by the number of
            /// registered fields, and this Id fits only while that count is greater than it.
            /// </summary>
            TIMEANDSALESTICKS
        };


        /// <summary>
        /// Each of the four checks compares myType with one marker Type. Every factory call below
        /// passes one of the four, so exactly one check is true for a registered field. A field
        /// made with the parameterless constructor has a null myType, and all four checks are
        /// false.
        /// </summary>
        public bool IsBaseInstField
        {
            get
            {
                return BaseDataType.Equals(myType);
            }
        }

        public bool IsFundamentalField
        {
            get
            {
                return FundDataType.Equals(myType);
            }
        }

        public bool IsInstDataField
        {
            get
            {
                return InstDataType.Equals(myType);
            }
        }

        /// <summary>
        /// True for the option fields registered from THEOR onward with the marker type;
        /// GetFieldFromInstrument returns null for them.
        /// </summary>
        public bool IsOptField
        {
            get
            {
                return OptDataType.Equals(myType);
            }
        }

        /// <summary>
        /// These four getters return the stored settings unchanged. DisplayName and Description
        /// hold meaningful text only after BuildLocalizedDescriptors has run.
        /// </summary>
        public string MappingName
        {
            get { return mappingName; }
        }
        public string DisplayName
        {
            get { return displayName; }
        }
        public string Description
        {
            get { return description; }
        }
        public string FormulaString
        {
            get { return formulaString; }
        }
        /// <summary>
        /// The enum value as an int, e.g. 6 for LAST. It serves as the bit index and the registry
        /// key.
        /// </summary>
        public int Id
        {
            get { return (int)val; }
        }
        /// <summary>
        /// The enum member name, which does not depend on culture, e.g. "LAST". It keys valStrings
        /// and FieldIDDic and prefixes the resource keys.
        /// </summary>
        public string InvariantName
        {
            get { return val.ToString(); }
        }

        /// <summary>
        /// Diagnostic text listing every setting. String concatenation renders a null displayName
        /// or propInfo as empty, so this also works before localization.
        /// </summary>
        public override string ToString()
        {
            return "[DispName:" + displayName + ", MapName:"
                + mappingName + ", Desc:" + description + ", Val:"
                + val.ToString() + ", formulaString:" + formulaString + ", updateFieldType:" + updateFieldType.ToString() + ", propInfo:" + propInfo;
        }

        /// <summary>
        /// Equality depends on Id alone. A copy made with the copy constructor, or a subclass
        /// instance with the same Vals, equals the registered field. The method is sealed so
        /// subclasses cannot change this. Null and non-InstField objects compare unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            InstField that = obj as InstField;
            if (that != null && that.Id == Id)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns Id, which stays consistent with Equals. Registered fields have distinct Ids, so
        /// their hash codes never collide.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return Id;
        }

        /// <summary>
        /// Turns a bit set back into fields: bit n set means the field with Id n. CopyTo packs bit
        /// i into words[i / 32] at bit i % 32, so each word is scanned from its low bit, with
        /// fieldIndex counting up from wordIndex * 32. Example: bits 6 and 14 set give word 0 =
        /// 16448. The loop adds LAST at 6 and BID at 14, then stops when no set bits remain.
        /// Results come out in ascending Id order.
        /// </summary>
        internal static InstField[] getInstFields(BitArray ba)
        {
            List<InstField> fields = new List<InstField>();
            // Rounds up so that a partial last word is still copied. A length of 70 bits gives 70
            // / 32 = 2.19, so 3 words.
            int[] words = new int[(int)Math.Ceiling(ba.Length / 32d)];
            ba.CopyTo(words, 0);
            for (int wordIndex = 0; wordIndex < words.Length; wordIndex++)
            {
                int fieldIndex = wordIndex * 32;
                // The word is reinterpreted as unsigned so that >>= shifts in zeros. With a signed
                // int, a set bit 31 would be copied down on every shift and the loop would never
                // reach zero.
                uint bits = (uint)words[wordIndex];
                // The loop ends as soon as the remaining bits are all clear, so an all-zero word
                // costs no iterations.
                while (bits != 0u)
                {
                    if ((bits & 1u) != 0u)
                    {
                        // GetInstField returns null for an Id with no registered field, and that
                        // null is added to the result as it is.
                        fields.Add(GetInstField(fieldIndex));
                    }
                    bits >>= 1;
                    fieldIndex++;
                }
            }
            // A zero-length BitArray gives zero words, so the result is an empty array, not null.
            return fields.ToArray();
        }

        /// <summary>
        /// Builds the bit set that getInstFields reads back, one bit per Id, sized by the
        /// registered field count. Empty input returns null, not an all-false BitArray. The foreach
        /// casts each element to InstField, so an element of another IQuoteField type throws
        /// InvalidCastException. Example: { LAST, BID, LAST } sets bits 6 and 14. The repeat only
        /// sets bit 6 again, so getInstFields returns LAST and BID once each.
        /// </summary>
        internal static BitArray buildBitArray(IQuoteField[] instFields)
        {
            if (instFields.Length == 0)
            {
                return null;
            }
            // The index below is in range only when each Id is less than the registered field
            // count; otherwise BitArray throws ArgumentOutOfRangeException.
            BitArray bits = new BitArray(InstFieldCount);
            foreach (InstField instField in instFields)
            {
                bits[instField.Id] = true;
            }
            return bits;
        }

        /// <summary>
        /// Works like the overload above, but takes the field from each update's InstrumentField,
        /// which is expected to be an InstField. The as-cast gives null for any other type, and
        /// reading Id from that null throws. Several updates to one field set a single bit.
        /// </summary>
        internal static BitArray buildBitArray(InstFieldUpdate[] instFieldUpdates)
        {
            if (instFieldUpdates.Length == 0)
            {
                return null;
            }
            BitArray bits = new BitArray(InstFieldCount);
            foreach (InstFieldUpdate instFieldUpdate in instFieldUpdates)
            {
                InstField instField = instFieldUpdate.InstrumentField as InstField;
                bits[instField.Id] = true;
            }
            return bits;
        }

        /// <summary>
        /// The value kind passed to the factory for this field.
        /// </summary>
        public FieldType UpdateFieldType
        {
            get { return updateFieldType; }
        }

        /// <summary>
        /// The Vals identity itself; Id is its integer form.
        /// </summary>
        public Vals InstFieldVal
        {
            get { return val; }
        }

        /// <summary>
        /// Routes the read by myType: InstrumentData fields read baseInst.InstData, fundamental
        /// fields read baseInst.FundData, and base fields read baseInst itself. Option fields and
        /// fields with no myType return null. Reflective reads that throw also return null, so a
        /// null result does not tell a missing value from an unreadable one.
        /// </summary>
        internal object GetFieldFromInstrument(BaseInst baseInst)
        {
            if (InstDataType.Equals(myType))
            {
                return GetFieldFromInstrumentData(baseInst.InstData);
            }
            else if (FundDataType.Equals(myType))
            {
                return GetFieldFromFundamentalData(baseInst.FundData);
            }
            else if (BaseDataType.Equals(myType))
            {
                return GetFieldFromBaseInst(baseInst);
            }
            return null;
        }

        /// <summary>
        /// Reflective read from fundamental data. It returns null when no PropertyInfo is cached or
        /// the field does not belong to FundamentalData. It also returns null when GetValue throws,
        /// since every exception is caught.
        /// </summary>
        internal object GetFieldFromFundamentalData(FundamentalData fundData)
        {
            // The type check also covers callers that pass a field of another kind. Without it, a
            // PropertyInfo from a different type would be applied to this object.
            if (propInfo == null || myType == null || !FundDataType.Equals(myType))
            {
                return null;
            }
            try
            {
                return propInfo.GetValue(fundData, null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Two paths. Fields with a direct getter return its value with no type check and no
        /// exception handling, so an exception from the getter reaches the caller. All other fields
        /// use the cached PropertyInfo and return null when it is absent, when the field belongs
        /// elsewhere, or when the read throws.
        /// </summary>
        internal object GetFieldFromInstrumentData(InstrumentData instData)
        {
            // Only the constructor switch assigns a getter, for thirteen Vals. For those fields
            // propInfo stays null, so the reflective branch below would return null for them.
            if (propGetter != null)
            {
                return propGetter.GetValue(instData);
            }
            if (propInfo == null || myType == null || !InstDataType.Equals(myType))
            {
                return null;
            }
            try
            {
                return propInfo.GetValue(instData, null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reflective read from the BaseInst itself. TRADE_DATE is the only field registered with
        /// BaseDataType in this type, so it is the only one that can return a value here.
        /// </summary>
        internal object GetFieldFromBaseInst(BaseInst inst)
        {
            if (propInfo == null || myType == null || !BaseDataType.Equals(myType))
            {
                return null;
            }
            try
            {
                return propInfo.GetValue(inst, null);
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Private, so every registered field goes through InstFieldFactory. The switch assigns a
        /// direct getter for selected Vals. Otherwise the property is resolved by name once, so
        /// later reads reuse the cached PropertyInfo instead of searching the type each time.
        /// displayName is left for BuildLocalizedDescriptors.
        /// </summary>
        private InstField(Vals myVal, Type dataType, string mappingName, string formulaString,
            FieldType updateFieldType)
        {
            this.mappingName = mappingName;
            this.description = "";
            this.formulaString = formulaString;
            this.val = myVal;
            // These cases key on the Vals alone. Every one of them is registered with
            // InstDataType, which matches the getters reading InstrumentData.
            switch (myVal)
            {
                case Vals.LAST:
                    propGetter = new LastPropertyGetter();
                    break;
                case Vals.OPEN:
                    propGetter = new OpenPropertyGetter();
                    break;
                case Vals.HIGH:
                    propGetter = new HighPropertyGetter();
                    break;
                case Vals.LOW:
                    propGetter = new LowPropertyGetter();
                    break;
                case Vals.NET:
                    propGetter = new NetPropertyGetter();
                    break;
                case Vals.SERVER_INUM:
                    propGetter = new ServerInumPropertyGetter();
                    break;
                case Vals.SYMBOL:
                    propGetter = new SymbolPropertyGetter();
                    break;
                case Vals.DESCRIPTION:
                    propGetter = new DescriptionPropertyGetter();
                    break;
                case Vals.VOLUME:
                    propGetter = new VolumePropertyGetter();
                    break;
                case Vals.OI:
                    propGetter = new OpenIntPropertyGetter();
                    break;
                case Vals.EXPIRE:
                    propGetter = new ExpirePropertyGetter();
                    break;
                case Vals.INST_TYPE:
                    propGetter = new InstTypePropertyGetter();
                    break;
                case Vals.TRADE:
                    propGetter = new TradePropertyGetter();
                    break;
                default:
                    // The option marker type has no properties, so no lookup is attempted, and the
                    // reflective readers return null for these fields.
                    if (OptDataType.Equals(dataType))
                    { //optdata is different
                        propInfo = null;
                    }
                    else
                    {
                        // Type.GetProperty returns null when no public property has this name. The
                        // field is still registered, and every reflective read of it then returns
                        // null.
                        propInfo = dataType.GetProperty(mappingName);
                    }
                    break;
            }
            // myType is assigned after the switch; the Is...Field properties and the readers
            // depend on it.
            myType = dataType;
            this.updateFieldType = updateFieldType;
        }
        /// <summary>
        /// Copies every setting and shares the same getter and PropertyInfo objects, but does not
        /// register the copy. The copy equals the original because equality uses Id.
        /// </summary>
        protected InstField(InstField that)
        {
            this.mappingName = that.mappingName;
            this.displayName = that.displayName;
            this.description = that.description;
            this.propInfo = that.propInfo;
            this.propGetter = that.propGetter;
            this.myType = that.myType;
            this.val = that.val;
            this.updateFieldType = that.updateFieldType;
            this.formulaString = that.formulaString;
        }

        /// <summary>
        /// Leaves every member at its default: null strings, no accessors, a null myType and val
        /// VALUE. Such an instance has Id 0, reads no values and is not registered.
        /// </summary>
        protected InstField()
        {

        }
        /// <summary>
        /// Every public static InstField below is created here: the field is constructed and filed
        /// in all four registries before it is returned. This runs during static initialization,
        /// once per declaration, in declaration order.
        /// </summary>
        private static InstField InstFieldFactory(Vals myVal, Type dataType, string mappingName, string formulaString,
            FieldType updateFieldType)
        {

            InstField ret = new InstField(myVal, dataType, mappingName, formulaString, updateFieldType);

            // If a Vals is already registered, the Add calls in AddInstField throw, and
            // initialization of the whole type fails.
            AddInstField(ret);
            return ret;
        }


        /// <summary>
        /// Typed accessor for one InstrumentData property; each subclass below returns a single
        /// property without reflection. Results are returned as object, so value-type results are
        /// boxed.
        /// </summary>
        private abstract class PropertyGetter
        {
            internal abstract object GetValue(InstrumentData instData);
        }
        /// <summary>
        /// Used for Vals.OPEN. OPEN1 and OPR1 also map "Open" but read it through PropertyInfo.
        /// </summary>
        private class OpenPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Open;
            }
        }
        /// <summary>
        /// Used for Vals.HIGH only.
        /// </summary>
        private class HighPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.High;
            }
        }
        /// <summary>
        /// Used for Vals.LOW only.
        /// </summary>
        private class LowPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Low;
            }
        }
        /// <summary>
        /// Used for Vals.LAST. TREND maps the same "Last" property but reads it by reflection.
        /// </summary>
        private class LastPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Last;
            }
        }
        /// <summary>
        /// Used for Vals.NET. CHANGE also maps "Net" and goes through reflection.
        /// </summary>
        private class NetPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Net;
            }
        }
        /// <summary>
        /// Used for SERVER_INUM, which has no formula token.
        /// </summary>
        private class ServerInumPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.ServerInum;
            }
        }
        /// <summary>
        /// Used for SYMBOL, whose formula token is "SYMB".
        /// </summary>
        private class SymbolPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Symbol;
            }
        }
        /// <summary>
        /// Used for the INST_DESCRIPTION field, whose Vals member is DESCRIPTION.
        /// </summary>
        private class DescriptionPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Description;
            }
        }
        /// <summary>
        /// Used for Vals.VOLUME only.
        /// </summary>
        private class VolumePropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Volume;
            }
        }
        /// <summary>
        /// Used for Vals.OI; the class name differs from the property it reads.
        /// </summary>
        private class OpenIntPropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.OI;
            }
        }
        /// <summary>
        /// Used for Vals.EXPIRE, which carries the TIME kind.
        /// </summary>
        private class ExpirePropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Expire;
            }
        }
        /// <summary>
        /// Used for Vals.INST_TYPE only. INST_TYPE_DESC maps the same "InstType" property through
        /// reflection and has a different kind.
        /// </summary>
        private class InstTypePropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.InstType;
            }
        }
        /// <summary>
        /// Used for Vals.TRADE only.
        /// </summary>
        private class TradePropertyGetter : PropertyGetter
        {
            internal override object GetValue(InstrumentData instData)
            {
                return instData.Trade;
            }
        }

        /// <summary>
        /// Fills displayName and description for every registered field from the resources named
        /// after this type, in GlobalConfig.UICultureInfo. Resource keys are the invariant name
        /// plus ".DisplayName" or ".Description", e.g. "LAST.DisplayName". Calling it again after
        /// the culture changes overwrites the earlier texts.
        /// </summary>
        internal static void BuildLocalizedDescriptors()
        {
            ResourceManager resourceManager = new ResourceManager(typeof(InstField));
            CultureInfo culture = GlobalConfig.UICultureInfo;

            foreach (KeyValuePair<int, InstField> entry in allFields)
            {
                InstField instField = entry.Value;
                string key = instField.InvariantName;
                // val.ToString() gives the same text as InvariantName, so both lookups share the
                // same prefix.
                string localizedValue = resourceManager.GetString(instField.val.ToString()
                        + ".DisplayName", culture);
                // A missing display name falls back to the invariant name only for fields with a
                // formula token. LAST with no entry shows "LAST", while MAX_PERIODS, built with
                // NO_FORMULA, keeps a null display name.
                if (localizedValue == null && !instField.formulaString.Equals(NO_FORMULA))
                {
                    localizedValue = key;
                }
                instField.displayName = localizedValue;
                localizedValue = resourceManager.GetString(key + ".Description", culture);
                // A description is never left null; a missing entry becomes an empty string.
                if (localizedValue == null)
                {
                    localizedValue = "";
                }
                instField.description = localizedValue;
            }
            // Releases the resource sets loaded for these lookups; the strings already stored in
            // the fields are unaffected.
            resourceManager.ReleaseAllResources();
        }


        /// <summary>
        /// The number of registered fields, which is also the length of every BitArray built here.
        /// </summary>
        public static int InstFieldCount
        {
            get
            {
                return allFields.Count;
            }
        }

        /// <summary>
        /// Lookup by Id. The KeyNotFoundException for an unregistered Id is caught, so
        /// GetInstField(-1) returns null instead of throwing.
        /// </summary>
        public static InstField GetInstField(int index)
        {
            try
            {
                return allFields[index];

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The registry's live Values view, not a copy.
        /// </summary>
        public static ICollection<InstField> AllFields
        {
            get
            {
                return allFields.Values;
            }
        }

        /// <summary>
        /// Lookup by enum member name with the default ordinal, case-sensitive comparison. "LAST"
        /// finds LAST, while "Last" or an unknown name returns null. A null argument's
        /// ArgumentNullException is caught and also gives null.
        /// </summary>
        public static InstField GetInstFieldByValString(string valString)
        {
            try
            {
                return valStrings[valString];

            }
            catch (Exception)
            {
                return null;
            }

        }
        /// <summary>
        /// Files one field under its Id and its name in four dictionaries. The two private ones use
        /// the indexer and would overwrite a duplicate. FieldDic.Add and FieldIDDic.Add throw
        /// ArgumentException for a key already present, so a Vals registered twice stops type
        /// initialization.
        /// </summary>
        private static void AddInstField(InstField instField)
        {
            allFields[(int)instField.val] = instField;
            valStrings[instField.InvariantName] = instField;
            FieldDic.Add(instField.Id, instField);
            FieldIDDic.Add(instField.InstFieldVal.ToString(), instField.Id);
        }


        /// <summary>
        /// Each declaration passes the Vals, the object the value is read from, the property name,
        /// the formula token and the update kind. InvariantName and Id always come from the Vals
        /// argument, never from the static field's own name.
        /// </summary>
        public static InstField VALUE = InstFieldFactory(Vals.VALUE,
            InstDataType, "Value", "VALUE", FieldType.INT);

        public static InstField TRADE_SIDE = InstFieldFactory(Vals.TRADE_SIDE,
            InstDataType, "TradeSide", "TRADESIDE", FieldType.INT);

        /// <summary>
        /// LAST has the FULLTICK kind, unlike the ASPEN_PRICE bid and ask levels that follow, and
        /// it is read through LastPropertyGetter.
        /// </summary>
        public static InstField LAST = InstFieldFactory(Vals.LAST,
           InstDataType, "Last", "LAST", FieldType.FULLTICK);

        /// <summary>
        /// Seven ask levels and seven bid levels follow, each reading a numbered InstrumentData
        /// property with the ASPEN_PRICE kind.
        /// </summary>
        public static InstField ASK = InstFieldFactory(Vals.ASK,
           InstDataType, "Ask", "ASK", FieldType.ASPEN_PRICE);

        public static InstField ASK2 = InstFieldFactory(Vals.ASK2,
           InstDataType, "Ask2", "ASK2", FieldType.ASPEN_PRICE);

        public static InstField ASK3 = InstFieldFactory(Vals.ASK3,
           InstDataType, "Ask3", "ASK3", FieldType.ASPEN_PRICE);

        public static InstField ASK4 = InstFieldFactory(Vals.ASK4,
           InstDataType, "Ask4", "ASK4", FieldType.ASPEN_PRICE);

        public static InstField ASK5 = InstFieldFactory(Vals.ASK5,
           InstDataType, "Ask5", "ASK5", FieldType.ASPEN_PRICE);

        public static InstField ASK6 = InstFieldFactory(Vals.ASK6,
           InstDataType, "Ask6", "ASK6", FieldType.ASPEN_PRICE);

        public static InstField ASK7 = InstFieldFactory(Vals.ASK7,
           InstDataType, "Ask7", "ASK7", FieldType.ASPEN_PRICE);

        public static InstField BID = InstFieldFactory(Vals.BID,
           InstDataType, "Bid", "BID", FieldType.ASPEN_PRICE);

        public static InstField BID2 = InstFieldFactory(Vals.BID2,
           InstDataType, "Bid2", "BID2", FieldType.ASPEN_PRICE);

        public static InstField BID3 = InstFieldFactory(Vals.BID3,
           InstDataType, "Bid3", "BID3", FieldType.ASPEN_PRICE);

        public static InstField BID4 = InstFieldFactory(Vals.BID4,
           InstDataType, "Bid4", "BID4", FieldType.ASPEN_PRICE);

        public static InstField BID5 = InstFieldFactory(Vals.BID5,
           InstDataType, "Bid5", "BID5", FieldType.ASPEN_PRICE);

        public static InstField BID6 = InstFieldFactory(Vals.BID6,
           InstDataType, "Bid6", "BID6", FieldType.ASPEN_PRICE);

        public static InstField BID7 = InstFieldFactory(Vals.BID7,
           InstDataType, "Bid7", "BID7", FieldType.ASPEN_PRICE);

        public static InstField OPEN = InstFieldFactory(Vals.OPEN,
           InstDataType, "Open", "OPEN", FieldType.ASPEN_PRICE);

        /// <summary>
        /// OPEN1 and OPR1 both map "Open", as OPEN does, and OPR2 maps "Open2", as OPEN2 does;
        /// these fields differ only in formula token.
        /// </summary>
        public static InstField OPEN1 = InstFieldFactory(Vals.OPEN1,
           InstDataType, "Open", "OPEN1", FieldType.ASPEN_PRICE);

        public static InstField OPEN2 = InstFieldFactory(Vals.OPEN2,
           InstDataType, "Open2", "OPEN2", FieldType.ASPEN_PRICE);

        public static InstField OPR1 = InstFieldFactory(Vals.OPR1,
           InstDataType, "Open", "OPR1", FieldType.ASPEN_PRICE);

        public static InstField OPR2 = InstFieldFactory(Vals.OPR2,
           InstDataType, "Open2", "OPR2", FieldType.ASPEN_PRICE);

        /// <summary>
        /// CLR1 shares "Close" with CLOSE and CLOSE1, and CLR2 shares "Close2" with CLOSE2.
        /// </summary>
        public static InstField CLR1 = InstFieldFactory(Vals.CLR1,
           InstDataType, "Close", "CLR1", FieldType.ASPEN_PRICE);

        public static InstField CLR2 = InstFieldFactory(Vals.CLR2,
           InstDataType, "Close2", "CLR2", FieldType.ASPEN_PRICE);

        /// <summary>
        /// CHANGE reads the "Net" property, the same value NET returns through its direct getter,
        /// but has its own formula token.
        /// </summary>
        public static InstField CHANGE = InstFieldFactory(Vals.CHANGE,
           InstDataType, "Net", "CHANGE", FieldType.ASPEN_PRICE);

        public static InstField PREV = InstFieldFactory(Vals.PREV,
           InstDataType, "Prev", "PREV", FieldType.ASPEN_PRICE);

        public static InstField HIGH = InstFieldFactory(Vals.HIGH,
           InstDataType, "High", "HIGH", FieldType.ASPEN_PRICE);

        public static InstField LOW = InstFieldFactory(Vals.LOW,
           InstDataType, "Low", "LOW", FieldType.ASPEN_PRICE);

        public static InstField CLOSE = InstFieldFactory(Vals.CLOSE,
           InstDataType, "Close", "CLOSE", FieldType.ASPEN_PRICE);

        public static InstField CLOSE1 = InstFieldFactory(Vals.CLOSE1,
           InstDataType, "Close", "CLOSE1", FieldType.ASPEN_PRICE);

        public static InstField CLOSE2 = InstFieldFactory(Vals.CLOSE2,
           InstDataType, "Close2", "CLOSE2", FieldType.ASPEN_PRICE);

        public static InstField NET = InstFieldFactory(Vals.NET,
           InstDataType, "Net", "NET", FieldType.ASPEN_PRICE);

        public static InstField VWAP = InstFieldFactory(Vals.VWAP,
           InstDataType, "VWAP", "VWAP", FieldType.ASPEN_PRICE);

        public static InstField STRIKE = InstFieldFactory(Vals.STRIKE,
           InstDataType, "Strike", "STRIKE", FieldType.ASPEN_PRICE);

        /// <summary>
        /// Formula tokens need not equal the Vals name: SYMBOL uses "SYMB", INST_DESCRIPTION uses
        /// "DESC" and EXCHANGE uses "EXCH".
        /// </summary>
        public static InstField SYMBOL = InstFieldFactory(Vals.SYMBOL,
           InstDataType, "Symbol", "SYMB", FieldType.STRING);

        public static InstField LSYMBOL = InstFieldFactory(Vals.LSYMBOL,
           InstDataType, "LookupSymbol", "LSYMBOL", FieldType.STRING);

        /// <summary>
        /// Registered under the Id and name of Vals.DESCRIPTION; the static field name matters only
        /// to code that references the field directly.
        /// </summary>
        public static InstField INST_DESCRIPTION = InstFieldFactory(Vals.DESCRIPTION,
           InstDataType, "Description", "DESC", FieldType.STRING);

        public static InstField EXCHANGE = InstFieldFactory(Vals.EXCHANGE,
           InstDataType, "Exchange", "EXCH", FieldType.STRING);

        public static InstField EXCHDESC = InstFieldFactory(Vals.EXCHDESC,
           InstDataType, "ExchDesc", "EXDESC", FieldType.STRING);

        public static InstField DOLLARS = InstFieldFactory(Vals.DOLLARS,
           InstDataType, "Dollars", "DOLLARS", FieldType.DOUBLE);

        public static InstField CURRENCY_TYPE = InstFieldFactory(Vals.CURRENCY_TYPE,
           InstDataType, "CurrencyType", "CURRENCY", FieldType.STRING);

        public static InstField VOLUME = InstFieldFactory(Vals.VOLUME,
           InstDataType, "Volume", "VOLUME", FieldType.INT);

        public static InstField TVOL = InstFieldFactory(Vals.TVOL,
           InstDataType, "TVol", "TVOL", FieldType.INT);

        public static InstField OI = InstFieldFactory(Vals.OI,
           InstDataType, "OI", "OI", FieldType.INT);

        public static InstField TOT_VOL = InstFieldFactory(Vals.TOT_VOL,
           InstDataType, "TotVol", "TCVOLUME", FieldType.INT);

        public static InstField TOT_OI = InstFieldFactory(Vals.TOT_OI,
           InstDataType, "TotOI", "TCOI", FieldType.INT);

        public static InstField UPTICK = InstFieldFactory(Vals.UPTICK,
           InstDataType, "UpTick", "UVOL", FieldType.INT);

        public static InstField DNTICK = InstFieldFactory(Vals.DNTICK,
           InstDataType, "DnTick", "DVOL", FieldType.INT);

        /// <summary>
        /// TREND reads the "Last" property, as LAST does, but carries the DIRECTION kind.
        /// </summary>
        public static InstField TREND = InstFieldFactory(Vals.TREND,
           InstDataType, "Last", "TREND", FieldType.DIRECTION);

        public static InstField TRADE = InstFieldFactory(Vals.TRADE,
           InstDataType, "Trade", "TRADE", FieldType.ASPEN_PRICE);

        public static InstField BATE = InstFieldFactory(Vals.BATE,
           InstDataType, "Bate", "BATE", FieldType.BATE);

        public static InstField LAST_TIME = InstFieldFactory(Vals.LAST_TIME,
           InstDataType, "LastTime", "TIME", FieldType.TIME);

        /// <summary>
        /// LAST_PRICE1 to LAST_PRICE8 keep LAST's FULLTICK kind. The matching LAST_TICKVOL and
        /// LAST_TICKTIME series follow, with the INT and TIME kinds.
        /// </summary>
        public static InstField LAST_PRICE1 = InstFieldFactory(Vals.LAST_PRICE1,
           InstDataType, "LastPrice1", "LAST1", FieldType.FULLTICK);

        public static InstField LAST_PRICE2 = InstFieldFactory(Vals.LAST_PRICE2,
           InstDataType, "LastPrice2", "LAST2", FieldType.FULLTICK);

        public static InstField LAST_PRICE3 = InstFieldFactory(Vals.LAST_PRICE3,
           InstDataType, "LastPrice3", "LAST3", FieldType.FULLTICK);

        public static InstField LAST_PRICE4 = InstFieldFactory(Vals.LAST_PRICE4,
           InstDataType, "LastPrice4", "LAST4", FieldType.FULLTICK);

        public static InstField LAST_PRICE5 = InstFieldFactory(Vals.LAST_PRICE5,
           InstDataType, "LastPrice5", "LAST5", FieldType.FULLTICK);

        public static InstField LAST_PRICE6 = InstFieldFactory(Vals.LAST_PRICE6,
           InstDataType, "LastPrice6", "LAST6", FieldType.FULLTICK);

        public static InstField LAST_PRICE7 = InstFieldFactory(Vals.LAST_PRICE7,
           InstDataType, "LastPrice7", "LAST7", FieldType.FULLTICK);

        public static InstField LAST_PRICE8 = InstFieldFactory(Vals.LAST_PRICE8,
           InstDataType, "LastPrice8", "LAST8", FieldType.FULLTICK);

        public static InstField TRADE_SIZE = InstFieldFactory(Vals.TRADE_SIZE,
           InstDataType, "TradeSize", "TRADESIZE", FieldType.INT);

        /// <summary>
        /// LAST_TICKVOL maps "LastSize", while its numbered siblings map "LastTickVol1" to
        /// "LastTickVol8".
        /// </summary>
        public static InstField LAST_TICKVOL = InstFieldFactory(Vals.LAST_TICKVOL,
           InstDataType, "LastSize", "TICVOL", FieldType.INT);

        public static InstField LAST_TICKVOL1 = InstFieldFactory(Vals.LAST_TICKVOL1,
           InstDataType, "LastTickVol1", "TICVOL1", FieldType.INT);

        public static InstField LAST_TICKVOL2 = InstFieldFactory(Vals.LAST_TICKVOL2,
           InstDataType, "LastTickVol2", "TICVOL2", FieldType.INT);

        public static InstField LAST_TICKVOL3 = InstFieldFactory(Vals.LAST_TICKVOL3,
           InstDataType, "LastTickVol3", "TICVOL3", FieldType.INT);

        public static InstField LAST_TICKVOL4 = InstFieldFactory(Vals.LAST_TICKVOL4,
           InstDataType, "LastTickVol4", "TICVOL4", FieldType.INT);

        public static InstField LAST_TICKVOL5 = InstFieldFactory(Vals.LAST_TICKVOL5,
           InstDataType, "LastTickVol5", "TICVOL5", FieldType.INT);

        public static InstField LAST_TICKVOL6 = InstFieldFactory(Vals.LAST_TICKVOL6,
           InstDataType, "LastTickVol6", "TICVOL6", FieldType.INT);

        public static InstField LAST_TICKVOL7 = InstFieldFactory(Vals.LAST_TICKVOL7,
           InstDataType, "LastTickVol7", "TICVOL7", FieldType.INT);

        public static InstField LAST_TICKVOL8 = InstFieldFactory(Vals.LAST_TICKVOL8,
           InstDataType, "LastTickVol8", "TICVOL8", FieldType.INT);

        public static InstField LAST_TICKTIME1 = InstFieldFactory(Vals.LAST_TICKTIME1,
           InstDataType, "LastTickTime1", "TIME1", FieldType.TIME);

        public static InstField LAST_TICKTIME2 = InstFieldFactory(Vals.LAST_TICKTIME2,
           InstDataType, "LastTickTime2", "TIME2", FieldType.TIME);

        public static InstField LAST_TICKTIME3 = InstFieldFactory(Vals.LAST_TICKTIME3,
           InstDataType, "LastTickTime3", "TIME3", FieldType.TIME);

        public static InstField LAST_TICKTIME4 = InstFieldFactory(Vals.LAST_TICKTIME4,
           InstDataType, "LastTickTime4", "TIME4", FieldType.TIME);

        public static InstField LAST_TICKTIME5 = InstFieldFactory(Vals.LAST_TICKTIME5,
           InstDataType, "LastTickTime5", "TIME5", FieldType.TIME);

        public static InstField LAST_TICKTIME6 = InstFieldFactory(Vals.LAST_TICKTIME6,
           InstDataType, "LastTickTime6", "TIME6", FieldType.TIME);

        public static InstField LAST_TICKTIME7 = InstFieldFactory(Vals.LAST_TICKTIME7,
           InstDataType, "LastTickTime7", "TIME7", FieldType.TIME);

        public static InstField LAST_TICKTIME8 = InstFieldFactory(Vals.LAST_TICKTIME8,
           InstDataType, "LastTickTime8", "TIME8", FieldType.TIME);

        public static InstField CONDITION = InstFieldFactory(Vals.CONDITION,
           InstDataType, "Condition", "COND", FieldType.STRING);

        public static InstField BID_EXCH = InstFieldFactory(Vals.BID_EXCH,
           InstDataType, "BidExch", "BIDX", FieldType.STRING);

        /// <summary>
        /// BID_TOD maps "BidTOD", while the numbered levels map "BidTime2" to "BidTime7"; the ask
        /// times below follow the same split.
        /// </summary>
        public static InstField BID_TOD = InstFieldFactory(Vals.BID_TOD,
           InstDataType, "BidTOD", "BIDTIME", FieldType.TIME);

        public static InstField BID_TOD2 = InstFieldFactory(Vals.BID_TOD2,
           InstDataType, "BidTime2", "BIDTIME2", FieldType.TIME);

        public static InstField BID_TOD3 = InstFieldFactory(Vals.BID_TOD3,
           InstDataType, "BidTime3", "BIDTIME3", FieldType.TIME);

        public static InstField BID_TOD4 = InstFieldFactory(Vals.BID_TOD4,
           InstDataType, "BidTime4", "BIDTIME4", FieldType.TIME);

        public static InstField BID_TOD5 = InstFieldFactory(Vals.BID_TOD5,
           InstDataType, "BidTime5", "BIDTIME5", FieldType.TIME);

        public static InstField BID_TOD6 = InstFieldFactory(Vals.BID_TOD6,
           InstDataType, "BidTime6", "BIDTIME6", FieldType.TIME);

        public static InstField BID_TOD7 = InstFieldFactory(Vals.BID_TOD7,
           InstDataType, "BidTime7", "BIDTIME7", FieldType.TIME);

        public static InstField ASK_EXCH = InstFieldFactory(Vals.ASK_EXCH,
           InstDataType, "AskExch", "ASKX", FieldType.STRING);

        public static InstField ASK_TOD = InstFieldFactory(Vals.ASK_TOD,
           InstDataType, "AskTOD", "ASKTIME", FieldType.TIME);

        public static InstField ASK_TOD2 = InstFieldFactory(Vals.ASK_TOD2,
           InstDataType, "AskTime2", "ASKTIME2", FieldType.TIME);

        public static InstField ASK_TOD3 = InstFieldFactory(Vals.ASK_TOD3,
           InstDataType, "AskTime3", "ASKTIME3", FieldType.TIME);

        public static InstField ASK_TOD4 = InstFieldFactory(Vals.ASK_TOD4,
           InstDataType, "AskTime4", "ASKTIME4", FieldType.TIME);

        public static InstField ASK_TOD5 = InstFieldFactory(Vals.ASK_TOD5,
           InstDataType, "AskTime5", "ASKTIME5", FieldType.TIME);

        public static InstField ASK_TOD6 = InstFieldFactory(Vals.ASK_TOD6,
           InstDataType, "AskTime6", "ASKTIME6", FieldType.TIME);

        public static InstField ASK_TOD7 = InstFieldFactory(Vals.ASK_TOD7,
           InstDataType, "AskTime7", "ASKTIME7", FieldType.TIME);

        public static InstField TRADE_EXCH = InstFieldFactory(Vals.TRADE_EXCH,
           InstDataType, "TradeExch", "TRADEX", FieldType.STRING);

        public static InstField TRADE_TOD = InstFieldFactory(Vals.TRADE_TOD,
           InstDataType, "TradeTOD", "TRADETIME", FieldType.TIME);

        public static InstField LAST_EXCH = InstFieldFactory(Vals.LAST_EXCH,
           InstDataType, "LastExch", "LASTX", FieldType.STRING);

        /// <summary>
        /// Sizes for each bid and ask level use the INT kind, matching the level numbering of the
        /// prices above.
        /// </summary>
        public static InstField BID_SIZE = InstFieldFactory(Vals.BID_SIZE,
           InstDataType, "BidSize", "BIDSIZE", FieldType.INT);

        public static InstField BID_SIZE2 = InstFieldFactory(Vals.BID_SIZE2,
           InstDataType, "BidSize2", "BIDSIZE2", FieldType.INT);

        public static InstField BID_SIZE3 = InstFieldFactory(Vals.BID_SIZE3,
           InstDataType, "BidSize3", "BIDSIZE3", FieldType.INT);

        public static InstField BID_SIZE4 = InstFieldFactory(Vals.BID_SIZE4,
           InstDataType, "BidSize4", "BIDSIZE4", FieldType.INT);

        public static InstField BID_SIZE5 = InstFieldFactory(Vals.BID_SIZE5,
           InstDataType, "BidSize5", "BIDSIZE5", FieldType.INT);

        public static InstField BID_SIZE6 = InstFieldFactory(Vals.BID_SIZE6,
           InstDataType, "BidSize6", "BIDSIZE6", FieldType.INT);

        public static InstField BID_SIZE7 = InstFieldFactory(Vals.BID_SIZE7,
           InstDataType, "BidSize7", "BIDSIZE7", FieldType.INT);

        public static InstField ASK_SIZE = InstFieldFactory(Vals.ASK_SIZE,
           InstDataType, "AskSize", "ASKSIZE", FieldType.INT);

        public static InstField ASK_SIZE2 = InstFieldFactory(Vals.ASK_SIZE2,
           InstDataType, "AskSize2", "ASKSIZE2", FieldType.INT);

        public static InstField ASK_SIZE3 = InstFieldFactory(Vals.ASK_SIZE3,
           InstDataType, "AskSize3", "ASKSIZE3", FieldType.INT);

        public static InstField ASK_SIZE4 = InstFieldFactory(Vals.ASK_SIZE4,
           InstDataType, "AskSize4", "ASKSIZE4", FieldType.INT);

        public static InstField ASK_SIZE5 = InstFieldFactory(Vals.ASK_SIZE5,
           InstDataType, "AskSize5", "ASKSIZE5", FieldType.INT);

        public static InstField ASK_SIZE6 = InstFieldFactory(Vals.ASK_SIZE6,
           InstDataType, "AskSize6", "ASKSIZE6", FieldType.INT);

        public static InstField ASK_SIZE7 = InstFieldFactory(Vals.ASK_SIZE7,
           InstDataType, "AskSize7", "ASKSIZE7", FieldType.INT);

        /// <summary>
        /// The best bid and ask groups each carry a price, a size, a source exchange string and a
        /// TIME entry.
        /// </summary>
        public static InstField BEST_BID = InstFieldFactory(Vals.BEST_BID,
           InstDataType, "BestBid", "BBID", FieldType.ASPEN_PRICE);

        public static InstField BEST_BID_SIZE = InstFieldFactory(Vals.BEST_BID_SIZE,
           InstDataType, "BestBidSize", "BBIDSIZE", FieldType.INT);

        public static InstField BEST_BID_SOURCE = InstFieldFactory(Vals.BEST_BID_SOURCE,
           InstDataType, "BestBidExch", "BBIDX", FieldType.STRING);

        public static InstField BEST_BID_TIME = InstFieldFactory(Vals.BEST_BID_TIME,
           InstDataType, "BestBidTOD", "BBIDTIME", FieldType.TIME);

        public static InstField BEST_ASK = InstFieldFactory(Vals.BEST_ASK,
           InstDataType, "BestAsk", "BASK", FieldType.ASPEN_PRICE);

        public static InstField BEST_ASK_SIZE = InstFieldFactory(Vals.BEST_ASK_SIZE,
           InstDataType, "BestAskSize", "BASKSIZE", FieldType.INT);

        public static InstField BEST_ASK_SOURCE = InstFieldFactory(Vals.BEST_ASK_SOURCE,
           InstDataType, "BestAskExch", "BASKX", FieldType.STRING);

        public static InstField BEST_ASK_TIME = InstFieldFactory(Vals.BEST_ASK_TIME,
           InstDataType, "BestAskTOD", "BASKTIME", FieldType.TIME);

        /// <summary>
        /// EXPIRE has a direct getter and the TIME kind.
        /// </summary>
        public static InstField EXPIRE = InstFieldFactory(Vals.EXPIRE,
           InstDataType, "Expire", "EXPIRE", FieldType.TIME);

        /// <summary>
        /// OPEN_TIME and OPEN_TIME1 both map "OpenTime1". CLOSE_TIME below does the same with
        /// "CloseTime1", and TIME_ZONE with "TimeZone1".
        /// </summary>
        public static InstField OPEN_TIME = InstFieldFactory(Vals.OPEN_TIME,
           InstDataType, "OpenTime1", "OPTIME", FieldType.TIME);

        public static InstField OPEN_TIME1 = InstFieldFactory(Vals.OPEN_TIME1,
           InstDataType, "OpenTime1", "OPTIME1", FieldType.TIME);

        public static InstField OPEN_TIME2 = InstFieldFactory(Vals.OPEN_TIME2,
           InstDataType, "OpenTime2", "OPTIME2", FieldType.TIME);

        public static InstField OPEN_TIME3 = InstFieldFactory(Vals.OPEN_TIME3,
           InstDataType, "OpenTime3", "OPTIME3", FieldType.TIME);

        public static InstField OPEN_TIME4 = InstFieldFactory(Vals.OPEN_TIME4,
           InstDataType, "OpenTime4", "OPTIME4", FieldType.TIME);

        public static InstField CLOSE_TIME = InstFieldFactory(Vals.CLOSE_TIME,
           InstDataType, "CloseTime1", "CLTIME", FieldType.TIME);

        public static InstField CLOSE_TIME1 = InstFieldFactory(Vals.CLOSE_TIME1,
           InstDataType, "CloseTime1", "CLTIME1", FieldType.TIME);

        public static InstField CLOSE_TIME2 = InstFieldFactory(Vals.CLOSE_TIME2,
           InstDataType, "CloseTime2", "CLTIME2", FieldType.TIME);

        public static InstField CLOSE_TIME3 = InstFieldFactory(Vals.CLOSE_TIME3,
           InstDataType, "CloseTime3", "CLTIME3", FieldType.TIME);

        public static InstField CLOSE_TIME4 = InstFieldFactory(Vals.CLOSE_TIME4,
           InstDataType, "CloseTime4", "CLTIME4", FieldType.TIME);

        /// <summary>
        /// INST_TYPE_DESC and INST_TYPE read the same property but report different kinds,
        /// INSTRUMENT_TYPE versus INT; only INST_TYPE uses the direct getter.
        /// </summary>
        public static InstField INST_TYPE_DESC = InstFieldFactory(Vals.INST_TYPE_DESC,
           InstDataType, "InstType", "TYPEDESC", FieldType.INSTRUMENT_TYPE);

        public static InstField INST_TYPE = InstFieldFactory(Vals.INST_TYPE,
           InstDataType, "InstType", "TYPE", FieldType.INT);

        /// <summary>
        /// UNITS and SCALE both read "Scale" with the SCALE kind and differ only in formula token.
        /// </summary>
        public static InstField UNITS = InstFieldFactory(Vals.UNITS,
           InstDataType, "Scale", "UNITS", FieldType.SCALE);

        public static InstField RECENT = InstFieldFactory(Vals.RECENT,
           InstDataType, "Recent", "RECENT", FieldType.ASPEN_PRICE);

        public static InstField SETTLE = InstFieldFactory(Vals.SETTLE,
           InstDataType, "Settle", "SETTLE", FieldType.ASPEN_PRICE);

        public static InstField SYMBOL_EXT = InstFieldFactory(Vals.SYMBOL_EXT,
           InstDataType, "SymbolExt", "SYMBOL_EXT", FieldType.STRING);

        public static InstField SYMBOL_BASE = InstFieldFactory(Vals.SYMBOL_BASE,
           InstDataType, "SymbolBase", "SYMBOL_BASE", FieldType.STRING);

        public static InstField EXP_MONTH = InstFieldFactory(Vals.EXP_MONTH,
           InstDataType, "ExpMonth", "EXP_MONTH", FieldType.STRING);

        public static InstField UPDOC = InstFieldFactory(Vals.UPDOC,
           InstDataType, "UpDOC", "UPDOC", FieldType.TIME);

        /// <summary>
        /// Fields built with NO_FORMULA have no formula token. BuildLocalizedDescriptors gives them
        /// no invariant-name fallback, so their display name stays null without a resource entry.
        /// </summary>
        public static InstField MAX_PERIODS = InstFieldFactory(Vals.MAX_PERIODS,
           InstDataType, "MaxPeriods", NO_FORMULA, FieldType.INT);

        public static InstField MAX_BID_ASK = InstFieldFactory(Vals.MAX_BID_ASK,
           InstDataType, "MaxBidAsk", NO_FORMULA, FieldType.INT);

        public static InstField MAX_DIVS = InstFieldFactory(Vals.MAX_DIVS,
           InstDataType, "MaxDivs", NO_FORMULA, FieldType.INT);

        public static InstField MAX_FORWARDS = InstFieldFactory(Vals.MAX_FORWARDS,
           InstDataType, "MaxForwards", NO_FORMULA, FieldType.INT);

        public static InstField MAX_SES_HIGH_LOWS = InstFieldFactory(Vals.MAX_SES_HIGH_LOWS,
           InstDataType, "MaxSesHighLows", NO_FORMULA, FieldType.INT);

        /// <summary>
        /// Formula tokens are stored as given and are neither indexed nor checked for uniqueness,
        /// so mixed-case tokens such as "ExchNum" sit beside upper-case ones.
        /// </summary>
        public static InstField EXCH_NUM = InstFieldFactory(Vals.EXCH_NUM,
           InstDataType, "ExchNum", "ExchNum", FieldType.INT);

        public static InstField SERVER_INUM = InstFieldFactory(Vals.SERVER_INUM,
           InstDataType, "ServerInum", NO_FORMULA, FieldType.INT);

        public static InstField TRADE_RULES = InstFieldFactory(Vals.TRADE_RULES,
           InstDataType, "TradeRules", "TradeRules", FieldType.INT);

        public static InstField SCALE = InstFieldFactory(Vals.SCALE,
           InstDataType, "Scale", "SCALING", FieldType.SCALE);

        /// <summary>
        /// The flag-style fields use the BOOLEAN kind, and in this block nearly all of them carry
        /// NO_FORMULA.
        /// </summary>
        public static InstField DELAYED = InstFieldFactory(Vals.DELAYED,
           InstDataType, "Delayed", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField CASH_SETTLEMENT = InstFieldFactory(Vals.CASH_SETTLEMENT,
           InstDataType, "CashSettlement", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField USER_EXPIRE = InstFieldFactory(Vals.USER_EXPIRE,
           InstDataType, "UserExpire", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField TS_ADJUST = InstFieldFactory(Vals.TS_ADJUST,
           InstDataType, "TSAdjust", NO_FORMULA, FieldType.INT);

        public static InstField SHIFT = InstFieldFactory(Vals.SHIFT,
           InstDataType, "Shift", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField BASE_100 = InstFieldFactory(Vals.BASE_100,
           InstDataType, "Base100", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField HALF_64THS = InstFieldFactory(Vals.HALF_64THS,
           InstDataType, "Half64ths", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField IN_INFO_FILE = InstFieldFactory(Vals.IN_INFO_FILE,
           InstDataType, "InInfoFile", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField YESTERDAYS_VOL = InstFieldFactory(Vals.YESTERDAYS_VOL,
           InstDataType, "YesterdaysVol", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField YESTERDAYS_OI = InstFieldFactory(Vals.YESTERDAYS_OI,
           InstDataType, "YesterdaysOI", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField HOLIDAY_ID = InstFieldFactory(Vals.HOLIDAY_ID,
           InstDataType, "HolidayID", "HolidayID", FieldType.INT);

        public static InstField USAGE = InstFieldFactory(Vals.USAGE,
           InstDataType, "Usage", NO_FORMULA, FieldType.INT);

        public static InstField TICKSTAMP = InstFieldFactory(Vals.TICKSTAMP,
           InstDataType, "Tickstamp", "Tickstamp", FieldType.INT);

        public static InstField CYCLE = InstFieldFactory(Vals.CYCLE,
           InstDataType, "Cycle", NO_FORMULA, FieldType.INT);

        public static InstField SCALE_FACTOR = InstFieldFactory(Vals.SCALE_FACTOR,
           InstDataType, "ScaleFactor", NO_FORMULA, FieldType.INT);

        public static InstField MULT_DIV = InstFieldFactory(Vals.MULT_DIV,
           InstDataType, "MultDiv", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField VOLUME1 = InstFieldFactory(Vals.VOLUME1,
           InstDataType, "Volume1", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField SPANS_WE = InstFieldFactory(Vals.SPANS_WE,
           InstDataType, "SpansWE", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField OPT_HAS_YEAR_CODE = InstFieldFactory(Vals.OPT_HAS_YEAR_CODE,
           InstDataType, "OptHasYearCode", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField EQUITY_MONTH_CODES = InstFieldFactory(Vals.EQUITY_MONTH_CODES,
           InstDataType, "EquityMonthCodes", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField FEED_SET_OCA = InstFieldFactory(Vals.FEED_SET_OCA,
           InstDataType, "FeedSetOCA", NO_FORMULA, FieldType.BOOLEAN);

        /// <summary>
        /// STALE is the only BOOLEAN field in this block with a formula token, so it alone gets the
        /// invariant-name display fallback.
        /// </summary>
        public static InstField STALE = InstFieldFactory(Vals.STALE,
           InstDataType, "Stale", "Stale", FieldType.BOOLEAN);

        /// <summary>
        /// HIGH52 and LOW52 read InstrumentData. The fundamental FUND_HI52 and FUND_LO52 further
        /// down use the different tokens "Hi52Fund" and "Lo52Fund".
        /// </summary>
        public static InstField HIGH52 = InstFieldFactory(Vals.HIGH52,
           InstDataType, "High52", "HI52", FieldType.ASPEN_PRICE);

        public static InstField LOW52 = InstFieldFactory(Vals.LOW52,
           InstDataType, "Low52", "LO52", FieldType.ASPEN_PRICE);

        /// <summary>
        /// The hold fields have no formula token and cover a price, last, time, size and BATE kind.
        /// </summary>
        public static InstField HOLD_PRICE = InstFieldFactory(Vals.HOLD_PRICE,
           InstDataType, "HoldPrice", NO_FORMULA, FieldType.ASPEN_PRICE);

        public static InstField HOLD_LAST = InstFieldFactory(Vals.HOLD_LAST,
           InstDataType, "HoldLast", NO_FORMULA, FieldType.ASPEN_PRICE);

        public static InstField HOLD_TIME = InstFieldFactory(Vals.HOLD_TIME,
           InstDataType, "HoldTime", NO_FORMULA, FieldType.TIME);

        public static InstField HOLD_SIZE = InstFieldFactory(Vals.HOLD_SIZE,
           InstDataType, "HoldSize", NO_FORMULA, FieldType.INT);

        public static InstField HOLD_BATE = InstFieldFactory(Vals.HOLD_BATE,
           InstDataType, "HoldBate", NO_FORMULA, FieldType.BATE);

        public static InstField AVG_DELTA = InstFieldFactory(Vals.AVG_DELTA,
           InstDataType, "AvgDelta", NO_FORMULA, FieldType.INT);

        public static InstField TICK_CNT = InstFieldFactory(Vals.TICK_CNT,
           InstDataType, "TickCnt", NO_FORMULA, FieldType.INT);

        public static InstField XLISTS = InstFieldFactory(Vals.XLISTS,
           InstDataType, "XLists", NO_FORMULA, FieldType.INT);

        public static InstField CHECK_TICS = InstFieldFactory(Vals.CHECK_TICS,
           InstDataType, "CheckTics", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField NEW_DAY = InstFieldFactory(Vals.NEW_DAY,
           InstDataType, "NewDay", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField ACTIVE = InstFieldFactory(Vals.ACTIVE,
           InstDataType, "Active", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField OPT_U_LIST = InstFieldFactory(Vals.OPT_U_LIST,
           InstDataType, "OptUList", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField VOL_FLAG = InstFieldFactory(Vals.VOL_FLAG,
           InstDataType, "VolFlag", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField NEWS_ALERT = InstFieldFactory(Vals.NEWS_ALERT,
           InstDataType, "NewsAlert", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField HIGH_52_ALERT = InstFieldFactory(Vals.HIGH_52_ALERT,
           InstDataType, "High52Alert", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField LOW_52_ALERT = InstFieldFactory(Vals.LOW_52_ALERT,
           InstDataType, "Low52Alert", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField IN_BASKET = InstFieldFactory(Vals.IN_BASKET,
           InstDataType, "InBasket", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField WS_IN_SYNC = InstFieldFactory(Vals.WS_IN_SYNC,
           InstDataType, "WSInSync", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField CHK_RAP = InstFieldFactory(Vals.CHK_RAP,
           InstDataType, "ChkRap", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField FEED_RSVD_1 = InstFieldFactory(Vals.FEED_RSVD_1,
           InstDataType, "FeedRsvd1", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField FEED_RSVD_2 = InstFieldFactory(Vals.FEED_RSVD_2,
           InstDataType, "FeedRsvd2", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField TRADE_BATE = InstFieldFactory(Vals.TRADE_BATE,
           InstDataType, "TradeBate", "TradeBate", FieldType.BATE);

        public static InstField MIN_TICK = InstFieldFactory(Vals.MIN_TICK,
           InstDataType, "MinTick", "MinTick", FieldType.INT);

        public static InstField BID_ASK_BASE = InstFieldFactory(Vals.BID_ASK_BASE,
           InstDataType, "BidAskBase", NO_FORMULA, FieldType.INT);

        public static InstField EPS = InstFieldFactory(Vals.EPS,
           InstDataType, "EPS", "EPS", FieldType.INT);

        public static InstField DIV_TYPE = InstFieldFactory(Vals.DIV_TYPE,
           InstDataType, "DivType", "DIVTYPE", FieldType.INT);

        public static InstField MARKET_CENTER = InstFieldFactory(Vals.MARKET_CENTER,
           InstDataType, "MarketCenter", "MARKETCENTER", FieldType.STRING);

        public static InstField BID_TICK_IND = InstFieldFactory(Vals.BID_TICK_IND,
           InstDataType, "BidTickInd", "BIDTICKIND", FieldType.INT);

        /// <summary>
        /// The yield fields use the DOUBLE kind, and their tokens repeat the property names except
        /// for YIELD.
        /// </summary>
        public static InstField YIELD = InstFieldFactory(Vals.YIELD,
           InstDataType, "Yield", "YIELD", FieldType.DOUBLE);

        public static InstField BYIELD = InstFieldFactory(Vals.BYIELD,
           InstDataType, "BYield", "BYield", FieldType.DOUBLE);

        public static InstField AYIELD = InstFieldFactory(Vals.AYIELD,
           InstDataType, "AYield", "AYield", FieldType.DOUBLE);

        public static InstField YIELD_HST = InstFieldFactory(Vals.YIELD_HST,
           InstDataType, "YieldHst", "YieldHst", FieldType.DOUBLE);

        public static InstField YIELD_CHG = InstFieldFactory(Vals.YIELD_CHG,
           InstDataType, "YieldChg", "YieldChg", FieldType.DOUBLE);

        public static InstField COUPON = InstFieldFactory(Vals.COUPON,
           InstDataType, "Coupon", "Coupon", FieldType.INT);

        public static InstField ISSUER = InstFieldFactory(Vals.ISSUER,
           InstDataType, "Issuer", "Issuer", FieldType.STRING);

        public static InstField RATING = InstFieldFactory(Vals.RATING,
           InstDataType, "Rating", "Rating", FieldType.INT);

        public static InstField PAYMENTS = InstFieldFactory(Vals.PAYMENTS,
           InstDataType, "Payments", "Payments", FieldType.INT);

        public static InstField MATURE = InstFieldFactory(Vals.MATURE,
           InstDataType, "Mature", "Mature", FieldType.INT);

        public static InstField CALL_DATE = InstFieldFactory(Vals.CALL_DATE,
           InstDataType, "CallDate", "CallDate", FieldType.INT);

        public static InstField BANK = InstFieldFactory(Vals.BANK,
           InstDataType, "Bank", "Bank", FieldType.STRING);

        /// <summary>
        /// The FX fields and TS_1_LOW carry NO_FORMULA and the INT kind.
        /// </summary>
        public static InstField FX_DOC = InstFieldFactory(Vals.FX_DOC,
           InstDataType, "FxDOC", NO_FORMULA, FieldType.INT);

        public static InstField FX_MOD = InstFieldFactory(Vals.FX_MOD,
           InstDataType, "FxMod", NO_FORMULA, FieldType.INT);

        public static InstField FX_PRE = InstFieldFactory(Vals.FX_PRE,
           InstDataType, "FxPre", NO_FORMULA, FieldType.INT);

        public static InstField FX_POST = InstFieldFactory(Vals.FX_POST,
           InstDataType, "FxPost", NO_FORMULA, FieldType.INT);

        public static InstField TS_1_LOW = InstFieldFactory(Vals.TS_1_LOW,
           InstDataType, "TS1Low", NO_FORMULA, FieldType.INT);

        public static InstField FWD_TERM = InstFieldFactory(Vals.FWD_TERM,
           InstDataType, "FwdTerm", "FwdTerm", FieldType.INT);

        public static InstField CONTRIB_ID = InstFieldFactory(Vals.CONTRIB_ID,
           InstDataType, "ContribID", "CONTRIB", FieldType.STRING);

        /// <summary>
        /// The session fields reuse their property names as formula tokens; prices use ASPEN_PRICE
        /// and counts use INT.
        /// </summary>
        public static InstField SES_LAST = InstFieldFactory(Vals.SES_LAST,
           InstDataType, "SesLast", "SesLast", FieldType.ASPEN_PRICE);

        public static InstField SES_OPEN = InstFieldFactory(Vals.SES_OPEN,
           InstDataType, "SesOpen", "SesOpen", FieldType.ASPEN_PRICE);

        public static InstField SES_PREV = InstFieldFactory(Vals.SES_PREV,
           InstDataType, "SesPrev", "SesPrev", FieldType.ASPEN_PRICE);

        public static InstField SES_TVOL = InstFieldFactory(Vals.SES_TVOL,
           InstDataType, "SesTVol", "SesTVol", FieldType.INT);

        public static InstField SES_UP_TICK = InstFieldFactory(Vals.SES_UP_TICK,
           InstDataType, "SesUpTick", "SesUpTick", FieldType.INT);

        public static InstField SES_DN_TICK = InstFieldFactory(Vals.SES_DN_TICK,
           InstDataType, "SesDnTick", "SesDnTick", FieldType.INT);

        public static InstField ORG_STRIKE = InstFieldFactory(Vals.ORG_STRIKE,
           InstDataType, "OrgStrike", "OrgStrike", FieldType.DOUBLE);

        public static InstField USCALE = InstFieldFactory(Vals.USCALE,
           InstDataType, "UScale", NO_FORMULA, FieldType.INT);

        public static InstField TIME_FRAME = InstFieldFactory(Vals.TIME_FRAME,
           InstDataType, "TimeFrame", NO_FORMULA, FieldType.INT);

        public static InstField STRIKE_SCALE = InstFieldFactory(Vals.STRIKE_SCALE,
           InstDataType, "StrikeScale", "StrikeScale", FieldType.SCALE);

        public static InstField EUROPEAN = InstFieldFactory(Vals.EUROPEAN,
           InstDataType, "European", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField USER_STRIKE = InstFieldFactory(Vals.USER_STRIKE,
           InstDataType, "UserStrike", NO_FORMULA, FieldType.BOOLEAN);

        public static InstField TRACKING_UPRICE = InstFieldFactory(Vals.TRACKING_UPRICE,
           InstDataType, "TrackingUPrice", NO_FORMULA, FieldType.BOOLEAN);

        /// <summary>
        /// The underlying-price fields use the tokens "OptUprice", "OptbUprice" and "OptaUprice",
        /// which differ from their property names.
        /// </summary>
        public static InstField UPRICE_RECENT = InstFieldFactory(Vals.UPRICE_RECENT,
           InstDataType, "UPriceRecent", "OptUprice", FieldType.ASPEN_PRICE);

        public static InstField UPRICE_BID = InstFieldFactory(Vals.UPRICE_BID,
           InstDataType, "UPriceBid", "OptbUprice", FieldType.ASPEN_PRICE);

        public static InstField UPRICE_ASK = InstFieldFactory(Vals.UPRICE_ASK,
           InstDataType, "UPriceAsk", "OptaUprice", FieldType.ASPEN_PRICE);

        public static InstField USYMB = InstFieldFactory(Vals.USYMB,
           InstDataType, "USymb", "USymb", FieldType.STRING);

        public static InstField TICK_BUF_LEN = InstFieldFactory(Vals.TICK_BUF_LEN,
           InstDataType, "TickBufLen", NO_FORMULA, FieldType.INT);

        /// <summary>
        /// These four use the MULTIPRICE kind, which is stored as given and not interpreted by any
        /// code here.
        /// </summary>
        public static InstField OBID = InstFieldFactory(Vals.OBID,
           InstDataType, "OBid", "OBid", FieldType.MULTIPRICE);

        public static InstField OASK = InstFieldFactory(Vals.OASK,
           InstDataType, "OAsk", "OAsk", FieldType.MULTIPRICE);

        public static InstField SPREAD_LEG_1 = InstFieldFactory(Vals.SPREAD_LEG_1,
           InstDataType, "SpreadLeg1", "SpreadLeg1", FieldType.MULTIPRICE);

        public static InstField SPREAD_LEG_2 = InstFieldFactory(Vals.SPREAD_LEG_2,
           InstDataType, "SpreadLeg2", "SpreadLeg2", FieldType.MULTIPRICE);

        /// <summary>
        /// TIME_ZONE and TIME_ZONE1 both read "TimeZone1" and differ only in formula token.
        /// </summary>
        public static InstField TIME_ZONE = InstFieldFactory(Vals.TIME_ZONE,
           InstDataType, "TimeZone1", "TZONE", FieldType.INT);

        public static InstField TIME_ZONE1 = InstFieldFactory(Vals.TIME_ZONE1,
           InstDataType, "TimeZone1", "TZONE1", FieldType.INT);

        public static InstField TIME_ZONE2 = InstFieldFactory(Vals.TIME_ZONE2,
           InstDataType, "TimeZone2", "TZONE2", FieldType.INT);

        public static InstField TIME_ZONE3 = InstFieldFactory(Vals.TIME_ZONE3,
           InstDataType, "TimeZone3", "TZONE3", FieldType.INT);

        public static InstField TIME_ZONE4 = InstFieldFactory(Vals.TIME_ZONE4,
           InstDataType, "TimeZone4", "TZONE4", FieldType.INT);

        /// <summary>
        /// MID_BID_ASK, MID_PRICE and ADJUST read InstrumentData with short tokens and the
        /// ASPEN_PRICE kind.
        /// </summary>
        public static InstField MID_BID_ASK = InstFieldFactory(Vals.MID_BID_ASK,
           InstDataType, "MidBidAsk", "MID", FieldType.ASPEN_PRICE);

        public static InstField MID_PRICE = InstFieldFactory(Vals.MID_PRICE,
           InstDataType, "MidPrice", "MIDPRC", FieldType.ASPEN_PRICE);

        public static InstField ADJUST = InstFieldFactory(Vals.ADJUST,
           InstDataType, "Adjust", "ADJ", FieldType.ASPEN_PRICE);

        /// <summary>
        /// TIMEANDSALESTICKS has the largest Id but is declared here, before the base and
        /// fundamental fields; its Id comes from the enum, not from declaration order.
        /// </summary>
        public static InstField TIMEANDSALESTICKS = InstFieldFactory(Vals.TIMEANDSALESTICKS,
           InstDataType, "TimeAndSalesTicks", "TST", FieldType.STRING);

        /// <summary>
        /// The only field registered with BaseDataType. GetFieldFromInstrument reads it from the
        /// BaseInst itself, not from InstData or FundData.
        /// </summary>
        public static InstField TRADE_DATE = InstFieldFactory(Vals.TRADE_DATE,
                BaseDataType, "TradeDate", "TradeDate", FieldType.TIME);

        /// <summary>
        /// From here the FundDataType fields are read from baseInst.FundData through PropertyInfo.
        /// None has a direct getter, so a missing FundamentalData property or a read that throws
        /// yields null.
        /// </summary>
        public static InstField FUND_UPDATETIME = InstFieldFactory(Vals.FUND_UPDATETIME,
               FundDataType, "UpdateTime", "UpdateTime", FieldType.TIME);

        public static InstField FUND_OPSYMBOL = InstFieldFactory(Vals.FUND_OPSYMBOL,
               FundDataType, "OpSymbol", "OpSymbol", FieldType.STRING);

        public static InstField FUND_LEAP1 = InstFieldFactory(Vals.FUND_LEAP1,
               FundDataType, "Leap1", "Leap1", FieldType.STRING);

        public static InstField FUND_LEAP2 = InstFieldFactory(Vals.FUND_LEAP2,
               FundDataType, "Leap2", "Leap2", FieldType.STRING);

        public static InstField FUND_LEAP3 = InstFieldFactory(Vals.FUND_LEAP3,
               FundDataType, "Leap3", "Leap3", FieldType.STRING);

        public static InstField FUND_LEAP4 = InstFieldFactory(Vals.FUND_LEAP4,
               FundDataType, "Leap4", "Leap4", FieldType.STRING);

        public static InstField FUND_RANK = InstFieldFactory(Vals.FUND_RANK,
               FundDataType, "Rank", "Rank", FieldType.STRING);

        public static InstField FUND_GROUP = InstFieldFactory(Vals.FUND_GROUP,
               FundDataType, "Group", "Group", FieldType.INT);

        public static InstField FUND_FIVEYEARGROWTH = InstFieldFactory(Vals.FUND_FIVEYEARGROWTH,
                FundDataType, "FiveYearGrowth", "FiveYearGrowth", FieldType.DOUBLE);

        public static InstField FUND_PERCENTHELD = InstFieldFactory(Vals.FUND_PERCENTHELD,
                FundDataType, "PercentHeld", "PercentHeld", FieldType.INT);

        public static InstField FUND_SHARESOUT = InstFieldFactory(Vals.FUND_SHARESOUT,
                FundDataType, "SharesOut", "SharesOut", FieldType.INT);

        public static InstField FUND_PREFERRED = InstFieldFactory(Vals.FUND_PREFERRED,
                FundDataType, "Preferred", "Preferred", FieldType.INT);

        public static InstField FUND_TREASURYSHARES = InstFieldFactory(Vals.FUND_TREASURYSHARES,
                FundDataType, "TreasuryShares", "TreasuryShares", FieldType.INT);

        public static InstField FUND_SHARESSHORT = InstFieldFactory(Vals.FUND_SHARESSHORT,
                FundDataType, "SharesShort", "SharesShort", FieldType.INT);

        public static InstField FUND_BETA = InstFieldFactory(Vals.FUND_BETA,
                FundDataType, "Beta", "Beta", FieldType.ASPEN_PRICE);

        public static InstField FUND_PROFITMARGIN = InstFieldFactory(Vals.FUND_PROFITMARGIN,
                FundDataType, "ProfitMargin", "ProfitMargin", FieldType.DOUBLE);

        public static InstField FUND_AVERAGEDAILYVOLUME = InstFieldFactory(Vals.FUND_AVERAGEDAILYVOLUME,
            FundDataType, "AverageDailyVolume", "AverageDailyVolume", FieldType.ASPEN_PRICE);

        public static InstField FUND_HI52 = InstFieldFactory(Vals.FUND_HI52,
            FundDataType, "Hi52", "Hi52Fund", FieldType.ASPEN_PRICE);

        public static InstField FUND_HI52DATE = InstFieldFactory(Vals.FUND_HI52DATE,
            FundDataType, "Hi52Date", "Hi52Date", FieldType.TIME);

        public static InstField FUND_LO52 = InstFieldFactory(Vals.FUND_LO52,
            FundDataType, "Lo52", "Lo52Fund", FieldType.ASPEN_PRICE);

        public static InstField FUND_LO52DATE = InstFieldFactory(Vals.FUND_LO52DATE,
            FundDataType, "Lo52Date", "Lo52Date", FieldType.TIME);

        public static InstField FUND_CALENDARYEARHI = InstFieldFactory(Vals.FUND_CALENDARYEARHI,
            FundDataType, "CalendarYearHi", "CalendarYearHi", FieldType.ASPEN_PRICE);

        public static InstField FUND_CALENDARYEARLO = InstFieldFactory(Vals.FUND_CALENDARYEARLO,
            FundDataType, "CalendarYearLo", "CalendarYearLo", FieldType.ASPEN_PRICE);

        public static InstField FUND_LIFETIMEHI = InstFieldFactory(Vals.FUND_LIFETIMEHI,
            FundDataType, "LifeTimeHi", "LifeTimeHi", FieldType.ASPEN_PRICE);

        public static InstField FUND_LIFETIMELO = InstFieldFactory(Vals.FUND_LIFETIMELO,
            FundDataType, "LifeTimeLo", "LifeTimeLo", FieldType.ASPEN_PRICE);

        public static InstField FUND_YEARENDCLOSE = InstFieldFactory(Vals.FUND_YEARENDCLOSE,
            FundDataType, "YearEndClose", "YearEndClose", FieldType.ASPEN_PRICE);

        public static InstField FUND_WEBADDRESS = InstFieldFactory(Vals.FUND_WEBADDRESS,
                FundDataType, "WebAddress", "WebAddress", FieldType.STRING);

        public static InstField FUND_CALENDARYEARHIDATE = InstFieldFactory(Vals.FUND_CALENDARYEARHIDATE,
                FundDataType, "CalendarYearHiDate", "CalendarYearHiDate", FieldType.TIME);

        public static InstField FUND_CALENDARYEARLODATE = InstFieldFactory(Vals.FUND_CALENDARYEARLODATE,
                FundDataType, "CalendarYearLoDate", "CalendarYearLoDate", FieldType.TIME);

        public static InstField FUND_CONTRACTHI = InstFieldFactory(Vals.FUND_CONTRACTHI,
                FundDataType, "ContractHi", "ContractHi", FieldType.ASPEN_PRICE);

        public static InstField FUND_CONTRACTLO = InstFieldFactory(Vals.FUND_CONTRACTLO,
            FundDataType, "ContractLo", "ContractLo", FieldType.ASPEN_PRICE);

        public static InstField FUND_CONHIDATE = InstFieldFactory(Vals.FUND_CONHIDATE,
                FundDataType, "ConHiDate", "ConHiDate", FieldType.TIME);

        public static InstField FUND_CONLODATE = InstFieldFactory(Vals.FUND_CONLODATE,
                FundDataType, "ConLoDate", "ConLoDate", FieldType.TIME);

        public static InstField FUND_SIC = InstFieldFactory(Vals.FUND_SIC,
                FundDataType, "SIC", "SIC", FieldType.INT);

        public static InstField FUND_SPINDX = InstFieldFactory(Vals.FUND_SPINDX,
                FundDataType, "SPindx", "SPindx", FieldType.STRING);

        public static InstField FUND_DIVYIELD = InstFieldFactory(Vals.FUND_DIVYIELD,
                FundDataType, "DivYield", "DivYield", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIVPERYEAR = InstFieldFactory(Vals.FUND_DIVPERYEAR,
                FundDataType, "DivPerYear", "DivPerYear", FieldType.INT);

        public static InstField FUND_EXDIV = InstFieldFactory(Vals.FUND_EXDIV,
                FundDataType, "ExDiv", "ExDiv", FieldType.DOUBLE);

        public static InstField FUND_EXDIVDATE = InstFieldFactory(Vals.FUND_EXDIVDATE,
                FundDataType, "ExDivDate", "ExDivDate", FieldType.TIME);

        public static InstField FUND_DIVREFYEAR = InstFieldFactory(Vals.FUND_DIVREFYEAR,
                FundDataType, "DivRefYear", "DivRefYear", FieldType.INT);

        /// <summary>
        /// FUND_DIVRECDATE is declared here, although its Vals member comes after FUND_DIVYEAR5;
        /// its Id follows the enum.
        /// </summary>
        public static InstField FUND_DIVRECDATE = InstFieldFactory(Vals.FUND_DIVRECDATE,
                FundDataType, "DivRecDate", "DivRecDate", FieldType.TIME);

        public static InstField FUND_DIV1 = InstFieldFactory(Vals.FUND_DIV1,
                FundDataType, "Div1", "Div1", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIV2 = InstFieldFactory(Vals.FUND_DIV2,
                FundDataType, "Div2", "Div2", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIV3 = InstFieldFactory(Vals.FUND_DIV3,
                FundDataType, "Div3", "Div3", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIV4 = InstFieldFactory(Vals.FUND_DIV4,
                FundDataType, "Div4", "Div4", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIV5 = InstFieldFactory(Vals.FUND_DIV5,
                FundDataType, "Div5", "Div5", FieldType.ASPEN_PRICE);

        public static InstField FUND_DIVDATE1 = InstFieldFactory(Vals.FUND_DIVDATE1,
                FundDataType, "DivDate1", "DivDate1", FieldType.TIME);

        public static InstField FUND_DIVDATE2 = InstFieldFactory(Vals.FUND_DIVDATE2,
                FundDataType, "DivDate2", "DivDate2", FieldType.TIME);

        public static InstField FUND_DIVDATE3 = InstFieldFactory(Vals.FUND_DIVDATE3,
                FundDataType, "DivDate3", "DivDate3", FieldType.TIME);

        public static InstField FUND_DIVDATE4 = InstFieldFactory(Vals.FUND_DIVDATE4,
                FundDataType, "DivDate4", "DivDate4", FieldType.TIME);

        public static InstField FUND_DIVDATE5 = InstFieldFactory(Vals.FUND_DIVDATE5,
                FundDataType, "DivDate5", "DivDate5", FieldType.TIME);

        public static InstField FUND_DIVYEAR1 = InstFieldFactory(Vals.FUND_DIVYEAR1,
                FundDataType, "DivYear1", "DivYear1", FieldType.DOUBLE);

        public static InstField FUND_DIVYEAR2 = InstFieldFactory(Vals.FUND_DIVYEAR2,
                FundDataType, "DivYear2", "DivYear2", FieldType.DOUBLE);

        public static InstField FUND_DIVYEAR3 = InstFieldFactory(Vals.FUND_DIVYEAR3,
                FundDataType, "DivYear3", "DivYear3", FieldType.DOUBLE);

        public static InstField FUND_DIVYEAR4 = InstFieldFactory(Vals.FUND_DIVYEAR4,
                FundDataType, "DivYear4", "DivYear4", FieldType.DOUBLE);

        public static InstField FUND_DIVYEAR5 = InstFieldFactory(Vals.FUND_DIVYEAR5,
                FundDataType, "DivYear5", "DivYear5", FieldType.DOUBLE);

        public static InstField FUND_EARNREFYEAR = InstFieldFactory(Vals.FUND_EARNREFYEAR,
                FundDataType, "EarnRefYear", "EarnRefYear", FieldType.TIME);

        public static InstField FUND_YEAREND = InstFieldFactory(Vals.FUND_YEAREND,
                FundDataType, "YearEnd", "YearEnd", FieldType.STRING);

        public static InstField FUND_EARNREPORTDATE = InstFieldFactory(Vals.FUND_EARNREPORTDATE,
                FundDataType, "EarnReportDate", "EarnReportDate", FieldType.TIME);

        public static InstField FUND_CURASSETS = InstFieldFactory(Vals.FUND_CURASSETS,
                FundDataType, "CurAssets", "CurAssets", FieldType.DOUBLE);

        public static InstField FUND_CURLIAB = InstFieldFactory(Vals.FUND_CURLIAB,
                FundDataType, "CurLiab", "CurLiab", FieldType.DOUBLE);

        public static InstField FUND_LONGTERMDEBT = InstFieldFactory(Vals.FUND_LONGTERMDEBT,
                FundDataType, "LongTermDebt", "LongTermDebt", FieldType.DOUBLE);

        public static InstField FUND_TOTALDEBT = InstFieldFactory(Vals.FUND_TOTALDEBT,
                FundDataType, "TotalDebt", "TotalDebt", FieldType.DOUBLE);

        public static InstField FUND_REVENUES1 = InstFieldFactory(Vals.FUND_REVENUES1,
                FundDataType, "Revenues1", "Revenues1", FieldType.ASPEN_PRICE);

        public static InstField FUND_REVENUES2 = InstFieldFactory(Vals.FUND_REVENUES2,
                FundDataType, "Revenues2", "Revenues2", FieldType.ASPEN_PRICE);

        public static InstField FUND_REVENUES3 = InstFieldFactory(Vals.FUND_REVENUES3,
                FundDataType, "Revenues3", "Revenues3", FieldType.ASPEN_PRICE);

        public static InstField FUND_REVENUES4 = InstFieldFactory(Vals.FUND_REVENUES4,
                FundDataType, "Revenues4", "Revenues4", FieldType.ASPEN_PRICE);

        public static InstField FUND_REVENUES5 = InstFieldFactory(Vals.FUND_REVENUES5,
                FundDataType, "Revenues5", "Revenues5", FieldType.ASPEN_PRICE);

        public static InstField FUND_NETINCOME1 = InstFieldFactory(Vals.FUND_NETINCOME1,
                FundDataType, "NetIncome1", "NetIncome1", FieldType.DOUBLE);

        public static InstField FUND_NETINCOME2 = InstFieldFactory(Vals.FUND_NETINCOME2,
                FundDataType, "NetIncome2", "NetIncome2", FieldType.DOUBLE);

        public static InstField FUND_NETINCOME3 = InstFieldFactory(Vals.FUND_NETINCOME3,
                FundDataType, "NetIncome3", "NetIncome3", FieldType.DOUBLE);

        public static InstField FUND_NETINCOME4 = InstFieldFactory(Vals.FUND_NETINCOME4,
                FundDataType, "NetIncome4", "NetIncome4", FieldType.DOUBLE);

        public static InstField FUND_NETINCOME5 = InstFieldFactory(Vals.FUND_NETINCOME5,
                FundDataType, "NetIncome5", "NetIncome5", FieldType.DOUBLE);

        public static InstField FUND_PERATIO = InstFieldFactory(Vals.FUND_PERATIO,
                FundDataType, "PERatio", "PERatio", FieldType.ASPEN_PRICE);

        public static InstField FUND_MARKETCAPITAL = InstFieldFactory(Vals.FUND_MARKETCAPITAL,
                FundDataType, "MarketCapital", "MarketCapital", FieldType.INT);

        public static InstField FUND_SALES = InstFieldFactory(Vals.FUND_SALES,
                FundDataType, "Sales", "Sales", FieldType.ASPEN_PRICE);

        public static InstField FUND_CASHFLOW = InstFieldFactory(Vals.FUND_CASHFLOW,
                FundDataType, "CashFlow", "CashFlow", FieldType.ASPEN_PRICE);

        public static InstField FUND_CUREARN = InstFieldFactory(Vals.FUND_CUREARN,
                FundDataType, "CurEarn", "CurEarn", FieldType.ASPEN_PRICE);

        public static InstField FUND_DILEARN = InstFieldFactory(Vals.FUND_DILEARN,
                FundDataType, "DilEarn", "DilEarn", FieldType.ASPEN_PRICE);

        public static InstField FUND_LAST12 = InstFieldFactory(Vals.FUND_LAST12,
                FundDataType, "Last12", "Last12", FieldType.DOUBLE);

        public static InstField FUND_EPS3YG = InstFieldFactory(Vals.FUND_EPS3YG,
                FundDataType, "Eps3yg", "Eps3yg", FieldType.DOUBLE);

        public static InstField FUND_EPS5YG = InstFieldFactory(Vals.FUND_EPS5YG,
                FundDataType, "Eps5yg", "Eps5yg", FieldType.DOUBLE);

        public static InstField FUND_NEXTEARN = InstFieldFactory(Vals.FUND_NEXTEARN,
                FundDataType, "NextEarn", "NextEarn", FieldType.ASPEN_PRICE);

        public static InstField FUND_PRIOREARN = InstFieldFactory(Vals.FUND_PRIOREARN,
                FundDataType, "PriorEarn", "PriorEarn", FieldType.DOUBLE);

        public static InstField FUND_PRIORDATE = InstFieldFactory(Vals.FUND_PRIORDATE,
                FundDataType, "PriorDate", "PriorDate", FieldType.TIME);

        /// <summary>
        /// FUND_BOOKVALPS and FUND_ADRRATIO are declared before FUND_EARNYEAR1, although the enum
        /// lists them after FUND_EQUITY5.
        /// </summary>
        public static InstField FUND_BOOKVALPS = InstFieldFactory(Vals.FUND_BOOKVALPS,
                FundDataType, "BookValPS", "BookValPS", FieldType.ASPEN_PRICE);

        public static InstField FUND_ADRRATIO = InstFieldFactory(Vals.FUND_ADRRATIO,
                FundDataType, "ADRratio", "ADRratio", FieldType.DOUBLE);

        public static InstField FUND_EARNYEAR1 = InstFieldFactory(Vals.FUND_EARNYEAR1,
                FundDataType, "EarnYear1", "EarnYear1", FieldType.DOUBLE);

        public static InstField FUND_EARNYEAR2 = InstFieldFactory(Vals.FUND_EARNYEAR2,
                FundDataType, "EarnYear2", "EarnYear2", FieldType.DOUBLE);

        public static InstField FUND_EARNYEAR3 = InstFieldFactory(Vals.FUND_EARNYEAR3,
                FundDataType, "EarnYear3", "EarnYear3", FieldType.DOUBLE);

        public static InstField FUND_EARNYEAR4 = InstFieldFactory(Vals.FUND_EARNYEAR4,
                FundDataType, "EarnYear4", "EarnYear4", FieldType.DOUBLE);

        public static InstField FUND_EARNYEAR5 = InstFieldFactory(Vals.FUND_EARNYEAR5,
                FundDataType, "EarnYear5", "EarnYear5", FieldType.DOUBLE);

        public static InstField FUND_EQUITY1 = InstFieldFactory(Vals.FUND_EQUITY1,
                FundDataType, "Equity1", "Equity1", FieldType.DOUBLE);

        public static InstField FUND_EQUITY2 = InstFieldFactory(Vals.FUND_EQUITY2,
                FundDataType, "Equity2", "Equity2", FieldType.DOUBLE);

        public static InstField FUND_EQUITY3 = InstFieldFactory(Vals.FUND_EQUITY3,
                FundDataType, "Equity3", "Equity3", FieldType.DOUBLE);

        public static InstField FUND_EQUITY4 = InstFieldFactory(Vals.FUND_EQUITY4,
                FundDataType, "Equity4", "Equity4", FieldType.DOUBLE);

        public static InstField FUND_EQUITY5 = InstFieldFactory(Vals.FUND_EQUITY5,
                FundDataType, "Equity5", "Equity5", FieldType.DOUBLE);

        public static InstField FUND_SPLIT1 = InstFieldFactory(Vals.FUND_SPLIT1,
                FundDataType, "Split1", "Split1", FieldType.DOUBLE);

        public static InstField FUND_SPLIT2 = InstFieldFactory(Vals.FUND_SPLIT2,
                FundDataType, "Split2", "Split2", FieldType.DOUBLE);

        public static InstField FUND_SPLIT3 = InstFieldFactory(Vals.FUND_SPLIT3,
                FundDataType, "Split3", "Split3", FieldType.DOUBLE);

        public static InstField FUND_SPLIT4 = InstFieldFactory(Vals.FUND_SPLIT4,
                FundDataType, "Split4", "Split4", FieldType.DOUBLE);

        public static InstField FUND_SPLIT5 = InstFieldFactory(Vals.FUND_SPLIT5,
                FundDataType, "Split5", "Split5", FieldType.DOUBLE);

        public static InstField FUND_SPLITDATE1 = InstFieldFactory(Vals.FUND_SPLITDATE1,
                FundDataType, "SplitDate1", "SplitDate1", FieldType.TIME);

        public static InstField FUND_SPLITDATE2 = InstFieldFactory(Vals.FUND_SPLITDATE2,
                FundDataType, "SplitDate2", "SplitDate2", FieldType.TIME);

        public static InstField FUND_SPLITDATE3 = InstFieldFactory(Vals.FUND_SPLITDATE3,
                FundDataType, "SplitDate3", "SplitDate3", FieldType.TIME);

        public static InstField FUND_SPLITDATE4 = InstFieldFactory(Vals.FUND_SPLITDATE4,
                FundDataType, "SplitDate4", "SplitDate4", FieldType.TIME);

        public static InstField FUND_SPLITDATE5 = InstFieldFactory(Vals.FUND_SPLITDATE5,
                FundDataType, "SplitDate5", "SplitDate5", FieldType.TIME);

        public static InstField FUND_INTEARNCOMM = InstFieldFactory(Vals.FUND_INTEARNCOMM,
                FundDataType, "IntEarnComm", "IntEarnComm", FieldType.STRING);

        public static InstField FUND_INTEARNPERIOD = InstFieldFactory(Vals.FUND_INTEARNPERIOD,
                FundDataType, "IntEarnPeriod", "IntEarnPeriod", FieldType.STRING);

        public static InstField FUND_EARNCOMM = InstFieldFactory(Vals.FUND_EARNCOMM,
                FundDataType, "EarnComm", "EarnComm", FieldType.STRING);

        public static InstField FUND_FINCOMM = InstFieldFactory(Vals.FUND_FINCOMM,
                FundDataType, "FinComm", "FinComm", FieldType.STRING);

        public static InstField FUND_CREDRATING = InstFieldFactory(Vals.FUND_CREDRATING,
                FundDataType, "CredRating", "CredRating", FieldType.STRING);

        public static InstField FUND_CRATORG = InstFieldFactory(Vals.FUND_CRATORG,
                FundDataType, "CRatOrg", "CRatOrg", FieldType.STRING);

        public static InstField FUND_GROUPDESC = InstFieldFactory(Vals.FUND_GROUPDESC,
                FundDataType, "GroupDesc", "GroupDesc", FieldType.STRING);

        public static InstField FUND_GEN1 = InstFieldFactory(Vals.FUND_GEN1,
                FundDataType, "Gen1", "Gen1", FieldType.STRING);

        public static InstField FUND_GEN2 = InstFieldFactory(Vals.FUND_GEN2,
                FundDataType, "Gen2", "Gen2", FieldType.STRING);

        public static InstField FUND_BUSDESC = InstFieldFactory(Vals.FUND_BUSDESC,
                FundDataType, "BusDesc", "BusDesc", FieldType.STRING);

        public static InstField FUND_PREV1W = InstFieldFactory(Vals.FUND_PREV1W,
                FundDataType, "Prev1W", "Prev1W", FieldType.ASPEN_PRICE);

        public static InstField FUND_PREV1M = InstFieldFactory(Vals.FUND_PREV1M,
                FundDataType, "Prev1M", "Prev1M", FieldType.ASPEN_PRICE);

        public static InstField FUND_PREV3M = InstFieldFactory(Vals.FUND_PREV3M,
                FundDataType, "Prev3M", "Prev3M", FieldType.ASPEN_PRICE);

        public static InstField FUND_PREVYEAR = InstFieldFactory(Vals.FUND_PREVYEAR,
                FundDataType, "PrevYear", "PrevYear", FieldType.ASPEN_PRICE);

        public static InstField FUND_PREVAVGVOL5D = InstFieldFactory(Vals.FUND_PREVAVGVOL5D,
                FundDataType, "PrevAvgVol5D", "PrevAvgVol5D", FieldType.INT);

        public static InstField FUND_AVGVOL5D = InstFieldFactory(Vals.FUND_AVGVOL5D,
                FundDataType, "AvgVol5D", "AvgVol5D", FieldType.INT);

        public static InstField FUND_PREVOI = InstFieldFactory(Vals.FUND_PREVOI,
                FundDataType, "PrevOI", "PrevOI", FieldType.INT);

        /// <summary>
        /// Registered late but keyed by their small Ids, so bit positions 1 to 4 map to these
        /// InstrumentData fields.
        /// </summary>
        public static InstField FUTURE_BID5PRICE = InstFieldFactory(Vals.FUTURE_BID5PRICE,
                InstDataType, "Bid5Price", "BID5PRICE", FieldType.ASPEN_PRICE);

        public static InstField FUTURE_BID5SIZE = InstFieldFactory(Vals.FUTURE_BID5SIZE,
                InstDataType, "Bid5Size", "BID5SIZE", FieldType.INT);

        public static InstField FUTURE_ASK5PRICE = InstFieldFactory(Vals.FUTURE_ASK5PRICE,
                InstDataType, "Ask5Price", "ASK5PRICE", FieldType.ASPEN_PRICE);

        public static InstField FUTURE_ASK5SIZE = InstFieldFactory(Vals.FUTURE_ASK5SIZE,
                InstDataType, "Ask5Size", "ASK5SIZE", FieldType.INT);

        /// <summary>
        /// FUND_CEILING and FUND_FLOOR read FundamentalData but use upper-case tokens, unlike most
        /// fundamental fields, whose tokens match their property names.
        /// </summary>
        public static InstField FUND_CEILING = InstFieldFactory(Vals.FUND_CEILING,
                FundDataType, "Ceiling", "CEILING", FieldType.ASPEN_PRICE);

        public static InstField FUND_FLOOR = InstFieldFactory(Vals.FUND_FLOOR,
                FundDataType, "Floor", "FLOOR", FieldType.ASPEN_PRICE);

        /// <summary>
        /// The option fields from here on use the marker type. The constructor caches no
        /// PropertyInfo for them, and no reader in this type returns a value for them. Their
        /// mapping names appear only through MappingName and ToString.
        /// </summary>
        public static InstField THEOR = InstFieldFactory(Vals.THEOR,
           OptDataType, "Theor", "THEOR", FieldType.ASPEN_PRICE);

        public static InstField OPRICE = InstFieldFactory(Vals.OPRICE,
           OptDataType, "OPrice", "OPRICE", FieldType.ASPEN_PRICE);

        public static InstField UPRICE = InstFieldFactory(Vals.UPRICE,
           OptDataType, "UPrice", "UPRICE", FieldType.ASPEN_PRICE);

        public static InstField IVLTY = InstFieldFactory(Vals.IVLTY,
           OptDataType, "IVlty", "IVLTY", FieldType.ASPEN_PRICE);

        public static InstField VLTY = InstFieldFactory(Vals.VLTY,
           OptDataType, "Vlty", "VLTY", FieldType.ASPEN_PRICE);

        public static InstField DELTA = InstFieldFactory(Vals.DELTA,
           OptDataType, "Delta", "DELTA", FieldType.ASPEN_PRICE);

        public static InstField GAMMA = InstFieldFactory(Vals.GAMMA,
           OptDataType, "Gamma", "GAMMA", FieldType.ASPEN_PRICE);

        public static InstField THETA = InstFieldFactory(Vals.THETA,
           OptDataType, "Theta", "THETA", FieldType.ASPEN_PRICE);

        public static InstField VEGA = InstFieldFactory(Vals.VEGA,
           OptDataType, "Vega", "VEGA", FieldType.ASPEN_PRICE);

        /// <summary>
        /// The mapping name "Rhe" is never resolved, because option fields skip the property
        /// lookup; lookups by name use "RHO".
        /// </summary>
        public static InstField RHO = InstFieldFactory(Vals.RHO,
           OptDataType, "Rhe", "RHO", FieldType.ASPEN_PRICE);

        public static InstField YRHO = InstFieldFactory(Vals.YRHO,
           OptDataType, "YRhe", "YRHO", FieldType.ASPEN_PRICE);

        public static InstField ELASTICITY = InstFieldFactory(Vals.ELASTICITY,
           OptDataType, "Elasticity", "ELASTICITY", FieldType.ASPEN_PRICE);

        /// <summary>
        /// XDAYS and XDAYS_REF are the option fields with the INT kind.
        /// </summary>
        public static InstField XDAYS = InstFieldFactory(Vals.XDAYS,
           OptDataType, "Xdays", "XDAYS", FieldType.INT);

        public static InstField XDAYS_REF = InstFieldFactory(Vals.XDAYS_REF,
           OptDataType, "XdaysRef", "XDAYSREF", FieldType.INT);

        /// <summary>
        /// OBATE and UBATE carry the BATE kind, like BATE and HOLD_BATE above.
        /// </summary>
        public static InstField OBATE = InstFieldFactory(Vals.OBATE,
           OptDataType, "OBate", "OBATE", FieldType.BATE);

        public static InstField UBATE = InstFieldFactory(Vals.UBATE,
           OptDataType, "UBate", "UBATE", FieldType.BATE);

        /// <summary>
        /// INT_RATE and YIELD_RATE close the list with the DOUBLE kind and, like every option
        /// field, return null from GetFieldFromInstrument.
        /// </summary>
        public static InstField INT_RATE = InstFieldFactory(Vals.INT_RATE,
           OptDataType, "IntRate", "INTRATE", FieldType.DOUBLE);

        public static InstField YIELD_RATE = InstFieldFactory(Vals.YIELD_RATE,
           OptDataType, "YieldRate", "YIELDRATE", FieldType.DOUBLE);
    }

}
