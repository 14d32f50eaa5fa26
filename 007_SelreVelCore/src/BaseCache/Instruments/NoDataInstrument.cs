/*
 * Supplies an InstrumentData for a symbol that has no market data behind it: it keeps the symbol
 * and description given at construction and answers almost every other field with a fixed empty
 * value, such as InstrumentData.NoNum, InstrumentData.NoNumLong, zero, false, an empty or null
 * string, or AspenDate.NO_DATE. Its only changing state is the description, an inum set through
 * SetInum, and a sorted dictionary of open/close times that starts with one all-day entry. Most
 * property setters and Set methods discard what they are given, so a value read back is the fixed
 * one and not the one written. The two flex notice update methods return null rather than another
 * InstrumentData.
 */
using System.Collections.Generic;
using SelreVel.Core.API;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.Msg;
using System;

namespace SelreVel.Core.BaseCache.Instruments
{
    class NoDataInstrument : InstrumentData
    {
        /// <summary>
        /// Open/close schedules keyed by period index. The constructor stores one entry at key 0
        /// and setOpenCloseTime adds or replaces entries. Its Count is both the value of MaxPeriods
        /// and the bound that getOpenCloseTime checks, so adding a new key changes both.
        /// </summary>
        IDictionary<int, OpenCloseTime> noDataOpenCloseTimes;
        /// <summary>
        /// Backing value for ServerInum. The constructor sets it to 0 and only SetInum changes it,
        /// because the ServerInum setter discards its value.
        /// </summary>
        private int inum;


        /// <summary>
        /// Ignores both the notice and the flexLargeVolume flag and changes no field. The caller
        /// gets null back instead of an updated instrument.
        /// </summary>
        internal override InstrumentData UpdateFromFlexExtendedNotice(Msg.FlexNetNotice.FlexExtendedNotice notice, bool flexLargeVolume)
        {
            return null;
        }

        /// <summary>
        /// Like the extended notice update, the price notice and serverInfo are unused, nothing is
        /// stored, and the result is null.
        /// </summary>
        internal override InstrumentData UpdateFromFlexPriceNotice(Msg.FlexNetNotice.FlexPriceNotice notice, API.ServerConnection.ServerInfo serverInfo)
        {
            return null;
        }

        /// <summary>
        /// Writes the base symbol and description fields directly and seeds the schedule. Other
        /// state is left at its defaults until SetInum, SetDescription, the Description setter or
        /// setOpenCloseTime is called.
        /// </summary>
        internal NoDataInstrument(string symbol, string description)
        {
            // The base field is assigned here because the Symbol setter below discards its value.
            // Construction is therefore the only point where the symbol is set in this class.
            base.mySymbol = symbol;
            base.myDescription = description;

            // The arguments are in the same order that setOpenCloseTime passes (openTime,
            // closeTime, tZ). This entry therefore has open 0, close 1439 and zone 0, and the
            // variable name marks it as the whole-day schedule.
            OpenCloseTime allDaySchedule = new OpenCloseTime(0, 1439, 0);
            // A dictionary keyed by index lets setOpenCloseTime write any index without first
            // filling the ones below it.
            noDataOpenCloseTimes = new AGSortedDictionary<int, OpenCloseTime>();
            // Seeding key 0 gives the instrument a schedule as soon as it exists. MaxPeriods
            // starts at 1, and getOpenCloseTime(0) returns this entry until setOpenCloseTime(0,
            // ...) replaces it.
            noDataOpenCloseTimes[0] = allDaySchedule;

            // Starts at 0. The ServerInum summary explains why a distinct value is later given
            // through SetInum.
            inum = 0;
        }


        /// <summary>
        /// No legacy contract bytes exist, so callers get null here and not an empty array.
        /// </summary>
        internal override byte[] LegacyContractRawBytes
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Zero, which matches the absent byte array returned by LegacyContractRawBytes.
        /// </summary>
        internal override int LegacyInstrumentSize
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Follows the schedule dictionary. After construction it is 1. If setOpenCloseTime(1, ...)
        /// is then called it becomes 2, but setOpenCloseTime(0, ...) only replaces the first entry
        /// and leaves it at 1.
        /// </summary>
        public override int MaxPeriods
        {
            get { return noDataOpenCloseTimes.Count; }
        }

        /// <summary>
        /// Reports four bid/ask levels, yet getStockBid and getStockAsk return BidAsk.Empty for
        /// every index and the stock bid/ask set methods discard their values. Every level the base
        /// class reads is therefore empty.
        /// </summary>
        public override int MaxBidAsk
        {
            get { return 4; }
        }

        /// <summary>
        /// Unlike the other limits fixed in this class, this one passes through the inherited
        /// MAX_BID_ASK_DELTA constant.
        /// </summary>
        public override int MaxBidAskDelta
        {
            get { return MAX_BID_ASK_DELTA; }
        }

        /// <summary>
        /// Reports no dividend slots, although getDividend still answers any index with a new
        /// zeroed Dividend.
        /// </summary>
        public override int MaxDivs
        {
            get { return 0; }
        }

        /// <summary>
        /// Zero forward slots; getForward returns 0 for any index anyway.
        /// </summary>
        public override int MaxForwards
        {
            get { return 0; }
        }

        /// <summary>
        /// Zero session high/low slots; getSesHigh and getSesLow return InstrumentData.NoNum for
        /// any index regardless.
        /// </summary>
        public override int MaxSesHighLows
        {
            get { return 0; }
        }

        

        /// <summary>
        /// The getter always returns 0 and both this setter and SetExchNum ignore their value, so
        /// no path changes the exchange number.
        /// </summary>
        public override int ExchNum
        {
            get { return 0; }
            set {  }
        }

        internal override void SetExchNum(int value)
        {
        }

        /// <summary>
        /// Fixed at InstrumentType.UNKNOWN, and assignments through the setter have no effect.
        /// </summary>
        public override InstrumentType InstType
        {
            get { return InstrumentType.UNKNOWN; }
            set { }
        }

        /// <summary>
        /// No-data instruments have a bit of a "fake" inum so that they can be uniquely added to a
        /// pool of various other no data instruments. The edge case here is for the front end for us
        /// to handle the case where a 0 inum comes back as data and we don't want to allow that data
        /// to overwrite our front end snap quote.
        /// </summary>
        public override int ServerInum
        {
            get { return inum; }
            set { }
        }

        /// <summary>
        /// The only writer of inum, since the ServerInum setter is empty. For example, after
        /// SetInum(5), ServerInum reads 5; a later ServerInum = 7 leaves it at 5.
        /// </summary>
        internal void SetInum(int inum)
        {
            this.inum = inum;
        }

        /// <summary>
        /// Returns the symbol stored by the constructor. The setter ignores its value, so the
        /// symbol cannot change after construction.
        /// </summary>
        internal override string Symbol
        {
            get { return mySymbol; }
            set { }
        }

        /// <summary>
        /// One of the few writable values here. This setter and SetDescription both write
        /// myDescription, so either route changes what this getter returns. The Desc property
        /// further down returns null regardless.
        /// </summary>
        internal override string Description
        {
            get { return myDescription; }
            set { myDescription = value; }
        }

        /// <summary>
        /// Has the same effect as the Description setter and is reachable from internal code.
        /// </summary>
        internal void SetDescription(string newDesc)
        {
            myDescription = newDesc;
        }

        /// <summary>
        /// Always false, so this instrument never reports itself as flex whatever is assigned.
        /// </summary>
        public override bool IsFlex
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Reads 0.0f. Both this setter and SetDollars discard the value.
        /// </summary>
        public override float Dollars
        {
            get { return 0.0f; }
            set { }
        }

        public override void SetDollars(float value)
        {
        }

        public override int Volatility
        {
            get { return 0; }
            set { }
        }

        internal override void SetVolatility(int value)
        {
        }

        public override int TradeFlags
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Getter only, fixed at 0.
        /// </summary>
        public override byte SubExchange
        {
            get { return 0; }
        }

        public override InstEnums.TradeRules TradeRules
        {
            get { return InstEnums.TradeRules.NO_TRULES; }
            set { }
        }

        /// <summary>
        /// Reports SCALE_1_DECIMAL even though ScaleFactor further down reports 0. The setter and
        /// SetScale both discard changes, so these two answers never meet.
        /// </summary>
        public override InstEnums.ScaleFactors Scale
        {
            get { return InstEnums.ScaleFactors.SCALE_1_DECIMAL; }
            set { }
        }

        internal override void SetScale(InstEnums.ScaleFactors value)
        {
        }

        public override bool Delayed
        {
            get { return false; }
            set { }
        }

        public override bool CashSettlement
        {
            get { return false; }
            set { }
        }

        public override bool UserExpire
        {
            get { return false; }
            set { }
        }

        public override int TSAdjust
        {
            get { return 0; }
            set { }
        }

        public override bool Shift
        {
            get { return false; }
            set { }
        }

        public override bool Base100
        {
            get { return false; }
            set { }
        }

        internal override void SetBase100(bool value)
        {
        }

        public override bool Half64ths
        {
            get { return false; }
            set { }
        }

        public override bool InInfoFile
        {
            get { return false; }
            set { }
        }

        public override bool YesterdaysVol
        {
            get { return false; }
            set { }
        }

        public override bool YesterdaysOI
        {
            get { return false; }
            set { }
        }

        public override int HolidayID
        {
            get { return 0; }
            set { }
        }

        public override int Usage
        {
            get { return 0; }
            set { }
        }

        public override int CurrencyType
        {
            get { return 0; }
            set { }
        }

        internal override void SetCurrencyType(int value)
        {
        }

        public override int Tickstamp
        {
            get { return 0; }
            set { }
        }

        public override int Cycle
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Returns AspenDate.NO_DATE, the same empty date used by LastTime and HoldTime. Expire
        /// uses DateTime.MinValue instead.
        /// </summary>
        public override DateTime UpDOC
        {
            get { return AspenDate.NO_DATE; }
            set { }
        }

        /// <summary>
        /// The core price fields from Last through Open return InstrumentData.NoNum rather than 0,
        /// so code that tests for NoNum treats them as absent.
        /// </summary>
        public override int Last
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Trade
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Bid
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Ask
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int High
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Low
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Prev
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Net
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Open
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        /// <summary>
        /// Returns 0, not InstrumentData.NoNum, so a check against NoNum does not flag VWAP as
        /// missing.
        /// </summary>
        public override int VWAP
        {
            get { return 0; }
        }

        public override DateTime LastTime
        {
            get { return AspenDate.NO_DATE; }
            set { }
        }

        /// <summary>
        /// The long-valued fields use InstrumentData.NoNumLong as their empty value, in the same
        /// way the int prices use NoNum.
        /// </summary>
        public override long Value
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        /// <summary>
        /// All seven stock bid/ask set methods in this group discard their index and value. This is
        /// why the getStockBid and getStockAsk results never change.
        /// </summary>
        protected override void setStockBidAskBase(int value)
        {
        }

        protected override void setStockBidDelta(int indx, int value)
        {
        }

        protected override void setStockAskDelta(int indx, int value)
        {
        }

        protected override void setStockBidSize(int indx, int value)
        {
        }

        protected override void setStockAskSize(int indx, int value)
        {
        }

        protected override void setStockBidTB(int indx, int value)
        {
        }

        protected override void setStockAskTB(int indx, int value)
        {
        }

        public override int ScaleFactor
        {
            get { return 0; }
            set { }
        }

        public override bool MultDiv
        {
            get { return false; }
            set { }
        }

        public override bool Volume1
        {
            get { return false; }
            set { }
        }

        public override bool SpansWE
        {
            get { return false; }
            set { }
        }

        public override bool OptHasYearCode
        {
            get { return false; }
            set { }
        }

        public override bool EquityMonthCodes
        {
            get { return false; }
            set { }
        }

        public override bool FeedSetOCA
        {
            get { return false; }
            set { }
        }

        public override bool Stale
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Volume and TVol return InstrumentData.NoNumLong, while the tick counts DnTick and UpTick
        /// below return plain 0L.
        /// </summary>
        public override long Volume
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long TVol
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long DnTick
        {
            get { return 0L; }
            set { }
        }

        public override long UpTick
        {
            get { return 0L; }
            set { }
        }

        public override int High52
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Low52
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int MidPrice
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int Adjust
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        /// <summary>
        /// Builds a new zeroed BarBuffer on each read, so two reads give distinct objects, and the
        /// setter discards what is assigned.
        /// </summary>
        public override BarBuffer CBar
        {
            get { return new BarBuffer(0, 0, 0, 0, 0L, 0); }
            set { }
        }

        public override int HoldPrice
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int HoldLast
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override DateTime HoldTime
        {
            get { return AspenDate.NO_DATE; }
            set { }
        }

        public override int HoldSize
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        /// <summary>
        /// HoldBate, Bate and TradeBate all report AspenBate.LastBate.
        /// </summary>
        public override AspenBate HoldBate
        {
            get { return AspenBate.LastBate; }
            set { }
        }

        /// <summary>
        /// Getter-only averages and ATO volumes report InstrumentData.NoNum or
        /// InstrumentData.NoNumLong, depending on their type.
        /// </summary>
        public override int AvgBuy
        {
            get { return InstrumentData.NoNum; }
        }

        public override int AvgSell
        {
            get { return InstrumentData.NoNum; }
        }

        public override long ATOVolume
        {
            get { return InstrumentData.NoNumLong; }
        }

        public override int LotATOVolume
        {
            get { return InstrumentData.NoNum; }
        }

        public override int AvgDelta
        {
            get { return 0; }
            set { }
        }

        public override AspenBate Bate
        {
            get { return AspenBate.LastBate; }
            set { }
        }

        /// <summary>
        /// The long size fields report InstrumentData.NoNumLong. Their int Lot counterparts further
        /// down report InstrumentData.NoNum.
        /// </summary>
        public override long LastSize
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long TradeSize
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long BidSize
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long AskSize
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        /// <summary>
        /// The time-of-day fields for trade, bid and ask are fixed at 0.
        /// </summary>
        public override int TradeTOD
        {
            get { return 0; }
            set { }
        }

        public override int BidTOD
        {
            get { return 0; }
            set { }
        }

        public override int AskTOD
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// No ticks are reported, matching a tick buffer length of zero; getTick only ever produces empty ticks.
        /// </summary>
        public override int TickCnt
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// The exchange fields for last, trade, bid and ask all read 0.
        /// </summary>
        public override int LastExch
        {
            get { return 0; }
            set { }
        }

        public override int TradeExch
        {
            get { return 0; }
            set { }
        }

        public override int BidExch
        {
            get { return 0; }
            set { }
        }

        public override int AskExch
        {
            get { return 0; }
            set { }
        }

        public override int Condition
        {
            get { return 0; }
            set { }
        }

        public override int XLists
        {
            get { return 0; }
            set { }
        }

        public override bool CheckTics
        {
            get { return false; }
            set { }
        }

        public override bool NewDay
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Always false, so the instrument never reports itself as active; the flag fields that
        /// follow are likewise fixed at false.
        /// </summary>
        public override bool Active
        {
            get { return false; }
            set { }
        }

        public override bool OptUList
        {
            get { return false; }
            set { }
        }

        public override bool VolFlag
        {
            get { return false; }
            set { }
        }

        public override bool NewsAlert
        {
            get { return false; }
            set { }
        }

        public override bool High52Alert
        {
            get { return false; }
            set { }
        }

        public override bool Low52Alert
        {
            get { return false; }
            set { }
        }

        public override bool InBasket
        {
            get { return false; }
            set { }
        }

        public override bool WSInSync
        {
            get { return false; }
            set { }
        }

        public override bool ChkRap
        {
            get { return false; }
            set { }
        }

        public override bool FeedRsvd1
        {
            get { return false; }
            set { }
        }

        public override bool FeedRsvd2
        {
            get { return false; }
            set { }
        }

        public override AspenBate TradeBate
        {
            get { return AspenBate.LastBate; }
            set { }
        }

        public override int MinTick
        {
            get { return 0; }
            set { }
        }

        internal override void SetMinTick(int value)
        {
        }

        internal override void pack_Expire(int value)
        {
        }

        /// <summary>
        /// Reads 0, and its setter, like setStockBidAskBase, ignores the value.
        /// </summary>
        public override int BidAskBase
        {
            get { return 0; }
            set { }
        }

        public override int EPS
        {
            get { return 0; }
            set { }
        }

        public override int DivType
        {
            get { return 0; }
            set { }
        }

        public override int MarketCenter
        {
            get { return 0; }
            set { }
        }

        public override int BidTickInd
        {
            get { return 0; }
            set { }
        }

        public override int TradeSide
        {
            get { return 0; }
            set { }
        }

        public override float Yield
        {
            get { return 0.0f; }
            set { }
        }

        public override int Status
        {
            get { return 0; }
            set { }
        }

        public override float BYield
        {
            get { return 0.0f; }
            set { }
        }

        public override float AYield
        {
            get { return 0.0f; }
            set { }
        }

        public override float YieldHst
        {
            get { return 0.0f; }
            set { }
        }

        public override float YieldChg
        {
            get { return 0.0f; }
            set { }
        }

        public override int Coupon
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Issuer, Bank, ContribID and USymb return an empty string. BigLot_Ext, OddLot_Ext, Notes,
        /// Desc and ActualSymbol return null, so callers must handle both forms.
        /// </summary>
        public override string Issuer
        {
            get { return ""; }
            set { }
        }

        public override int Rating
        {
            get { return 0; }
            set { }
        }

        public override int Payments
        {
            get { return 0; }
            set { }
        }

        public override int Mature
        {
            get { return 0; }
            set { }
        }

        public override int CallDate
        {
            get { return 0; }
            set { }
        }

        public override string Bank
        {
            get { return ""; }
            set { }
        }

        public override int FxDOC
        {
            get { return 0; }
            set { }
        }

        public override int FxMod
        {
            get { return 0; }
            set { }
        }

        public override int FxPre
        {
            get { return 0; }
            set { }
        }

        public override int FxPost
        {
            get { return 0; }
            set { }
        }

        public override int TS1Low
        {
            get { return 0; }
            set { }
        }

        public override int FwdTerm
        {
            get { return 0; }
            set { }
        }

        public override string ContribID
        {
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Settle, OI, Close and Close2 read 0, while Prev and Open read InstrumentData.NoNum, so
        /// the two kinds of empty differ between these fields.
        /// </summary>
        public override int Settle
        {
            get { return 0; }
            set { }
        }

        public override long OI
        {
            get { return 0L; }
            set { }
        }

        public override int Open2
        {
            get { return 0; }
            set { }
        }

        public override int Close
        {
            get { return 0; }
            set { }
        }

        public override int Close2
        {
            get { return 0; }
            set { }
        }

        public override int TotOI
        {
            get { return 0; }
            set { }
        }

        public override int TotVol
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Uses DateTime.MinValue rather than AspenDate.NO_DATE. SetExpire and pack_Expire also
        /// discard their value.
        /// </summary>
        public override DateTime Expire
        {
            get { return DateTime.MinValue; }
            set { }
        }

        internal override void SetExpire(DateTime value)
        {
        }

        /// <summary>
        /// The session Last, Open and Prev fields follow the main price fields and return
        /// InstrumentData.NoNum.
        /// </summary>
        public override int SesLast
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int SesOpen
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int SesPrev
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        /// <summary>
        /// An int field that reports InstrumentData.NoNum, unlike the long TVol, which reports
        /// InstrumentData.NoNumLong.
        /// </summary>
        public override int SesTVol
        {
            get { return InstrumentData.NoNum; }
            set {  }
        }

        public override int SesUpTick
        {
            get { return 0; }
            set { }
        }

        public override int SesDnTick
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Reads 0, and neither this setter nor SetStrike keeps a value.
        /// </summary>
        public override int Strike
        {
            get { return 0; }
            set { }
        }

        internal override void SetStrike(int value)
        {
        }

        public override float OrgStrike
        {
            get { return 0.0f; }
            set { }
        }

        public override int UScale
        {
            get { return 0; }
            set { }
        }

        public override int TimeFrame
        {
            get { return 0; }
            set { }
        }

        public override int StrikeScale
        {
            get { return 0; }
            set { }
        }

        internal override void SetStrikeScale(InstEnums.ScaleFactors value)
        {
        }

        public override bool European
        {
            get { return false; }
            set { }
        }

        internal override void SetEuropean(bool value)
        {
        }

        public override bool UserStrike
        {
            get { return false; }
            set { }
        }

        public override bool TrackingUPrice
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// These three report InstrumentData.NoNum, while the similarly named UPrice_Recent,
        /// UPrice_Bid and UPrice_Ask further down report 0.
        /// </summary>
        public override int UPriceRecent
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int UPriceBid
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int UPriceAsk
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override string USymb
        {
            get { return ""; }
            set { }
        }

        internal override void SetUSymb(string value)
        {
        }

        /// <summary>
        /// Zero, which matches a TickCnt of zero.
        /// </summary>
        public override int TickBufLen
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// OBid and OAsk each build a new OBidAsk(0, 0, 0) on every read.
        /// </summary>
        public override OBidAsk OBid
        {
            get { return new OBidAsk(0, 0, 0); }
            set { }
        }

        public override OBidAsk OAsk
        {
            get { return new OBidAsk(0, 0, 0); }
            set { }
        }

        /// <summary>
        /// SpreadLeg1 and SpreadLeg2 return new zeroed SpreadLeg objects, whereas Leg1 and Leg2
        /// further down return null.
        /// </summary>
        public override SpreadLeg SpreadLeg1
        {
            get { return new SpreadLeg(0, 0, 0, 0, 0); }
            set { }
        }

        public override SpreadLeg SpreadLeg2
        {
            get { return new SpreadLeg(0, 0, 0, 0, 0); }
            set { }
        }

        /// <summary>
        /// Ignores indx and returns a new zeroed Dividend on each call, even though MaxDivs is 0.
        /// </summary>
        protected override Dividend getDividend(int indx)
        {
            return new Dividend(0, 0, 0.0f);
        }

        /// <summary>
        /// Returns InstrumentData.NoNum for any index, as getSesLow does.
        /// </summary>
        protected override int getSesHigh(int indx)
        {
            return InstrumentData.NoNum;
        }

        protected override int getSesLow(int indx)
        {
            return InstrumentData.NoNum;
        }

        /// <summary>
        /// Ignores indx and returns 0.
        /// </summary>
        protected override int getForward(int indx)
        {
            return 0;
        }

        /// <summary>
        /// The fifth-level bid/ask price and size are getter-only and read 0.
        /// </summary>
        public override int Bid5Price
        {
            get { return 0; }
        }

        public override long Bid5Size
        {
            get { return 0L; }
        }

        public override int Ask5Price
        {
            get { return 0; }
        }

        public override long Ask5Size
        {
            get { return 0L; }
        }

        /// <summary>
        /// The Lot counters return InstrumentData.NoNum. LotProjVolume and LotBuyVolume are
        /// getter-only.
        /// </summary>
        public override int LotUpTick
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotDnTick
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotVolume
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotProjVolume
        {
            get { return InstrumentData.NoNum; }
        }

        public override int LotBuyVolume
        {
            get { return InstrumentData.NoNum; }
        }

        public override int LotLastSize
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotTradeSize
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotBidSize
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        public override int LotAskSize
        {
            get { return InstrumentData.NoNum; }
            set { }
        }

        /// <summary>
        /// The warrant and extension-symbol flags are getter-only and fixed at false.
        /// </summary>
        public override bool IsDW
        {
            get { return false; }
        }

        public override bool IsWarrant
        {
            get { return false; }
        }

        public override string PutCallType
        {
            get { return ""; }
        }

        public override bool IsExtensionSymbol
        {
            get { return false; }
        }

        public override bool HasExtensionSymbol
        {
            get { return false; }
        }

        /// <summary>
        /// Returns null rather than the stored symbol, so it does not mirror Symbol.
        /// </summary>
        public override string ActualSymbol
        {
            get { return null; }
        }

        /// <summary>
        /// The option and warrant analytics from Intrinsic through TimeDecay return
        /// InstrumentData.NoNum. Moneyness is the exception and returns an empty string.
        /// </summary>
        public override int Intrinsic
        {
            get { return InstrumentData.NoNum; }
        }

        public override string Moneyness
        {
            get { return ""; }
        }

        public override int PctMoneyness
        {
            get { return InstrumentData.NoNum; }
        }

        public override int AllInPremium
        {
            get { return InstrumentData.NoNum; }
        }

        public override int EffectiveGearing
        {
            get { return InstrumentData.NoNum; }
        }

        public override int Gearing
        {
            get { return InstrumentData.NoNum; }
        }

        public override int ExtDelta
        {
            get { return InstrumentData.NoNum; }
        }

        public override int Sensitivity
        {
            get { return InstrumentData.NoNum; }
        }

        public override int ImpliedVolatility
        {
            get { return InstrumentData.NoNum; }
        }

        public override int TimeDecay
        {
            get { return InstrumentData.NoNum; }
        }

        /// <summary>
        /// Ignores indx and builds a new tick with AspenDate.NO_DATE, zero price, zero size and
        /// AspenBate.LastBate.
        /// </summary>
        protected override TimeAndSalesTick getTick(int indx)
        {
            return new TimeAndSalesTick(AspenDate.NO_DATE, 0, 0L, AspenBate.LastBate); 
        }

        /// <summary>
        /// Besides SetInum and the description writers, this is the only method that changes state.
        /// For example, setOpenCloseTime(1, a, b, z) on a fresh instance adds key 1 and raises
        /// MaxPeriods to 2, while index 0 would replace the all-day entry.
        /// </summary>
        internal override void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ)
        {
            // Runs before the dictionary write, so the base-class clear always comes before the
            // new entry is stored.
            ClearCachedOpenCloseTimes();
            // The new entry is built from exactly the three supplied values; indx only selects the
            // key.
            OpenCloseTime waOpenClose = new OpenCloseTime(openTime, closeTime, tZ);
            noDataOpenCloseTimes[indx] = waOpenClose;
        }

        /// <summary>
        /// Guards by Count, not by key lookup, so any index at or past the number of stored entries
        /// returns null.
        /// </summary>
        protected override OpenCloseTime getOpenCloseTime(int indx)
        {
            // On a fresh instance Count is 1: index 0 returns the all-day entry and index 1
            // returns null.
            return (indx < noDataOpenCloseTimes.Count) ? noDataOpenCloseTimes[indx] : null;
        }

        /// <summary>
        /// Reports 0 even though the schedule dictionary holds at least the all-day entry.
        /// </summary>
        public override int TradingDOWs
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns BidAsk.Empty for every index, including indexes at or beyond MaxBidAsk.
        /// </summary>
        protected override BidAsk getStockBid(int indx)
        {
            return BidAsk.Empty;
        }

        protected override BidAsk getStockAsk(int indx)
        {
            return BidAsk.Empty;
        }

        /// <summary>
        /// Reports no MTAB extension support, and setBidAskExt below discards whatever is passed.
        /// </summary>
        protected override bool hasMTABExtensionSupport()
        {
            return false;
        }

        protected override void setBidAskExt(int indx, bool isAsk, int value)
        {
        }
        
        /// <summary>
        /// The historical Prev2D through Prev1Y fields read 0, unlike Prev, which reads
        /// InstrumentData.NoNum.
        /// </summary>
        public override int Prev2D
        {
            get { return 0; }
            set { }
        }

        public override int Prev1W
        {
            get { return 0; }
            set { }
        }

        public override int Prev1M
        {
            get { return 0; }
            set { }
        }

        public override int Prev3M
        {
            get { return 0; }
            set { }
        }

        public override int Prev1Y
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// The three session opens and OpenVol are fixed at 0.
        /// </summary>
        public override int SSN_Open1
        {
            get { return 0; }
            set { }
        }

        public override int SSN_Open2
        {
            get { return 0; }
            set { }
        }

        public override int SSN_Open3
        {
            get { return 0; }
            set { }
        }

        public override int OpenVol
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Ceiling and Floor read 0.
        /// </summary>
        public override int Ceiling
        {
            get { return 0; }
            set { }
        }

        public override int Floor
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// The volume and value breakdown fields from BigLot_Vol through Foreign_Value all read 0L.
        /// </summary>
        public override long BigLot_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long OddLot_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long Main_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long Foreign_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long Bid_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long Ask_Vol
        {
            get { return 0L; }
            set { }
        }

        public override long BigLot_Value
        {
            get { return 0L; }
            set { }
        }

        public override long OddLot_Value
        {
            get { return 0L; }
            set { }
        }

        public override long Main_Value
        {
            get { return 0L; }
            set { }
        }

        public override long Foreign_Value
        {
            get { return 0L; }
            set { }
        }

        /// <summary>
        /// The deal counts, dividend fields and issue counts that follow are fixed at 0.
        /// </summary>
        public override int Deals
        {
            get { return 0; }
            set { }
        }

        public override int Main_Deals
        {
            get { return 0; }
            set { }
        }

        public override int Buy_Deals
        {
            get { return 0; }
            set { }
        }

        public override int Sell_Deals
        {
            get { return 0; }
            set { }
        }

        public override int Div
        {
            get { return 0; }
            set { }
        }

        public override int Div_Date
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// BigLot_Ext and OddLot_Ext return null.
        /// </summary>
        public override string BigLot_Ext
        {
            get { return null; }
            set { }
        }

        public override string OddLot_Ext
        {
            get { return null; }
            set { }
        }

        public override int Issues_Up
        {
            get { return 0; }
            set { }
        }

        public override int Issues_Down
        {
            get { return 0; }
            set { }
        }

        public override int Issues_Unch
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Notes returns null.
        /// </summary>
        public override string Notes
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Call_Date and Fwd_Term read 0, as do the similarly named CallDate and FwdTerm above.
        /// </summary>
        public override int Call_Date
        {
            get { return 0; }
            set { }
        }

        public override int Fwd_Term
        {
            get { return 0; }
            set { }
        }

        public override int Unused_Flds
        {
            get { return 0; }
            set { }
        }

        public override int Long_Vol
        {
            get { return 0; }
            set { }
        }

        public override int Short_Vol
        {
            get { return 0; }
            set { }
        }

        public override int Prev_OI
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// These underscore-named fields read 0, whereas UPriceRecent, UPriceBid and UPriceAsk read
        /// InstrumentData.NoNum.
        /// </summary>
        public override int UPrice_Recent
        {
            get { return 0; }
            set { }
        }

        public override int UPrice_Bid
        {
            get { return 0; }
            set { }
        }

        public override int UPrice_Ask
        {
            get { return 0; }
            set { }
        }

        public override int U_Scale
        {
            get { return 0; }
            set { }
        }

        public override int Timeframe
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Leg1 and Leg2 return null, unlike SpreadLeg1 and SpreadLeg2, which return zeroed
        /// objects.
        /// </summary>
        public override SpreadLeg Leg1
        {
            get { return null; }
            set { }
        }

        public override SpreadLeg Leg2
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Returns null and ignores assignments; it does not read the description kept by
        /// Description and SetDescription.
        /// </summary>
        public override string Desc
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// IsTick is false, and assignments are ignored.
        /// </summary>
        public override bool IsTick
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The six bid and six ask Sec fields all read 0.
        /// </summary>
        public override int BidSec1
        {
            get { return 0; }
            set { }
        }

        public override int BidSec2
        {
            get { return 0; }
            set { }
        }

        public override int BidSec3
        {
            get { return 0; }
            set { }
        }

        public override int BidSec4
        {
            get { return 0; }
            set { }
        }

        public override int BidSec5
        {
            get { return 0; }
            set { }
        }

        public override int BidSec6
        {
            get { return 0; }
            set { }
        }

        public override int AskSec1
        {
            get { return 0; }
            set { }
        }

        public override int AskSec2
        {
            get { return 0; }
            set { }
        }

        public override int AskSec3
        {
            get { return 0; }
            set { }
        }

        public override int AskSec4
        {
            get { return 0; }
            set { }
        }

        public override int AskSec5
        {
            get { return 0; }
            set { }
        }

        public override int AskSec6
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// BuyVol reports InstrumentData.NoNumLong, while ProjectedVol and ProjectedPrice below
        /// read 0.
        /// </summary>
        public override long BuyVol
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long ProjectedVol
        {
            get { return 0L; }
            set { }
        }

        public override int ProjectedPrice
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// The exclude and month flag fields are fixed at 0.
        /// </summary>
        public override int ExcludeFlags1
        {
            get { return 0; }
            set { }
        }

        public override int ExMonthFlds
        {
            get { return 0; }
            set { }
        }

        public override int PMonthsFlds
        {
            get { return 0; }
            set { }
        }

        /// <summary>
        /// Returns a new SplitInfo(0.0f, 0.0f, 0) on each read, and the setter discards what is
        /// assigned.
        /// </summary>
        public override SplitInfo SplitInfo1
        {
            get  { return new SplitInfo(0.0f, 0.0f, 0); }
            set { }
        }

        /// <summary>
        /// SellVol, BuyValue and SellValue report InstrumentData.NoNumLong, matching BuyVol.
        /// </summary>
        public override long SellVol
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long BuyValue
        {
            get { return InstrumentData.NoNumLong; }
            set { }
        }

        public override long SellValue
        {
            get { return InstrumentData.NoNumLong; }
            set {  }
        }

        /// <summary>
        /// Imbalance reads 0L, while MoneyInOut below reads InstrumentData.NoNumLong.
        /// </summary>
        public override long Imbalance
        {
            get { return 0L; }
            set {  }
        }

        public override long MoneyInOut
        {
            get { return InstrumentData.NoNumLong; }
            set {  }
        }
    }
}
