/*
 * FundamentalData is an abstract, read-only view of one instrument's fundamental record: identity,
 * price ranges, dividends, earnings, balance-sheet figures and free-text fields. Subclasses supply
 * each scalar value and six indexed histories: dividends, dividend dates, dividend years,
 * revenues, net income, earnings per year, equity, splits and split dates. The base class turns
 * each history into five fixed accessors that map slots 1–5 to indices 0–4. ToFullString reads
 * nearly every accessor to build one debug line. sizeCheck decodes a packed 16-bit size whose top
 * bit scales the low 15 bits by 100.
 */
using AM.SelreVel.Core.API.Instruments;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AM.SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// Concrete subclasses decide where the data comes from. This class only defines the accessor
    /// surface plus the string and size helpers built on it.
    /// </summary>
    public abstract class FundamentalData
    {

        /// <summary>
        /// Matches the five numbered accessors for each indexed history, so implementations of the
        /// indexed methods are called only with 0 through 4 from this class.
        /// </summary>
        internal const int HistoryDepth = 5;
        /// <summary>
        /// Each abstract getter is read on every ToFullString call. A getter that throws therefore
        /// makes the whole string fail, not just its own field.
        /// </summary>
        public abstract string Symbol { get; }
        public abstract int Inum { get; }
        public abstract int Type { get; }
        public abstract int Exchange { get; }

        public abstract DateTime UpdateTime { get; }

        public abstract string OpSymbol { get; }
        public abstract string Leap1 { get; }
        public abstract string Leap2 { get; }
        public abstract string Leap3 { get; }
        public abstract string Leap4 { get; }
        public abstract string Rank { get; }
        public abstract int Group { get; }
        public abstract float FiveYearGrowth { get; }
        public abstract int PercentHeld { get; }
        public abstract int SharesOut { get; }
        public abstract int Preferred { get; }
        public abstract int TreasuryShares { get; }
        public abstract int SharesShort { get; }
        public abstract int Beta { get; }
        public abstract float ProfitMargin { get; }
        public abstract int AverageDailyVolume { get; }
        public abstract int Hi52 { get; }
        public abstract DateTime Hi52Date { get; }
        public abstract int Lo52 { get; }
        public abstract DateTime Lo52Date { get; }
        public abstract int CalendarYearHi { get; }
        public abstract int CalendarYearLo { get; }

        public abstract int LifeTimeHi { get; }
        public abstract int LifeTimeLo { get; }
        public abstract int YearEndClose { get; }

        public abstract string WebAddress { get; }
        public abstract DateTime CalendarYearHiDate { get; }
        public abstract DateTime CalendarYearLoDate { get; }
        public abstract int ContractHi { get; }
        public abstract int ContractLo { get; }
        public abstract DateTime ConHiDate { get; }
        public abstract DateTime ConLoDate { get; }
        public abstract int SIC { get; }
        public abstract string SPindx { get; }
        public abstract int DivYield { get; }
        public abstract int DivPerYear { get; }
        public abstract float ExDiv { get; }
        public abstract DateTime ExDivDate { get; }
        public abstract int DivRefYear { get; }

        /// <summary>
        /// The implementation receives a zero-based index. Div1 asks for index 0 and Div5 for index
        /// 4.
        /// </summary>
        protected abstract int Div(int i);

        public int Div1
        {
            get { return Div(0); }
        }
        public int Div2
        {
            get { return Div(1); }
        }
        public int Div3
        {
            get { return Div(2); }
        }
        public int Div4
        {
            get { return Div(3); }
        }
        public int Div5
        {
            get { return Div(4); }
        }

        /// <summary>
        /// Follows the same 0–4 index rule as Div and is exposed as DivDate1 to DivDate5.
        /// </summary>
        protected abstract DateTime DivDate(int i);

        public DateTime DivDate1
        {
            get { return DivDate(0); }
        }
        public DateTime DivDate2
        {
            get { return DivDate(1); }
        }
        public DateTime DivDate3
        {
            get { return DivDate(2); }
        }
        public DateTime DivDate4
        {
            get { return DivDate(3); }
        }
        public DateTime DivDate5
        {
            get { return DivDate(4); }
        }

        /// <summary>
        /// Uses the zero-based index rule again. DivYear3, for example, calls DivYear(2).
        /// </summary>
        protected abstract float DivYear(int i);

        public float DivYear1
        {
            get { return DivYear(0); }
        }
        public float DivYear2
        {
            get { return DivYear(1); }
        }
        public float DivYear3
        {
            get { return DivYear(2); }
        }
        public float DivYear4
        {
            get { return DivYear(3); }
        }
        public float DivYear5
        {
            get { return DivYear(4); }
        }

        public abstract DateTime DivRecDate { get; }
        public abstract DateTime EarnRefYear { get; }
        public abstract String YearEnd { get; }
        public abstract DateTime EarnReportDate { get; }
        public abstract float CurAssets { get; }
        public abstract float CurLiab { get; }
        public abstract float LongTermDebt { get; }
        public abstract float TotalDebt { get; }

        /// <summary>
        /// Revenues1 to Revenues5 read indices 0 to 4 of this history.
        /// </summary>
        protected abstract int Revenues(int i);

        public int Revenues1
        {
            get { return Revenues(0); }
        }
        public int Revenues2
        {
            get { return Revenues(1); }
        }
        public int Revenues3
        {
            get { return Revenues(2); }
        }
        public int Revenues4
        {
            get { return Revenues(3); }
        }
        public int Revenues5
        {
            get { return Revenues(4); }
        }
        /// <summary>
        /// Exposed through NetIncome1 to NetIncome5 with the same zero-based mapping.
        /// </summary>
        protected abstract float NetIncome(int i);

        public float NetIncome1
        {
            get { return NetIncome(0); }
        }
        public float NetIncome2
        {
            get { return NetIncome(1); }
        }
        public float NetIncome3
        {
            get { return NetIncome(2); }
        }
        public float NetIncome4
        {
            get { return NetIncome(3); }
        }
        public float NetIncome5
        {
            get { return NetIncome(4); }
        }
        public abstract int PERatio { get; }
        public abstract int MarketCapital { get; }
        public abstract int Sales { get; }
        public abstract int CashFlow { get; }
        public abstract int CurEarn { get; }
        public abstract int DilEarn { get; }
        public abstract float Last12 { get; }
        public abstract float Eps3yg { get; }
        public abstract float Eps5yg { get; }
        public abstract int NextEarn { get; }
        public abstract float PriorEarn { get; }
        public abstract DateTime PriorDate { get; }

        /// <summary>
        /// Exposed through EarnYear1 to EarnYear5. The numbered suffix is always the index plus
        /// one.
        /// </summary>
        protected abstract float EarnYear(int i);

        public float EarnYear1
        {
            get { return EarnYear(0); }
        }
        public float EarnYear2
        {
            get { return EarnYear(1); }
        }
        public float EarnYear3
        {
            get { return EarnYear(2); }
        }
        public float EarnYear4
        {
            get { return EarnYear(3); }
        }
        public float EarnYear5
        {
            get { return EarnYear(4); }
        }
        /// <summary>
        /// Exposed through Equity1 to Equity5, indices 0 to 4.
        /// </summary>
        protected abstract float Equity(int i);

        public float Equity1
        {
            get { return Equity(0); }
        }
        public float Equity2
        {
            get { return Equity(1); }
        }
        public float Equity3
        {
            get { return Equity(2); }
        }
        public float Equity4
        {
            get { return Equity(3); }
        }
        public float Equity5
        {
            get { return Equity(4); }
        }
        public abstract int BookValPS { get; }
        public abstract float ADRratio { get; }

        /// <summary>
        /// Split1 to Split5 read indices 0 to 4. Each split value pairs with the SplitDate accessor
        /// of the same number.
        /// </summary>
        protected abstract float Split(int i);

        public float Split1
        {
            get { return Split(0); }
        }
        public float Split2
        {
            get { return Split(1); }
        }
        public float Split3
        {
            get { return Split(2); }
        }
        public float Split4
        {
            get { return Split(3); }
        }
        public float Split5
        {
            get { return Split(4); }
        }

        /// <summary>
        /// Same indexing as Split, so Split2 and SplitDate2 both use index 1.
        /// </summary>
        protected abstract DateTime SplitDate(int i);

        public DateTime SplitDate1
        {
            get { return SplitDate(0); }
        }
        public DateTime SplitDate2
        {
            get { return SplitDate(1); }
        }
        public DateTime SplitDate3
        {
            get { return SplitDate(2); }
        }
        public DateTime SplitDate4
        {
            get { return SplitDate(3); }
        }
        public DateTime SplitDate5
        {
            get { return SplitDate(4); }
        }
        /// <summary>
        /// These text fields are concatenated as-is into ToFullString. A null value appears there
        /// as an empty string, because string concatenation treats null as empty.
        /// </summary>
        public abstract String IntEarnComm { get; }
        public abstract String IntEarnPeriod { get; }
        public abstract String EarnComm { get; }
        public abstract String FinComm { get; }
        public abstract String CredRating { get; }
        public abstract String CRatOrg { get; }
        public abstract String GroupDesc { get; }
        public abstract String Gen1 { get; }
        public abstract String Gen2 { get; }
        public abstract String BusDesc { get; }
        public abstract int Prev1W { get; }
        public abstract int Prev1M { get; }
        public abstract int Prev3M { get; }
        public abstract int PrevYear { get; }
        public abstract int PrevAvgVol5D { get; }
        public abstract int AvgVol5D { get; }
        public abstract int PrevOI { get; }
        /// <summary>
        /// Ceiling and Floor, like OpSymbol, are declared here but are not part of ToFullString.
        /// </summary>
        public abstract int Ceiling { get; }
        public abstract int Floor { get; }

        /// <summary>
        /// Identifies the record only by Symbol and Inum, so logging it stays short. ToFullString
        /// is the variant that dumps every field.
        /// </summary>
        public override string ToString()
        {
            return "FundamentalData Symbol " + Symbol + " Server Inum " + Inum;
        }

        /// <summary>
        /// Builds one comma-separated "Name:value" line, starting with the class name. DateTime and
        /// float values go through their default ToString, so their formatting follows the current
        /// culture.
        /// </summary>
        public string ToFullString
        {
            get
            {
                StringBuilder b = new StringBuilder();
                // The current method is this getter, which is declared on FundamentalData. The
                // prefix is therefore always "FundamentalData", even when a subclass instance is
                // printed.
                b.Append(MethodBase.GetCurrentMethod().DeclaringType.Name);
                b.Append(", Symbol:" + Symbol);
                b.Append(", Inum:" + Inum);
                b.Append(", Type:" + Type);
                b.Append(", Exchange:" + Exchange);
                // Dates use the default DateTime format, for example month/day/year with a time
                // under an en-US culture.
                b.Append(", UpdateTime:" + UpdateTime);
                b.Append(", Leap1:" + Leap1);
                b.Append(", Leap2:" + Leap2);
                b.Append(", Leap3:" + Leap3);
                b.Append(", Leap4:" + Leap4);
                b.Append(", Rank:" + Rank);
                b.Append(", Group:" + Group);
                b.Append(", FiveYearGrowth:" + FiveYearGrowth);
                b.Append(", PercentHeld:" + PercentHeld);
                b.Append(", SharesOut:" + SharesOut);
                b.Append(", Preferred:" + Preferred);
                b.Append(", TreasuryShares:" + TreasuryShares);
                b.Append(", SharesShort:" + SharesShort);
                b.Append(", Beta:" + Beta);
                b.Append(", ProfitMargin:" + ProfitMargin);
                b.Append(", AverageDailyVolume:" + AverageDailyVolume);
                b.Append(", Hi52:" + Hi52);
                b.Append(", Hi52Date:" + Hi52Date);
                b.Append(", Lo52:" + Lo52);
                b.Append(", Lo52Date:" + Lo52Date);
                b.Append(", CalendarYearHi:" + CalendarYearHi);
                b.Append(", CalendarYearLo:" + CalendarYearLo);

                b.Append(", LifeTimeHi:" + LifeTimeHi);
                b.Append(", LifeTimeLo:" + LifeTimeLo);
                b.Append(", YearEndClose:" + YearEndClose);

                b.Append(", WebAddress:" + WebAddress);
                b.Append(", CalendarYearHiDate:" + CalendarYearHiDate);
                b.Append(", CalendarYearLoDate:" + CalendarYearLoDate);
                b.Append(", ContractHi:" + ContractHi);
                b.Append(", ContractLo:" + ContractLo);
                b.Append(", ConHiDate:" + ConHiDate);
                b.Append(", ConLoDate:" + ConLoDate);
                b.Append(", SIC:" + SIC);
                b.Append(", SPindx:" + SPindx);
                b.Append(", DivYield:" + DivYield);
                b.Append(", DivPerYear:" + DivPerYear);
                b.Append(", ExDiv:" + ExDiv);
                b.Append(", ExDivDate:" + ExDivDate);
                b.Append(", DivRefYear:" + DivRefYear);
                // The numbered history accessors are printed in slot order 1 to 5, which means
                // index 0 first.
                b.Append(", Div1:" + Div1);
                b.Append(", Div2:" + Div2);
                b.Append(", Div3:" + Div3);
                b.Append(", Div4:" + Div4);
                b.Append(", Div5:" + Div5);
                b.Append(", DivDate1:" + DivDate1);
                b.Append(", DivDate2:" + DivDate2);
                b.Append(", DivDate3:" + DivDate3);
                b.Append(", DivDate4:" + DivDate4);
                b.Append(", DivDate5:" + DivDate5);
                b.Append(", DivYear1:" + DivYear1);
                b.Append(", DivYear2:" + DivYear2);
                b.Append(", DivYear3:" + DivYear3);
                b.Append(", DivYear4:" + DivYear4);
                b.Append(", DivYear5:" + DivYear5);
                b.Append(", DivRecDate:" + DivRecDate);
                b.Append(", EarnRefYear:" + EarnRefYear);
                b.Append(", YearEnd:" + YearEnd);
                b.Append(", EarnReportDate:" + EarnReportDate);
                b.Append(", CurAssets:" + CurAssets);
                b.Append(", CurLiab:" + CurLiab);
                b.Append(", LongTermDebt:" + LongTermDebt);
                b.Append(", TotalDebt:" + TotalDebt);
                b.Append(", Revenues1:" + Revenues1);
                b.Append(", Revenues2:" + Revenues2);
                b.Append(", Revenues3:" + Revenues3);
                b.Append(", Revenues4:" + Revenues4);
                b.Append(", Revenues5:" + Revenues5);
                b.Append(", NetIncome1:" + NetIncome1);
                b.Append(", NetIncome2:" + NetIncome2);
                b.Append(", NetIncome3:" + NetIncome3);
                b.Append(", NetIncome4:" + NetIncome4);
                b.Append(", NetIncome5:" + NetIncome5);
                b.Append(", PERatio:" + PERatio);
                b.Append(", MarketCapital:" + MarketCapital);
                b.Append(", Sales:" + Sales);
                b.Append(", CashFlow:" + CashFlow);
                b.Append(", CurEarn:" + CurEarn);
                b.Append(", DilEarn:" + DilEarn);
                b.Append(", Last12:" + Last12);
                b.Append(", Eps3yg:" + Eps3yg);
                b.Append(", Eps5yg:" + Eps5yg);
                b.Append(", NextEarn:" + NextEarn);
                b.Append(", PriorEarn:" + PriorEarn);
                b.Append(", PriorDate:" + PriorDate);
                b.Append(", EarnYear1:" + EarnYear1);
                b.Append(", EarnYear2:" + EarnYear2);
                b.Append(", EarnYear3:" + EarnYear3);
                b.Append(", EarnYear4:" + EarnYear4);
                b.Append(", EarnYear5:" + EarnYear5);
                b.Append(", Equity1:" + Equity1);
                b.Append(", Equity2:" + Equity2);
                b.Append(", Equity3:" + Equity3);
                b.Append(", Equity4:" + Equity4);
                b.Append(", Equity5:" + Equity5);
                b.Append(", BookValPS:" + BookValPS);
                b.Append(", ADRratio:" + ADRratio);
                b.Append(", Split1:" + Split1);
                b.Append(", Split2:" + Split2);
                b.Append(", Split3:" + Split3);
                b.Append(", Split4:" + Split4);
                b.Append(", Split5:" + Split5);
                b.Append(", SplitDate1:" + SplitDate1);
                b.Append(", SplitDate2:" + SplitDate2);
                b.Append(", SplitDate3:" + SplitDate3);
                b.Append(", SplitDate4:" + SplitDate4);
                b.Append(", SplitDate5:" + SplitDate5);
                b.Append(", IntEarnComm:" + IntEarnComm);
                b.Append(", IntEarnPeriod:" + IntEarnPeriod);
                b.Append(", EarnComm:" + EarnComm);
                b.Append(", FinComm:" + FinComm);
                b.Append(", CredRating:" + CredRating);
                b.Append(", CRatOrg:" + CRatOrg);
                b.Append(", GroupDesc:" + GroupDesc);
                b.Append(", Gen1:" + Gen1);
                b.Append(", Gen2:" + Gen2);
                b.Append(", BusDesc:" + BusDesc);
                b.Append(", Prev1W:" + Prev1W);
                b.Append(", Prev1M:" + Prev1M);
                b.Append(", Prev3M:" + Prev3M);
                b.Append(", PrevYear:" + PrevYear);
                b.Append(", PrevAvgVol5D:" + PrevAvgVol5D);
                b.Append(", AvgVol5D:" + AvgVol5D);
                // PrevOI is the last field written, so no trailing separator follows it.
                b.Append(", PrevOI:" + PrevOI);

                // Returns a new string on each read, since no result is cached, and every read
                // calls all the getters again.
                return b.ToString();
            }
        }

        /// <summary>
        /// Decodes a 16-bit packed size. Bits 0–14 carry the magnitude, and bit 15 marks it as
        /// counted in hundreds. Bits above 15 of origSize are ignored.
        /// </summary>
        internal int sizeCheck(int origSize)
        {
            // Keeps the low 15 bits, giving 0 to 32767.
            int size = origSize & 0x7fff;
            // Example: 0x8005 has bit 15 set, so size 5 becomes 500. 0x0005 stays 5.
            if ((origSize & 0x8000) != 0)
            {
                // The largest result is 32767 * 100 = 3276700, which fits easily in an int.
                size = size * 100;
            }
            // Negative inputs still give a non-negative size, because the mask drops the sign
            // bits. For example, -1 has both masks set and yields 3276700.
            return size;
        }
    }
}
