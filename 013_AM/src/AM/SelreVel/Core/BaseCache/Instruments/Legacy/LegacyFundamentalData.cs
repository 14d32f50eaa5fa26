/*
 * Gives typed, read-only access to a fixed-layout binary record of one instrument's fundamentals.
 * The constructor copies the received bytes once, and every property or indexed method then
 * decodes its field from that copy at the field's own offset. The offset constants map the record:
 * each field starts where the previous one ends, and the history blocks hold FD_HIST entries in
 * four-byte FD_SMALL slots. Integers and strings are decoded by BytePacker, floats by
 * BitConverter.ToSingle, and dates by passing a BytePacker integer to
 * AspenDate.minsSince1900Factory. Nothing is cached and the buffer length is not checked at
 * construction, so a short buffer shows up only when a field past its end is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// Only the constructor fills myData and no getter writes to it, so an instance keeps returning
    /// the same values for its whole life.
    /// </summary>
    public class LegacyFundamentalData : FundamentalData
    {
        /// <summary>
        /// Sets how many entries each history block holds; those blocks are 4 * FD_HIST = 20 bytes
        /// long, so for example fDivOffset 274 + 20 gives 294, where tDivDateOffset starts.
        /// </summary>
        private const int FD_HIST = 5;
        /// <summary>
        /// Width of the four commentary text fields, which are laid out back to back at 542, 590,
        /// 638 and 686 and end at 734.
        /// </summary>
        private const int FD_COMM = 48;
        /// <summary>
        /// Width of Gen1 and Gen2; GroupDesc and BusDesc use half of it, so 746 + 32 = 778 is where
        /// Gen1 starts.
        /// </summary>
        private const int FD_GEN = 64;
        /// <summary>
        /// Stride used by every indexed reader: entry i of a block is read at the block offset + 4
        /// * i.
        /// </summary>
        private const int FD_SMALL = 4;

        /// <summary>
        /// Same value as szSymbolLen, the 42 bytes that come before iNumOffset.
        /// </summary>
        private const Int32 SYMBOL_LEN = 42;

        /// <summary>
        /// Each Offset equals the previous Offset plus the previous Len, starting from 0 here; this
        /// chain is the rule to keep when inserting or resizing a field.
        /// </summary>
        private const Int32 szSymbolOffset = 0;
        private const Int32 szSymbolLen = 42;

        private const Int32 iNumOffset = 42;
        private const Int32 iNumLen = 4;

        /// <summary>
        /// Type and Exchange are the only two-byte fields and are read with unpack2ByteNum; every
        /// other numeric field takes four bytes.
        /// </summary>
        private const Int32 typeOffset = 46;
        private const Int32 typeLen = 2;

        private const Int32 exchOffset = 48;
        private const Int32 exchLen = 2;

        /// <summary>
        /// Dates are stored as four-byte integers and converted to DateTime on each read, never
        /// stored as DateTime.
        /// </summary>
        private const Int32 tUpdateTimeOffset = 50;
        private const Int32 tUpdateTimeLen = 4;

        /// <summary>
        /// OpSymbol and Leap1 to Leap4 are five eight-byte text fields covering bytes 54 to 93.
        /// </summary>
        private const Int32 szOpSymbolOffset = 54;
        private const Int32 szOpSymbolLen = 8;

        private const Int32 szLeap1Offset = 62;
        private const Int32 szLeap1Len = 8;

        private const Int32 szLeap2Offset = 70;
        private const Int32 szLeap2Len = 8;

        private const Int32 szLeap3Offset = 78;
        private const Int32 szLeap3Len = 8;

        private const Int32 szLeap4Offset = 86;
        private const Int32 szLeap4Len = 8;

        /// <summary>
        /// Four bytes that are read back as a string, not as a number.
        /// </summary>
        private const Int32 cRankOffset = 94;
        private const Int32 cRankLen = 4;

        private const Int32 lGroupOffset = 98;
        private const Int32 lGroupLen = 4;

        private const Int32 fFiveYearGrowthOffset = 102;
        private const Int32 fFiveYearGrowthLen = 4;

        private const Int32 lPercentHeldOffset = 106;
        private const Int32 lPercentHeldLen = 4;

        private const Int32 ulSharesOutOffset = 110;
        private const Int32 ulSharesOutLen = 4;

        private const Int32 ulPreferredOffset = 114;
        private const Int32 ulPreferredLen = 4;

        private const Int32 ulTresSharesOffset = 118;
        private const Int32 ulTresSharesLen = 4;

        private const Int32 ulSharesShortOffset = 122;
        private const Int32 ulSharesShortLen = 4;

        private const Int32 fBetaOffset = 126;
        private const Int32 fBetaLen = 4;

        private const Int32 fProfitMarginOffset = 130;
        private const Int32 fProfitMarginLen = 4;

        private const Int32 ulAveDayVolOffset = 134;
        private const Int32 ulAveDayVolLen = 4;

        private const Int32 pHi52Offset = 138;
        private const Int32 pHi52Len = 4;

        private const Int32 tHi52DateOffset = 142;
        private const Int32 tHi52DateLen = 4;

        private const Int32 pLo52Offset = 146;
        private const Int32 pLo52Len = 4;

        private const Int32 tLo52DateOffset = 150;
        private const Int32 tLo52DateLen = 4;

        private const Int32 pCYHiOffset = 154;
        private const Int32 pCYHiLen = 4;

        private const Int32 pCYLoOffset = 158;
        private const Int32 pCYLoLen = 4;

        private const Int32 pLifeTimeHiOffset = 162;
        private const Int32 pLifeTimeHiLen = 4;

        private const Int32 pLifeTimeLoOffset = 166;
        private const Int32 pLifeTimeLoLen = 4;

        private const Int32 pYearEndCloseOffset = 170;
        private const Int32 pYearEndCloseLen = 4;

        /// <summary>
        /// 174 + 48 = 222, so tCYHiDateOffset directly follows this field; the blank line below
        /// does not mark a gap in the bytes.
        /// </summary>
        private const Int32 szWWWaddressOffset = 174;
        private const Int32 szWWWaddressLen = 48;


        private const Int32 tCYHiDateOffset = 222;
        private const Int32 tCYHiDateLen = 4;

        private const Int32 tCYLoDateOffset = 226;
        private const Int32 tCYLoDateLen = 4;

        private const Int32 pContractHiOffset = 230;
        private const Int32 pContractHiLen = 4;

        private const Int32 pContractLoOffset = 234;
        private const Int32 pContractLoLen = 4;

        private const Int32 tConHiDateOffset = 238;
        private const Int32 tConHiDateLen = 4;

        private const Int32 tConLoDateOffset = 242;
        private const Int32 tConLoDateLen = 4;

        private const Int32 lSICOffset = 246;
        private const Int32 lSICLen = 4;

        private const Int32 cSPindxOffset = 250;
        private const Int32 cSPindxLen = 4;

        private const Int32 fDivYieldOffset = 254;
        private const Int32 fDivYieldLen = 4;

        private const Int32 lDivYearOffset = 258;
        private const Int32 lDivYearLen = 4;

        private const Int32 fExDivOffset = 262;
        private const Int32 fExDivLen = 4;

        private const Int32 tExDivDateOffset = 266;
        private const Int32 tExDivDateLen = 4;

        private const Int32 lDivRefYearOffset = 270;
        private const Int32 lDivRefYearLen = 4;

        /// <summary>
        /// The Div entries sit at 274, 278, 282, 286 and 290.
        /// </summary>
        private const Int32 fDivOffset = 274;
        private const Int32 fDivLen = 4 * FD_HIST;

        private const Int32 tDivDateOffset = 294;
        private const Int32 tDivDateLen = 4 * FD_HIST;

        private const Int32 fDivYearOffset = 314;
        private const Int32 fDivYearLen = 4 * FD_HIST;

        private const Int32 tDivRecDateOffset = 334;
        private const Int32 tDivRecDateLen = 4;

        private const Int32 lEarnRefYearOffset = 338;
        private const Int32 lEarnRefYearLen = 4;

        private const Int32 cYearEndOffset = 342;
        private const Int32 cYearEndLen = 4;

        private const Int32 tEarnReportDateOffset = 346;
        private const Int32 tEarnReportDateLen = 4;

        private const Int32 fCurAssetsOffset = 350;
        private const Int32 fCurAssetsLen = 4;

        private const Int32 fCurLiabOffset = 354;
        private const Int32 fCurLiabLen = 4;

        private const Int32 fLongTermOffset = 358;
        private const Int32 fLongTermLen = 4;

        private const Int32 fTotalDebtOffset = 362;
        private const Int32 fTotalDebtLen = 4;

        /// <summary>
        /// The Revenues block covers 366 to 385, so NetIncome starts right after it at 386.
        /// </summary>
        private const Int32 fRevenuesOffset = 366;
        private const Int32 fRevenuesLen = 4 * FD_HIST;

        private const Int32 fNetIncomeOffset = 386;
        private const Int32 fNetIncomeLen = 4 * FD_HIST;

        private const Int32 fPERatioOffset = 406;
        private const Int32 fPERatioLen = 4;

        private const Int32 fMarktCapitalOffset = 410;
        private const Int32 fMarktCapitalLen = 4;

        private const Int32 fSalesOffset = 414;
        private const Int32 fSalesLen = 4;

        private const Int32 fCashFlowOffset = 418;
        private const Int32 fCashFlowLen = 4;

        private const Int32 fCurEarnOffset = 422;
        private const Int32 fCurEarnLen = 4;

        private const Int32 fDilEarnOffset = 426;
        private const Int32 fDilEarnLen = 4;

        private const Int32 fLast12Offset = 430;
        private const Int32 fLast12Len = 4;

        private const Int32 fEps3ygOffset = 434;
        private const Int32 fEps3ygLen = 4;

        private const Int32 fEps5ygOffset = 438;
        private const Int32 fEps5ygLen = 4;

        private const Int32 fNextEarnOffset = 442;
        private const Int32 fNextEarnLen = 4;

        private const Int32 fPriorEarnOffset = 446;
        private const Int32 fPriorEarnLen = 4;

        private const Int32 tPriorDateOffset = 450;
        private const Int32 tPriorDateLen = 4;

        private const Int32 fEarnYearOffset = 454;
        private const Int32 fEarnYearLen = 4 * FD_HIST;

        /// <summary>
        /// The Equity block covers 474 to 493; Ceiling and Floor read the fixed positions 486 and
        /// 490, which are inside this block.
        /// </summary>
        private const Int32 fEquityOffset = 474;
        private const Int32 fEquityLen = 4 * FD_HIST;

        private const Int32 fBookValPSOffset = 494;
        private const Int32 fBookValPSLen = 4;

        private const Int32 fADRratioOffset = 498;
        private const Int32 fADRratioLen = 4;

        private const Int32 fSplitOffset = 502;
        private const Int32 fSplitLen = 4 * FD_HIST;

        private const Int32 tSplitDateOffset = 522;
        private const Int32 tSplitDateLen = 4 * FD_HIST;

        /// <summary>
        /// The four commentary fields start here, each FD_COMM bytes wide.
        /// </summary>
        private const Int32 szIntEarnCommOffset = 542;
        private const Int32 szIntEarnCommLen = FD_COMM;

        private const Int32 szIntEarnPeriodOffset = 590;
        private const Int32 szIntEarnPeriodLen = FD_COMM;

        private const Int32 szEarnCommOffset = 638;
        private const Int32 szEarnCommLen = FD_COMM;

        private const Int32 szFinCommOffset = 686;
        private const Int32 szFinCommLen = FD_COMM;

        private const Int32 szCredRatingOffset = 734;
        private const Int32 szCredRatingLen = 8;

        private const Int32 szCRatOrgOffset = 742;
        private const Int32 szCRatOrgLen = 4;

        /// <summary>
        /// 32 bytes (FD_GEN / 2), ending at 778.
        /// </summary>
        private const Int32 szGroupDescOffset = 746;
        private const Int32 szGroupDescLen = FD_GEN/2;

        private const Int32 szGen1Offset = 778;
        private const Int32 szGen1Len = FD_GEN;

        private const Int32 szGen2Offset = 842;
        private const Int32 szGen2Len = FD_GEN;

        private const Int32 szBusDescOffset = 906;
        private const Int32 szBusDescLen = FD_GEN/2;

        private const Int32 pPrev1WOffset = 938;
        private const Int32 pPrev1WLen = 4;

        private const Int32 pPrev1MOffset = 942;
        private const Int32 pPrev1MLen = 4;

        private const Int32 pPrev3MOffset = 946;
        private const Int32 pPrev3MLen = 4;

        private const Int32 pPrevYearOffset = 950;
        private const Int32 pPrevYearLen = 4;

        private const Int32 lPrevAvgVol5DOffset = 954;
        private const Int32 lPrevAvgVol5DLen = 4;

        private const Int32 lAvgVol5DOffset = 958;
        private const Int32 lAvgVol5DLen = 4;

        /// <summary>
        /// Last field of the layout: 962 + 4 = 966 is the smallest buffer length that contains
        /// every field.
        /// </summary>
        private const Int32 lPrevOIOffset = 962;
        private const Int32 lPrevOILen = 4;

        /// <summary>
        /// Private copy of the record and the only data source for every getter.
        /// </summary>
        private byte[] myData;

        public override int Ceiling
        {
            // Reads the fixed position 486 (474 + 4 * 3), the same four bytes that Equity(3)
            // decodes as a float.
            get { return BytePacker.unpack4ByteNum(myData, 486); }
        }

        public override int Floor
        {
            // Reads the fixed position 490 (474 + 4 * 4), the same four bytes that Equity(4)
            // decodes as a float.
            get { return BytePacker.unpack4ByteNum(myData, 490); }
        }

        /// <summary>
        /// A null msg throws at msg.Length. An empty or short array is accepted as it is, and
        /// getters that reach past its end fail later.
        /// </summary>
        internal LegacyFundamentalData(Byte[] msg)
        {
            // Copying into a new array means later changes to the caller's array do not alter this
            // object's fields.
            myData = new Byte[msg.Length];
            msg.CopyTo(myData, 0);
            // Clears only the parameter; the caller's reference is not affected.
            msg = null;
        }

        /// <summary>
        /// Drops the buffer reference when the runtime finalizes the object.
        /// </summary>
        ~LegacyFundamentalData()
        {
            myData = null;
        }

        public override string Symbol
        {
            get
            {
                // unpackString receives no length, so where the text stops is decided by
                // BytePacker, not by szSymbolLen.
                return BytePacker.unpackString(myData, szSymbolOffset);
            }
        }

        public override int Inum
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, iNumOffset);
            }
        }

        public override int Type
        {
            get
            {
                // Two-byte read at 46, the only width other than four used by a numeric getter
                // except Exchange.
                return BytePacker.unpack2ByteNum(myData, typeOffset);
            }
        }

        public override int Exchange
        {
            get
            {
                return BytePacker.unpack2ByteNum(myData, exchOffset);
            }
        }

        public override DateTime UpdateTime
        {
            get
            {
                // Each call builds a new DateTime from the raw integer at offset 50.
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tUpdateTimeOffset));

            }
        }

        public override string OpSymbol
        {
            get
            {
                return BytePacker.unpackString(myData, szOpSymbolOffset);
            }
        }

        public override string Leap1
        {
            get
            {
                return BytePacker.unpackString(myData, szLeap1Offset);
            }
        }

        public override string Leap2
        {
            get
            {
                return BytePacker.unpackString(myData, szLeap2Offset);
            }
        }

        public override string Leap3
        {
            get
            {
                return BytePacker.unpackString(myData, szLeap3Offset);
            }
        }

        public override string Leap4
        {
            get
            {
                return BytePacker.unpackString(myData, szLeap4Offset);
            }
        }

        public override string Rank
        {
            get
            {
                return BytePacker.unpackString(myData, cRankOffset);
            }
        }

        public override int Group
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, lGroupOffset);
            }
        }

        public override float FiveYearGrowth
        {
            get
            {
                // BitConverter.ToSingle reads the bytes in the platform's byte order
                // (BitConverter.IsLittleEndian) and throws if fewer than four bytes remain after
                // the offset.
                return BitConverter.ToSingle(myData, fFiveYearGrowthOffset);
            }
        }

        public override int PercentHeld
        {
            get
            {
                // Integer fields go through unpack4ByteNum, so their byte order is set by
                // BytePacker, not by BitConverter.
                return BytePacker.unpack4ByteNum(myData, lPercentHeldOffset);
            }
        }

        public override int SharesOut
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, ulSharesOutOffset);
            }
        }

        public override int Preferred
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, ulPreferredOffset);
            }
        }

        public override int TreasuryShares
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, ulTresSharesOffset);
            }
        }

        public override int SharesShort
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, ulSharesShortOffset);
            }
        }

        public override int Beta
        {
            get
            {
                // Decoded with unpack4ByteNum, so callers get these four bytes as an integer;
                // reading them with BitConverter.ToSingle would return a different value for the
                // same bytes.
                return BytePacker.unpack4ByteNum(myData, fBetaOffset);
            }
        }

        public override float ProfitMargin
        {
            get
            {
                return BitConverter.ToSingle(myData, fProfitMarginOffset);
            }
        }

        public override int AverageDailyVolume
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, ulAveDayVolOffset);
            }
        }

        public override int Hi52
        {
            get
            {
                // 52-week high at 138; its date follows at 142 and the low at 146.
                return BytePacker.unpack4ByteNum(myData, pHi52Offset);
            }
        }

        /// <summary>
        /// Appends one timestamped line to a per-symbol text file and swallows any failure, so the
        /// caller never learns whether the write succeeded.
        /// </summary>
        private void WriteDataToFile(string strSymbol, string strMessage)
        {
            // The relative path resolves against the process's current directory, and the symbol
            // is used directly as the file name, for example "ABC" becomes ABC.txt.
            var filePath = string.Format("{0}.txt", strSymbol);
            StreamWriter file = null;
            try
            {
                
                // The append flag true extends an existing file or creates a new one.
                file = new StreamWriter(filePath, true);
                // The explicit pattern and fixed en-US culture keep the timestamp format the same
                // on any machine; DateTime.Now gives local time.
                file.WriteLine(string.Format("{0}: {1}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss", new System.Globalization.CultureInfo("en-US")), strMessage));
                file.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs after a successful Close as well; closing a StreamWriter a second time has
                // no effect, so this only matters when an exception skipped the first Close.
                if (file != null)
                    file.Close();
            }
        }

        public override DateTime Hi52Date
        {
            get
            {
                // Same conversion path as UpdateTime, applied to offset 142.
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tHi52DateOffset));
            }
        }

        public override int Lo52
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pLo52Offset);
            }
        }

        public override DateTime Lo52Date
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tLo52DateOffset));
            }
        }

        public override int CalendarYearHi
        {
            get
            {
                // Calendar-year high and low are adjacent integers at 154 and 158; their dates are
                // stored separately at 222 and 226.
                return BytePacker.unpack4ByteNum(myData, pCYHiOffset);
            }
        }

        public override int CalendarYearLo
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pCYLoOffset);
            }
        }

        public override int LifeTimeHi
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pLifeTimeHiOffset);
            }
        }

        public override int LifeTimeLo
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pLifeTimeLoOffset);
            }
        }

        public override int YearEndClose
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pYearEndCloseOffset);
            }
        }

        public override string WebAddress
        {
            get
            {
                // The field is 48 bytes long, but the string end is decided by unpackString.
                return BytePacker.unpackString(myData, szWWWaddressOffset);
            }
        }

        public override DateTime CalendarYearHiDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tCYHiDateOffset));

            }
        }

        public override DateTime CalendarYearLoDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tCYLoDateOffset));
            }
        }

        public override int ContractHi
        {
            get
            {
                // Contract high and low at 230 and 234, with their dates at 238 and 242.
                return BytePacker.unpack4ByteNum(myData, pContractHiOffset);
            }
        }

        public override int ContractLo
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pContractLoOffset);
            }
        }

        public override DateTime ConHiDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tConHiDateOffset));
            }
        }

        public override DateTime ConLoDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tConLoDateOffset));
            }
        }

        public override int SIC
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, lSICOffset);
            }
        }

        public override string SPindx
        {
            get
            {
                // A four-byte field returned as text.
                return BytePacker.unpackString(myData, cSPindxOffset);
            }
        }

        public override int DivYield
        {
            get
            {
                // Read as an integer, like PERatio and MarketCapital further down.
                return BytePacker.unpack4ByteNum(myData, fDivYieldOffset);
            }
        }

        public override int DivPerYear
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, lDivYearOffset);
            }
        }

        public override float ExDiv
        {
            get
            {
                // A float at 262, with its date at 266.
                return BitConverter.ToSingle(myData, fExDivOffset);
            }
        }

        public override DateTime ExDivDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tExDivDateOffset));

            }
        }

        public override int DivRefYear
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, lDivRefYearOffset);
            }
        }

        protected override int Div(int i)
        {
            // For example, i = 2 gives 274 + 8 = 282. Indices 0 to 4 stay inside the block, but i
            // is not checked: i = 5 gives 294, the first DivDate entry, and a negative i reads
            // bytes before the block.
            var p = fDivOffset + i * FD_SMALL;
            return BytePacker.unpack4ByteNum(myData,p);
        }

        /// <summary>
        /// Entry i is read at tDivDateOffset + 4 * i.
        /// </summary>
        protected override DateTime DivDate(int i)
        {
            // i = 4 gives 294 + 16 = 310, the last slot before fDivYearOffset 314.
            return AspenDate.minsSince1900Factory(BytePacker.unpack4ByteNum(myData, tDivDateOffset + FD_SMALL * i));
        }

        protected override float DivYear(int i)
        {
            // Float entries at 314 + 4 * i; i = 4 reads 330 to 333, directly before
            // tDivRecDateOffset 334.
            return BitConverter.ToSingle(myData, fDivYearOffset + i * FD_SMALL); 
        }

        public override DateTime DivRecDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tDivRecDateOffset));
            }
        }

        public override DateTime EarnRefYear
        {
            get
            {
                // The value at 338 goes through the same date conversion as the t-prefixed fields,
                // so it is returned as a DateTime.
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, lEarnRefYearOffset));

            }
        }

        public override string YearEnd
        {
            get
            {
                // Four bytes at 342 returned as text.
                return BytePacker.unpackString(myData, cYearEndOffset);
            }
        }

        public override DateTime EarnReportDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tEarnReportDateOffset));
            }
        }

        public override float CurAssets
        {
            get
            {
                // CurAssets, CurLiab, LongTermDebt and TotalDebt are four consecutive floats from
                // 350 to 365.
                return BitConverter.ToSingle(myData, fCurAssetsOffset);
            }
        }

        public override float CurLiab
        {
            get
            {
                return BitConverter.ToSingle(myData, fCurLiabOffset);
            }
        }

        public override float LongTermDebt
        {
            get
            {
                return BitConverter.ToSingle(myData, fLongTermOffset);
            }
        }

        public override float TotalDebt
        {
            get
            {
                return BitConverter.ToSingle(myData, fTotalDebtOffset);
            }
        }

        protected override int Revenues(int i)
        {
            // Entries are integers here, while NetIncome entries are floats; i = 1 reads at 370.
            return BytePacker.unpack4ByteNum(myData, fRevenuesOffset + FD_SMALL * i);

        }

        protected override float NetIncome(int i)
        {
            // i = 4 reads at 386 + 16 = 402, the last slot before fPERatioOffset 406.
            return BitConverter.ToSingle(myData, fNetIncomeOffset + FD_SMALL * i);
        }

        public override int PERatio
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, fPERatioOffset);
            }
        }

        public override int MarketCapital
        {
            get
            {
                // MarketCapital, Sales, CashFlow, CurEarn and DilEarn are consecutive integers
                // from 410 to 429.
                return BytePacker.unpack4ByteNum(myData, fMarktCapitalOffset);
            }
        }

        public override int Sales
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, fSalesOffset);
            }
        }

        public override int CashFlow
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, fCashFlowOffset);
            }
        }

        public override int CurEarn
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, fCurEarnOffset);
            }
        }

        public override int DilEarn
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, fDilEarnOffset);
            }
        }

        public override float Last12
        {
            get
            {
                // Last12, Eps3yg and Eps5yg are floats at 430, 434 and 438.
                return BitConverter.ToSingle(myData, fLast12Offset);
            }
        }

        public override float Eps3yg
        {
            get
            {
                return BitConverter.ToSingle(myData, fEps3ygOffset);
            }
        }

        public override float Eps5yg
        {
            get
            {
                return BitConverter.ToSingle(myData, fEps5ygOffset);
            }
        }

        public override int NextEarn
        {
            get
            {
                // Read as an integer, between float fields on either side.
                return BytePacker.unpack4ByteNum(myData, fNextEarnOffset);
            }
        }

        public override float PriorEarn
        {
            get
            {
                return BitConverter.ToSingle(myData, fPriorEarnOffset);
            }
        }

        public override DateTime PriorDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(
                    BytePacker.unpack4ByteNum(myData, tPriorDateOffset));
            }
        }

        protected override float EarnYear(int i)
        {
            // Float entries at 454 + 4 * i, covering 454 to 473.
            return BitConverter.ToSingle(myData, fEarnYearOffset + FD_SMALL * i);
        }

        protected override float Equity(int i)
        {
            // Float entries at 474 + 4 * i; i = 3 and i = 4 read the bytes that Ceiling and Floor
            // return as integers.
            return BitConverter.ToSingle(myData, fEquityOffset + FD_SMALL * i);
        }

        public override int BookValPS
        {
            get
            {
                // Integer at 494, directly after the Equity block.
                return BytePacker.unpack4ByteNum(myData, fBookValPSOffset);
            }
        }

        public override float ADRratio
        {
            get
            {
                return BitConverter.ToSingle(myData, fADRratioOffset);
            }
        }

        protected override float Split(int i)
        {
            // Float entries at 502 + 4 * i, paired by index with SplitDate.
            return BitConverter.ToSingle(myData, fSplitOffset + FD_SMALL * i);
        }

        /// <summary>
        /// Like DivDate, this method steps by i, reading at 522 + 4 * i.
        /// </summary>
        protected override DateTime SplitDate(int i)
        {
            // i = 4 gives 522 + 16 = 538, the final slot before the commentary text at 542.
            return AspenDate.minsSince1900Factory(
                BytePacker.unpack4ByteNum(myData, tSplitDateOffset + FD_SMALL * i));

        }

        public override string IntEarnComm
        {
            get
            {
                // The first of four 48-byte commentary fields.
                return BytePacker.unpackString(myData, szIntEarnCommOffset);
            }
        }

        public override string IntEarnPeriod
        {
            get
            {
                return BytePacker.unpackString(myData, szIntEarnPeriodOffset);
            }
        }

        public override string EarnComm
        {
            get
            {
                return BytePacker.unpackString(myData, szEarnCommOffset);
            }
        }

        public override string FinComm
        {
            get
            {
                return BytePacker.unpackString(myData, szFinCommOffset);
            }
        }

        public override string CredRating
        {
            get
            {
                // Eight bytes at 734, followed by a four-byte text field at 742.
                return BytePacker.unpackString(myData, szCredRatingOffset);
            }
        }

        public override string CRatOrg
        {
            get
            {
                return BytePacker.unpackString(myData, szCRatOrgOffset);
            }
        }

        public override string GroupDesc
        {
            get
            {
                // 32 bytes at 746.
                return BytePacker.unpackString(myData, szGroupDescOffset);
            }
        }

        public override string Gen1
        {
            get
            {
                // Gen1 (778) and Gen2 (842) are the two full 64-byte text fields.
                return BytePacker.unpackString(myData, szGen1Offset);
            }
        }

        public override string Gen2
        {
            get
            {
                return BytePacker.unpackString(myData, szGen2Offset);
            }
        }

        public override string BusDesc
        {
            get
            {
                // 32 bytes at 906, ending at 938 where the previous-price integers begin.
                return BytePacker.unpackString(myData, szBusDescOffset);
            }
        }

        public override int Prev1W
        {
            get
            {
                // Prev1W, Prev1M, Prev3M and PrevYear are consecutive integers at 938, 942, 946
                // and 950.
                return BytePacker.unpack4ByteNum(myData, pPrev1WOffset);
            }
        }

        public override int Prev1M
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pPrev1MOffset);
            }
        }

        public override int Prev3M
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pPrev3MOffset);
            }
        }

        public override int PrevYear
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, pPrevYearOffset);
            }
        }

        public override int PrevAvgVol5D
        {
            get
            {
                // The previous and current five-day averages are adjacent integers at 954 and 958.
                return BytePacker.unpack4ByteNum(myData, lPrevAvgVol5DOffset);
            }
        }

        public override int AvgVol5D
        {
            get
            {
                return BytePacker.unpack4ByteNum(myData, lAvgVol5DOffset);
            }
        }

        public override int PrevOI
        {
            get
            {
                // Reads bytes 962 to 965, the end of the layout, so this getter needs the longest
                // buffer.
                return BytePacker.unpack4ByteNum(myData, lPrevOIOffset);
            }
        }
    }
}
