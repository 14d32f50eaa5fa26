using System;
using System.Text;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.Instruments {

	/// <summary>
	/// The FundamentalData object holds the fundamental data of an instrument.
	/// </summary>
	abstract class FundamentalData {
		/// <summary>
		/// Constructor - defines that this class can only be derived
		/// </summary>
		protected FundamentalData () { }

		/// <summary>
		/// The logger is keyed to FundamentalData itself, not to the derived type, because
		/// DeclaringType is resolved in this class's static initializer.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);
		/// <summary>
		/// This sets the number of history slots behind each numbered accessor family (Div,
		/// DivDate, DivYear, Revenues, NetIncome, EarnYear, Equity, Split, SplitDate). The indexed
		/// methods are called with 0 to HistoryDepth - 1.
		/// </summary>
		internal const int HistoryDepth = 5;

		// int -> Symbol
		public abstract string Symbol { get; }
		// int -> Inum
		public abstract int Inum { get; }
		// int -> Type
		public abstract int Type { get; }
		// int -> Exchange
		public abstract int Exchange { get; }
		// TIME -> UpdateTime
		public abstract System.DateTime UpdateTime { get; }
		// STR(6) -> OpSymbol
		public abstract string OpSymbol { get; }
		// STR(6) -> UndeByIssuer
		public abstract string UnderlyingByIssuer { get; }
		#region LeaP Data
		// STR(6) -> Leap1
		public abstract string Leap1 { get; }
		// STR(6) -> Leap2
		public abstract string Leap2 { get; }
		// STR(6) -> Leap3
		public abstract string Leap3 { get; }
		// STR(6) -> Leap4
		public abstract string Leap4 { get; }
		// STR(7) -> Rank
		public abstract string Rank { get; }
		// INT -> Group
		public abstract int Group { get; }
		// FLNUM -> FiveYearGrowth
		public abstract float FiveYearGrowth { get; }
		// INT -> PercentHeld
		public abstract int PercentHeld { get; }
		// INT -> SharesOut
		public abstract int SharesOut { get; }
		// INT -> Preferred
		public abstract int Preferred { get; }
		// INT -> TreasuryShares
		public abstract int TreasuryShares { get; }
		// INT -> SharesShort
		public abstract int SharesShort { get; }
		// INT -> Beta
		public abstract int Beta { get; }
		// FL.NUM -> ProfitMargin
		public abstract float ProfitMargin { get; }
		// INT -> AverageDailyVolume
		public abstract int AverageDailyVolume { get; }
		// INT -> Hi52
		public abstract int Hi52 { get; }
		// DATE -> Hi52Date
		public abstract System.DateTime Hi52Date { get; }
		// INT -> Lo52
		public abstract int Lo52 { get; }
		// DATE -> Lo52Date
		public abstract System.DateTime Lo52Date { get; }
		// INT -> CalendarYearHi
		public abstract int CalendarYearHi { get; }
		// INT -> CalendarYearLo
		public abstract int CalendarYearLo { get; }
		// INT -> LifeTimeHi
		public abstract int LifeTimeHi { get; }
		// INT -> LifeTimeLo
		public abstract int LifeTimeLo { get; }
		// INT -> YearEndClose
		public abstract int YearEndClose { get; }
		// STR(30) -> WebAddress
		public abstract string WebAddress { get; }
		// DATE -> CalendarYearHiDate
		public abstract System.DateTime CalendarYearHiDate { get; }
		// DATE -> CalendarYearLoDate
		public abstract System.DateTime CalendarYearLoDate { get; }
		// INT -> ContractHi
		public abstract int ContractHi { get; }
		// INT -> ContractLo
		public abstract int ContractLo { get; }
		// DATE->ConHiDate 
		public abstract System.DateTime ConHiDate { get; }
		// DATE->ConLoDate 
		public abstract System.DateTime ConLoDate { get; }
		// INT -> SIC
		public abstract int SIC { get; }
		// STR(3) -> SPindx
		public abstract string SPindx { get; }
		// INT -> DivYield
		public abstract int DivYield { get; }
		// INT -> DivPerYear
		public abstract int DivPerYear { get; }
		// FLNUM -> ExDiv
		public abstract float ExDiv { get; }
		// DATE -> ExDivDate
		public abstract System.DateTime ExDivDate { get; }
		// INT -> DivRefYear
		public abstract int DivRefYear { get; }
		// INT -> Div_1, Div_2, Div_3, Div_4, Div_5
		protected abstract int Div (int i);

		/// <summary>
		/// The public names are 1-based while the protected index is 0-based, so Div1 reads slot 0
		/// and Div5 reads slot 4. Implementations of Div must accept every index from 0 to 4.
		/// </summary>
		public int Div1 { get { return Div (0); } }
		public int Div2 { get { return Div (1); } }
		public int Div3 { get { return Div (2); } }
		public int Div4 { get { return Div (3); } }
		public int Div5 { get { return Div (4); } }
		// DATE -> DivDate_1, DivDate_2, DivDate_3, DivDate_4, DivDate_5
		protected abstract System.DateTime DivDate (int i);
		/// <summary>
		/// This follows the same numbering as Div: DivDate1 reads slot 0 and DivDate5 reads slot 4.
		/// The date at a given number is read from the same slot as the dividend with that number.
		/// </summary>
		public System.DateTime DivDate1 { get { return DivDate (0); } }
		public System.DateTime DivDate2 { get { return DivDate (1); } }
		public System.DateTime DivDate3 { get { return DivDate (2); } }
		public System.DateTime DivDate4 { get { return DivDate (3); } }
		public System.DateTime DivDate5 { get { return DivDate (4); } }
		// FLNUM -> DivYear_1, DivYear_2, DivYear_3, DivYear_4, DivYear_5
		protected abstract float DivYear (int i);
		/// <summary>
		/// DivYear1 to DivYear5 map to slots 0 to 4, the same as the other dividend arrays.
		/// </summary>
		public float DivYear1 { get { return DivYear (0); } }
		public float DivYear2 { get { return DivYear (1); } }
		public float DivYear3 { get { return DivYear (2); } }
		public float DivYear4 { get { return DivYear (3); } }
		public float DivYear5 { get { return DivYear (4); } }
		// DATE -> DivRecDate
		public abstract System.DateTime DivRecDate { get; }
		// DATE -> EarnRefYear
		public abstract System.DateTime EarnRefYear { get; }
		// STR(3) -> YearEnd
		public abstract string YearEnd { get; }
		// DATE -> EarnReportDate
		public abstract System.DateTime EarnReportDate { get; }
		// FLNUM -> CurAssets  -- Current Assets
		public abstract float CurAssets { get; }
		// FLNUM -> CurLiab  -- Current Liabilities
		public abstract float CurLiab { get; }
		// FLNUM -> LongTermDebt
		public abstract float LongTermDebt { get; }
		// FLNUM -> TotalDebt  -- Total Liabilities
		public abstract float TotalDebt { get; }
		// FLNUM -> Revenues_1, Revenues_2, Revenues_3, Revenues_4, Revenues_5
		protected abstract float Revenues (int i);
		/// <summary>
		/// Revenues1 to Revenues5 read slots 0 to 4. Implementations must cover all five slots,
		/// because ToFullString reads every one of them.
		/// </summary>
		public float Revenues1 { get { return Revenues (0); } }
		public float Revenues2 { get { return Revenues (1); } }
		public float Revenues3 { get { return Revenues (2); } }
		public float Revenues4 { get { return Revenues (3); } }
		public float Revenues5 { get { return Revenues (4); } }
		// FLNUM -> NetIncome_1, NetIncome_2, NetIncome_3, NetIncome_4, NetIncome_5
		protected abstract float NetIncome (int i);
		/// <summary>
		/// NetIncome1 to NetIncome5 read slots 0 to 4, the same numbering as Revenues.
		/// </summary>
		public float NetIncome1 { get { return NetIncome (0); } }
		public float NetIncome2 { get { return NetIncome (1); } }
		public float NetIncome3 { get { return NetIncome (2); } }
		public float NetIncome4 { get { return NetIncome (3); } }
		public float NetIncome5 { get { return NetIncome (4); } }
		// INT -> FreeFloat
		public abstract int FreeFloat { get; }
		// INT -> PERatio
		public abstract int PERatio { get; }
		// INT -> MarketCapital
		public abstract int MarketCapital { get; }
		// INT -> Sales
		public abstract int Sales { get; }
		// INT -> CashFlow
		public abstract int CashFlow { get; }
		// INT -> CurEarn
		public abstract int CurEarn { get; }
		// INT -> DilEarn
		public abstract int DilEarn { get; }
		// FLNUM -> Last12
		public abstract float Last12 { get; }
		// FLNUM -> Eps3yg
		public abstract float Eps3yg { get; }
		// FLNUM -> Eps5yg
		public abstract float Eps5yg { get; }
		// INT -> NextEarn
		public abstract int NextEarn { get; }
		// FLNUM -> PriorEarn
		public abstract float PriorEarn { get; }
		// DATE -> PriorDate
		public abstract System.DateTime PriorDate { get; }
		// FLNUM -> EarnYear_1, EarnYear_2, EarnYear_3, EarnYear_4, EarnYear_5
		protected abstract float EarnYear (int i);
		/// <summary>
		/// EarnYear1 to EarnYear5 read slots 0 to 4, and ToFullString reads all five.
		/// </summary>
		public float EarnYear1 { get { return EarnYear (0); } }
		public float EarnYear2 { get { return EarnYear (1); } }
		public float EarnYear3 { get { return EarnYear (2); } }
		public float EarnYear4 { get { return EarnYear (3); } }
		public float EarnYear5 { get { return EarnYear (4); } }
		// FLNUM -> Equity_1, Equity_2, Equity_3, Equity_4, Equity_5
		protected abstract float Equity (int i);
		/// <summary>
		/// Equity1 to Equity5 read slots 0 to 4, the same numbering as the other yearly arrays.
		/// </summary>
		public float Equity1 { get { return Equity (0); } }
		public float Equity2 { get { return Equity (1); } }
		public float Equity3 { get { return Equity (2); } }
		public float Equity4 { get { return Equity (3); } }
		public float Equity5 { get { return Equity (4); } }
		// INT -> BookValPS
		public abstract int BookValPS { get; }
		// FLNUM -> ADRratio
		public abstract float ADRratio { get; }
		// FLNUM -> Split_1, Split_2, Split_3, Split_4, Split_5
		protected abstract float Split (int i);
		/// <summary>
		/// Split1 to Split5 read slots 0 to 4. Each one pairs with the SplitDate that has the same
		/// number.
		/// </summary>
		public float Split1 { get { return Split (0); } }
		public float Split2 { get { return Split (1); } }
		public float Split3 { get { return Split (2); } }
		public float Split4 { get { return Split (3); } }
		public float Split5 { get { return Split (4); } }
		// DATE -> SplitDate_1, SplitDate_2, SplitDate_3, SplitDate_4, SplitDate_5
		protected abstract System.DateTime SplitDate (int i);
		/// <summary>
		/// SplitDate1 to SplitDate5 read slots 0 to 4, matching Split by position.
		/// </summary>
		public System.DateTime SplitDate1 { get { return SplitDate (0); } }
		public System.DateTime SplitDate2 { get { return SplitDate (1); } }
		public System.DateTime SplitDate3 { get { return SplitDate (2); } }
		public System.DateTime SplitDate4 { get { return SplitDate (3); } }
		public System.DateTime SplitDate5 { get { return SplitDate (4); } }
		// STR(1) -> IntEarnComm
		public abstract string IntEarnComm { get; }
		// STR(11) -> IntEarnPeriod
		public abstract string IntEarnPeriod { get; }
		// STR(1) -> EarnComm
		public abstract string EarnComm { get; }
		// STR(1) -> FinComm
		public abstract string FinComm { get; }
		// STR(4) -> CredRating
		public abstract string CredRating { get; }
		// STR(3) -> CRatOrg
		public abstract string CRatOrg { get; }
		// STR(150) -> GroupDesc
		public abstract string GroupDesc { get; }
		// STR(254) -> Gen_1
		public abstract string Gen1 { get; }
		// STR(254) -> Gen_2
		public abstract string Gen2 { get; }
		// STR(254) -> BusDesc
		public abstract string BusDesc { get; }
		#endregion
		#region Indicator Extention Data
		// INT -> Ceiling
		public abstract int Ceiling { get; }
		// INT -> Floor
		public abstract int Floor { get; }
		// INT -> PrevMonth
		public abstract int PrevMonth { get; }
		// INT -> PrevWeek
		public abstract int PrevWeek { get; }
		// INT -> PrevYear
		public abstract int PrevYear { get; }
		// INT -> Prev3Months
		public abstract int Prev3Months { get; }
		// INT -> PrevAVGVol5D
		public abstract int PrevAVGVol5D { get; }
		// INT -> PrevOI 
		public abstract int PrevOI { get; }
		// INT -> AVGVol5D
		public abstract int AVGVol5D { get; }
		// MONEY -> PrevAVGVal5D
		public abstract long PrevAVGVal5D { get; }
		// ULONG -> ActualLShare
		public abstract long ActualLShare { get; }
		// ULONG -> ActualSumVol4D
		public abstract long ActualSumVol4D { get; }
		// ULONG -> ActualPrevAVGVol5D
		public abstract long ActualPrevAVGVol5D { get; }
		// INT -> DERatio
		public abstract int DERatio { get; }
		// INT -> RoE
		public abstract int RoE { get; }
		// INT -> RoA
		public abstract int RoA { get; }
		// INT -> NetPMargin
		public abstract int NetPMargin { get; }
		// INT -> FATurnover
		public abstract int FATurnover { get; }
		// INT -> TATurnover
		public abstract int TATurnover { get; }
		#endregion
		#region ToString Method

		public override string ToString () {
			// This reads only Symbol and Inum, so the cheap form stays short. Use ToFullString
			// when every field is wanted.
			return "FundamentalData Symbol " + Symbol + " Server Inum " + Inum;
		}

		#region ToFullString (Debug)

		/// <summary>
		/// Returns a string with the values of the fields.  This is mainly for debugging purposes.
		/// </summary>
		public string ToFullString {
			// Each getter below is read once, in this fixed order, and a new StringBuilder is
			// built on every access to the property. DateTime and float values are formatted with
			// the current culture, so the text can differ between machines. OpSymbol,
			// UnderlyingByIssuer, FreeFloat and the indicator extension members are not part of
			// this dump.
			get {
				StringBuilder s = new StringBuilder ();
				// GetCurrentMethod here returns the getter of ToFullString, whose declaring type
				// is FundamentalData. The prefix is therefore always "FundamentalData", even when
				// the object is a derived type.
				s.Append (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType.Name);
				s.Append (", Symbol:" + Symbol);
				s.Append (", Inum:" + Inum.ToString ());
				s.Append (", Type:" + Type.ToString ());
				s.Append (", Exchange:" + Exchange.ToString ());
				s.Append (", UpdateTime:" + UpdateTime.ToString ());
				s.Append (", Leap1:" + Leap1);
				s.Append (", Leap2:" + Leap2);
				s.Append (", Leap3:" + Leap3);
				s.Append (", Leap4:" + Leap4);
				s.Append (", Rank:" + Rank);
				s.Append (", Group:" + Group.ToString ());
				s.Append (", FiveYearGrowth:" + FiveYearGrowth.ToString ());
				s.Append (", PercentHeld:" + PercentHeld.ToString ());
				s.Append (", SharesOut:" + SharesOut.ToString ());
				s.Append (", Preferred:" + Preferred.ToString ());
				s.Append (", TreasuryShares:" + TreasuryShares.ToString ());
				s.Append (", SharesShort:" + SharesShort.ToString ());
				s.Append (", Beta:" + Beta.ToString ());
				s.Append (", ProfitMargin:" + ProfitMargin.ToString ());
				s.Append (", AverageDailyVolume:" + AverageDailyVolume.ToString ());
				s.Append (", Hi52:" + Hi52.ToString ());
				s.Append (", Hi52Date:" + Hi52Date.ToString ());
				s.Append (", Lo52:" + Lo52.ToString ());
				s.Append (", Lo52Date:" + Lo52Date.ToString ());
				s.Append (", CalendarYearHi:" + CalendarYearHi.ToString ());
				s.Append (", CalendarYearLo:" + CalendarYearLo.ToString ());
				s.Append (", LifeTimeHi:" + LifeTimeHi.ToString ());
				s.Append (", LifeTimeLo:" + LifeTimeLo.ToString ());
				s.Append (", YearEndClose:" + YearEndClose.ToString ());
				s.Append (", WebAddress:" + WebAddress);
				s.Append (", CalendarYearHiDate:" + CalendarYearHiDate.ToString ());
				s.Append (", CalendarYearLoDate:" + CalendarYearLoDate.ToString ());
				s.Append (", ContractHi:" + ContractHi.ToString ());
				s.Append (", ContractLo:" + ContractLo.ToString ());
				s.Append (", ConHiDate:" + ConHiDate.ToString ());
				s.Append (", ConLoDate:" + ConLoDate.ToString ());
				s.Append (", SIC:" + SIC.ToString ());
				s.Append (", SPindx:" + SPindx);
				s.Append (", DivYield:" + DivYield.ToString ());
				s.Append (", DivPerYear:" + DivPerYear.ToString ());
				s.Append (", ExDiv:" + ExDiv.ToString ());
				s.Append (", ExDivDate:" + ExDivDate.ToString ());
				s.Append (", DivRefYear:" + DivRefYear.ToString ());
				s.Append (", Div1:" + Div1.ToString ());
				s.Append (", Div2:" + Div2.ToString ());
				s.Append (", Div3:" + Div3.ToString ());
				s.Append (", Div4:" + Div4.ToString ());
				s.Append (", Div5:" + Div5.ToString ());
				s.Append (", DivDate1:" + DivDate1.ToString ());
				s.Append (", DivDate2:" + DivDate2.ToString ());
				s.Append (", DivDate3:" + DivDate3.ToString ());
				s.Append (", DivDate4:" + DivDate4.ToString ());
				s.Append (", DivDate5:" + DivDate5.ToString ());
				s.Append (", DivYear1:" + DivYear1.ToString ());
				s.Append (", DivYear2:" + DivYear2.ToString ());
				s.Append (", DivYear3:" + DivYear3.ToString ());
				s.Append (", DivYear4:" + DivYear4.ToString ());
				s.Append (", DivYear5:" + DivYear5.ToString ());
				s.Append (", DivRecDate:" + DivRecDate.ToString ());
				s.Append (", EarnRefYear:" + EarnRefYear.ToString ());
				s.Append (", YearEnd:" + YearEnd);
				s.Append (", EarnReportDate:" + EarnReportDate.ToString ());
				s.Append (", CurAssets:" + CurAssets.ToString ());
				s.Append (", CurLiab:" + CurLiab.ToString ());
				s.Append (", LongTermDebt:" + LongTermDebt.ToString ());
				s.Append (", TotalDebt:" + TotalDebt.ToString ());
				s.Append (", Revenues1:" + Revenues1.ToString ());
				s.Append (", Revenues2:" + Revenues2.ToString ());
				s.Append (", Revenues3:" + Revenues3.ToString ());
				s.Append (", Revenues4:" + Revenues4.ToString ());
				s.Append (", Revenues5:" + Revenues5.ToString ());
				s.Append (", NetIncome1:" + NetIncome1.ToString ());
				s.Append (", NetIncome2:" + NetIncome2.ToString ());
				s.Append (", NetIncome3:" + NetIncome3.ToString ());
				s.Append (", NetIncome4:" + NetIncome4.ToString ());
				s.Append (", NetIncome5:" + NetIncome5.ToString ());
				s.Append (", PERatio:" + PERatio.ToString ());
				s.Append (", MarketCapital:" + MarketCapital.ToString ());
				s.Append (", Sales:" + Sales.ToString ());
				s.Append (", CashFlow:" + CashFlow.ToString ());
				s.Append (", CurEarn:" + CurEarn.ToString ());
				s.Append (", DilEarn:" + DilEarn.ToString ());
				s.Append (", Last12:" + Last12.ToString ());
				s.Append (", Eps3yg:" + Eps3yg.ToString ());
				s.Append (", Eps5yg:" + Eps5yg.ToString ());
				s.Append (", NextEarn:" + NextEarn.ToString ());
				s.Append (", PriorEarn:" + PriorEarn.ToString ());
				s.Append (", PriorDate:" + PriorDate.ToString ());
				s.Append (", EarnYear1:" + EarnYear1.ToString ());
				s.Append (", EarnYear2:" + EarnYear2.ToString ());
				s.Append (", EarnYear3:" + EarnYear3.ToString ());
				s.Append (", EarnYear4:" + EarnYear4.ToString ());
				s.Append (", EarnYear5:" + EarnYear5.ToString ());
				s.Append (", Equity1:" + Equity1.ToString ());
				s.Append (", Equity2:" + Equity2.ToString ());
				s.Append (", Equity3:" + Equity3.ToString ());
				s.Append (", Equity4:" + Equity4.ToString ());
				s.Append (", Equity5:" + Equity5.ToString ());
				s.Append (", BookValPS:" + BookValPS.ToString ());
				s.Append (", ADRratio:" + ADRratio.ToString ());
				s.Append (", Split1:" + Split1.ToString ());
				s.Append (", Split2:" + Split2.ToString ());
				s.Append (", Split3:" + Split3.ToString ());
				s.Append (", Split4:" + Split4.ToString ());
				s.Append (", Split5:" + Split5.ToString ());
				s.Append (", SplitDate1:" + SplitDate1.ToString ());
				s.Append (", SplitDate2:" + SplitDate2.ToString ());
				s.Append (", SplitDate3:" + SplitDate3.ToString ());
				s.Append (", SplitDate4:" + SplitDate4.ToString ());
				s.Append (", SplitDate5:" + SplitDate5.ToString ());
				s.Append (", IntEarnComm:" + IntEarnComm);
				s.Append (", IntEarnPeriod:" + IntEarnPeriod);
				s.Append (", EarnComm:" + EarnComm);
				s.Append (", FinComm:" + FinComm);
				s.Append (", CredRating:" + CredRating);
				s.Append (", CRatOrg:" + CRatOrg);
				s.Append (", GroupDesc:" + GroupDesc);
				s.Append (", Gen1:" + Gen1);
				s.Append (", Gen2:" + Gen2);
				s.Append (", BusDesc:" + BusDesc);
				// The result is a single line with ", " between fields, which keeps it usable in
				// one log entry.
				return s.ToString ();
			}
		}

		#endregion

		#endregion
		#region SizeCheck / Hec size helper methods

		/// <summary>
		/// Checks the compression of this field. If the number is too large it can't be contained in just 15 bits. Therefore we use the highest bit 
		/// to store whether the number should be multiplied by 100.
		/// </summary>
		/// <param name="origSize">The compressed size field.</param>
		/// <returns>The decompressed size.</returns>
		internal static int sizeCheck (int origSize) {
			// The low 15 bits hold the magnitude, so the mask keeps 0 to 32767 and drops the flag
			// bit and every bit above it. Negative or oversized input therefore still gives a
			// non-negative result.
			int sizeFld = origSize & 32767;
			// Bit 15 (value 32768) is the scale flag. When set, the stored magnitude is in
			// hundreds; for example 33018 is 32768 + 250, which decodes to 250 * 100 = 25000. When
			// clear, the value passes through unchanged, so 12345 stays 12345.
			if ((origSize & 32768) != 0) {
				// The largest result is 32767 * 100 = 3276700, which fits in an int, so this
				// multiply cannot overflow. A scaled value keeps only its hundreds, so any digits
				// below 100 were lost when it was packed.
				sizeFld *= 100; // Big size, multiply by 100.
			}
			// Callers get the plain decoded size; the flag never reaches them, so they do not need
			// to test bit 15 themselves.
			return sizeFld;
		}

		#endregion
	}
}
