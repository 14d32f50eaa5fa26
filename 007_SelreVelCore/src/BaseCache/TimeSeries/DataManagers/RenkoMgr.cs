/*
 * Builds box-based price bars from a range of cached daily plain bars or time-and-sales ticks.
 * BuildBarsFromCache turns a zero box size into 1, chooses the path from the method, and for each
 * entry calls the matching Add routine repeatedly until it reports NO_CHANGE, so one large move
 * can yield several bars. Each new bar spans one box. Price continues the trend on reaching the
 * current high plus open (up) or the low minus open (down), and reverses once it crosses reversal
 * beyond the opposite edge. AddTick applies the same routines to one entry for a caller that holds
 * the current bar.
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
    class RenkoMgr
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ERROR is -1 with every bit set, so results are compared with ==; NONE is an alias of
        /// NO_CHANGE.
        /// </summary>
        [Flags]
        internal enum ChangedVals
        {
            NO_CHANGE = 0,
            NONE = NO_CHANGE,
            NEW_BAR_ADDED = 1,
            HIGH_CHANGED = 2,
            LOW_CHANGED = 4,
            OPEN_CHANGED = 8,
            CLOSE_CHANGED = 16,
            DIRECTION_CHANGED = 32,
            HAVE_MORE_DATA = 64,
            ERROR = -1
        }

        internal RenkoMgr()
        {
        }

        /// <summary>
        /// Unlike the line-break build, open and reversal here are price distances added to box
        /// edges.
        /// </summary>
        private List<PriceUnitBar> BuildBarsFromPlainBars(BarCache barCache, int firstIndex, int lastIndex, int boxSize, int reversal, int open)
        {
            List<PriceUnitBar> retVal = new List<PriceUnitBar>();
            PriceUnitBar nextBar = null;

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                PlainBar plainBar = (PlainBar)barCache[i];

                ChangedVals changedVal;

                // Repeats on the same entry because each call adds at most one box. Example: box
                // 10, open 10, reversal 30, UP bar 100–110, close 135: the calls give bars 110–120
                // and 120–130, then the next limit 140 and reversal 90 yield NO_CHANGE.
                do
                {
                    changedVal = AddOrUpdatePlainBar(ref nextBar, plainBar, boxSize, reversal, open);

                    if (changedVal == ChangedVals.NEW_BAR_ADDED)
                        retVal.Add(nextBar);
                    else if (changedVal == ChangedVals.ERROR)
                        break;    
                }
                while (changedVal != ChangedVals.NO_CHANGE);

                if (changedVal == ChangedVals.ERROR)
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Only the close is tested against the limits, while the entry's open and close are stored
        /// on the new bar. An entry with a NaN open or close is skipped.
        /// </summary>
        private ChangedVals AddOrUpdatePlainBar(ref PriceUnitBar bar, PlainBar curBar, int boxSize, int reversal, int openAmt)
        {
            if (curBar == null)
                return ChangedVals.ERROR; //This should never happen

            int open = curBar.Open;
            int close = curBar.Close;

            if (InstEnums.IsNotANumber(open) || InstEnums.IsNotANumber(close))
                return ChangedVals.NO_CHANGE;

            if (bar == null)
            {
                // Integer division snaps to the box grid: close 123 with box 10 gives LowBox 120
                // and HighBox 130, and close 120 gives 120 and 130.
                int lowBox = (close / boxSize) * boxSize;
                int highBox = ((close + boxSize) / boxSize) * boxSize;
                // An open equal to the close counts as UP.
                bar = new PriceUnitBar(curBar.Time, highBox, lowBox, open > close ? Direction.DOWN : Direction.UP, open, close);
                if (log.IsDebugEnabled)
                    log.Debug("New Daily PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            int lastHighBox;
            int lastLowBox;

            // Continuation needs only open beyond the bar's own edge, and reversal needs reversal
            // beyond the opposite edge.
            if (bar.Dir == Direction.UP)
            {
                lastHighBox = bar.HighBox + openAmt;
                lastLowBox = bar.LowBox - reversal;
            }
            else
            {
                lastHighBox = bar.HighBox + reversal;
                lastLowBox = bar.LowBox - openAmt;
            }

            // Both sides trigger at exactly the limit (>= on the high side, <= on the low side).
            if (close >= lastHighBox)
            {
                DateTime newDate = curBar.Time;

                // Several bars made on one date are spaced one minute apart from the previous
                // bar's time, so no two share a time.
                if (newDate.Date == bar.Time.Date)
                {
                    newDate = bar.Time.AddMinutes(1);
                }

                // The new box ends exactly at the limit, for example 110–120 when the limit is
                // 120, whatever the close.
                bar = new PriceUnitBar(newDate, lastHighBox, lastHighBox - boxSize, Direction.UP, open, close);
                if (log.IsDebugEnabled)
                    log.Debug("New Daily PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            if (close <= lastLowBox)
            {
                DateTime newDate = curBar.Time;

                if (newDate.Date == bar.Time.Date)
                {
                    newDate = bar.Time.AddMinutes(1);
                }

                bar = new PriceUnitBar(newDate,
                        lastLowBox + boxSize, lastLowBox, Direction.DOWN, open, close);
                if (log.IsDebugEnabled)
                    log.Debug("New Daily PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            return ChangedVals.NO_CHANGE;

        }

        bool OriginalMethod(BarWidthVal.PointAndFigureMethod method)
        {
            return method == BarWidthVal.PointAndFigureMethod.ORIGINAL;
        }

        // Problem: Multiple points can't have the same time...
        // using datetime, minute resolution so artificially force it.
        // I know that Seconds is also forced to zero though if pref for sessions doesn't say so
        // so need to use TickCounts.
        private DateTime SetTickTime(TimeAndSalesTick curTick, PriceUnitBar prevBar)
        {
            long curMinute = AspenDate.getMinsSince1900(curTick.Time);
            long prevMinute = AspenDate.getMinsSince1900(prevBar.Time);

            // Each further bar in the same minute adds one more tick (100 ns).
            if (curMinute == prevMinute)
                return new DateTime(prevBar.Time.Ticks + 1);

            return AspenDate.minsSince1900Factory((int)curMinute);
        }

        /// <summary>
        /// A CLOSE_CHANGED result also repeats the loop; the repeated call then sees the same close
        /// and returns NO_CHANGE, which ends it.
        /// </summary>
        private List<PriceUnitBar> BuildBarsFromTicks(BarCache barCache, int firstIndex, int lastIndex, BarWidthVal.PointAndFigureMethod method, int boxSize, int reversal, int open)
        {
            List<PriceUnitBar> retVal = new List<PriceUnitBar>();
            PriceUnitBar nextBar = null;

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                TimeAndSalesTick tick = (TimeAndSalesTick)barCache[i];

                ChangedVals changedVal;

                do
                {
                    changedVal = AddTSTick(ref nextBar, tick, method, boxSize, reversal, open);

                    if (changedVal == ChangedVals.NEW_BAR_ADDED)
                        retVal.Add(nextBar);
                    else if (changedVal == ChangedVals.ERROR)
                        break;
                }
                while (changedVal != ChangedVals.NO_CHANGE);

                if (changedVal == ChangedVals.ERROR)
                    break;
            }

            return retVal;
        }

        private ChangedVals AddTSTick(ref PriceUnitBar bar, TimeAndSalesTick curTick, BarWidthVal.PointAndFigureMethod method, int boxSize, int reversal, int open)
        {
            if (curTick == null)
            {
                if (log.IsDebugEnabled)
                    log.Debug("Error Null tick");

                return ChangedVals.ERROR; //This should never happen
            }

            // The first bar is FLAT at the tick's minute, and FLAT takes the else branch below, so
            // its limits are HighBox plus reversal and LowBox minus open.
            if (bar == null)
            {
                int lowBox = (curTick.Price / boxSize) * boxSize;
                int highBox = ((curTick.Price + boxSize) / boxSize) * boxSize;
                bar = new PriceUnitBar(AspenDate.TruncateToMinute(curTick.Time),
                        highBox, lowBox, Direction.FLAT,
                        curTick.Price, curTick.Price);
                if (log.IsDebugEnabled)
                    log.Debug("First TS PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            int lastHighBox;
            int lastLowBox;

            if (bar.Dir == Direction.UP)
            {
                lastHighBox = bar.HighBox + open;
                lastLowBox = bar.LowBox - reversal;
            }
            else
            {
                lastHighBox = bar.HighBox + reversal;
                lastLowBox = bar.LowBox - open;
            }

            if (curTick.Price >= lastHighBox)
            {
                DateTime newDate = SetTickTime(curTick, bar);

                bar = new PriceUnitBar(newDate,
                   lastHighBox, lastHighBox - boxSize, Direction.UP,
                    curTick.Price, curTick.Price);
                if (log.IsDebugEnabled)
                    log.Debug("New Daily PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            if (curTick.Price <= lastLowBox)
            {
                DateTime newDate = SetTickTime(curTick, bar);

                bar = new PriceUnitBar(newDate,
                       lastLowBox + boxSize, lastLowBox, Direction.DOWN,
                        curTick.Price, curTick.Price);
                if (log.IsDebugEnabled)
                    log.Debug("New Daily PriceUnitBar:" + bar);

                return ChangedVals.NEW_BAR_ADDED;
            }

            // Returning NO_CHANGE when the close is already equal is what stops the build loop for
            // this tick.
            if (bar.Close != curTick.Price)
            {
                bar.Close = curTick.Price;
                return ChangedVals.CLOSE_CHANGED;
            }
            return ChangedVals.NO_CHANGE;

        }

        internal List<PriceUnitBar> BuildBarsFromCache(BarCache barCache, int firstIndex, int lastIndex, BarWidthVal.PointAndFigureMethod method, int boxSize, int reversal, int open)
        {
            // A zero box size would make the integer division that snaps the first bar to the box
            // grid throw, so it becomes 1.
            if (boxSize == 0)
            {
                log.Warn("BoxSize can't be zero - adjusting to 1");
                boxSize = 1;
            }

            if (method == BarWidthVal.PointAndFigureMethod.DAILY)
                return BuildBarsFromPlainBars(barCache, firstIndex, lastIndex, boxSize, reversal, open);

            return BuildBarsFromTicks(barCache, firstIndex, lastIndex, method, boxSize, reversal, open);
        }

        /// <summary>
        /// Returns at most one new bar per call; as the build loops show, a move across several
        /// boxes needs repeated calls until NO_CHANGE.
        /// </summary>
        internal ChangedVals AddTick(ref PriceUnitBar bar, BaseBar curBar, BarWidthVal.PointAndFigureMethod method, int boxSize, int reversal, int open)
        {
            // Same zero guard as BuildBarsFromCache, without the warning.
            if (boxSize == 0)
                boxSize = 1;

            if (method == BarWidthVal.PointAndFigureMethod.DAILY)
                return AddOrUpdatePlainBar(ref bar, (PlainBar)curBar, boxSize, reversal, open);

            return AddTSTick(ref bar, (TimeAndSalesTick)curBar, method, boxSize, reversal, open);
        }
    }
}
