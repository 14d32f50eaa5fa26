using System;
using System.Collections.Generic;

using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers
{
    /// <summary>
    /// Provides functionality specific to the TSCZMinute TSC.
    /// </summary>
    internal class ZMinuteDataMgr
    {
        #region Constructors

        internal ZMinuteDataMgr(TSCZMinute tsc)
        {
            this.tsc = tsc;
        }

        #endregion

        #region Public Members

        #region BuildBarsFromInstrument

        /// <summary>
        /// Initializes all ZMinute series based on the inst's zero minute cache.
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="maxTimeIndx"></param>
        internal void BuildBarsFromInstrument(BaseInst inst, int maxTimeIndx)
        {
            try
            {
                SelreVel.Core.BaseCache.BarCacheHandler.BarCache bc = inst.ZeroMinuteCache;

                // maxVol only limits a bar's volume in EQUIVOL mode. For the other width types it
                // is set to int.MaxValue, so no volume cap applies.
                int maxVol = (int)tsc.timeMgr.TargetBarVolume;
                if (tsc.BarWidth.WidthType != BarWidthVal.BarWidthType.EQUIVOL)
                    maxVol = int.MaxValue;

                foreach (TSCSeries series in tsc.instToSeries[inst])
                {
                    //Fill up our series before we poke in legit values
                    List<double> vals = series.DoubleVals;
                    vals.Clear();

                    switch (series.Descriptor.Id)
                    {
                        case (int)SelreVel.Core.API.Price.PriceType.ID.AVGPRICE:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.CLOSE:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.OPEN:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.HIGH:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.LOW:

                        case (int)SelreVel.Core.API.Price.PriceType.ID.PE:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.FH:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.AH:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.FA:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.AB:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.BA:
                        case (int)SelreVel.Core.API.Price.PriceType.ID.BB:
                            {
                                //First make sure we have maxTimeIndx number of NaN poked in
                                for (int m = 0; m <= maxTimeIndx; ++m)
                                    vals.Add(double.NaN);

                                //Now set legit values
                                List<ZMinuteTimeMgr.TimeTicksIndx> barArray = tsc.timeMgr.TimeTicksArray(inst);
                                int idx = 0;
                                if ((barArray != null) && (barArray.Count > 0))
                                {
                                    foreach (ZMinuteTimeMgr.TimeTicksIndx tti in barArray)
                                    {
                                        //We have to manually find the bar index because TimeArray will always contain a single NaN entry
                                        //at the beginning of it's array
                                        idx = tsc.timeMgr.TimeArray.BinarySearch(tti.Time, AspenDate.DTC);

                                        // A negative BinarySearch result, or a match on a
                                        // different time, means this TTI has no slot in TimeArray.
                                        // It is logged and skipped rather than written to the
                                        // wrong index.
                                        if ((idx < 0) || (tti.Time != tsc.timeMgr.TimeArray[idx]))
                                        {
                                            log.Error("Couldn't find time " + tti.Time.ToString() + " in time array");
                                            continue;
                                        }

                                        // int.MinValue is the "no price yet" seed for the merge.
                                        // MergeTSTick folds each tick into it in turn.
                                        int computedPrice = int.MinValue;

                                        //TTI's at time t are guaranteed to go from TICK X to TICK X
                                        //For TimeSales mode they also are guaranteed to go from Tick Z to Tick Y

                                        for (int j = tti.FirstIdx; j <= tti.SecondIdx; ++j)
                                        {
                                            TimeAndSalesTick curTick = (TimeAndSalesTick)bc[j];
                                            long tickVol = curTick.Size;
                                            // In EQUIVOL mode the first tick of a TTI may be
                                            // shared with the previous bar, so only the volume
                                            // assigned to this bar (FirstTickVol) counts toward
                                            // it. The remaining ticks count their full size.
                                            if ((j == tti.FirstIdx) && (tsc.BarWidth.WidthType == BarWidthVal.BarWidthType.EQUIVOL))
                                                tickVol = tti.FirstTickVol;

                                            double multiplier = inst.InstData.GetMultDoubleValue();
                                            double tickVal = new AspenPrice(curTick.Price, AspenScale.scaleFactory(inst.InstData.Scale)).DoubleValue * multiplier;
                                            bool haveFirstPrice;

                                            computedPrice = DataManagerUtil.MergeTSTick(curTick, tickVol, computedPrice, tickVal, series.Descriptor, out haveFirstPrice, maxVol);
                                        }//for each tick in tti set

                                        //Assign our price
                                        AspenPrice ap = TSCBarTypeBase.BuildAspenPrice(computedPrice, series.Descriptor, SelreVel.Core.API.Price.AspenScale.scaleFactory(inst.InstData.Scale));
                                        vals[idx] = ap.DoubleValue;
                                    }//for each time in time array
                                }//if we have one or more times in the time ticks index array
                            }//PriceType.ID handler
                            break;
                        default:
                            if (log.IsDebugEnabled)
                                log.Debug(series.Descriptor?.ToString() + " not supported for zero minute bars");
                            break;
                    }//switch()
                }//for each series
            }//try
            catch (Exception e)
            {
                log.Error(e);
            }
        }//BuildBarsFromInstrument()

        #endregion BuildBarsFromInstrument

        #region AddTick

        /// <summary>
        /// Main entry point for this shim - note that BarCacheEventArgs is provided to us as well as the index of the instrument
        /// whose cache was updated.
        /// </summary>
        /// <param name="inst">The instrument whose bar cache has been updated</param>
        /// <param name="eventArgs">The input arguments</param>
        /// <returns></returns>
        internal SelreVel.Core.API.TSC.DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            // The bar width type selects how a tick turns into bars. EQUIVOL and EQUITICK have
            // their own paths, and every other type is handled as one trade per bar.
            if (tsc.BarWidth.WidthType == BarWidthVal.BarWidthType.EQUIVOL)
                return AddEquiVolTick(inst, eventArgs);
            else if (tsc.BarWidth.WidthType == BarWidthVal.BarWidthType.EQUITICK)
                return AddEquiTickTick(inst, eventArgs);
            else
                return AddTSTick(inst, eventArgs);
        }//AddTick()

        #region AddTTIs

        /// <summary>
        /// Helper method to add one or more TTIs to the collection of TTIs we return. The lastTTI argument whose
        /// SecondIndx property must be updated if necessary.
        /// </summary>
        /// <param name="lastTTI">A reference to the last TTI that was added, so that its Second indx can be updated. </param>
        /// <param name="inst">The instrument whose bar cache has been updated</param>
        /// <param name="minute">The minute we should use for filling our TTIs</param>
        /// <param name="ticksInMinute">The number of ticks in the current minute for this instrument</param>
        /// <param name="eventArgs">The args provided by the barCache</param>
        /// <param name="newVolume">The volume contributed by this callback.</param>
        /// <returns>The collection of TTIs that will need to be merged in. The idxOfRefInst for this collection is updated if necessary.</returns>
        private List<ZMinuteTimeMgr.TimeTicksIndx> addTTIs(ref ZMinuteTimeMgr.TimeTicksIndx lastTTI, ZMinuteTimeMgr.TimeTicksIndx firstTTI, BaseInst inst, DateTime minute, long ticksInMinute, BarCacheEventArgs eventArgs, long newVolume)
        {
            List<ZMinuteTimeMgr.TimeTicksIndx> retVal = new List<ZMinuteTimeMgr.TimeTicksIndx>();
            // A partly filled earlier TTI is returned first so callers recompute that bar along
            // with the new ones.
            if (firstTTI != null)
                retVal.Add(firstTTI);

            if (tsc.BarWidth.WidthType == BarWidthVal.BarWidthType.EQUIVOL)
            {
                // Split the remaining volume into bars of TargetBarVolume, with any remainder
                // going into a final partial bar. Each new TTI begins and ends on the current tick
                // and records its share as its first-tick volume. For example, 220 against a
                // target of 100 gives TTIs of 100, 100 and 20, on consecutive tick counts in the
                // same minute.
                while (newVolume > 0)
                {
                    // Each new bar's time is the minute plus a running tick count, which keeps
                    // times unique and ordered within a minute. ticksInMinute is incremented for
                    // every TTI, so bars created by one callback get consecutive counts.
                    DateTime t = AspenDate.SetTickCount(minute, ticksInMinute++);
                    // The test is strictly greater, so volume exactly equal to the target lands in
                    // the else branch as one bar carrying the full target volume. That branch also
                    // ends the loop.
                    if (newVolume > tsc.timeMgr.TargetBarVolume)
                    {
                        ZMinuteTimeMgr.TimeTicksIndx newIndx = new ZMinuteTimeMgr.TimeTicksIndx(t, eventArgs.CurBar, eventArgs.CurBar, tsc.timeMgr.TargetBarVolume);
                        tsc.timeMgr.AddTimeTicksIndx(inst, newIndx);
                        retVal.Add(newIndx);
                        lastTTI = newIndx;
                        newVolume -= tsc.timeMgr.TargetBarVolume;
                    }
                    else
                    {
                        ZMinuteTimeMgr.TimeTicksIndx newIndx = new ZMinuteTimeMgr.TimeTicksIndx(t, eventArgs.CurBar, eventArgs.CurBar, newVolume);
                        tsc.timeMgr.AddTimeTicksIndx(inst, newIndx);
                        retVal.Add(newIndx);
                        lastTTI = newIndx;
                        newVolume = 0;
                    }
                }
            }
            else
            {
                //Equitick or TimeSales - either way we still creat one TTI per bar and increment our minute counter
                //(in the case of timesales the length of the TTI is 1 tick, so only one TTI per callback will be created)
                if (newVolume > 0)
                {
                    DateTime t = AspenDate.SetTickCount(minute, ticksInMinute++);
                    TimeAndSalesTick curTick = (TimeAndSalesTick)eventArgs.CurBarCache[eventArgs.CurBar];
                    ZMinuteTimeMgr.TimeTicksIndx newIndx = new ZMinuteTimeMgr.TimeTicksIndx(t, eventArgs.CurBar, eventArgs.CurBar, 1);
                    tsc.timeMgr.AddTimeTicksIndx(inst, newIndx);
                    retVal.Add(newIndx);
                    lastTTI = newIndx;
                }
            }

            return retVal;
        }//addTTIs()

        #endregion AddTTIs

        #region AddEquiVolTick

        /// <summary>
        /// Processes a single tick into the instruments cache assuming EQUIVOL mode of operation.
        /// </summary>
        /// <param name="inst">The instrument whose bar cache has been updated</param>
        /// <param name="eventArgs">The args provided by the barCache</param>
        /// <returns></returns>
        private SelreVel.Core.API.TSC.DataEventArgs AddEquiVolTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            TimeAndSalesTick curTick = (TimeAndSalesTick)eventArgs.CurBarCache[eventArgs.CurBar];
            if (curTick == null)
            {
                log.Error("Called with invalid bar index " + eventArgs.CurBar.ToString());
                return null;
            }

            //See if we need to create a new TTI or extend our current TTI
            ZMinuteTimeMgr.TimeTicksIndx lastTTI = tsc.timeMgr.LastTimeTicksIndx(inst);
            List<ZMinuteTimeMgr.TimeTicksIndx> barArray = null;

            long newVol = tsc.timeMgr.GetTickVolume(curTick);
            if (lastTTI == null)
            {
                //This is the first TTI we have
                barArray = addTTIs(ref lastTTI, null, inst, curTick.Time, 0, eventArgs, newVol);
            }
            else
            {
                // Ask how much volume the open TTI still needs to reach TargetBarVolume. When it
                // is positive, this tick first tops up that bar: SecondIdx is moved to the current
                // tick and only the leftover volume goes on to new bars. For example, with a
                // target of 100, 70 already in the bar and a tick of 250, the open bar takes 30
                // and 220 is left for addTTIs.
                long volNeededToComplete = tsc.timeMgr.TargetVolumeRemaining(inst, lastTTI, eventArgs.CurBarCache);
                ZMinuteTimeMgr.TimeTicksIndx partialFillTTI = null;
                if (volNeededToComplete > 0)
                {
                    partialFillTTI = lastTTI;
                    lastTTI.SecondIdx = eventArgs.CurBar;
                    newVol -= volNeededToComplete;
                }
                if (newVol > 0)
                {
                    DateTime lastMinute = AspenDate.TruncateToMinute(curTick.Time);
                    long ticksInMinute = 0;
                    // Continue the tick count only when the new tick falls in the same minute as
                    // the last TTI. Otherwise numbering restarts at zero in the new minute. If
                    // this were skipped, a new bar could reuse the time of an existing bar.
                    if (lastMinute == AspenDate.TruncateToMinute(lastTTI.Time))
                        ticksInMinute = AspenDate.TicksSinceMinute(lastTTI.Time) + 1;

                    barArray = addTTIs(ref lastTTI, partialFillTTI, inst, lastMinute, ticksInMinute, eventArgs, newVol);
                }
                else
                {
                    barArray = new List<ZMinuteTimeMgr.TimeTicksIndx>();
                    barArray.Add(lastTTI);
                }
            }

            if ((barArray == null) || (barArray.Count == 0))
                return null;

            //Now we need to add the first time into TimeArray so that our instMgr's can add an entry to their caches
            int insertPt = tsc.timeMgr.InsertUpdateNewTick(lastTTI.Time);
            if (InstEnums.IsNotANumber(insertPt))
                return null;

            //we are guaranteed to have a refInst, since GetTickVolume() will throw an exception if the barCache isn't refInst->barCache
            long barVolume = tsc.timeMgr.TargetBarVolume;

            //Now we're ready to update our dataMgr - note that we can't just pass DataManagerUtil.MergeTSTick() tsc[j] because
            //our callback may have contributed to already existing bars (VERY likely)
            bool dataAffected = true;
            tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
            ////Do we need to tell our client about this update (used for creating InstEntry[]-s)
            ////We don't update if the bar is sufficiently old enough in the past that it is outside of our window
            if (insertPt < tsc.curRefBarIndex - tsc.BarWindow.BarsBack)
                dataAffected = false;

            DataEventArgs.DataEventType curType = DataEventArgs.DataEventType.UPDATE;
            // More than one TTI means several bars changed at once, including a topped-up earlier
            // bar, so clients get a REPLACE. A single TTI is an UPDATE.
            if (barArray.Count > 1)
                curType = DataEventArgs.DataEventType.REPLACE;

            InstUpdateCollection updates = new InstUpdateCollection();
            bool updatesShouldBeIssued = false;

            // Updates are built for every instrument mapped to this TSC so clients get a
            // consistent set of InstEntries. Only the series of the instrument that produced the
            // tick change values.
            foreach (BaseInst updatedInst in tsc.instToSeries.Keys)
            {
                //Only if we're interested in the changes
                InstEntry[] updatedInstEntries = null;
                InstUpdate update = null;
                if (dataAffected)
                {
                    updatedInstEntries = tsc.GetInstEntries(updatedInst);
                    update = new InstUpdate(updatedInst, updatedInstEntries);
                }

                foreach (TSCSeries series in tsc.instToSeries[updatedInst])
                {
                    //Update our bars - based on the VALUE of inst not updatedInst
                    bool indexUpdated = false;
                    int instUpdatedIdx = int.MinValue;
                    if (inst.Equals(updatedInst))
                    {
                        List<double> vals = series.DoubleVals;
                        instUpdatedIdx = insertPt;
                        // Grow the series with NaN up to insertPt so the index is valid. Any
                        // growth marks this as an index change for the SeriesUpdate.
                        while (vals.Count <= insertPt)
                        {
                            vals.Add(double.NaN);
                            indexUpdated = true;
                        }
                        //We know barArray has something because we test for count == 0 above, and reset hasCurBar flag appropriately
                        foreach (ZMinuteTimeMgr.TimeTicksIndx tti in barArray)
                        {
                            // TTIs whose time is not found are skipped without being written.
                            int barIdx = tsc.timeMgr.TimeArray.BinarySearch(tti.Time, AspenDate.DTC);

                            //We will never get a NAN set of values for the TSC list of ticks
                            if (barIdx >= 0)
                            {
                                int computedPrice = int.MinValue;

                                //TTI's at time t are guaranteed to go from TICK X to TICK X where 
                                //for all intents and purposes X-1 was used to create the first TTI for time t.
                                bool toAdd = false;

                                for (int j = tti.FirstIdx; j <= tti.SecondIdx; ++j)
                                {
                                    TimeAndSalesTick curBarTick = (TimeAndSalesTick)eventArgs.CurBarCache[j];
                                    long tickVol = curBarTick.Size;
                                    // Only the first tick of a TTI uses FirstTickVol, the portion
                                    // of that tick assigned to this bar.
                                    if (j == tti.FirstIdx)
                                    {
                                        tickVol = tti.FirstTickVol;
                                    }

                                    double multiplier = inst.InstData.GetMultDoubleValue();
                                    double tickVal = new AspenPrice(curBarTick.Price, AspenScale.scaleFactory(inst.InstData.Scale)).DoubleValue * multiplier;
                                    bool haveFirstPrice;

                                    computedPrice = DataManagerUtil.MergeTSTick(curBarTick, tickVol, computedPrice, tickVal, series.Descriptor, out haveFirstPrice, (int)barVolume);

                                    toAdd |= haveFirstPrice;
                                }
                                // Write a value only when the merge produced a real price and at
                                // least one tick supplied a first price. Otherwise the
                                // index-change flag is cleared so no index-only event goes out.
                                if (!(InstEnums.IsNotANumber(computedPrice)) && (toAdd))
                                {
                                    //We can issue an update
                                    updatesShouldBeIssued = true;
                                    vals[barIdx] = TSCBarTypeBase.ScalePrice(computedPrice, series.Descriptor, AspenScale.scaleFactory(inst.InstData.Scale));
                                }
                                else
                                {
                                    //We definitely don't want to send an index event:
                                    //If we don't have any valid prices then we won't be sending events at all, and if only some
                                    //are valid then we already have events to send
                                    if (indexUpdated)
                                        indexUpdated = false;
                                }
                            }//if (barIdx >= 0)
                        }//for each TimeTicksIndx
                    }//if (inst.Equals(updatedInst))

                    if (dataAffected)
                    {
                        SeriesUpdate su = new SeriesUpdate(updatedInst, series, instUpdatedIdx, indexUpdated, updatedInstEntries);
                        update.Add(su);
                    }
                }//for each series

                if (dataAffected)
                {
                    updates.Add(update);
                }
            }//for each inst->series mapping

            // Return null when the change is outside the window or no series got a valid price.
            if (!dataAffected || !updatesShouldBeIssued)
                return null;

            return (new DataEventArgs(tsc.timeMgr.TimeArray, updates, tsc.curRefBarIndex, curType));
        }//AddEquiVolTick()

        #endregion AddEquiVolTick

        #region AddEquiTickTick

        /// <summary>
        /// Processes a single tick into the instruments cache assuming EQUITICK mode of operation.
        /// </summary>
        /// <param name="inst">The instrument whose bar cache has been updated</param>
        /// <param name="eventArgs">The args provided by the barCache</param>
        /// <returns></returns>
        private SelreVel.Core.API.TSC.DataEventArgs AddEquiTickTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            TimeAndSalesTick curTick = (TimeAndSalesTick)eventArgs.CurBarCache[eventArgs.CurBar];
            if (curTick == null)
            {
                log.Error("Called with invalid bar index " + eventArgs.CurBar.ToString());
                return null;
            }

            //See if we need to create a new TTI or extend our current TTI
            ZMinuteTimeMgr.TimeTicksIndx lastTTI = tsc.timeMgr.LastTimeTicksIndx(inst);
            List<ZMinuteTimeMgr.TimeTicksIndx> barArray = null;

            long newVol = tsc.timeMgr.GetTickVolume(curTick);
            if (lastTTI == null)
            {
                //This is the first TTI we have
                barArray = addTTIs(ref lastTTI, null, inst, curTick.Time, 0, eventArgs, newVol);
            }
            else
            {
                // This path mirrors the EQUIVOL one. addTTIs makes exactly one single-tick TTI per
                // positive volume, so bar size follows tick counts rather than volume.
                long volNeededToComplete = tsc.timeMgr.TargetVolumeRemaining(inst, lastTTI, eventArgs.CurBarCache);
                ZMinuteTimeMgr.TimeTicksIndx partialFillTTI = null;
                if (volNeededToComplete > 0)
                {
                    partialFillTTI = lastTTI;
                    lastTTI.SecondIdx = eventArgs.CurBar;
                    newVol -= volNeededToComplete;
                }
                if (newVol > 0)
                {
                    DateTime lastMinute = AspenDate.TruncateToMinute(curTick.Time);
                    long ticksInMinute = 0;
                    if (lastMinute == AspenDate.TruncateToMinute(lastTTI.Time))
                        ticksInMinute = AspenDate.TicksSinceMinute(lastTTI.Time) + 1;

                    barArray = addTTIs(ref lastTTI, partialFillTTI, inst, lastMinute, ticksInMinute, eventArgs, newVol);
                }
                else
                {
                    barArray = new List<ZMinuteTimeMgr.TimeTicksIndx>();
                    barArray.Add(lastTTI);
                }
            }

            if ((barArray == null) || (barArray.Count == 0))
                return null;

            //Now we need to add the first time into TimeArray so that our instMgr's can add an entry to their caches
            int insertPt = tsc.timeMgr.InsertUpdateNewTick(lastTTI.Time);
            if (InstEnums.IsNotANumber(insertPt))
                return null;

            //we are guaranteed to have a refInst, since GetTickVolume() will throw an exception if the barCache isn't refInst->barCache
            long barVolume = int.MaxValue;

            //Now we're ready to update our dataMgr - note that we can't just pass DataManagerUtil.MergeTSTick() tsc[j] because
            //our callback may have contributed to already existing bars (VERY likely)
            bool dataAffected = true;
            tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
            ////Do we need to tell our client about this update (used for creating InstEntry[]-s)
            ////We don't update if the bar is sufficiently old enough in the past that it is outside of our window
            if (insertPt < tsc.curRefBarIndex - tsc.BarWindow.BarsBack)
                dataAffected = false;

            DataEventArgs.DataEventType curType = DataEventArgs.DataEventType.UPDATE;
            if (barArray.Count > 1)
                curType = DataEventArgs.DataEventType.REPLACE;

            InstUpdateCollection updates = new InstUpdateCollection();
            bool updatesShouldBeIssued = false;

            foreach (BaseInst updatedInst in tsc.instToSeries.Keys)
            {
                //Only if we're interested in the changes
                InstEntry[] updatedInstEntries = null;
                InstUpdate update = null;
                if (dataAffected)
                {
                    updatedInstEntries = tsc.GetInstEntries(updatedInst);
                    update = new InstUpdate(updatedInst, updatedInstEntries);
                }

                foreach (TSCSeries series in tsc.instToSeries[updatedInst])
                {
                    //Update our bars - based on the VALUE of inst not updatedInst
                    bool indexUpdated = false;
                    int instUpdatedIdx = int.MinValue;
                    if (inst.Equals(updatedInst))
                    {
                        List<double> vals = series.DoubleVals;
                        instUpdatedIdx = insertPt;
                        while (vals.Count <= insertPt)
                        {
                            vals.Add(double.NaN);
                            indexUpdated = true;
                        }
                        //We know barArray has something because we test for count == 0 above, and reset hasCurBar flag appropriately
                        foreach (ZMinuteTimeMgr.TimeTicksIndx tti in barArray)
                        {
                            int barIdx = tsc.timeMgr.TimeArray.BinarySearch(tti.Time, AspenDate.DTC);

                            //We will never get a NAN set of values for the TSC list of ticks
                            if (barIdx >= 0)
                            {
                                int computedPrice = int.MinValue;

                                //TTI's at time t are guaranteed to go from TICK X to TICK X where 
                                //for all intents and purposes X-1 was used to create the first TTI for time t.
                                bool toAdd = false;

                                for (int j = tti.FirstIdx; j <= tti.SecondIdx; ++j)
                                {
                                    TimeAndSalesTick curBarTick = (TimeAndSalesTick)eventArgs.CurBarCache[j];
                                    // Every tick counts at its full size here, because EQUITICK
                                    // bars never split a tick's volume.
                                    long tickVol = curBarTick.Size;

                                    double multiplier = inst.InstData.GetMultDoubleValue();
                                    double tickVal = new AspenPrice(curBarTick.Price, AspenScale.scaleFactory(inst.InstData.Scale)).DoubleValue * multiplier;
                                    bool haveFirstPrice;

                                    computedPrice = DataManagerUtil.MergeTSTick(curBarTick, tickVol, computedPrice, tickVal, series.Descriptor, out haveFirstPrice, (int)barVolume);

                                    toAdd |= haveFirstPrice;
                                }
                                if (!(InstEnums.IsNotANumber(computedPrice)) && (toAdd))
                                {
                                    //We can issue an update
                                    updatesShouldBeIssued = true;
                                    vals[barIdx] = TSCBarTypeBase.ScalePrice(computedPrice, series.Descriptor, AspenScale.scaleFactory(inst.InstData.Scale));
                                }
                                else
                                {
                                    //We definitely don't want to send an index event:
                                    //If we don't have any valid prices then we won't be sending events at all, and if only some
                                    //are valid then we already have events to send
                                    if (indexUpdated)
                                        indexUpdated = false;
                                }
                            }//if (barIdx >= 0)
                        }//for each TimeTicksIndx
                    }//if (inst.Equals(updatedInst))

                    if (dataAffected)
                    {
                        SeriesUpdate su = new SeriesUpdate(updatedInst, series, instUpdatedIdx, indexUpdated, updatedInstEntries);
                        update.Add(su);
                    }
                }//for each series

                if (dataAffected)
                {
                    updates.Add(update);
                }
            }//for each inst->series mapping

            // Same rule as the EQUIVOL path: return null when outside the window or when nothing
            // valid was written.
            if (!dataAffected || !updatesShouldBeIssued)
                return null;

            return (new DataEventArgs(tsc.timeMgr.TimeArray, updates, tsc.curRefBarIndex, curType));
        }//AddEquiTickTick()

        #endregion AddEquiTickTick

        #region AddTSTick

        /// <summary>
        /// Processes a single tick into the instruments cache assuming TimeSales mode of operation.
        /// </summary>
        /// <param name="inst">The instrument whose bar cache has been updated</param>
        /// <param name="eventArgs">The args provided by the barCache</param>
        /// <returns></returns>
        private SelreVel.Core.API.TSC.DataEventArgs AddTSTick(BaseInst inst, BarCacheEventArgs eventArgs)
        {
            TimeAndSalesTick curTick = (TimeAndSalesTick)eventArgs.CurBarCache[eventArgs.CurBar];
            if (curTick == null)
            {
                log.Error("Called with invalid bar index " + eventArgs.CurBar.ToString());
                return null;
            }

            //Technically we don't care about LastTime because we're guaranteed to be either adding a new bar
            //or overlaying an existing bar
            int insertPt = tsc.timeMgr.InsertUpdateNewTick(curTick.Time);
            if (InstEnums.IsNotANumber(insertPt))
                return null;

            //Now we're ready to update our dataMgr - note that we can't just pass DataManagerUtil.MergeTSTick() tsc[j] because
            //our callback may have contributed to already existing bars (VERY likely)
            bool dataAffected = true;
            tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
            //Do we need to tell our client about this update (used for creating InstEntry[]-s)
            //We don't update if the bar is sufficiently old enough in the past that it is outside of our window
            if (insertPt < tsc.curRefBarIndex - tsc.BarWindow.BarsBack)
                dataAffected = false;

            InstUpdateCollection updates = new InstUpdateCollection();

            foreach (BaseInst updatedInst in tsc.instToSeries.Keys)
            {
                //Only if we're interested in the changes
                InstEntry[] updatedInstEntries = null;
                InstUpdate update = null;
                if (dataAffected)
                {
                    updatedInstEntries = tsc.GetInstEntries(updatedInst);
                    update = new InstUpdate(updatedInst, updatedInstEntries);
                }

                foreach (TSCSeries series in tsc.instToSeries[updatedInst])
                {
                    //Update our bars - based on the VALUE of inst not updatedInst
                    if (inst.Equals(updatedInst))
                    {
                        List<double> vals = series.DoubleVals;
                        while (vals.Count <= insertPt)
                        {
                            vals.Add(double.NaN);
                        }

                        AspenScale curScale = AspenScale.scaleFactory(inst.InstData.Scale);

                        // In time-and-sales mode each trade overlays a slot that may already hold
                        // a value. The existing double is converted back to a feed price and
                        // merged with the new trade instead of starting from scratch.
                        int merged = AspenPrice.ComputeFeedPrice(curScale, vals[insertPt]);
                        bool haveFirstPrice = false;

                        double multiplier = inst.InstData.GetMultDoubleValue();
                        double tickVal = new AspenPrice(curTick.Price, AspenScale.scaleFactory(inst.InstData.Scale)).DoubleValue * multiplier;
                        // int.MaxValue disables the volume cap, and the trade's full size is used.
                        merged = DataManagerUtil.MergeTSTick(curTick, curTick.Size, merged, tickVal, series.Descriptor, out haveFirstPrice, int.MaxValue);

                        vals[insertPt] = TSCBarTypeBase.ScalePrice(merged, series.Descriptor, curScale);
                    }
                    if (dataAffected)
                    {
                        // Every series of every instrument reports insertPt with the index flag
                        // set, including series whose values did not change.
                        SeriesUpdate su = new SeriesUpdate(updatedInst, series, insertPt, true, updatedInstEntries);
                        update.Add(su);
                    }
                }//for each series

                if (dataAffected)
                {
                    updates.Add(update);
                }
            }//for each inst->series mapping

            // Time-and-sales updates are sent whenever the slot is inside the window, whether or
            // not a first price was seen.
            if (!dataAffected)
                return null;

            return (new DataEventArgs(tsc.timeMgr.TimeArray, updates, tsc.curRefBarIndex,  DataEventArgs.DataEventType.UPDATE));
        }//AddTSTick()

        #endregion AddTSTick

        #endregion AddTick

        #endregion Public Members

        #region Private Members

        /// <summary>
        /// Typesafe translation table companion - will convert actual instruments to series.
        /// </summary>
        private TSCZMinute tsc;

        /// <summary>
        /// System Logger
        /// </summary>
        private static readonly SelreVel.Logging.ILog log = SelreVel.Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Private Members
    }
}
