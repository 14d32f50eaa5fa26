/*
 * Turns each instrument's daily or zero-minute bar cache into price-unit bars through KagiMgr,
 * lays them on a shared PriceUnitTimeMgr time axis and publishes them as series to studies. A
 * rebuild resets the look-back multipliers and asks every instrument for bars. Once no tracked
 * request id is left, HandleDataResponse builds the bar lists, the time axis and fresh series,
 * then sends a REPLACE event. After each replace, CheckDataReRequest may double the multipliers
 * and request again. Live bar-cache changes go through AddTick, which extends the remembered last
 * bar and emits UPDATE events. fullBarSet and lastBarSet are indexed in instToSeries key order, so
 * their positions must stay aligned with that enumeration.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Core.Util;
using SelreVel.Logging;

#nullable disable
namespace SelreVel.Core.BaseCache.TimeSeries
{
  internal class TSCKagi : TSCBarTypeBase
  {
    private const int MAX_TICK_DATA_RQST_COUNT = 30;
    private const int MAX_DAILY_DATA_RQST_COUNT = 3;
    /// <summary>
    /// Caps the doubling of both multipliers. A multiplier still below it doubles, so from 5 it
    /// runs 5, 10, …, 640, 1280 and then stops.
    /// </summary>
    private const int MAX_BARS_BACK_MULTIPLIER = 1000;
    /// <summary>
    /// Ids of bar requests not yet satisfied. RequestData clears and refills it, and
    /// REQUEST_SATISFIED events remove ids from it.
    /// </summary>
    internal List<int> outstandingRqstIds;
    private KagiMgr kagiMgr;
    internal PriceUnitTimeMgr timeMgr;
    private bool useDaily;
    /// <summary>
    /// Factors applied to BarsBack and BarsForward when requesting. InitialDataRequest resets both
    /// to 5.
    /// </summary>
    private int barsBackMultiplier;
    private int barsForwardMultiplier;
    private int barRequestCount;
    private int requestedBarsBack;
    private int requestedBarsForward;
    /// <summary>
    /// Counts from the previous round, kept so CheckDataReRequest can tell whether the latest
    /// request brought more bars.
    /// </summary>
    private int oldBarsBackFound;
    private int barsBackFound;
    private int oldBarsForwardFound;
    private int barsForwardFound;
    /// <summary>
    /// Daily date range last requested. GetInitialData reads it to pick cache indices, so it must
    /// be set before daily bars are built.
    /// </summary>
    private DateTimePair requestedDtp;
    /// <summary>
    /// One bar list per instrument, null where nothing could be built. BuildBarsFromInstrument
    /// nulls an entry after consuming it.
    /// </summary>
    private List<List<PriceUnitBar>> fullBarSet;
    /// <summary>
    /// Newest price-unit bar per instrument: the state that AddTick extends.
    /// </summary>
    private List<PriceUnitBar> lastBarSet;

    internal TSCKagi(TimeSeriesCache tscParent)
      : base(tscParent)
    {
      this.outstandingRqstIds = new List<int>();
      this.kagiMgr = new KagiMgr();
      this.fullBarSet = new List<List<PriceUnitBar>>();
      this.lastBarSet = new List<PriceUnitBar>();
      // useDaily is set only here, while PrimitiveBW reads BarWidth on every call.
      this.useDaily = this.BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY;
      // Counts live instances. Dispose decrements it.
      ++TimeSeriesCache.TSCKagiCounter;
    }

    /// <summary>
    /// Requested ranges depend on BarsBack, BarsForward and RefBarTime, so a window change restarts
    /// the whole request cycle.
    /// </summary>
    internal override void BarWindowChanged() => this.RebuildAll();

    internal override void DataRulesChanged()
    {
    }

    protected override void ClearTimeManager() => this.timeMgr = (PriceUnitTimeMgr) null;

    protected override void RebuildAll() => this.InitialDataRequest();

    protected override void RebuildData()
    {
      try
      {
        if (TSCKagi.log.IsDebugEnabled)
          TSCKagi.log.Debug((object) "RebuildData called");
        // With no instruments, studies receive a CLEAR event instead of data.
        if (this.instToSeries.Count == 0)
        {
          DataEventArgs e = new DataEventArgs((List<DateTime>) null, (InstUpdateCollection) null, 0, DataEventArgs.DataEventType.CLEAR);
          this.tscParent.SendDataEventToStudiesAndParent(e);
        }
        else
        {
          // No time axis exists until a data response has been handled, so there is nothing to lay
          // bars onto.
          if (this.timeMgr == null)
            return;
          foreach (BaseInst key in this.instToSeries.Keys)
          {
            List<TSCSeries> tscSeriesList = this.instToSeries[key];
            // Each series is replaced by an empty one with the same descriptor, so building starts
            // from zero. Instruments that are not watching keep empty series.
            for (int index = 0; index < tscSeriesList.Count; ++index)
              tscSeriesList[index] = new TSCSeries(tscSeriesList[index].Descriptor);
            if (key.IsWatching)
              this.BuildBarsFromInstrument(key);
          }
          this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
        }
      }
      catch (Exception ex)
      {
        // Failures are only logged, so an exception can leave series partly rebuilt.
        TSCKagi.log.Warn((object) ex.StackTrace, ex);
      }
    }

    protected override void SendDataReplaceUpdate()
    {
      if (this.timeMgr == null)
        return;
      this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
    }

    private void InitialDataRequest()
    {
      // Each rebuild restarts with 5x multipliers and no retries used, and clears requestedDtp so
      // an older range is not reused.
      this.barsBackMultiplier = 5;
      this.barsForwardMultiplier = 5;
      this.barRequestCount = 0;
      this.requestedDtp = (DateTimePair) null;
      this.RequestData();
    }

    /// <summary>
    /// Daily mode allows 3 rounds and zero-minute mode 30.
    /// </summary>
    private int MaxRqstCount => !this.useDaily ? 30 : 3;

    private void CheckDataReRequest(int refBarIndex)
    {
      // Post-increment compares the count before this round. With a limit of 30, calls seeing
      // counts 0 to 29 are under budget. From the 31st call on, a side is retried only while it
      // keeps finding more bars.
      bool flag = this.barRequestCount++ >= this.MaxRqstCount;
      // The reference bar counts as a back bar. For example, 100 time slots with reference index
      // 79 give 80 back and 20 forward.
      this.barsBackFound = refBarIndex + 1;
      this.barsForwardFound = this.timeMgr.TimeArray.Count - refBarIndex - 1;
      bool barsBack = this.barsBackFound > this.oldBarsBackFound || !flag;
      bool barsForward = this.barsForwardFound > this.oldBarsForwardFound || !flag;
      this.oldBarsBackFound = this.barsBackFound;
      this.oldBarsForwardFound = this.barsForwardFound;
      bool flag1 = false;
      // More back bars are requested only when the window wants more than were found, progress or
      // budget allows it, and the multiplier is still below the cap.
      if ((this.BarWindow.BarsBack > this.barsBackFound ? (barsBack ? 1 : 0) : 0) != 0 && this.barsBackMultiplier < MAX_BARS_BACK_MULTIPLIER)
      {
        this.barsBackMultiplier *= 2;
        flag1 = true;
      }
      // Forward bars count only with a fixed reference time. MaxValue means the window ends at the
      // newest data.
      if ((this.BarWindow.RefBarTime != DateTime.MaxValue && this.BarWindow.BarsForward > this.barsForwardFound ? (barsForward ? 1 : 0) : 0) != 0 && this.barsForwardMultiplier < MAX_BARS_BACK_MULTIPLIER)
      {
        this.barsForwardMultiplier *= 2;
        flag1 = true;
      }
      // Without either doubling, the series stand as built and no request goes out, which ends the
      // retry loop.
      if (!flag1)
        return;
      this.RequestData();
    }

    /// <summary>
    /// Clamps a day offset into −54900..54900. For example, multiplier 1280 with 1000 bars back
    /// gives −1*1280*7/5*1000 = −1,792,000, which is clamped to −54900.
    /// </summary>
    private int DaysSanityCheck(int days)
    {
      if (days < -54900)
        days = -54900;
      else if (days > 54900)
        days = 54900;
      return days;
    }

    private void RequestData()
    {
      if (TSCKagi.log.IsDebugEnabled)
        TSCKagi.log.Debug((object) "RequestData called");
      // With no instruments, nothing is requested and outstandingRqstIds is left as it is.
      if (this.instToSeries.Count <= 0)
        return;
      // Ids from earlier rounds stop gating HandleDataResponse, and each instrument drops this
      // cache's earlier requests before new ones go out.
      this.outstandingRqstIds.Clear();
      foreach (BaseInst key in this.instToSeries.Keys)
        key.ClearPreviousBarRequests(this);
      if (this.useDaily)
      {
        if (this.BarWindow.RefBarTime == DateTime.MaxValue)
        {
          // The offset is evaluated left to right in integers. With multiplier 5 and BarsBack 10
          // it is −5*7 = −35, /5 = −7, *10 = −70, so the range runs from 70 days before today's
          // UTC date up to that date.
          DateTime utcNow = this.TimeKeeper.UtcNow;
          DateTime date = utcNow.Date;
          int days = this.DaysSanityCheck(-1 * this.barsBackMultiplier * 7 / 5 * this.BarWindow.BarsBack);
          DateTime endDate = date.AddDays((double) days);
          this.requestedDtp = new DateTimePair(endDate, date);
        }
        else
        {
          // With a fixed reference, the same formula gives a back offset before the reference date
          // and a forward offset after it.
          int days1 = this.DaysSanityCheck(-1 * this.barsBackMultiplier * 7 / 5 * this.BarWindow.BarsBack);
          DateTime refBarTime1 = this.BarWindow.RefBarTime;
          DateTime date1 = refBarTime1.Date;
          DateTime endDate1 = date1.AddDays((double) days1);
          int days2 = this.DaysSanityCheck(this.barsForwardMultiplier * 7 / 5 * this.BarWindow.BarsForward);
          refBarTime1 = this.BarWindow.RefBarTime;
          DateTime date2 = refBarTime1.Date;
          DateTime endDate2 = date2.AddDays((double) days2);
          this.requestedDtp = new DateTimePair(endDate1, endDate2);
        }
        this.RequestDailyCoreData();
      }
      else
        this.RequestZeroCoreData();
    }

    private void RequestDailyCoreData()
    {
      foreach (BaseInst key in this.instToSeries.Keys)
      {
        // Only nonzero ids are tracked, so an instrument returning zero does not hold up the
        // build.
        int num = key.RequestBars(this, this.requestedDtp.StartDate, this.requestedDtp.EndDate, BaseInst.PrimitiveBarWidth.DAILY);
        if (num != 0)
          this.outstandingRqstIds.Add(num);
      }
    }

    private void RequestZeroCoreData()
    {
      foreach (BaseInst key in this.instToSeries.Keys)
      {
        // Back and forward are separate window requests, each with one side set, so one instrument
        // can add two ids.
        if (this.BarWindow.BarsBack != 0)
        {
          // requestedBarsBack and requestedBarsForward are read again by GetInitialData to size
          // the slice taken from ZeroMinuteCache.
          this.requestedBarsBack = this.BarWindow.BarsBack * this.barsBackMultiplier;
          BarWindowState bws = new BarWindowState(this.BarWindow.RefBarTime, this.requestedBarsBack, 0);
          int num = key.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
          if (num != 0)
            this.outstandingRqstIds.Add(num);
        }
        if (this.BarWindow.BarsForward != 0)
        {
          this.requestedBarsForward = this.BarWindow.BarsForward * this.barsForwardMultiplier;
          BarWindowState bws = new BarWindowState(this.BarWindow.RefBarTime, 0, this.requestedBarsForward);
          int num = key.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
          if (num != 0)
            this.outstandingRqstIds.Add(num);
        }
      }
    }

    /// <summary>
    /// Sends every series in full (index −1, replace flag true), then checks whether another
    /// request round is needed.
    /// </summary>
    private void SendDataReplaceUpdate(int refBarIndex)
    {
      if (this.timeMgr == null || this.instToSeries.Count == 0)
        return;
      InstUpdateCollection updates = new InstUpdateCollection();
      foreach (BaseInst key in this.instToSeries.Keys)
      {
        InstEntry[] instEntries = this.GetInstEntries(key);
        InstUpdate instUpdate = new InstUpdate((IInstrument) key, instEntries);
        List<TSCSeries> tscSeriesList = this.instToSeries[key];
        foreach (TSCSeries tscSeries in tscSeriesList)
        {
          SeriesUpdate seriesUpdate = new SeriesUpdate((IInstrument) key, tscSeries, -1, true, instEntries);
          instUpdate.Add(seriesUpdate);
        }
        updates.Add(instUpdate);
      }
      if (updates.Count > 0)
      {
        DataEventArgs e = new DataEventArgs(this.timeMgr.TimeArray, updates, refBarIndex, DataEventArgs.DataEventType.REPLACE);
        this.tscParent.SendDataEventToStudiesAndParent(e);
      }
      // Every replace is followed by a retry check, which closes the request loop that started in
      // RequestData.
      this.CheckDataReRequest(refBarIndex);
    }

    /// <summary>
    /// Returns inst's position in instToSeries key order, or −1, comparing by reference. That
    /// position indexes fullBarSet and lastBarSet.
    /// </summary>
    private int GetInstIndex(BaseInst inst)
    {
      int instIndex = -1;
      int num = 0;
      foreach (BaseInst key in this.instToSeries.Keys)
      {
        if (key == inst)
        {
          instIndex = num;
          break;
        }
        ++num;
      }
      return instIndex;
    }

    private void BuildBarsFromInstrument(BaseInst inst)
    {
      int instIndex = this.GetInstIndex(inst);
      if (instIndex < 0)
      {
        TSCKagi.log.Error((object) ("BaseInst not found " + inst?.ToString()));
      }
      else
      {
        List<PriceUnitBar> priceUnitBarList = this.fullBarSet[instIndex];
        if (priceUnitBarList == null || priceUnitBarList.Count == 0)
          return;
        foreach (TSCSeries tscSeries in this.instToSeries[inst])
        {
          // Every time slot is pre-filled with a gap or NaN, so slots holding no bar of this
          // instrument stay empty.
          for (int index = 0; index < this.timeMgr.TimeArray.Count; ++index)
          {
            if (tscSeries.Descriptor == TSCDescriptor.PF_DIRECTION)
              tscSeries.Vals.Add((BaseFieldUpdate) DirectionField.Gap);
            else
              tscSeries.DoubleVals.Add(double.NaN);
          }
          foreach (PriceUnitBar priceUnitBar in priceUnitBarList)
          {
            // Bars are placed by binary search on the shared time array using AspenDate.DTC. A
            // negative result means the time is not on the axis, and the bar is skipped.
            int index = this.timeMgr.TimeArray.BinarySearch(priceUnitBar.Time, (IComparer<DateTime>) AspenDate.DTC);
            if (index >= 0)
            {
              // The comparer can report a match for a time that is not exactly equal. Such a hit
              // is logged and the bar skipped.
              if (priceUnitBar.Time != this.timeMgr.TimeArray[index])
              {
                TSCKagi.log.Error((object) ("Internal error matching time: " + priceUnitBar.Time.ToString() + " vs " + this.timeMgr.TimeArray[index].ToString()));
              }
              else
              {
                AspenScale end = AspenScale.scaleFactory(inst.InstData.Scale);
                // Descriptor ids 1 to 4 take open, high, low and close, scaled for the instrument.
                // Id 7 writes direction into Vals. Other ids stay NaN.
                switch (tscSeries.Descriptor.Id)
                {
                  case 1:
                    tscSeries.DoubleVals[index] = TSCBarTypeBase.ScalePrice(priceUnitBar.Open, tscSeries.Descriptor, end);
                    continue;
                  case 2:
                    tscSeries.DoubleVals[index] = TSCBarTypeBase.ScalePrice(priceUnitBar.High(1), tscSeries.Descriptor, end);
                    continue;
                  case 3:
                    tscSeries.DoubleVals[index] = TSCBarTypeBase.ScalePrice(priceUnitBar.Low(1), tscSeries.Descriptor, end);
                    continue;
                  case 4:
                    tscSeries.DoubleVals[index] = TSCBarTypeBase.ScalePrice(priceUnitBar.Close, tscSeries.Descriptor, end);
                    continue;
                  case 7:
                    tscSeries.Vals[index] = (BaseFieldUpdate) new DirectionField(priceUnitBar.Dir);
                    continue;
                  default:
                    continue;
                }
              }
            }
          }
        }
        // With more than one bar, the newest becomes AddTick's starting bar and the list is
        // released. With one bar, lastBarSet keeps null and the list stays.
        if (priceUnitBarList.Count <= 1)
          return;
        this.lastBarSet[instIndex] = priceUnitBarList[priceUnitBarList.Count - 1];
        this.fullBarSet[instIndex] = (List<PriceUnitBar>) null;
      }
    }

    /// <summary>
    /// Rebuilds both per-instrument lists, adding exactly one entry to each per instrument in key
    /// order so GetInstIndex positions stay valid. Non-watching instruments and empty caches get a
    /// null list.
    /// </summary>
    private void GetInitialData()
    {
      this.lastBarSet.Clear();
      this.fullBarSet.Clear();
      if (this.useDaily)
      {
        foreach (BaseInst key in this.instToSeries.Keys)
        {
          this.lastBarSet.Add((PriceUnitBar) null);
          if (!key.IsWatching || key.DailyCache.Count == 0)
          {
            this.fullBarSet.Add((List<PriceUnitBar>) null);
          }
          else
          {
            // Cache indices nearest the requested dates. A negative index, or an end not after the
            // start, yields no bars.
            int num = key.DailyCache.IndexClosestToDate(this.requestedDtp.StartDate);
            int endIndex = key.DailyCache.IndexClosestToDate(this.requestedDtp.EndDate);
            if (endIndex <= num || endIndex < 0 || num < 0)
            {
              this.fullBarSet.Add((List<PriceUnitBar>) null);
            }
            else
            {
              AspenScale end = AspenScale.scaleFactory(key.InstData.Scale);
              // Converts the reversal amount into feed-price units using the instrument's scale,
              // the form BuildBarsFromCache takes.
              int nScaledReversalAmt = PointAndFigureMgr.ComputeFeedPrice((decimal) this.BarWidth.PFReversal, end);
              this.fullBarSet.Add(this.kagiMgr.BuildBarsFromCache(key.DailyCache, num, endIndex, this.BarWidth.PFMethod, nScaledReversalAmt));
            }
          }
        }
      }
      else
      {
        foreach (BaseInst key in this.instToSeries.Keys)
        {
          this.lastBarSet.Add((PriceUnitBar) null);
          if (!key.IsWatching || key.ZeroMinuteCache.Count == 0)
          {
            this.fullBarSet.Add((List<PriceUnitBar>) null);
          }
          else
          {
            int startIndex1 = 0;
            int startIndex2;
            int endIndex;
            if (this.BarWindow.RefBarTime == DateTime.MaxValue)
            {
              // Live window: the slice ends at NewestIndex and reaches requestedBarsBack before
              // it, never below OldestIndex. For example, NewestIndex 500 with requestedBarsBack
              // 50 gives indices 450..500.
              endIndex = startIndex2 = key.ZeroMinuteCache.NewestIndex;
              // An anchor index of 0 or below yields no bars for this instrument.
              if (startIndex2 <= 0)
              {
                this.fullBarSet.Add((List<PriceUnitBar>) null);
                continue;
              }
              startIndex1 = startIndex2 - this.requestedBarsBack;
              if (startIndex1 < key.ZeroMinuteCache.OldestIndex)
                startIndex1 = key.ZeroMinuteCache.OldestIndex;
            }
            else
            {
              endIndex = startIndex2 = key.ZeroMinuteCache.IndexClosestToDate(this.BarWindow.RefBarTime);
              if (startIndex2 <= 0)
              {
                this.fullBarSet.Add((List<PriceUnitBar>) null);
                continue;
              }
              startIndex1 = startIndex2 - this.requestedBarsBack;
              if (startIndex1 < key.ZeroMinuteCache.OldestIndex)
                startIndex1 = key.ZeroMinuteCache.OldestIndex;
              // For example, reference index 300 with requestedBarsForward 50 gives end 351,
              // capped at NewestIndex.
              endIndex = startIndex2 + this.requestedBarsForward + 1;
              if (endIndex > key.ZeroMinuteCache.NewestIndex)
                endIndex = key.ZeroMinuteCache.NewestIndex;
            }
            AspenScale end = AspenScale.scaleFactory(key.InstData.Scale);
            int nScaledReversalAmt = PriceUnitBar.ComputeFeedPrice((decimal) this.BarWidth.PFReversal, end);
            this.fullBarSet.Add(this.kagiMgr.BuildBarsFromCache(key.ZeroMinuteCache, startIndex1, endIndex, this.BarWidth.PFMethod, nScaledReversalAmt));
          }
        }
      }
    }

    /// <summary>
    /// With no instruments there is no time axis, which makes later rebuilds and ticks return
    /// early.
    /// </summary>
    private void RebuildTime()
    {
      if (this.fullBarSet.Count == 0)
      {
        this.timeMgr = (PriceUnitTimeMgr) null;
      }
      else
      {
        this.timeMgr = new PriceUnitTimeMgr(this.BarWindow, this.BarWidth, this.TimeKeeper, this.fullBarSet);
        this.timeMgr.Initialize();
      }
    }

    /// <summary>
    /// Order matters: the time axis is built from fullBarSet before RebuildData lays bars on it and
    /// releases the lists.
    /// </summary>
    private void HandleDataResponse()
    {
      this.GetInitialData();
      this.RebuildTime();
      this.RebuildData();
    }

    /// <summary>
    /// Merges the cache's current bar into the instrument's last price-unit bar and writes only the
    /// changed fields at that bar's slot. Returns null on error, no change, an unplaceable time, or
    /// a bar older than the window.
    /// </summary>
    internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs)
    {
      int instIndex = this.GetInstIndex(inst);
      if (instIndex < 0)
      {
        TSCKagi.log.Error((object) ("BaseInst not found " + inst?.ToString()));
        return (DataEventArgs) null;
      }
      BaseBar curBar = eventArgs.CurBarCache[eventArgs.CurBar];
      PriceUnitBar last = this.lastBarSet[instIndex];
      AspenScale end = AspenScale.scaleFactory(inst.InstData.Scale);
      int nScaledReversalAmt = PointAndFigureMgr.ComputeFeedPrice((decimal) this.BarWidth.PFReversal, end);
      // last is passed by ref, and KagiMgr may replace it. The new bar is stored only when the
      // result equals NEW_BAR_ADDED exactly.
      KagiMgr.ChangedVals changedVals = this.kagiMgr.AddTick(ref last, curBar, this.BarWidth.PFMethod, nScaledReversalAmt);
      if (changedVals == KagiMgr.ChangedVals.ERROR || changedVals == KagiMgr.ChangedVals.NO_CHANGE)
        return (DataEventArgs) null;
      if (changedVals == KagiMgr.ChangedVals.NEW_BAR_ADDED)
        this.lastBarSet[instIndex] = last;
      // Finds or adds the bar's slot on the time axis. A NaN marker means it could not be placed.
      int barIndex = this.timeMgr.InsertUpdateNewTick(last.Time);
      if (InstEnums.IsNotANumber(barIndex))
        return (DataEventArgs) null;
      bool flag = true;
      int refBarIndex = this.timeMgr.RefBarIndex;
      // Bars before RefBarIndex minus BarsBack still update the series but send no event. For
      // example, with reference 200 and BarsBack 100, index 99 is silent and 100 is sent.
      if (barIndex < refBarIndex - this.BarWindow.BarsBack)
        flag = false;
      InstUpdateCollection updates = new InstUpdateCollection();
      foreach (BaseInst key in this.instToSeries.Keys)
      {
        InstEntry[] instEntries = (InstEntry[]) null;
        InstUpdate instUpdate = (InstUpdate) null;
        if (flag)
        {
          instEntries = this.GetInstEntries(key);
          instUpdate = new InstUpdate((IInstrument) key, instEntries);
        }
        foreach (TSCSeries tscSeries in this.instToSeries[key])
        {
          bool flag1 = false;
          // Only the ticking instrument's series change. Other instruments are still included
          // unchanged in the update.
          if (inst.Equals((object) key))
          {
            if (tscSeries.Descriptor == TSCDescriptor.PF_DIRECTION)
            {
              List<BaseFieldUpdate> vals = tscSeries.Vals;
              // Series grow with gaps up to barIndex, and flag1 tells SeriesUpdate that the length
              // changed.
              while (vals.Count <= barIndex)
              {
                vals.Add((BaseFieldUpdate) DirectionField.Gap);
                flag1 = true;
              }
              // Direction is written only for a new bar or a direction change. The price fields
              // below test their own change flags the same way.
              if ((changedVals & (KagiMgr.ChangedVals.NEW_BAR_ADDED | KagiMgr.ChangedVals.DIRECTION_CHANGED)) != KagiMgr.ChangedVals.NO_CHANGE)
                vals[barIndex] = (BaseFieldUpdate) new DirectionField(last.Dir);
            }
            else
            {
              List<double> doubleVals = tscSeries.DoubleVals;
              while (doubleVals.Count <= barIndex)
              {
                doubleVals.Add(double.NaN);
                flag1 = true;
              }
              switch (tscSeries.Descriptor.Id)
              {
                case 1:
                  if ((changedVals & (KagiMgr.ChangedVals.NEW_BAR_ADDED | KagiMgr.ChangedVals.OPEN_CHANGED)) != KagiMgr.ChangedVals.NO_CHANGE)
                  {
                    doubleVals[barIndex] = TSCBarTypeBase.ScalePrice(last.Open, tscSeries.Descriptor, end);
                    break;
                  }
                  break;
                case 2:
                  if ((changedVals & (KagiMgr.ChangedVals.NEW_BAR_ADDED | KagiMgr.ChangedVals.HIGH_CHANGED)) != KagiMgr.ChangedVals.NO_CHANGE)
                  {
                    doubleVals[barIndex] = TSCBarTypeBase.ScalePrice(last.High(1), tscSeries.Descriptor, end);
                    break;
                  }
                  break;
                case 3:
                  if ((changedVals & (KagiMgr.ChangedVals.NEW_BAR_ADDED | KagiMgr.ChangedVals.LOW_CHANGED)) != KagiMgr.ChangedVals.NO_CHANGE)
                  {
                    doubleVals[barIndex] = TSCBarTypeBase.ScalePrice(last.Low(1), tscSeries.Descriptor, end);
                    break;
                  }
                  break;
                case 4:
                  if ((changedVals & (KagiMgr.ChangedVals.NEW_BAR_ADDED | KagiMgr.ChangedVals.CLOSE_CHANGED)) != KagiMgr.ChangedVals.NO_CHANGE)
                  {
                    doubleVals[barIndex] = TSCBarTypeBase.ScalePrice(last.Close, tscSeries.Descriptor, end);
                    break;
                  }
                  break;
              }
            }
          }
          if (flag)
          {
            // Passes int.MinValue as the index argument, where the full replace passes −1.
            SeriesUpdate seriesUpdate = new SeriesUpdate((IInstrument) key, tscSeries, int.MinValue, flag1, instEntries);
            instUpdate.Add(seriesUpdate);
          }
        }
        if (flag)
          updates.Add(instUpdate);
      }
      return flag ? new DataEventArgs(this.timeMgr.TimeArray, updates, refBarIndex, DataEventArgs.DataEventType.UPDATE) : (DataEventArgs) null;
    }

    /// <summary>
    /// New bars arise only from ticks, never from elapsed time.
    /// </summary>
    protected override DataEventArgs CheckNewBar() => (DataEventArgs) null;

    protected override bool RequiresZeroMinute => false;

    protected override bool WaitRequestOutstanding => false;

    protected override BaseInst.PrimitiveBarWidth PrimitiveBW => this.BarWidth.PFMethod != BarWidthVal.PointAndFigureMethod.DAILY ? BaseInst.PrimitiveBarWidth.ZERO_MINUTE : BaseInst.PrimitiveBarWidth.DAILY;

    protected override void OnBarCacheChanged(IAspenDisposable sender, object parms)
    {
      try
      {
        if (this.isDisposed)
          return;
        BarCacheEventArgs barCacheEventArgs = (BarCacheEventArgs) parms;
        if (TSCKagi.log.IsDebugEnabled)
          TSCKagi.log.Debug((object) "OnBarCacheChanged called");
        // Instrument entries are refreshed before any branch, so the events built below carry the
        // latest list.
        this.UpdateInstEntries((BaseInst) sender, barCacheEventArgs.InstList);
        switch (barCacheEventArgs.ChangedVal)
        {
          case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
          case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
            DataEventArgs barAdd = (DataEventArgs) null;
            // Ticks arriving before the first data response are dropped.
            if (this.timeMgr == null)
              break;
            barAdd = this.AddTick((BaseInst) sender, barCacheEventArgs);
            if (barAdd == null)
              break;
            this.tscParent.SendDataEventToStudiesAndParent(barAdd);
            break;
          case BarCacheEventArgs.ChangedVals.REPLACE:
            // Replaces carrying a nonzero request id are ignored here, and only id 0 rebuilds the
            // series.
            if (barCacheEventArgs.RequestID != 0)
              break;
            this.RebuildData();
            break;
          case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
            this.InitBarDateCalculator(sender as BaseInst);
            this.RebuildAll();
            break;
          case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
            if (TSCKagi.log.IsDebugEnabled)
              TSCKagi.log.Debug((object) ("Got request satisfied: " + barCacheEventArgs?.ToString()));
            // The build runs when the last tracked id is removed. An event arriving when the list
            // is already empty also triggers a build.
            if (this.outstandingRqstIds.Count != 0)
              this.outstandingRqstIds.Remove(barCacheEventArgs.RequestID);
            if (this.outstandingRqstIds.Count != 0)
              break;
            this.HandleDataResponse();
            break;
          default:
            TSCKagi.log.Error((object) ("Internal error: undefined changed val:" + barCacheEventArgs.ChangedVal.ToString()));
            break;
        }
      }
      catch (Exception ex)
      {
        TSCKagi.log.Warn((object) ("Sender:" + sender?.ToString() + ", parms:" + parms?.ToString() + ", exception:" + ex?.ToString()), ex);
      }
    }

    protected override void OnHolidayInfoChanged(IAspenDisposable sender, object parms)
    {
      if (this.isDisposed)
        return;
      if (TSCKagi.log.IsDebugEnabled)
        TSCKagi.log.Debug((object) "OnHolidayInfoChanged called");
    }

    protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms)
    {
      if (this.isDisposed)
        return;
      if (TSCKagi.log.IsDebugEnabled)
        TSCKagi.log.Debug((object) "OnTimeZoneInfoChanged called");
      if (this.timeMgr == null || this.instToSeries.Count <= 0)
        return;
      this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
    }

    protected override void OnConnectionInfoChanged(IAspenDisposable sender, object parms)
    {
      if (this.isDisposed)
        return;
      if (TSCKagi.log.IsDebugEnabled)
        TSCKagi.log.Debug((object) "OnConnectionInfoChanged called");
      // Only a READY state re-requests everything, after dropping the ids and requests of earlier
      // rounds.
      if ((ConnectionInfo.ConState) parms != ConnectionInfo.ConState.READY)
        return;
      this.outstandingRqstIds.Clear();
      foreach (BaseInst key in this.instToSeries.Keys)
        key.ClearPreviousBarRequests(this);
      this.RebuildAll();
    }

    public override void Dispose()
    {
      if (this.isDisposed)
        return;
      // Stops every instrument from notifying this cache before the map and ids are cleared.
      foreach (BaseInst key in this.instToSeries.Keys)
        key.RemoveBarCacheWatcher(this);
      this.instToSeries.Clear();
      this.outstandingRqstIds.Clear();
      --TimeSeriesCache.TSCKagiCounter;
      base.Dispose();
    }
  }
}
