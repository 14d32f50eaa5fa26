/*
 * Builds and then incrementally updates the per-instrument value lists of a time-series container
 * whose bar widths run from daily to yearly, using each instrument's daily bar cache as the
 * source. BuildBarsFromInstrument rebuilds every series of one instrument across the container's
 * time array. It maps each cache bar to a time slot by binary search, merges bars that share a
 * slot, and pads gaps with NaN. AddTick later merges one changed cache bar into the slot that the
 * time manager returns for it and reports the change as an update event. The two methods share
 * per-instrument volume and open-interest accumulators: the rebuild seeds them, and AddTick uses
 * them to add only the change when the same cache bar is updated again. Buy, sell and value totals
 * come from a bar merged by tsc.tseDataMgr, and only when that manager exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreVel.Core.API.TSC;
using SelreVel.Logging;
using SelreVel.Core.BaseCache.Instruments;
using System.Reflection;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Price;
using System.Collections.Concurrent;
using static SelreVel.Core.API.TSC.BarWidthVal;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    /// <summary>
    /// Holds no bar data of its own; the series values live in the TSCSeries lists of tsc, and this
    /// class only fills and updates them.
    /// </summary>
    internal class DailyDataMgr
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Container that supplies the time manager, bar width, bar window, series per instrument
        /// and the optional tseDataMgr used throughout.
        /// </summary>
        private TSCDaily tsc;
        /// <summary>
        /// Per instrument, the daily cache index and volume of the latest bar seen with positive
        /// volume; the rebuild writes it and AddTick reads it to turn a repeated bar update into a
        /// delta.
        /// </summary>
        private ConcurrentDictionary<BaseInst, DataManagerUtil.VolumeAccumulator> instToLastVolume;
        /// <summary>
        /// Same role as instToLastVolume, but tracks open interest instead of volume.
        /// </summary>
        private ConcurrentDictionary<BaseInst, DataManagerUtil.OpenInterestAccumulator> instToLastOpenInt;


        internal DailyDataMgr(TSCDaily tsc)
        {
            this.tsc = tsc;
            instToLastVolume = new ConcurrentDictionary<BaseInst, DataManagerUtil.VolumeAccumulator>();
            instToLastOpenInt = new ConcurrentDictionary<BaseInst, DataManagerUtil.OpenInterestAccumulator>();
        }
        /// <summary>
        /// Returns the start of the following bar: the date advanced by BarWidth units of the width
        /// type and truncated to midnight, so it serves as an exclusive end. For example, a weekly
        /// width of 2 applied to a Wednesday at 10:00 gives midnight on the Wednesday two weeks
        /// later. An unlisted width type returns the date unchanged and not truncated.
        /// </summary>
        private DateTime AddBarWidth(DateTime date)
        {
            DateTime computedTime;
            switch (tsc.BarWidth.WidthType)
            {
                default:
                    computedTime = date;
                    break;
                case BarWidthVal.BarWidthType.DAILY:
                    computedTime = date.AddDays(tsc.BarWidth.BarWidth).Date;
                    break;
                case BarWidthVal.BarWidthType.WEEKLY:
                    computedTime = date.AddDays(tsc.BarWidth.BarWidth * 7).Date;
                    break;
                case BarWidthVal.BarWidthType.MONTHLY:
                    computedTime = date.AddMonths(tsc.BarWidth.BarWidth).Date;
                    break;
                case BarWidthVal.BarWidthType.QUARTERLY:
                    computedTime = date.AddMonths(tsc.BarWidth.BarWidth * 3).Date;
                    break;
                case BarWidthVal.BarWidthType.YEARLY:
                    computedTime = date.AddYears(tsc.BarWidth.BarWidth).Date;
                    break;
            }
            return computedTime;
        }

        /// <summary>
        /// Clears and refills every series of inst so that each ends with exactly maxTimeIndx + 1
        /// entries, one per time slot. TimeArray must hold at least that many ascending times,
        /// because slots are found by binary search.
        /// </summary>
        internal void BuildBarsFromInstrument(BaseInst inst, int maxTimeIndx)
        {
            // The bars taken are those dated from midnight of the first slot up to, but not
            // including, the end of the bar at maxTimeIndx.
            DateTime startTime = tsc.timeMgr.TimeArray[0];
            startTime = startTime.Date;
            DateTime endTime = tsc.timeMgr.TimeArray[maxTimeIndx];
            endTime = AddBarWidth(endTime);
            // True when the cache is empty or lies wholly before or after the window; every series
            // then becomes all NaN and no accumulator is touched.
            bool bEmptyBarSet = inst.DailyCache.Count == 0
                || inst.DailyCache[inst.DailyCache.NewestIndex].Time.Date < startTime
                || inst.DailyCache[0].Time.Date >= endTime;

            PlainBar curTSEBar = null;
            int tseBarIndex = -1;
            // When a merged bar is available, tseBarIndex is its slot; a date not found in
            // TimeArray gives a negative index, and the override after the loop is then skipped.
            if (tsc.tseDataMgr != null)
            {
                DateTime tseBarTime = tsc.tseDataMgr.GetExpectBarTime(inst);
                if (tseBarTime != System.DateTime.MinValue)
                {
                    DateTime tseBarEndTime = AddBarWidth(tseBarTime.Date);
                    tseBarIndex = tsc.timeMgr.TimeArray.BinarySearch(tseBarTime.Date);
                    curTSEBar = tsc.tseDataMgr.MergeTSEBarWithOneMinutes(inst, tseBarTime, tseBarEndTime);
                }
            }

            foreach (TSCSeries series in tsc.instToSeries[inst])
            {
                List<double> doubleVals = series.DoubleVals;
                doubleVals.Clear();
                // Scanning starts at the cache index closest to startTime; bars still dated before
                // the first slot map to a negative slot and are skipped.
                int start = inst.DailyCache.IndexClosestToDate(startTime);
                int end = inst.DailyCache.Count;
                // curBarMapping is the slot of the latest bar and lastBarIndx is the slot being
                // accumulated. instVal holds the pending price (reset to int.MinValue), and
                // curBarCacheStartIndex holds the pending volume or open interest (NaN when
                // empty).
                int curBarMapping = 0, lastBarIndx = -1, instVal = int.MinValue;
                double curBarCacheStartIndex = double.NaN;
                if (bEmptyBarSet)
                {
                    for (int i = 0; i <= maxTimeIndx; i++)
                    {
                        doubleVals.Add(double.NaN);
                    }
                    continue;
                }
                DateTime curBarTime;
                for (int i = start; i < end; i++)
                {
                    PlainBar curBar = (PlainBar)inst.DailyCache[i];
                    curBarTime = curBar.Time;
                    // The window end is exclusive, so the first bar on or after it stops the scan.
                    if (curBarTime.Date >= endTime)
                        break;

                    /// map current bar to time index, if less then 0 then add missing
                    curBarMapping = tsc.timeMgr.TimeArray.BinarySearch(curBarTime.Date);
                    // The complement of a negative BinarySearch result is the insertion point, and
                    // one less gives the last slot at or before the bar. With TimeArray [Jan 1,
                    // Jan 8], a Jan 3 bar gives -2, then ~(-2) - 1 = 0, the Jan 1 slot. A bar
                    // before Jan 1 gives ~(-1) - 1 = -1 and is skipped.
                    if (curBarMapping < 0)
                    {
                        /// missing day or didn't get bar time correct
                        curBarMapping = ~curBarMapping - 1;
                    }
                    if (curBarMapping >= 0)  /// if less than zero, bar precedes time start 
                    {
                        // A slot past maxTimeIndx should be impossible because of the endTime
                        // check, so it is logged and the scan stops.
                        if (curBarMapping > maxTimeIndx)
                        {
                            log.Error("Unexpected late bar result " + curBarTime.Date.ToString() + " " + endTime.ToString());
                            break;
                        }

                        // Slots must not decrease as cache bars advance; otherwise the series
                        // would be written out of order, so the scan stops.
                        if (curBarMapping < lastBarIndx)
                        {
                            log.Error("Bars out of order");
                            break;
                        }
                        else if (curBarMapping > lastBarIndx)
                        {
                            // A bar that opens a new slot first flushes the previous slot. Padding
                            // up to lastBarIndx lets the flushed value land exactly at index
                            // lastBarIndx. For the first bar lastBarIndx is -1 and nothing is
                            // pending.
                            while (doubleVals.Count < lastBarIndx)
                            {
                                doubleVals.Add(double.NaN);
                            }
                            if (series.Descriptor == TSCDescriptor.VOLUME ||
                                series.Descriptor == TSCDescriptor.OPEN_INT ||
                                series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                                series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                                series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                                series.Descriptor == TSCDescriptor.VALUE ||
                                series.Descriptor == TSCDescriptor.BUY_VALUE ||
                                series.Descriptor == TSCDescriptor.SELL_VALUE ||
                                series.Descriptor == TSCDescriptor.ATO_VALUE)
                            {
                                /// all of these are running sums so cache so that we only need to sum the entire time period 
                                /// once in the case of no underlying bar (don't want to add the end of prior bars, subsequent to
                                /// 1st loop, intentional don't set to NaN.
                                if (!double.IsNaN(curBarCacheStartIndex))
                                {
                                    // In practice only VOLUME and OPEN_INT reach this with a
                                    // value, since the other sum descriptors have it reset to NaN
                                    // below.
                                    doubleVals.Add(curBarCacheStartIndex);
                                    curBarCacheStartIndex = double.NaN;
                                }
                            }
                            else if (!InstEnums.IsNotANumber(instVal))
                            {
                                // Price values are kept as scaled integers while merging and
                                // converted to doubles only when flushed, using the instrument's
                                // scale.
                                doubleVals.Add(TSCBarTypeBase.ScalePrice(instVal, series.Descriptor,
                                    AspenScale.scaleFactory(inst.InstData.Scale)));
                                instVal = int.MinValue;
                            }
                            lastBarIndx = curBarMapping;
                        }
                        bool barChanged;
                        // Volume and open interest of every bar in the same slot are merged into
                        // the pending double.
                        if (series.Descriptor == TSCDescriptor.VOLUME || series.Descriptor == TSCDescriptor.OPEN_INT)
                        {
                            curBarCacheStartIndex = DataManagerUtil.MergePlainBarVolumeValueOI
                                (curBar, curBarCacheStartIndex, series.Descriptor, out barChanged, inst.InstData.InstType);
                        }
                        else if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                            series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                            series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                            series.Descriptor == TSCDescriptor.VALUE ||
                            series.Descriptor == TSCDescriptor.BUY_VALUE ||
                            series.Descriptor == TSCDescriptor.SELL_VALUE ||
                            series.Descriptor == TSCDescriptor.ATO_VALUE)
                        {
                            // These totals are not taken from daily bars; they stay NaN and are
                            // filled from the merged bar after the loop.
                            curBarCacheStartIndex = double.NaN;
                        }
                        else
                        {
                            // The remaining descriptors, such as prices, merge each bar into the
                            // pending integer for the slot.
                            instVal = DataManagerUtil.MergePlainBar(curBar, instVal, series.Descriptor, out barChanged);
                        }
                        // Each qualifying bar overwrites the accumulator, so after the scan it
                        // holds the cache index and volume of the last positive-volume bar in the
                        // window, which is what AddTick compares against.
                        if (series.Descriptor == TSCDescriptor.VOLUME && curBar.TicksOrVol > 0)
                        {
                            DataManagerUtil.VolumeAccumulator volAcc;
                            if (instToLastVolume.TryGetValue(inst, out volAcc))
                            {
                                volAcc.BarIndex = i;
                                volAcc.Volume = curBar.TicksOrVol;
                            }
                            else
                                instToLastVolume.TryAdd(inst, new DataManagerUtil.VolumeAccumulator(i, curBar.TicksOrVol));
                        }
                        else if (series.Descriptor == TSCDescriptor.OPEN_INT && curBar.OpenInterest > 0)
                        {
                            DataManagerUtil.OpenInterestAccumulator oiAcc;
                            if (instToLastOpenInt.TryGetValue(inst, out oiAcc))
                            {
                                oiAcc.BarIndex = i;
                                oiAcc.OpenInt = curBar.OpenInterest;
                            }
                            else
                                instToLastOpenInt.TryAdd(inst, new DataManagerUtil.OpenInterestAccumulator(i, curBar.OpenInterest));
                        }
                        continue;
                    }
                }

                // Flushes the value still pending for the last slot reached, padding with NaN so
                // it lands at index curBarMapping.
                if (series.Descriptor == TSCDescriptor.VOLUME || series.Descriptor == TSCDescriptor.OPEN_INT)
                {
                    if (double.IsNaN(curBarCacheStartIndex) == false)
                    {
                        while (doubleVals.Count < curBarMapping)
                        {
                            doubleVals.Add(double.NaN);
                        }
                        doubleVals.Add(curBarCacheStartIndex);
                        curBarCacheStartIndex = double.NaN;
                    }
                }
                else if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                         series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                         series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                         series.Descriptor == TSCDescriptor.VALUE ||
                         series.Descriptor == TSCDescriptor.BUY_VALUE ||
                		 series.Descriptor == TSCDescriptor.SELL_VALUE ||
                		 series.Descriptor == TSCDescriptor.ATO_VALUE)
                {
                    // fill to cur bar with double nan
                    while (doubleVals.Count <= curBarMapping)
                        doubleVals.Add(double.NaN);
                    // The merged bar's totals replace only the one slot it maps to; all other
                    // slots of these series stay NaN.
                    if (tseBarIndex >= 0 && tseBarIndex < doubleVals.Count && curTSEBar != null)
                    {
                        if (series.Descriptor == TSCDescriptor.VOLUME)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualTotVolume;
                        }
                        else if (series.Descriptor == TSCDescriptor.BUY_VOLUME)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualBuyVolume;
                        }
                        else if (series.Descriptor == TSCDescriptor.SELL_VOLUME)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualSellVolume;
                        }
                        else if (series.Descriptor == TSCDescriptor.ATO_VOLUME)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualAtoVolume;
                        }
                        else if (series.Descriptor == TSCDescriptor.VALUE)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualTotValue;
                        }
                        else if (series.Descriptor == TSCDescriptor.BUY_VALUE)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualBuyValue;
                        }
                        else if (series.Descriptor == TSCDescriptor.SELL_VALUE)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualSellValue;
                        } else if (series.Descriptor == TSCDescriptor.ATO_VALUE)
                        {
                            doubleVals[tseBarIndex] = curTSEBar.ActualAtoValue;
                        }
                    }
                }
                else if (!InstEnums.IsNotANumber(instVal))
                {
                    while (doubleVals.Count < curBarMapping)
                    {
                        doubleVals.Add(double.NaN);
                    }
                    doubleVals.Add(TSCBarTypeBase.ScalePrice(instVal, series.Descriptor,
                        AspenScale.scaleFactory(inst.InstData.Scale)));
                    instVal = int.MinValue;
                }

                // fill to max
                while (doubleVals.Count <= maxTimeIndx)
                {
                    doubleVals.Add(double.NaN);
                }
            }
        }

        /// <summary>
        /// Merges the bar at eventArgs.CurBar into the slot that the time manager assigns to its
        /// time. Every instrument of the container is visited so the update record lists all
        /// series, but only the series of inst change. Returns null when the slot is invalid, lies
        /// before the window, or nothing was written.
        /// </summary>
        internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            PlainBar curBar = (PlainBar)eventArgs.CurBarCache[eventArgs.CurBar].AddAdjustmentFactory(0);

            int barIndex = tsc.timeMgr.InsertUpdateNewTick(curBar.Time);
            if (InstEnums.IsNotANumber(barIndex))
                return null;
            DateTime newBarTime = DateTime.MinValue;
            // newBarTime stays MinValue for an index outside TimeArray, and the merged-bar lookup
            // below is then skipped.
            if (barIndex >= 0 && barIndex < tsc.timeMgr.TimeArray.Count)
            {
                newBarTime = tsc.timeMgr.TimeArray[barIndex];
                tsc.timeMgr.CurBarTime = newBarTime;
            }
            bool bUpdateLog = true;
            tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
            // A slot older than the window is still written but not reported. For example, with
            // RefBarIndex 500 and BarsBack 100, a barIndex of 350 is below 400, so no update
            // record is built and the method returns null.
            if (barIndex < tsc.curRefBarIndex - tsc.BarWindow.BarsBack)
            {
                bUpdateLog = false;
            }
            // we have changed
            bool bChanged = false;
            // new bar added
            bool bReturn = eventArgs.ChangedVal == BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED;

            // Collects one InstUpdate per instrument; it stays empty when the slot is outside the
            // window.
            InstUpdateCollection updateWindow = new InstUpdateCollection();
            foreach (BaseInst curInst in tsc.instToSeries.Keys)
            {
                InstEntry[] instEntries = null;
                InstUpdate instUpdate = null;
                if (bUpdateLog)
                {
                    instEntries = tsc.GetInstEntries(curInst);
                    instUpdate = new InstUpdate(curInst, instEntries);
                }
                PlainBar curTSEBar = null;
                // The merged bar spans from this slot's time to the next slot's time, or to
                // DateTime.MaxValue when the bar falls in the last slot.
                int curTSEBarIndex = barIndex + 1;
                DateTime curTSEBarDate = DateTime.MaxValue;
                if (curTSEBarIndex < tsc.timeMgr.TimeArray.Count)
                    curTSEBarDate = tsc.timeMgr.TimeArray[curTSEBarIndex];
                if (tsc.tseDataMgr != null && newBarTime != DateTime.MinValue)
                {
                    // The merge is always done for inst, the instrument that ticked, even though
                    // it runs on each pass over curInst.
                    curTSEBar = tsc.tseDataMgr.MergeTSEBarWithOneMinutes(inst, newBarTime, curTSEBarDate);
                }
                foreach (TSCSeries series in tsc.instToSeries[curInst])
                {
                    bool bCurChanged = false;
                    int newInstVal = int.MinValue;
                    
                    // Series of the other instruments are left as they are and reported with
                    // newInstVal int.MinValue.
                    if (inst.Equals(curInst))
                    {
                        List<double> doubleVals = series.DoubleVals;
                        // The series grows to include barIndex; that growth counts as a change
                        // unless no value is then written.
                        while (doubleVals.Count <= barIndex)
                        {
                            doubleVals.Add(double.NaN);
                            bCurChanged = true;
                        }
                        double newDbVal = doubleVals[barIndex];
                        bool barChanged = false;
                        if (series.Descriptor == TSCDescriptor.VOLUME && curBar.TicksOrVol > 0)
                        {
                            DataManagerUtil.VolumeAccumulator volAcc;
                            if (!instToLastVolume.TryGetValue(curInst, out volAcc))
                            {
                                if (log.IsDebugEnabled)
                                    log.Debug("Volume accumulator not defined for " + inst);
                                instToLastVolume.TryAdd(curInst, volAcc = new DataManagerUtil.VolumeAccumulator(0, 0));
                            }
                            barChanged = true;
                            // When the same cache bar is seen again, or the event is a bar update,
                            // only the change is added. For example, if the slot holds 1000 and
                            // the accumulator recorded 400 for cache bar 7, an update of bar 7 to
                            // 450 makes 1050. Otherwise, or when the slot is not above zero, the
                            // slot takes the bar's volume outright.
                            if (eventArgs.CurBar == volAcc.BarIndex ||
                                eventArgs.ChangedVal == BarCacheEventArgs.ChangedVals.BAR_UPDATED)
                            {
                                if (newDbVal > 0)
                                    newDbVal += curBar.TicksOrVol - volAcc.Volume;
                                else
                                    newDbVal = curBar.TicksOrVol;
                            }
                            else
                                newDbVal = curBar.TicksOrVol;
                            // Records this bar so that the next tick for it contributes only its
                            // difference.
                            volAcc.BarIndex = eventArgs.CurBar;
                            volAcc.Volume = curBar.TicksOrVol;
                        }
                        else if (series.Descriptor == TSCDescriptor.OPEN_INT && curBar.OpenInterest > 0)
                        {
                            DataManagerUtil.OpenInterestAccumulator oiAcc;
                            if (!instToLastOpenInt.TryGetValue(curInst, out oiAcc))
                            {
                                if (log.IsDebugEnabled)
                                    log.Debug("Volume accumulator not defined for " + inst);
                                instToLastOpenInt.TryAdd(curInst, oiAcc = new DataManagerUtil.OpenInterestAccumulator(0, 0));
                            }
                            barChanged = true;
                            // Open interest follows the same delta rule as volume, using its own
                            // accumulator.
                            if (eventArgs.CurBar == oiAcc.BarIndex ||
                                eventArgs.ChangedVal == BarCacheEventArgs.ChangedVals.BAR_UPDATED)
                            {
                                if (newDbVal > 0)
                                    newDbVal += curBar.OpenInterest - oiAcc.OpenInt;
                                else
                                    newDbVal = curBar.OpenInterest;
                            }
                            else
                                newDbVal = curBar.OpenInterest;
                            oiAcc.BarIndex = eventArgs.CurBar;
                            oiAcc.OpenInt = curBar.OpenInterest;
                        }
                        else if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                            series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                            series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                            series.Descriptor == TSCDescriptor.VALUE ||
                            series.Descriptor == TSCDescriptor.BUY_VALUE ||
            			    series.Descriptor == TSCDescriptor.SELL_VALUE ||
            			    series.Descriptor == TSCDescriptor.ATO_VALUE)
                        {
                            // Without a merged bar, barChanged stays false and the slot is not
                            // written.
                            if (tsc.tseDataMgr != null && curTSEBar != null)
                            {
                                if (series.Descriptor == TSCDescriptor.VALUE)
                                {
                                    newDbVal = curTSEBar.ActualTotValue;
                                }
                                else if (series.Descriptor == TSCDescriptor.BUY_VOLUME)
                                {
                                    newDbVal = curTSEBar.ActualBuyVolume;
                                }
                                else if (series.Descriptor == TSCDescriptor.SELL_VOLUME)
                                {
                                    newDbVal = curTSEBar.ActualSellVolume;
                                }
                                else if (series.Descriptor == TSCDescriptor.ATO_VOLUME)
                                {
                                    newDbVal = curTSEBar.ActualAtoVolume;
                                }
                                else if (series.Descriptor == TSCDescriptor.BUY_VALUE)
                                {
                                    newDbVal = curTSEBar.ActualBuyValue;
                                }
                                else if (series.Descriptor == TSCDescriptor.SELL_VALUE)
                                {
                                    newDbVal = curTSEBar.ActualSellValue;
                                }
                                else if (series.Descriptor == TSCDescriptor.ATO_VALUE)
                                {
                                    newDbVal = curTSEBar.ActualAtoValue;
                                }
                                barChanged = true;
                            }
                        }
                        else
                        {
                            // Other descriptors merge the scaled bar into the value already in the
                            // slot; the merge reports whether it changed anything.
                            newDbVal = DataManagerUtil.MergeTSCBar(
                                new TSCBar(curBar, AspenScale.scaleFactory(inst.InstData.Scale)),
                                newDbVal, series.Descriptor, out barChanged);
                        }
                        // A value is written only when it is a number and the merge reported a
                        // change. Otherwise the growth flag is cleared, so the padding alone is
                        // not reported as a change.
                        if (double.IsNaN(newDbVal) == false &&
                            barChanged)
                        {
                            bChanged = true;
                            newInstVal = barIndex;
                            doubleVals[barIndex] = newDbVal;
                        }
                        else if (bCurChanged)
                            bCurChanged = false;
                    }
                    if (bUpdateLog)
                    {
                        // Records, for each series, the slot written (or int.MinValue) and whether
                        // it changed.
                        SeriesUpdate addedSeries = new SeriesUpdate(curInst, series, newInstVal, bCurChanged, instEntries);
                        instUpdate.Add(addedSeries);
                    }
                    // A new bar or any series growth marks the time range as changed, which
                    // triggers pruning below.
                    bReturn = bReturn || bCurChanged;
                }
                if (bUpdateLog)
                {
                    updateWindow.Add(instUpdate);
                }

            }
            // Nothing is reported for slots before the window or when no value was written.
            if (bUpdateLog == false || bChanged == false)
                return null;
            if (bReturn)
            {
                // Pruning happens only after a new bar or growth, and the reference index is read
                // again so the event carries its value after pruning.
                tsc.PruneTimeAndUpdates();
                tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
            }
            DataEventArgs args = new DataEventArgs(tsc.timeMgr.TimeArray, updateWindow, tsc.curRefBarIndex, DataEventArgs.DataEventType.UPDATE);
            return args;
        }
    }
}
