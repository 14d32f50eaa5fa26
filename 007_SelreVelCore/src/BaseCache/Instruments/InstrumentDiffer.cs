/*
 * Writes a debug log of every field that differs between a current InstrumentData and an incoming
 * update for the same instrument. printExhaustiveDiff raises this class's log level to ALL, emits
 * a begin banner, and compares each scalar property through an overloaded printNotEquals. The C#
 * compiler picks that overload from the property's static type, and any type that matches none of
 * the specific overloads falls to the object version. Each collection property is then copied into
 * two reused List<object> buffers and handed to printArrayList before an end banner is written and
 * the level is restored. Equal fields produce no output.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Core.API.Instruments;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// Holds only static members and a private constructor, so it is used purely as a helper and
    /// never instantiated.
    /// </summary>
    class InstrumentDiffer
    {
        /// <summary>
        /// Logger named after the declaring type, InstrumentDiffer. That is the same full name
        /// whose level printExhaustiveDiff raises and later restores, so the Debug calls below go
        /// through the logger whose level was changed.
        /// </summary>
        private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Private constructor keeps callers from creating instances; everything is reached through
        /// printExhaustiveDiff.
        /// </summary>
        private InstrumentDiffer() { }
        /// <summary>
        /// Both arguments must be non-null: their properties are read immediately and their
        /// collections are enumerated with foreach, which throws on a null collection. The level
        /// restore is the last statement, so it runs only when the method reaches its end.
        /// </summary>
        internal static void printExhaustiveDiff(InstrumentData curInst, InstrumentData updateInst)
        {
            // Forces ALL so that the Debug lines below are written even when this logger is
            // normally configured at a higher level. It is paired with RestoreLogLevel at the end
            // of the method.
            SelreVel.Logging.LogManager.SetLogLevel(typeof(InstrumentDiffer).FullName, LogLevel.ALL);
            // Tag placed at the start of every diff line so one exhaustive diff can be picked out
            // of a mixed log.
            string ED = "ExDiff";
            // The begin banner includes InstType, while the end banner includes only Symbol and
            // Description.
            log.Debug("<<<<<<<<<<<--BEGIN " + ED + " for " + curInst.InstType + " " + curInst.Symbol + " (" + curInst.Description + ")");

            // Each call logs only when the two values differ. For example, if Bid held 100 in the
            // current instrument and 101 in the update, the line would read "   ExDiff Bid CUR:100
            // NEW:101".
            printNotEquals(ED, "ExchNum", curInst.ExchNum, updateInst.ExchNum);
            printNotEquals(ED, "Dollars", curInst.Dollars, updateInst.Dollars);
            printNotEquals(ED, "Volatility", curInst.Volatility, updateInst.Volatility);
            printNotEquals(ED, "TradeRules", curInst.TradeRules, updateInst.TradeRules);
            printNotEquals(ED, "Scale", curInst.Scale, updateInst.Scale);
            printNotEquals(ED, "Delayed", curInst.Delayed, updateInst.Delayed);
            printNotEquals(ED, "CashSettlement", curInst.CashSettlement, updateInst.CashSettlement);
            printNotEquals(ED, "UserExpire", curInst.UserExpire, updateInst.UserExpire);
            printNotEquals(ED, "TSAdjust", curInst.TSAdjust, updateInst.TSAdjust);
            printNotEquals(ED, "Shift", curInst.Shift, updateInst.Shift);
            printNotEquals(ED, "Base100", curInst.Base100, updateInst.Base100);
            printNotEquals(ED, "Half64ths", curInst.Half64ths, updateInst.Half64ths);
            // The label here carries a trailing space, and it is printed exactly as written.
            printNotEquals(ED, "InInfoFile ", curInst.InInfoFile, updateInst.InInfoFile);
            printNotEquals(ED, "YesterdaysVol", curInst.YesterdaysVol, updateInst.YesterdaysVol);
            printNotEquals(ED, "YesterdaysOI", curInst.YesterdaysOI, updateInst.YesterdaysOI);
            printNotEquals(ED, "HolidayID", curInst.HolidayID, updateInst.HolidayID);
            printNotEquals(ED, "Usage", curInst.Usage, updateInst.Usage);
            printNotEquals(ED, "CurrencyType", curInst.CurrencyType, updateInst.CurrencyType);
            printNotEquals(ED, "Tickstamp", curInst.Tickstamp, updateInst.Tickstamp);
            printNotEquals(ED, "Cycle", curInst.Cycle, updateInst.Cycle);
            printNotEquals(ED, "UpDOC", curInst.UpDOC, updateInst.UpDOC);
            printNotEquals(ED, "Last", curInst.Last, updateInst.Last);
            printNotEquals(ED, "Trade", curInst.Trade, updateInst.Trade);
            printNotEquals(ED, "Bid", curInst.Bid, updateInst.Bid);
            printNotEquals(ED, "Ask", curInst.Ask, updateInst.Ask);
            printNotEquals(ED, "High", curInst.High, updateInst.High);
            printNotEquals(ED, "Low", curInst.Low, updateInst.Low);
            printNotEquals(ED, "Prev", curInst.Prev, updateInst.Prev);
            printNotEquals(ED, "Net", curInst.Net, updateInst.Net);
            printNotEquals(ED, "Open", curInst.Open, updateInst.Open);
            printNotEquals(ED, "LastTime", curInst.LastTime, updateInst.LastTime);
            printNotEquals(ED, "ScaleFactor", curInst.ScaleFactor, updateInst.ScaleFactor);
            printNotEquals(ED, "MultDiv", curInst.MultDiv, updateInst.MultDiv);
            printNotEquals(ED, "Volume1", curInst.Volume1, updateInst.Volume1);
            printNotEquals(ED, "SpansWE", curInst.SpansWE, updateInst.SpansWE);
            printNotEquals(ED, "OptHasYearCode", curInst.OptHasYearCode, updateInst.OptHasYearCode);
            printNotEquals(ED, "EquityMonthCodes", curInst.EquityMonthCodes, updateInst.EquityMonthCodes);
            printNotEquals(ED, "FeedSetOCA", curInst.FeedSetOCA, updateInst.FeedSetOCA);
            printNotEquals(ED, "Stale", curInst.Stale, updateInst.Stale);
            printNotEquals(ED, "Volume", curInst.Volume, updateInst.Volume);
            printNotEquals(ED, "BuyVol", curInst.BuyVol, updateInst.BuyVol);
            printNotEquals(ED, "SellVol", curInst.SellVol, updateInst.SellVol);
            printNotEquals(ED, "ATOVolume", curInst.ATOVolume, updateInst.ATOVolume);
            printNotEquals(ED, "Value", curInst.Value, updateInst.Value);
            printNotEquals(ED, "BuyValue", curInst.BuyValue, updateInst.BuyValue);
            printNotEquals(ED, "SellValue", curInst.SellValue, updateInst.SellValue);
            printNotEquals(ED, "Imbalance", curInst.Imbalance, updateInst.Imbalance);
            printNotEquals(ED, "TVol", curInst.TVol, updateInst.TVol);
            printNotEquals(ED, "DnTick", curInst.DnTick, updateInst.DnTick);
            printNotEquals(ED, "UpTick", curInst.UpTick, updateInst.UpTick);
            printNotEquals(ED, "High52", curInst.High52, updateInst.High52);
            printNotEquals(ED, "Low52", curInst.Low52, updateInst.Low52);
            printNotEquals(ED, "CBar", curInst.CBar, updateInst.CBar);
            printNotEquals(ED, "HoldPrice", curInst.HoldPrice, updateInst.HoldPrice);
            printNotEquals(ED, "HoldLast", curInst.HoldLast, updateInst.HoldLast);
            printNotEquals(ED, "HoldTime", curInst.HoldTime, updateInst.HoldTime);
            printNotEquals(ED, "HoldSize", curInst.HoldSize, updateInst.HoldSize);
            printNotEquals(ED, "HoldBate", curInst.HoldBate, updateInst.HoldBate);
            printNotEquals(ED, "AvgDelta", curInst.AvgDelta, updateInst.AvgDelta);
            printNotEquals(ED, "Bate", curInst.Bate, updateInst.Bate);
            printNotEquals(ED, "LastSize", curInst.LastSize, updateInst.LastSize);
            printNotEquals(ED, "TradeSize", curInst.TradeSize, updateInst.TradeSize);
            printNotEquals(ED, "BidSize", curInst.BidSize, updateInst.BidSize);
            printNotEquals(ED, "AskSize", curInst.AskSize, updateInst.AskSize);
            printNotEquals(ED, "TradeTOD", curInst.TradeTOD, updateInst.TradeTOD);
            printNotEquals(ED, "BidTOD", curInst.BidTOD, updateInst.BidTOD);
            printNotEquals(ED, "AskTOD", curInst.AskTOD, updateInst.AskTOD);
            printNotEquals(ED, "TickCnt", curInst.TickCnt, updateInst.TickCnt);
            printNotEquals(ED, "LastExch", curInst.LastExch, updateInst.LastExch);
            printNotEquals(ED, "TradeExch", curInst.TradeExch, updateInst.TradeExch);
            printNotEquals(ED, "BidExch", curInst.BidExch, updateInst.BidExch);
            printNotEquals(ED, "AskExch", curInst.AskExch, updateInst.AskExch);
            printNotEquals(ED, "Condition", curInst.Condition, updateInst.Condition);
            printNotEquals(ED, "XLists", curInst.XLists, updateInst.XLists);
            printNotEquals(ED, "CheckTics", curInst.CheckTics, updateInst.CheckTics);
            printNotEquals(ED, "NewDay", curInst.NewDay, updateInst.NewDay);
            printNotEquals(ED, "Active", curInst.Active, updateInst.Active);
            printNotEquals(ED, "OptUList", curInst.OptUList, updateInst.OptUList);
            printNotEquals(ED, "VolFlag", curInst.VolFlag, updateInst.VolFlag);
            printNotEquals(ED, "NewsAlert", curInst.NewsAlert, updateInst.NewsAlert);
            printNotEquals(ED, "High52Alert", curInst.High52Alert, updateInst.High52Alert);
            printNotEquals(ED, "Low52Alert", curInst.Low52Alert, updateInst.Low52Alert);
            printNotEquals(ED, "InBasket", curInst.InBasket, updateInst.InBasket);
            printNotEquals(ED, "WSInSync", curInst.WSInSync, updateInst.WSInSync);
            printNotEquals(ED, "ChkRap", curInst.ChkRap, updateInst.ChkRap);
            printNotEquals(ED, "FeedRsvd1", curInst.FeedRsvd1, updateInst.FeedRsvd1);
            printNotEquals(ED, "FeedRsvd2", curInst.FeedRsvd2, updateInst.FeedRsvd2);
            printNotEquals(ED, "TradeBate", curInst.TradeBate, updateInst.TradeBate);
            printNotEquals(ED, "MinTick", curInst.MinTick, updateInst.MinTick);
            printNotEquals(ED, "BidAskBase", curInst.BidAskBase, updateInst.BidAskBase);
            printNotEquals(ED, "EPS", curInst.EPS, updateInst.EPS);
            printNotEquals(ED, "DivType", curInst.DivType, updateInst.DivType);
            printNotEquals(ED, "MarketCenter", curInst.MarketCenter, updateInst.MarketCenter);
            printNotEquals(ED, "BidTickInd", curInst.BidTickInd, updateInst.BidTickInd);
            printNotEquals(ED, "Yield", curInst.Yield, updateInst.Yield);
            printNotEquals(ED, "BYield", curInst.BYield, updateInst.BYield);
            printNotEquals(ED, "AYield", curInst.AYield, updateInst.AYield);
            printNotEquals(ED, "YieldHst", curInst.YieldHst, updateInst.YieldHst);
            printNotEquals(ED, "YieldChg", curInst.YieldChg, updateInst.YieldChg);
            printNotEquals(ED, "Coupon", curInst.Coupon, updateInst.Coupon);
            printNotEquals(ED, "Issuer", curInst.Issuer, updateInst.Issuer);
            printNotEquals(ED, "Rating", curInst.Rating, updateInst.Rating);
            printNotEquals(ED, "Payments", curInst.Payments, updateInst.Payments);
            printNotEquals(ED, "Mature", curInst.Mature, updateInst.Mature);
            printNotEquals(ED, "CallDate", curInst.CallDate, updateInst.CallDate);
            printNotEquals(ED, "Bank", curInst.Bank, updateInst.Bank);
            printNotEquals(ED, "FxDOC", curInst.FxDOC, updateInst.FxDOC);
            printNotEquals(ED, "FxMod", curInst.FxMod, updateInst.FxMod);
            printNotEquals(ED, "FxPre", curInst.FxPre, updateInst.FxPre);
            printNotEquals(ED, "FxPost", curInst.FxPost, updateInst.FxPost);
            printNotEquals(ED, "TS1Low", curInst.TS1Low, updateInst.TS1Low);
            printNotEquals(ED, "FwdTerm", curInst.FwdTerm, updateInst.FwdTerm);
            printNotEquals(ED, "ContribID", curInst.ContribID, updateInst.ContribID);
            printNotEquals(ED, "Settle", curInst.Settle, updateInst.Settle);
            printNotEquals(ED, "OI", curInst.OI, updateInst.OI);
            printNotEquals(ED, "Open2", curInst.Open2, updateInst.Open2);
            printNotEquals(ED, "Close", curInst.Close, updateInst.Close);
            printNotEquals(ED, "Close2", curInst.Close2, updateInst.Close2);
            printNotEquals(ED, "TotOI", curInst.TotOI, updateInst.TotOI);
            printNotEquals(ED, "TotVol", curInst.TotVol, updateInst.TotVol);
            printNotEquals(ED, "Expire", curInst.Expire, updateInst.Expire);
            printNotEquals(ED, "SesLast", curInst.SesLast, updateInst.SesLast);
            printNotEquals(ED, "SesOpen", curInst.SesOpen, updateInst.SesOpen);
            printNotEquals(ED, "SesPrev", curInst.SesPrev, updateInst.SesPrev);
            printNotEquals(ED, "SesTVol", curInst.SesTVol, updateInst.SesTVol);
            printNotEquals(ED, "SesUpTick", curInst.SesUpTick, updateInst.SesUpTick);
            printNotEquals(ED, "SesDnTick", curInst.SesDnTick, updateInst.SesDnTick);
            printNotEquals(ED, "Strike", curInst.Strike, updateInst.Strike);
            printNotEquals(ED, "OrgStrike", curInst.OrgStrike, updateInst.OrgStrike);
            printNotEquals(ED, "UScale", curInst.UScale, updateInst.UScale);
            printNotEquals(ED, "TimeFrame", curInst.TimeFrame, updateInst.TimeFrame);
            printNotEquals(ED, "StrikeScale", curInst.StrikeScale, updateInst.StrikeScale);
            printNotEquals(ED, "European", curInst.European, updateInst.European);
            printNotEquals(ED, "UserStrike", curInst.UserStrike, updateInst.UserStrike);
            printNotEquals(ED, "TrackingUPrice", curInst.TrackingUPrice, updateInst.TrackingUPrice);
            printNotEquals(ED, "UPriceRecent", curInst.UPriceRecent, updateInst.UPriceRecent);
            printNotEquals(ED, "UPriceBid", curInst.UPriceBid, updateInst.UPriceBid);
            printNotEquals(ED, "UPriceAsk", curInst.UPriceAsk, updateInst.UPriceAsk);
            printNotEquals(ED, "USymb", curInst.USymb, updateInst.USymb);
            printNotEquals(ED, "TickBufLen", curInst.TickBufLen, updateInst.TickBufLen);
            printNotEquals(ED, "OBid", curInst.OBid, updateInst.OBid);
            printNotEquals(ED, "OAsk", curInst.OAsk, updateInst.OAsk);
            printNotEquals(ED, "SpreadLeg1", curInst.SpreadLeg1, updateInst.SpreadLeg1);
            printNotEquals(ED, "SpreadLeg2", curInst.SpreadLeg2, updateInst.SpreadLeg2);

            // These two buffers are shared by all the collection comparisons below. Boxing every
            // element to object lets one printArrayList handle ints, BidAsk, Dividend and
            // OpenCloseTime alike.
            List<object> curInstList = new List<object>();
            List<object> updateInstList = new List<object>();
            // The foreach variable is typed int, so every element is converted to int as it is
            // read before being boxed into the list.
            foreach (int integer in curInst.SesHighs)
            {
                curInstList.Add(integer);
            }
            foreach (int integer in updateInst.SesHighs)
            {
                updateInstList.Add(integer);
            }
            // Both lists are non-null here, so printArrayList goes straight to its count
            // comparison.
            printArrayList(ED, "SesHighs", curInstList, updateInstList);
            // Clearing is required before the next collection reuses the buffers. Without it,
            // SesLows would be appended after the SesHighs entries, which would shift every index
            // and make the counts include both collections.
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            foreach (int integer in curInst.SesLows)
            {
                curInstList.Add(integer);
            }
            foreach (int integer in updateInst.SesLows)
            {
                updateInstList.Add(integer);
            }
            printArrayList(ED, "SesLows", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            foreach (int integer in curInst.Forwards)
            {
                curInstList.Add(integer);
            }
            foreach (int integer in updateInst.Forwards)
            {
                updateInstList.Add(integer);
            }
            printArrayList(ED, "Forwards", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            // BidAsk elements are later compared through the object overload of printNotEquals.
            // Whether equal-looking entries count as equal therefore depends on how BidAsk
            // implements Equals.
            foreach (BidAsk bidAsk in curInst.StockBids)
            {
                curInstList.Add(bidAsk);
            }
            foreach (BidAsk bidAsk in updateInst.StockBids)
            {
                updateInstList.Add(bidAsk);
            }
            printArrayList(ED, "StockBids", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            foreach (BidAsk bidAsk in curInst.StockAsks)
            {
                curInstList.Add(bidAsk);
            }
            foreach (BidAsk bidAsk in updateInst.StockAsks)
            {
                updateInstList.Add(bidAsk);
            }
            printArrayList(ED, "StockAsks", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }
           
            // Dividend entries take the same path as BidAsk: they are boxed, compared with Equals,
            // and printed via their ToString output.
            foreach (Dividend divi in curInst.Dividends)
            {
                curInstList.Add(divi);
            }
            foreach (Dividend divi in updateInst.Dividends)
            {
                updateInstList.Add(divi);
            }
            printArrayList(ED, "Dividends", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            // OpenCloseTimes is the last collection compared; its buffers are cleared afterwards
            // like the others.
            foreach (OpenCloseTime oct in curInst.OpenCloseTimes)
            {
                curInstList.Add(oct);
            }
            foreach (OpenCloseTime oct in updateInst.OpenCloseTimes)
            {
                updateInstList.Add(oct);
            }
            printArrayList(ED, "OpenCloseTimes", curInstList, updateInstList);
            if (curInstList.Count != 0) { curInstList.Clear(); }
            if (updateInstList.Count != 0) { updateInstList.Clear(); }

            // The end banner is written before the level is restored, so it is emitted under the
            // ALL level.
            log.Debug(">>>>>>>>>>- END " + ED + " for " + curInst.Symbol + " (" + curInst.Description + ")");
            // Returns this logger to the level it had before the SetLogLevel call at the top of
            // the method.
            SelreVel.Logging.LogManager.RestoreLogLevel(typeof(InstrumentDiffer).FullName);
        }
        /// <summary>
        /// The bool overload compares with != and prints both values with ToString.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, bool one, bool two)
        {
            if (one != two)
            {
                log.Debug("   " + ED + " " + fieldName + " CUR:" + one.ToString() + " NEW:" + two.ToString());
            }
        }
        /// <summary>
        /// The int overload uses plain value inequality; it only logs and has no other effect.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, int one, int two)
        {
            if (one != two)
            {
                log.Debug("   " + ED + " " + fieldName + " CUR:" + one.ToString() + " NEW:" + two.ToString());
            }
        }
        /// <summary>
        /// The float comparison uses !=, so a NaN on both sides counts as different and is logged
        /// every time, because NaN never equals itself.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, float one, float two)
        {
            if (one != two)
            {
                log.Debug("   " + ED + " " + fieldName + " CUR:" + one.ToString() + " NEW:" + two.ToString());
            }
        }
        /// <summary>
        /// The string overload separates null from non-null before calling Equals, so a null on
        /// either side never causes a NullReferenceException. Both null counts as equal and logs
        /// nothing. A null-to-empty change is reported as a NULL transition rather than by value.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, string one, string two)
        {
            if ((one == null) || (two == null))
            {// at least one is null
                if ((one != null) || (two != null))
                {// not both null
                    if (one == null)
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NULL to NON-NULL");
                    }
                    else
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NON-NULL to NULL");
                    }
                }
            }
            else
            {
                // Both values are non-null here. String.Equals is an ordinal, case-sensitive
                // comparison, so "abc" and "ABC" are logged as different.
                if (!one.Equals(two))
                {
                    log.Debug("   " + ED + " " + fieldName + " CUR:" + one + " NEW:" + two);
                }
            }
        }
        /// <summary>
        /// DateTime.Equals compares only the tick count, so two times with the same ticks but
        /// different Kind are treated as equal and not logged.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, DateTime one, DateTime two)
        {
            if (!one.Equals(two))
            {
                log.Debug("   " + ED + " " + fieldName + " CUR:" + one.ToString() + " NEW:" + two.ToString());
            }
        }
        /// <summary>
        /// Fallback overload for any property type without its own overload, and for each list
        /// element passed from printArrayList. It uses the same null handling as the string
        /// version, then the runtime type's Equals, so boxed value types compare by value.
        /// </summary>
        private static void printNotEquals(string ED, string fieldName, object one, object two)
        {
            if ((one == null) || (two == null))
            {// at least one is null
                if ((one != null) || (two != null))
                {// not both null
                    if (one == null)
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NULL to NON-NULL");
                    }
                    else
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NON-NULL to NULL");
                    }
                }
            }
            else
            {
                // CUR and NEW are rendered through string concatenation, which calls each object's
                // ToString.
                if (!one.Equals(two))
                {
                    log.Debug("   " + ED + " " + fieldName + " CUR:" + one + " NEW:" + two);
                }
            }
        }
        /// <summary>
        /// Compares two lists in one of two modes. When the counts differ, it dumps every index
        /// side by side. When the counts match, it compares element by element and logs only the
        /// pairs that differ.
        /// </summary>
        private static void printArrayList(string ED, string fieldName, List<object> one, List<object> two)
        {
            // The null handling mirrors printNotEquals: one null side reports the direction of
            // change, and two null sides produce no output.
            if ((one == null) || (two == null))
            {// at least one is null
                if ((one != null) || (two != null))
                {// not both null
                    if (one == null)
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NULL to NON-NULL");
                    }
                    else
                    {
                        log.Debug("   " + ED + " " + fieldName + " from NON-NULL to NULL");
                    }
                }
            }
            else
            {
                // A count change makes element positions unreliable to compare, so every index is
                // printed as a was/now pair instead, including entries that are unchanged.
                if (two.Count != one.Count)
                {
                    log.Debug("   " + ED + " " + fieldName + " COUNT changed from " + one.Count + " to " + two.Count);
                    // maxCount is the larger of the two counts, so the loop covers every index
                    // either list has. With 3 current and 5 new entries, indices 0 to 4 are
                    // visited: 0 to 2 print both values, and 3 and 4 print "was <null>".
                    int maxCount;
                    if (two.Count > one.Count)
                    {
                        maxCount = two.Count;
                    }
                    else
                    {
                        maxCount = one.Count;
                    }
                    for (int i = 0; i < maxCount; i++)
                    {
                        // Index inside both lists: both the old and new element are printed.
                        if (i < one.Count)
                        {
                            if (i < two.Count)
                            {
                                // These per-index lines carry the ED tag and the index but not
                                // fieldName. They are identified by the COUNT line logged just
                                // before them.
                                log.Debug("   " + ED + "[" + i + "] was " + one[i]);
                                log.Debug("-----> now " + two[i]);
                            }
                            else
                            {
                                log.Debug("   " + ED + "[" + i + "] was " + one[i]);
                                log.Debug("-----> now <null>");
                            }
                        }

                        else if (i < two.Count)
                        {
                            log.Debug("   " + ED + "[" + i + "] was <null>");
                            log.Debug("-----> now " + two[i]);
                        }
                    }
                }
                else
                {
                    // When the counts are equal, including both being zero, each pair goes to the
                    // object overload with a label such as "SesHighs[2]". A zero count therefore
                    // produces no output at all.
                    for (int i = 0; i < one.Count; i++)
                    {
                        // The compiler selects the object overload here because the list elements
                        // are typed object, whatever their runtime type.
                        printNotEquals(ED, (fieldName + "[" + i + "]"), one[i], two[i]);
                    }
                }
            }
        }
    }
}
