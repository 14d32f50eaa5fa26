/*
 * Builds point-and-figure bars for the instruments of a time series cache, from daily or
 * zero-minute primitive bars depending on the configured method. RebuildAll resets the request
 * state, and RequestData asks each instrument for bars, recording the request ids.
 * OnBarCacheChanged collects the responses, and once no ids remain, HandleDataResponse builds the
 * bar sets, then the shared time array, then the series, and sends a REPLACE event. After each
 * REPLACE, CheckDataReRequest may double the look-back or look-forward multiplier and request
 * again. Live ticks go through AddTick, which extends only the newest bar kept for each
 * instrument; both bar lists are indexed by the instrument's position in instToSeries.Keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;

using SelreVel.Logging;

using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.TimeSeries
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506", Justification="All of this is related")]
	class TSCPointAndFigure : TSCBarTypeBase
	{
		/// <summary>
		/// Once this many requests have been made, CheckDataReRequest only asks again if the
		/// previous request found more bars; the tick-based limit is 30 and the daily limit is 3.
		/// </summary>
		private const int MAX_TICK_DATA_RQST_COUNT = 30;
		private const int MAX_DAILY_DATA_RQST_COUNT = 3;
		/// <summary>
		/// Cap on both multipliers, checked before doubling: starting at 5 they go 5, 10, 20 … 640,
		/// 1280, and 1280 is the largest ever used.
		/// </summary>
		private const int MAX_BARS_BACK_MULTIPLIER = 1000;
		/// <summary>
		/// Bound for day offsets given to DateTime.AddDays; 54900 days is roughly 150 years either
		/// way.
		/// </summary>
		private const int MAX_DAYS_RANGE = 54900;

		internal TSCPointAndFigure(TimeSeriesCache tscParent)
			: base(tscParent)
		{
			outstandingRqstIds = new List<int>();
			pFMgr = new PointAndFigureMgr();
			pfFullBarSet = new List<List<PriceUnitBar>>();
			pfLastBarSet = new List<PriceUnitBar>();

			// Fixed at construction, so a later change of PFMethod in BarWidth does not switch
			// between the daily and tick paths here.
			useDaily = BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY;
			// Static count of live instances; Dispose decrements it.
			TimeSeriesCache.TSCPFCounter++;
		}

		internal override void BarWindowChanged()
		{
			// Any window change discards the current data and restarts the request cycle with
			// fresh multipliers.
			RebuildAll();
		}

		internal override void DataRulesChanged()
		{
		}

		protected override void ClearTimeManager()
		{
			// With timeMgr null, RebuildData, SendDataReplaceUpdate and tick handling all return
			// early until RebuildTime creates a new one.
			timeMgr = null;
		}

		protected override void RebuildAll()
		{
			InitialDataRequest();
		}

		protected override void RebuildData()
		{
			try
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("RebuildData called");
				}
                
				// Take care of the no series case first
				if (instToSeries.Count == 0)
				{
					// The CLEAR event carries no time array and no instrument updates.
					DataEventArgs deArgs = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
					tscParent.SendDataEventToStudiesAndParent(deArgs);
					return;
				}

				// timeMgr only exists after a data response has gone through RebuildTime, so
				// before that there is nothing to lay out.
				if (timeMgr == null)
				{
					return;
				}

				// Regenerate all the series
				foreach (BaseInst inst in instToSeries.Keys)
				{
					List<TSCSeries> seriesList = instToSeries[inst];
					for (int i = 0; i < seriesList.Count; i++)
					{
						// Each series is replaced by an empty one with the same descriptor, so
						// values are regenerated from scratch and an unwatched instrument ends up
						// with empty series.
						seriesList[i] = new TSCSeries(seriesList[i].Descriptor);
					}

					// If we aren't watching then we're done
					if (inst.IsWatching)
					{
						BuildBarsFromInstrument(inst);
					}
				}

				// Send new data to the Studies
				SendDataReplaceUpdate(timeMgr.RefBarIndex);
			}
			// We can't throw exceptions from a non-boundary
			catch (Exception e)
			{
				// Exceptions are logged as warnings and not rethrown.
				log.Warn(e.StackTrace, e);
			}
		}		

		protected override void SendDataReplaceUpdate()
		{
			if (timeMgr != null)
			{
				SendDataReplaceUpdate(timeMgr.RefBarIndex);
			}
		}
		
		#region requesting data

		private void InitialDataRequest()
		{
			// Initialize
			barsBackMultiplier = 5;
			barsForwardMultiplier = 5;

			// Unlike the parent, we don't use BarWindow.RefBarTime to mean Now
			barRequestCount = 0;
			requestedDtp = null;

			// Start the process off
			RequestData();
		}

		private int MaxRqstCount
		{
			get
			{
				return (useDaily ? MAX_DAILY_DATA_RQST_COUNT : MAX_TICK_DATA_RQST_COUNT);
			}
		}

		private void CheckDataReRequest(int refBarIndex)
		{
			// Find out if we've hit our limit
			bool btMax = barRequestCount++ >= MaxRqstCount;

			// Compute actual totals
			barsBackFound = refBarIndex + 1;
			// For example, refBarIndex 39 in a 50-entry time array gives 40 bars back and 10
			// forward.
			barsForwardFound = timeMgr.TimeArray.Count - refBarIndex - 1;

			// See if we've made progress in the last request or haven't hit our limit
			bool btRequest = barsBackFound > oldBarsBackFound || !btMax;
			// Past the limit, a side is only re-requested when its found count grew since the
			// previous pass.
			bool bfRequest = barsForwardFound > oldBarsForwardFound || !btMax;

			// Remember what we found this time around
			oldBarsBackFound = barsBackFound;
			oldBarsForwardFound = barsForwardFound;

			// If we have made progress and we're asking for more data and are still below our limit
			bool btTooFew = BarWindow.BarsBack > barsBackFound && btRequest && barsBackMultiplier < MAX_BARS_BACK_MULTIPLIER;
			// RefBarTime of DateTime.MaxValue anchors the window at the newest data, so there is
			// nothing forward to look for.
			bool bfTooFew = BarWindow.RefBarTime != DateTime.MaxValue && BarWindow.BarsForward > barsForwardFound && bfRequest && barsForwardMultiplier < MAX_BARS_BACK_MULTIPLIER;

			bool reRequest = false;
			if (btTooFew)
			{
				// Continuing the example, BarsBack 100 with 40 found doubles the back multiplier
				// from 5 to 10 and asks again.
				barsBackMultiplier *= 2;
				reRequest = true;
			}
			if (bfTooFew)
			{
				barsForwardMultiplier *= 2;
				reRequest = true;
			}

			// Re-request if we need to
			if (reRequest)
			{
				// The response leads back through RebuildData and SendDataReplaceUpdate to this
				// method, so the loop ends only when enough bars are found, progress stops past
				// the limit, or the multipliers reach their cap.
				RequestData();
			}
		}

		// Sometimes there are exception relating to the number of days being
		// asked for, so a check is performed to keep them within the
		// .NET capabilities
		private int DaysSanityCheck(int days)
		{
			if (days < -MAX_DAYS_RANGE)
			{
				// For example, -70000 becomes -54900.
				days = -MAX_DAYS_RANGE;
			}
			else if (days > MAX_DAYS_RANGE)
			{
				days = MAX_DAYS_RANGE;
			}
			return days;
		}

		private void RequestData()
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("RequestData called");
			}
    
			if (instToSeries.Count > 0)
			{
				// Request the bars
				outstandingRqstIds.Clear();
				foreach (BaseInst inst in instToSeries.Keys)
				{
					inst.ClearPreviousBarRequests(this);
				}
				if (useDaily)
				{
					DateTime sDate, eDate;
					int days;

					if (BarWindow.RefBarTime == DateTime.MaxValue)
					{
						// The end is today's UTC date and the span reaches back from it.
						eDate = TimeKeeper.UtcNow.Date;
						// Evaluated left to right in integer math: multiplier 5 and BarsBack 30
						// give -5, -35, -7, then -210 days; since the multiplier is always 5 times
						// a power of two, the division by 5 is exact.
						days = DaysSanityCheck(-1 * barsBackMultiplier * 7 / 5 * BarWindow.BarsBack);
						sDate = eDate.AddDays(days);
						requestedDtp = new DateTimePair(sDate, eDate);
					}
					else
					{
						days = DaysSanityCheck(-1 * barsBackMultiplier * 7 / 5 * BarWindow.BarsBack);
						sDate = BarWindow.RefBarTime.Date;
						sDate = sDate.AddDays(days);

						// The forward span is computed the same way, measured from the date of
						// RefBarTime.
						int daysFwd = DaysSanityCheck(barsForwardMultiplier * 7 / 5 * BarWindow.BarsForward);
						eDate = BarWindow.RefBarTime.Date;
						eDate = eDate.AddDays(daysFwd);

						requestedDtp = new DateTimePair(sDate, eDate);
					}

					RequestDailyCoreData();
				}
				else
				{
					RequestZeroCoreData();
				}
			}
		}

		private void RequestDailyCoreData()
		{
			foreach (BaseInst inst in instToSeries.Keys)
			{
				int rqstId = inst.RequestBars(this, requestedDtp.StartDate, requestedDtp.EndDate, BaseInst.PrimitiveBarWidth.DAILY);
				// A returned id of 0 is not added, so it is never waited for.
				if (rqstId != 0)
				{
					outstandingRqstIds.Add(rqstId);
				}
			}
		}

		private void RequestZeroCoreData()
		{
			foreach (BaseInst inst in instToSeries.Keys)
			{
				// Request the back bars
				if (BarWindow.BarsBack != 0)
				{
					// Stored for GetInitialPointAndFigure, which uses it to size the cache index
					// range; each instrument writes the same value.
					requestedBarsBack = BarWindow.BarsBack * barsBackMultiplier;
					// Back and forward bars are requested as two separate windows, each with zero
					// on the other side.
					BarWindowState history = new BarWindowState(BarWindow.RefBarTime, requestedBarsBack, 0);

					int rqstId = inst.RequestBarWindow(this, history, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
					if (rqstId != 0)
					{
						outstandingRqstIds.Add(rqstId);
					}
				}

				// Request the forward bars, if necessary
				if (BarWindow.BarsForward != 0)
				{
					requestedBarsForward = BarWindow.BarsForward * barsForwardMultiplier;
					BarWindowState history = new BarWindowState(BarWindow.RefBarTime, 0, requestedBarsForward);

					int rqstId = inst.RequestBarWindow(this, history, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
					if (rqstId != 0)
					{
						outstandingRqstIds.Add(rqstId);
					}
				}
			}
		}

		private void SendDataReplaceUpdate(int refBarIndex)
		{
			// Callers reach here with or without data, so both conditions guard the event and the
			// re-request check below.
			if (timeMgr == null || instToSeries.Count == 0)
			{
				return;
			}
                    
			// Create new values for all the series and send the replace event
			InstUpdateCollection instCollection = new InstUpdateCollection();
			foreach (BaseInst inst in instToSeries.Keys)
			{
				InstEntry [] instEntries = GetInstEntries(inst);
				InstUpdate instUpdate = new InstUpdate(inst, instEntries);

				foreach (TSCSeries series in instToSeries[inst])
				{
					// Index -1 and the true flag mark each series as fully replaced rather than
					// updated at one slot.
					SeriesUpdate seriesUpdate = new SeriesUpdate((IInstrument)inst, series, -1, true, instEntries);
					instUpdate.Add(seriesUpdate);
				}
				instCollection.Add(instUpdate);
			}

			if (instCollection.Count > 0)
			{
				DataEventArgs deArgs = new DataEventArgs(timeMgr.TimeArray, instCollection, refBarIndex, DataEventArgs.DataEventType.REPLACE);
				tscParent.SendDataEventToStudiesAndParent(deArgs);
			}

			// If we now have enough data we're done, else go get
			// more data. Either way, we're done with this thread
			CheckDataReRequest(refBarIndex);
		}

		#endregion

		#region Building complete bar set from members/instruments


		/// <summary>
		/// Linear scan in key enumeration order, returning -1 when absent; the bar lists are built
		/// in the same order, so their indices match this position.
		/// </summary>
		private int GetInstIndex(BaseInst inst)
		{
			int retIndex = -1;
            
			int curItem = 0;
			foreach (BaseInst testInst in instToSeries.Keys)
			{
				if (testInst == inst)
				{
					retIndex = curItem;
					break;
				}
				curItem++;
			}
			return retIndex;
		}
        
		private void BuildBarsFromInstrument(BaseInst inst)
		{            
			int instIndex = GetInstIndex(inst);
			if (instIndex < 0)
			{
				log.Error("BaseInst not found " + inst);
				return;
			}
			
			// The entry is null when the instrument was not watching, had no cache data, or had an
			// unusable index range.
			List<PriceUnitBar> barSet = pfFullBarSet[instIndex];

			// If there's been no data then we can skip this
			if (barSet == null || barSet.Count == 0)
			{
				return;
			}
			foreach (TSCSeries series in instToSeries[inst])
			{
				// Every time slot first gets a gap or NaN, so slots without a bar of this
				// instrument stay empty.
				for (int i = 0; i < timeMgr.TimeArray.Count; i++)
				{
					if (series.Descriptor == TSCDescriptor.PF_DIRECTION)
					{
						series.Vals.Add(DirectionField.Gap);
					}
					else
					{
						series.DoubleVals.Add(double.NaN);
					}
				}

				// Now we fill in the values we know we have
				foreach (PriceUnitBar bar in barSet)
				{
					// A negative result means the bar's time is not in the array and the bar is
					// skipped.
					int newIndex = timeMgr.TimeArray.BinarySearch(bar.Time, AspenDate.DTC);
					if (newIndex >= 0)
					{
						// The comparer may match a slot whose time differs, so only an exact match
						// is written; mismatches are logged.
						if (bar.Time != timeMgr.TimeArray[newIndex])
						{
							log.Error("Internal error matching time: " + bar.Time + " vs " + timeMgr.TimeArray[newIndex]);
						}
						else
						{
							AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
							// High and Low are read through the box size expressed in feed price
							// units, while Open and Close are read directly.
							int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);
							switch (series.Descriptor.Id)
							{
								case TSCDescriptor.pitHighID:
									series.DoubleVals[newIndex] = ScalePrice(bar.High(feedPrice), series.Descriptor, scale);
                                    break;
								case TSCDescriptor.pitLowID:
									series.DoubleVals[newIndex] = ScalePrice(bar.Low(feedPrice), series.Descriptor, scale);
                                    break;
								case TSCDescriptor.pitCloseID:
									series.DoubleVals[newIndex] = ScalePrice(bar.Close, series.Descriptor, scale);
                                    break;
								case TSCDescriptor.pitOpenID:
									series.DoubleVals[newIndex] = ScalePrice(bar.Open, series.Descriptor, scale);
                                    break;
								case TSCDescriptor.pitPFDirectionID:
									// The direction series keeps field objects in Vals, while
									// price series use DoubleVals.
									series.Vals[newIndex] = new DirectionField(bar.Dir);
									break;
							}
						}
					}
				}
			}

			// Now remember the last and dispose of the full set if there were at least 2
			if (barSet.Count > 1)
			{
				pfLastBarSet[instIndex] = barSet[barSet.Count - 1];
				pfFullBarSet[instIndex] = null;
			}
		}
		#endregion

        private void GetInitialPointAndFigure()
		{
			// Both lists are rebuilt with exactly one entry per instrument, in key order, so they
			// line up with GetInstIndex; the newest-bar entries start null.
			pfLastBarSet.Clear();
			pfFullBarSet.Clear();
			if (useDaily)
			{
				// Get the last pf bars and display them
				foreach(BaseInst inst in instToSeries.Keys)
				{
					pfLastBarSet.Add(null);
					if (!inst.IsWatching || inst.DailyCache.Count == 0)
					{
						pfFullBarSet.Add(null);
						continue;
					}

					// The requested dates are mapped to the nearest daily cache indices, and a
					// range whose end is not after its start, or whose index is negative, yields
					// no bars.
					int targetStart = inst.DailyCache.IndexClosestToDate(requestedDtp.StartDate); 
					int targetEnd = inst.DailyCache.IndexClosestToDate(requestedDtp.EndDate); 
					if (targetEnd <= targetStart || targetEnd < 0 || targetStart < 0)
					{
						pfFullBarSet.Add(null);
						continue;
					}

					AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
					int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);

					pfFullBarSet.Add(pFMgr.BuildBarsFromCache(inst.DailyCache, targetStart, targetEnd, BarWidth.PFMethod, feedPrice, BarWidth.PFReversal));
				}
			}
			else
			{
				// Get the last pf bars and display them
				foreach(BaseInst inst in instToSeries.Keys)
				{
					pfLastBarSet.Add(null);
					if (!inst.IsWatching || inst.ZeroMinuteCache.Count == 0)
					{
						pfFullBarSet.Add(null);
						continue;
					}

					int startIndex = 0;
					int endIndex = 0;
					if (BarWindow.RefBarTime == DateTime.MaxValue)
					{
						// Start at the end
						endIndex = inst.ZeroMinuteCache.NewestIndex;
						// An end index of zero or less is treated as having no data.
						if (endIndex <= 0)
						{
							pfFullBarSet.Add(null);
							continue;
						}
						// For example, NewestIndex 5000 and requestedBarsBack 500 give a start of
						// 4500, raised to OldestIndex if that is later.
						startIndex = endIndex - requestedBarsBack;
						if (startIndex < inst.ZeroMinuteCache.OldestIndex)
						{
							startIndex = inst.ZeroMinuteCache.OldestIndex;
						}
					}
					else
					{
						// Get the index of the refbar and start BarsBack above it
						endIndex = inst.ZeroMinuteCache.IndexClosestToDate(BarWindow.RefBarTime);
						if (endIndex <= 0)
						{
							pfFullBarSet.Add(null);
							continue;
						}
						startIndex = endIndex - requestedBarsBack;
						if (startIndex < inst.ZeroMinuteCache.OldestIndex)
						{
							startIndex = inst.ZeroMinuteCache.OldestIndex;
						}

						// The end moves past the reference bar by the forward count plus one,
						// clamped to NewestIndex.
						endIndex += requestedBarsForward + 1;
						if (endIndex > inst.ZeroMinuteCache.NewestIndex)
						{
							endIndex = inst.ZeroMinuteCache.NewestIndex;
						}
					}

					AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
					int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);

					pfFullBarSet.Add(pFMgr.BuildBarsFromCache(inst.ZeroMinuteCache, startIndex, endIndex, BarWidth.PFMethod, feedPrice, BarWidth.PFReversal));
				}
			}
		}

        private void RebuildTime()
        {
            // The count is the number of instruments, and entries that are null still count, so
            // this is zero only when there are no instruments.
            if (pfFullBarSet.Count == 0)
            {
                timeMgr = null;
                return;
            }

            // One time manager is built over all instruments' bar sets, and Initialize must run
            // before its TimeArray or RefBarIndex are used.
            timeMgr = new PriceUnitTimeMgr(BarWindow, BarWidth, TimeKeeper, pfFullBarSet);
            timeMgr.Initialize();
        }

		[SuppressMessage("Microsoft.Usage", "CA1806", Justification="By design")]
		private void HandleDataResponse()
		{
			// Update the result set
			GetInitialPointAndFigure();

			// Now rebuilt the time manager
			RebuildTime();

			// Now update the data
			RebuildData();
		}

		internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs)
		{
			int instIndex = GetInstIndex(inst);
			if (instIndex < 0)
			{
				log.Error("BaseInst not found " + inst);
				return null;
			}
			
			BaseBar bar = eventArgs.CurBarCache[eventArgs.CurBar];

			// Let's see if we can update the Point and Figure at all
			PriceUnitBar lastBar = pfLastBarSet[instIndex];
			AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
			int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);

			// The last bar is passed by reference, and the result is a set of flags naming which
			// of its values changed.
			PointAndFigureMgr.ChangedVals changedVals = pFMgr.AddTick(ref lastBar, bar, BarWidth.PFMethod, feedPrice, BarWidth.PFReversal);
			if (changedVals == PointAndFigureMgr.ChangedVals.ERROR || changedVals == PointAndFigureMgr.ChangedVals.NONE)
			{
				return null;
			}
			else if (changedVals == PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED)
			{
				// Only a new bar replaces the stored reference; other changes leave the stored
				// entry as it is.
				pfLastBarSet[instIndex] = lastBar;
			}

			// We have an update, let's make it work for everyone else as well
			int targetIndex = timeMgr.InsertUpdateNewTick(lastBar.Time);
			if (InstEnums.IsNotANumber(targetIndex))
			{
				return null;
			}
			bool shouldSend = true;
			int refBarIndex = timeMgr.RefBarIndex;
			// Values are still written, but no event is returned for slots before the window; with
			// refBarIndex 120 and BarsBack 100, any target below 20 is silent.
			if (targetIndex < (refBarIndex - BarWindow.BarsBack))
			{
				shouldSend = false;
			}
            
			InstUpdateCollection instCollection = new InstUpdateCollection();
			foreach (BaseInst testInst in instToSeries.Keys)
			{
				InstEntry [] instEntries = null;
				InstUpdate instUpdate = null;
				if (shouldSend)
				{
					instEntries = GetInstEntries(testInst);
					instUpdate = new InstUpdate(testInst, instEntries);
				}

				foreach (TSCSeries series in instToSeries[testInst])
				{
					bool modifiedSeries = false;

					// Check to see if this is the instrument we need to update
					if (inst.Equals(testInst))
					{
						if (series.Descriptor == TSCDescriptor.PF_DIRECTION)
						{
							// Update the arrays to be big enough and fill with gap
							List<BaseFieldUpdate> fieldList = series.Vals;
							// The series grows with gaps up to and including the target slot, and
							// modifiedSeries is set only when the length changed.
							while (fieldList.Count <= targetIndex)
							{
								fieldList.Add(DirectionField.Gap);
								modifiedSeries = true;
							}

							// If the value is different than what we already have update it
							if ((changedVals & (PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED | PointAndFigureMgr.ChangedVals.DIRECTION_CHANGED)) != 0)
							{
								fieldList[targetIndex] = new DirectionField(lastBar.Dir);
							}
						}
						else
						{
							List<double> doubleList = series.DoubleVals;
							while (doubleList.Count <= targetIndex)
							{
								doubleList.Add(double.NaN);
								modifiedSeries = true;
							}

							switch (series.Descriptor.Id)
							{
							case TSCDescriptor.pitHighID:
								if ((changedVals & (PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED | PointAndFigureMgr.ChangedVals.HIGH_CHANGED)) != 0)
								{
									doubleList[targetIndex] = ScalePrice(lastBar.High(feedPrice), series.Descriptor, scale);
								}
								break;
							case TSCDescriptor.pitLowID:
								if ((changedVals & (PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED | PointAndFigureMgr.ChangedVals.LOW_CHANGED)) != 0)
								{
									doubleList[targetIndex] = ScalePrice(lastBar.Low(feedPrice), series.Descriptor, scale);
								}
								break;
							case TSCDescriptor.pitOpenID:
								if ((changedVals & (PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED | PointAndFigureMgr.ChangedVals.OPEN_CHANGED)) != 0)
								{
									doubleList[targetIndex] = ScalePrice(lastBar.Open, series.Descriptor, scale);
								}
								break;
							case TSCDescriptor.pitCloseID:
								if ((changedVals & (PointAndFigureMgr.ChangedVals.NEW_BAR_ADDED | PointAndFigureMgr.ChangedVals.CLOSE_CHANGED)) != 0)
								{
									doubleList[targetIndex] = ScalePrice(lastBar.Close, series.Descriptor, scale);
								}
								break;
							}
						}
					}

					if (shouldSend)
					{
						// int.MinValue is passed as the index here, in contrast to -1 in the full
						// replace.
						SeriesUpdate ssArgs = new SeriesUpdate(testInst, series, int.MinValue, modifiedSeries, instEntries);
                        instUpdate.Add(ssArgs);
					}
				}

				if (shouldSend)
				{
					instCollection.Add(instUpdate);
				}
			}
            
			if (!shouldSend)
			{
				return null;
			}

			return new DataEventArgs(timeMgr.TimeArray, instCollection, refBarIndex, DataEventArgs.DataEventType.UPDATE);
		}

		// We don't need to do anything for this case
		protected override DataEventArgs CheckNewBar()
		{
			// New bars arrive through AddTick, so there is nothing to check here.
			return null;
		}

		protected override bool RequiresZeroMinute
		{
			get								{ return false;	}
		}
		
		protected override bool WaitRequestOutstanding
		{
			get								{ return false;	}
		}
		
		protected override BaseInst.PrimitiveBarWidth PrimitiveBW
		{
			get
			{
				// Unlike useDaily, this reads BarWidth at every call.
				return (BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY) ? BaseInst.PrimitiveBarWidth.DAILY : BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
			}
		}

		protected override void OnBarCacheChanged(IAspenDisposable sender, object parms)
		{
			try
			{
				if (isDisposed)
				{
					return;
                }
                
                // A parms object of another type throws here and is logged by the catch below.
                BarCacheEventArgs eventArgs = (BarCacheEventArgs)parms;
				if (log.IsDebugEnabled)
				{
					log.Debug("OnBarCacheChanged called");
				}
				
				// First update our instrument cache
				UpdateInstEntries((BaseInst)sender, eventArgs.InstList);
				switch(eventArgs.ChangedVal)
				{
					case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
					case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
					{
						DataEventArgs deArgs = null;

						// Don't bother with cases where we have no data
						if (timeMgr == null)
						{
							return;
						}

						deArgs = AddTick((BaseInst)sender, eventArgs);
						if (deArgs != null)
						{
							tscParent.SendDataEventToStudiesAndParent(deArgs);
						}
						break;
					}
					case BarCacheEventArgs.ChangedVals.REPLACE:
					{
						// We don't need to worry about specific request ids here, as they're all in this object 
						if (eventArgs.RequestID == 0)
						{
							HandleDataResponse();
						}
                        break;
					}
					case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
					{
						if (log.IsDebugEnabled)
						{
							log.Debug("Got request satisfied: " + eventArgs);
						}

						// Find out if we've gotten all we need
						if (outstandingRqstIds.Count != 0)
						{
							// When the list is already empty, any satisfied event rebuilds
							// straight away.
							outstandingRqstIds.Remove(eventArgs.RequestID);
						}
						if (outstandingRqstIds.Count == 0)
						{
							HandleDataResponse();
						}

						break;
					}
					case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
					{
						// The date calculator is reset before the full re-request, so the new
						// round uses it.
						InitBarDateCalculator(sender as BaseInst);

                        RebuildAll();
						break;
					}
					default:
					{
						log.Error("Internal error: undefined changed val:" + eventArgs.ChangedVal);
						break;
					}
						
				}
			}
			catch(Exception e)
			{
                log.Warn("Sender:" + sender + ", parms:" + (parms != null ? parms.ToString() : null) + ", exception:" + e, e);
			}
		}

		/// <summary>
		/// Only logs; holiday changes do not alter the bars here.
		/// </summary>
		protected override void OnHolidayInfoChanged(IAspenDisposable sender, object parms)
		{
			if (isDisposed)
			{
				return;
			}

			if (log.IsDebugEnabled)
			{
				log.Debug("OnHolidayInfoChanged called");
			}
		}

		protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms)
		{
			if (isDisposed)
			{
				return;
			}

			if (log.IsDebugEnabled)
			{
				log.Debug("OnTimeZoneInfoChanged called");
			}

			// No reason to do anything if we have no data
			if (timeMgr != null && instToSeries.Count > 0)
			{
				// This is going to reset the times for all the data we have without requesting any new data for us
				SendDataReplaceUpdate(timeMgr.RefBarIndex);
			}
		}
		
		protected override void OnConnectionInfoChanged(IAspenDisposable sender, object parms)
		{
			if (isDisposed)
			{
				return;
			}

			if (log.IsDebugEnabled)
			{
				log.Debug("OnConnectionInfoChanged called");
			}
		
			// parms must be a ConState; states other than READY are ignored.
			ConnectionInfo.ConState connectState = (ConnectionInfo.ConState)parms;
			if (connectState == ConnectionInfo.ConState.READY)
			{
				// Re-request data
				outstandingRqstIds.Clear();
				foreach (BaseInst inst in instToSeries.Keys)
				{
					inst.ClearPreviousBarRequests(this);
				}
				RebuildAll();
			}
			
		}

		public override void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			// Tell everyone we're not interested anymore in listening.
			foreach (BaseInst inst in instToSeries.Keys)
			{
				// Watchers must be removed before the map is cleared, since afterwards the
				// instruments can no longer be enumerated.
				inst.RemoveBarCacheWatcher(this);
			}

			instToSeries.Clear();
			outstandingRqstIds.Clear();
			
			// This needs to be done last because of reentrancy issues
			TimeSeriesCache.TSCPFCounter--;
			base.Dispose();
		}

        #region dataHolders

        /// <summary>
        /// Nonzero ids from the latest round; HandleDataResponse runs when the list becomes empty.
        /// </summary>
        internal List<int> outstandingRqstIds;
        /// <summary>
        /// Null until the first data response; also cleared by ClearTimeManager and by RebuildTime
        /// when there are no instruments.
        /// </summary>
        internal PriceUnitTimeMgr timeMgr;
        private PointAndFigureMgr pFMgr;
		private bool useDaily;

		/// <summary>
		/// Start at 5 and double in CheckDataReRequest, capped through MAX_BARS_BACK_MULTIPLIER.
		/// </summary>
		private int barsBackMultiplier;
		private int barsForwardMultiplier;
		/// <summary>
		/// Requests made since the last InitialDataRequest, compared against MaxRqstCount.
		/// </summary>
		private int barRequestCount;
		
		// What we asked for most recently
		private int requestedBarsBack;
		private int requestedBarsForward;
		private DateTimePair requestedDtp;
		
		// How many bars we've gotten so far
		private int oldBarsBackFound;
		private int barsBackFound;
		private int oldBarsForwardFound;
		private int barsForwardFound;
		
		/// <summary>
		/// One entry per instrument in key order; null when there was no data or after
		/// BuildBarsFromInstrument moved its newest bar to pfLastBarSet.
		/// </summary>
		private List<List<PriceUnitBar>> pfFullBarSet;
		/// <summary>
		/// Newest point-and-figure bar per instrument, extended by AddTick as ticks arrive.
		/// </summary>
		private List<PriceUnitBar> pfLastBarSet;
        #endregion
	}
}
