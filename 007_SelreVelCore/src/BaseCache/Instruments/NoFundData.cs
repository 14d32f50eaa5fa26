/*
 * Stands in as the fundamental data of an instrument that has none. It holds only a symbol and an
 * inum, and every other property and indexed accessor returns a fixed placeholder. Most numbers
 * return 0, strings return an empty string and dates return DateTime.MinValue. Beta, the price
 * highs and lows, YearEndClose and CashFlow instead return InstrumentData.NoNum, and three long
 * fields return InstrumentData.NoNumLong. A caller can tell a missing value from a real zero only
 * on those marked fields.
 */
using System;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
namespace SelreVel.Core.BaseCache.Instruments
{

	internal class NoFundData:FundamentalData 
	{
		private string symbol;
		/// <summary>
		/// Stays 0 until SetInum assigns a value, because the constructor sets it to 0 as well.
		/// </summary>
		private int inum = 0;
		
		/// <summary>
		/// The symbol is stored exactly as given, null included, and Symbol returns it unchanged.
		/// </summary>
		internal NoFundData(string symbol)
		{
			this.symbol = symbol;
			inum = 0;
		}

		public override string Symbol
		{
			get{
				return symbol;
			}
		}
		public override int Inum 
		{
			get{ 
				return inum;
			}
		}
		/// <summary>
		/// The only mutator in the class. Any int, including 0 or a negative number, is stored
		/// without a check, and Inum returns it as it is.
		/// </summary>
		internal void SetInum(int inum) 
		{
			this.inum = inum;
		}
		public override int Type
		{
			// Type and Exchange report 0, the same value as most of the numeric fields that
			// follow.
			get{ return 0;}
		}
		public override int Exchange
		{
			get{ return 0;}
		}
		public override DateTime UpdateTime
		{
			get{ return DateTime.MinValue;}
		}
		public override string OpSymbol
		{
			get{ return "";}
		}
		public override string UnderlyingByIssuer
		{
			get{ return "";}
		}
		public override string Leap1
		{
			get{ return "";}
		}
		public override string Leap2
		{
			get{ return "";}
		}
		public override string Leap3
		{
			get{ return "";}
		}
		public override string Leap4
		{
			get{ return "";}
		}
		public override string Rank
		{
			get{ return "";}
		}
		public override int Group
		{
			get{ return 0;}
		}
		public override float FiveYearGrowth
		{
			get{ return 0;}
		}
		public override int PercentHeld
		{
			get{ return 0;}
		}
		public override int SharesOut
		{
			get{ return 0;}
		}
		public override int Preferred
		{
			get{ return 0;}
		}
		public override int TreasuryShares
		{
			get{ return 0;}
		}
		public override int SharesShort
		{
			get{ return 0;}
		}
		/// <summary>
		/// Beta returns the NoNum marker rather than 0, so a missing beta stays distinct from a
		/// beta of zero.
		/// </summary>
		public override int Beta
		{
			get{ return InstrumentData.NoNum;}
		}
		public override float ProfitMargin
		{
			get{ return 0;}
		}
		public override int AverageDailyVolume
		{
			get{ return 0;}
		}
		/// <summary>
		/// From Hi52 through YearEndClose the price extremes return NoNum, while their paired dates
		/// return DateTime.MinValue.
		/// </summary>
		public override int Hi52
		{
			get{ return InstrumentData.NoNum;}
		}
		public override DateTime Hi52Date
		{
			get{ return DateTime.MinValue;}
		}
		public override int Lo52
		{
			get{ return InstrumentData.NoNum;}
		}
		public override DateTime Lo52Date
		{
			get{ return DateTime.MinValue;}
		}
		public override int CalendarYearHi
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int CalendarYearLo
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int LifeTimeHi
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int LifeTimeLo
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int YearEndClose
		{
			get{ return InstrumentData.NoNum;}
		}
		/// <summary>
		/// An empty string rather than null, so callers can use the result without a null check.
		/// </summary>
		public override string WebAddress
		{
			get{ return "";}
		}
		public override DateTime CalendarYearHiDate
		{
			get{ return DateTime.MinValue;}
		}
		public override DateTime CalendarYearLoDate
		{
			get{ return DateTime.MinValue;}
		}
		/// <summary>
		/// The contract high and low follow the same NoNum rule as the other extremes, and
		/// ConHiDate and ConLoDate give DateTime.MinValue.
		/// </summary>
		public override int ContractHi
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int ContractLo
		{
			get{ return InstrumentData.NoNum;}
		}
		public override DateTime ConHiDate
		{
			get{ return DateTime.MinValue;}
		}
		public override DateTime ConLoDate
		{
			get{ return DateTime.MinValue;}
		}
		public override int SIC
		{
			get{ return 0;}
		}
		public override string SPindx
		{
			get{ return "";}
		}
		public override int DivYield
		{
			get{ return 0;}
		}
		public override int DivPerYear
		{
			get{ return 0;}
		}
		public override float ExDiv
		{
			get{ return 0;}
		}
		public override DateTime ExDivDate
		{
			get{ return DateTime.MinValue;}
		}
		public override int DivRefYear
		{
			get{ return 0;}
		}
		/// <summary>
		/// The indexed accessors ignore i, so any index, even a negative or very large one, gives
		/// 0. The date variants give DateTime.MinValue instead.
		/// </summary>
		protected override int Div(int i)
		{
			return 0;
		}
		protected override DateTime DivDate(int i)
		{
			return DateTime.MinValue;
		}
		protected override float DivYear(int i)
		{
			return 0;
		}
		public override DateTime DivRecDate
		{
			get{ return DateTime.MinValue;}
		}
		public override DateTime EarnRefYear
		{
			get{ return DateTime.MinValue;}
		}
		public override string YearEnd
		{
			get{ return "";}
		}
		public override DateTime EarnReportDate
		{
			get{ return DateTime.MinValue;}
		}
		public override float CurAssets
		{
			get{ return 0;}
		}
		public override float CurLiab
		{
			get{ return 0;}
		}
		public override float LongTermDebt
		{
			get{ return 0;}
		}
		public override float TotalDebt
		{
			get{ return 0;}
		}
		protected override float Revenues(int i)
		{
			return 0;
		}
		protected override float NetIncome(int i)
		{
			return 0;
		}
		public override int FreeFloat
		{
			get{ return 0;}
		}
		public override int PERatio
		{
			get{ return 0;}
		}
		public override int MarketCapital
		{
			get{ return 0;}
		}
		public override int Sales
		{
			get{ return 0;}
		}
		/// <summary>
		/// CashFlow returns NoNum, unlike the Sales, earnings and debt figures around it, which all
		/// return 0.
		/// </summary>
		public override int CashFlow
		{
			get{ return InstrumentData.NoNum;}
		}
		public override int CurEarn
		{
			get{ return 0;}
		}
		public override int DilEarn
		{
			get{ return 0;}
		}
		public override float Last12
		{
			get{ return 0;}
		}
		public override float Eps3yg
		{
			get{ return 0;}
		}
		public override float Eps5yg
		{
			get{ return 0;}
		}
		public override int NextEarn
		{
			get{ return 0;}
		}
		public override float PriorEarn
		{
			get{ return 0;}
		}
		public override DateTime PriorDate
		{
			get{ return DateTime.MinValue;}
		}
		protected override float EarnYear(int i)
		{
			return 0;
		}
		protected override float Equity(int i)
		{
			return 0;
		}
		public override int BookValPS
		{
			get{ return 0;}
		}
		public override float ADRratio
		{
			get{ return 0;}
		}
		protected override float Split(int i)
		{
			return 0;
		}
		protected override DateTime SplitDate(int i)
		{
			 return DateTime.MinValue;
		}
		public override string IntEarnComm
		{
			get{ return "";}
		}
		public override string IntEarnPeriod
		{
			get{ return "";}
		}
		public override string EarnComm
		{
			get{ return "";}
		}
		public override string FinComm
		{
			get{ return "";}
		}
		public override string CredRating
		{
			get{ return "";}
		}
		public override string CRatOrg
		{
			get{ return "";}
		}
		public override string GroupDesc
		{
			get{ return "";}
		}
		public override string Gen1
		{
			get{ return "";}
		}
		public override string Gen2
		{
			get{ return "";}
		}
		public override string BusDesc
		{
			get{ return "";}
		}
		public override int Ceiling
		{
			get{ return 0;}
		}
		public override int Floor
		{
			get{ return 0;}
		}
		public override int PrevMonth
		{
			get{ return 0;}
		}
		public override int PrevWeek
		{
			get{ return 0;}
		}
		public override int PrevYear
		{
			get{ return 0;}
		}
		public override int Prev3Months
		{
			get{ return 0;}
		}
		public override int PrevAVGVol5D
		{
			get{ return 0;}
		}
		public override int PrevOI
		{
			get{ return 0;}
		}
		public override int AVGVol5D
		{
			get{ return 0;}
		}
		/// <summary>
		/// PrevAVGVal5D is a long but returns plain 0, not NoNumLong.
		/// </summary>
		public override long PrevAVGVal5D
		{
			get{ return 0;}
		}
		/// <summary>
		/// The three Actual* fields return the long marker NoNumLong, which keeps them apart from
		/// the zero-valued long just above.
		/// </summary>
		public override long ActualLShare
		{
			get{ return InstrumentData.NoNumLong;}
		}
		public override long ActualSumVol4D
		{
			get{ return InstrumentData.NoNumLong;}
		}
		public override long ActualPrevAVGVol5D
		{
			get{ return InstrumentData.NoNumLong;}
		}
		/// <summary>
		/// The ratio and turnover figures down to TATurnover all return 0, so for these a missing
		/// value cannot be told from zero.
		/// </summary>
		public override int DERatio
		{
			get{ return 0;}
		}
		public override int RoE
		{
			get{ return 0;}
		}
		public override int RoA
		{
			get{ return 0;}
		}
		public override int NetPMargin
		{
			get{ return 0;}
		}
		public override int FATurnover
		{
			get{ return 0;}
		}
		public override int TATurnover
		{
			get{ return 0;}
		}
	}
}
