/*
 * Turns a range of cached price entries into line-break bars, either from daily plain bars (using
 * closes only) or from time-and-sales ticks grouped by minute. BuildBarsFromCache picks the path
 * from the method and walks the range, feeding each entry, the running bar and a reversal price to
 * the matching Add routine; AddTick runs the same routines for one entry at a time. A new bar
 * appears when price passes the running bar's close (or box edge for ticks) in its direction, or
 * crosses the reversal price the other way. The reversal price comes from an earlier bar and stays
 * unreachable until enough bars exist.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Logging;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TimeServices;
using Direction = SelreVel.Core.API.Price.DirectionField.Direction;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    /// <summary>
    /// Keeps no instance state; the running bar travels through each call's parameters.
    /// </summary>
    class LineBreakMgr
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ERROR is -1, which has every bit set, so results are compared with == rather than tested
        /// bit by bit; a same-minute tick may return CLOSE_CHANGED combined with HIGH_CHANGED or
        /// LOW_CHANGED.
        /// </summary>
        [Flags]
        internal enum ChangedVals
        {
            NO_CHANGE = 0,
            NEW_BAR_ADDED = 1,
            HIGH_CHANGED = 2,
            LOW_CHANGED = 4,
            OPEN_CHANGED = 8,
            CLOSE_CHANGED = 16,
            DIRECTION_CHANGED = 32,
            ERROR = -1
        }

        internal LineBreakMgr()
        {

        }

        /// <summary>
        /// Here reversal is a bar count that chooses which earlier bar sets the reversal price; the
        /// entries firstIndex through lastIndex, inclusive, must all be PlainBar.
        /// </summary>
        private List<PriceUnitBar> BuildBarsFromPlainBars(BarCache barCache, int firstIndex, int lastIndex, int reversal)
        {
            List<PriceUnitBar> retVal = new List<PriceUnitBar>();
            PriceUnitBar nextBar = null;

            // Starting value 0 is never compared, because the first accepted entry only creates
            // the first bar.
            int lastIndexReversal = 0;
            // Stays -1 until reversal bars exist, then advances once per new bar, staying
            // reversal-1 bars behind the newest. Example: with reversal 3 it is 0 at the third bar
            // and 1 at the fourth; reversal 0 acts like 1.
            int reversalIndex = -1;

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                PlainBar plainBar = (PlainBar)barCache[i];

                // A NaN close yields NO_CHANGE and is skipped; a null entry yields ERROR, which
                // ends the walk but keeps the bars already built.
                ChangedVals changedVal = AddOrUpdatePlainBar(ref nextBar, plainBar, lastIndexReversal);

                if (changedVal == ChangedVals.NEW_BAR_ADDED)
                {
                    retVal.Add(nextBar);

                    if (retVal.Count >= reversal)
                        reversalIndex++;

                    if (reversalIndex >= 0)
                    {
                        PriceUnitBar reversalBar = retVal[reversalIndex];
                        lastIndexReversal = nextBar.Dir == Direction.UP ? reversalBar.Low(1) : reversalBar.High(1);
                    }
                    else
                    {
                        // Too few bars: the extreme value makes a reversal impossible, so only
                        // continuation bars can form.
                        lastIndexReversal = nextBar.Dir == Direction.UP ? int.MinValue : int.MaxValue;
                    }
                }
                else if (changedVal == ChangedVals.ERROR)
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// The first valid close makes an UP bar of zero height. After that, a close beyond the
        /// bar's close in its direction adds a continuation bar, and a close past the reversal
        /// price adds a reversal bar that keeps the previous Open. Closes in between return
        /// NO_CHANGE and leave bar untouched.
        /// </summary>
        private ChangedVals AddOrUpdatePlainBar(ref PriceUnitBar bar, PlainBar curBar, int reversal)
        {
            if (curBar == null)
                return ChangedVals.ERROR; //This should never happen

            if (InstEnums.IsNotANumber(curBar.Close))
                return ChangedVals.NO_CHANGE;

            int curAmt = curBar.Close;

            if (bar == null)
            {
                bar = new PriceUnitBar(curBar.Time, curAmt, curAmt, Direction.UP, curAmt, curAmt);
                return ChangedVals.NEW_BAR_ADDED;
            }

            if (bar.Dir == Direction.UP)
            {
                if (curAmt > bar.Close)
                {
                    bar = new PriceUnitBar(curBar.Time, curAmt, bar.Close, Direction.UP, bar.Close, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
                else if (curAmt < reversal)
                {
                    bar = new PriceUnitBar(curBar.Time, bar.Close, curAmt, Direction.DOWN, bar.Open, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }
            else
            {
                if (curAmt < bar.Close)
                {
                    bar = new PriceUnitBar(curBar.Time, bar.Close, curAmt, Direction.DOWN, bar.Close, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
                else if (curAmt > reversal)
                {
                    bar = new PriceUnitBar(curBar.Time, curAmt, bar.Close, Direction.UP, bar.Open, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }

            return ChangedVals.NO_CHANGE;

        }



        /// <summary>
        /// Uses the tick's minute; if that equals the previous bar's minute count, it uses the
        /// previous time plus one tick (100 ns) so that bar times stay distinct and increasing.
        /// </summary>
        private DateTime SetTickTime(TimeAndSalesTick tick, PriceUnitBar bar)
        {
            long curMinute = AspenDate.getMinsSince1900(tick.Time);
            long prevMinute = AspenDate.getMinsSince1900(bar.Time);

            if (curMinute == prevMinute)
                return new DateTime(bar.Time.Ticks + 1);

            return AspenDate.minsSince1900Factory((int)curMinute);
        }

        /// <summary>
        /// The first bar here is FLAT, which counts as not UP, so its reversal price is
        /// int.MaxValue until enough bars exist.
        /// </summary>
        private List<PriceUnitBar> BuildBarsFromTicks(BarCache barCache, int firstIndex, int lastIndex, int reversal)
        {
            List<PriceUnitBar> retVal = new List<PriceUnitBar>();
            PriceUnitBar nextBar = null;

            int lastIndexReversal = 0;
            int reversalIndex = -1;

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                TimeAndSalesTick tick = (TimeAndSalesTick)barCache[i];

                ChangedVals changedVal = AddTSTick(ref nextBar, tick, lastIndexReversal);

                // Same-minute ticks change the bar already stored in retVal in place and are not
                // added again.
                if (changedVal == ChangedVals.NEW_BAR_ADDED)
                {
                    retVal.Add(nextBar);

                    if (retVal.Count >= reversal)
                        reversalIndex++;

                    if (reversalIndex >= 0)
                    {
                        PriceUnitBar reversalBar = retVal[reversalIndex];
                        if (nextBar.Dir != Direction.UP)
                            lastIndexReversal = reversalBar.High(1);
                        else
                            lastIndexReversal = reversalBar.Low(1);
                    }
                    else
                    {
                        if (nextBar.Dir != Direction.UP)
                            lastIndexReversal = int.MaxValue;
                        else
                            lastIndexReversal = int.MinValue;
                    }
                }
                else if (changedVal == ChangedVals.ERROR)
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Ticks whose truncated minute equals the bar's time update its close and widen HighBox or
        /// LowBox. Other ticks extend an UP bar above HighBox or reverse it below the reversal
        /// price, and DOWN or FLAT bars mirror this. Anything else moves only the close.
        /// </summary>
        private ChangedVals AddTSTick(ref PriceUnitBar bar, TimeAndSalesTick tick, int reversal)
        {
            if (tick == null)
            {
                if (log.IsDebugEnabled)
                    log.Debug("Error Null tick");
                return ChangedVals.ERROR; //This should never happen
            }

            DateTime truncTime = AspenDate.TruncateToMinute(tick.Time);
            int curAmt = tick.Price;

            if (bar == null)
            {
                bar = new PriceUnitBar(truncTime, curAmt, curAmt, Direction.FLAT, curAmt, curAmt);
                if (log.IsDebugEnabled)
                    log.Debug("First TS PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            if (bar.Time.Equals(truncTime))
            {
                ChangedVals retVal = ChangedVals.CLOSE_CHANGED;
                bar.Close = curAmt;
                if (curAmt > bar.HighBox)
                {
                    bar.HighBox = curAmt;
                    retVal |= ChangedVals.HIGH_CHANGED;
                }
                else if (curAmt < bar.LowBox)
                {
                    bar.LowBox = curAmt;
                    retVal |= ChangedVals.LOW_CHANGED;
                }

                return retVal;
            }

            // The FLAT first bar falls into the else branch and is handled like DOWN.
            if (bar.Dir == Direction.UP)
            {
                if (curAmt > bar.HighBox)
                {
                    DateTime newTime = SetTickTime(tick, bar);
                    bar = new PriceUnitBar(newTime, curAmt, bar.HighBox, Direction.UP, bar.HighBox, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
                else if (curAmt < reversal)
                {
                    DateTime newTime = SetTickTime(tick, bar);
                    bar = new PriceUnitBar(newTime, bar.Close, curAmt, Direction.DOWN, bar.Open, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }
            else
            {
                if (curAmt < bar.LowBox)
                {
                    DateTime newTime = SetTickTime(tick, bar);
                    bar = new PriceUnitBar(newTime, bar.LowBox, curAmt, Direction.DOWN, bar.LowBox, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
                else if (curAmt > reversal)
                {
                    DateTime newTime = SetTickTime(tick, bar);
                    bar = new PriceUnitBar(newTime, curAmt, bar.Close, Direction.UP, bar.Open, curAmt);
                    return ChangedVals.NEW_BAR_ADDED;
                }
            }

            // With no break and no reversal, the close follows the tick while HighBox and LowBox
            // stay as they were.
            bar.Close = tick.Price;
            return ChangedVals.CLOSE_CHANGED;

        }

        /// <summary>
        /// DAILY reads PlainBar entries; every other method reads TimeAndSalesTick entries, and an
        /// entry of the other type fails the cast.
        /// </summary>
        internal List<PriceUnitBar> BuildBarsFromCache(BarCache barCache, int firstIndex, int lastIndex, BarWidthVal.PointAndFigureMethod method, int reversal)
        {
            if (method == BarWidthVal.PointAndFigureMethod.DAILY)
                return BuildBarsFromPlainBars(barCache, firstIndex, lastIndex, reversal);

            return BuildBarsFromTicks(barCache, firstIndex, lastIndex, reversal);
        }

        /// <summary>
        /// Passes reversal straight through as the price threshold the routines compare against,
        /// not as the bar count that BuildBarsFromCache takes.
        /// </summary>
        internal ChangedVals AddTick(ref PriceUnitBar bar, BaseBar curBar, BarWidthVal.PointAndFigureMethod method, int reversal)
        {
            if (method == BarWidthVal.PointAndFigureMethod.DAILY)
                return AddOrUpdatePlainBar(ref bar, (PlainBar)curBar, reversal);

            return AddTSTick(ref bar, (TimeAndSalesTick)curBar, reversal);
        }
    }
}
