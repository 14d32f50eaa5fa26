using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using AM.SelreVel.Core.API.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace AM.SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// C# abstract inherited interface to any inst descriptors.
    /// </summary>
    public abstract class InstrumentData
    {
        #region abstract methods

        /*
         * In the original java and Android implementations these are not method but fields.
         * 
         * I re-factored them into abstract methods so that I can let each concrete sub type define how
         * to read the response from the getInstDescriptor TCP command.
         * 
         */

        internal abstract byte[] LegacyContractRawBytes { get; }
        /// <summary>
        /// Subclasses supply the layout sizes. The collection getters and the depth scans use the
        /// Max values as loop bounds, so they must match the storage behind the indexed getters.
        /// </summary>
        internal abstract int LegacyInstrumentSize { get; }

        /// <summary>
        /// Sets how many sessions are read for OpenCloseTimes and how far GetTimeZone accepts a
        /// session number.
        /// </summary>
        public abstract int MaxPeriods { get; }

        /// <summary>
        /// Bound for the depth scans, the StockBids and StockAsks lists, and the indexes used by
        /// BestBidExch and BestAskExch.
        /// </summary>
        public abstract int MaxBidAsk { get; }

        /// <summary>
        /// A stored depth delta equal to this value marks the level as having no price.
        /// </summary>
        public abstract int MaxBidAskDelta { get; }

        public abstract int MaxDivs { get; }

        public abstract int MaxForwards { get; }

        public abstract int MaxSesHighLows { get; }
        #endregion


        protected string mySymbol;
        protected string myDescription;

        #region InstrumentData Public Fields & NoNum property
        /// <summary>
        /// Unit symbol
        /// </summary>
        /// <returns></returns>
        internal abstract string Symbol { get; }

        /// <summary>
        /// Alphanumeric description.
        /// </summary>
        internal abstract string Description { get; set; }

        /// <summary>
        /// is this a flex option
        /// </summary>
        public abstract bool IsFlex { get; set; }

        /// <summary>
        /// exchange id (enum). In the C++ code was ExchNum, except that in java we already have a method called "ExcahNum(ExchNum)"
        /// </summary>
        public abstract int ExchNum { get; }
        internal abstract void SetExchNum(int value);

        /// <summary>
        /// instlib (see eInstTypes enum): OPTIONS, STOCKS, ..
        /// </summary>
        public abstract InstrumentType InstType { get; }

        /// <summary>
        /// unique server code, "interleave"
        /// </summary>
        public abstract int ServerInum { get; }

        /// <summary>
        /// how many (cent/4) img when dollars=100. in the old version this was a short that was read from charts.dat
        /// </summary>
        public abstract float Dollars { get; }
        public abstract void SetDollars(float value);

        /// <summary>
        /// in millions
        /// </summary>
        public abstract int Volatility { get; }
        internal abstract void SetVolatility(int value);

        /// <summary>
        /// Flags, see InstEnums.TradeRule
        /// </summary>
        public abstract InstEnums.TradeRules TradeRules { get; }

        /// <summary>
        /// Stock scale, see InstEnums.ScaleFactors
        /// </summary>
        public abstract InstEnums.ScaleFactors Scale { get; }
        internal abstract void SetScale(InstEnums.ScaleFactors value);

        /// <summary>
        /// this flag is set if this is a delayed symbol.
        /// </summary>
        public abstract bool Delayed { get; }

        /// <summary>
        /// somebody misspelled the name of this Field in the Java code, it should read Settlement
        /// </summary>
        public abstract bool CashSettlement { get; }

        /// <summary>
        /// set if user specified expire date.
        /// </summary>
        public abstract bool UserExpire { get; }

        /// <summary>
        /// adjust tic session[0] open time to changed from gmt to local.
        /// </summary>
        public abstract int TSAdjust { get; }

        /// <summary>
        /// set if time session is in local time plan 9-9 for instead of 11-8.
        /// </summary>
        public abstract bool Shift { get; }

        /// <summary>
        /// Base 100, setting this attribute to True will force the instrument to use base100.
        /// This must be done within the User Exit, and will carry across to the chart screen as well.
        /// If this attribute is set to False within the Exit it will be ignored.
        /// If this attribute is never changed inside the Exit, it will be False
        /// </summary>
        public abstract bool Base100 { get; }
        internal abstract void SetBase100(bool value);

        /// <summary>
        /// priced in 1/64th
        /// </summary>
        public abstract bool Half64ths { get; }

        // returns true if info is in infofile - so we have session info for this instrument.
        public abstract bool InInfoFile { get; }

        /// <summary>
        /// if yesterdays vol should be used for opt calculations
        /// </summary>
        public abstract bool YesterdaysVol { get; }

        /// <summary>
        /// if yesterdays oi should be used for opt calculations
        /// </summary>
        public abstract bool YesterdaysOI { get; }

        /// <summary>
        /// -1 means all national holidays. see ConstTrade
        /// </summary>
        public abstract int HolidayID { get; }

        /// <summary>
        /// bit 0 - reserved
        /// </summary>
        public abstract int Usage { get; }


        /// <summary>
        /// 1 = us, 2 =canada, 3=commodities, 4=london
        /// </summary>
        public abstract int CurrencyType { get; }
        internal abstract void SetCurrencyType(int value);

        /// <summary>
        /// last time record received - the actual last time this record was updated 
        /// </summary>
        public abstract int Tickstamp { get; set; }

        /// <summary>
        /// weekly cycle for options
        /// </summary>
        public abstract int Cycle { get; set; }

        /// <summary>
        /// update DOC for forwards
        /// </summary>
        public abstract DateTime UpDOC { get; }

        /// <summary>
        /// last trade datavalue
        /// </summary>
        public abstract int Last { get; set; }

        /// <summary>
        /// todays trade
        /// </summary>
        public abstract int Trade { get; set; }

        /// <summary>
        /// bid
        /// </summary>
        public abstract int Bid { get; set; }

        /// <summary>
        /// ask
        /// </summary>
        public abstract int Ask { get; set; }
        
        /// <summary>
        /// day's high
        /// </summary>
        public abstract int High { get; set; }

        /// <summary>
        /// day's low
        /// </summary>
        public abstract int Low { get; set; }

        /// <summary>
        /// prev days process close
        /// </summary>
        public abstract int Prev { get; set; }

        /// <summary>
        /// net change
        /// </summary>
        public abstract int Net { get; set; }

        /// <summary>
        /// vol weighted avg price (currently used for mkt center on dji and commodities)
        /// </summary>
        public abstract int VWAP { get; set; }

        /// <summary>
        /// this sessions open value on COT - if != no_num, so on cot this FIELD is = to OPEN other wise open...daily??
        /// </summary>
        public abstract int Open { get; set; }

        /// <summary>
        /// last update time
        /// </summary>
        public abstract DateTime LastTime { get; }

        /// <summary>
        /// last trade datavalue
        /// </summary>
        public abstract int Value { get; set; }

        /// <summary>
        /// bid ask on the last trade: if == -1 then bid, if == 0 on bid then ask
        /// </summary>
        public abstract int TradeSide { get; set; }

        /// <summary>
        /// number of decimal places (see TradeRules for echodecimal precision addition)
        /// </summary>
        public abstract int ScaleFactor { get; }

        /// <summary>
        /// on bonds, tells you if in 32nds or 64ths.
        /// return multdiv = TRUE if value, else multdiv=FALSE if fraction.
        /// </summary>
        public abstract bool MultDiv { get; }

        /// <summary>
        /// set to TRUE if the symbol comes in with volume only on last tick - only used for QT_MFUNDINDY.
        /// </summary>
        public abstract bool Volume1 { get; }

        /// <summary>
        /// if sessions[0] spans weekend then FALSE on Thursday true on Friday.
        /// </summary>
        public abstract bool SpansWE { get; }

        /// <summary>
        /// does symbol have 1 char month code followed by 1 char year code.
        /// </summary>
        public abstract bool OptHasYearCode { get; }

        /// <summary>
        /// TRUE - for futures equity watch default is to us no month codes, set for opt listing
        /// return TRUE - if using month codes else if using CBOE standard.
        /// </summary>
        public abstract bool EquityMonthCodes { get; }

        /// <summary>
        /// feedset (true) or feed min is only avail
        /// </summary>
        public abstract bool FeedSetOCA { get; }

        /// <summary>
        /// is the current instrument stale - aka - does not have a feed attached.
        /// </summary>
        public abstract bool Stale { get; }

        /// <summary>
        /// total session volume
        /// </summary>
        public abstract int Volume { get; set; }

        /// <summary>
        /// total sessions volume - use volume as this is not in all records.
        /// </summary>
        public abstract int TVol { get; set; }

        /// <summary>
        /// number of ticks down.
        /// </summary>
        public abstract int DnTick { get; set; }

        /// <summary>
        /// number of ticks Up.
        /// </summary>
        public abstract int UpTick { get; set; }

        /// <summary>
        /// 52 week high
        /// </summary>
        public abstract int High52 { get; set; }

        /// <summary>
        /// 52 week low
        /// </summary>
        public abstract int Low52 { get; set; }

        /// <summary>
        /// Average of Bid & Ask
        /// </summary>
        public abstract int MidPrice { get; }

        /// <summary>
        /// prev days process close or Last of current day
        /// </summary>
        public abstract int Adjust { get; }
        
        /// <summary>
        /// The last endtick which has finished if current
        /// </summary>
        public abstract BarBuffer CBar { get; set; }

        /// <summary>
        ///   held trade price
        /// </summary>
        public abstract int HoldPrice { get; set; }

        /// <summary>
        ///   held last price (The last endtick trade)
        /// </summary>
        public abstract int HoldLast { get; set; }

        /// <summary>
        ///   the time of the held last
        /// </summary>
        public abstract DateTime HoldTime { get; }

        /// <summary>
        ///   number of viewers
        /// </summary>
        public abstract int HoldSize { get; set; }

        /// <summary>
        ///   bate composite
        /// </summary>
        public abstract AspenBate HoldBate { get; }

        /// <summary>
        ///   for clock mode scroller
        /// </summary>
        public abstract int AvgDelta { get; set; }

        /// <summary>
        ///   bate composite
        /// </summary>
        public abstract AspenBate Bate { get; set; }

        /// <summary>
        ///   number of vol in the last last record
        /// </summary>
        public abstract int LastSize { get; set; }

        /// <summary>
        ///   number of vol in the last last record
        /// </summary>
        public abstract int TradeSize { get; set; }

        /// <summary>
        ///   number of vol in the last bid record
        /// </summary>
        public abstract int BidSize { get; set; }

        /// <summary>
        ///   number of vol in the last ask record
        /// </summary>
        public abstract int AskSize { get; set; }

        /// <summary>
        ///   time of day of last last update
        /// </summary>
        public abstract int TradeTOD { get; set; }

        /// <summary>
        ///   time of day of last bid update
        /// </summary>
        public abstract int BidTOD { get; set; }

        /// <summary>
        ///   time of day of last bid update
        /// </summary>
        public abstract int AskTOD { get; set; }

        /// <summary>
        ///   indirect counter to index to start of rotating ticks
        /// </summary>
        public abstract int TickCnt { get; set; }

        /// <summary>
        ///   exchange on the last trade 
        /// </summary>
        public abstract int LastExch { get; set; }

        /// <summary>
        ///   exchange of the last trade
        /// </summary>
        public abstract int TradeExch { get; set; }

        /// <summary>
        ///   bid exchang
        /// </summary>
        public abstract int BidExch { get; set; }

        /// <summary>
        ///   ask exchange
        /// </summary>
        public abstract int AskExch { get; set; }

        /// <summary>
        ///   trade condition
        /// </summary>
        public abstract int Condition { get; set; }

        /// <summary>
        ///   scans watchlists you are in. 
        /// </summary>
        public abstract int XLists { get; }

        /// <summary>
        ///   set if symbol needs checking of tick times
        /// </summary>
        public abstract bool CheckTics { get; }

        /// <summary>
        ///   first trade of the day - used by indicators
        /// </summary>
        public abstract bool NewDay { get; set; }

        /// <summary>
        ///   symbol is actually active (doesn't belong to expired month!)
        /// </summary>
        public abstract bool Active { get; }

        /// <summary>
        /// this is true for an option/warrant if the current options underlier.
        /// </summary>
        public abstract bool OptUList { get; }

        /// <summary>
        /// bond may trade in 32nd's, and we need to show MOD 2 volume...vol is in x1000's, mod 2 is in .00's instead of .000's
        /// </summary>
        public abstract bool VolFlag { get; }

        /// <summary>
        ///   recent news headline
        /// </summary>
        public abstract bool NewsAlert { get; set; }

        /// <summary>
        ///   is a new 52 week high
        /// </summary>
        public abstract bool High52Alert { get; set; }

        /// <summary>
        ///   is a new 52 week low
        /// </summary>
        public abstract bool Low52Alert { get; set; }

        /// <summary>
        /// returns false if the symbol is in the scanner or not  - used by Android
        /// </summary>
        public abstract bool InBasket { get; }

        /// <summary>
        /// inbasket(in-sync) fire a WS request, so don't wait for data.
        /// </summary>
        public abstract bool WSInSync { get; }

        /// <summary>
        ///   SetFields that C++ checks when an equity is RAPy in msg.
        /// </summary>
        public abstract bool ChkRap { get; }

        /// <summary>
        /// "stale" flag. (1 if symbols data hasn't yet been updated by feed)
        /// </summary>
        public abstract bool FeedRsvd1 { get; }

        /// <summary>
        /// 1 if symbol is a cot
        /// </summary>
        public abstract bool FeedRsvd2 { get; }

        /// <summary>
        ///   symbol is actively changing trade
        /// </summary>
        public abstract AspenBate TradeBate { get; set; }

        /// <summary>
        ///   minimum allowable change, as implied by the tickstyle:  cash value
        /// </summary>
        public abstract int MinTick { get; }
        internal abstract void SetMinTick(int value);

        /// <summary>
        /// price basis for top 5 market depth and depth trades
        /// </summary>
        public abstract int BidAskBase { get; }

        /// <summary>
        ///   earnings per share
        /// </summary>
        public abstract int EPS { get; set; }

        /// <summary>
        /// stocks/inbake
        /// </summary>
        public abstract int DivType { get; }

        /// <summary>
        /// use to trick fields into clearing for instant chart
        /// </summary>
        public abstract int MarketCenter { get; }
        
        /// <summary>
        ///   indirect indexing for bid market depth
        /// </summary>
        public abstract int BidTickInd { get; }

        /// <summary>
        ///   bond yield
        /// </summary>
        public abstract float Yield { get; set; }

        /// <summary>
        ///   bond yield to BestBid
        /// </summary>
        public abstract float BYield { get; set; }

        /// <summary>
        ///   bond yield to BestBid
        /// </summary>
        public abstract float AYield { get; set; }

        /// <summary>
        ///   most recent qtrly history data yield
        /// </summary>
        public abstract float YieldHst { get; set; }

        /// <summary>
        ///   change in yield - 1st decimal place
        /// </summary>
        public abstract float YieldChg { get; set; }

        /// <summary>
        ///   bond coupon
        /// </summary>
        public abstract int Coupon { get; }

        /// <summary>
        ///   bond issuer name
        /// </summary>
        public abstract string Issuer { get; }

        /// <summary>
        ///   bond issuer name - Moodys - not displayed
        /// </summary>
        public abstract int Rating { get; }

        /// <summary>
        ///   bond payments/yr
        /// </summary>
        public abstract int Payments { get; }

        /// <summary>
        ///   bond maturity
        /// </summary>
        public abstract int Mature { get; }

        /// <summary>
        ///   bond call date
        /// </summary>
        public abstract int CallDate { get; }

        /// <summary>
        ///   forex bank name
        /// </summary>
        public abstract string Bank { get; }

        /// <summary>
        ///   forex bid day of contract: 1 or 2 or...
        /// </summary>
        public abstract int FxDOC { get; }

        /// <summary>
        ///   forex mod interest calc day: 1 or 2 or...
        /// </summary>
        public abstract int FxMod { get; }

        /// <summary>
        ///   fx premium on pre day in 1 or...
        /// </summary>
        public abstract int FxPre { get; }

        /// <summary>
        ///   forex premium on php or future in 1 or...
        /// </summary>
        public abstract int FxPost { get; }

        /// <summary>
        ///   session 1 low fx- /jpy fwds
        /// </summary>
        public abstract int TS1Low { get; }

        /// <summary>
        ///   1/2 /jpy fwds 
        /// </summary>
        public abstract int FwdTerm { get; }

        /// <summary>
        ///   currency contrib base
        /// </summary>
        public abstract string ContribID { get; }

        /// <summary>
        ///   expired settlement price
        /// </summary>
        public abstract int Settle { get; set; }

        /// <summary>
        ///   tr/fut: prev open interest
        /// </summary>
        public abstract int OI { get; set; }

        /// <summary>
        ///   tr/fut: prev day's .. DID WE USE THIS EVER
        /// </summary>
        public abstract int Open2 { get; set; }

        /// <summary>
        ///   tr/fut: day's ...WE DIDNT USE THIS EITHER
        /// </summary>
        public abstract int Close { get; set; }

        /// <summary>
        ///   tr/fut: prev days process close SAME AS ADJUST FOR ALL myINSTS
        /// </summary>
        public abstract int Close2 { get; set; }

        /// <summary>
        ///   for AU/AY: total open interest
        /// </summary>
        public abstract int TotOI { get; set; }

        /// <summary>
        ///   for AU/AY: total volume
        /// </summary>
        public abstract int TotVol { get; set; }

        /// <summary>
        ///   Expire date for options & fut opts
        /// </summary>
        public abstract DateTime Expire { get; }
        internal abstract void SetExpire(DateTime value);
        internal abstract void pack_Expire(int value);

        /// <summary>
        ///   5th bid [5]
        /// </summary>
        public abstract int Bid5Price { get; }

        /// <summary>
        ///   5th bid volume
        /// </summary>
        public abstract int Bid5Size { get; }
        /// <summary>
        ///   5th ask
        /// </summary>
        public abstract int Ask5Price { get; }

        /// <summary>
        ///   5th ask volume
        /// </summary>
        public abstract int Ask5Size { get; }

        /// <summary>
        ///   for 12 hour session display 2nd session highs & lows
        /// </summary>
        public abstract int SesLast { get; }

        /// <summary>
        ///   2nd session open price
        /// </summary>
        public abstract int SesOpen { get; }

        /// <summary>
        ///   2nd session last (prev) price
        /// </summary>
        public abstract int SesPrev { get; }

        /// <summary>
        ///   2nd session total volume
        /// </summary>
        public abstract int SesTVol { get; }

        /// <summary>
        ///   ticks up for 2nd session
        /// </summary>
        public abstract int SesUpTick { get; }

        /// <summary>
        ///   ticks down for 2nd session
        /// </summary>
        public abstract int SesDnTick { get; }

        /// <summary>
        ///   strike price for options
        /// </summary>
        public abstract int Strike { get; set; }
        internal abstract void SetStrike(int value);

        /// <summary>
        ///   unscaled strike price (scaled to scalefactor)
        /// </summary>
        public abstract float OrgStrike { get; set; }

        /// <summary>
        /// scale factor of underlying 
        /// </summary>
        public abstract int UScale { get; set; }

        /// <summary>
        /// days per option contract
        /// </summary>
        public abstract int TimeFrame { get; set; }

        /// <summary>
        /// scale factor of the strike scale factor...NEW 6/10/93
        /// </summary>
        public abstract int StrikeScale { get; }
        internal abstract void SetStrikeScale(InstEnums.ScaleFactors value);

        /// <summary>
        ///   Euro-style option
        /// </summary>
        public abstract bool European { get; }
        internal abstract void SetEuropean(bool value);

        /// <summary>
        ///   user defined strike - added 8/3/98
        /// </summary>
        public abstract bool UserStrike { get; }

        /// <summary>
        ///   vendor is tracking a "Recent" for Underlier - user might send in order
        /// </summary>
        public abstract bool TrackingUPrice { get; }

        /// <summary>
        ///   "Recent" on the underlier.
        /// </summary>
        public abstract int UPriceRecent { get; set; }

        /// <summary>
        ///   "Bid" on the underlier.
        /// </summary>
        public abstract int UPriceBid { get; set; }

        /// <summary>
        ///   "Ask" on the underlier.
        /// </summary>
        public abstract int UPriceAsk { get; set; }

        /// <summary>
        ///   underlier symbol
        /// </summary>
        public abstract string USymb { get; }
        internal abstract void SetUSymb(string value);

        /// <summary>
        /// tick buffer length
        /// </summary>
        public abstract int TickBufLen { get; }

        /// <summary>
        /// OBidAsk Type bid 
        /// </summary>
        public abstract OBidAsk OBid { get; }

        /// <summary>
        /// OBidAsk Type ask
        /// </summary>
        public abstract OBidAsk OAsk { get; }

        /// <summary>
        /// spread leg one
        /// </summary>
        public abstract SpreadLeg SpreadLeg1 { get; }

        /// <summary>
        /// spread leg two (can this ever be null?)
        /// </summary>
        public abstract SpreadLeg SpreadLeg2 { get; }
        #endregion

        #region Protected Methods
        protected abstract int getSesHigh(int indx);
        protected abstract int getSesLow(int indx);
        protected abstract int getForward(int indx);
        protected abstract Dividend getDividend(int indx);
        /// <summary>
        /// Indexes run from 0 to TickBufLen - 1. The tick getters above depend on TickCnt being the
        /// next write slot in that range.
        /// </summary>
        protected abstract TimeAndSalesTick getTick(int indx);
        /// <summary>
        /// C# set method for openCloseTimes, analog of Java's IDSetOpenCloseTime
        /// </summary>
        /// <param name="indx"></param>
        /// <param name="openTime"></param>
        /// <param name="closeTime"></param>
        /// <param name="tZ"></param>
        internal abstract void setOpenCloseTime(int indx, int openTime, int closeTime, int tZ);
        /// <summary>
        /// Must return the OpenCloseTime.Empty instance itself for an unused session, since
        /// OpenCloseTimes stops only at that reference.
        /// </summary>
        protected abstract OpenCloseTime getOpenCloseTime(int indx);
        /// <summary>
        /// Called with indexes 0 to MaxBidAsk - 1. Each returned BidAsk is read for Best, Size,
        /// Delta and TOD.
        /// </summary>
        protected abstract BidAsk getStockBid(int indx);
        protected abstract BidAsk getStockAsk(int indx);

        // the base state does not set the value. a subclass implementation (TWA) is designed for doing a "set" and passing the base 
        // to quote updates. for now the quote update is done as a separate set, i.e. "bidask.BidAskBase = xyz"
        protected abstract void setStockBidAskBase(int value);
        protected abstract void setStockBidDelta(int indx, int value);
        protected abstract void setStockAskDelta(int indx, int value);
        protected abstract void setStockBidSize(int indx, int value);
        protected abstract void setStockAskSize(int indx, int value);

        // same comment as for stockBidAskBase
        protected abstract void setStockBidTB(int indx, int value);
        protected abstract void setStockAskTB(int indx, int value);
        #endregion

        #region NoNum and other convenience methods

        /// <summary>
        /// Marker for a missing integer value, checked by Recent, MidBidAsk, the depth getters and
        /// the tick filters. Any field can hold it, so test for it before doing arithmetic on a
        /// price.
        /// </summary>
        public static int NoNum
        {
            get
            {
                return -2147483646;
            }
        }

        public int ExchDesc
        {
            get
            {
                return ExchNum;
            }
        }

        public int Exchange
        {
            get
            {
                return ExchNum;
            }
        }

        /// <summary>
        /// method for selecting today's price from two locations in the inst descriptors
        /// </summary>
        public int Recent
        {
            get
            {
                // When there has been no trade today, the previous close is used. If both are
                // NoNum, NoNum is returned.
                return Trade == NoNum ? Prev : Trade;
            }
        }

        /// <summary>
        /// convenience method
        /// </summary>
        public int MidBidAsk
        {
            get
            {
                // If either side is NoNum the result is NoNum, not half of a real price.
                if (Bid == NoNum || Ask == NoNum)
                {
                    return NoNum;
                }
                // Integer division rounds toward zero. Example: Bid 101 and Ask 104 give 102. The
                // sum is taken in int before halving.
                return (Bid + Ask) / 2;
            }
        }

        /// <summary>
        /// Sixteen entries indexed by the depth level number, read by BestBidExch and BestAskExch.
        /// </summary>
        private char[] enum2exch_tbl = new char[] { ' ', 'b', 'c', 'm', 'p', 't', 'x', 'i', 'a', 'n', ' ', ' ', ' ', ' ', ' ', ' ' };

        /// <summary>
        /// Looks for the previous tick and returns when one is found - C# port of the Java method of the same name. This method can have a return of TimeAndSalesTick.EMPTY_TICK
        /// 
        /// </summary>
        /// <param name="tickNum"></param>
        /// <returns></returns>
        protected TimeAndSalesTick LastTickByNum(int tickNum)
        {
            if (MasterTableTicks.Count > tickNum)
            {
                return MasterTableTicks[tickNum];
            }
            return TimeAndSalesTick.EMPTY_TICK;
        }

        /// <summary>
        /// LastTick1 through LastTick8 are ticks 0 to 7 of MasterTableTicks, newest first. When
        /// fewer ticks are held they return EMPTY_TICK.
        /// </summary>
        public TimeAndSalesTick LastTick1
        {
            get
            {
                return LastTickByNum(0);
            }
        }

        public TimeAndSalesTick LastTick2
        {
            get
            {
                return LastTickByNum(1);
            }
        }

        public TimeAndSalesTick LastTick3
        {
            get
            {
                return LastTickByNum(2);
            }
        }

        public TimeAndSalesTick LastTick4
        {
            get
            {
                return LastTickByNum(3);
            }
        }

        public TimeAndSalesTick LastTick5
        {
            get
            {
                return LastTickByNum(4);
            }
        }

        public TimeAndSalesTick LastTick6
        {
            get
            {
                return LastTickByNum(5);
            }
        }

        public TimeAndSalesTick LastTick7
        {
            get
            {
                return LastTickByNum(6);
            }
        }

        public TimeAndSalesTick LastTick8
        {
            get
            {
                return LastTickByNum(7);
            }
        }

        /// <summary>
        /// LastPrice, LastTickVol and LastTickTime all read through LastTickByNum. Past the held
        /// ticks they return whatever EMPTY_TICK carries.
        /// </summary>
        public int LastPrice1
        {
            get
            {
                return LastTickByNum(0).Price;
            }
        }

        public int LastPrice2
        {
            get
            {
                return LastTickByNum(1).Price;
            }
        }

        public int LastPrice3
        {
            get
            {
                return LastTickByNum(2).Price;
            }
        }

        public int LastPrice4
        {
            get
            {
                return LastTickByNum(3).Price;
            }
        }

        public int LastPrice5
        {
            get
            {
                return LastTickByNum(4).Price;
            }
        }

        public int LastPrice6
        {
            get
            {
                return LastTickByNum(5).Price;
            }
        }

        public int LastPrice7
        {
            get
            {
                return LastTickByNum(6).Price;
            }
        }

        public int LastPrice8
        {
            get
            {
                return LastTickByNum(7).Price;
            }
        }

        public int LastTickVol1
        {
            get
            {
                return (int)LastTickByNum(0).Size;
            }
        }

        public int LastTickVol2
        {
            get
            {
                return (int)LastTickByNum(1).Size;
            }
        }

        public int LastTickVol3
        {
            get
            {
                return (int)LastTickByNum(2).Size;
            }
        }

        public int LastTickVol4
        {
            get
            {
                return (int)LastTickByNum(3).Size;
            }
        }

        public int LastTickVol5
        {
            get
            {
                return (int)LastTickByNum(4).Size;
            }
        }

        public int LastTickVol6
        {
            get
            {
                return (int)LastTickByNum(5).Size;
            }
        }

        public int LastTickVol7
        {
            get
            {
                return (int)LastTickByNum(6).Size;
            }
        }

        public int LastTickVol8
        {
            get
            {
                return (int)LastTickByNum(7).Size;
            }
        }

        public DateTime LastTickTime1
        {
            get
            {
                return LastTickByNum(0).Time;
            }
        }

        public DateTime LastTickTime2
        {
            get
            {
                return LastTickByNum(1).Time;
            }
        }

        public DateTime LastTickTime3
        {
            get
            {
                return LastTickByNum(2).Time;
            }
        }

        public DateTime LastTickTime4
        {
            get
            {
                return LastTickByNum(3).Time;
            }
        }

        public DateTime LastTickTime5
        {
            get
            {
                return LastTickByNum(4).Time;
            }
        }

        public DateTime LastTickTime6
        {
            get
            {
                return LastTickByNum(5).Time;
            }
        }

        public DateTime LastTickTime7
        {
            get
            {
                return LastTickByNum(6).Time;
            }
        }

        public DateTime LastTickTime8
        {
            get
            {
                return LastTickByNum(7).Time;
            }
        }

        /// <summary>
        /// method to get a local open time(using the open and close timezone (not the instrument timezone). In the java version can be this type of symbol "1255-1303GMT"
        /// </summary>
        /// <param name="sessionNumber"></param>
        /// <returns></returns>
        public int GetOpenTime(int sessionNumber)
        {
            // Bounds are checked against the cached list, which can hold fewer than MaxPeriods
            // entries. Any session number outside it returns 1440, not NoNum.
            if (sessionNumber < 0 || sessionNumber >= OpenCloseTimes.Count)
            {
                return 1440;
            }
            var _openCloseTime = OpenCloseTimes[sessionNumber];
            return _openCloseTime.OpenTimeMSM;
        }


        /// <summary>
        /// OpenTime1 to OpenTime4 are sessions 0 to 3. They go through the OpenCloseTimes cache.
        /// </summary>
        public int OpenTime1
        {
            get
            {
                return GetOpenTime(0);
            }
        }

        public int OpenTime2
        {
            get
            {
                return GetOpenTime(1);
            }
        }

        public int OpenTime3
        {
            get
            {
                return GetOpenTime(2);
            }
        }

        public int OpenTime4
        {
            get
            {
                return GetOpenTime(3);
            }
        }

        /// <summary>
        /// method to get a local close time(using the open and close timezone (not the instrument timezone). In the java version can be this type of symbol "1300-1256GMT"
        /// </summary>
        /// <param name="sessionNumber"></param>
        /// <returns></returns>
        public int GetCloseTime(int sessionNumber)
        {
            // Same bounds and the same 1440 result as GetOpenTime.
            if (sessionNumber < 0 || sessionNumber >= OpenCloseTimes.Count)
            {
                return 1440;
            }
            var _openCloseTime = OpenCloseTimes[sessionNumber];
            return _openCloseTime.CloseTimeMSM;
        }

        /// <summary>
        /// CloseTime1 to CloseTime4 are sessions 0 to 3.
        /// </summary>
        public int CloseTime1
        {
            get
            {
                return GetCloseTime(0);
            }
        }

        public int CloseTime2
        {
            get
            {
                return GetCloseTime(1);
            }
        }

        public int CloseTime3
        {
            get
            {
                return GetCloseTime(2);
            }
        }

        public int CloseTime4
        {
            get
            {
                return GetCloseTime(3);
            }
        }

        /// <summary>
        /// returns the time zone based on the session number. In the java version can be this type of symbol "GMT"
        /// </summary>
        /// <param name="sessionNumber"></param>
        /// <returns></returns>
        public int GetTimeZone(int sessionNumber)
        {
            // Unlike the open and close getters, this one checks against MaxPeriods and reads
            // getOpenCloseTime directly. A session past the first Empty still returns its TZ, and
            // out of range gives 0.
            if (sessionNumber < 0 || sessionNumber >= MaxPeriods) return 0;
            return getOpenCloseTime(sessionNumber).TZ;
        }

        /// <summary>
        /// TimeZone1 to TimeZone4 are sessions 0 to 3, read without the cache.
        /// </summary>
        public int TimeZone1
        {
            get
            {
                return GetTimeZone(0);
            }
        }

        public int TimeZone2
        {
            get
            {
                return GetTimeZone(1);
            }
        }

        public int TimeZone3
        {
            get
            {
                return GetTimeZone(2);
            }
        }

        public int TimeZone4
        {
            get
            {
                return GetTimeZone(3);
            }
        }

        /// <summary>
        /// Returns the first bid level flagged Best, scanning levels 0 to MaxBidAsk - 1, or -1 when
        /// none is flagged. Each BestBid property calls it again, so reading price and size
        /// together scans twice.
        /// </summary>
        private int BestBidIndex()
        {
            for (int i = 0; i < MaxBidAsk; i++)
            {
                var _bAsk = getStockBid(i);
                if (_bAsk.Best)
                {
                    return i;
                }
            }
            return -1;
        }

        public int BestBid
        {
            get
            {
                int i = BestBidIndex();
                // When no level is flagged Best, the top-of-book Bid field is used instead.
                if (i < 0)
                {
                    return Bid;
                }
                return GetPrevBid(i);
            }
        }

        public int BestBidSize
        {
            get
            {
                int i = BestBidIndex();
                if (i < 0)
                {
                    return BidSize;
                }
                return GetPrevBidSize(i);
            }
        }

        public int BestBidTOD
        {
            get
            {
                int i = BestBidIndex();
                if (i < 0)
                {
                    return BidTOD;
                }
                return GetPrevBidTime(i);
            }
        }

        public int BestBidExch
        {
            get
            {
                int i = BestBidIndex();
                if (i < 0)
                {
                    return BidExch;
                }
                // The level index, not an exchange field, picks the entry from enum2exch_tbl. The
                // char is returned widened to its int code. With MaxBidAsk above 16 the lookup can
                // go past the table.
                return enum2exch_tbl[i];
            }
        }

        /// <summary>
        /// Same as BestBidIndex, for the ask levels.
        /// </summary>
        private int BestAskIndex()
        {
            for (int i = 0; i < MaxBidAsk; i++)
            {
                var _bAsk = getStockAsk(i);
                if (_bAsk.Best)
                {
                    return i;
                }
            }
            return -1;
        }

        public int BestAsk
        {
            get
            {
                int i = BestAskIndex();
                if (i < 0)
                {
                    return Ask;
                }
                return GetPrevAsk(i);
            }
        }

        public int BestAskSize
        {
            get
            {
                int i = BestAskIndex();
                if (i < 0)
                {
                    return AskSize;
                }
                return GetPrevAskSize(i);
            }
        }

        public int BestAskTOD
        {
            get
            {
                int i = BestAskIndex();
                if (i < 0)
                {
                    return AskTOD;
                }
                return GetPrevAskTime(i);
            }
        }

        public int BestAskExch
        {
            get
            {
                int i = BestAskIndex();
                if (i < 0)
                {
                    return AskExch;
                }
                // Uses the same level-index lookup into enum2exch_tbl as BestBidExch.
                return enum2exch_tbl[i];
            }
        }

        /// <summary>
        /// Rebuilds a depth price from the shared BidAskBase plus the stored delta of the level. A
        /// level with no size, no base, or a delta equal to MaxBidAskDelta reads as NoNum.
        /// </summary>
        public int GetPrevBid(int bidNumber)
        {
            var _bids = getStockBid(bidNumber);
            int _bAskBase = BidAskBase;
            // The size test comes first, so a level with size 0 or below is NoNum even when its
            // delta is set.
            if (_bids.Size <= 0) return NoNum;
            // A delta equal to MaxBidAskDelta is treated the same as having no price at that
            // level.
            if (_bAskBase == NoNum || _bids.Delta == MaxBidAskDelta) return NoNum;
            // Above 1000000 the delta is taken in whole units and scaled by 10 to the power
            // NumDigits for Scale. Example: base 2000000, delta 3 and NumDigits 2 give 2000300.
            // The double result is cast back to int, which truncates it.
            if (_bAskBase > 1000000)
            {
                var aspenScale = AspenScale.scaleFactory(Scale);
                return (int)(_bids.Delta * System.Math.Pow(10.0, aspenScale.NumDigits)) + _bAskBase;
            }
            else
            {
                // At or below 1000000 the delta is already in base units. Example: base 5000 and
                // delta 3 give 5003.
                return _bids.Delta + _bAskBase;
            }
        }

        /// <summary>
        /// Bid2 to Bid7 map to depth levels 0 to 5, so the suffix is one more than the level index.
        /// </summary>
        public int Bid2
        {
            get
            {
                return GetPrevBid(0);
            }
        }

        public int Bid3
        {
            get
            {
                return GetPrevBid(1);
            }
        }

        public int Bid4
        {
            get
            {
                return GetPrevBid(2);
            }
        }

        public int Bid5
        {
            get
            {
                return GetPrevBid(3);
            }
        }

        public int Bid6
        {
            get
            {
                return GetPrevBid(4);
            }
        }

        public int Bid7
        {
            get
            {
                return GetPrevBid(5);
            }
        }

        /// <summary>
        /// Same rules as GetPrevBid, applied to the ask side and getStockAsk.
        /// </summary>
        public int GetPrevAsk(int bidNumber)
        {
            var _ask = getStockAsk(bidNumber);
            int _bAskBase = BidAskBase;
            if (_ask.Size <= 0) return NoNum;
            if (_bAskBase == NoNum || _ask.Delta == MaxBidAskDelta) return NoNum;
            // The same 1000000 threshold and scaling as the bid side. Both sides must change
            // together, or the two sides of the book will be built on different scales.
            if (_bAskBase > 1000000)
            {
                var aspenScale = AspenScale.scaleFactory(Scale);
                return (int)(_ask.Delta * System.Math.Pow(10.0, aspenScale.NumDigits)) + _bAskBase;
            }
            else
            {
                return _ask.Delta + _bAskBase;
            }
        }

        /// <summary>
        /// Ask2 to Ask7 map to depth levels 0 to 5, as on the bid side.
        /// </summary>
        public int Ask2
        {
            get
            {
                return GetPrevAsk(0);
            }
        }

        public int Ask3
        {
            get
            {
                return GetPrevAsk(1);
            }
        }

        public int Ask4
        {
            get
            {
                return GetPrevAsk(2);
            }
        }

        public int Ask5
        {
            get
            {
                return GetPrevAsk(3);
            }
        }

        public int Ask6
        {
            get
            {
                return GetPrevAsk(4);
            }
        }

        public int Ask7
        {
            get
            {
                return GetPrevAsk(5);
            }
        }

        /// <summary>
        /// A level with size 0 or below reports NoNum, not 0, so an empty level can be told apart
        /// from a real size.
        /// </summary>
        public int GetPrevBidSize(int bidNumber)
        {
            var _bids = getStockBid(bidNumber);
            if (_bids.Size <= 0) return NoNum;
            return (int)_bids.Size;
        }

        public int BidSize2
        {
            get
            {
                return GetPrevBidSize(0);
            }
        }

        public int BidSize3
        {
            get
            {
                return GetPrevBidSize(1);
            }
        }

        public int BidSize4
        {
            get
            {
                return GetPrevBidSize(2);
            }
        }

        public int BidSize5
        {
            get
            {
                return GetPrevBidSize(3);
            }
        }

        public int BidSize6
        {
            get
            {
                return GetPrevBidSize(4);
            }
        }

        public int BidSize7
        {
            get
            {
                return GetPrevBidSize(5);
            }
        }

        public int GetPrevAskSize(int bidNumber)
        {
            var _ask = getStockAsk(bidNumber);
            if (_ask.Size <= 0) return NoNum;
            return (int)_ask.Size;
        }

        public int AskSize2
        {
            get
            {
                return GetPrevAskSize(0);
            }
        }

        public int AskSize3
        {
            get
            {
                return GetPrevAskSize(1);
            }
        }

        public int AskSize4
        {
            get
            {
                return GetPrevAskSize(2);
            }
        }

        public int AskSize5
        {
            get
            {
                return GetPrevAskSize(3);
            }
        }

        public int AskSize6
        {
            get
            {
                return GetPrevAskSize(4);
            }
        }

        public int AskSize7
        {
            get
            {
                return GetPrevAskSize(5);
            }
        }

        /// <summary>
        /// The time is returned as stored, with no check on size, so an empty level still gives
        /// whatever TOD it holds.
        /// </summary>
        public int GetPrevBidTime(int bidNumber)
        {
            var _bids = getStockBid(bidNumber);
            return _bids.TOD;
        }

        public int BidTime2
        {
            get
            {
                return GetPrevBidTime(0);
            }
        }

        public int BidTime3
        {
            get
            {
                return GetPrevBidTime(1);
            }
        }

        public int BidTime4
        {
            get
            {
                return GetPrevBidTime(2);
            }
        }

        public int BidTime5
        {
            get
            {
                return GetPrevBidTime(3);
            }
        }

        public int BidTime6
        {
            get
            {
                return GetPrevBidTime(4);
            }
        }

        public int BidTime7
        {
            get
            {
                return GetPrevBidTime(5);
            }
        }

        public int GetPrevAskTime(int bidNumber)
        {
            var _ask = getStockAsk(bidNumber);
            return _ask.TOD;
        }

        public int AskTime2
        {
            get
            {
                return GetPrevAskTime(0);
            }
        }

        public int AskTime3
        {
            get
            {
                return GetPrevAskTime(1);
            }
        }

        public int AskTime4
        {
            get
            {
                return GetPrevAskTime(2);
            }
        }

        public int AskTime5
        {
            get
            {
                return GetPrevAskTime(3);
            }
        }

        public int AskTime6
        {
            get
            {
                return GetPrevAskTime(4);
            }
        }

        public int AskTime7
        {
            get
            {
                return GetPrevAskTime(5);
            }
        }

        #endregion

        #region Collection getters
        /// <summary>
        /// C# version of the getting SessionHighs. This field can contain both intra day and current/next session highs. 
        /// Look in the InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<int> SesHighs
        {
            // Creates a new list on every read, with MaxSesHighLows entries taken as stored, NoNum
            // values included. Changes to the list do not reach the instrument.
            get
            {
                var _highs = new List<int>(MaxSesHighLows);
                for (int i = 0; i < MaxSesHighLows; i++)
                {
                    int _high = getSesHigh(i);
                    _highs.Add(_high);
                }
                return _highs;
            }
        }

        /// <summary>
        /// C# version of the getting SessionLows. This field can contain both intra day and current/next session lows. 
        /// Look in the InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<int> SesLows
        {
            get
            {
                var _lows = new List<int>(MaxSesHighLows);
                for (int i = 0; i < MaxSesHighLows; i++)
                {
                    int _low = getSesLow(i);
                    _lows.Add(_low);
                }
                return _lows;
            }
        }

        /// <summary>
        /// C# version of the getting Forwards Look in the InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<int> Forwards
        {
            // A new list of MaxForwards raw values on every read.
            get
            {
                var _forwards = new List<int>(MaxForwards);
                for (int i = 0; i < MaxForwards; i++)
                {
                    int _fwd = getForward(i);
                    _forwards.Add(_fwd);
                }
                return _forwards;
            }
        }

        /// <summary>
        /// returns a collection of BidAsk instances. Previous to version Beta5 this was a static array. Look in the  InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<BidAsk> StockBids
        {
            // A new list on every read, holding every level from 0 to MaxBidAsk - 1, empty ones
            // included. The Bid2 to Bid7 getters are the ones that map empty levels to NoNum.
            get
            {
                var _bidAsk = new List<BidAsk>(MaxBidAsk);
                for (int i = 0; i < MaxBidAsk; i++)
                {
                    BidAsk _bid = getStockBid(i);
                    _bidAsk.Add(_bid);
                }
                return _bidAsk;
            }
        }

        /// <summary>
        /// returns a collection of BidAsk instances. Previous to version Beta5 this was a static array. Look in the  InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<BidAsk> StockAsks
        {
            get
            {
                var _bidAsk = new List<BidAsk>(MaxBidAsk);
                for (int i = 0; i < MaxBidAsk; i++)
                {
                    BidAsk _ask = getStockAsk(i);
                    _bidAsk.Add(_ask);
                }
                return _bidAsk;
            }
        }

        /// <summary>
        /// returns a collection of Dividend instances. Previous to version Beta5 this was a static array. Look in the C++ implementation InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<Dividend> Dividends
        {
            // A new list of MaxDivs entries on every read, with no filtering.
            get
            {
                var _divs = new List<Dividend>(MaxDivs);
                for (int i = 0; i < MaxDivs; i++)
                {
                    Dividend _div = getDividend(i);
                    _divs.Add(_div);
                }
                return _divs;
            }
        }

        //
        // OpenCloseTimes instances are cached. It is really important that clients of teh instrument data classes do not depend on this cache being
        // up to date - if that would be a need, it should be analyzed if it goes against the current memory structure and instrument loading. In theory
        // realizing a real problem may be difficult until multiple instruments are loaded for different feeds and we have to start using uhsArrStocksData
        protected void ClearCachedOpenCloseTimes()
        {
            cachedOpenCloseTimes = null;
        }

        /// <summary>
        /// Null means the list must be rebuilt from getOpenCloseTime on the next read of
        /// OpenCloseTimes.
        /// </summary>
        private List<OpenCloseTime> cachedOpenCloseTimes;

        /// <summary>
        /// returns a collection of OpenCloseTime instances. Previous to version Beta5 this was a static array. Look in the InstrumentData_C++ folder for for the original C++ implementation
        /// </summary>
        public List<OpenCloseTime> OpenCloseTimes
        {
            get
            {
                // Built once per cache lifetime. Callers all get the same list instance, so
                // changing it changes what every later reader sees.
                if (cachedOpenCloseTimes == null)
                {
                    cachedOpenCloseTimes = new List<OpenCloseTime>(MaxPeriods);
                    for (int i = 0; i < MaxPeriods; i++)
                    {
                        OpenCloseTime _openClose = getOpenCloseTime(i);
                        // Comparison is by reference to the OpenCloseTime.Empty instance, so only
                        // that exact object ends the list. The first Empty stops the scan, and any
                        // session stored after a gap is left out.
                        if (!ReferenceEquals(_openClose, OpenCloseTime.Empty))
                        {
                            cachedOpenCloseTimes.Add(_openClose);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                return cachedOpenCloseTimes;
            }
        }

        private List<TimeAndSalesTick> mtTicks;
        private int mtTicksTickCnt;

        /// <summary>
        /// Rebuilds the ring buffer in newest-first order. It reads back from TickCnt - 1 to slot
        /// 0, then wraps from the last slot down to TickCnt. Example: TickBufLen 5 and TickCnt 2
        /// give slots 1, 0, 4, 3, 2.
        /// </summary>
        internal List<TimeAndSalesTick> MasterTableTicks
        {
            get
            {
                // The list is kept and returned again until TickCnt changes, when it is rebuilt.
                if (mtTicks != null && mtTicksTickCnt == TickCnt)
                {
                    return mtTicks;
                }
                mtTicksTickCnt = TickCnt;
                mtTicks = new List<TimeAndSalesTick>();
                for (int i = TickCnt - 1; i >= 0; i--)
                {
                    TimeAndSalesTick _tat = getTick(i);
                    // Slots whose price is NoNum are skipped, so index 0 is the most recent tick
                    // that holds a price, not slot TickCnt - 1 itself.
                    if (_tat.Price != NoNum)
                    {
                        mtTicks.Add(_tat);
                    }
                }
                // This second pass covers the older part of the buffer, past the write position.
                // When TickCnt is 0, only this pass adds ticks.
                for (int i = TickBufLen - 1; i >= TickCnt; i--)
                {
                    TimeAndSalesTick _tat = getTick(i);
                    if (_tat.Price != NoNum)
                    {
                        mtTicks.Add(_tat);
                    }
                }
                return mtTicks;
            }
        }

        /// <summary>
        /// returns unsorted ticks
        /// </summary>
        internal List<TimeAndSalesTick> MasterTableTicksUnsorted
        {
            // Raw slot order from 0 to TickBufLen - 1. NoNum slots are included and no cache is
            // used.
            get
            {
                List<TimeAndSalesTick> unsortedTicks = new List<TimeAndSalesTick>();
                for (int i = 0; i < TickBufLen; i++)
                {
                    unsortedTicks.Add(getTick(i));
                }
                return unsortedTicks;
            }

        }

        /// <summary>
        /// Works out which ticks arrived since oldData was captured by comparing the two TickCnt
        /// values, then reads those slots from this record. Only ticks whose price is not NoNum are
        /// returned, so the list can be shorter than the computed count.
        /// </summary>
        internal List<TimeAndSalesTick> NewTicksSinceLastUpdate(InstrumentData oldData)
        {
            int tickCount = oldData.TickCnt;
            int newTickCount;
            // TickCnt went down, which the code treats as the write position having wrapped. The
            // slots from the old TickCnt to the end of the buffer are taken, then 0 up to the new
            // TickCnt.
            if (TickCnt < tickCount)
            {
                newTickCount = TickCnt + TickBufLen - tickCount;
            }
            else if (TickCnt == tickCount && tickCount == 1)
            {
                TimeAndSalesTick _firstTick = getTick(0);
                TimeAndSalesTick _oldFirstTick = oldData.getTick(0);
                if (!_firstTick.Equals(_oldFirstTick))
                {
                    newTickCount = 1;
                }
                else
                {
                    newTickCount = 0;
                }
            }
            else
            {
                newTickCount = TickCnt - tickCount;
            }

            var newTicks = new List<TimeAndSalesTick>(newTickCount);
            // The loop starts at TickCnt - newTickCount, so the new ticks come out oldest first.
            // MasterTableTicks lists them newest first.
            for (int index = TickCnt - newTickCount; index < TickCnt; index++)
            {
                TimeAndSalesTick newTat = getTick(index < 0 ? index + TickBufLen : index);
                if (newTat.Price != NoNum)
                {
                    newTicks.Add(newTat);
                }

            }

            return newTicks;
        }
        #endregion

        #region ToString()
        /// <summary>
        /// base.ToString gives the runtime type name, which identifies the concrete subclass.
        /// </summary>
        public override string ToString()
        {
            return "[" + base.ToString() + "] " + Symbol + ", exch:" + ExchNum + ", " + InstType;
        }

        /// <summary>
        /// A null collection gives null, and an empty one gives "[]". Items are joined with "; ".
        /// Example: 1, 2 gives "[1; 2]".
        /// </summary>
        internal static string arrayToString(ICollection<object> list)
        {
            if (list == null)
            {
                return null;
            }
            StringBuilder bldr = new StringBuilder();
            bldr.Append("[");
            bool first = true;
            foreach (object obj in list)
            {
                if (first)
                {
                    first = false;
                    bldr.Append(obj.ToString());
                }
                else
                {
                    bldr.Append("; " + obj.ToString());
                }
            }
            bldr.Append("]");
            return bldr.ToString();
        }


        /// <summary>
        /// This is a clone of the one in the Java version, except that the C# version examines all fields/properties, including lists.
        /// </summary>
        public string FullToString
        {
            get
            {
                StringBuilder bldr = new StringBuilder();

                // GetCurrentMethod here is the property getter, and its declaring type is this
                // abstract class. The text therefore starts with InstrumentData whatever the
                // subclass is.
                bldr.Append(MethodInfo.GetCurrentMethod().DeclaringType.Name);
                bldr.Append(", MaxPeriods:" + MaxPeriods);
                bldr.Append(", MaxBidAsk:" + MaxBidAsk);
                bldr.Append(", MaxDivs:" + MaxDivs);
                bldr.Append(", Symbol:" + Symbol);
                bldr.Append(", Description:" + Description);
                bldr.Append(", ExchNum:" + ExchNum);
                bldr.Append(", InstType:" + InstType);
                bldr.Append(", ServerInum:" + ServerInum);
                bldr.Append(", Dollars:" + Dollars);
                bldr.Append(", Volatility:" + Volatility);
                bldr.Append(", TradeRules:" + TradeRules);
                bldr.Append(", Scale:" + Scale);
                bldr.Append(", Delayed:" + Delayed);
                bldr.Append(", CashSettlement:" + CashSettlement);
                bldr.Append(", UserExpire:" + UserExpire);
                bldr.Append(", TSAdjust:" + TSAdjust);
                bldr.Append(", Shift:" + Shift);
                bldr.Append(", Base100:" + Base100);
                bldr.Append(", Half64ths:" + Half64ths);
                bldr.Append(", InInfoFile:" + InInfoFile);
                bldr.Append(", YesterdaysVol:" + YesterdaysVol);
                bldr.Append(", YesterdaysOI:" + YesterdaysOI);
                bldr.Append(", HolidayID:" + HolidayID);
                bldr.Append(", Usage:" + Usage);
                bldr.Append(", CurrencyType:" + CurrencyType);
                bldr.Append(", Tickstamp:" + Tickstamp);
                bldr.Append(", Cycle:" + Cycle);
                bldr.Append(", UpDOC:" + UpDOC);
                bldr.Append(", Last:" + Last);
                bldr.Append(", Trade:" + Trade);
                bldr.Append(", Bid:" + Bid);
                bldr.Append(", Ask:" + Ask);
                bldr.Append(", High:" + High);
                bldr.Append(", Low:" + Low);
                bldr.Append(", Prev:" + Prev);
                bldr.Append(", Net:" + Net);
                bldr.Append(", Open:" + Open);
                bldr.Append(", LastTime:" + LastTime);
                bldr.Append(", ScaleFactor:" + ScaleFactor);
                bldr.Append(", MultDiv:" + MultDiv);
                bldr.Append(", Volume1:" + Volume1);
                bldr.Append(", SpansWE:" + SpansWE);
                bldr.Append(", OptHasYearCode:" + OptHasYearCode);
                bldr.Append(", EquityMonthCodes:" + EquityMonthCodes);
                bldr.Append(", FeedSetOCA:" + FeedSetOCA);
                bldr.Append(", Stale:" + Stale);
                bldr.Append(", Volume:" + Volume);
                bldr.Append(", TVol:" + TVol);
                bldr.Append(", DnTick:" + DnTick);
                bldr.Append(", UpTick:" + UpTick);
                bldr.Append(", High52:" + High52);
                bldr.Append(", Low52:" + Low52);
                // CBar is the only field tested for null here. The other reference fields are
                // concatenated, so null shows as empty text.
                bldr.Append(", CBar:" + (CBar == null ? string.Empty : CBar.ToString()));
                bldr.Append(", HoldPrice:" + HoldPrice);
                bldr.Append(", HoldLast:" + HoldLast);
                bldr.Append(", HoldTime:" + HoldTime);
                bldr.Append(", HoldSize:" + HoldSize);
                bldr.Append(", HoldBate:" + HoldBate);
                bldr.Append(", AvgDelta:" + AvgDelta);
                bldr.Append(", Bate:" + Bate);
                bldr.Append(", LastSize:" + LastSize);
                bldr.Append(", TradeSize:" + TradeSize);
                bldr.Append(", BidSize:" + BidSize);
                bldr.Append(", AskSize:" + AskSize);
                bldr.Append(", TradeTOD:" + TradeTOD);
                bldr.Append(", BidTOD:" + BidTOD);
                bldr.Append(", AskTOD:" + AskTOD);
                bldr.Append(", TickCnt:" + TickCnt);
                bldr.Append(", LastExch:" + LastExch);
                bldr.Append(", TradeExch:" + TradeExch);
                bldr.Append(", BidExch:" + BidExch);
                bldr.Append(", AskExch:" + AskExch);
                bldr.Append(", Condition:" + Condition);
                bldr.Append(", XLists:" + XLists);
                bldr.Append(", CheckTics:" + CheckTics);
                bldr.Append(", NewDay:" + NewDay);
                bldr.Append(", Active:" + Active);
                bldr.Append(", OptUList:" + OptUList);
                bldr.Append(", VolFlag:" + VolFlag);
                bldr.Append(", NewsAlert:" + NewsAlert);
                bldr.Append(", High52Alert:" + High52Alert);
                bldr.Append(", Low52Alert:" + Low52Alert);
                bldr.Append(", InBasket:" + InBasket);
                bldr.Append(", WSInSync:" + WSInSync);
                bldr.Append(", ChkRap:" + ChkRap);
                bldr.Append(", FeedRsvd1:" + FeedRsvd1);
                bldr.Append(", FeedRsvd2:" + FeedRsvd2);
                bldr.Append(", TradeBate:" + TradeBate);
                bldr.Append(", MinTick:" + MinTick);
                bldr.Append(", BidAskBase:" + BidAskBase);
                bldr.Append(", EPS:" + EPS);
                bldr.Append(", DivType:" + DivType);
                bldr.Append(", MarketCenter:" + MarketCenter);
                bldr.Append(", BidTickInd:" + BidTickInd);
                bldr.Append(", Yield:" + Yield);
                bldr.Append(", BYield:" + BYield);
                bldr.Append(", AYield:" + AYield);
                bldr.Append(", YieldHst:" + YieldHst);
                bldr.Append(", YieldChg:" + YieldChg);
                bldr.Append(", Issuer:" + Issuer);
                bldr.Append(", Rating:" + Rating);
                bldr.Append(", Payments:" + Payments);
                bldr.Append(", Mature:" + Mature);
                bldr.Append(", CallDate:" + CallDate);
                bldr.Append(", Bank:" + Bank);
                bldr.Append(", FxDOC:" + FxDOC);
                bldr.Append(", FxMod:" + FxMod);
                bldr.Append(", FxPre:" + FxPre);
                bldr.Append(", FxPost:" + FxPost);
                bldr.Append(", TS1Low:" + TS1Low);
                bldr.Append(", FwdTerm:" + FwdTerm);
                bldr.Append(", ContribID:" + ContribID);
                bldr.Append(", Settle:" + Settle);
                bldr.Append(", OI:" + OI);
                bldr.Append(", Open2:" + Open2);
                bldr.Append(", Close:" + Close);
                bldr.Append(", Close2:" + Close2);
                bldr.Append(", TotOI:" + TotOI);
                bldr.Append(", TotVol:" + TotVol);
                bldr.Append(", Expire:" + Expire);
                bldr.Append(", SesLast:" + SesLast);
                bldr.Append(", SesOpen:" + SesOpen);
                bldr.Append(", SesPrev:" + SesPrev);
                bldr.Append(", SesTVol:" + SesTVol);
                bldr.Append(", SesUpTick:" + SesUpTick);
                bldr.Append(", SesDnTick:" + SesDnTick);
                bldr.Append(", Strike:" + Strike);
                bldr.Append(", OrgStrike:" + OrgStrike);
                bldr.Append(", UScale:" + UScale);
                bldr.Append(", TimeFrame:" + TimeFrame);
                bldr.Append(", StrikeScale:" + StrikeScale);
                bldr.Append(", European:" + European);
                bldr.Append(", UserStrike:" + UserStrike);
                bldr.Append(", TrackingUPrice:" + TrackingUPrice);
                bldr.Append(", UPriceRecent:" + UPriceRecent);
                bldr.Append(", UPriceBid:" + UPriceBid);
                bldr.Append(", UPriceAsk:" + UPriceAsk);
                bldr.Append(", USymb:" + USymb);
                bldr.Append(", TickBufLen:" + TickBufLen);

                // One list is reused for each collection and cleared before the next section, so
                // each section lists only its own items.
                List<object> col = new List<object>();
                foreach (Dividend dv in Dividends)
                {
                    col.Add(dv);
                }
                bldr.Append(", Dividends:" + arrayToString(col));

                bldr.Append(", OBid:" + OBid);
                bldr.Append(", OAsk:" + OAsk);
                bldr.Append(", SpreadLeg1:" + SpreadLeg1);
                bldr.Append(", SpreadLeg2:" + SpreadLeg2);

                col.Clear();
                foreach (int sesh in SesHighs)
                {
                    col.Add(sesh);
                }
                bldr.Append(", SesHighs:" + arrayToString(col));

                col.Clear();
                foreach (int sesl in SesLows)
                {
                    col.Add(sesl);
                }
                bldr.Append(", SesLows:" + arrayToString(col));

                col.Clear();
                foreach (int fw in Forwards)
                {
                    col.Add(fw);
                }
                bldr.Append(", Forwards:" + arrayToString(col));

                col.Clear();
                foreach (BidAsk _bid in StockBids)
                {
                    col.Add(_bid);
                }
                bldr.Append(", StockBids:" + arrayToString(col));

                col.Clear();
                foreach (BidAsk _ask in StockAsks)
                {
                    col.Add(_ask);
                }
                bldr.Append(", StockAsks:" + arrayToString(col));

                col.Clear();
                // Reading MasterTableTicks here fills its cache if it was not built yet, so this
                // dump changes what later tick reads return.
                foreach (TimeAndSalesTick _tat in MasterTableTicks)
                {
                    col.Add(_tat);
                }
                bldr.Append(", Ticks:" + arrayToString(col));

                return bldr.ToString();
            }
        }
        #endregion
    }
}
