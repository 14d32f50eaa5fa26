using System;
using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Global enums used by all instruments types (Derivatives, Stocks, etc.).
	/// </summary>
	public class InstEnums
	{
		/// <summary>
		/// Value to indicate a delayed status.
		/// </summary>
		public const int MIN_NUM = -2147483640;
		
		/// <summary>
		/// Value to indicate to skip a value for the Instrument.
		/// </summary>
		public const uint SKIP_NUM = 2147483649u;
		
		/// <summary>
		/// Value indicating the data is meaningless.
		/// </summary>
		public const uint NO_NUM = 2147483650u;
		
		/// <summary>
		/// Same marker as NO_NUM but in the low bits of a 48-bit field: 0x800000000002 sets bit 47
		/// and adds 2.
		/// </summary>
		public const long NO_NUM48 = 0x800000000002L;
		
		/// <summary>
		/// This is 0x8000000000000002, which is long.MinValue + 2 once it has been reinterpreted
		/// through NoNumLong.
		/// </summary>
		public const ulong NO_NUM_LONG = 9223372036854775810UL;
		
		/// <summary>
		/// Value indicating there was no data to fill the spot
		/// </summary>
		public const uint BLANK_NUM = 2147483651u;
		
		/// <summary>
		/// Value indicating the number is zero
		/// </summary>
		public const uint ZERO_NUM = 2147483652u;
		
		/// <summary>
		/// Value indicating there was no data from the trading host.
		/// </summary>
		public const int TH_NO_NUM = -2147483639;
		
		/// <summary>
		/// Maximum value the ask/bid range. Can't hold values with the with MSB, because of the for OutputPoint
		/// </summary>
		public const uint MAX_BID_ASK_DELTA = 32767u;
		
		/// <summary>
		/// The class only holds constants, static helpers and nested enums, so the private
		/// constructor stops anyone creating an instance.
		/// </summary>
		private InstEnums()
		{
		}
		
		/// <summary>
		/// Determines if a Bate is valid to be included in a quote book.
		/// </summary>
		/// <param name="bate"> Bate that is being tested.</param>
		/// <param name="tRules"> Forbidden trade rules at the time of the Bate.</param>
		/// <returns> True if the Bate is a valid TRADE, BID, or ASK.</returns>
		public static bool TRuleBate(AspenBate bate, TradeRules tRules)
		{
			// A FILTERED bate is turned away before its code is looked at, so even a filtered
			// TRADE stays out of the quote book.
			if((bate.MyBateExtension & AspenBate.BateExtension.FILTERED) == AspenBate.BateExtension.FILTERED)
			{
				return(false);
			}
			if(bate.MyBateCode == AspenBate.BateCode.TRADE)
				return(true);
			
			// An ASK gets in only when ASKTRD is set. With NO_TRULES (0) no quotes get in, only
			// trades.
			if(bate.MyBateCode == AspenBate.BateCode.ASK && (tRules & TradeRules.ASKTRD) != 0)
				return(true);
			
			if(bate.MyBateCode == AspenBate.BateCode.BID && (tRules & TradeRules.BIDTRD) != 0)
				return(true);
			
			return(false);
		}
		
		/// <summary>
		/// Determines if a Bate is valid to be included in a TNS quote book.
		/// </summary>
		/// <param name="bate"> Bate that is being tested.</param>
		/// <param name="tRules"> Forbidden trade rules at the time of the Bate.</param>
		/// <returns> True if the Bate is a valid TRADE, BID, or ASK.</returns>
		public static bool TNSRuleBate(AspenBate bate, TradeRules tRules)
		{
			// Unlike TRuleBate, FILTERED bates are not turned away here, so a filtered TRADE still
			// counts for TNS.
			if(bate.MyBateCode == AspenBate.BateCode.TRADE)
				return(true);
			
			if(bate.MyBateCode == AspenBate.BateCode.ASK && (tRules & TradeRules.ASKTRD) != 0)
				return(true);
			
			if(bate.MyBateCode == AspenBate.BateCode.BID && (tRules & TradeRules.BIDTRD) != 0)
				return(true);
			
			return(false);
		}
		
		/// <summary>
		/// Determines if an ask quote is allowed to make a high.
		/// </summary>
		/// <param name="tRules"> Forbidden trade rules at the time of the ask quote.</param>
		/// <returns> True if allowed, else false.</returns>
		public static bool AskCanMakeHigh(TradeRules tRules)
		{
			// An empty rule set lets the quote make a high. Otherwise ASKHI or ASKTRD has to be
			// present, and any other bits alone give false.
			if(tRules == TradeRules.NO_TRULES) return(true);
			return ((tRules & (TradeRules.ASKHI|TradeRules.ASKTRD)) != 0);
		}
		
		/// <summary>
		/// Determines if an ask quote is allowed to make a low.
		/// </summary>
		/// <param name="tRules"> Forbidden trade rules at the time of the ask quote. </param>
		/// <returns> True if allowed, else false.</returns>
		public static bool AskCanMakeLow(TradeRules tRules)
		{
			// Same pattern as AskCanMakeHigh: 0 allows it, otherwise ASKLO or ASKTRD is needed.
			if(tRules == TradeRules.NO_TRULES) return(true);
			return ((tRules & (TradeRules.ASKLO|TradeRules.ASKTRD)) != 0);
		}
		
		/// <summary>
		/// Determines if a bid quote is allowed to make a high.
		/// </summary>
		/// <param name="tRules"> Forbidden trade rules at the time of the bid quote. </param>
		/// <returns> True if allowed, else false.</returns>
		public static bool BidCanMakeHigh(TradeRules tRules)
		{
			// 0 allows it, otherwise BIDHI or BIDTRD is needed.
			if(tRules == TradeRules.NO_TRULES) return(true);
			return ((tRules & (TradeRules.BIDHI|TradeRules.BIDTRD)) != 0);
		}

		/// <summary>
		/// Determines if a bid quote is allowed to make a low.
		/// </summary>
		/// <param name="tRules"> Forbidden trade rules at the time of the bid quote.</param>
		/// <returns> True if allowed, else false.</returns>
		public static bool BidCanMakeLow(TradeRules tRules)
		{
			// 0 allows it, otherwise BIDLO or BIDTRD is needed.
			if(tRules == TradeRules.NO_TRULES) return(true);
			return ((tRules & (TradeRules.BIDLO|TradeRules.BIDTRD)) != 0);
		}

		/// <summary>
		/// Indicates the Rithmic messed up.
		/// </summary>
		public static int NoNum
		{
			get
			{
				// unchecked turns 2147483650u into int.MinValue + 2, that is -2147483646.
				return(unchecked((int)NO_NUM));
			}
		}
		
		/// <summary>
		/// Indicates the Rithmic messed up.
		/// </summary>
		public static long NoNumLong
		{
			get
			{
				// Reinterprets 0x8000000000000002 as long.MinValue + 2.
				return(unchecked((long)NO_NUM_LONG));
			}
		}
		
		/// <summary>
		/// Indicates that they transmitted something that we should ignore.
		/// </summary>
		public static int SkipNum
		{
			get
			{
				// unchecked turns 2147483649u into int.MinValue + 1.
				return(unchecked((int)SKIP_NUM));
			}
		}
		
		/// <summary>
		/// Indicates that the Exchange messed up.
		/// </summary>
		public static int MinNum
		{
			get
			{
				return(MIN_NUM);
			}
		}
		
		/// <summary>
		/// Maximum value of the bid/ask range.
		/// </summary>
		public static int MaxBidAskDelta
		{
			get
			{
				// 32767 fits in int, so this cast cannot overflow.
				return((int)MAX_BID_ASK_DELTA);
			}
		}
		
		/// <summary>
		/// Determines if the <ParamRef name="number"/> is not a number.
		/// </summary>
		/// <param name="number">number to check</param>
		/// <returns> Returns true: the number is not a number. Note that this is not the same as saying
		/// that it is -NaN. </returns>
		public static bool IsNotANumber(int number)
		{
			// Any value below MIN_NUM counts, so int.MinValue through -2147483641 all qualify,
			// including NoNum and SkipNum. The int.MaxValue check can never change the result
			// because it already fails the first test.
			return (number < MIN_NUM && number != int.MaxValue);
		}
		
		/// <summary>
		/// Determines if the <ParamRef name="number"/> is not a number.
		/// </summary>
		/// <param name="number">number to check</param>
		/// <returns> Returns true: the number is not a number. Note that this is not the same as saying
		/// that it is -NaN. </returns>
		public static bool IsNotANumber(long number)
		{
			// Everything below MIN_NUM counts, and the NoNumLong marker returns true as well.
			return ((number < MIN_NUM && number != long.MaxValue) || number == NoNumLong);
		}
		
		/// <summary>
		/// Determines if the number is too big to be cast as an integer.
		/// </summary>
		/// <param name="number">number to check.</param>
		/// <returns> Returns true: the number is too big to be an integer.</returns>
		public static bool IntOverflow(long number)
		{
			// Only the upper bound is checked, so values below int.MinValue return false.
			return (number > int.MaxValue);
		}
		
		/// <summary>
		/// In integer, the status of the trading for the product. Troi added a delayed
		/// status in v3.05.
		/// </summary>	
		public enum DerivStatusCode
		{
			/// <summary>
			/// These values are numbered 0 to 25 with no gaps, so inserting a new value would shift
			/// every later code.
			/// </summary>
			CLOSE = 0,
			PRE_OPEN = 1,
			/// <summary>
			/// piggy back on Troi's status.
			/// </summary>
			PRE_MORNING = 2,
			PRE_OPEN_CB = 3,
			/// <summary>
			/// piggy back on Troi's status, a.k.a. CONTINUOUS
			/// </summary>
			MORNING = 4,
			/// <summary>
			/// piggy back on Troi's status. Pursuant to ITCH5.1 spec, 'DAY' will be
			/// the new status replacing MORNING and AFTERNOON from v6.05.
			/// Either Morning or Afternoon status will be set in here automatically
			/// when the 'NEWSTATE' is set to DAY status from the exchange.
			/// </summary>
			DAY = 5,
			TRANSITION1 = 6,
			INTERMISSION = 7,
			PRE_AFTERNOON = 8,
			AFTERNOON = 9,
			PRE_SETTLEMENT = 10,
			TRANSITION2 = 11,
			SETTLEMENT = 12,
			/// <summary>
			/// Piggyback on Troi's status. Pursuant to ITCH5.1 spec, 'OFFHOUR' will be
			/// the new status replacing INTERMISSION2 from v6.05.
			/// </summary>
			INTERMISSION2 = 13,
			// Piggyback on Troi's status
			INTERMISSION3 = 14,
			PRE_NIGHT = 15,
			NIGHT = 16,
			DAYCLOSE = 17,
			TRANSITION3 = 18,
			MARKETCLOSE = 19,
			HALT = 20,
			/// <summary>
			/// Pursuant to ITCH5.1 spec, 'SUSPEND' will be the ControlType of ControlType.TRADING_HALT.
			/// A new scrubber indicator will be added in StatusChangeBits in v6.05.
			/// This specific status is kept here only for backeard compatibility.
			/// </summary>
			SUSPEND = 21,
			/// <summary>
			/// piggypack ON Troi's version
			/// </summary>
			PAUSE = 22,
			CIRCUIT_BREAKER = 23,
			FULLHALT = 24,
			EXPIRED = 25
		}
	   
		/// <summary>
		/// Public for market status codes, inside of by ToUserString.
		/// </summary>
		public enum MarketStatus
		{
			/// <summary>
			/// UNKNOWN has no case in ToUserString, so it is shown as an empty string.
			/// </summary>
			UNKNOWN = 0,
			
			/// <summary>
			/// Ticker has just started.
			/// </summary>
			STARTUP = 1,
			
			/// <summary>
			/// Open before the very first AM open.
			/// </summary>
			PRE_OPEN1 = 2,
			
			/// <summary>
			/// First AM session.
			/// </summary>
			OPEN1 = 3,
			
			/// <summary>
			/// Mid-session. For example, between AM and PM.
			/// </summary>
			INTERMISSION = 4,
			
			/// <summary>
			/// Open before PM open.
			/// </summary>
			PRE_OPEN2 = 5,
			
			/// <summary>
			/// PM session (until close?).
			/// </summary>
			OPEN2 = 6,
			
			/// <summary>
			/// Preclose of institution day.
			/// </summary>
			PRE_CLOSE = 7,
			
			/// <summary>
			/// After close until market officially closes.
			/// </summary>
			OFFHOUR = 8,
			
			/// <summary>
			/// Closed.
			/// </summary>
			CLOSED = 9,
			
			/// <summary>
			/// ToUserString shows CLOSED2 as "Closed".
			/// </summary>
			CLOSED2 = 10,
			
			/// <summary>
			/// ToUserString shows AFTERMARKET as "Closed".
			/// </summary>
			AFTERMARKET = 11,

			/// <summary>
			/// Whole market halt one that ticker can still service.
			/// </summary>
			HALT = 12,
			
			/// <summary>
			/// piggy back on Troi's status
			/// </summary>
			PRE_MORNING = 13,
			
			MORNINGSESSION = 14,
			
			/// <summary>
			/// piggy back on Troi's status
			/// </summary>
			PRE_AFTERNOON  = 15,
			
			AFTERNOONSESSION = 16,
			
			/// <summary>
			/// CME specific
			/// </summary>
			SETTLEMENTSESSION = 17,
			
			/// <summary>
			/// piggyback on Troi's status
			/// Pursuant to ITCH5.1 spec, this status will be obsolete and will be
			/// replaced by 'OFFHOUR'.
			/// </summary>
			INTERMISSION2 = 18,
			
			/// <summary>
			/// piggy back on Troi's status
			/// </summary>
			INTERMISSIOM3 =19,
			PRE_NIGHT = 20,
			NIGHTSESSION = 21,
			
			CIRCUIT_BREAKER = 22,
			
			PRE_TRADE = 23,
			DAYSESSION = 24
		}
		
		/// <summary>
		/// Field Precision format. SCALE_INTEGER through SCALE_8_DECIMALS are used for single
		/// px fields. The rest are primarily price format codes. GovPX uses all flags.
		///
		/// Note: some fields are used with float.NaN as a value. GovPX, and others
		/// manage the status of fields using Math.Max. NaNs are larger than any
		/// numeric value. If you use a NaN as a valid price, that field will never
		/// transition from the NoNum state.
		/// </summary>
		public enum ScaleFactors
		{
			SCALE_INTEGER, //0
			SCALE_1_DECIMAL, //1
			SCALE_2_DECIMAL, //2
			/// <summary>
			/// This is an alias, and SCALE_3_DECIMAL continues from 2 to get 3.
			/// </summary>
			SCALE_TO_CENTS = SCALE_2_DECIMAL, //2
			SCALE_3_DECIMAL, //3
			SCALE_4_DECIMAL,	//4
			SCALE_5_DECIMAL,	//5
			SCALE_6_DECIMAL,	//6
			SCALE_7_DECIMAL,	//7
			SCALE_8_DECIMAL,	//8
			/// <summary>
			/// This alias marks the end of the plain decimal scales, which are 0 to 8.
			/// </summary>
			SCALE_LAST_DECIMAL = SCALE_8_DECIMAL,  // hard code
			SCALE_NR_64THS, //9
			/// <summary>
			/// After this alias the implicit numbering continues from 9, so SCALE_NR_128THS is 10.
			/// </summary>
			SCALE_FIRST_FRACTION = SCALE_NR_64THS,	// hard code
			SCALE_NR_128THS,	//10
			SCALE_NR_256THS, //11
			/// <summary>
			/// SCALE_GOVPIX and SCALE_GOVPX are the same value. SCALE_OPRA_32NDS follows as 13 and
			/// SCALE_BF_HALF_32_PLUS as 14, and 15 is never assigned.
			/// </summary>
			SCALE_GOVPIX = 12,
			SCALE_GOVPX = 12,
			SCALE_OPRA_32NDS, //13
			SCALE_BF_HALF_32_PLUS,	//14
			SCALE_REDUCE_32NDS = 16,
			SCALE_HALFS = 17,
			SCALE_HALVES = 17,
			SCALE_REDUCE_4THS = 18,
			SCALE_REDUCE_8THS = 19,
			SCALE_REDUCE_16THS = 20,
			SCALE_NR_32NDS = 21, //TMX defines as NR, not OPRA
			SCALE_REDUCE_64THS = 22,
			SCALE_REDUCE_128THS = 23,
			SCALE_REDUCE_256THS = 24,
			SCALE_8THS_OF_CENTS = 25,
			SCALE_HALF_64THS = 26,
			SCALE_8TH_32NDS = 27,
			SCALE_PLUS32 = 28, //FOW command 3 or 8 price: Implied Exchange Tranaction Price Indicator
			PLUS32_SCALE = 28, // supporting old and new way
			SCALE_OPRA = 29, //FOW command 5: value 1/32 implied repeating times 3 Expand Implied volatility.
			OPRA_SCALE = 29, // supporting old and new way
			
			// added 1/5/2010, expending TMX command 5
			SCALE_HALF_32NDS = 30, //0.5/32. New! Don't know existing mapping
			SCALE_QUARTER_32NDS = 31, //0.25/32. New! Don't know existing mapping
			
			/// <summary>
			/// SCALE_MAX and MAX_UNITS both equal 32, one above the highest code in use, 31.
			/// </summary>
			SCALE_MAX = 32,
			MAX_UNITS = 32
		}

		/// <summary>
		/// In integer, the status of the trading for an Stock product. Again, for v3.05 this is
		/// logically identical to the DerivStatusCode.
		/// </summary>	
		public enum StockStatusCode
		{
			/// <summary>
			/// These codes run from 0 to 32 with no gaps.
			/// </summary>
			CLOSE = 0,
			/// <summary> IN client precission, price is am Open1 mktstat </summary>
			PRE_OPEN = 1,
			/// <summary> pre 8:30am session</summary>
			PRE_OPEN1 = 2,
			PRE_OPEN_CB = 3,
			/// <summary> freeze for mid-day rollover?</summary>
			FREEZE1 = 4,
			/// <summary> pre-open</summary>
			OPEN = 5,
			/// <summary> primary Open</summary>
			OPEN1 = 6,
			/// <summary> break tween primary and secondary opens</summary>
			INTERMISSION = 7,
			/// <summary> pre 3pm</summary>
			PRE_OPEN2 = 8,
			/// <summary> freeze for day rollover</summary>
			FREEZE2 = 9,
			/// <summary> session roughly equal to 3pm-3:50pm. June 9 the crazy numbers go away</summary>
			OPEN2 = 10,
			PRE_CLOSE = 11,
			FREEZE3 = 12,
			OFF_HOUR = 13,
			MARKETCLOSE = 14,
			HALT = 15,
			SUSPEND = 16,
			/// <summary>
			/// Pursuant to ITCH5.1 spec, the 'PAUSE' control type is 'TRADING_HALT'.
			/// But not yet clearly defined.  We'll leave it here.
			/// </summary>
			PAUSE = 17,
			CIRCUIT_BREAKER = 18,
			FULLHALT = 19,
			EXPIRED = 20,
			NO_MATCHING1 = 21,
			NO_MATCHING2 = 22,
			PRE_DAY = 23,
			DAY = 24,
			INTERMISSION1 = 25,
			INTERMISSION2 = 26,
			PRE_NIGHT = 27,
			NIGHT = 28,
			PRE_CLOSE1 = 29,
			TRANSITION1 = 30,
			TRANSITION2 = 31,
			TRANSITION3 = 32
		}
		
		/// <summary>
		/// Status for trading.
		/// </summary>	
		public enum TradeFlags
		{
			/// <summary>
			/// The implicit values 1 to 8 follow from here. ToTradeFlags casts raw bit positions
			/// directly into this enum, so these numbers must not change.
			/// </summary>
			TRD_NONE = 0,
			/// <summary> not used </summary>
			TRD_UNUSED_1,
			/// <summary> not used </summary>
			TRD_UNUSED_2,
			/// <summary> not used </summary>
			TRD_CAUTION,
			/// <summary> not used </summary>
			TRD_NOTICE_PENDING,
			/// <summary> not used </summary>
			TRD_NONCOMPLIANCE,
			/// <summary> not used </summary>
			TRD_NOTICE_RECEIVED,
			/// <summary> not used </summary>
			TRD_STABILIZATION,
			/// <summary> not used </summary>
			TRD_RESUME,
			/// <summary>
			/// From here on the values are explicit, with 9 to 15 as the status flags.
			/// </summary>
			TRD_HALT = 9, //11th bit
			TRD_SUSPEND = 10, //12th bit
			TRD_CIRCUIT_BREAKER = 11, //13th bit
			TRD_PAUSE = 12, //14th bit
			TRD_FULLHALT = 13, //15th bit
			TRD_EXPIRED = 14, //16th bit
			TRD_DELISTED = 15, //17th bit
			/// <summary>
			/// ToTradeFlags maps payload bit i to value 16 + i, so bits 0 to 7 give 16 to 23.
			/// </summary>
			TRD_SN_CAUTION_BUSINESS = 16, //special notice flags, a.k.a domestic stock trading halt flags, finally 2010 9/27
			TRD_SN_CAUTION_STATEMENT = 17,
			TRD_SN_CAUTION_FREEFLOAT = 18,
			TRD_SN_CAUTION_NONCOMPLIANCE = 19,
			TRD_SN_NONCOMPLIANCE = 20,
			TRD_SN_NOTICE_PENDING = 21,
			TRD_SN_NOTICE_RECEIVED = 22,
			TRD_SN_STABILIZATION = 23,
			TRD_SN_UNUSED_1 = 24,
			TRD_SN_UNUSED_2 = 25,
			TRD_SN_UNUSED_3 = 26,
			/// <summary>
			/// In the new-build path the highest value ToTradeFlags can produce is 23, from bit 7.
			/// </summary>
			TRD_SN_LAST = 27
		}
		
		/// <summary>
		/// Trade rule codes for quotes. "NOT" rules indicate the quote would
		/// TIGHTEN the bid/ask, so it is not allowed to change the bid/ask intra-session.
		/// The "TRD XBA" rule occurs when a reported trade actually tightens the
		/// bid/ask intra-session. Thus, we copy the trade onto the quote, which represent
		/// the new locked bid/ask.
		///
		/// The actual names of the size field (bits 7 and 6) trade rules are:
		/// <para> All NSDQ quotes have the BIDNOTLAST and ASKNOTLAST IntegerBits set. </para>
		/// <para>All Tmx quotes have the PRCXBA and TRDXBA IntegerBits set. </para>
		/// <para>All CME quotes have the HLXBA, PRCXBA, and TRDXBA IntegerBits set. </para>
		/// <para>All ISET quotes for equities trading on NYSE or ARCA have the PRCXBA IntegerBits. </para>
		/// <para>AMEX, PACE has the TRDXBA and PRCXBA bits set. </para>
		/// </summary>
		[Flags]
		public enum TradeRules
		{
			/// <summary>Indicates no trade rules apply.</summary>
			NO_TRULES = 0,
			/// <summary> Cannot make new high </summary>
			BIDHI = 0x1,
			/// <summary> Cannot make new low </summary>
			BIDLO = 0x2,
			/// <summary> Cannot make new low </summary>
			ASKLO = 0x4,
			/// <summary> Extension of hi/lo rule </summary>
			BIDTRD = 0x8,
			/// <summary> Cannot tighten B/A spread </summary>
			TRDXBA = 0x10,
			/// <summary> Cannot tighten B/A spread </summary>
			PRCXBA = 0x20,
			/// <summary> Actual trade equals bid/ask middle </summary>
			MIDTRD = 0x40,
			/// <summary> Total HiLo xBA </summary>
			HLXBA = 0x80,
			
			/// <summary> Cannot make new high </summary>
			ASKHI = 0x100,
			/// <summary>First 3 bits of size bit array </summary>
			ASKTRD = 0x200,
			/// <summary>BID/ASK pri can't cross last trade price. </summary>
			PRCOHL = 0x400,
			/// <summary>Bid/ask range compliance with a (name
			/// TBD) percentage of the day high/low range. </summary>
			HLRANGE = 0x800,
			
			//////////////////////////////////////////////////////////////////
			// NSDQ trade rules equivalents
			
			/// <summary>Identical to PRCOHL rule.</summary>
			ASKNOTLAST = 0x400,
			/// <summary>Identical to HLRANGE rule.</summary>
			BIDNOTLAST = 0x800,
			
			/// <summary>See EQS5750[25] and EQS7750.</summary>
			XCHG_TRULE = 0xFFFF,
			/// <summary>TRULE except bit 0x1000.</summary>
			BCAST_TRULE  = XCHG_TRULE & ~0x1000
		}
	}
}
