/*
 * Builds price-unit bars with a RenkoMgr for each watched instrument, from either daily or
 * zero-minute bar caches, and publishes them to studies and the parent cache as series on one
 * shared time axis. A rebuild resets the request multipliers and asks every instrument for a bar
 * window. Once no requests remain outstanding, the bars are rebuilt from the caches, a time
 * manager is created from all instruments' bars, the series are refilled, and a REPLACE event is
 * sent. Each replace checks whether enough bars were found before and after the reference bar and,
 * if not, doubles a multiplier and requests again. Live ticks then extend the last retained bar
 * per instrument and emit UPDATE events.
 */
using System;
using System.Collections.Generic;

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

namespace SelreVel.Core.BaseCache.TimeSeries {
	/// <summary>
	/// Per-instrument state lives in lists indexed by the instrument's position in
	/// instToSeries.Keys, so fullBarSet, lastBarSet and that key order must stay in step.
	/// </summary>
	internal class TSCRenko : TSCBarTypeBase {
		#region Constants

		/// <summary>
		/// Cutoff for CheckDataReRequest on the zero-minute path: after this many checks since the
		/// last rebuild, a side is re-requested only while its found bar count keeps growing.
		/// </summary>
		private const int MAX_TICK_DATA_RQST_COUNT = 30;
		/// <summary>
		/// The same cutoff for the daily path.
		/// </summary>
		private const int MAX_DAILY_DATA_RQST_COUNT = 3;
		/// <summary>
		/// Upper bound on both multipliers: starting at 5 and doubling while below it, each reaches
		/// at most 1280 after 8 doublings.
		/// </summary>
		private const int MAX_BARS_BACK_MULTIPLIER = 1000;

		#endregion

		#region Variables

		/// <summary>
		/// Ids of bar requests still pending; when the last one is satisfied the bars are rebuilt.
		/// A request that returns id 0 is never stored.
		/// </summary>
		internal List<int> outstandingRqstIds;
		/// <summary>
		/// Null until a data response builds it; rebuilds, replace updates and tick handling return
		/// early while it is null.
		/// </summary>
		internal PriceUnitTimeMgr timeMgr;
		/// <summary>
		/// Builds bar lists from a cache range and extends the last bar tick by tick.
		/// </summary>
		private RenkoMgr renkoMgr;
		/// <summary>
		/// Fixed at construction; selects the daily-cache path over the zero-minute path for both
		/// requests and bar building.
		/// </summary>
		private bool useDaily;

		// data requesting variables
		private int barsBackMultiplier;
		/// <summary>
		/// Both multipliers start at 5 on each rebuild and scale the requested window;
		/// CheckDataReRequest doubles them while bars are short.
		/// </summary>
		private int barsForwardMultiplier;
		/// <summary>
		/// Number of CheckDataReRequest calls since the last InitialDataRequest, compared against
		/// MaxRqstCount.
		/// </summary>
		private int barRequestCount;
		/// <summary>
		/// Zero-minute bars asked for behind the reference time, BarsBack times barsBackMultiplier;
		/// GetInitialData reuses it to choose the cache start index.
		/// </summary>
		private int requestedBarsBack;
		/// <summary>
		/// Zero-minute bars asked for ahead of the reference time; GetInitialData adds it to the
		/// reference index.
		/// </summary>
		private int requestedBarsForward;
		/// <summary>
		/// The old counts hold the previous check's results, so growth can be detected once the
		/// cutoff is reached.
		/// </summary>
		private int oldBarsBackFound;
		/// <summary>
		/// Bars up to and including the reference bar at the last check.
		/// </summary>
		private int barsBackFound;
		private int oldBarsForwardFound;
		/// <summary>
		/// Bars after the reference bar at the last check.
		/// </summary>
		private int barsForwardFound;
		/// <summary>
		/// Date range asked for on the daily path; GetInitialData reads its start and end to locate
		/// cache indexes.
		/// </summary>
		private DateTimePair requestedDtp;

		// data containers created from requested prices and then converted to a BarTimeMgr and ChartDataMgr
		private List<List<PriceUnitBar>> fullBarSet;
		/// <summary>
		/// fullBarSet holds one bar list, or null, per instrument; this holds the most recent bar
		/// per instrument, kept after the full list is released, and AddTick extends it.
		/// </summary>
		private List<PriceUnitBar> lastBarSet;

		#endregion

		#region Constructors

		internal TSCRenko(TimeSeriesCache tscParent)
			: base(tscParent) {
			this.outstandingRqstIds = new List<int>();
			this.renkoMgr = new RenkoMgr();

			this.fullBarSet = new List<List<PriceUnitBar>>();
			this.lastBarSet = new List<PriceUnitBar>();

			this.useDaily = (BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY);
			// Paired with the decrement in Dispose.
			TimeSeriesCache.TSCRenkoCounter++;
		}

		#endregion

		#region Methods

		#region Base Class Overrides

		internal override void BarWindowChanged() {
			// A window change starts a fresh request cycle with reset multipliers instead of
			// reusing current bars.
			this.RebuildAll();
		}

		/// <summary>
		/// Data rule changes need no action here.
		/// </summary>
		internal override void DataRulesChanged() {
		}

		protected override void ClearTimeManager() {
			// Until the next data response, rebuilds and tick handling return early.
			this.timeMgr = null;
		}

		protected override void RebuildAll() {
			InitialDataRequest();
		}

		protected override void RebuildData() {
			try {
				if (log.IsDebugEnabled) {
					log.Debug("RebuildData called");
				}

				// With no instruments, studies get a CLEAR event with no time array, and nothing
				// is built.
				if (this.instToSeries.Count == 0) {
					DataEventArgs dea = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
					this.tscParent.SendDataEventToStudiesAndParent(dea);						// pass on the new data event
					return;
				}
				if (this.timeMgr == null) {
					return;
				}

				foreach (BaseInst inst in this.instToSeries.Keys) {
					List<TSCSeries> serList = this.instToSeries[inst];
					for (int i = 0; i < serList.Count; ++i) {
						serList[i] = new TSCSeries(serList[i].Descriptor);		// this clears the stored data
					}
					// Instruments that are not watching keep empty series.
					if (inst.IsWatching) {
						this.BuildBarsFromInstrument(inst);
					}
				}
				// This also runs CheckDataReRequest, which may start another request round.
				this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
			} catch (Exception e) {
				log.Warn(e.StackTrace, e);
			}
		}

		protected override void SendDataReplaceUpdate() {
			if (this.timeMgr != null) {
				this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
			}
		}

		private void InitialDataRequest() {
			// Resets the request state so the window is widened from scratch.
			this.barsBackMultiplier = 5;
			this.barsForwardMultiplier = 5;
			this.barRequestCount = 0;
			this.requestedDtp = null;
			this.RequestData();
		}

		// we get a smaller value from the client cache if we are pulling day bars
		private int MaxRqstCount {
			// Governs the cutoff in CheckDataReRequest: 30 checks on the zero-minute path, 3 on
			// the daily path.
			get {
				if (!this.useDaily) {
					return MAX_TICK_DATA_RQST_COUNT;
				}
				return MAX_DAILY_DATA_RQST_COUNT;
			}
		}

		/// <summary>
		/// our concern here is only to get more data than that the client cache stores
		/// </summary>
		private void CheckDataReRequest(int refBarIndex) {
			// in the original method, barsback found grows with every data request, but very slowly at that :(
			// we ignore this and cut off our data requests once past the max rqst count.
			bool cutoffDataRqsts = barRequestCount++ >= MaxRqstCount;

			// Example: with 100 times and reference index 79, 80 bars are found back and 20
			// forward.
			this.barsBackFound = refBarIndex + 1;
			this.barsForwardFound = this.timeMgr.TimeArray.Count - refBarIndex - 1;

			// Because of the post-increment, the first MaxRqstCount checks are never cut off and
			// both flags stay true. After that, a side counts as improved only if its found count
			// grew since the previous check.
			bool backImproved = (this.barsBackFound > this.oldBarsBackFound) || !cutoffDataRqsts;
			bool foreImproved = (this.barsForwardFound > this.oldBarsForwardFound) || !cutoffDataRqsts;
			this.oldBarsBackFound = this.barsBackFound;
			this.oldBarsForwardFound = this.barsForwardFound;

			bool dataRequired = false;
			// we want to re-request the data
			// are we not completely satisfied?
			if ((BarWindow.BarsBack > this.barsBackFound) && backImproved && (this.barsBackMultiplier < MAX_BARS_BACK_MULTIPLIER)) {
				// we need to get more data than that provided
				this.barsBackMultiplier *= 2;
				// The back side is widened only while BarsBack exceeds what was found and the
				// multiplier is still under the cap.
				dataRequired = true;
			}
			// Forward widening applies only to a window anchored at a set reference time. With
			// RefBarTime at MaxValue, the window ends at the newest data.
			if ((BarWindow.RefBarTime != DateTime.MaxValue) && (BarWindow.BarsForward > this.barsForwardFound) && (foreImproved) && (this.barsForwardMultiplier < MAX_BARS_BACK_MULTIPLIER)) {
				// we need more forward / same time when we started out
				this.barsForwardMultiplier *= 2;
				dataRequired = true;
			}
			// if we need more we resend the data request with updated multipliers
			if (dataRequired) {
				// The next satisfied round comes back here through HandleDataResponse and
				// SendDataReplaceUpdate.
				this.RequestData();
			}
		}

		/// <summary>
		/// ensure we are not getting too much data from the account date
		/// </summary>
		private int DaysSanityCheck(int days) {
			// Clamps a day offset to plus or minus 54900, so the requested start or end stays
			// bounded however large the multiplier grows.
			if (days < -54900) {
				days = -54900;
			} else if (days > 54900) {
				days = 54900;
			}
			return days;
		}

		private void RequestData() {
			if (log.IsDebugEnabled) {
				log.Debug("RequestData called");
			}

			if (this.instToSeries.Count > 0) {
				// Pending ids and each instrument's earlier requests are cleared before the new
				// round is issued.
				this.outstandingRqstIds.Clear();
				foreach (BaseInst inst in this.instToSeries.Keys) {
					inst.ClearPreviousBarRequests(this);
				}

				// The daily path turns the window into a date range; the zero-minute path requests
				// bar counts.
				if (this.useDaily) {
					DateTime now;
					if (BarWindow.RefBarTime == DateTime.MaxValue) {
						now = TimeKeeper.UtcNow;
						DateTime refDate = now.Date;
						// Evaluated left to right in integers: with multiplier 5 and BarsBack 100,
						// -35 / 5 gives -7, and times 100 gives -700 days before today's UTC date.
						int daysBack = this.DaysSanityCheck(-barsBackMultiplier * 7 / 5 * BarWindow.BarsBack);
						DateTime start = refDate.AddDays(daysBack);
						this.requestedDtp = new DateTimePair(start, refDate);
					} else {
						// For an anchored window, start and end are offsets from the reference
						// bar's date, computed the same way; the forward offset uses
						// barsForwardMultiplier and BarsForward.
						int daysBack = this.DaysSanityCheck(-barsBackMultiplier * 7 / 5 * BarWindow.BarsBack);
						DateTime start = BarWindow.RefBarTime.Date.AddDays(daysBack);
						int daysForward = this.DaysSanityCheck(this.barsForwardMultiplier * 7 / 5 * BarWindow.BarsForward);
						DateTime end = BarWindow.RefBarTime.Date.AddDays(daysForward);
						this.requestedDtp = new DateTimePair(start, end);
					}

					this.RequestDailyCoreData();
				} else {
					this.RequestZeroCoreData();
				}
			}
		}

		private void RequestDailyCoreData() {
			foreach (BaseInst inst in this.instToSeries.Keys) {
				// Every instrument is asked for the same date range.
				int id = inst.RequestBars(this, this.requestedDtp.StartDate, this.requestedDtp.EndDate, BaseInst.PrimitiveBarWidth.DAILY);
				if (id != 0) {
					this.outstandingRqstIds.Add(id);
				}
			}
		}

		private void RequestZeroCoreData() {
			foreach (BaseInst inst in this.instToSeries.Keys) {
				// Back and forward windows are requested separately, each anchored at RefBarTime;
				// a side with zero bars is not requested.
				if (BarWindow.BarsBack != 0) {
					// Example: BarsBack 50 with multiplier 20 asks for 1000 bars back.
					this.requestedBarsBack = BarWindow.BarsBack * barsBackMultiplier;
					BarWindowState bws = new BarWindowState(BarWindow.RefBarTime, this.requestedBarsBack, 0);
					int id = inst.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);			// clients need to know when all data has been delivered
					if (id != 0) {
						this.outstandingRqstIds.Add(id);
					}
				}

				if (BarWindow.BarsForward != 0) {
					this.requestedBarsForward = BarWindow.BarsForward * barsForwardMultiplier;
					BarWindowState bws = new BarWindowState(BarWindow.RefBarTime, 0, this.requestedBarsForward);
					int id = inst.RequestBarWindow(this, bws, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);			// clients need to know when all data has been delivered
					if (id != 0) {
						this.outstandingRqstIds.Add(id);
					}
				}
			}
		}

		private void SendDataReplaceUpdate(int refBarIndex) {
			if (this.timeMgr == null || this.instToSeries.Count == 0) {
				return;
			}

			// Builds one InstUpdate per instrument, with a SeriesUpdate for each of its series,
			// flagging every series as replaced.
			InstUpdateCollection iuc = new InstUpdateCollection();
			foreach (BaseInst inst in this.instToSeries.Keys) {
				InstEntry[] entries = this.GetInstEntries(inst);
				InstUpdate iu = new InstUpdate(inst, entries);

				foreach (TSCSeries ser in this.instToSeries[inst])
				{
					SeriesUpdate su = new SeriesUpdate(inst, ser, -1, true, entries);
					iu.Add(su);
				}
				iuc.Add(iu);
			}

			if (iuc.Count > 0) {
				DataEventArgs dea = new DataEventArgs(this.timeMgr.TimeArray, iuc, refBarIndex, DataEventArgs.DataEventType.REPLACE);
				this.tscParent.SendDataEventToStudiesAndParent(dea);						// pass on the new data event
			}
			// This runs after every replace, so each replace counts toward MaxRqstCount and may
			// trigger another request.
			this.CheckDataReRequest(refBarIndex);
		}

		private int GetInstIndex(BaseInst inst) {
			// Returns the instrument's position in the key enumeration, which indexes fullBarSet
			// and lastBarSet, or -1 when it is absent.
			int instIndex = -1;
			int cur = 0;
			foreach (BaseInst barrel in this.instToSeries.Keys) {
				if (barrel == inst) {
					instIndex = cur;
					break;
				}
				++cur;
			}
			return instIndex;
		}

		private void BuildBarsFromInstrument(BaseInst inst) {
			int instIndex = this.GetInstIndex(inst);
			if (instIndex < 0) {
				log.Error("BaseInst not found " + inst);
				return;
			}
			// Null when GetInitialData found no usable range, or after a previous build released
			// the list.
			List<PriceUnitBar> fbs = this.fullBarSet[instIndex];
			if (fbs == null || fbs.Count == 0) {
				return;
			}

			foreach (TSCSeries serie in this.instToSeries[inst]) {
				// Each series first gets one placeholder per time slot, Gap for direction and NaN
				// for prices, so bars can be written by index and unmatched slots stay empty.
				for (int i = 0; i < this.timeMgr.TimeArray.Count; ++i) {
					if (serie.Descriptor == TSCDescriptor.PF_DIRECTION) {
						serie.Vals.Add(DirectionField.Gap);
					} else {
						serie.DoubleVals.Add(double.NaN);
					}
				}

				foreach (PriceUnitBar pub in fbs) {
					// The binary search needs TimeArray sorted under AspenDate.DTC; a negative
					// result means the bar's time has no slot, and that bar is skipped.
					int timei = this.timeMgr.TimeArray.BinarySearch(pub.Time, AspenDate.DTC);		// fast and easy way to find date match
					if (timei >= 0) {
						if (pub.Time != this.timeMgr.TimeArray[timei]) {
							log.Error("Internal error matching time: " + pub.Time + " vs " + this.timeMgr.TimeArray[timei]);
						} else {
							AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
							// Box price in feed units for this instrument's scale, which High and
							// Low take as an argument.
							int feedPrice = PriceUnitBar.ComputeFeedPrice(BarWidth.PFBoxSize, scale);

							// Each series takes one field of the bar, chosen by its descriptor id.
							switch (serie.Descriptor.Id) {
								case TSCDescriptorDefines.PF_HIGH_ID: {
										serie.DoubleVals[timei] = ScalePrice(pub.High(feedPrice), serie.Descriptor, scale);;
									}
									break;
								case TSCDescriptorDefines.PF_LOW_ID: {
										serie.DoubleVals[timei] = ScalePrice(pub.Low(feedPrice), serie.Descriptor, scale);;
									}
									break;
								case TSCDescriptorDefines.PF_CLOSE_ID: {
										serie.DoubleVals[timei] = ScalePrice(pub.Close, serie.Descriptor, scale);;
									}
									break;
								case TSCDescriptorDefines.PF_OPEN_ID: {
										serie.DoubleVals[timei] = ScalePrice(pub.Open, serie.Descriptor, scale);;
									}
									break;
								case TSCDescriptorDefines.PF_DIRECTION_ID: {
										serie.Vals[timei] = new DirectionField(pub.Dir);
										break;
									}
							}
						}
					}
				}
			}

			// Only the last bar is kept for tick updates and the full list is released. With a
			// single bar, the list stays and lastBarSet keeps its null.
			if (fbs.Count > 1) {
				this.lastBarSet[instIndex] = fbs[fbs.Count - 1];				// make a copy to put away for safekeeping
				this.fullBarSet[instIndex] = null;							// empty out the full barset
			}
		}

		private void GetInitialData() {
			// Both lists are rebuilt with exactly one entry per instrument in key order, matching
			// the index mapping of GetInstIndex.
			this.lastBarSet.Clear();
			this.fullBarSet.Clear();

			if (this.useDaily) {
				foreach (BaseInst inst in instToSeries.Keys) {
					lastBarSet.Add(null);

					// our watching check prevents us from attempting to access null caches
					if (!inst.IsWatching || inst.DailyCache.Count == 0) {
						fullBarSet.Add(null);
					} else {
						// Finds the cache indexes closest to the requested start and end dates.
						// The range is dropped unless the end index is after the start index and
						// both are non-negative.
						int oldBarIndex = inst.DailyCache.IndexClosestToDate(requestedDtp.StartDate);
						int refBarIndex = inst.DailyCache.IndexClosestToDate(requestedDtp.EndDate);
						if (refBarIndex <= oldBarIndex || refBarIndex < 0 || oldBarIndex < 0) {
							fullBarSet.Add(null);
							continue;
						}

						AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
						int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);
						// Reversal and open cutoff are taken as percentages of the box price. For
						// example, feedPrice 250 with PFReversal 300 gives 750, and OpenPercent 0
						// gives a cutoff of 1 through the Math.Max floor.
						int reversalAmount = (feedPrice * BarWidth.PFReversal / 100);
						int cutoffAmount = Math.Max(1, feedPrice * BarWidth.OpenPercent / 100);

						fullBarSet.Add(renkoMgr.BuildBarsFromCache(inst.DailyCache, oldBarIndex, refBarIndex,
							BarWidth.PFMethod, feedPrice, reversalAmount, cutoffAmount));
					}
				}
			} else {
				foreach (BaseInst inst in instToSeries.Keys) {
					lastBarSet.Add(null);

					// our watching check prevents us from attempting to access null caches
					if (!inst.IsWatching || inst.ZeroMinuteCache.Count == 0) {
						fullBarSet.Add(null);
					} else {
						int oldBarIndex = 0;
						int refBarIndex = 0;

						if (BarWindow.RefBarTime == DateTime.MaxValue) {			// if max we want the most current bar returned
							refBarIndex = inst.ZeroMinuteCache.NewestIndex;
							// An index of 0 or less yields no bars for this instrument.
							if (refBarIndex <= 0) {
								fullBarSet.Add(null);
								continue;
							}
							// Example: newest index 800 with 300 bars requested back starts at
							// 500, or at OldestIndex if that is later.
							oldBarIndex = refBarIndex - this.requestedBarsBack;
							if (oldBarIndex < inst.ZeroMinuteCache.OldestIndex) {
								oldBarIndex = inst.ZeroMinuteCache.OldestIndex;	// handle case when we run out of bars in the request
							}
						} else {													// return usual case result for indexToFind
							refBarIndex = inst.ZeroMinuteCache.IndexClosestToDate(BarWindow.RefBarTime);
							if (refBarIndex <= 0) {
								fullBarSet.Add(null);
								continue;
							}
							oldBarIndex = refBarIndex - this.requestedBarsBack;
							if (oldBarIndex < inst.ZeroMinuteCache.OldestIndex) {
								oldBarIndex = inst.ZeroMinuteCache.OldestIndex;	// handle case when we run out of bars in the request
							}

							refBarIndex = refBarIndex + this.requestedBarsForward + 1;	// plus 1 to cover the requested time
							// Example: closest index 500 and 50 bars forward give 551; with newest
							// index 520 the range ends at 520.
							if (refBarIndex > inst.ZeroMinuteCache.NewestIndex) {
								refBarIndex = inst.ZeroMinuteCache.NewestIndex;
							}
						}

						AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
						int feedPrice = PriceUnitBar.ComputeFeedPrice(BarWidth.PFBoxSize, scale);
						int reversalAmount = (feedPrice * BarWidth.PFReversal / 100);
						int cutoffAmount = Math.Max(1, feedPrice * BarWidth.OpenPercent / 100);

						fullBarSet.Add(renkoMgr.BuildBarsFromCache(inst.ZeroMinuteCache, oldBarIndex, refBarIndex, 
							BarWidth.PFMethod, feedPrice, reversalAmount, cutoffAmount));
					}
				}
			}
		}

		private void RebuildTime() {
			// Empty only when there are no instruments; null entries still produce a time manager.
			if (this.fullBarSet.Count == 0) {
				this.timeMgr = null;
				return;
			}
			// Built from all bar sets together, so every instrument's series is laid out against
			// the same TimeArray.
			this.timeMgr = new PriceUnitTimeMgr(this.BarWindow, this.BarWidth, this.TimeKeeper, this.fullBarSet);
			this.timeMgr.Initialize();
		}

		private void HandleDataResponse() {
			// Order matters: first the bar sets, then the time manager from them, then the series
			// filled against its TimeArray.
			this.GetInitialData();
			this.RebuildTime();
			this.RebuildData();
		}

		internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs) {
			int instIndex = this.GetInstIndex(inst);
			if (instIndex < 0) {
				log.Error("BaseInst not found " + inst);
				return null;
			}

			// make our bar from the tick
			BaseBar tick = (BaseBar) eventArgs.CurBarCache[eventArgs.CurBar];
			// The last retained bar; renkoMgr.AddTick may swap it for a new bar through the ref
			// argument.
			PriceUnitBar pub = this.lastBarSet[instIndex];

			AspenScale scale = AspenScale.scaleFactory(inst.InstData.Scale);
			int feedPrice = PointAndFigureMgr.ComputeFeedPrice(BarWidth.PFBoxSize, scale);
			int reversalAmount = (feedPrice * BarWidth.PFReversal / 100);
			int cutoffAmount = Math.Max(1, feedPrice * BarWidth.OpenPercent / 100);
			RenkoMgr.ChangedVals changedVals;

			// Reference index taken before this tick's inserts, used both for the relevance test
			// and for the returned event.
			int oldRefBarIndex = this.timeMgr.RefBarIndex;
			bool postChange = false;
			bool relevantChange = true;
			// A single tick can produce several changes in sequence, so AddTick is called
			// repeatedly until it reports NONE. An ERROR on any pass returns with no
			// event.
			do {
				changedVals = renkoMgr.AddTick(ref pub, tick, BarWidth.PFMethod, feedPrice, reversalAmount, cutoffAmount);
				if (changedVals == RenkoMgr.ChangedVals.ERROR) {
					return null;
				}
				if (changedVals == RenkoMgr.ChangedVals.NONE) {
					break;
				}
				if (changedVals == RenkoMgr.ChangedVals.NEW_BAR_ADDED) {
					// A newly opened bar becomes the retained bar for later ticks.
					this.lastBarSet[instIndex] = pub;
				}
				// Column of the bar's time in TimeArray, inserted if the time is new.
				int newColumnNum = this.timeMgr.InsertUpdateNewTick(pub.Time);
				if (InstEnums.IsNotANumber(newColumnNum)) {
					return null;
				}
				// Example: with reference index 200 and BarsBack 100, column 99 is not relevant.
				// The series are still updated, but no event is returned.
				if (newColumnNum < oldRefBarIndex - this.BarWindow.BarsBack) {
					relevantChange = false;
				}

				foreach (BaseInst barrel in this.instToSeries.Keys) {
					foreach (TSCSeries serie in this.instToSeries[barrel]) {
						// Only the tick's instrument changes; other instruments' series are left
						// as they are.
						if (inst.Equals(barrel)) {
							if (serie.Descriptor == TSCDescriptor.PF_DIRECTION) {
								List<BaseFieldUpdate> tempDir = serie.Vals;
								// Grows the list up to the column; any growth sets postChange for
								// the event.
								while (tempDir.Count <= newColumnNum) {
									tempDir.Add(DirectionField.Gap);
									postChange = true;
								}
								// ChangedVals is tested as bit flags: a field is rewritten only
								// when its own flag or NEW_BAR_ADDED is set.
								if ((changedVals & (RenkoMgr.ChangedVals.NEW_BAR_ADDED 
									| RenkoMgr.ChangedVals.DIRECTION_CHANGED)) != 0) {

									tempDir[newColumnNum] = new DirectionField(pub.Dir);
								}
							} else {
								List<double> tempDoub = serie.DoubleVals;
								while (tempDoub.Count <= newColumnNum) {
									tempDoub.Add(double.NaN);
									postChange = true;
								}

								switch (serie.Descriptor.Id) {
									case TSCDescriptorDefines.PF_HIGH_ID: {
											if ((changedVals & (RenkoMgr.ChangedVals.NEW_BAR_ADDED 
												| RenkoMgr.ChangedVals.HIGH_CHANGED)) != 0) {

												tempDoub[newColumnNum] = ScalePrice(pub.High(feedPrice), serie.Descriptor, scale);;
											}
										}
										break;
									case TSCDescriptorDefines.PF_LOW_ID: {
											if ((changedVals & (RenkoMgr.ChangedVals.NEW_BAR_ADDED 
												| RenkoMgr.ChangedVals.LOW_CHANGED)) != 0) {

												tempDoub[newColumnNum] = ScalePrice(pub.Low(feedPrice), serie.Descriptor, scale);;
											}
										}
										break;
									case TSCDescriptorDefines.PF_OPEN_ID: {
											if ((changedVals & (RenkoMgr.ChangedVals.NEW_BAR_ADDED 
												| RenkoMgr.ChangedVals.OPEN_CHANGED)) != 0) {

												tempDoub[newColumnNum] = ScalePrice(pub.Open, serie.Descriptor, scale);;
											}
										}
										break;
									case TSCDescriptorDefines.PF_CLOSE_ID: {
											if ((changedVals & (RenkoMgr.ChangedVals.NEW_BAR_ADDED 
												| RenkoMgr.ChangedVals.CLOSE_CHANGED)) != 0) {

												tempDoub[newColumnNum] = ScalePrice(pub.Close, serie.Descriptor, scale);;
											}
										}
										break;
								}
							}
						}
					}
				}
			} while (changedVals != RenkoMgr.ChangedVals.NONE);

			if (!relevantChange) {
				return null;
			}

			InstUpdateCollection iuc = new InstUpdateCollection();
			foreach (BaseInst barrel in this.instToSeries.Keys) {
				InstEntry[] entries = this.GetInstEntries(barrel);
				InstUpdate iu = new InstUpdate(barrel, entries);

				foreach (TSCSeries ser in this.instToSeries[barrel]) {
					// Every instrument's series is included, carrying postChange, whether or not
					// that instrument was touched.
					SeriesUpdate su = new SeriesUpdate(barrel, ser, Int32.MinValue, postChange, entries);
					iu.Add(su);
				}
				iuc.Add(iu);
			}
			return new DataEventArgs(this.timeMgr.TimeArray, iuc, oldRefBarIndex, DataEventArgs.DataEventType.UPDATE);
		}

		protected override DataEventArgs CheckNewBar() {
			return null;					// filler, PF is never incremental
		}

		protected override bool RequiresZeroMinute {
			get {
				return false;
			}
		}

		protected override bool WaitRequestOutstanding {
			get {
				return false;
			}
		}

		protected override BaseInst.PrimitiveBarWidth PrimitiveBW {
			get {
				// Read from BarWidth on each call, whereas useDaily is fixed at construction.
				if (this.BarWidth.PFMethod == BarWidthVal.PointAndFigureMethod.DAILY) {
					return BaseInst.PrimitiveBarWidth.DAILY;
				} else {
					return BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
				}
			}
		}

		protected override void OnBarCacheChanged(IAspenDisposable sender, object parms) {
			try {
				if (this.isDisposed) {
					return;
				}

				BarCacheEventArgs bcea = (BarCacheEventArgs) parms;

				if (log.IsDebugEnabled) {
					log.Debug("OnBarCacheChanged called");
				}

				// Instrument entries are refreshed before any event is handled.
				this.UpdateInstEntries((BaseInst) sender, bcea.InstList);

				switch (bcea.ChangedVal) {
					case BarCacheEventArgs.ChangedVals.REPLACE: {
							// Only a REPLACE with request id 0 rebuilds here; completion of our
							// own requests is handled under REQUEST_SATISFIED.
							if (bcea.RequestID == 0) {
								this.HandleDataResponse();
							}
							break;
						}
					case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
					case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED: {							// time based or incremental
							DataEventArgs rv = null;
							// Ticks arriving before the first data response are dropped.
							if (this.timeMgr == null) {
								return;
							}
							rv = this.AddTick((BaseInst) sender, bcea);

							if (rv != null) {
								this.tscParent.SendDataEventToStudiesAndParent(rv);	// pass on the new data event
							}
							break;
						}
					case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED: {
							if (log.IsDebugEnabled) {
								log.Debug("Got request satisfied: " + bcea);
							}

							// An unknown id leaves the list unchanged. An empty list, including
							// one where every request returned id 0, makes any satisfied notice
							// trigger a rebuild.
							if (this.outstandingRqstIds.Count != 0) {
								this.outstandingRqstIds.Remove(bcea.RequestID);
							}
							if (this.outstandingRqstIds.Count == 0) {
								this.HandleDataResponse();
							}
							break;
						}
					case BarCacheEventArgs.ChangedVals.VOCV_CHANGED: {
							// Recalculates bar dates for the instrument, then starts a fresh
							// request cycle.
							this.InitBarDateCalculator(sender as BaseInst);
							this.RebuildAll();
							break;
						}
					default: {
							log.Error("Internal error: undefined changed val:" + bcea.ChangedVal);
							break;
						}
				}
			} catch (Exception e) {
				// Exceptions are logged and not rethrown.
				log.Warn("Sender:" + sender + ", parms:" + parms + ", exception:" + e, e);
			}
		}

		protected override void OnHolidayInfoChanged(IAspenDisposable sender, object parms) {
			if (this.isDisposed) {
				return;
			}

			// Holiday changes are only logged.
			if (log.IsDebugEnabled) {
				log.Debug("OnHolidayInfoChanged called");
			}
		}

		protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms) {
			if (this.isDisposed) {
				return;
			}

			if (log.IsDebugEnabled) {
				log.Debug("OnTimeZoneInfoChanged called");
			}

			if (this.timeMgr != null && this.instToSeries.Count > 0) {
				// Resends the current data; this also runs CheckDataReRequest.
				this.SendDataReplaceUpdate(this.timeMgr.RefBarIndex);
			}
		}

		protected override void OnConnectionInfoChanged(IAspenDisposable sender, object parms) {
			if (this.isDisposed) {
				return;
			}

			if (log.IsDebugEnabled) {
				log.Debug("OnConnectionInfoChanged called");
			}

			// On READY, pending requests are dropped and a fresh cycle starts.
			if (((ConnectionInfo.ConState) parms) == ConnectionInfo.ConState.READY) {
				this.outstandingRqstIds.Clear();
				foreach (BaseInst inst in this.instToSeries.Keys) {
					inst.ClearPreviousBarRequests(this);
				}
				this.RebuildAll();
			}
		}

		#region IDisposable Members
		public override void Dispose() {
			if (this.isDisposed) {
				return;
			}

			foreach (BaseInst inst in this.instToSeries.Keys) {
				// Each instrument stops notifying this cache before the map is cleared, since the
				// loop needs the keys.
				inst.RemoveBarCacheWatcher(this);
			}
			this.instToSeries.Clear();
			this.outstandingRqstIds.Clear();

			TimeSeriesCache.TSCRenkoCounter--;

			base.Dispose();
		}
		#endregion

		#endregion

		#endregion
	}
}
