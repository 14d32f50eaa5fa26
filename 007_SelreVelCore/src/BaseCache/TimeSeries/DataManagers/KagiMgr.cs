/*
 * Turns a range of cached bars into Kagi segments (PriceUnitBar), either all at once or one input
 * bar at a time. Both input kinds follow one rule. A segment keeps extending while price moves in
 * its direction, and a new opposite segment starts only when price retraces by more than the
 * reversal amount. BuildBarsFromCache and AddTick pick the input kind from the method: DAILY reads
 * PlainBar closes, and any other method reads TimeAndSalesTick prices. The current segment is
 * passed by ref, so an extension changes it in place, while a reversal replaces it with a new
 * object.
 */
namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
  using API.BarCaches;
  using API.Price;
  using API.Util;
  using API.TimeServices;
  using API.TSC;
  using BaseCache.BarCacheHandler;
  using BaseCache.Instruments;
  using System;
  using System.Collections.Generic;
  using System.Reflection;

  // CAUTION: These all work on a BarDataSeries and do not use any further information from inst or tsc.

  // Handle Kagi chart data build such as request, update...

  internal class KagiMgr
  {
      internal KagiMgr()
    {
    }

    /// <summary>
    /// Result of feeding one input bar. Flags can combine, as HIGH_CHANGED | CLOSE_CHANGED does for
    /// an extension. ERROR is -1 with every bit set, so test it by equality rather than as a flag.
    /// </summary>
    [Flags]
    internal enum ChangedVals
    {
      ERROR           = -1,
      NO_CHANGE       = 0,
      NEW_BAR_ADDED   = 1,
      HIGH_CHANGED    = 1 << 1,
      LOW_CHANGED     = 1 << 2,
      OPEN_CHANGED    = 1 << 3,
      CLOSE_CHANGED   = 1 << 4,
      DIRECTION_CHANGED = 1 << 5
    }
    protected static readonly Logging.ILog log = Logging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region BuildBarsFromEOD

    // Only use "NEW_BAR_ADDED" flagged status from the given index forward.  Marked with last index.
    private List<PriceUnitBar> BuildBarsFromPlainBars(BarCache barCache, int firstIndex, int lastIndex,
                                                      int reversal)
    {
      // Only NEW_BAR_ADDED appends. Extensions need no append, because the listed object is the
      // same one that AddOrUpdatePlainBar mutates through the ref, so each listed segment ends in
      // its final state. A null entry stops the build and keeps what was collected so far.
      var allPfBars = new List<PriceUnitBar>();
      PriceUnitBar curPfBar = null;
      for (int curIndex = firstIndex; curIndex <= lastIndex; curIndex++)
      {
        var curBar = (PlainBar)barCache[curIndex];
        ChangedVals status = AddOrUpdatePlainBar(ref curPfBar, curBar, reversal);
        if (status == ChangedVals.NEW_BAR_ADDED)
        {
          allPfBars.Add(curPfBar);
        }
        else if (status == ChangedVals.ERROR)
        {
          break;
        }
      }
      return allPfBars;
    }

    private ChangedVals AddOrUpdatePlainBar(ref PriceUnitBar bar, PlainBar curBar, int reversal)
    {
      if (curBar == null)
      {
        return ChangedVals.ERROR;
      }
      // An input with a close that is not a number is skipped without ending the build.
      if (curBar.Close.IsNotANumber())
        return ChangedVals.NO_CHANGE;
      int close = curBar.Close;
      if (bar == null)
      {
        // The first usable bar opens an UP segment with every price equal to its close.
        bar = new PriceUnitBar(curBar.Time, close, close, DirectionField.Direction.UP, close, close);
        return ChangedVals.NEW_BAR_ADDED;
      }
      if (bar.Dir == DirectionField.Direction.UP)
      {
        if (close > bar.Close)
        {
          // Push up
          bar.Close = close;
          bar.HighBox = close;
          return ChangedVals.HIGH_CHANGED | ChangedVals.CLOSE_CHANGED;
        }
        // The retrace must be strictly greater than reversal. With Close 100 and reversal 3, a
        // close of 97 changes nothing, while 96 starts a DOWN segment built from 100 and 96.
        if (close < bar.Close - reversal)
        {
          // Kagi Swap
          bar = new PriceUnitBar(curBar.Time, bar.Close, close,
                                 DirectionField.Direction.DOWN, bar.Close, close);
          return ChangedVals.NEW_BAR_ADDED;
        }
      }
      else
      {
        if (close < bar.Close)
        {
          // Push down
          bar.Close = close;
          bar.LowBox = close;
          return ChangedVals.LOW_CHANGED | ChangedVals.CLOSE_CHANGED;
        }
        // Mirror of the UP case: with Close 50 and reversal 3, a close of 53 is ignored, while 54
        // starts an UP segment built from 50 and 54.
        if (close > bar.Close + reversal)
        {
          // Kagi swap
          bar = new PriceUnitBar(curBar.Time, close, bar.Close,
                                 DirectionField.Direction.UP, bar.Close, close);
          return ChangedVals.NEW_BAR_ADDED;
        }
      }
      return ChangedVals.NO_CHANGE;
    }

    // Adjust the new bar to be at least 1 tick ahead.
    private DateTime SetTickTime(TimeAndSalesTick curTick, PriceUnitBar prevPfBar)
    {
      // Compares both times as minute counts. If the tick falls in the previous segment's minute,
      // the new segment gets the previous time plus one DateTime tick (100 ns), so segment times
      // stay strictly increasing even after several reversals in one minute. Otherwise the time is
      // rebuilt from the tick's minute count.
      long curMinSince1900 = AspenDate.getMinsSince1900(curTick.Time);
      long prevMinSince1900 = AspenDate.getMinsSince1900(prevPfBar.Time);
      if (curMinSince1900 == prevMinSince1900)
        return new DateTime(prevPfBar.Time.Ticks + 1);
      return AspenDate.minsSince1900Factory((int)curMinSince1900);
    }

    // Builds bars from scratch (e.g. when a new PnF request is made.)
    private List<PriceUnitBar> BuildBarsFromTicks(BarCache barCache, int firstIndex, int lastIndex,
                                                  int reversal)
    {
      // Same collection rules as BuildBarsFromPlainBars, fed with time-and-sales ticks; a null
      // tick ends the build.
      var allPfBars = new List<PriceUnitBar>();
      PriceUnitBar curPfBar = null;
      for (int curIndex = firstIndex; curIndex <= lastIndex; curIndex++)
      {
        var curTick = (TimeAndSalesTick)barCache[curIndex];
        ChangedVals status = AddTSTick(ref curPfBar, curTick, reversal);
        if (status == ChangedVals.NEW_BAR_ADDED)
        {
          allPfBars.Add(curPfBar);
        }
        else if (status == ChangedVals.ERROR)
        {
          break;
        }
      }
      return allPfBars;
    }


    private ChangedVals AddTSTick(ref PriceUnitBar bar, TimeAndSalesTick tick, int reversal)
    {
      if (tick == null)
      {
        if (log.IsDebugEnabled)
          log.Debug("Error Null tick");
        return ChangedVals.ERROR;
      }
      int close = tick.Price;
      // open assumed null or close
      if (bar == null)
      {
        // The first segment's time is truncated to the minute. A reversal takes its time from
        // SetTickTime, and an extension keeps the segment's existing time.
        bar = new PriceUnitBar(AspenDate.TruncateToMinute(tick.Time), close, close, DirectionField.Direction.UP, close, close);
        if (log.IsDebugEnabled)
          log.Debug("First TS PriceUnitBar:" + bar);
        return ChangedVals.NEW_BAR_ADDED;
      }
      if (bar.Dir == DirectionField.Direction.UP)
      {
        if (close > bar.Close)
        {
          // Push up
          bar.Close = close;
          bar.HighBox = close;
          return ChangedVals.HIGH_CHANGED | ChangedVals.CLOSE_CHANGED;
        }
        if (close < bar.Close - reversal)
        {
          // Kagi Swap
          DateTime pfBarTime = SetTickTime(tick, bar);
          bar = new PriceUnitBar(pfBarTime, bar.Close, close,
                                 DirectionField.Direction.DOWN, bar.Close, close);
          return ChangedVals.NEW_BAR_ADDED;
        }
      }
      else
      {
        if (close < bar.Close)
        {
          // Push down
          bar.Close = close;
          bar.LowBox = close;
          return ChangedVals.LOW_CHANGED | ChangedVals.CLOSE_CHANGED;
        }
        if (close > bar.Close + reversal)
        {
          // Kagi swap
          DateTime pfBarTime = SetTickTime(tick, bar);
          bar = new PriceUnitBar(pfBarTime, close, bar.Close,
                                 DirectionField.Direction.UP, bar.Close, close);
          return ChangedVals.NEW_BAR_ADDED;
        }
      }
      return ChangedVals.NO_CHANGE;
    }

    // BuildBarsFromCache : callable by the rest of the system
    // Only use "NEW_BAR_ADDED" flagged status from the given index forward.  Marked with last index.
    internal List<PriceUnitBar> BuildBarsFromCache(BarCache barCache, int firstIndex, int lastIndex,
      API.TSC.BarWidthVal.PointAndFigureMethod method, int reversal)
    {
      // Indices are inclusive at both ends. The casts inside throw if the cache holds the other
      // bar type for the chosen method.
      if (method == API.TSC.BarWidthVal.PointAndFigureMethod.DAILY)
        return BuildBarsFromPlainBars(barCache, firstIndex, lastIndex, reversal);
      else
        return BuildBarsFromTicks(barCache, firstIndex, lastIndex, reversal);
    }

    #endregion
    internal ChangedVals AddTick(ref PriceUnitBar bar, BaseBar curBar,
                                 API.TSC.BarWidthVal.PointAndFigureMethod method, int reversal)
    {
      // Incremental form of BuildBarsFromCache. A NEW_BAR_ADDED result means bar now refers to a
      // fresh object that the caller must append itself.
      if (method == API.TSC.BarWidthVal.PointAndFigureMethod.DAILY)
        return AddOrUpdatePlainBar(ref bar, (PlainBar)curBar, reversal);
      else
        return AddTSTick(ref bar, (TimeAndSalesTick)curBar, reversal);
    }
  }
}
