using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using SelreVel.Core.BaseCache.Instruments;
using System.Globalization;
using System.Resources;
using System.Reflection;
using SelreVel.Core.API.Main;
using SelreVel.Logging;

using SelreVel.Core.API.Price;

namespace SelreVel.Core.API.Instruments
{
	public class InstField : IQuoteField
{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Each field's data type is one of these four. It decides which record
		/// GetFieldFromInstrument reads from. OptDataType is a marker type with no properties, so
		/// option fields never resolve a PropertyInfo.
		/// </summary>
		private static readonly Type InstDataType = typeof(InstrumentData), FundDataType = typeof(FundamentalData), BaseDataType = typeof(BaseInst), OptDataType = typeof(OptionTypeDummyObject);
		/// <summary>
		/// Members are numbered in declaration order from zero, and that number is the field's Id
		/// and its bit index in a BitArray. Inserting or reordering members renumbers every later
		/// field. Bit sets built with the old numbering then select different fields.
		/// </summary>
		[Flags()]
		public enum Vals 
		{/// <include file="..\..\InclDoc.xml" path="InstFieldGen/Vals/*"/>
			/// <summary>
			/// VALUE is member zero. An InstField made with the parameterless constructor also
			/// reports Id 0 until val is set.
			/// </summary>
			VALUE,
			FUTURE_BID5PRICE,
			FUTURE_BID5SIZE,
			FUTURE_ASK5PRICE,
			FUTURE_ASK5SIZE,
			TRADE_SIDE,
			LAST,
			ASK,
			ASK2,
			ASK3,
			ASK4,
			ASK5,
			ASK6,
			ASK7,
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
			LOT_VOLUME,
			TVOL,
			OI,
			TOT_VOL,
			TOT_OI,
			LOT_UPTICK,
			LOT_DNTICK,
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
			LOT_TRADE_SIZE,
			LOT_LAST_TICKVOL,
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
			LOT_BID_SIZE,
			LOT_BID_SIZE2,
			LOT_BID_SIZE3,
			LOT_BID_SIZE4,
			LOT_BID_SIZE5,
			BID_SIZE6,
			BID_SIZE7,
			LOT_ASK_SIZE,
			LOT_ASK_SIZE2,
			LOT_ASK_SIZE3,
			LOT_ASK_SIZE4,
			LOT_ASK_SIZE5,
			ASK_SIZE6,
			ASK_SIZE7,
			BEST_BID,
			LOT_BEST_BID_SIZE,
			BEST_BID_SOURCE,
			BEST_BID_TIME,
			BEST_ASK,
			LOT_BEST_ASK_SIZE,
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
			FUND_CEILING,
			FUND_FLOOR,
			FUND_PREVMONTH,
			FUND_PREVWEEK,
			FUND_PREVYEAR,
			FUND_PREV3MONTHS,
			FUND_PREVAVGVOL5D,
			FUND_AVGVOL5D,
			FUND_PREVOI,
			FUND_FREEFLOAT,
			FUND_PREVAVGVAL5D,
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
			UPTICK,
			DNTICK,
			VOLUME,
			PROJECTEDVOL,
			BUYVOL,
			TRADE_SIZE,
			LAST_TICKVOL,
			BEST_BID_SIZE,
			BEST_ASK_SIZE,
			BID_SIZE,
			BID_SIZE2,
			BID_SIZE3,
			BID_SIZE4,
			BID_SIZE5,
			ASK_SIZE,
			ASK_SIZE2,
			ASK_SIZE3,
			ASK_SIZE4,
			ASK_SIZE5,
			TRADE_FLAGS,
			STATUS,
			AVG_BUY,
			AVG_SELL,
			LOT_ATO_VOLUME,
			ATO_VOLUME,
			PUT_CALL_TYPE,
			INTRINSIC,
			MONEYNESS,
			PCT_MONEYNESS,
			ALL_IN_PREMIUM,
			EFFECTIVE_GEARING,
			GEARING,
			EXT_DELTA,
			SENSITIVITY,
			IMPLIED_VOL,
			TIME_DECAY,
			FUND_UNDERLYING_BY_ISSUER,
			SUB_EXCHANGE,
			FUND_ACTUAL_LSHARE,
			FUND_ACTUAL_SUMVOL4D,
			FUND_ACTUAL_PREVAVGVOL5D,
			FUND_DERATIO,
			FUND_ROE,
			FUND_ROA,
			FUND_NETPMARGIN,
			FUND_FATURNOVER,
			FUND_TATURNOVER,
			PREV2D,
			PREV1W,
			PREV1M,
			PREV3M,
			PREV1Y,
			OPEN_VOL,
			CEILING,
			FLOOR,
			BIGLOT_VOL,
			ODDLOT_VOL,
			MAIN_VOL,
			FOREIGN_VOL,
			BID_VOL,
			ASK_VOL,
			BIGLOT_VALUE,
			ODDLOT_VALUE,
			BIGLOT_EXT,
			ODDLOT_EXT,
			MAIN_VALUE,
			FOREIGN_VALUE,
			DEALS,
			MAIN_DEALS,
			BUY_DEALS,
			SELL_DEALS,
			BIDSEC1,
			BIDSEC2,
			BIDSEC3,
			BIDSEC4,
			BIDSEC5,
			BIDSEC6,
			ASKSEC1,
			ASKSEC2,
			ASKSEC3,
			ASKSEC4,
			ASKSEC5,
			ASKSEC6,
			LOT_BUYVOL,
			LOT_PROJECTEDVOL,
			PROJECTEDPRICE,
			EXCLUDEFLAGS1,
			PMONTHSFLDS,
			EXMONTHFLDS,
			TRADEFLAGS,
			SPLITINFO,
			SELLVOL,
			BUYVALUE,
			SELLVALUE,
			IMBALANCE,
			MONEY_IN_OUT,
			ASK8,
			ASK9,
			ASK10,
			ASK_SIZE8,
			ASK_SIZE9,
			ASK_SIZE10,
			ASK_TOD8,
			ASK_TOD9,
			ASK_TOD10,
			BID8,
			BID9,
			BID10,
			BID_SIZE8,
			BID_SIZE9,
			BID_SIZE10,
			BID_TOD8,
			BID_TOD9,
			BID_TOD10,
			STATUS_TEXT,
			TRADE_SESSION,
			NEXT_SESSION,
			MULTIPLIER,
			/// <summary>
			/// LAST_FIELD has no InstField registered, so GetInstField on its number logs a warning
			/// and returns null.
			/// </summary>
			LAST_FIELD
		}
		/// <summary>
		/// This type exists only as the data type of option analytics fields. It is never
		/// instantiated and has no properties, so reflection lookups against it would find nothing.
		/// </summary>
		private class OptionTypeDummyObject
		{}

		/// <summary>
		/// Typed accessor used instead of PropertyInfo.GetValue for the most frequently read
		/// InstrumentData fields.
		/// </summary>
		private abstract class PropertyGetter
		{
			/// <summary>
			/// Receives the InstrumentData directly. Callers pass a BaseInst's InstData, not the
			/// BaseInst.
			/// </summary>
			internal abstract object GetValue(InstrumentData instData);
		}

		private class OpenPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Open; }
		}

		private class HighPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.High; }
		}

		private class LowPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Low; }
		}

		private class LastPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Last; }
		}

		private class NetPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Net; }
		}

		private class ServerInumPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.ServerInum; }
		}

		private class SymbolPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Symbol; }
		}

		private class DescriptionPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Description; }
		}

		private class VolumePropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Volume; }
		}

		private class OpenIntPropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.OI; }
		}

		private class ExpirePropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Expire; }
		}

		private class InstTypePropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.InstType; }
		}

		private class TradePropertyGetter : PropertyGetter
		{
			internal override object GetValue(InstrumentData instData) { return instData.Trade; }
		}

		/// <summary>
		/// Runs once per Vals member, during static initialization through InstFieldFactory.
		/// Display name and description stay unset here until BuildLocalizedDescriptors runs.
		/// </summary>
		private InstField(Vals myVal, Type dataType, string mappingName, string formulaString, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType updateFieldType)
		{
			this.mappingName = mappingName;
			// Description starts empty, not null. DisplayName starts null and stays null for
			// NO_FORMULA fields that have no resource string.
			description = string.Empty;
			this.formulaString = formulaString;
			val = myVal;
			// Frequently used fields bypass reflection
			switch (myVal)
			{
				// This list has to agree with the data type passed in. Each getter reads
				// InstrumentData and ignores dataType, so a field registered here with another
				// data type would still read from InstrumentData.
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
					// Option fields skip reflection because the marker type has no properties.
					// Their value is never read through this class.
					if (OptDataType.Equals(dataType))
						propInfo = null;
					else
						propInfo = dataType.GetProperty(mappingName);
					break;
			}
			myType = dataType;
			this.updateFieldType = updateFieldType;
		}

		/// <summary>
		/// Copy constructor for subclasses. It shares the same PropertyInfo and getter instances,
		/// and the copy is Equal to the original because equality is by Id.
		/// </summary>
		protected InstField(InstField that)
		{
			mappingName = that.mappingName;
			displayName = that.displayName;
			description = that.description;
			propInfo = that.propInfo;
			propGetter = that.propGetter;
			myType = that.myType;
			val = that.val;
			updateFieldType = that.updateFieldType;
			formulaString = that.formulaString;
		}

		/// <summary>
		/// Leaves every member at its default, so a subclass using this must set the state itself
		/// or the instance behaves as field 0 with no accessor.
		/// </summary>
		protected InstField()
		{
		}

		/// <summary>
		/// Every public static field below is built through here, so each construction also
		/// registers the field in allFields and valStrings.
		/// </summary>
		private static InstField InstFieldFactory(Vals myVal, Type dataType, string mappingName, string formulaString, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType updateFieldType)
		{
			InstField field = new InstField(myVal, dataType, mappingName, formulaString, updateFieldType);
			// Registration happens during static initialization, in the textual order of the
			// static fields. allFields, valStrings and NO_FORMULA are declared above the first
			// factory call so they are already initialized when it runs.
			AddInstField(field);
			return field;
		}

		/// <summary>
		/// Fills displayName and description for every registered field from the InstField
		/// resources in the current UI culture. It has to run after static initialization, and
		/// again if the UI culture changes, because names are stored, not looked up on read.
		/// </summary>
		internal static void BuildLocalizedDescriptors()
		{
			ResourceManager resources = new ResourceManager(typeof(InstField));
			foreach (KeyValuePair<int, InstField> entry in allFields)
			{
				InstField field = entry.Value;
				string invariantName = field.InvariantName;
				// Display names are keyed by the Vals member name, for example "LAST.DisplayName",
				// not by the mapping name.
				string name = resources.GetString(field.val.ToString() + ".DisplayName", UberMgr.Instance.UICultureInfo);
				// Fallback when the resource is missing. Fields with a formula get the mapping
				// name, or the Vals name if the mapping name is empty. NO_FORMULA fields keep a
				// null display name.
				if (name == null && !field.formulaString.Equals(NO_FORMULA))
					name = string.IsNullOrEmpty(field.MappingName) ? invariantName : field.MappingName;
				field.displayName = name;
				// InvariantName is val.ToString(), so this key is built from the same name as the
				// display-name key, for example "LAST.Description".
				string desc = resources.GetString(invariantName + ".Description", UberMgr.Instance.UICultureInfo);
				// A missing description is stored as an empty string so Description never returns
				// null after this pass.
				if (desc == null)
					desc = string.Empty;
				field.description = desc;
			}
			// Releases the resource sets loaded by this pass. A later call builds a new
			// ResourceManager anyway.
			resources.ReleaseAllResources();
		}
		
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/IsBaseInstField/*"/>
		public bool IsBaseInstField
			{ get { return BaseDataType.Equals(myType); } }

		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/IsFundamentalField/*"/>
		public bool IsFundamentalField
			{ get { return FundDataType.Equals(myType); } }
		
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/IsInstDataField/*"/>
		public bool IsInstDataField
		{ get { return InstDataType.Equals(myType);	} }
		
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/IsOptField/*"/>
		public bool IsOptField
			{ get { return OptDataType.Equals(myType); } }
		
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/MappingName/*"/>
		public string MappingName
			{ get { return mappingName; } }
		 
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/DisplayName/*"/>
		public string DisplayName
			{ get { return displayName; } }

		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/Description/*"/>
		public string Description
			{ get { return description; } }
		
		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/FormulaString/*"/>
		public string FormulaString
			{ get { return formulaString; } }

		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/Id/*"/>
		public int Id
			{ get { return (int) val; } }

		/// <include file="..\..\InclDoc.xml" path="InstFieldGen/InvariantName/*"/>
		public string InvariantName
			{ get { return val.ToString(); } }

		/// <summary>
		/// Diagnostic text only. displayName and propInfo may be null here, and they print as empty
		/// text.
		/// </summary>
		public override string ToString()
		{
			return "[DispName:" + displayName + ", MapName:" + mappingName + ", Desc:" + description + ", Val:" + val.ToString()
				+ ", formulaString:" + formulaString + ", updateFieldType:" + updateFieldType.ToString() + ", propInfo:" + (propInfo == null ? null : propInfo.ToString());
		}

		/// <summary>
		/// Identity is the Id alone. Two instances with the same Vals member are equal even if
		/// mapping name, formula or data type differ, and a subclass copy equals the field it was
		/// copied from. Sealed so subclasses cannot break the match with GetHashCode.
		/// </summary>
		public sealed override bool Equals(object obj)
		{
			InstField other = obj as InstField;
			return other != null && other.Id == Id;
		}

		/// <summary>
		/// Consistent with Equals: the Id is the hash, so the fields spread evenly over hash
		/// buckets.
		/// </summary>
		public sealed override int GetHashCode()
		{
			return Id;
		}

		/// <summary>
		/// Turns a bit set back into fields, in ascending Id order. Each set bit i yields
		/// GetInstField(i). A set bit with no registered field adds a null entry and logs a
		/// warning.
		/// </summary>
		internal static InstField[] getInstFields(BitArray ba)
		{
			List<InstField> fields = new List<InstField>();
			// CopyTo into int[] needs one int per 32 bits, rounded up. For example, a 70-bit array
			// needs ceiling(70/32) = 3 words.
			int[] words = new int[(int)Math.Ceiling(ba.Length / 32d)];
			ba.CopyTo(words, 0);
			for (int i = 0; i < words.Length; i++)
			{
				int index = i * 32;
				// The cast to uint makes the shift logical. Bit 31 is read as a set bit, and the
				// loop still ends because zeros shift in from the left.
				uint bits = (uint)words[i];
				// The loop stops at the highest set bit in the word, so mostly empty words cost
				// almost nothing. index only needs to advance while bits remain.
				while (bits != 0u)
				{
					if ((bits & 1u) != 0u)
						fields.Add(GetInstField(index));
					bits >>= 1;
					index++;
				}
			}
			return fields.ToArray();
		}

		/// <summary>
		/// An empty input gives null, not an empty BitArray, so callers must treat null as "no
		/// fields". A null array throws on Length.
		/// </summary>
		internal static BitArray buildBitArray(IQuoteField[] instFields)
		{
			if (instFields.Length == 0)
				return null;
			// The array has InstFieldCount bits. Every field's Id must be less than that count, or
			// the indexer throws ArgumentOutOfRangeException.
			BitArray bits = new BitArray(InstFieldCount);
			// The cast in the foreach means every element must be an InstField. Any other
			// IQuoteField implementation throws InvalidCastException. Duplicates just set the same
			// bit again.
			foreach (InstField field in instFields)
				bits[field.Id] = true;
			return bits;
		}

		/// <summary>
		/// Same contract as the overload above: null for an empty array, and one bit per distinct
		/// field.
		/// </summary>
		internal static BitArray buildBitArray(InstFieldUpdate[] instFieldUpdates)
		{
			if (instFieldUpdates.Length == 0)
				return null;
			BitArray bits = new BitArray(InstFieldCount);
			foreach (InstFieldUpdate update in instFieldUpdates)
			{
				// The 'as' cast gives null for an IQuoteField that is not an InstField, and the
				// next line then throws NullReferenceException. Every update must carry an
				// InstField.
				InstField field = update.InstrumentField as InstField;
				bits[field.Id] = true;
			}
			return bits;
		}

		public SelreVel.Core.API.Price.BaseFieldUpdate.FieldType UpdateFieldType
			{ get { return updateFieldType; } }

		public Vals InstFieldVal
			{ get { return val; } }

		/// <summary>
		/// Picks the record that matches the field's data type. Option fields, and any type other
		/// than the three checked here, return null without touching the instrument.
		/// </summary>
		internal object GetFieldFromInstrument(BaseInst baseInst)
		{
			if (InstDataType.Equals(myType))
				return GetFieldFromInstrumentData(baseInst.InstData);
			if (FundDataType.Equals(myType))
				return GetFieldFromFundamentalData(baseInst.FundData);
			if (BaseDataType.Equals(myType))
				return GetFieldFromBaseInst(baseInst);
			return null;
		}

		/// <summary>
		/// The type check stops a field of another data type from reading a FundamentalData
		/// property with the same name.
		/// </summary>
		internal object GetFieldFromFundamentalData(FundamentalData fundData)
		{
			if (propInfo == null || myType == null || !FundDataType.Equals(myType))
				return null;
			try
			{
				// Any exception from the getter, including a null fundData, is turned into null. A
				// null result therefore means missing data, no such property or failure alike.
				return propInfo.GetValue(fundData, null);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// The fast getter is tried before the type check. The switch in the constructor is the
		/// only thing that ties those Vals members to InstrumentData.
		/// </summary>
		internal object GetFieldFromInstrumentData(InstrumentData instData)
		{
			if (propGetter != null)
				return propGetter.GetValue(instData);
			if (propInfo == null || myType == null || !InstDataType.Equals(myType))
				return null;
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
		/// Reads properties of BaseInst itself. Only TRADE_DATE, TRADE_SESSION and NEXT_SESSION are
		/// registered with this data type.
		/// </summary>
		internal object GetFieldFromBaseInst(BaseInst inst)
		{
			if (propInfo == null || myType == null || !BaseDataType.Equals(myType))
				return null;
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
		/// Indexed assignment, so registering the same Vals member twice replaces the earlier
		/// instance instead of throwing. Both dictionaries then point at the later one.
		/// </summary>
		private static void AddInstField(InstField instField)
		{
			allFields[(int)instField.val] = instField;
			// Keyed by the Vals member name. INST_DESCRIPTION is therefore found under
			// "DESCRIPTION", not under its static field name.
			valStrings[instField.InvariantName] = instField;
		}

		/// <summary>
		/// This is the number of registered fields, not the number of Vals members. It is also the
		/// size of every BitArray built by buildBitArray.
		/// </summary>
		public static int InstFieldCount
			{ get { return allFields.Count; } }

		/// <summary>
		/// The index is the Id, meaning the Vals number. An unknown index logs a warning and
		/// returns null instead of throwing.
		/// </summary>
		public static InstField GetInstField(int index)
		{
			try
			{
				return allFields[index];
			}
			catch (Exception ex)
			{
				log.Warn("Can't GetInstField for index:" + index.ToString() + " error:" + ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// This is the dictionary's live value collection, not a copy. Its order follows the
		/// dictionary and is not guaranteed to be Id order.
		/// </summary>
		public static ICollection<InstField> AllFields
			{ get { return allFields.Values; } }

		/// <summary>
		/// The lookup is exact and case-sensitive on the Vals member name. An unknown or null name
		/// logs a warning and returns null.
		/// </summary>
		public static InstField GetInstFieldByValString(string valString)
		{
			try
			{
				return valStrings[valString];
			}
			catch (Exception ex)
			{
				log.Warn("Can't GetInstField for value:" + valString + " error:" + ex.ToString());
				return null;
			}
		}

		private string mappingName, displayName, description;
		// If displayName is null and formulaString is not "NO_FORMULA" (a string),
		// we attempt to make a generic name for InstField from the InstField.
		
		private static readonly string NO_FORMULA = string.Empty;

		/// <summary>
		/// These dictionaries must stay declared above every InstFieldFactory call. Static
		/// initializers run in textual order, and a null dictionary here would fail the whole type
		/// initializer.
		/// </summary>
		private static IDictionary<int, InstField> allFields
			= new Dictionary<int, InstField>();
		private static IDictionary<string, InstField> valStrings
			= new Dictionary<string, InstField>();
		private PropertyInfo propInfo;
		/// <summary>
		/// When set, this takes precedence over propInfo. Only the Vals members in the constructor
		/// switch have one.
		/// </summary>
		private PropertyGetter propGetter;
		private Type myType;
		private Vals val;
		private SelreVel.Core.API.Price.BaseFieldUpdate.FieldType updateFieldType;
		private string formulaString;

		#region InstrumentData
		///<summary>The current value of this instrument</summary>
		public static InstField VALUE =
			InstFieldFactory(Vals.VALUE, InstDataType, "Value", "VALUE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>QTrade side of qtrade- bid 0 or ask 1.</summary>
		public static InstField TRADE_SIDE =
			InstFieldFactory(Vals.TRADE_SIDE, InstDataType, "TradeSide", "TRADESIDE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>The last traded (or quoted?) price.</summary>
		public static InstField LAST =
			InstFieldFactory(Vals.LAST, InstDataType, "Last", "LAST", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Quote ask price.</summary>
		public static InstField ASK =
			InstFieldFactory(Vals.ASK, InstDataType, "Ask", "ASK", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 2 level (for Nasdaq or ST book).</summary>
		public static InstField ASK2 =
			InstFieldFactory(Vals.ASK2, InstDataType, "Ask2", "ASK2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 3 level</summary>
		public static InstField ASK3 =
			InstFieldFactory(Vals.ASK3, InstDataType, "Ask3", "ASK3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 4 level</summary>
		public static InstField ASK4 =
			InstFieldFactory(Vals.ASK4, InstDataType, "Ask4", "ASK4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 5 level</summary>
		public static InstField ASK5 =
			InstFieldFactory(Vals.ASK5, InstDataType, "Ask5", "ASK5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 6 level</summary>
		public static InstField ASK6 =
			InstFieldFactory(Vals.ASK6, InstDataType, "Ask6", "ASK6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 7 level</summary>
		public static InstField ASK7 =
			InstFieldFactory(Vals.ASK7, InstDataType, "Ask7", "ASK7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 8 level</summary>
		public static InstField ASK8 =
			InstFieldFactory(Vals.ASK8, InstDataType, "Ask8", "ASK8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 9 level</summary>
		public static InstField ASK9 =
			InstFieldFactory(Vals.ASK9, InstDataType, "Ask9", "ASK9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote ask 10 level</summary>
		public static InstField ASK10 =
			InstFieldFactory(Vals.ASK10, InstDataType, "Ask10", "ASK10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid price.</summary>
		public static InstField BID =
			InstFieldFactory(Vals.BID, InstDataType, "Bid", "BID", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 2 level (for Nasdaq or ST book)</summary>
		public static InstField BID2 =
			InstFieldFactory(Vals.BID2, InstDataType, "Bid2", "BID2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 3 level</summary>
		public static InstField BID3 =
			InstFieldFactory(Vals.BID3, InstDataType, "Bid3", "BID3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 4 level</summary>
		public static InstField BID4 =
			InstFieldFactory(Vals.BID4, InstDataType, "Bid4", "BID4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 5 level</summary>
		public static InstField BID5 =
			InstFieldFactory(Vals.BID5, InstDataType, "Bid5", "BID5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 6 level</summary>
		public static InstField BID6 =
			InstFieldFactory(Vals.BID6, InstDataType, "Bid6", "BID6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 7 level</summary>
		public static InstField BID7 =
			InstFieldFactory(Vals.BID7, InstDataType, "Bid7", "BID7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 8 level</summary>
		public static InstField BID8 =
			InstFieldFactory(Vals.BID8, InstDataType, "Bid8", "BID8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 9 level</summary>
		public static InstField BID9 =
			InstFieldFactory(Vals.BID9, InstDataType, "Bid9", "BID9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote bid 10 level</summary>
		public static InstField BID10 =
			InstFieldFactory(Vals.BID10, InstDataType, "Bid10", "BID10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price at the beginning of this period.</summary>
		public static InstField OPEN =
			InstFieldFactory(Vals.OPEN, InstDataType, "Open", "OPEN", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price at the beginning of this period.</summary>
		public static InstField OPEN1 =
			InstFieldFactory(Vals.OPEN1, InstDataType, "Open", "OPEN1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price at the beginning of the secondary session.</summary>
		public static InstField OPEN2 =
			InstFieldFactory(Vals.OPEN2, InstDataType, "Open2", "OPEN2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price at the beginning of this period.</summary>
		public static InstField OPR1 =
			InstFieldFactory(Vals.OPR1, InstDataType, "Open", "OPR1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price at the beginning of the secondary session.</summary>
		public static InstField OPR2 =
			InstFieldFactory(Vals.OPR2, InstDataType, "Open2", "OPR2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Closing price at the end of the primary session.</summary>
		public static InstField CLR1 =
			InstFieldFactory(Vals.CLR1, InstDataType, "Close", "CLR1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Closing price at the end of the secondary session.</summary>
		public static InstField CLR2 =
			InstFieldFactory(Vals.CLR2, InstDataType, "Close2", "CLR2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The change from the previous close, Last - Prev.</summary>
		public static InstField CHANGE = 
			InstFieldFactory(Vals.CHANGE, InstDataType, "Net", "CHANGE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The close price from the previous market session.</summary>
		public static InstField PREV =
			InstFieldFactory(Vals.PREV, InstDataType, "Prev", "PREV", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The highest price at this time.</summary>
		public static InstField HIGH =
			InstFieldFactory(Vals.HIGH, InstDataType, "High", "HIGH", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The lowest price at this time.</summary>
		public static InstField LOW =
			InstFieldFactory(Vals.LOW, InstDataType, "Low", "LOW", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The settlement price for the session.</summary>
		public static InstField CLOSE =
			InstFieldFactory(Vals.CLOSE, InstDataType, "Close", "CLOSE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Closing price at the end of the primary session.</summary>
		public static InstField CLOSE1 =
			InstFieldFactory(Vals.CLOSE1, InstDataType, "Close", "CLOSE1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Closing price at the end of the secondary session.</summary>
		public static InstField CLOSE2 =
			InstFieldFactory(Vals.CLOSE2, InstDataType, "Close2", "CLOSE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The change from the previous close, Last - Prev;
		/// same as instrument field CHANGE.</summary>
		public static InstField NET =
			InstFieldFactory(Vals.NET, InstDataType, "Net", "NET", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The volume weighted average price.</summary>
		public static InstField VWAP =
			InstFieldFactory(Vals.VWAP, InstDataType, "VWAP", "VWAP", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The strike price for options,
		/// for contract futures this is the expiration month - YYM.</summary>
		public static InstField STRIKE =
			InstFieldFactory(Vals.STRIKE, InstDataType, "Strike", "STRIKE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Symbol corresponding to instrument.</summary>
		public static InstField SYMBOL =
			InstFieldFactory(Vals.SYMBOL, InstDataType, "Symbol", "SYMB", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Lookup symbol.</summary>
		public static InstField LSYMBOL =
			InstFieldFactory(Vals.LSYMBOL, InstDataType, "LookupSymbol", "LSYMBOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Instrument name or description.</summary>
		public static InstField INST_DESCRIPTION =
			InstFieldFactory(Vals.DESCRIPTION, InstDataType, "Description", "DESC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Market center where data originates.</summary>
		public static InstField EXCHANGE =
			InstFieldFactory(Vals.EXCHANGE, InstDataType, "Exchange", "EXCH", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>The name of the exchange. In the case of index or calculated bond type, will return the formula used to generate the instrument.</summary>
		public static InstField EXCHDESC =
			InstFieldFactory(Vals.EXCHDESC, InstDataType, "ExchDesc", "EXDESC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Variation from previous close expressed in dollars per instrument unit i.e. CHANGE x UNITS as currency.</summary>
		public static InstField DOLLARS =
			InstFieldFactory(Vals.DOLLARS, InstDataType, "Dollars", "DOLLARS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>The type of currency of this instrument in ISO 4217 older showed three letter symbol, Intraday current format shows a three digit number, Intraday does not currently support this request.</summary>
		public static InstField CURRENCY_TYPE =
			InstFieldFactory(Vals.CURRENCY_TYPE, InstDataType, "CurrencyType", "CURRENCY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>This is the current size of tick volume.</summary>
		public static InstField VOLUME = 
			InstFieldFactory(Vals.VOLUME, InstDataType, "Volume", "VOLUME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Cumulative trade volume.</summary>
		public static InstField TVOL =
			InstFieldFactory(Vals.TVOL, InstDataType, "TVol", "TVOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Open interest (only if applicable).</summary>
		public static InstField OI =
			InstFieldFactory(Vals.OI, InstDataType, "OI", "OI", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>TotVol: Composite volume.</summary>
		public static InstField TOT_VOL =
			InstFieldFactory(Vals.TOT_VOL, InstDataType, "TotVol", "TCVOLUME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>TotOI(only if applicable), same as OI.</summary>
		public static InstField TOT_OI =
			InstFieldFactory(Vals.TOT_OI, InstDataType, "TotOI", "TCOI", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Uptick volume.</summary>
		public static InstField UPTICK =
			InstFieldFactory(Vals.UPTICK, InstDataType, "UpTick", "UVOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Downtick volume.</summary>
		public static InstField DNTICK =
			InstFieldFactory(Vals.DNTICK, InstDataType, "DnTick", "DVOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Indicator of Trend(uptick, downtick etc).</summary>
		public static InstField TREND =
			InstFieldFactory(Vals.TREND, InstDataType, "Trend", "TREND", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DIRECTION);
		/// <summary>Trade - same as _LAST compressed.</summary>
		public static InstField TRADE =
			InstFieldFactory(Vals.TRADE, InstDataType, "Trade", "TRADE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Bid/Ask token for LAST.</summary>
		public static InstField BATE = 
			InstFieldFactory(Vals.BATE, InstDataType, "Bate", "BATE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BATE);
		/// <summary>Time of Day of LAST TICK.</summary>
		public static InstField LAST_TIME = 
			InstFieldFactory(Vals.LAST_TIME, InstDataType, "LastTime", "TIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Last1 - 8 Range Price.</summary> 
		public static InstField LAST_PRICE1 = 
			InstFieldFactory(Vals.LAST_PRICE1, InstDataType, "LastPrice1", "LAST1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price2.</summary>
		public static InstField LAST_PRICE2 = 
			InstFieldFactory(Vals.LAST_PRICE2, InstDataType, "LastPrice2", "LAST2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price3.</summary>
		public static InstField LAST_PRICE3 = 
			InstFieldFactory(Vals.LAST_PRICE3, InstDataType, "LastPrice3", "LAST3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price4.</summary>
		public static InstField LAST_PRICE4 = 
			InstFieldFactory(Vals.LAST_PRICE4, InstDataType, "LastPrice4", "LAST4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price5.</summary>
		public static InstField LAST_PRICE5 = 
			InstFieldFactory(Vals.LAST_PRICE5, InstDataType, "LastPrice5", "LAST5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price6.</summary>
		public static InstField LAST_PRICE6 = 
			InstFieldFactory(Vals.LAST_PRICE6, InstDataType, "LastPrice6", "LAST6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price7.</summary>
		public static InstField LAST_PRICE7 = 
			InstFieldFactory(Vals.LAST_PRICE7, InstDataType, "LastPrice7", "LAST7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>Last Price 8.</summary>
		public static InstField LAST_PRICE8 = 
			InstFieldFactory(Vals.LAST_PRICE8, InstDataType, "LastPrice8", "LAST8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.FULLTICK);
		/// <summary>The QTrade this is the exchange lot size for Nasdaq and volume/1000 for OCX.</summary>
		public static InstField TRADE_SIZE =
			InstFieldFactory(Vals.TRADE_SIZE, InstDataType, "TradeSize", "TRADESIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Get Last Size (last trade size) in Shares i.e. != lots</summary>
		public static InstField LAST_TICKVOL = 
			InstFieldFactory(Vals.LAST_TICKVOL, InstDataType, "LastSize", "TICVOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 1.</summary>
		public static InstField LAST_TICKVOL1 = 
			InstFieldFactory(Vals.LAST_TICKVOL1, InstDataType, "LastTickVol1", "TICVOL1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 2.</summary>
		public static InstField LAST_TICKVOL2 = 
			InstFieldFactory(Vals.LAST_TICKVOL2, InstDataType, "LastTickVol2", "TICVOL2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 3.</summary>
		public static InstField LAST_TICKVOL3 = 
			InstFieldFactory(Vals.LAST_TICKVOL3, InstDataType, "LastTickVol3", "TICVOL3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 4.</summary>
		public static InstField LAST_TICKVOL4 = 
			InstFieldFactory(Vals.LAST_TICKVOL4, InstDataType, "LastTickVol4", "TICVOL4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 5.</summary>
		public static InstField LAST_TICKVOL5 = 
			InstFieldFactory(Vals.LAST_TICKVOL5, InstDataType, "LastTickVol5", "TICVOL5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 6.</summary>
		public static InstField LAST_TICKVOL6 = 
			InstFieldFactory(Vals.LAST_TICKVOL6, InstDataType, "LastTickVol6", "TICVOL6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 7.</summary>
		public static InstField LAST_TICKVOL7 = 
			InstFieldFactory(Vals.LAST_TICKVOL7, InstDataType, "LastTickVol7", "TICVOL7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Size of trade LAST 8.</summary>
		public static InstField LAST_TICKVOL8 = 
			InstFieldFactory(Vals.LAST_TICKVOL8, InstDataType, "LastTickVol8", "TICVOL8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);	
		/// <summary>Time of day of last LAST 1 tick info.</summary>
		public static InstField LAST_TICKTIME1 = 
			InstFieldFactory(Vals.LAST_TICKTIME1, InstDataType, "LastTickTime1", "TIME1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 2 tick info.</summary>
		public static InstField LAST_TICKTIME2 = 
			InstFieldFactory(Vals.LAST_TICKTIME2, InstDataType, "LastTickTime2", "TIME2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 3 tick info.</summary>
		public static InstField LAST_TICKTIME3 = 
			InstFieldFactory(Vals.LAST_TICKTIME3, InstDataType, "LastTickTime3", "TIME3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 4 tick info.</summary>
		public static InstField LAST_TICKTIME4 = 
			InstFieldFactory(Vals.LAST_TICKTIME4, InstDataType, "LastTickTime4", "TIME4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 5 tick info.</summary>
		public static InstField LAST_TICKTIME5 = 
			InstFieldFactory(Vals.LAST_TICKTIME5, InstDataType, "LastTickTime5", "TIME5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 6 tick info.</summary>
		public static InstField LAST_TICKTIME6 = 
			InstFieldFactory(Vals.LAST_TICKTIME6, InstDataType, "LastTickTime6", "TIME6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 7 tick info.</summary>
		public static InstField LAST_TICKTIME7 = 
			InstFieldFactory(Vals.LAST_TICKTIME7, InstDataType, "LastTickTime7", "TIME7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last LAST 8 tick info.</summary>
		public static InstField LAST_TICKTIME8 = 
			InstFieldFactory(Vals.LAST_TICKTIME8, InstDataType, "LastTickTime8", "TIME8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);	
		/// <summary>Condition - special indication (AKA "C").</summary>
		public static InstField CONDITION = 
			InstFieldFactory(Vals.CONDITION, InstDataType, "Condition", "COND", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Bid exchange: the market center indicating where the bid originated.</summary>
		public static InstField BID_EXCH = 
			InstFieldFactory(Vals.BID_EXCH, InstDataType, "BidExch", "BIDX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Time of day of last bid quote.</summary>
		public static InstField BID_TOD = 
			InstFieldFactory(Vals.BID_TOD, InstDataType, "BidTOD", "BIDTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 2 quote.</summary>
		public static InstField BID_TOD2 = 
			InstFieldFactory(Vals.BID_TOD2, InstDataType, "BidTime2", "BIDTIME2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 3 quote.</summary>
		public static InstField BID_TOD3 = 
			InstFieldFactory(Vals.BID_TOD3, InstDataType, "BidTime3", "BIDTIME3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 4 quote.</summary>
		public static InstField BID_TOD4 = 
			InstFieldFactory(Vals.BID_TOD4, InstDataType, "BidTime4", "BIDTIME4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 5 quote.</summary>
		public static InstField BID_TOD5 = 
			InstFieldFactory(Vals.BID_TOD5, InstDataType, "BidTime5", "BIDTIME5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 6 quote.</summary>
		public static InstField BID_TOD6 = 
			InstFieldFactory(Vals.BID_TOD6, InstDataType, "BidTime6", "BIDTIME6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 7 quote.</summary>
		public static InstField BID_TOD7 = 
			InstFieldFactory(Vals.BID_TOD7, InstDataType, "BidTime7", "BIDTIME7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of day of last Bid 8 quote.</summary>
		public static InstField BID_TOD8 = 
			InstFieldFactory(Vals.BID_TOD8, InstDataType, "BidTime8", "BIDTIME8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		///<summary>Time of day of last Bid 9 quote.</summary>
		public static InstField BID_TOD9 = 
			InstFieldFactory(Vals.BID_TOD9, InstDataType, "BidTime9", "BIDTIME9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		///<summary>Time of day of last Bid 10 quote.</summary>
		public static InstField BID_TOD10 = 
			InstFieldFactory(Vals.BID_TOD10, InstDataType, "BidTime10", "BIDTIME10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Ask exchange: the mkt. center indicating where the ask comes from.</summary>
		public static InstField ASK_EXCH = 
			InstFieldFactory(Vals.ASK_EXCH, InstDataType, "AskExch", "ASKX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Time of day of last ask quote.</summary>
		public static InstField ASK_TOD = 
			InstFieldFactory(Vals.ASK_TOD, InstDataType, "AskTOD", "ASKTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 2 quote occurred.</summary>
		public static InstField ASK_TOD2 = 
			InstFieldFactory(Vals.ASK_TOD2, InstDataType, "AskTime2", "ASKTIME2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 3 quote occurred.</summary>
		public static InstField ASK_TOD3 = 
			InstFieldFactory(Vals.ASK_TOD3, InstDataType, "AskTime3", "ASKTIME3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 4 quote occurred.</summary>
		public static InstField ASK_TOD4 = 
			InstFieldFactory(Vals.ASK_TOD4, InstDataType, "AskTime4", "ASKTIME4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 5 quote occurred.</summary>
		public static InstField ASK_TOD5 = 
			InstFieldFactory(Vals.ASK_TOD5, InstDataType, "AskTime5", "ASKTIME5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 6 quote occurred.</summary>
		public static InstField ASK_TOD6 = 
			InstFieldFactory(Vals.ASK_TOD6, InstDataType, "AskTime6", "ASKTIME6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 7 quote occurred.</summary>
		public static InstField ASK_TOD7 = 
			InstFieldFactory(Vals.ASK_TOD7, InstDataType, "AskTime7", "ASKTIME7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 8 quote occurred.</summary>
		public static InstField ASK_TOD8 =
			InstFieldFactory(Vals.ASK_TOD8, InstDataType, "AskTime8", "ASKTIME8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 9 quote occurred.</summary>
		public static InstField ASK_TOD9 =
			InstFieldFactory(Vals.ASK_TOD9, InstDataType, "AskTime9", "ASKTIME9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time-date when last ask 10 quote occurred.</summary>
		public static InstField ASK_TOD10 =
			InstFieldFactory(Vals.ASK_TOD10, InstDataType, "AskTime10", "ASKTIME10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Exchange associated with the last trade: the mkt. center indicating where the trade occurred.</summary>
		public static InstField TRADE_EXCH = 
			InstFieldFactory(Vals.TRADE_EXCH, InstDataType, "TradeExch", "TRADEX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Time-date value for the current trade.</summary>
		public static InstField TRADE_TOD = 
			InstFieldFactory(Vals.TRADE_TOD, InstDataType, "TradeTOD", "TRADETIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Last Trade's exchange if supported, otherwise Trade engine's exchange.</summary>
		public static InstField LAST_EXCH = 
			InstFieldFactory(Vals.LAST_EXCH, InstDataType, "LastExch", "LASTX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Volume of 1st bid instrument.</summary>
		public static InstField BID_SIZE = 
			InstFieldFactory(Vals.BID_SIZE, InstDataType, "BidSize", "BIDSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 2nd bid instrument.</summary>
		public static InstField BID_SIZE2 =
			InstFieldFactory(Vals.BID_SIZE2, InstDataType, "BidSize2", "BIDSIZE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 3rd bid instrument.</summary>
		public static InstField BID_SIZE3 =
			InstFieldFactory(Vals.BID_SIZE3, InstDataType, "BidSize3", "BIDSIZE3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 4th bid instrument.</summary>
		public static InstField BID_SIZE4 =
			InstFieldFactory(Vals.BID_SIZE4, InstDataType, "BidSize4", "BIDSIZE4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 5th bid instrument.</summary>
		public static InstField BID_SIZE5 =
			InstFieldFactory(Vals.BID_SIZE5, InstDataType, "BidSize5", "BIDSIZE5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Bid 6.</summary>
		public static InstField BID_SIZE6 =
			InstFieldFactory(Vals.BID_SIZE6, InstDataType, "BidSize6", "BIDSIZE6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		///<summary>Returns the book volume of the Bid 7.</summary>
		public static InstField BID_SIZE7 =
			InstFieldFactory(Vals.BID_SIZE7, InstDataType, "BidSize7", "BIDSIZE7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Bid 8.</summary>
		public static InstField BID_SIZE8 =
			InstFieldFactory(Vals.BID_SIZE8, InstDataType, "BidSize8", "BIDSIZE8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Bid 9.</summary>
		public static InstField BID_SIZE9 =
			InstFieldFactory(Vals.BID_SIZE9, InstDataType, "BidSize9", "BIDSIZE9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Bid 10.</summary>
		public static InstField BID_SIZE10 =
			InstFieldFactory(Vals.BID_SIZE10, InstDataType, "BidSize10", "BIDSIZE10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 1st ask instrument.</summary>
		public static InstField ASK_SIZE =
			InstFieldFactory(Vals.ASK_SIZE, InstDataType, "AskSize", "ASKSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 2nd ask instrument.</summary>
		public static InstField ASK_SIZE2 =
			InstFieldFactory(Vals.ASK_SIZE2, InstDataType, "AskSize2", "ASKSIZE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 3rd ask instrument.</summary>
		public static InstField ASK_SIZE3 =
			InstFieldFactory(Vals.ASK_SIZE3, InstDataType, "AskSize3", "ASKSIZE3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 4th ask instrument.</summary>
		public static InstField ASK_SIZE4 =
			InstFieldFactory(Vals.ASK_SIZE4, InstDataType, "AskSize4", "ASKSIZE4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Volume of 5th ask instrument.</summary>
		public static InstField ASK_SIZE5 =
			InstFieldFactory(Vals.ASK_SIZE5, InstDataType, "AskSize5", "ASKSIZE5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Ask 6.</summary>
		public static InstField ASK_SIZE6 =
			InstFieldFactory(Vals.ASK_SIZE6, InstDataType, "AskSize6", "ASKSIZE6", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		///<summary>Returns the book volume of the Ask 7.</summary>
		public static InstField ASK_SIZE7 =
			InstFieldFactory(Vals.ASK_SIZE7, InstDataType, "AskSize7", "ASKSIZE7", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Ask 8.</summary>
		public static InstField ASK_SIZE8 =
			InstFieldFactory(Vals.ASK_SIZE8, InstDataType, "AskSize8", "ASKSIZE8", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Ask 9.</summary>
		public static InstField ASK_SIZE9 =
			InstFieldFactory(Vals.ASK_SIZE9, InstDataType, "AskSize9", "ASKSIZE9", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Returns the book volume of the Ask 10.</summary>
		public static InstField ASK_SIZE10 =
			InstFieldFactory(Vals.ASK_SIZE10, InstDataType, "AskSize10", "ASKSIZE10", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Best bid price.</summary>
		public static InstField BEST_BID =
			InstFieldFactory(Vals.BEST_BID, InstDataType, "BestBid", "BBID", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Returns the volume of the best Bid.</summary>
		public static InstField BEST_BID_SIZE =
			InstFieldFactory(Vals.BEST_BID_SIZE, InstDataType, "BestBidSize", "BBIDSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Exchange associated with the Best Bid.</summary>
		public static InstField BEST_BID_SOURCE = 
			InstFieldFactory(Vals.BEST_BID_SOURCE, InstDataType, "BestBidExch", "BBIDX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Time of Day of Best Bid.</summary>
		public static InstField BEST_BID_TIME = 
			InstFieldFactory(Vals.BEST_BID_TIME, InstDataType, "BestBidTOD", "BBIDTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Returns the quote ask for the issue.</summary>
		public static InstField BEST_ASK =
			InstFieldFactory(Vals.BEST_ASK, InstDataType, "BestAsk", "BASK", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Returns the volume of the best Ask.</summary>
		public static InstField BEST_ASK_SIZE =
			InstFieldFactory(Vals.BEST_ASK_SIZE, InstDataType, "BestAskSize", "BASKSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Exchange associated with the Best Ask.</summary>
		public static InstField BEST_ASK_SOURCE = 
			InstFieldFactory(Vals.BEST_ASK_SOURCE, InstDataType, "BestAskExch", "BASKX", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Time of Day of Best Ask.</summary>
		public static InstField BEST_ASK_TIME = 
			InstFieldFactory(Vals.BEST_ASK_TIME, InstDataType, "BestAskTOD", "BASKTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Expire or no refresh date for an option.</summary>
		public static InstField EXPIRE =
			InstFieldFactory(Vals.EXPIRE, InstDataType, "Expire", "EXPIRE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of Day (TOD) of the open price time.</summary>
		public static InstField OPEN_TIME =
			InstFieldFactory(Vals.OPEN_TIME, InstDataType, "OpenTime1", "OPTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD of the open price for the regular session (or Intraday-defined period such as Night).</summary>
		public static InstField OPEN_TIME1 =
			InstFieldFactory(Vals.OPEN_TIME1, InstDataType, "OpenTime1", "OPTIME1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD of the secondary session open.</summary>
		public static InstField OPEN_TIME2 =
			InstFieldFactory(Vals.OPEN_TIME2, InstDataType, "OpenTime2", "OPTIME2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD of the Opening price time for 3rd sessions.</summary>
		public static InstField OPEN_TIME3 =
			InstFieldFactory(Vals.OPEN_TIME3, InstDataType, "OpenTime3", "OPTIME3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD of the Opening price time for 4th sessions.</summary>
		public static InstField OPEN_TIME4 =
			InstFieldFactory(Vals.OPEN_TIME4, InstDataType, "OpenTime4", "OPTIME4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD of the close of regular session and other sessions.</summary>
		public static InstField CLOSE_TIME =
			InstFieldFactory(Vals.CLOSE_TIME, InstDataType, "CloseTime1", "CLTIME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>TOD (Time of Day) of the close for the regular session (or Intraday-defined period such as Night).</summary>
		public static InstField CLOSE_TIME1 =
			InstFieldFactory(Vals.CLOSE_TIME1, InstDataType, "CloseTime1", "CLTIME1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of Day of the close of the secondary session (note: if 2nd session covers an End of Day, it completes the End-of-Day)</summary>
		public static InstField CLOSE_TIME2 =
			InstFieldFactory(Vals.CLOSE_TIME2, InstDataType, "CloseTime2", "CLTIME2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of Day of the third session close.</summary>
		public static InstField CLOSE_TIME3 =
			InstFieldFactory(Vals.CLOSE_TIME3, InstDataType, "CloseTime3", "CLTIME3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Time of Day of the forth session close.</summary>
		public static InstField CLOSE_TIME4 =
			InstFieldFactory(Vals.CLOSE_TIME4, InstDataType, "CloseTime4", "CLTIME4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Type of instrument (EQUITY, OPTION, etc.) as a text string.</summary>
		public static InstField INST_TYPE_DESC =
			InstFieldFactory(Vals.INST_TYPE_DESC, InstDataType, "InstType", "TYPEDESC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INSTRUMENT_TYPE);
		///<summary>Integer type needed to call getDataForAllInstType</summary>
		public static InstField INST_TYPE =
			InstFieldFactory(Vals.INST_TYPE, InstDataType, "InstType", "TYPE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>The scaling exponent, useful for converting from internal price format.
		///    SCALE is a signed byte by convention scale is the returned with an offset of 128
		/// to insure it is always a positive value.</summary>
		public static InstField UNITS =
			InstFieldFactory(Vals.UNITS, InstDataType, "Scale", "UNITS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.SCALE);
		/// <summary>Closing price nearest to settle in recent history (normally used to calculate VWAP).</summary>
		public static InstField RECENT =
			InstFieldFactory(Vals.RECENT, InstDataType, "Recent", "RECENT", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>Traditional Settlement price, normally the prior day's close, i.e. same as PREV</summary>
		public static InstField SETTLE =
			InstFieldFactory(Vals.SETTLE, InstDataType, "Settle", "SETTLE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Extended Symbol.  SysSymbol is primary component; LSymbol can be primary, match symbol or other identifier.</summary>
		public static InstField SYMBOL_EXT =
			InstFieldFactory(Vals.SYMBOL_EXT, InstDataType, "SymbolExt", "SYMBOL_EXT", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>The base symbol - portion in SysSymbol before the first decimal point.</summary>
		public static InstField SYMBOL_BASE =
			InstFieldFactory(Vals.SYMBOL_BASE, InstDataType, "SymbolBase", "SYMBOL_BASE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>The expiration month of a futures instrument, or an expiration date for an option instrument.</summary>
		public static InstField EXP_MONTH =
			InstFieldFactory(Vals.EXP_MONTH, InstDataType, "ExpMonth", "EXP_MONTH", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Newest DOC for this instrument.  Not normally supported!</summary>
		public static InstField UPDOC =
			InstFieldFactory(Vals.UPDOC, InstDataType, "UpDOC", "UPDOC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		
		#region Spec Defined Values
		/// <summary>Max 8-bar periods supported for this fields in this product.</summary> 
		public static InstField MAX_PERIODS =
			InstFieldFactory(Vals.MAX_PERIODS, InstDataType, "MaxPeriods", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Max column for Bid/Ask fields: 10=ten-level, 6 = 6-level, normally zero or 1.</summary>
		public static InstField MAX_BID_ASK = 
			InstFieldFactory(Vals.MAX_BID_ASK, InstDataType, "MaxBidAsk", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Max supported 8-bar periods for Dividend fields.</summary>
		public static InstField MAX_DIVS =
			InstFieldFactory(Vals.MAX_DIVS, InstDataType, "MaxDivs", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Max Forwards (max term) in ForwardTerm History.</summary>
		public static InstField MAX_FORWARDS =
			InstFieldFactory(Vals.MAX_FORWARDS, InstDataType, "MaxForwards", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Max number of yearly SES_HIGH_LOW pair for current month return.</summary>
		public static InstField MAX_SES_HIGH_LOWS = 
			InstFieldFactory(Vals.MAX_SES_HIGH_LOWS, InstDataType, "MaxSesHighLows", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Exchange number included in Price Requests.</summary>
		public static InstField EXCH_NUM = 
			InstFieldFactory(Vals.EXCH_NUM, InstDataType, "ExchNum", "ExchNum", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Intraday-assigned unique instrument number (zero=unverified, negative =unmatched, positive=verified.</summary>
		public static InstField SERVER_INUM =
			InstFieldFactory(Vals.SERVER_INUM, InstDataType, "ServerInum", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Bit Flags of special info about this instrument in Feed's trade engine.</summary>
		public static InstField TRADE_RULES =
			InstFieldFactory(Vals.TRADE_RULES, InstDataType, "TradeRules", "TradeRules", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Scale: The UNITS value as a Spec Defined property - normally this is the scaling exponent.</summary>
		public static InstField SCALE =
			InstFieldFactory(Vals.SCALE, InstDataType, "Scale", "SCALING", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.SCALE);
		/// <summary>If true, Feed FE will not permit every tick.</summary>
		public static InstField DELAYED =
			InstFieldFactory(Vals.DELAYED, InstDataType, "Delayed", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Indicates that option contract is cash-settled.</summary>
		public static InstField CASH_SETTLEMENT =
			InstFieldFactory(Vals.CASH_SETTLEMENT, InstDataType, "CashSettlement", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>User Indicator for not all fields...</summary>
		public static InstField USER_EXPIRE =
			InstFieldFactory(Vals.USER_EXPIRE, InstDataType, "UserExpire", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Timestamp adjustment for Ticks and TOD fields In Feed.</summary>
		public static InstField TS_ADJUST =
			InstFieldFactory(Vals.TS_ADJUST, InstDataType, "TSAdjust", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Appears to regulate when a symbol remains the same as opposed to changing at a specific time change</summary>
		public static InstField SHIFT =
			InstFieldFactory(Vals.SHIFT, InstDataType, "Shift", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Whether the instrument multiples or divides price by 100.</summary>
		public static InstField BASE_100 =
			InstFieldFactory(Vals.BASE_100, InstDataType, "Base100", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>True if this instrument (bond) are listed in half 64ths instead of 32nds.</summary>
		public static InstField HALF_64THS =
			InstFieldFactory(Vals.HALF_64THS, InstDataType, "Half64ths", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>There is a record of this instrument's info as defined in the Exchange files.  Would be poor performance to use this often.</summary>
		public static InstField IN_INFO_FILE =
			InstFieldFactory(Vals.IN_INFO_FILE, InstDataType, "InInfoFile", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Yesterday's Volume may be available.</summary>
		public static InstField YESTERDAYS_VOL =
			InstFieldFactory(Vals.YESTERDAYS_VOL, InstDataType, "YesterdaysVol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Yesterday's open interest may be available.</summary>
		public static InstField YESTERDAYS_OI =
			InstFieldFactory(Vals.YESTERDAYS_OI, InstDataType, "YesterdaysOI", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>HolidayID to determine what days are trading/non-trading days.</summary>
		public static InstField HOLIDAY_ID =
			InstFieldFactory(Vals.HOLIDAY_ID, InstDataType, "HolidayID", "HolidayID", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Feature Usage including real-time feed, delayed, etc.</summary>
		public static InstField USAGE =
			InstFieldFactory(Vals.USAGE, InstDataType, "Usage", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Number of ticks.</summary>
		public static InstField TICKSTAMP =
			InstFieldFactory(Vals.TICKSTAMP, InstDataType, "Tickstamp", "Tickstamp", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Cycle time in minutes for this instrument in the data vendor.</summary>
		public static InstField CYCLE =
			InstFieldFactory(Vals.CYCLE, InstDataType, "Cycle", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Scale Factor</summary>
		public static InstField SCALE_FACTOR =
			InstFieldFactory(Vals.SCALE_FACTOR, InstDataType, "ScaleFactor", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>If false, futures price = F * DOLLARS, otherwise F /DOLLARS.</summary>
		public static InstField MULT_DIV =
			InstFieldFactory(Vals.MULT_DIV, InstDataType, "MultDiv", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Volume 1 Used to distinguish between volumes combined from primary market data format.</summary>
		public static InstField VOLUME1 =
			InstFieldFactory(Vals.VOLUME1, InstDataType, "Volume1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>If true, the futures contract spans its PETS (for the expiration cycle).</summary>
		public static InstField SPANS_WE =
			InstFieldFactory(Vals.SPANS_WE, InstDataType, "SpansWE", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>If true, option contract symbol name has year code.</summary>
		public static InstField OPT_HAS_YEAR_CODE =
			InstFieldFactory(Vals.OPT_HAS_YEAR_CODE, InstDataType, "OptHasYearCode", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>True if option's equity issue cycles its expiration dates on the 1st,4th,7th and 10th months.</summary>
		public static InstField EQUITY_MONTH_CODES =
			InstFieldFactory(Vals.EQUITY_MONTH_CODES, InstDataType, "EquityMonthCodes", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>If true, 1st character part of option's OCA (one-cancels-all) symbol base is forced to an alpha.</summary>
		public static InstField FEED_SET_OCA =
			InstFieldFactory(Vals.FEED_SET_OCA, InstDataType, "FeedSetOCA", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>If true, last ticking time > a data dependent time.</summary>
		public static InstField STALE =
			InstFieldFactory(Vals.STALE, InstDataType, "Stale", "Stale", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>52-week high price.</summary>
		public static InstField HIGH52 =
			InstFieldFactory(Vals.HIGH52, InstDataType, "High52", "HI52", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>52-week low price.</summary>
		public static InstField LOW52 =
			InstFieldFactory(Vals.LOW52, InstDataType, "Low52", "LO52", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Last price value saved by RcvAllEngine.</summary>
		public static InstField HOLD_PRICE =
			InstFieldFactory(Vals.HOLD_PRICE, InstDataType, "HoldPrice", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Last value saved by RcvAllEngine.</summary>
		public static InstField HOLD_LAST =
			InstFieldFactory(Vals.HOLD_LAST, InstDataType, "HoldLast", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Last time value saved by RcvAllEngine.</summary>
		public static InstField HOLD_TIME =
			InstFieldFactory(Vals.HOLD_TIME, InstDataType, "HoldTime", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Last size (tick size in hundreds) value saved by RcvAllEngine.</summary>
		public static InstField HOLD_SIZE =
			InstFieldFactory(Vals.HOLD_SIZE, InstDataType, "HoldSize", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Last bate (bid or ask side of last quote for instrument) value saved by RcvAllEngine.</summary>
		public static InstField HOLD_BATE =
			InstFieldFactory(Vals.HOLD_BATE, InstDataType, "HoldBate", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BATE);
		/// <summary>Average Buy Price (for intervals up to FrMax.</summary>
		public static InstField AVG_BUY =
			InstFieldFactory(Vals.AVG_BUY, InstDataType, "AvgBuy", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Average Sell Price (for intervals up to FrMax.</summary>
		public static InstField AVG_SELL =
			InstFieldFactory(Vals.AVG_SELL, InstDataType, "AvgSell", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Volume produced at TOD transition from session to another.</summary>
		public static InstField ATO_VOLUME = 
			InstFieldFactory(Vals.ATO_VOLUME, InstDataType, "ATOVolume", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Average move in price when quote in a tick.</summary>
		public static InstField AVG_DELTA =
			InstFieldFactory(Vals.AVG_DELTA, InstDataType, "AvgDelta", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Number of ticks in series - same as TickStamp.</summary>
		public static InstField TICK_CNT =
			InstFieldFactory(Vals.TICK_CNT, InstDataType, "TickCnt", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Count of lists instrument is in.</summary>
		public static InstField XLISTS =
			InstFieldFactory(Vals.XLISTS, InstDataType, "XLists", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Instrument used to estimate tick regularity.</summary>
		public static InstField CHECK_TICS = 
			InstFieldFactory(Vals.CHECK_TICS, InstDataType, "CheckTics", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Determines if we are in a new day.</summary>
		public static InstField NEW_DAY = 
			InstFieldFactory(Vals.NEW_DAY, InstDataType, "NewDay", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Archive data may be incomplete.</summary>
		public static InstField ACTIVE = 
			InstFieldFactory(Vals.ACTIVE, InstDataType, "Active", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>True if this underlying is a list of options.</summary>
		public static InstField OPT_U_LIST =
			InstFieldFactory(Vals.OPT_U_LIST, InstDataType, "OptUList", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Means that the volume is valid (not a stream of +1).</summary>
		public static InstField VOL_FLAG =
			InstFieldFactory(Vals.VOL_FLAG, InstDataType, "VolFlag", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>FE setting for news alert.</summary>
		public static InstField NEWS_ALERT =
			InstFieldFactory(Vals.NEWS_ALERT, InstDataType, "NewsAlert", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>FE setting for 52 week high indicator.</summary>
		public static InstField HIGH_52_ALERT =
			InstFieldFactory(Vals.HIGH_52_ALERT, InstDataType, "High52Alert", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>FE setting for 52 week low indicator.</summary>
		public static InstField LOW_52_ALERT =
			InstFieldFactory(Vals.LOW_52_ALERT, InstDataType, "Low52Alert", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>FE setting to show instrument is in the favorites list.</summary>
		public static InstField IN_BASKET =
			InstFieldFactory(Vals.IN_BASKET, InstDataType, "InBasket", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>FE setting to show instrument is in the favorites list and the favorites are in synch.</summary>
		public static InstField WS_IN_SYNC =
			InstFieldFactory(Vals.WS_IN_SYNC, InstDataType, "WSInSync", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Internal flag used to determine whether to check for risk arbitrage symbols.</summary>
		public static InstField CHK_RAP =
			InstFieldFactory(Vals.CHK_RAP, InstDataType, "ChkRap", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Reserved for feed.</summary>
		public static InstField FEED_RSVD_1 =
			InstFieldFactory(Vals.FEED_RSVD_1, InstDataType, "FeedRsvd1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Reserved for feed.</summary>
		public static InstField FEED_RSVD_2 =
			InstFieldFactory(Vals.FEED_RSVD_2, InstDataType, "FeedRsvd2", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Bid/Ask token for the instrument (also available).</summary>
		public static InstField TRADE_BATE = 
			InstFieldFactory(Vals.TRADE_BATE, InstDataType, "TradeBate", "TradeBate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BATE);
		/// <summary>Trading tick of instrument.</summary>
		public static InstField MIN_TICK =
			InstFieldFactory(Vals.MIN_TICK, InstDataType, "MinTick", "MinTick", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Channel the sequenced Bids or Asks come from. 0=first bid or ask 1=2nd, etc.</summary>
		public static InstField BID_ASK_BASE =
			InstFieldFactory(Vals.BID_ASK_BASE, InstDataType, "BidAskBase", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Most recent annual earnings per share.</summary>
		public static InstField EPS =
			InstFieldFactory(Vals.EPS, InstDataType, "EPS", "EPS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Type of dividend (all, capital gains, etc.).</summary>
		public static InstField DIV_TYPE =
			InstFieldFactory(Vals.DIV_TYPE, InstDataType, "DivType", "DIVTYPE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Code indicating the market center.</summary>
		public static InstField MARKET_CENTER =
			InstFieldFactory(Vals.MARKET_CENTER, InstDataType, "MarketCenter", "MARKETCENTER", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Bid tick indicator.</summary>
		public static InstField BID_TICK_IND =
			InstFieldFactory(Vals.BID_TICK_IND, InstDataType, "BidTickInd", "BIDTICKIND", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Average, true yield to maturity for bonds; Black, for Base price option.</summary>
		public static InstField YIELD =
			InstFieldFactory(Vals.YIELD, InstDataType, "Yield", "YIELD", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Bid yield - Black option uses.</summary>
		public static InstField BYIELD =
			InstFieldFactory(Vals.BYIELD, InstDataType, "BYield", "BYield", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ask yield - Black option uses.</summary>
		public static InstField AYIELD =
			InstFieldFactory(Vals.AYIELD, InstDataType, "AYield", "AYield", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>High yield for that day.</summary>
		public static InstField YIELD_HST =
			InstFieldFactory(Vals.YIELD_HST, InstDataType, "YieldHst", "YieldHst", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Change in yield from yesterday's close.</summary>
		public static InstField YIELD_CHG =
			InstFieldFactory(Vals.YIELD_CHG, InstDataType, "YieldChg", "YieldChg", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual coupon rate of a bond.</summary>
		public static InstField COUPON =
			InstFieldFactory(Vals.COUPON, InstDataType, "Coupon", "Coupon", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Issuer code of the bond.</summary>
		public static InstField ISSUER =
			InstFieldFactory(Vals.ISSUER, InstDataType, "Issuer", "Issuer", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Rating.</summary>
		public static InstField RATING =
			InstFieldFactory(Vals.RATING, InstDataType, "Rating", "Rating", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>The value of all cash flows expressed as % of the bid price.</summary>
		public static InstField PAYMENTS =
			InstFieldFactory(Vals.PAYMENTS, InstDataType, "Payments", "Payments", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Calculated years to maturity for bond.</summary>
		public static InstField MATURE =
			InstFieldFactory(Vals.MATURE, InstDataType, "Mature", "Mature", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Next date vendor holds info about a bond.</summary>
		public static InstField CALL_DATE =
			InstFieldFactory(Vals.CALL_DATE, InstDataType, "CallDate", "CallDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Bank.</summary>
		public static InstField BANK =
			InstFieldFactory(Vals.BANK, InstDataType, "Bank", "Bank", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>FX value in trading - Daylight Savings time.</summary>
		public static InstField FX_DOC =
			InstFieldFactory(Vals.FX_DOC, InstDataType, "FxDOC", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>FX value in Intraday - modified by Feed TZMOD_00 layer for this product, normally Feed reports EST.</summary>
		public static InstField FX_MOD =
			InstFieldFactory(Vals.FX_MOD, InstDataType, "FxMod", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>FX adjust for pre-session.</summary>
		public static InstField FX_PRE =
			InstFieldFactory(Vals.FX_PRE, InstDataType, "FxPre", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>FX adjust for post session.</summary>
		public static InstField FX_POST =
			InstFieldFactory(Vals.FX_POST, InstDataType, "FxPost", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Time of last trade on Globex(ES) for Futures E-mini on CBOT.</summary>
		public static InstField TS_1_LOW =
			InstFieldFactory(Vals.TS_1_LOW, InstDataType, "TS1Low", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Forward term.</summary>
		public static InstField FWD_TERM =
			InstFieldFactory(Vals.FWD_TERM, InstDataType, "FwdTerm", "FwdTerm", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Number of feed that contributed this instrument.</summary>
		public static InstField CONTRIB_ID =
			InstFieldFactory(Vals.CONTRIB_ID, InstDataType, "ContribID", "CONTRIB", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		///<summary>Last trade of session.</summary>
		public static InstField SES_LAST =
			InstFieldFactory(Vals.SES_LAST, InstDataType, "SesLast", "SesLast", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Open of session.</summary>
		public static InstField SES_OPEN =
			InstFieldFactory(Vals.SES_OPEN, InstDataType, "SesOpen", "SesOpen", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Previous close of session.</summary>
		public static InstField SES_PREV =
			InstFieldFactory(Vals.SES_PREV, InstDataType, "SesPrev", "SesPrev", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Trading volume in session.</summary>
		public static InstField SES_TVOL =
			InstFieldFactory(Vals.SES_TVOL, InstDataType, "SesTVol", "SesTVol", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Number of uptick trades in session.</summary>
		public static InstField SES_UP_TICK =
			InstFieldFactory(Vals.SES_UP_TICK, InstDataType, "SesUpTick", "SesUpTick", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Number of downtick trades in session.</summary>
		public static InstField SES_DN_TICK =
			InstFieldFactory(Vals.SES_DN_TICK, InstDataType, "SesDnTick", "SesDnTick", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Original option strike price.</summary>
		public static InstField ORG_STRIKE =
			InstFieldFactory(Vals.ORG_STRIKE, InstDataType, "OrgStrike", "OrgStrike", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>UPrice scale exponent for option premiums.</summary>
		public static InstField USCALE =
			InstFieldFactory(Vals.USCALE, InstDataType, "UScale", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Time frame of receipt (updated by Intraday).</summary>
		public static InstField TIME_FRAME =
			InstFieldFactory(Vals.TIME_FRAME, InstDataType, "TimeFrame", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Scaling for strike prices.</summary>
		public static InstField STRIKE_SCALE =
			InstFieldFactory(Vals.STRIKE_SCALE, InstDataType, "StrikeScale", "StrikeScale", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.SCALE);	
		/// <summary>True if option is European style, default is American.</summary>
		public static InstField EUROPEAN =
			InstFieldFactory(Vals.EUROPEAN, InstDataType, "European", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Is user-defined associated with error strike price.</summary>
		public static InstField USER_STRIKE =
			InstFieldFactory(Vals.USER_STRIKE, InstDataType, "UserStrike", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		///<summary>True if an option has adjusted for error strike price.</summary>
		public static InstField TRACKING_UPRICE =
			InstFieldFactory(Vals.TRACKING_UPRICE, InstDataType, "TrackingUPrice", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BOOLEAN);
		/// <summary>Last market level for the underlying of an option.</summary>
		public static InstField UPRICE_RECENT =
			InstFieldFactory(Vals.UPRICE_RECENT, InstDataType, "UPriceRecent", "OptUprice", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Bidding market for the underlying of an option.</summary>
		public static InstField UPRICE_BID =
			InstFieldFactory(Vals.UPRICE_BID, InstDataType, "UPriceBid", "OptbUprice", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Asking market for the underlying of an option.</summary>
		public static InstField UPRICE_ASK =
			InstFieldFactory(Vals.UPRICE_ASK, InstDataType, "UPriceAsk", "OptaUprice", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Underlying Logical Symbol(maximum of 16 chars) for an option?</summary>
		public static InstField USYMB =
			InstFieldFactory(Vals.USYMB, InstDataType, "USymb", "USymb", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Length of _Vals array.</summary>
		public static InstField TICK_BUF_LEN =
			InstFieldFactory(Vals.TICK_BUF_LEN, InstDataType, "TickBufLen", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		#endregion

		#region Instdata Undocumented fields
		/// <summary>(Retrieved Directly from Instrument Object).</summary>
		public static InstField OBID =
			InstFieldFactory(Vals.OBID, InstDataType, "OBid", "OBid", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.MULTIPRICE);
		/// <summary>Most recently quoted ask.</summary>
		public static InstField OASK =
			InstFieldFactory(Vals.OASK, InstDataType, "OAsk", "OAsk", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.MULTIPRICE);
		/// <summary>Data for opposite leg if this instrument is part of a spread.</summary>
		public static InstField SPREAD_LEG_1 =
			InstFieldFactory(Vals.SPREAD_LEG_1, InstDataType, "SpreadLeg1", "SpreadLeg1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.MULTIPRICE);
		/// <summary>Data for second leg if this instrument is part of a spread.</summary>
		public static InstField SPREAD_LEG_2 =
			InstFieldFactory(Vals.SPREAD_LEG_2, InstDataType, "SpreadLeg2", "SpreadLeg2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.MULTIPRICE);
		/// <summary>Intraday Only offset of tz from GMT (Server only).</summary>
		public static InstField TIME_ZONE =
			InstFieldFactory(Vals.TIME_ZONE, InstDataType, "TimeZone1", "TZONE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>tz: Intraday Only offset of tz from GMT (Server only).</summary>
		public static InstField TIME_ZONE1 =
			InstFieldFactory(Vals.TIME_ZONE1, InstDataType, "TimeZone1", "TZONE1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>tz: Feed and Engine (Spec Defined), 2nd tz. TimeZone is Binary signed offset in SECONDS. e.g. -18000 for EST.</summary>
		public static InstField TIME_ZONE2 =
			InstFieldFactory(Vals.TIME_ZONE2, InstDataType, "TimeZone2", "TZONE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>tz: Feed and Engine (Spec Defined), 3rd tz for time described by feed's data (instrument-specific) as defined in the Spec.</summary>
		public static InstField TIME_ZONE3 =
			InstFieldFactory(Vals.TIME_ZONE3, InstDataType, "TimeZone3", "TZONE3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>tz: Feed and Engine (Spec Defined), 4th time zone for time described by feed's data (instrument-specific) as defined in the Spec.</summary>
		public static InstField TIME_ZONE4 =
			InstFieldFactory(Vals.TIME_ZONE4, InstDataType, "TimeZone4", "TZONE4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Midpoint of best bid/ask.</summary>
		public static InstField MID_BID_ASK =
			InstFieldFactory(Vals.MID_BID_ASK, InstDataType, "MidBidAsk", "MID", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Mid price.</summary>
		public static InstField MID_PRICE =
			InstFieldFactory(Vals.MID_PRICE, InstDataType, "MidPrice", "MIDPRC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Payment/dividend (Value-Last)+Payments.</summary>
		public static InstField ADJUST =
			InstFieldFactory(Vals.ADJUST, InstDataType, "Adjust", "ADJ", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Previous to Prev.</summary> 
		public static InstField PREV2D =
			InstFieldFactory(Vals.PREV2D, InstDataType, "Prev2D", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Prev to Prev week.</summary>
		public static InstField PREV1W =
			InstFieldFactory(Vals.PREV1W, InstDataType, "Prev1W", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Prev to Prev month.</summary>
		public static InstField PREV1M =
			InstFieldFactory(Vals.PREV1M, InstDataType, "Prev1M", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Prev to Prev 3 months.</summary>
		public static InstField PREV3M =
			InstFieldFactory(Vals.PREV3M, InstDataType, "Prev3M", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Prev to Prev year.</summary>
		public static InstField PREV1Y =
			InstFieldFactory(Vals.PREV1Y, InstDataType, "Prev1Y", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Open Trade cumulative shares during Open period (zero = open report not traded yet)</summary>
		public static InstField OPEN_VOL =
			InstFieldFactory(Vals.OPEN_VOL, InstDataType, "OpenVol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Price UpperLimit that certain option or product provided (as Max price upperLimit).</summary>
		public static InstField CEILING =
			InstFieldFactory(Vals.CEILING, InstDataType, "Ceiling", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Price LowerLimit that certain option or product provided (as Min price lowerLimit).</summary>
		public static InstField FLOOR =
			InstFieldFactory(Vals.FLOOR, InstDataType, "Floor", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Public Order volume.</summary>
		public static InstField BIGLOT_VOL =
			InstFieldFactory(Vals.BIGLOT_VOL, InstDataType, "BigLot_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Odd Lot Order volume.</summary>
		public static InstField ODDLOT_VOL =
			InstFieldFactory(Vals.ODDLOT_VOL, InstDataType, "OddLot_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Round Lot Order volume.</summary>
		public static InstField MAIN_VOL =
			InstFieldFactory(Vals.MAIN_VOL, InstDataType, "Main_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>B1 Element Of Closed Volume.</summary>
		public static InstField FOREIGN_VOL =
			InstFieldFactory(Vals.FOREIGN_VOL, InstDataType, "Foreign_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Deal through BID volume.</summary>
		public static InstField BID_VOL =
			InstFieldFactory(Vals.BID_VOL, InstDataType, "Bid_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Deal through ASK volume.</summary>
		public static InstField ASK_VOL =
			InstFieldFactory(Vals.ASK_VOL, InstDataType, "Ask_Vol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Public Order Value (volume * price).</summary>
		public static InstField BIGLOT_VALUE =
			InstFieldFactory(Vals.BIGLOT_VALUE, InstDataType, "BigLot_Value", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Odd Lot Order Value.</summary>
		public static InstField ODDLOT_VALUE =
			InstFieldFactory(Vals.ODDLOT_VALUE, InstDataType, "OddLot_Value", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Large Extension Field.</summary>
		public static InstField BIGLOT_EXT =
			InstFieldFactory(Vals.BIGLOT_EXT, InstDataType, "BigLot_Ext", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Odd Lot Extension Field.</summary>
		public static InstField ODDLOT_EXT =
			InstFieldFactory(Vals.ODDLOT_EXT, InstDataType, "OddLot_Ext", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Round Lots Order Value.</summary>
		public static InstField MAIN_VALUE =
			InstFieldFactory(Vals.MAIN_VALUE, InstDataType, "Main_Value", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Outer B1 Country.</summary>
		public static InstField FOREIGN_VALUE =
			InstFieldFactory(Vals.FOREIGN_VALUE, InstDataType, "Foreign_Value", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Deal Volume.</summary>
		public static InstField DEALS =
			InstFieldFactory(Vals.DEALS, InstDataType, "Deals", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Deal Volume.</summary>
		public static InstField MAIN_DEALS =
			InstFieldFactory(Vals.MAIN_DEALS, InstDataType, "Main_Deals", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Deal Buy Volume.</summary>
		public static InstField BUY_DEALS =
			InstFieldFactory(Vals.BUY_DEALS, InstDataType, "Buy_Deals", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Deal Sell Volume.</summary>
		public static InstField SELL_DEALS =
			InstFieldFactory(Vals.SELL_DEALS, InstDataType, "Sell_Deals", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Bid market center.</summary>
		public static InstField BIDSEC1 =
			InstFieldFactory(Vals.BIDSEC1, InstDataType, "BidSec1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>2nd bid market center.</summary>
		public static InstField BIDSEC2 =
			InstFieldFactory(Vals.BIDSEC2, InstDataType, "BidSec2", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>3rd bid market center.</summary>
		public static InstField BIDSEC3 =
			InstFieldFactory(Vals.BIDSEC3, InstDataType, "BidSec3", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>4th bid market center.</summary>
		public static InstField BIDSEC4 =
			InstFieldFactory(Vals.BIDSEC4, InstDataType, "BidSec4", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>5th bid market center.</summary>
		public static InstField BIDSEC5 =
			InstFieldFactory(Vals.BIDSEC5, InstDataType, "BidSec5", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>6th bid market center.</summary>
		public static InstField BIDSEC6 =
			InstFieldFactory(Vals.BIDSEC6, InstDataType, "BidSec6", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Ask market center.</summary>
		public static InstField ASKSEC1 =
			InstFieldFactory(Vals.ASKSEC1, InstDataType, "AskSec1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>2nd ask market center.</summary>
		public static InstField ASKSEC2 =
			InstFieldFactory(Vals.ASKSEC2, InstDataType, "AskSec2", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>3rd ask market center.</summary>
		public static InstField ASKSEC3 =
			InstFieldFactory(Vals.ASKSEC3, InstDataType, "AskSec3", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>4th ask market center.</summary>
		public static InstField ASKSEC4 =
			InstFieldFactory(Vals.ASKSEC4, InstDataType, "AskSec4", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>5th ask market center.</summary>
		public static InstField ASKSEC5 =
			InstFieldFactory(Vals.ASKSEC5, InstDataType, "AskSec5", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>6th ask market center.</summary>
		public static InstField ASKSEC6 =
			InstFieldFactory(Vals.ASKSEC6, InstDataType, "AskSec6", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Buy volume.</summary>
		public static InstField BUYVOL =
			InstFieldFactory(Vals.BUYVOL, InstDataType, "BuyVol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Projected volume.</summary>
		public static InstField PROJECTEDVOL =
			InstFieldFactory(Vals.PROJECTEDVOL, InstDataType, "ProjectedVol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Projected price for the open market session (during pre-opening).</summary>
		public static InstField PROJECTEDPRICE =
			InstFieldFactory(Vals.PROJECTEDPRICE, InstDataType, "ProjectedPrice", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Bit flags to indicate that trading in this instrument should not be included in quote aggregation (VWAP calculations).</summary>
		public static InstField EXCLUDEFLAGS1 =
			InstFieldFactory(Vals.EXCLUDEFLAGS1, InstDataType, "ExcludeFlags1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Bit flags to indicate the status of prior months for which the field history is collected.</summary>
		public static InstField PMONTHSFLDS =
			InstFieldFactory(Vals.PMONTHSFLDS, InstDataType, "PMonthsFlds", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Bit flags to indicate which prior months have had exceptional trading, quoting or settlement due to exceptional market conditions.</summary>
		public static InstField EXMONTHFLDS =
			InstFieldFactory(Vals.EXMONTHFLDS, InstDataType, "ExMonthFlds", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Flags to indicate trading restrictions i.e. Closing Only.</summary>
		public static InstField TRADEFLAGS =
			InstFieldFactory(Vals.TRADEFLAGS, InstDataType, "TradeFlags", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Split info based on Cash correction.</summary>
		public static InstField SPLITINFO =
			InstFieldFactory(Vals.SPLITINFO, InstDataType, "SplitInfo1", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.SPLIT_INFO);
		/// <summary>Sell volume.</summary>
		public static InstField SELLVOL =
			InstFieldFactory(Vals.SELLVOL, InstDataType, "SellVol", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Buy value.</summary>
		public static InstField BUYVALUE =
			InstFieldFactory(Vals.BUYVALUE, InstDataType, "BuyValue", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Sell value.</summary>
		public static InstField SELLVALUE =
			InstFieldFactory(Vals.SELLVALUE, InstDataType, "SellValue", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Imbalance.</summary>
		public static InstField IMBALANCE =
			InstFieldFactory(Vals.IMBALANCE, InstDataType, "Imbalance", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Money in/out.</summary>
		public static InstField MONEY_IN_OUT =
			InstFieldFactory(Vals.MONEY_IN_OUT, InstDataType, "MoneyInOut", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Contract multiplier.</summary>
		public static InstField MULTIPLIER =
			InstFieldFactory(Vals.MULTIPLIER, InstDataType, "Multiplier", "Multiplier", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Lot volume of upticks.</summary>
		public static InstField LOT_UPTICK =
			InstFieldFactory(Vals.LOT_UPTICK, InstDataType, "LotUpTick", "LOT_UPTICK", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Lot volume of downticks.</summary>
		public static InstField LOT_DNTICK =
			InstFieldFactory(Vals.LOT_DNTICK, InstDataType, "LotDnTick", "LOT_DNTICK", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the last trade.</summary>
		public static InstField LOT_VOLUME = 
			InstFieldFactory(Vals.LOT_VOLUME, InstDataType, "LotVolume", "LOT_VOLUME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);	
		/// <summary>Projected volume in lots.</summary>
		public static InstField LOT_PROJECTEDVOL =
			InstFieldFactory(Vals.LOT_PROJECTEDVOL, InstDataType, "LotProjVolume", "LOT_PROJVOLUME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Buy volume in lots.</summary>
		public static InstField LOT_BUYVOL =
			InstFieldFactory(Vals.LOT_BUYVOL, InstDataType, "LotBuyVolume", "LOT_BUYVOLUME", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Trade size in lots.</summary>
		public static InstField LOT_TRADE_SIZE =
			InstFieldFactory(Vals.LOT_TRADE_SIZE, InstDataType, "LotTradeSize", "LOT_TRADE_SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Last trade size in lots.</summary>
		public static InstField LOT_LAST_TICKVOL =
			InstFieldFactory(Vals.LOT_LAST_TICKVOL, InstDataType, "LotLastSize", "LOT_LAST_SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the best Bid.</summary>
		public static InstField LOT_BEST_BID_SIZE = 
			InstFieldFactory(Vals.LOT_BEST_BID_SIZE, InstDataType, "LotBestBidSize", "LOT_BEST_BID_SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the best Ask.</summary>
		public static InstField LOT_BEST_ASK_SIZE = 
			InstFieldFactory(Vals.LOT_BEST_ASK_SIZE, InstDataType, "LotBestAskSize", "LOT_BEST_ASK_SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Bid.</summary>
		public static InstField LOT_BID_SIZE = 
			InstFieldFactory(Vals.LOT_BID_SIZE, InstDataType, "LotBidSize", "LOT_BIDSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Bid 2.</summary>
		public static InstField LOT_BID_SIZE2 =
			InstFieldFactory(Vals.LOT_BID_SIZE2, InstDataType, "LotBidSize2", "LOT_BIDSIZE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Bid 3.</summary>
		public static InstField LOT_BID_SIZE3 =
			InstFieldFactory(Vals.LOT_BID_SIZE3, InstDataType, "LotBidSize3", "LOT_BIDSIZE3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Bid 4.</summary>
		public static InstField LOT_BID_SIZE4 =
			InstFieldFactory(Vals.LOT_BID_SIZE4, InstDataType, "LotBidSize4", "LOT_BIDSIZE4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Bid 5.</summary>
		public static InstField LOT_BID_SIZE5 =
			InstFieldFactory(Vals.LOT_BID_SIZE5, InstDataType, "LotBidSize5", "LOT_BIDSIZE5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Returns the lot volume of the Ask.</summary>
		public static InstField LOT_ASK_SIZE = 
			InstFieldFactory(Vals.LOT_ASK_SIZE, InstDataType, "LotAskSize", "LOT_ASKSIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Ask 2.</summary>
		public static InstField LOT_ASK_SIZE2 =
			InstFieldFactory(Vals.LOT_ASK_SIZE2, InstDataType, "LotAskSize2", "LOT_ASKSIZE2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Ask 3.</summary>
		public static InstField LOT_ASK_SIZE3 =
			InstFieldFactory(Vals.LOT_ASK_SIZE3, InstDataType, "LotAskSize3", "LOT_ASKSIZE3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Ask 4.</summary>
		public static InstField LOT_ASK_SIZE4 =
			InstFieldFactory(Vals.LOT_ASK_SIZE4, InstDataType, "LotAskSize4", "LOT_ASKSIZE4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Returns the lot volume of the Ask 5.</summary>
		public static InstField LOT_ASK_SIZE5 =
			InstFieldFactory(Vals.LOT_ASK_SIZE5, InstDataType, "LotAskSize5", "LOT_ASKSIZE5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Volume produced at TOD transition, in lots.</summary>
		public static InstField LOT_ATO_VOLUME =
			InstFieldFactory(Vals.LOT_ATO_VOLUME, InstDataType, "LotATOVolume", NO_FORMULA, SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Trade flags.</summary>
		public static InstField TRADE_FLAGS =
			InstFieldFactory(Vals.TRADE_FLAGS, InstDataType, "TradeFlags", "TRADE_FLAGS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Status.</summary>
        public static InstField STATUS = InstFieldFactory(Vals.STATUS, InstDataType, "Status", "STATUS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>The status text is a readable form of the status which very likely will be display to the client. Each feed will return an appropriate text form of the status on its own</summary>
		public static InstField STATUS_TEXT =
			InstFieldFactory(Vals.STATUS_TEXT, InstDataType, "StatusText", "STATUS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
        /// <summary>
        /// This block and the option analytics fields that follow are registered with InstDataType
        /// and read by reflection from InstrumentData. They are not OptDataType fields, so they do
        /// return values.
        /// </summary>
        public static InstField PUT_CALL_TYPE = InstFieldFactory(Vals.PUT_CALL_TYPE, InstDataType, "PutCallType", "PUT_CALL_TYPE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
        /// <summary>
        /// Numeric analytics here use the ASPEN_PRICE update type, while MONEYNESS and
        /// PUT_CALL_TYPE are carried as strings.
        /// </summary>
        public static InstField INTRINSIC = InstFieldFactory(Vals.INTRINSIC, InstDataType, "Intrinsic", "INTRINSIC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField MONEYNESS = InstFieldFactory(Vals.MONEYNESS, InstDataType, "Moneyness", "MONEYNESS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
        public static InstField PCT_MONEYNESS = InstFieldFactory(Vals.PCT_MONEYNESS, InstDataType, "PctMoneyness", "PCT_MONEYNESS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField ALL_IN_PREMIUM = InstFieldFactory(Vals.ALL_IN_PREMIUM, InstDataType, "AllInPremium", "ALL_IN_PREMIUM", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField EFFECTIVE_GEARING = InstFieldFactory(Vals.EFFECTIVE_GEARING, InstDataType, "EffectiveGearing", "EFFECTIVE_GEARING", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField GEARING = InstFieldFactory(Vals.GEARING, InstDataType, "Gearing", "GEARING", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField EXT_DELTA = InstFieldFactory(Vals.EXT_DELTA, InstDataType, "ExtDelta", "EXT_DELTA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField SENSITIVITY = InstFieldFactory(Vals.SENSITIVITY, InstDataType, "Sensitivity", "SENSITIVITY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField IMPLIED_VOL = InstFieldFactory(Vals.IMPLIED_VOL, InstDataType, "ImpliedVolatility", "IMPLIED_VOL", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
        public static InstField TIME_DECAY = InstFieldFactory(Vals.TIME_DECAY, InstDataType, "TimeDecay", "TIME_DECAY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>SUB_EXCHANGE: any number >= 0 indicates sub_exchange number.</summary>
		public static InstField SUB_EXCHANGE =
			InstFieldFactory(Vals.SUB_EXCHANGE, InstDataType, "SubExchange", "SUB_EXCHANGE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		#endregion
		#endregion

		#region basedata
		/// <summary>TradeDate DBTIME timestamp.</summary>
		public static InstField TRADE_DATE =
			InstFieldFactory(Vals.TRADE_DATE, BaseDataType, "TradeDate", "TradeDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Primary trade session.  Does not include sessions Outside of TODA (FE option).  Updated by Feed instrument servers.  Limited to 8 sessions (1-8); zero means session not known (usually data problem), NOTE: Sessions are not stacked!!!</summary>
		public static InstField TRADE_SESSION =
			InstFieldFactory(Vals.TRADE_SESSION, BaseDataType, "TradeSession", "TradeSession", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Custom times in Intraday - currently the Open of the Main trading session.</summary>
		public static InstField NEXT_SESSION =
			InstFieldFactory(Vals.NEXT_SESSION, BaseDataType, "NextSession", "NextSession", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		#endregion
					
		#region FundamentalData
		/// <summary>Update date from reference data files.</summary>
		public static InstField FUND_UPDATETIME =
			InstFieldFactory(Vals.FUND_UPDATETIME, FundDataType, "UpdateTime", "UpdateTime", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>OpSymbol.</summary>
		public static InstField FUND_OPSYMBOL =
			InstFieldFactory(Vals.FUND_OPSYMBOL, FundDataType, "OpSymbol", "OpSymbol", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Symbol for underlying instrument.</summary>
		public static InstField FUND_UNDERLYING_BY_ISSUER =
			InstFieldFactory(Vals.FUND_UNDERLYING_BY_ISSUER, FundDataType, "UnderlyingByIssuer", "UnderlyingByIssuer", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Look Ahead Program 1 for futures results speculation.</summary>
		public static InstField FUND_LEAP1 =
			InstFieldFactory(Vals.FUND_LEAP1, FundDataType, "Leap1", "Leap1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Look Ahead Procedure 2 for futures results speculation.</summary>
		public static InstField FUND_LEAP2 =
			InstFieldFactory(Vals.FUND_LEAP2, FundDataType, "Leap2", "Leap2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>LEaP3 (Look Ahead Procedure 3).</summary>
		public static InstField FUND_LEAP3 =
			InstFieldFactory(Vals.FUND_LEAP3, FundDataType, "Leap3", "Leap3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>LEaP4 (Look Ahead Procedure 4).</summary>
		public static InstField FUND_LEAP4 =
			InstFieldFactory(Vals.FUND_LEAP4, FundDataType, "Leap4", "Leap4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Ranking from 1 to 5 as to whether a country is more market friendly.</summary>
		public static InstField FUND_RANK =
			InstFieldFactory(Vals.FUND_RANK, FundDataType, "Rank", "Rank", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Sub-classification of company (category used in financing etc).</summary>
		public static InstField FUND_GROUP =
			InstFieldFactory(Vals.FUND_GROUP, FundDataType, "Group", "Group", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Retrieved from stock price.</summary>
		public static InstField FUND_FIVEYEARGROWTH =
			InstFieldFactory(Vals.FUND_FIVEYEARGROWTH, FundDataType, "FiveYearGrowth", "FiveYearGrowth", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>PERCENT held by insiders or large holders.</summary>
		public static InstField FUND_PERCENTHELD =
			InstFieldFactory(Vals.FUND_PERCENTHELD, FundDataType, "PercentHeld", "PercentHeld", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Common Shares Outstanding (in thousands).</summary>
		public static InstField FUND_SHARESOUT =
			InstFieldFactory(Vals.FUND_SHARESOUT, FundDataType, "SharesOut", "SharesOut", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Preferred Shares Outstanding (in thousands).</summary>
		public static InstField FUND_PREFERRED =
			InstFieldFactory(Vals.FUND_PREFERRED, FundDataType, "Preferred", "Preferred", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Common Shares of Treasury (in thousands).</summary>
		public static InstField FUND_TREASURYSHARES =
			InstFieldFactory(Vals.FUND_TREASURYSHARES, FundDataType, "TreasuryShares", "TreasuryShares", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		///<summary>Common Shares sold short (in thousands).</summary>
		public static InstField FUND_SHARESSHORT =
			InstFieldFactory(Vals.FUND_SHARESSHORT, FundDataType, "SharesShort", "SharesShort", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Beta ratio (to S&amp;P500).</summary>
		public static InstField FUND_BETA =
			InstFieldFactory(Vals.FUND_BETA, FundDataType, "Beta", "Beta", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Net profit margin percent.</summary>
		public static InstField FUND_PROFITMARGIN =
			InstFieldFactory(Vals.FUND_PROFITMARGIN, FundDataType, "ProfitMargin", "ProfitMargin", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Exchange reported the average daily volume for the trailing 12 months.</summary>
		public static InstField FUND_AVERAGEDAILYVOLUME =
			InstFieldFactory(Vals.FUND_AVERAGEDAILYVOLUME, FundDataType, "AverageDailyVolume", "AverageDailyVolume", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Calculated 52 Week High.</summary>
		public static InstField FUND_HI52 =
			InstFieldFactory(Vals.FUND_HI52, FundDataType, "Hi52", "Hi52Fund", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Date of the 52-week high.</summary>
		public static InstField FUND_HI52DATE =
			InstFieldFactory(Vals.FUND_HI52DATE, FundDataType, "Hi52Date", "Hi52Date", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Calculated 52 Week Low.</summary>
		public static InstField FUND_LO52 =
			InstFieldFactory(Vals.FUND_LO52, FundDataType, "Lo52", "Lo52Fund", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Date of the 52-week low.</summary>
		public static InstField FUND_LO52DATE =
			InstFieldFactory(Vals.FUND_LO52DATE, FundDataType, "Lo52Date", "Lo52Date", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Calculated Calendar Year High.</summary>
		public static InstField FUND_CALENDARYEARHI =
			InstFieldFactory(Vals.FUND_CALENDARYEARHI, FundDataType, "CalendarYearHi", "CalendarYearHi", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Calculated Calendar Year Low.</summary>
		public static InstField FUND_CALENDARYEARLO =
			InstFieldFactory(Vals.FUND_CALENDARYEARLO, FundDataType, "CalendarYearLo", "CalendarYearLo", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Calculated Life Time High.</summary>
		public static InstField FUND_LIFETIMEHI =
			InstFieldFactory(Vals.FUND_LIFETIMEHI, FundDataType, "LifeTimeHi", "LifeTimeHi", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Calculated Life Time Low.</summary>
		public static InstField FUND_LIFETIMELO =
			InstFieldFactory(Vals.FUND_LIFETIMELO, FundDataType, "LifeTimeLo", "LifeTimeLo", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary> exchange provided the close price for the year.</summary>
		public static InstField FUND_YEARENDCLOSE =
			InstFieldFactory(Vals.FUND_YEARENDCLOSE, FundDataType, "YearEndClose", "YearEndClose", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>Company webpage URL.</summary>
		public static InstField FUND_WEBADDRESS =
			InstFieldFactory(Vals.FUND_WEBADDRESS, FundDataType, "WebAddress", "WebAddress", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Calculated Calendar Year High Date.</summary>
		public static InstField FUND_CALENDARYEARHIDATE =
			InstFieldFactory(Vals.FUND_CALENDARYEARHIDATE, FundDataType, "CalendarYearHiDate", "CalendarYearHiDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Calculated Calendar Year Low Date.</summary>
		public static InstField FUND_CALENDARYEARLODATE =
			InstFieldFactory(Vals.FUND_CALENDARYEARLODATE, FundDataType, "CalendarYearLoDate", "CalendarYearLoDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Contract high for futures instruments.</summary>
		public static InstField FUND_CONTRACTHI =
			InstFieldFactory(Vals.FUND_CONTRACTHI, FundDataType, "ContractHi", "ContractHi", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Contract low for futures instruments.</summary>
		public static InstField FUND_CONTRACTLO =
			InstFieldFactory(Vals.FUND_CONTRACTLO, FundDataType, "ContractLo", "ContractLo", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Contract high date for futures instruments.</summary>
		public static InstField FUND_CONHIDATE =
			InstFieldFactory(Vals.FUND_CONHIDATE, FundDataType, "ConHiDate", "ConHiDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Contract low date for futures instruments.</summary>
		public static InstField FUND_CONLODATE =
			InstFieldFactory(Vals.FUND_CONLODATE, FundDataType, "ConLoDate", "ConLoDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Standard Industrial Classification code.</summary>
		public static InstField FUND_SIC =
			InstFieldFactory(Vals.FUND_SIC, FundDataType, "SIC", "SIC", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Index that stock belongs to.</summary>
		public static InstField FUND_SPINDX =
			InstFieldFactory(Vals.FUND_SPINDX, FundDataType, "SPindx", "SPindx", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Trailing annualized dividend yield in percent.</summary>
		public static InstField FUND_DIVYIELD =
			InstFieldFactory(Vals.FUND_DIVYIELD, FundDataType, "DivYield", "DivYield", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Dividends per year.</summary>
		public static InstField FUND_DIVPERYEAR =
			InstFieldFactory(Vals.FUND_DIVPERYEAR, FundDataType, "DivPerYear", "DivPerYear", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Dividend for an exdividend.</summary>
		public static InstField FUND_EXDIV =
			InstFieldFactory(Vals.FUND_EXDIV, FundDataType, "ExDiv", "ExDiv", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ex-dividend date.</summary>
		public static InstField FUND_EXDIVDATE =
			InstFieldFactory(Vals.FUND_EXDIVDATE, FundDataType, "ExDivDate", "ExDivDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Dividend reference year.</summary>
		public static InstField FUND_DIVREFYEAR =
			InstFieldFactory(Vals.FUND_DIVREFYEAR, FundDataType, "DivRefYear", "DivRefYear", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Dividend Record date of reference year.</summary>
		public static InstField FUND_DIVRECDATE =
			InstFieldFactory(Vals.FUND_DIVRECDATE, FundDataType, "DivRecDate", "DivRecDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Dividend History ( n year period - some exchange have more time periods than others) amount in date.</summary>
		public static InstField FUND_DIV1 =
			InstFieldFactory(Vals.FUND_DIV1, FundDataType, "Div1", "Div1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Div2 see FUND_DIV1.</summary>
		public static InstField FUND_DIV2 =
			InstFieldFactory(Vals.FUND_DIV2, FundDataType, "Div2", "Div2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Div3 See FUND_DIV1.</summary>
		public static InstField FUND_DIV3 =
			InstFieldFactory(Vals.FUND_DIV3, FundDataType, "Div3", "Div3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Div4 see FUND_DIV1.</summary>
		public static InstField FUND_DIV4 =
			InstFieldFactory(Vals.FUND_DIV4, FundDataType, "Div4", "Div4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Div5 See FUND_DIV1.</summary>
		public static InstField FUND_DIV5 =
			InstFieldFactory(Vals.FUND_DIV5, FundDataType, "Div5", "Div5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>First dividend record date of year.</summary>
		public static InstField FUND_DIVDATE1 =
			InstFieldFactory(Vals.FUND_DIVDATE1, FundDataType, "DivDate1", "DivDate1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Second dividend record date of year.</summary>
		public static InstField FUND_DIVDATE2 =
			InstFieldFactory(Vals.FUND_DIVDATE2, FundDataType, "DivDate2", "DivDate2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Third dividend record date of year.</summary>
		public static InstField FUND_DIVDATE3 =
			InstFieldFactory(Vals.FUND_DIVDATE3, FundDataType, "DivDate3", "DivDate3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Fourth dividend record date of year.</summary>
		public static InstField FUND_DIVDATE4 =
			InstFieldFactory(Vals.FUND_DIVDATE4, FundDataType, "DivDate4", "DivDate4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Fifth (final) dividend record date of year.</summary>
		public static InstField FUND_DIVDATE5 =
			InstFieldFactory(Vals.FUND_DIVDATE5, FundDataType, "DivDate5", "DivDate5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Sum of dividends paid in the latest year.</summary>
		public static InstField FUND_DIVYEAR1 =
			InstFieldFactory(Vals.FUND_DIVYEAR1, FundDataType, "DivYear1", "DivYear1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Sum of dividends paid in the 2nd latest year.</summary>
		public static InstField FUND_DIVYEAR2 =
			InstFieldFactory(Vals.FUND_DIVYEAR2, FundDataType, "DivYear2", "DivYear2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Sum of dividends paid in the 3rd latest year.</summary>
		public static InstField FUND_DIVYEAR3 =
			InstFieldFactory(Vals.FUND_DIVYEAR3, FundDataType, "DivYear3", "DivYear3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Sum of dividends paid in the 4th latest year.</summary>
		public static InstField FUND_DIVYEAR4 =
			InstFieldFactory(Vals.FUND_DIVYEAR4, FundDataType, "DivYear4", "DivYear4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Sum of dividends paid in the 5th latest year.</summary>
		public static InstField FUND_DIVYEAR5 =
			InstFieldFactory(Vals.FUND_DIVYEAR5, FundDataType, "DivYear5", "DivYear5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Year of last earnings report (EPS).</summary>
		public static InstField FUND_EARNREFYEAR =
			InstFieldFactory(Vals.FUND_EARNREFYEAR, FundDataType, "EarnRefYear", "EarnRefYear", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		///<summary>Fiscal year-end month for EPS forecasts.</summary>
		public static InstField FUND_YEAREND =
			InstFieldFactory(Vals.FUND_YEAREND, FundDataType, "YearEnd", "YearEnd", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Next expected earnings report date.</summary>
		public static InstField FUND_EARNREPORTDATE =
			InstFieldFactory(Vals.FUND_EARNREPORTDATE, FundDataType, "EarnReportDate", "EarnReportDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Company current assets (in millions).</summary>
		public static InstField FUND_CURASSETS =
			InstFieldFactory(Vals.FUND_CURASSETS, FundDataType, "CurAssets", "CurAssets", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Current liabilities (in millions).</summary>
		public static InstField FUND_CURLIAB =
			InstFieldFactory(Vals.FUND_CURLIAB, FundDataType, "CurLiab", "CurLiab", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company long-term debt less current liabilities (in millions).</summary>
		public static InstField FUND_LONGTERMDEBT =
			InstFieldFactory(Vals.FUND_LONGTERMDEBT, FundDataType, "LongTermDebt", "LongTermDebt", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company total debt (in millions).</summary>
		public static InstField FUND_TOTALDEBT =
			InstFieldFactory(Vals.FUND_TOTALDEBT, FundDataType, "TotalDebt", "TotalDebt", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual trailing 1-year Revenues.</summary>
		public static InstField FUND_REVENUES1 =
			InstFieldFactory(Vals.FUND_REVENUES1, FundDataType, "Revenues1", "Revenues1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual trailing 2-year Revenues.</summary>
		public static InstField FUND_REVENUES2 =
			InstFieldFactory(Vals.FUND_REVENUES2, FundDataType, "Revenues2", "Revenues2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual trailing 3-year Revenues.</summary>
		public static InstField FUND_REVENUES3 =
			InstFieldFactory(Vals.FUND_REVENUES3, FundDataType, "Revenues3", "Revenues3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual trailing 4-year Revenues.</summary>
		public static InstField FUND_REVENUES4 =
			InstFieldFactory(Vals.FUND_REVENUES4, FundDataType, "Revenues4", "Revenues4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Annual trailing 5-year Revenues.</summary>
		public static InstField FUND_REVENUES5 =
			InstFieldFactory(Vals.FUND_REVENUES5, FundDataType, "Revenues5", "Revenues5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company free float shares (in thousands).</summary>
		public static InstField FUND_FREEFLOAT =
			InstFieldFactory(Vals.FUND_FREEFLOAT, FundDataType, "FreeFloat", "FreeFloat", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Company net income of the first latest year.</summary>
		public static InstField FUND_NETINCOME1 =
			InstFieldFactory(Vals.FUND_NETINCOME1, FundDataType, "NetIncome1", "NetIncome1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company net income of the 2nd latest year.</summary>
		public static InstField FUND_NETINCOME2 =
			InstFieldFactory(Vals.FUND_NETINCOME2, FundDataType, "NetIncome2", "NetIncome2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company net income of the 3rd latest year.</summary>
		public static InstField FUND_NETINCOME3 =
			InstFieldFactory(Vals.FUND_NETINCOME3, FundDataType, "NetIncome3", "NetIncome3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company net income of the 4th latest year.</summary>
		public static InstField FUND_NETINCOME4 =
			InstFieldFactory(Vals.FUND_NETINCOME4, FundDataType, "NetIncome4", "NetIncome4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Company net income of the 5th latest year.</summary>
		public static InstField FUND_NETINCOME5 =
			InstFieldFactory(Vals.FUND_NETINCOME5, FundDataType, "NetIncome5", "NetIncome5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Last month closing price divided by last year earnings per share (EPS).</summary>
		public static InstField FUND_PERATIO =
			InstFieldFactory(Vals.FUND_PERATIO, FundDataType, "PERatio", "PERatio", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Company market capitalization.</summary>
		public static InstField FUND_MARKETCAPITAL =
			InstFieldFactory(Vals.FUND_MARKETCAPITAL, FundDataType, "MarketCapital", "MarketCapital", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Company sales.</summary>
		public static InstField FUND_SALES =
			InstFieldFactory(Vals.FUND_SALES, FundDataType, "Sales", "Sales", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Company cashflow.</summary>
		public static InstField FUND_CASHFLOW =
			InstFieldFactory(Vals.FUND_CASHFLOW, FundDataType, "CashFlow", "CashFlow", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Company current earnings.</summary>
		public static InstField FUND_CUREARN =
			InstFieldFactory(Vals.FUND_CUREARN, FundDataType, "CurEarn", "CurEarn", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Diluted earnings per share, Basic earnings per share.</summary>
		public static InstField FUND_DILEARN =
			InstFieldFactory(Vals.FUND_DILEARN, FundDataType, "DilEarn", "DilEarn", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Upper-limit price for the session.</summary>
		public static InstField FUND_CEILING =
			InstFieldFactory(Vals.FUND_CEILING, FundDataType, "Ceiling", "Ceiling", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Lower-limit price for the session.</summary>
		public static InstField FUND_FLOOR =
			InstFieldFactory(Vals.FUND_FLOOR, FundDataType, "Floor", "Floor", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Last 12 month Conventional EPS in dollar and cents.</summary>
		public static InstField FUND_LAST12 =
			InstFieldFactory(Vals.FUND_LAST12, FundDataType, "Last12", "Last12", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Retrieved from stock price.</summary>
		public static InstField FUND_EPS3YG =
			InstFieldFactory(Vals.FUND_EPS3YG, FundDataType, "Eps3yg", "Eps3yg", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Retrieved from stock price.</summary>
		public static InstField FUND_EPS5YG =
			InstFieldFactory(Vals.FUND_EPS5YG, FundDataType, "Eps5yg", "Eps5yg", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Expected next year earnings per stock.</summary>
		public static InstField FUND_NEXTEARN =
			InstFieldFactory(Vals.FUND_NEXTEARN, FundDataType, "NextEarn", "NextEarn", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Actual prior year earnings per share.</summary>
		public static InstField FUND_PRIOREARN =
			InstFieldFactory(Vals.FUND_PRIOREARN, FundDataType, "PriorEarn", "PriorEarn", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Date of prior year EPS.</summary>
		public static InstField FUND_PRIORDATE =
			InstFieldFactory(Vals.FUND_PRIORDATE, FundDataType, "PriorDate", "PriorDate", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		///<summary>Book value of a share (EQ1/# shares).</summary>
		public static InstField FUND_BOOKVALPS =
			InstFieldFactory(Vals.FUND_BOOKVALPS, FundDataType, "BookValPS", "BookValPS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>Number of foreign shares per US ADR (if Adr is True).</summary>
		public static InstField FUND_ADRRATIO =
			InstFieldFactory(Vals.FUND_ADRRATIO, FundDataType, "ADRratio", "ADRratio", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>1st earning in year.</summary>
		public static InstField FUND_EARNYEAR1 =
			InstFieldFactory(Vals.FUND_EARNYEAR1, FundDataType, "EarnYear1", "EarnYear1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>2nd earning in year.</summary>
		public static InstField FUND_EARNYEAR2 =
			InstFieldFactory(Vals.FUND_EARNYEAR2, FundDataType, "EarnYear2", "EarnYear2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>3rd earning in year.</summary>
		public static InstField FUND_EARNYEAR3 =
			InstFieldFactory(Vals.FUND_EARNYEAR3, FundDataType, "EarnYear3", "EarnYear3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>4th earning in year.</summary>
		public static InstField FUND_EARNYEAR4 =
			InstFieldFactory(Vals.FUND_EARNYEAR4, FundDataType, "EarnYear4", "EarnYear4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>5th earning in year.</summary>
		public static InstField FUND_EARNYEAR5 =
			InstFieldFactory(Vals.FUND_EARNYEAR5, FundDataType, "EarnYear5", "EarnYear5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Equity result of company in history in millions.</summary>
		public static InstField FUND_EQUITY1 =
			InstFieldFactory(Vals.FUND_EQUITY1, FundDataType, "Equity1", "Equity1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Equity result of company in history in millions.</summary>
		public static InstField FUND_EQUITY2 =
			InstFieldFactory(Vals.FUND_EQUITY2, FundDataType, "Equity2", "Equity2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Equity result of company in history in millions.</summary>
		public static InstField FUND_EQUITY3 =
			InstFieldFactory(Vals.FUND_EQUITY3, FundDataType, "Equity3", "Equity3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Equity result of company in history in millions.</summary>
		public static InstField FUND_EQUITY4 =
			InstFieldFactory(Vals.FUND_EQUITY4, FundDataType, "Equity4", "Equity4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Equity result of company in history in millions.</summary>
		public static InstField FUND_EQUITY5 =
			InstFieldFactory(Vals.FUND_EQUITY5, FundDataType, "Equity5", "Equity5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ratio of shares received vs shares held.</summary>
		public static InstField FUND_SPLIT1 =
			InstFieldFactory(Vals.FUND_SPLIT1, FundDataType, "Split1", "Split1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ratio of shares received vs shares held.</summary>
		public static InstField FUND_SPLIT2 =
			InstFieldFactory(Vals.FUND_SPLIT2, FundDataType, "Split2", "Split2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ratio of shares received vs shares held.</summary>
		public static InstField FUND_SPLIT3 =
			InstFieldFactory(Vals.FUND_SPLIT3, FundDataType, "Split3", "Split3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ratio of shares received vs shares held.</summary>
		public static InstField FUND_SPLIT4 =
			InstFieldFactory(Vals.FUND_SPLIT4, FundDataType, "Split4", "Split4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>Ratio of shares received vs shares held.</summary>
		public static InstField FUND_SPLIT5 =
			InstFieldFactory(Vals.FUND_SPLIT5, FundDataType, "Split5", "Split5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>SplitDate1 - the date of the split.</summary>
		public static InstField FUND_SPLITDATE1 =
			InstFieldFactory(Vals.FUND_SPLITDATE1, FundDataType, "SplitDate1", "SplitDate1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		///<summary>Split Date 2 see FUND_SPLITDATE1.</summary>
		public static InstField FUND_SPLITDATE2 =
			InstFieldFactory(Vals.FUND_SPLITDATE2, FundDataType, "SplitDate2", "SplitDate2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Split Date 3 see FUND_SPLITDATE1.</summary>
		public static InstField FUND_SPLITDATE3 =
			InstFieldFactory(Vals.FUND_SPLITDATE3, FundDataType, "SplitDate3", "SplitDate3", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Split Date 4 see FUND_SPLITDATE1.</summary>
		public static InstField FUND_SPLITDATE4 =
			InstFieldFactory(Vals.FUND_SPLITDATE4, FundDataType, "SplitDate4", "SplitDate4", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Split Date 5 see FUND_SPLITDATE1.</summary>
		public static InstField FUND_SPLITDATE5 =
			InstFieldFactory(Vals.FUND_SPLITDATE5, FundDataType, "SplitDate5", "SplitDate5", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.TIME);
		/// <summary>Interim earnings announcement comment.</summary>
		public static InstField FUND_INTEARNCOMM =
			InstFieldFactory(Vals.FUND_INTEARNCOMM, FundDataType, "IntEarnComm", "IntEarnComm", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Interim earnings announcement period and commentary.</summary>
		public static InstField FUND_INTEARNPERIOD =
			InstFieldFactory(Vals.FUND_INTEARNPERIOD, FundDataType, "IntEarnPeriod", "IntEarnPeriod", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Year-end earnings announcement comments.</summary>
		public static InstField FUND_EARNCOMM =
			InstFieldFactory(Vals.FUND_EARNCOMM, FundDataType, "EarnComm", "EarnComm", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Annual result of financial security.</summary>
		public static InstField FUND_FINCOMM =
			InstFieldFactory(Vals.FUND_FINCOMM, FundDataType, "FinComm", "FinComm", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Credit rating.</summary>
		public static InstField FUND_CREDRATING =
			InstFieldFactory(Vals.FUND_CREDRATING, FundDataType, "CredRating", "CredRating", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Credit rating source.</summary>
		public static InstField FUND_CRATORG =
			InstFieldFactory(Vals.FUND_CRATORG, FundDataType, "CRatOrg", "CRatOrg", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		///<summary>Description for group - field Group of fundamentals.</summary>
		public static InstField FUND_GROUPDESC =
			InstFieldFactory(Vals.FUND_GROUPDESC, FundDataType, "GroupDesc", "GroupDesc", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Undocumented field.</summary>
		public static InstField FUND_GEN1 =
			InstFieldFactory(Vals.FUND_GEN1, FundDataType, "Gen1", "Gen1", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Undocumented field.</summary>
		public static InstField FUND_GEN2 =
			InstFieldFactory(Vals.FUND_GEN2, FundDataType, "Gen2", "Gen2", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Description of company's business.</summary>
		public static InstField FUND_BUSDESC =
			InstFieldFactory(Vals.FUND_BUSDESC, FundDataType, "BusDesc", "BusDesc", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.STRING);
		/// <summary>Futures 5th level bid price.</summary>
		public static InstField FUTURE_BID5PRICE =
			InstFieldFactory(Vals.FUTURE_BID5PRICE, InstDataType, "Bid5Price", "BID5PRICE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Futures 5th level bid size.</summary>
		public static InstField FUTURE_BID5SIZE =
			InstFieldFactory(Vals.FUTURE_BID5SIZE, InstDataType, "Bid5Size", "BID5SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Futures 5th level ask price.</summary>
		public static InstField FUTURE_ASK5PRICE =
			InstFieldFactory(Vals.FUTURE_ASK5PRICE, InstDataType, "Ask5Price", "ASK5PRICE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Futures 5th level ask size.</summary>
		public static InstField FUTURE_ASK5SIZE =
			InstFieldFactory(Vals.FUTURE_ASK5SIZE, InstDataType, "Ask5Size", "ASK5SIZE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Last quote price for the day of last month.</summary>
		public static InstField FUND_PREVMONTH =
			InstFieldFactory(Vals.FUND_PREVMONTH, FundDataType, "PrevMonth", "PrevMonth", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>Quote on last day of previous week.</summary>
		public static InstField FUND_PREVWEEK =
			InstFieldFactory(Vals.FUND_PREVWEEK, FundDataType, "PrevWeek", "PrevWeek", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote at day of 3 months ago.</summary>
		public static InstField FUND_PREV3MONTHS =
			InstFieldFactory(Vals.FUND_PREV3MONTHS, FundDataType, "Prev3Months", "Prev3Months", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Quote on last day of year.</summary>
		public static InstField FUND_PREVYEAR =
			InstFieldFactory(Vals.FUND_PREVYEAR, FundDataType, "PrevYear", "PrevYear", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>The volume of trades for the day week ago - Feed does not support.</summary>
		public static InstField FUND_PREVAVGVOL5D =
			InstFieldFactory(Vals.FUND_PREVAVGVOL5D, FundDataType, "PrevAVGVol5D", "PrevAVGVol5D", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>The average value of trades for the week ago-field is not supported by feed.</summary>
		public static InstField FUND_PREVAVGVAL5D =
			InstFieldFactory(Vals.FUND_PREVAVGVAL5D, FundDataType, "PrevAVGVal5D", "PrevAVGVal5D", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Five days average volume.</summary>
		public static InstField FUND_AVGVOL5D =
			InstFieldFactory(Vals.FUND_AVGVOL5D, FundDataType, "AVGVol5D", "AVGVol5D", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Previous Open Interest as available.</summary>
		public static InstField FUND_PREVOI =
			InstFieldFactory(Vals.FUND_PREVOI, FundDataType, "PrevOI", "PrevOI", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Actual number of shares outstanding.</summary>
		public static InstField FUND_ACTUAL_LSHARE =
			InstFieldFactory(Vals.FUND_ACTUAL_LSHARE, FundDataType, "ActualLShare", "ActualLShare", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Actual accumulated volume.</summary>
		public static InstField FUND_ACTUAL_SUMVOL4D =
			InstFieldFactory(Vals.FUND_ACTUAL_SUMVOL4D, FundDataType, "ActualSumVol4D", "ActualSumVol4D", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Actual valid trade accumulated volume.</summary>
		public static InstField FUND_ACTUAL_PREVAVGVOL5D =
			InstFieldFactory(Vals.FUND_ACTUAL_PREVAVGVOL5D, FundDataType, "ActualPrevAVGVol5D", "ActualPrevAVGVol5D", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.LONG);
		/// <summary>Debt-to-equity ratio.</summary>
		public static InstField FUND_DERATIO =
			InstFieldFactory(Vals.FUND_DERATIO, FundDataType, "DERatio", "DERatio", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>ROE: Return on equity.</summary>
		public static InstField FUND_ROE = 
			InstFieldFactory(Vals.FUND_ROE, FundDataType, "RoE", "RoE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>ROA: Return on assets: Current earnings/assets in millions.</summary>
		public static InstField FUND_ROA = 
			InstFieldFactory(Vals.FUND_ROA, FundDataType, "RoA", "RoA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Net profit margin.</summary>
		public static InstField FUND_NETPMARGIN =
			InstFieldFactory(Vals.FUND_NETPMARGIN, FundDataType, "NetPMargin", "NetPMargin", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Fixed assets turnover: sales/property+equipment.</summary>
		public static InstField FUND_FATURNOVER =
			InstFieldFactory(Vals.FUND_FATURNOVER, FundDataType, "FATurnover", "FATurnover", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Turnover: sales / assets in millions.</summary>
		public static InstField FUND_TATURNOVER = 
			InstFieldFactory(Vals.FUND_TATURNOVER, FundDataType, "TATurnover", "TATurnover", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		#endregion
	
		#region OptionData
		/// <summary>For an option it is based off model, rate, underlying price, exp day, option type.  UBATE is used to determine the uprice.</summary>
		public static InstField THEOR =
			InstFieldFactory(Vals.THEOR, OptDataType, "Theor", "THEOR", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The option price used by next two fields.</summary>
		public static InstField OPRICE =
			InstFieldFactory(Vals.OPRICE, OptDataType, "OPrice", "OPRICE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Underlying price the Option is following.</summary>
		public static InstField UPRICE =
			InstFieldFactory(Vals.UPRICE, OptDataType, "UPrice", "UPRICE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>The implied volatility used for this option.</summary>
		public static InstField IVLTY =
			InstFieldFactory(Vals.IVLTY, OptDataType, "IVlty", "IVLTY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		///<summary>The volatility for this option.</summary>
		public static InstField VLTY =
			InstFieldFactory(Vals.VLTY, OptDataType, "Vlty", "VLTY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Change in Theoretical Price of option per UPrice.</summary>
		public static InstField DELTA =
			InstFieldFactory(Vals.DELTA, OptDataType, "Delta", "DELTA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Change in Delta of option per UPrice.</summary>
		public static InstField GAMMA =
			InstFieldFactory(Vals.GAMMA, OptDataType, "Gamma", "GAMMA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Change in Theoretical Price of option per day.</summary>
		public static InstField THETA =
			InstFieldFactory(Vals.THETA, OptDataType, "Theta", "THETA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Change in Theoretical Price of option per 1% change in volatility.</summary>
		public static InstField VEGA =
			InstFieldFactory(Vals.VEGA, OptDataType, "Vega", "VEGA", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Change of the option price for a call or put per 1% change in interest rate.</summary>
		public static InstField RHO =
			InstFieldFactory(Vals.RHO, OptDataType, "Rhe", "RHO", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Indicates the price change of the option for 1% change in (discrete annualized simple) yield.</summary>
		public static InstField YRHO = 
			InstFieldFactory(Vals.YRHO, OptDataType, "YRhe", "YRHO", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Indicates the percentage price change of the option for 1% change in the underlying.</summary>
		public static InstField ELASTICITY =
			InstFieldFactory(Vals.ELASTICITY, OptDataType, "Elasticity", "ELASTICITY", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.ASPEN_PRICE);
		/// <summary>Number of days between expiration and the run date of the Intraday.</summary>
		public static InstField XDAYS =
			InstFieldFactory(Vals.XDAYS, OptDataType, "Xdays", "XDAYS", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Number of days between expiration and the reference date.</summary>
		public static InstField XDAYS_REF =
			InstFieldFactory(Vals.XDAYS_REF, OptDataType, "XdaysRef", "XDAYSREF", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.INT);
		/// <summary>Reserved.</summary>
		public static InstField OBATE =
			InstFieldFactory(Vals.OBATE, OptDataType, "OBate", "OBATE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BATE);
		/// <summary>Bid/Ask token of the underlying.</summary>
		public static InstField UBATE =
			InstFieldFactory(Vals.UBATE, OptDataType, "UBate", "UBATE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.BATE);
		/// <summary>Most recent interest rate.  Overrides any input.</summary>
		public static InstField INT_RATE =
			InstFieldFactory(Vals.INT_RATE, OptDataType, "IntRate", "INTRATE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		/// <summary>The yield in percent converted to decimal used to calculate actual BLACK Theor.</summary>
		public static InstField YIELD_RATE =
			InstFieldFactory(Vals.YIELD_RATE, OptDataType, "YieldRate", "YIELDRATE", SelreVel.Core.API.Price.BaseFieldUpdate.FieldType.DOUBLE);
		#endregion
	}
}
