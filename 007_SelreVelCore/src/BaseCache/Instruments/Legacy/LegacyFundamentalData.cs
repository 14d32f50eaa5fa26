/*
 * Wraps a private copy of a fixed-layout fundamental-data record and exposes each field through
 * the overridden FundamentalData properties, decoding on every read instead of parsing up front.
 * Field positions come from the Offset constants. Integers go through Util.BytePacker's 2-, 4- and
 * 6-byte unpackers, floats through BitConverter.ToSingle, strings through BytePacker.unpackString,
 * and times through AspenDate.minsSince1900Factory. Repeated blocks such as dividends, revenues,
 * earnings and splits are read through protected indexed accessors that step four bytes per
 * element. Several getters map a raw zero or a fixed sentinel to NoNum or NoNumLong, and several
 * volume getters choose their source field from the global FlexLargeVol flag on each call.
 */
using System;
using SelreVel.Core.API.TimeServices;
using static SelreVel.Core.API.Util.InstEnums;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// The only state is the buffer copied in the constructor; nothing in the class writes to it
    /// afterwards, so every property returns the same value on each read except where the global
    /// flag changes the source.
    /// </summary>
    internal class LegacyFundamentalData : FundamentalData
    {
        # region Message Data Structure

        // there are 3 lengths of FD messages
        const int FD_HIST = 5;
        const int FD_COMM = 48;
        const int FD_GEN = 64;
        const int FD_SMALL = 4;

        // lengths and offsets for all the element data
        const int SYMBOL_LEN = 42;

        /// <summary>
        /// Fields are packed back to back with no padding: each Offset equals the previous Offset
        /// plus its Len. For example, symbol 0 + 42 = 42 gives the number field, and exchange 48 +
        /// 2 = 50 gives the update time, so inserting or widening a field means shifting every
        /// offset after it.
        /// </summary>
        const int szSymbolOffset = 0;
        /// <summary>
        /// The getters use only the Offset constants; each Len records the field's width and is
        /// what the next offset is derived from.
        /// </summary>
        const int szSymbolLen = 42;

        const int iNumOffset = 42;
        const int iNumLen = 4;

        const int typeOffset = 46;
        const int typeLen = 2;

        /// <summary>
        /// Two-byte field read with unpack2ByteNum, as is the type field before it.
        /// </summary>
        const int exchOffset = 48; // usually 2
        const int exchLen = 2;

        /// <summary>
        /// Each time field in this record is a four-byte count that the getters pass to
        /// AspenDate.minsSince1900Factory.
        /// </summary>
        const int tUpdateTimeOffset = 50;
        const int tUpdateTimeLen = 4;

        const int szOpSymbolOffset = 54;
        const int szOpSymbolLen = 8;

        const int szLeap1Offset = 62;
        const int szLeap1Len = 8;

        const int szLeap2Offset = 70;
        const int szLeap2Len = 8;

        const int szLeap3Offset = 78;
        const int szLeap3Len = 8;

        const int szLeap4Offset = 86;
        const int szLeap4Len = 8;

        /// <summary>
        /// Although only four bytes wide, this field and cSPindx are exposed as strings through
        /// unpackString rather than as numbers.
        /// </summary>
        const int cRankOffset = 94;
        const int cRankLen = 4;

        const int lGroupOffset = 98;
        const int lGroupLen = 4;

        /// <summary>
        /// The f prefix does not fix the encoding: FiveYearGrowth decodes as a float, while the
        /// getters for fDivYield, fPERatio, fBeta and others decode four-byte integers, so check
        /// the getter before assuming a type.
        /// </summary>
        const int fFiveYearGrowthOffset = 102;
        const int fFiveYearGrowthLen = 4;

        const int lPercentHeldOffset = 106;
        const int lPercentHeldLen = 4;

        const int ulSharesOutOffset = 110;
        const int ulSharesOutLen = 4;

        const int ulPreferredOffset = 114;
        const int ulPreferredLen = 4;

        const int ulTresSharesOffset = 118;
        const int ulTresSharesLen = 4;

        const int ulSharesShortOffset = 122;
        const int ulSharesShortLen = 4;

        const int fBetaOffset = 126;
        const int fBetaLen = 4;

        const int fProfitMarginOffset = 130;
        const int fProfitMarginLen = 4;

        const int ulAveDayVolOffset = 134;
        const int ulAveDayVolLen = 4;

        const int pHi52Offset = 138;
        const int pHi52Len = 4;

        const int tHi52DateOffset = 142;
        const int tHi52DateLen = 4;

        const int pLo52Offset = 146;
        const int pLo52Len = 4;

        const int tLo52DateOffset = 150;
        const int tLo52DateLen = 4;

        const int pCYHiOffset = 154;
        const int pCYHiLen = 4;

        const int pCYLoOffset = 158;
        const int pCYLoLen = 4;

        const int pLifeTimeHiOffset = 162;
        const int pLifeTimeHiLen = 4;

        const int pLifeTimeLoOffset = 166;
        const int pLifeTimeLoLen = 4;

        const int pYearEndCloseOffset = 170;
        const int pYearEndCloseLen = 4;

        /// <summary>
        /// A 48-byte text field; 174 + 48 = 222 is where the next block of dates and prices starts.
        /// </summary>
        const int szWWWaddressOffset = 174;
        const int szWWWaddressLen = 48;

        // Technical analysis stuff next

        const int tCYHiDateOffset = 222;
        const int tCYHiDateLen = 4;

        const int tCYLoDateOffset = 226;
        const int tCYLoDateLen = 4;

        const int pContractHiOffset = 230;
        const int pContractHiLen = 4;

        const int pContractLoOffset = 234;
        const int pContractLoLen = 4;

        const int tConHiDateOffset = 238;
        const int tConHiDateLen = 4;

        const int tConLoDateOffset = 242;
        const int tConLoDateLen = 4;

// Fundamental data variables

        const int lSICOffset = 246;
        const int lSICLen = 4;

        const int cSPindxOffset = 250;
        const int cSPindxLen = 4;

        const int fDivYieldOffset = 254;
        const int fDivYieldLen = 4;

        const int lDivYearOffset = 258;
        const int lDivYearLen = 4;

        const int fExDivOffset = 262;
        const int fExDivLen = 4;

        const int tExDivDateOffset = 266;
        const int tExDivDateLen = 4;

        const int lDivRefYearOffset = 270;
        const int lDivRefYearLen = 4;

        /// <summary>
        /// Twenty-byte blocks like this one hold five four-byte elements read by an indexed
        /// accessor at offset + i*4, so only indexes 0 to 4 stay inside the block.
        /// </summary>
        const int fDivOffset = 274;
        const int fDivLen = 20;

        /// <summary>
        /// Five four-byte times, one per dividend slot, read by DivDate with the same index as Div.
        /// </summary>
        const int tDivDateOffset = 294; // 20
        const int tDivDateLen = 20;

        const int fDivYearOffset = 314; // 20
        const int fDivYearLen = 20;

        const int tDivRecDateOffset = 334;
        const int tDivRecDateLen = 4;

        const int lEarnRefYearOffset = 338;
        const int lEarnRefYearLen = 4;

        const int cYearEndOffset = 342;
        const int cYearEndLen = 4;

        const int tEarnReportDateOffset = 346;
        const int tEarnReportDateLen = 4;

        const int fCurAssetsOffset = 350;
        const int fCurAssetsLen = 4;

        const int fCurLiabOffset = 354;
        const int fCurLiabLen = 4;

        const int fLongTermOffset = 358;
        const int fLongTermLen = 4;

        const int fTotalDebtOffset = 362;
        const int fTotalDebtLen = 4;

        /// <summary>
        /// Bytes 382 to 385, the last slot of this block, are also read directly by FreeFloat.
        /// </summary>
        const int fRevenuesOffset = 366; //20
        const int fRevenuesLen = 20;

        const int fNetIncomeOffset = 386; //20;
        const int fNetIncomeLen = 20;

        const int fPERatioOffset = 406;
        const int fPERatioLen = 4;

        const int fMarktCapitalOffset = 410;
        const int fMarktCapitalLen = 4;

        const int fSalesOffset = 414;
        const int fSalesLen = 4;

        const int fCashFlowOffset = 418;
        const int fCashFlowLen = 4;

        const int fCurEarnOffset = 422;
        const int fCurEarnLen = 4;

        const int fDilEarnOffset = 426;
        const int fDilEarnLen = 4;

        const int fLast12Offset = 430;
        const int fLast12Len = 4;

        const int fEps3ygOffset = 434;
        const int fEps3ygLen = 4;

        const int fEps5ygOffset = 438;
        const int fEps5ygLen = 4;

        const int fNextEarnOffset = 442;
        const int fNextEarnLen = 4;

        const int fPriorEarnOffset = 446;
        const int fPriorEarnLen = 4;

        const int tPriorDateOffset = 450;
        const int tPriorDateLen = 4;

        const int fEarnYearOffset = 454; // 20
        const int fEarnYearLen = 20;

        /// <summary>
        /// Bytes 486 to 493, the fourth and fifth slots of this block, are also read directly by
        /// Ceiling and Floor.
        /// </summary>
        const int fEquityOffset = 474; // 20
        const int fEquityLen = 20;

        const int fBookValPSOffset = 494;
        const int fBookValPSLen = 4;

        const int fADRratioOffset = 498;
        const int fADRratioLen = 4;

        const int fSplitOffset = 502; // 20
        const int fSplitLen = 20;

        const int tSplitDateOffset = 522; // 20
        const int tSplitDateLen = 20;

        const int szIntEarnCommOffset = 542; //48
        const int szIntEarnCommLen = 48;

        const int szIntEarnPeriodOffset = 590; //48
        const int szIntEarnPeriodLen = 48;

        const int szEarnCommOffset = 638; //48
        const int szEarnCommLen = 48;

        const int szFinCommOffset = 686; //48
        const int szFinCommLen = 48;

        const int szCredRatingOffset = 734; //8
        const int szCredRatingLen = 8;

        const int szCRatOrgOffset = 742; //4
        const int szCRatOrgLen = 4;

        const int szGroupDescOffset = 746; //32
        const int szGroupDescLen = 32;

        // FD Gen messages continue from here 

        const int szGen1Offset = 778; //64
        const int szGen1Len = 64;

        const int szGen2Offset = 842; //64
        const int szGen2Len = 64;

        const int szBusDescOffset = 906; //32
        const int szBusDescLen = 32;

            // this should always be the end of the 64 long message
        const int pPrev1WOffset = 938;
        /// <summary>
        /// From 938 to 969 the layout is eight consecutive four-byte values, ending where the
        /// twelve-byte string at 970 begins.
        /// </summary>
        const int pPrev1WLen = 4;

        const int pPrev1MOffset = 942;
        const int pPrev1MLen = 4;

        const int pPrev3MOffset = 946;
        const int pPrev3MLen = 4;

        const int pPrevYearOffset = 950;
        const int pPrevYearLen = 4;

        const int lPrevAvgVol5DOffset = 954;
        const int lPrevAvgVol5DLen = 4;

        const int lAvgVol5DOffset = 958;
        const int lAvgVol5DLen = 4;

        const int lPrevOIOffset = 962;
        const int lPrevOILen = 4;

        const int lPrevAvgVal5DOffset = 966;
        const int lPrevAvgVal5Len = 4;

        /// <summary>
        /// This twelve-byte string and the three six-byte fields after it break the four-byte
        /// rhythm; the six-byte values are read with unpack6ByteNum into a long.
        /// </summary>
        const int underlyingByIssuerOffset = 970;
        const int underlyingByIssuerLen = 12;

        const int actualLShareOffset = 982;
        const int actualLShareLen = 6;

        const int actualSumVol4DOffset = 988;
        const int actualSumVol4DLen = 6;

        const int actualPrevAvgVol5DOffset = 994;
        const int actualPrevAvgVol5DLen = 6;

        const int fDERatioOffset = 1000;
        const int fDERatioLen = 4;

        const int fRoEOffset = 1004;
        const int fRoELen = 4;

        const int fRoAOffset = 1008;
        const int fRoALen = 4;

        const int fNetPMarginOffset = 1012;
        const int fNetPMarginLen = 4;

        const int fFATurnoverOffset = 1016;
        const int fFATurnoverLen = 4;

        /// <summary>
        /// Last field of the layout: 1020 + 4 = 1024, so a message needs at least 1024 bytes for
        /// every getter to stay inside the buffer.
        /// </summary>
        const int fTATurnoverOffset = 1020;
        const int fTATurnoverLen = 4;

        #endregion

        /// <summary>
        /// Private copy of the message that every getter decodes from.
        /// </summary>
        readonly byte[] myData;

        /// <summary>
        /// The length of msg is not compared with the layout, so callers must pass a buffer long
        /// enough for every field they will read.
        /// </summary>
        internal LegacyFundamentalData(byte[] msg)
        {
            // Copying into a fresh array means later reuse or changes of the caller's buffer do
            // not alter the values this instance reports.
            myData = new byte[msg.Length];
            msg.CopyTo(myData, 0);
        }

                
        public override String Symbol
        {
            // unpackString is given only the start offset, so BytePacker decides where the text
            // ends; szSymbolLen is not passed.
            get { return Util.BytePacker.unpackString(myData, szSymbolOffset); }
        }

        public override int Inum
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, iNumOffset); }
        }


        public override int Type
        {
            get { return Util.BytePacker.unpack2ByteNum(myData, typeOffset); }
        }

        public override int Exchange
        {
            get { return Util.BytePacker.unpack2ByteNum(myData, exchOffset); }
        }

        public override DateTime UpdateTime
        {
            get
            {
                // The raw four-byte count is handed to AspenDate.minsSince1900Factory; the same
                // conversion is used for every DateTime property here, including EarnRefYear.
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tUpdateTimeOffset));
            }
        }

        public override String OpSymbol
        {
            get { return Util.BytePacker.unpackString(myData, szOpSymbolOffset); }
        }

        public override String UnderlyingByIssuer
        {
            // Reads the twelve-byte string at offset 970, near the end of the layout, although the
            // property sits among the early fields.
            get { return Util.BytePacker.unpackString(myData, underlyingByIssuerOffset); }
        }

        public override String Leap1
        {
            get { return Util.BytePacker.unpackString(myData, szLeap1Offset); }
        }

        public override String Leap2
        {
            get { return Util.BytePacker.unpackString(myData, szLeap2Offset); }
        }

        public override String Leap3
        {
            get { return Util.BytePacker.unpackString(myData, szLeap3Offset); }
        }

        public override String Leap4
        {
            get { return Util.BytePacker.unpackString(myData, szLeap4Offset); }
        }

        public override String Rank
        {
            get { return Util.BytePacker.unpackString(myData, cRankOffset); }
        }

        public override int Group
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, lGroupOffset); }
        }

        public override float FiveYearGrowth
        {
            // BitConverter.ToSingle uses the machine's byte order, whereas the integer fields are
            // decoded by BytePacker.
            get { return BitConverter.ToSingle(myData, fFiveYearGrowthOffset); }
        }

        public override int PercentHeld
        {
            get
            {

                // The global FlexLargeVol flag is read on every call, so the source of this value
                // can differ between two reads of the same instance.
                if (API.Main.UberMgr.Instance.CoreMain.FlexLargeVol)
                {
                    // Derives the value from the six-byte ActualLShare rounded to the nearest
                    // hundred: 12,345 gives (12,345 + 50) / 100 = 123 in integer division, and
                    // 12,350 gives 124. The long result is then cast to int.
                    return (int) ((this.ActualLShare + 50)/100);
                }
                else
                {
                    // Without the flag, the four bytes at the percent-held offset are returned;
                    // with it, those same bytes become the high word of PrevAVGVal5D instead.
                    return Util.BytePacker.unpack4ByteNum(myData, lPercentHeldOffset);
                }
            }
        }

        public override int SharesOut
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, ulSharesOutOffset); }
        }

        public override int Preferred
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, ulPreferredOffset); }
        }

        public override int TreasuryShares
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, ulTresSharesOffset); }
        }

        public override int SharesShort
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, ulSharesShortOffset); }
        }

        public override int Beta
        {
            get
            {
                // A raw zero is reported as NoNum; any other value, negatives included, is
                // returned unchanged.
                int i = (int)Util.BytePacker.unpack4ByteNum(myData, fBetaOffset);
                return i != 0 ? i : NoNum;
            }
        }

        public override float ProfitMargin
        {
            get { return BitConverter.ToSingle(myData, fProfitMarginOffset); }
        }

        public override int AverageDailyVolume
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, ulAveDayVolOffset); }
        }

        public override int Hi52
        {
            get
            {
                // Same zero-to-NoNum mapping as Beta, which Lo52, CashFlow and DilEarn also use;
                // the other price fields such as CalendarYearHi return zero as read.
                int i = Util.BytePacker.unpack4ByteNum(myData, pHi52Offset);
                return i != 0 ? i : NoNum;
            }
        }


        public override DateTime Hi52Date
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tHi52DateOffset));
            }
        }

        public override int Lo52
        {
            get
            {
                int i = Util.BytePacker.unpack4ByteNum(myData, pLo52Offset);
                return i != 0 ? i : NoNum;
            }
        }

        public override DateTime Lo52Date
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tLo52DateOffset));
            }
        }

        public override int CalendarYearHi
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pCYHiOffset); }
        }

        public override int CalendarYearLo
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pCYLoOffset); }
        }

        public override int LifeTimeHi
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pLifeTimeHiOffset); }
        }

        public override int LifeTimeLo
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pLifeTimeLoOffset); }
        }

        public override int YearEndClose
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pYearEndCloseOffset); }
        }

        public override String WebAddress
        {
            get { return Util.BytePacker.unpackString(myData, szWWWaddressOffset); }
        }

        public override DateTime CalendarYearHiDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tCYHiDateOffset));
            }
        }

        public override DateTime CalendarYearLoDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tCYLoDateOffset));
            }
        }

        public override int ContractHi
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pContractHiOffset); }
        }

        public override int ContractLo
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pContractLoOffset); }
        }


        public override DateTime ConHiDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tConHiDateOffset));
            }
        }

        public override DateTime ConLoDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tConLoDateOffset));
            }
        }

        public override int SIC
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, lSICOffset); }
        }

        public override String SPindx
        {
            get { return Util.BytePacker.unpackString(myData, cSPindxOffset); }
        }

        public override int DivYield
        {
            // Decoded as a four-byte integer, not as a float.
            get { return Util.BytePacker.unpack4ByteNum(myData, fDivYieldOffset); }
        }

        public override int DivPerYear
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, lDivYearOffset); }
        }

        public override float ExDiv
        {
            get { return BitConverter.ToSingle(myData, fExDivOffset); }
        }

        public override DateTime ExDivDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tExDivDateOffset));
            }
        }

        public override int DivRefYear
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, lDivRefYearOffset); }
        }

        protected override int Div(int i)
        {
            // Element i of the five-element dividend block: i = 2 reads bytes 282 to 285 (274 +
            // 2*4). Callers must keep i in 0 to 4; i = 5 would land on 294, the first dividend
            // date.
            return Util.BytePacker.unpack4ByteNum(myData, fDivOffset + i*4);
        }

        protected override DateTime DivDate(int i)
        {
            // Steps four bytes per element over the date block at 294 and converts each count with
            // the same time factory as UpdateTime.
            return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tDivDateOffset + i*4));
        }

        protected override float DivYear(int i)
        {
            // Float elements of the block at 314, read with BitConverter.ToSingle at 314 + i*4.
            return BitConverter.ToSingle(myData, fDivYearOffset + i*4);
        }

        public override DateTime DivRecDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tDivRecDateOffset));
            }
        }

        public override DateTime EarnRefYear
        {
            get
            {
                // This field is converted through the time factory like the date fields, whereas
                // DivRefYear is returned as a raw integer.
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, lEarnRefYearOffset));
            }
        }

        public override String YearEnd
        {
            get { return Util.BytePacker.unpackString(myData, cYearEndOffset); }
        }

        public override DateTime EarnReportDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tEarnReportDateOffset));
            }
        }

        public override float CurAssets
        {
            get { return BitConverter.ToSingle(myData, fCurAssetsOffset); }
        }

        public override float CurLiab
        {
            get { return BitConverter.ToSingle(myData, fCurLiabOffset); }
        }

        public override float LongTermDebt
        {
            get { return BitConverter.ToSingle(myData, fLongTermOffset); }
        }

        public override float TotalDebt
        {
            get { return BitConverter.ToSingle(myData, fTotalDebtOffset); }
        }

        protected override float Revenues(int i)
        {
            // i = 4 reads bytes 382 to 385, the same bytes FreeFloat decodes as an integer.
            return BitConverter.ToSingle(myData, fRevenuesOffset + i*4);
        }

        protected override float NetIncome(int i)
        {
            // Same five-slot stepping over the block at 386; i = 5 would reach 406, the first byte
            // of the price-earnings field.
            return BitConverter.ToSingle(myData, fNetIncomeOffset + i*4);
        }

        public override int FreeFloat
        {
            // The literal offset 382 falls inside the revenues block (366 + 4*4), so this integer
            // and Revenues(4) read the same four bytes.
            get { return Util.BytePacker.unpack4ByteNum(myData, 382); }
        }

        public override int PERatio
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fPERatioOffset); }
        }

        public override int MarketCapital
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fMarktCapitalOffset); }
        }

        public override int Sales
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fSalesOffset); }
        }

        public override int CashFlow
        {
            get
            {
                int i = Util.BytePacker.unpack4ByteNum(myData, fCashFlowOffset);
                return i != 0 ? i : NoNum;
            }
        }

        public override int CurEarn
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fCurEarnOffset); }
        }

        public override int DilEarn
        {
            get
            {
                int i = Util.BytePacker.unpack4ByteNum(myData, fDilEarnOffset);
                return i != 0 ? i : NoNum;
            }
        }

        public override float Last12
        {
            get { return BitConverter.ToSingle(myData, fLast12Offset); }
        }

        public override float Eps3yg
        {
            get { return BitConverter.ToSingle(myData, fEps3ygOffset); }
        }

        public override float Eps5yg
        {
            get { return BitConverter.ToSingle(myData, fEps5ygOffset); }
        }

        public override int NextEarn
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fNextEarnOffset); }
        }

        public override float PriorEarn
        {
            get { return BitConverter.ToSingle(myData, fPriorEarnOffset); }
        }

        public override DateTime PriorDate
        {
            get
            {
                return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tPriorDateOffset));
            }
        }

        protected override float EarnYear(int i)
        {
            // Same indexed pattern over the 20-byte block at 454.
            return BitConverter.ToSingle(myData, fEarnYearOffset + i*4);
        }

        protected override float Equity(int i)
        {
            // i = 3 and i = 4 start at 486 and 490, the bytes Ceiling and Floor read as integers.
            return BitConverter.ToSingle(myData, fEquityOffset + i*4);
        }

        public override int BookValPS
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fBookValPSOffset); }
        }

        public override float ADRratio
        {
            get { return BitConverter.ToSingle(myData, fADRratioOffset); }
        }

        protected override float Split(int i)
        {
            // Split values at 502 + i*4; SplitDate reads the matching time at 522 + i*4 with the
            // same index.
            return BitConverter.ToSingle(myData, fSplitOffset + i*4);
        }

        protected override DateTime SplitDate(int i)
        {
            return AspenDate.minsSince1900Factory(Util.BytePacker.unpack4ByteNum(myData, tSplitDateOffset + i * 4));
        }

        public override String IntEarnComm
        {
            get { return Util.BytePacker.unpackString(myData, szIntEarnCommOffset); }
        }

        public override String IntEarnPeriod
        {
            get { return Util.BytePacker.unpackString(myData, szIntEarnPeriodOffset); }
        }

        public override String EarnComm
        {
            get { return Util.BytePacker.unpackString(myData, szEarnCommOffset); }
        }

        public override String FinComm
        {
            get { return Util.BytePacker.unpackString(myData, szFinCommOffset); }
        }

        public override String CredRating
        {
            get { return Util.BytePacker.unpackString(myData, szCredRatingOffset); }
        }

        public override String CRatOrg
        {
            get { return Util.BytePacker.unpackString(myData, szCRatOrgOffset); }
        }

        public override String GroupDesc
        {
            get { return Util.BytePacker.unpackString(myData, szGroupDescOffset); }
        }

        public override String Gen1
        {
            get { return Util.BytePacker.unpackString(myData, szGen1Offset); }
        }

        public override String Gen2
        {
            get { return Util.BytePacker.unpackString(myData, szGen2Offset); }
        }

        public override String BusDesc
        {
            get { return Util.BytePacker.unpackString(myData, szBusDescOffset); }
        }

        // this should always be the end of the 64 long message

        public override int Ceiling
        {
            // The literal 486 is the fourth slot of the equity block (474 + 3*4), so this shares
            // its bytes with Equity(3).
            get { return Util.BytePacker.unpack4ByteNum(myData, 486); }
        }

        public override int Floor
        {
            // 490 is 474 + 4*4, the bytes of Equity(4).
            get { return Util.BytePacker.unpack4ByteNum(myData, 490); }
        }

        public override int PrevMonth
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pPrev1MOffset); }
        }

        public override int PrevWeek
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pPrev1WOffset); }
        }

        public override int PrevYear
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pPrevYearOffset); }
        }

        public override int Prev3Months
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, pPrev3MOffset); }
        }

        public override int PrevAVGVol5D
        {
            get
            {
                // With the flag, uses the six-byte ActualPrevAVGVol5D rounded to the nearest
                // hundred as PercentHeld does; otherwise the four-byte field at 954.
                return API.Main.UberMgr.Instance.CoreMain.FlexLargeVol ? (int) ((this.ActualPrevAVGVol5D + 50)/100) : Util.BytePacker.unpack4ByteNum(myData, lPrevAvgVol5DOffset);
            }
        }

        public override int PrevOI
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, lPrevOIOffset); }
        }

        public override int AVGVol5D
        {
            get
            {
                // With the flag, derives the value from ActualSumVol4D, rounded to the nearest
                // hundred; otherwise returns the four-byte field at 958.
                return API.Main.UberMgr.Instance.CoreMain.FlexLargeVol ? (int) ((this.ActualSumVol4D + 50)/100) : Util.BytePacker.unpack4ByteNum(myData, lAvgVol5DOffset);
            }
        }

        public override long PrevAVGVal5D
        {
            get
            {
                long result;
                
                if (API.Main.UberMgr.Instance.CoreMain.FlexLargeVol)
                {
                    // With the flag, builds a 64-bit value: the four bytes at the percent-held
                    // offset form the high word and the four bytes at 966 the low word.
                    result = Util.BytePacker.unpack4ByteNum(myData, lPercentHeldOffset);
                    // Shifting after the assignment moves the high word into bits 32 to 63; the
                    // sign-extended upper bits from the int-to-long conversion are shifted out.
                    result <<= 32;
                    // ReSharper disable RedundantCast
                    result |= (UInt32) Util.BytePacker.unpack4ByteNum(myData, lPrevAvgVal5DOffset);
                    // ReSharper restore RedundantCast
                }
                else // just use the available bits from the 8 byte area
                {
                    // ReSharper disable RedundantCast
                    result = (UInt32) Util.BytePacker.unpack4ByteNum(myData, lPrevAvgVal5DOffset);
                    // ReSharper restore RedundantCast
                }
                // In the flag case, a high word of 1 and a low word of -1 (0xFFFFFFFF) give
                // 0x1FFFFFFFF = 8,589,934,591. Without the UInt32 cast, the low word would
                // sign-extend and the OR would set every high bit. In the other branch, the same
                // cast keeps the result between 0 and 4,294,967,295.
                return result;
            }
        }

        public override long ActualLShare
        {
            get
            {
                // Reads six bytes into a long; the fixed value 0x800000000002 is mapped to
                // NoNumLong, and every other value is returned as read.
                long lResult = Util.BytePacker.unpack6ByteNum(myData, actualLShareOffset);
                return lResult != 0x800000000002 ? lResult : InstrumentData.NoNumLong;
            }
        }

        public override long ActualSumVol4D
        {
            get
            {
                long lResult = Util.BytePacker.unpack6ByteNum(myData, actualSumVol4DOffset);
                // Same sentinel mapping as ActualLShare; AVGVol5D rounds this value when the flag
                // is set.
                return lResult != 0x800000000002 ? lResult : InstrumentData.NoNumLong;
            }
        }


        public override long ActualPrevAVGVol5D
        {
            get
            {
                long lResult = Util.BytePacker.unpack6ByteNum(myData, actualPrevAvgVol5DOffset);
                // Same sentinel mapping as ActualLShare; PrevAVGVol5D rounds this value when the
                // flag is set.
                return lResult != 0x800000000002 ? lResult : InstrumentData.NoNumLong;
            }
        }


        public override int DERatio
        {
            // Like the other ratio fields at the end of the layout, this is decoded as a four-byte
            // integer even though its offset name carries the f prefix.
            get { return Util.BytePacker.unpack4ByteNum(myData, fDERatioOffset); }
        }

        public override int RoE
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fRoEOffset); }
        }

        public override int RoA
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fRoAOffset); }
        }

        public override int NetPMargin
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fNetPMarginOffset); }
        }

        public override int FATurnover
        {
            get { return Util.BytePacker.unpack4ByteNum(myData, fFATurnoverOffset); }
        }

        public override int TATurnover
        {
            // Reads the final four bytes of the record, 1020 to 1023.
            get { return Util.BytePacker.unpack4ByteNum(myData, fTATurnoverOffset); }
        }
    }
}
