/*
 * Builds point-and-figure columns (PriceUnitBar) from a range of cached bars, using daily plain
 * bars when the method is DAILY and time-and-sales ticks for any other method. BuildBarsFromCache
 * walks firstIndex..lastIndex and feeds each bar into a per-bar update that holds the current
 * column by ref, extends it, or replaces it with a new column on a reversal. Each newly created
 * column is collected. AddTick exposes the same per-bar update for incremental use, returning
 * flags that say what changed. Prices are integer feed units, and integer division by the box size
 * turns them into box numbers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Logging;
using Direction = SelreVel.Core.API.Price.DirectionField.Direction;
using PointAndFigureMethod = SelreVel.Core.API.TSC.BarWidthVal.PointAndFigureMethod;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
	internal class PointAndFigureMgr
	{
		protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		internal PointAndFigureMgr() {}

		#region Daily BarBuilder

		/// <summary>
		/// Run Point &amp; Figure from daily bars.
		/// </summary>
		private List<PriceUnitBar> BuildBarsFromPlainBars(
			BarCache barCache, int firstIndex, int lastIndex, int boxSize, int reversal)
		{
			List<PriceUnitBar> newPfBars = new List<PriceUnitBar>();
			PriceUnitBar pfBar = null;
			for (int i = firstIndex; i <= lastIndex; ++i) {
				PlainBar plainBar = (PlainBar)barCache[i];
				// pfBar is passed by ref so the open column carries over between iterations; a
				// column already added to the list is the same object that later bars keep
				// extending, so list entries reflect later updates.
				ChangedVals changed = AddOrUpdatePlainBar(ref pfBar, plainBar, boxSize, reversal);
				if (changed == ChangedVals.NEW_BAR_ADDED) {
					newPfBars.Add(pfBar);
				} else if (changed == ChangedVals.ERROR) {
					// On ERROR the build stops and returns the columns made so far.
					break;
				}
			}
			return newPfBars;
		}
 
		/// <summary>
		/// Run Point &amp; Figure using daily bars.
		/// </summary>
		private ChangedVals AddOrUpdatePlainBar(
			ref PriceUnitBar pfBar, PlainBar curBar, int boxSize, int reversal)
		{
			if (curBar == null)	{
				return ChangedVals.ERROR; // shouldn't happen
			}
			// The first column uses the close for both high and low when there is one, otherwise
			// the bar's range, and always starts UP; e.g. close 1050 with box size 25 gives box
			// 42.
			if (pfBar == null) {
				int high;
				int low;
				if (!InstEnums.IsNotANumber(curBar.Close)) {
					high = curBar.Close;
					low = high;
				} else { // no 'close'
					high = curBar.High;
					low = curBar.Low;
					if (InstEnums.IsNotANumber(high) || InstEnums.IsNotANumber(low)) {
						// pfBar stays null, so the next bar tries again to open the first column.
						return ChangedVals.NO_CHANGE; // no range either; wait
					}
				}
				pfBar = new PriceUnitBar(
					curBar.Time,
					high/boxSize, low/boxSize, Direction.UP,
					curBar.Open, curBar.Close);
				if (log.IsDebugEnabled) log.Debug("New Daily PriceUnitBar:"+pfBar);
				return ChangedVals.NEW_BAR_ADDED;
			} // now have a prior pounit
			// Convert to boxes (rounding down)
			int high_box = curBar.High/boxSize;
			int low_box = curBar.Low/boxSize;
			// A missing low becomes MaxValue and a missing high becomes MinValue, so neither can
			// extend or reverse a column.
			if (InstEnums.IsNotANumber(curBar.Low)) {
				low_box = int.MaxValue;
			}
			if (InstEnums.IsNotANumber(curBar.High)) {
				high_box = int.MinValue;
			}
			ChangedVals changed = ChangedVals.NO_CHANGE;
			// An UP column reverses only on a later calendar date than the column's own time, and
			// only when the low is more than reversal boxes below the high; with HighBox 50 and
			// reversal 3, low box 46 reverses into a DOWN column 49..46, while 47 does not.
			if (pfBar.Dir == Direction.UP) {
				if (high_box > pfBar.HighBox) {
					pfBar.HighBox = high_box;
					changed |= ChangedVals.HIGH_CHANGED;
				} else if ((curBar.Time.Date != pfBar.Time.Date) &&
				           low_box < pfBar.HighBox - reversal) {
					// Start new
					pfBar = new PriceUnitBar(
						curBar.Time,
						pfBar.HighBox - 1, low_box, Direction.DOWN,
						curBar.Open, curBar.Close);
					if (log.IsDebugEnabled) log.Debug("New Daily PriceUnitBar:"+pfBar);
					return ChangedVals.NEW_BAR_ADDED;
				}
			} else { // Direction is DOWN
				// A DOWN column extends only when the low is at least two boxes lower: with LowBox
				// 20, box 18 extends it and 19 does not. A reversal opens an UP column from
				// LowBox+1 up to the high box.
				if (low_box < pfBar.LowBox - 1) {
					pfBar.LowBox = low_box;
					changed |= ChangedVals.LOW_CHANGED;
				} else if ((curBar.Time.Date != pfBar.Time.Date) &&
			 			high_box > pfBar.LowBox + reversal) {
					// Start new
					pfBar = new PriceUnitBar(
						curBar.Time,
						high_box, pfBar.LowBox + 1, Direction.UP,
						curBar.Open, curBar.Close);
					if (log.IsDebugEnabled) log.Debug("New Daily PriceUnitBar:"+pfBar);
					return ChangedVals.NEW_BAR_ADDED;
				}
			}
			// Append an 'open' if don't have one.
			if (InstEnums.IsNotANumber(pfBar.Open) && !InstEnums.IsNotANumber(curBar.Open)) {
				pfBar.Open = curBar.Open;
				changed |= ChangedVals.OPEN_CHANGED;	
			}
			// Append a 'close' if have one.
			if (!InstEnums.IsNotANumber(curBar.Close) && curBar.Close != pfBar.Close) {
				pfBar.Close = curBar.Close;
				changed |= ChangedVals.CLOSE_CHANGED;
			}
			return changed;
		}
		#endregion

		#region Tick BarBuilder

		private bool OriginalMethod(PointAndFigureMethod method)
		{
			return method == PointAndFigureMethod.ORIGINAL;
		}

		/// <summary>
		/// Create a TimeAndSale tick with a time guaranteed to be
		/// unique for the Prior PriceUnitBar.
		/// </summary>
		private DateTime SetTickTime(TimeAndSalesTick curTick, PriceUnitBar prevPfBar)
		{
			// Compares the tick's minute with the previous column's minute. In the same minute the
			// result is the previous column's time plus one tick (100 ns), so the new column's
			// time stays distinct; otherwise it is the tick's time truncated to the minute.
			long prevMins = AspenDate.getMinsSince1900(curTick.Time);
			long pfBarMins = AspenDate.getMinsSince1900(prevPfBar.Time);
			if (prevMins == pfBarMins) {
				// Same Minute, Create unique time.
				return new DateTime(prevPfBar.Time.Ticks+1);
			}
			// If a new Minute, truncate to new minute bar.
			return AspenDate.minsSince1900Factory((int)prevMins);
		}
		
		/// <summary>
		/// Run Point &amp; Figure Using TimeAndSales Bars
		/// </summary>
		private List<PriceUnitBar> BuildBarsFromTicks(
			BarCache barCache,
			int firstIndex, int lastIndex,
			PointAndFigureMethod method, int boxSize, int reversal)
		{
			List<PriceUnitBar> newPfBars = new List<PriceUnitBar>();
			PriceUnitBar pfBar = null;
			for (int i = firstIndex; i <= lastIndex; ++i) {
				TimeAndSalesTick curTick = (TimeAndSalesTick)barCache[i];
				ChangedVals changed = AddTSTick(ref pfBar, curTick, method, boxSize, reversal);
				if (changed == ChangedVals.NEW_BAR_ADDED) {
					newPfBars.Add(pfBar);
				} else if (changed == ChangedVals.ERROR) {
					break;
				}
			}
			return newPfBars;
		}
 
		/// <summary>
		/// Add new PointAndFigure BarPlot from TimeAndSales Tick to prior
		/// PointAndFigure Bar.
		/// </summary>
		private	ChangedVals AddTSTick(
			ref PriceUnitBar pfBar, TimeAndSalesTick curTick,
			PointAndFigureMethod method,
			int boxSize, int reversal)
		{
			if (curTick == null){
				if (log.IsDebugEnabled) log.Debug("Error Null tick");
				return ChangedVals.ERROR;
			}
			// Match what's in feed
			int tick_box = curTick.Price/boxSize;
			int tick_up_box = (curTick.Price+boxSize-1)/boxSize; // for "OriginalMethod"
			// The first tick opens a FLAT one-box column, with its time truncated to the minute.
			if (pfBar == null) {
				pfBar = new PriceUnitBar(
					AspenDate.TruncateToMinute(curTick.Time), /* Match what's in feed */
				    tick_box, tick_box, Direction.FLAT,
				    curTick.Price, curTick.Price);
				if (log.IsDebugEnabled) log.Debug("First TS PriceUnitBar:"+pfBar);
				return ChangedVals.NEW_BAR_ADDED;
			} // now have a prior pounit
			ChangedVals changed = ChangedVals.NO_CHANGE;
			// UP extends on the rounded-down box but reverses on the rounded-up one: with HighBox
			// 50 and reversal 3, an up box of 47 opens a DOWN column 49..47. Under ORIGINAL with
			// reversal 1, an up box of 49 gives 49..49, which is marked FLAT.
			if (pfBar.Dir == Direction.UP) {
				if (tick_box > pfBar.HighBox) {
					pfBar.HighBox = tick_box;
					changed |= ChangedVals.HIGH_CHANGED;
				} else if (pfBar.HighBox-tick_up_box >= reversal){
					int highBox = pfBar.HighBox - 1;
					int lowBox = tick_up_box;
					Direction dir = (OriginalMethod(method) && highBox == lowBox)
						? Direction.FLAT : Direction.DOWN;
					// Start new
					DateTime curPfTime = SetTickTime(curTick, pfBar);
					pfBar = new PriceUnitBar(
						curPfTime,
						highBox, lowBox, dir,
						curTick.Price, curTick.Price);
					if (log.IsDebugEnabled) log.Debug("New TS PriceUnitBar Dn Reversal:"+pfBar);
					return ChangedVals.NEW_BAR_ADDED;
				}
			} else if (pfBar.Dir == Direction.DOWN) {
				if (tick_up_box < pfBar.LowBox) {
					pfBar.LowBox = tick_up_box;
					changed |= ChangedVals.LOW_CHANGED;
				} else if (tick_box-pfBar.LowBox >= reversal) {
					int highBox = tick_box;
					int lowBox = pfBar.LowBox + 1;
					Direction dir = (OriginalMethod(method) && highBox == lowBox)
						? Direction.FLAT : Direction.UP;
					// Start New
					DateTime curPfTime = SetTickTime(curTick, pfBar);
					pfBar = new PriceUnitBar(
						curPfTime,
						highBox, lowBox, dir,
						curTick.Price, curTick.Price);
					if (log.IsDebugEnabled) log.Debug("New TS PriceUnitBar Up reversal:"+pfBar);
					return ChangedVals.NEW_BAR_ADDED;
				}
			} else {
				// First reversal
				if (tick_box > pfBar.HighBox) {
					pfBar.HighBox = tick_box;
					pfBar.Dir = Direction.UP;
					changed |= ChangedVals.HIGH_CHANGED|ChangedVals.DIRECTION_CHANGED;
				} else if (tick_up_box < pfBar.LowBox) {
					pfBar.LowBox = tick_up_box;
					pfBar.Dir = Direction.DOWN;
					changed |= ChangedVals.LOW_CHANGED|ChangedVals.DIRECTION_CHANGED;
				}
			}
			// Update Current close with curr val
			pfBar.Close = curTick.Price;
			changed |= ChangedVals.CLOSE_CHANGED;
			return changed;
		}
		#endregion

		#region bar builders Main Public entry point

		internal List<PriceUnitBar> BuildBarsFromCache(
			BarCache barCache, int firstIndex, int lastIndex,
			PointAndFigureMethod method, int boxSize, int reversal)
		{
			// A zero box size would make the box divisions throw DivideByZeroException, so it is
			// raised to 1.
			if (boxSize == 0) {
				log.Warn("BoxSize can't be zero - adjusting to 1");
				boxSize = 1;
			}
			if (method == PointAndFigureMethod.DAILY) {
				return BuildBarsFromPlainBars(barCache, firstIndex, lastIndex, boxSize, reversal);
			}
			return BuildBarsFromTicks(barCache, firstIndex, lastIndex, method, boxSize, reversal);
		}
		#endregion

		#region Incrimental updates

		/// <summary>
		/// The flags combine with |. ERROR has every bit set, so callers must test it with ==,
		/// because a bitwise test would match any change. NEW_BAR_ADDED is always returned on its
		/// own.
		/// </summary>
		[FlagsAttribute]
		internal enum ChangedVals
		{
			ERROR = ~0,
			NO_CHANGE = 0,
			NONE = NO_CHANGE,
			NEW_BAR_ADDED = 1,
			HIGH_CHANGED = 2,
			LOW_CHANGED = 4,
			OPEN_CHANGED = 8,
			CLOSE_CHANGED = 16,
			DIRECTION_CHANGED = 32
		}

		/// <summary>
		/// The caller holds the open column and passes it by ref; after NEW_BAR_ADDED the ref
		/// points at the new column. A zero box size is raised to 1 here without a warning.
		/// </summary>
		internal ChangedVals AddTick(
			ref PriceUnitBar curPFBar, BaseBar curBar,
		 	PointAndFigureMethod method, int boxSize, int reversal)
		{
			if (boxSize == 0) {
				boxSize = 1;
			}
			if (method == PointAndFigureMethod.DAILY) {
				return AddOrUpdatePlainBar(ref curPFBar, (PlainBar)curBar, boxSize, reversal);
			}
			return AddTSTick(ref curPFBar, (TimeAndSalesTick)curBar, method, boxSize, reversal);
		}
		#endregion
		
        /// <summary>
        /// Scales a decimal box size into integer feed units, and the cast truncates; e.g. 0.25
        /// with 100 units gives 25. A size that truncates to 0 is raised to 1 by the builders.
        /// </summary>
        internal static int ComputeFeedPrice(decimal boxSize, AspenScale scale)
        {
            return (int)(boxSize * (decimal)scale.Units);
        }
	}
}
