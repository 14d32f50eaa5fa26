using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;

namespace SelreVel.Core.API.TimeAndSales {

	/// <summary>
	/// Keeps the tick window and line list for one instrument. All state changes run on the core
	/// delegate queue; public methods only enqueue work, and results reach the client as
	/// TimeAndSalesEventArgs.
	/// </summary>
	public class TimeAndSalesHandler : IBarCacheWatcher, IAspenDisposable {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// PRUNE_INTERVAL_MINUTES = 5
		/// </summary>
		private const int PRUNE_INTERVAL_MINUTES = 5;

		/// <summary>
		/// Reset to TIME_AND_SALES and switched to ZERO_MINUTE by changeBarCacheToZeroMinute on
		/// each tick request.
		/// </summary>
		BaseInst.PrimitiveBarWidth PBW = BaseInst.PrimitiveBarWidth.TIME_AND_SALES;
		private readonly CoreMain coreMain;
		private readonly DispatcherObject objectToNotify;
		private LineList linesList = null;
		private BaseInst inst = null;
		private SelreVel.Core.API.Price.AspenScale aspenScale = null;
		private FilterState filterState = null;
		private LineWindowState lineWindow = null;
		/// <summary>
		/// Stays MaxValue until SetLineWindowIntraday has run for an instrument.
		/// </summary>
		private DateTime intradayTradingDate = DateTime.MaxValue;
		private DateTime intradayNextOpeningTime = DateTime.MaxValue;
		private IDictionary<int, BarWindowState> outstandingRequests = null;
		private BarWindowState lastRequestMade = null;
		private IDictionary<int, BarWindowState> findOutstandingRequests = null;
		private BarWindowState findLastRequestMade = null;
		private const int FIND_PRICE_BARS_START = 1000;
		private const int FIND_PRICE_BARS_MULTIPLIER = 2;
		private const int FIND_PRICE_BARS_TERMINAL = 50000;
		private FindPriceParms findPriceParms = null;
		private readonly TimeAndSalesEventHandler tsEventHandler;
		private DQDelegate barCacheDelegate;
		private DQDelegate TimeZoneInfoDelegate;
		private DQDelegate ConnectionInfoChangedDelegate;
		private DQDelegate setLineWindowDelegate;
		private DQDelegate instChangeDelegate;
		private DQDelegate startWatchingDelegate;
		private DQDelegate endWatchingDelegate;
		private DQDelegate setFilterDelegate;
		private DQDelegate sendReplaceEventDelegate;
		private DQDelegate findPriceDelegate;
		private DateTime nextPruneTime;
		/// <summary>
		/// Can be null; used in replay mode only
		/// </summary>
		private readonly DelegateQueue ownQueue = null;

		/// <summary>
		/// Ctor
		/// </summary>
		/// <param name="tsEventHandler"></param>
		/// <param name="caller"></param>
		public TimeAndSalesHandler(TimeAndSalesEventHandler tsEventHandler, object caller)
			: this(UberMgr.Instance.CoreMain, tsEventHandler, caller) {
		}

		/// <summary>
		/// Ctor for replay
		/// </summary>
		/// <param name="coreMain"></param>
		/// <param name="tsEventHandler"></param>
		/// <param name="barQueue"></param>
		/// <param name="caller"></param>
		public TimeAndSalesHandler(CoreMain coreMain, TimeAndSalesEventHandler tsEventHandler, DelegateQueue barQueue, object caller)
			: this(coreMain, tsEventHandler, caller) {
			ownQueue = barQueue;
		}

		/// <summary>
		/// Ctor for live
		/// </summary>
		/// <param name="coreMain"></param>
		/// <param name="tsEventHandler"></param>
		/// <param name="caller"></param>
		public TimeAndSalesHandler(CoreMain coreMain, TimeAndSalesEventHandler tsEventHandler, object caller) {
			try {
				this.coreMain = coreMain;
				this.tsEventHandler = tsEventHandler;
				// When the caller is not a DispatcherObject, this is null and events are delivered
				// synchronously.
				this.objectToNotify = caller as DispatcherObject; // Could be null
				lineWindow = new LineWindowState();
				filterState = new FilterState();
				intradayTradingDate = DateTime.MaxValue;
				intradayNextOpeningTime = DateTime.MaxValue;
				this.outstandingRequests = new Dictionary<int, BarWindowState>();
				this.findOutstandingRequests = new Dictionary<int, BarWindowState>();

				this.barCacheDelegate = new DQDelegate(OnBarCacheChanged);
				this.TimeZoneInfoDelegate = new DQDelegate(OnTimeZoneInfoChanged);
				coreMain.GlobalEvents.Register(this, GlobalEvent.GlobalEvents.EventVals.TIMEZONE, TimeZoneInfoDelegate);
				this.ConnectionInfoChangedDelegate = new DQDelegate(OnConnectionChanged);
				coreMain.GlobalEvents.Register(this, GlobalEvent.GlobalEvents.EventVals.CONNECTION, ConnectionInfoChangedDelegate);

				this.startWatchingDelegate = new DQDelegate(DoStartWatching);
				this.endWatchingDelegate = new DQDelegate(DoEndWatching);
				this.setFilterDelegate = new DQDelegate(DoSetFilters);
				this.setLineWindowDelegate = new DQDelegate(DoSetLineWindow);
				this.instChangeDelegate = new DQDelegate(DoInstChange);
				this.sendReplaceEventDelegate = new DQDelegate(DoSendReplaceEvent);
				this.findPriceDelegate = new DQDelegate(DoFindPrice);

				// The first prune of live ticks can happen no sooner than five minutes after
				// construction.
				this.nextPruneTime = coreMain.TimeKeeper.UtcNow.AddMinutes(PRUNE_INTERVAL_MINUTES);
			}
			catch (Exception e) { log.Warn(e, e); }
		}

		/// <summary>
		/// Instrument being watched
		/// </summary>
		public IInstrument CurInstrument { get { return inst; } }

		/// <summary>
		/// TNS Filter State
		/// </summary>
		public FilterState Filter { get { return filterState; } }

		public LineWindowState LineWindow { get { return lineWindow; } }

		public int NumOutstandingRequests { get { return outstandingRequests.Count; } }

		public DateTime IntradayTradingDate { get { return intradayTradingDate; } }

		/// <summary>
		/// Time of next market opening
		/// </summary>
		public DateTime IntradayNextOpeningTime { get { return intradayNextOpeningTime; } }
		#region Public Methods

		/// <summary>
		/// This method is called when the underlying BaseBar
		/// inst object indicates that the HistoricalData pointer is no
		/// longer good.
		/// </summary>
		public void OnInstChange() {
			// Defer to the BarCacheHandler DQ
			coreMain.CoreDQ.Enqueue(instChangeDelegate, this, null);
		}

		private void DoInstChange(IAspenDisposable sender, object parms) {
			try {
				// A window whose RefBarTime is MinValue means "follow the current session". It is
				// anchored only once instrument data is known.
				if (lineWindow.RefBarTime.Equals(DateTime.MinValue) && inst != null && inst.InstData != null
					&& !(inst.InstData.InstType == InstrumentType.UNKNOWN)) {
					SetLineWindowIntraday();
					RequestTicks();
				}
			}
			catch (Exception e) { log.Error(e, e); }
		}

		/// <summary>
		/// Start listening for ticks for an instrument
		/// </summary>
		/// <param name="inst"></param>
		public void StartWatching(IInstrument inst) {
			if (log.IsDebugEnabled) log.Debug("StartWatching called:" + inst);
			// Defer to the BarCacheHandler DQ
			coreMain.CoreDQ.Enqueue(startWatchingDelegate, this, inst);
		}

		private void DoStartWatching(IAspenDisposable sender, object parms) {
			try {
				BaseInst newInst = (BaseInst) parms;
				if (this.inst != newInst) {
					// The old instrument is released, and the client is sent CLEAR, before the new
					// one is stored.
					DoEndWatching(this, null); // Stop watching the old inst
					// Sets member associated with new inst
					inst = newInst;
					aspenScale = null;
					if (inst != null) { // Could be a Request Instrument for an unknown instrument
						inst.AddBarCacheWatcher(this);
						inst.StartWatching(); // Drives market data response for instrument
						// A window that already has a reference time is kept across instrument
						// changes; only its ticks are requested again.
						if (lineWindow.RefBarTime.Equals(DateTime.MinValue)) {
							if (inst.InstData != null && !(inst.InstData.InstType == InstrumentType.UNKNOWN)) {
								SetLineWindowIntraday();
								RequestTicks();
							}
						} else {
							RequestTicks();
						}
					}
				}
			}
			catch (Exception e) { log.Error(e, e); }
		}

		/// <summary>
		/// Stop listening for ticks for instrument
		/// </summary>
		public void EndWatching() {
			if (log.IsDebugEnabled) log.Debug("EndWatching called");
			coreMain.CoreDQ.Enqueue(endWatchingDelegate, this, null);
		}

		private void DoEndWatching(IAspenDisposable sender, object parms) {
			try {
				if (inst != null) {
					inst.RemoveBarCacheWatcher(this);
					inst = null;
					aspenScale = null;
					outstandingRequests.Clear();
					findOutstandingRequests.Clear();
					linesList = null;
					lastRequestMade = null;
					// The client is told to empty its display; the next data arrives as a REPLACE.
					SendDataEventToParent(new TimeAndSalesEventArgs(TimeAndSalesEventArgs.ChangedVals.CLEAR, null, 0, 0, 0));
				}
			}
			catch (Exception e) { log.Error(e, e); }
		}

		/// <summary>
		/// Set Line Window State
		/// </summary>
		/// <param name="lineWindowState">new lineWindow state</param>
		public void SetLineWindow(LineWindowState lineWindowState) {
			if (log.IsDebugEnabled) log.Debug("SetLineWindow called:" + lineWindowState);
			// Defer to the BarCacheHandler DQ
			coreMain.CoreDQ.Enqueue(setLineWindowDelegate, this, lineWindowState);
		}

		private void DoSetLineWindow(IAspenDisposable sender, object parms) {
			try {
				lineWindow = parms as LineWindowState;
				// MinValue asks for the current session's window. Any other time is requested as
				// given.
				if (lineWindow.RefBarTime.Equals(DateTime.MinValue)) {
					if (inst != null && inst.InstData != null && !(inst.InstData.InstType == InstrumentType.UNKNOWN)) {
						SetLineWindowIntraday();
						RequestTicks();
					}
				} else {
					RequestTicks();
				}
			}
			catch (Exception e) { log.Error(e, e); }
		}

		/// <summary>
		/// Counts the consecutive days, starting at refTimeUTC's day in the feed's local zone, that
		/// are holidays or weekend days. It returns 0 when that day is a trading day. The weekday
		/// is tested in local time, so a UTC date near midnight is judged on the exchange's day.
		/// </summary>
		private int SkipHoliday(DateTime refTimeUTC, int timeZone, int holidayID, bool forward) {
			DateTime refTimeLocal = AspenTimeZoneInfo.ConvertFromUTC(AspenTimeZoneInfo.GetAspenTimeZone(timeZone), refTimeUTC);
			int daysSkipped = 0;
			int inc = forward ? 1 : -1;
			while (HolidayCollection.Instance.isHoliday(holidayID, refTimeLocal)
					|| refTimeLocal.DayOfWeek.Equals(DayOfWeek.Saturday) || refTimeLocal.DayOfWeek.Equals(DayOfWeek.Sunday)) {
				refTimeLocal = refTimeLocal.AddDays(inc);
				daysSkipped++;
			}
			return daysSkipped;
		}

		private void SetLineWindowIntraday() {
			DateTime utc = coreMain.TimeKeeper.UtcNow;
			// Ticks used for secs and millis
			DateTime sessionStartGuessDate = new DateTime(utc.Ticks - utc.Ticks % TimeSpan.TicksPerDay, utc.Kind); // Todays UTC midnight
			int feedTimeZone = inst.InstData.TimeZone1;
			int holidayId = inst.InstData.HolidayID;
			int openTime1 = inst.InstData.OpenTime1;
			int tzOffsetToday = AspenTimeZoneInfo.GetUtcOffset(feedTimeZone, utc);
			// OpenTime1 is in minutes after local midnight and the offset is in minutes, so the
			// difference is the open in minutes after UTC midnight. For example, an open of 570
			// (09:30) with an offset of -300 gives 870, which is 14:30 UTC.
			int minutesUtc = openTime1 - tzOffsetToday;
			DateTime lastTradeOpen = sessionStartGuessDate.AddMinutes(minutesUtc);
			// Moves the guessed open by one day so that it falls within the 24 hours before now.
			// This makes it the most recent open, not a future one.
			if (utc < lastTradeOpen) {
				lastTradeOpen = lastTradeOpen.AddDays(-1);
			} else if (lastTradeOpen.AddDays(1) < utc) {
				lastTradeOpen = lastTradeOpen.AddDays(1);
			}
			// A negative open time means the session opens before local midnight of its trading
			// date. Stepping back over weekend and holiday days keeps the open on the evening
			// before a real trading date.
			if (openTime1 < 0) { // Futures: UTC day on SUNDAY is not a trading date
				int holidaysSkipped = SkipHoliday(lastTradeOpen, feedTimeZone, holidayId, false);
				if (holidaysSkipped > 0)
					lastTradeOpen = lastTradeOpen.AddDays(-holidaysSkipped);
			}

			lineWindow = new LineWindowState(lastTradeOpen, lineWindow.LinesBack, lineWindow.LinesForward, lineWindow.MaxTicksPerLine);

			// Calculate Trading Date
			DateTime lastTradeOpenLocal = lastTradeOpen.AddMinutes(-openTime1);
			// The trading date is moved forward past weekends and holidays. An evening open before
			// a holiday therefore belongs to the next trading day.
			int holidaysSkippedL = SkipHoliday(lastTradeOpenLocal, feedTimeZone, holidayId, true);
			if (holidaysSkippedL > 0)
				lastTradeOpenLocal = lastTradeOpenLocal.AddDays(holidaysSkippedL);
			this.intradayTradingDate = lastTradeOpenLocal;
			
			// Also calculate next open
			DateTime nextPossibleOpen = lastTradeOpen.AddDays(1);
			int holidaysSkippedN = SkipHoliday(nextPossibleOpen, feedTimeZone, holidayId, true);
			if (holidaysSkippedN > 0)
				nextPossibleOpen = nextPossibleOpen.AddDays(holidaysSkippedN);
			this.intradayNextOpeningTime = nextPossibleOpen;
		}

		/// <summary>
		/// Request the location of a specific feed price.
		/// </summary>
		/// <param name="feedPrice">to search for</param>
		/// <param name="startTime">when to start the search; continue searching higher time values if startTime less than endTime, continue searching lower if startTime greater</param>
		/// <param name="endTime">stop looking when time reached (found or not), dependent on start greater or less than this time</param>
		public void FindPrice(int feedPrice, DateTime startTime, DateTime endTime) {
			try {
				FindPriceParms parms = new FindPriceParms(feedPrice, startTime, endTime);
				if (log.IsDebugEnabled) log.Debug("FindPrice called: " + parms);
				coreMain.CoreDQ.Enqueue(findPriceDelegate, this, parms);
			}
			catch (Exception e) { log.Error(e, e); }
		}

		private void DoFindPrice(IAspenDisposable sender, object parms) {
			try {
				findPriceParms = (FindPriceParms)parms;
				findLastRequestMade = null;
				findOutstandingRequests.Clear();
				// EndTime earlier than StartTime means search backward in time. Otherwise the
				// search goes forward.
				if (findPriceParms.EndTime < findPriceParms.StartTime) {
					RequestBarsFromInstrumentForFindTick(findPriceParms.StartTime, FIND_PRICE_BARS_START, 0);
				} else {
					RequestBarsFromInstrumentForFindTick(findPriceParms.StartTime, 0, FIND_PRICE_BARS_START);
				}
			}
			catch (Exception e) {log.Error(e, e); }
		}

		private void HandleFindTicksResponse(BarCache barCache) {
			if (findPriceParms.EndTime < findPriceParms.StartTime) {
				// Both searches start at the cache index closest to the last find window's
				// reference time.
				int refIndex = barCache.IndexClosestToDate(findLastRequestMade.RefBarTime);
				int startIndex = refIndex - findLastRequestMade.BarsBack;
				bool olderTicksMayBeAvailable = true;
				if (startIndex < barCache.OldestIndex) {
					startIndex = barCache.OldestIndex;
					olderTicksMayBeAvailable = false;
				}
				// The scan walks from the reference tick toward older ticks. It stops with a
				// not-found event as soon as it passes EndTime.
				for (int iBarIndex = refIndex; iBarIndex >= startIndex; iBarIndex--) {
					TimeAndSalesTick curTick = (TimeAndSalesTick)barCache[iBarIndex];
					if (curTick.Time < findPriceParms.EndTime) {
						SendFoundEvent(DateTime.MinValue, DateTime.MinValue);
						return;
					}
					if (Filter.BarPassesFilter(curTick) && curTick.Price == findPriceParms.FeedPrice) {
						DateTime nextTime;
						// In a backward search, the "next" time is the next older tick. For the
						// very first tick in the cache, it is one tick before that tick's minute.
						if (iBarIndex > 0) {
							nextTime = barCache[iBarIndex - 1].Time;
						} else {
							DateTime minuteSt = AspenDate.TruncateToMinute(curTick.Time);
							nextTime = minuteSt.AddTicks(-1);
						}
						SendFoundEvent(curTick.Time, nextTime);
						return;
					}
				}
				// The oldest cached tick has been reached with no match, so asking again would
				// return the same ticks.
				if (!olderTicksMayBeAvailable) {
					SendFoundEvent(DateTime.MinValue, DateTime.MinValue);
					return;
				}
				// Request more
				TimeAndSalesTick barAtStartIndex = (TimeAndSalesTick)barCache[startIndex];
				int barsBack = findLastRequestMade.BarsBack;
				// The window doubles on each pass until it reaches the terminal size: 1000, 2000,
				// and so on up to 32000, then 64000. After that it stays at 64000 until the end
				// time or the oldest tick is reached.
				if (barsBack < FIND_PRICE_BARS_TERMINAL) {
					barsBack *= FIND_PRICE_BARS_MULTIPLIER;
				}
				RequestBarsFromInstrumentForFindTick(barAtStartIndex.Time, barsBack, 0);
			} else {
				int refIndex = barCache.IndexClosestToDate(findLastRequestMade.RefBarTime);
				int endIndex = refIndex + findLastRequestMade.BarsForward;
				bool newerTicksMayBeAvailable = true;
				if (endIndex > barCache.NewestIndex) {
					endIndex = barCache.NewestIndex;
					newerTicksMayBeAvailable = false;
				}
				for (int iBarIndex = refIndex; iBarIndex <= endIndex; iBarIndex++) {
					TimeAndSalesTick curTick = (TimeAndSalesTick)barCache[iBarIndex];
					if (curTick.Time > findPriceParms.EndTime) {
						SendFoundEvent(DateTime.MinValue, DateTime.MinValue);
						return;
					}
					if (Filter.BarPassesFilter(curTick) && curTick.Price == findPriceParms.FeedPrice) {
						DateTime nextTime;
						// In a forward search, the "next" time is the following tick. At the end
						// of the window, it is the start of the next minute.
						if (iBarIndex < endIndex) {
							nextTime = barCache[iBarIndex + 1].Time;
						} else {
							DateTime minuteSt = AspenDate.TruncateToMinute(curTick.Time);
							nextTime = minuteSt.AddMinutes(1);
						}
						SendFoundEvent(curTick.Time, nextTime);
						return;
					}
				}
				if (!newerTicksMayBeAvailable) {
					SendFoundEvent(DateTime.MinValue, DateTime.MinValue);
					return;
				}
				// Request more
				TimeAndSalesTick barAtEndIndex = (TimeAndSalesTick)barCache[endIndex];
				int barsForward = findLastRequestMade.BarsForward;
				// Same growth rule as the backward search, applied forward.
				if (barsForward < FIND_PRICE_BARS_TERMINAL) {
					barsForward *= FIND_PRICE_BARS_MULTIPLIER;
				}
				RequestBarsFromInstrumentForFindTick(barAtEndIndex.Time, 0, barsForward);
			}
		}

		private void RequestBarsFromInstrumentForFindTick(DateTime refBarTime, int barsBack, int barsForward) {
			// When both counts are zero, nothing is requested and no found event will follow.
			if (barsBack <= 0 && barsForward <= 0) {
				return;
			}
			// A find request covers only one direction. Any earlier find id is forgotten, so its
			// late reply is rejected.
			findOutstandingRequests.Clear();
			if (barsBack > 0) {
				BarWindowState barWindowState = new BarWindowState(refBarTime, barsBack, 0);
				findLastRequestMade = barWindowState;
				int requestID = inst.RequestBarWindow(this, barWindowState, PBW);
				// we should never be processing an event here, but I'm keeping the check, just in case.
				if (requestID != 0) {
					findOutstandingRequests[requestID] = barWindowState;
				}
			} else if (barsForward > 0) {
				BarWindowState barWindowState = new BarWindowState(refBarTime, 0, barsForward);
				findLastRequestMade = barWindowState;
				int requestID = inst.RequestBarWindow(this, barWindowState, PBW);
				// we should never be processing an event here, but I'm keeping the check, just in case.
				if (requestID != 0) {
					findOutstandingRequests[requestID] = barWindowState;
				}
			}
		}

		private void SendFoundEvent(DateTime time, DateTime nextTime) {
			TimeAndSalesEventArgs args = new TimeAndSalesEventArgs(time, nextTime);
			findLastRequestMade = null;
			findOutstandingRequests.Clear();
			SendDataEventToParent(args);
		}

		/// <summary>
		/// Request replace event
		/// </summary>
		public void RequestReplaceEvent() {
			if (log.IsDebugEnabled) log.Debug("RequestReplaceEvent called");
			coreMain.CoreDQ.Enqueue(sendReplaceEventDelegate, this, null);
		}

		private void DoSendReplaceEvent(IAspenDisposable sender, object parms) {
			SendReplaceEvent();
		}

		/// <summary>
		/// Set filters to set what types of data will appear in the TimeAndSales data
		/// </summary>
		/// <param name="filterState">FilterState object</param>
		public void SetFilters(FilterState filterState) {
			if (log.IsDebugEnabled) log.Debug("SetFilters called:" + filterState);
			// Defer to the BarCacheHandler DQ
			coreMain.CoreDQ.Enqueue(setFilterDelegate, this, filterState);
		}

		/// <summary>
		/// if isOnlyTrade, and NEITHER referenced ticks have a trade type
		/// we should request Zero minute bars.  If this is the case, we
		/// can up the number of ticks we request.
		/// </summary>
		/// <returns></returns>
		private bool changeBarCacheToZeroMinute() {
			// The width is reset on every call, so turning off trade-only filtering returns to
			// TIME_AND_SALES.
			this.PBW = BaseInst.PrimitiveBarWidth.TIME_AND_SALES;
			if (filterState.IsOnlyTrade && inst != null && inst.InstData != null) {
				InstEnums.TradeRules tradeRule = inst.InstData.TradeRules;
				// Zero-minute bars are used only when the instrument has neither bid-trade nor
				// ask-trade rules.
				if ((tradeRule & InstEnums.TradeRules.BIDTRD) == 0
					&& (tradeRule & InstEnums.TradeRules.ASKTRD ) == 0) {
						this.PBW = BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
						return true;
				}
			}
			return false;
		}

		private void DoSetFilters(IAspenDisposable sender, object parms) {
			try {
				FilterState newFilters = (FilterState)parms;
				// Unchanged filters trigger no new request.
				if (!this.filterState.Equals(newFilters)) {
					this.filterState = newFilters;
					RequestTicks();
				}
			} catch (Exception e) { log.Error(e, e); }
		}

		/// <param name="barCache">, containing ticks, to process</param>
		/// <param name="lastRequest"></param>
		/// <param name="refIndex"></param>
		/// <param name="olderTicksMayBeAvailable">out, indicates more ticks might be available for request</param>
		/// <returns></returns>
		private int FindStartIndex(BarCache barCache, BarWindowState lastRequest, int refIndex, out bool olderTicksMayBeAvailable) {
			olderTicksMayBeAvailable = true;
			// With an empty cache, 0 is returned. RebuildTicks guards its loop on Count, so index
			// 0 is never read.
			if (barCache.Count == 0) {
				return 0;
			}
			int startIndex = refIndex - lastRequest.BarsBack;
			if (startIndex < barCache.OldestIndex) {
				startIndex = barCache.OldestIndex;
				olderTicksMayBeAvailable = false;
			} else {
				BaseBar barAtStartIndex = barCache[startIndex];
				// The start is widened to the first tick of its minute so that the window never
				// begins partway through a minute.
				startIndex = barCache.FirstBarIndexInMinute(barAtStartIndex.Time);
			}
			return startIndex;
		}

		private int FindEndIndex(BarCache barCache, BarWindowState lastRequest, int refIndex, out bool newerTicksMayBeAvailable) {
			newerTicksMayBeAvailable = true;
			if (barCache.Count == 0) {
				return 0;
			}
			int endIndex = refIndex + lastRequest.BarsForward;
			// Reaching the newest index, not just passing it, marks that no newer ticks are
			// available.
			if (endIndex >= barCache.NewestIndex) {
				endIndex = barCache.NewestIndex;
				newerTicksMayBeAvailable = false;
			} else {
				BaseBar barAtEndIndex = barCache[endIndex];
				// The end is widened to the last tick of its minute, matching the start.
				endIndex = barCache.LastBarIndexInMinute(barAtEndIndex.Time);
			}
			return endIndex;
		}

		private void RebuildTicks(BarCache barCache, bool requestMore) {
			// Without a request of its own there is no window to rebuild. Cache REPLACE events
			// that arrive before StartWatching requests anything are ignored.
			if (lastRequestMade == null) {
				return; // OnBarCacheChanged now triggered by RequestBarJob.
			}
			if (inst == null || inst.InstData == null || inst.InstData.InstType == InstrumentType.UNKNOWN) {
				log.Error("Could not rebuild ticks: Instrument not ready " + (inst == null ? "<null>" : inst.Symbol));
				return;
			}
			linesList = new LineList(lineWindow);
			aspenScale = AspenScale.scaleFactory(inst.InstData.Scale);
			int refIndex = barCache.IndexClosestToDate(lastRequestMade.RefBarTime);
			bool olderTicksMayBeAvailable;
			int startIndex = FindStartIndex(barCache, lastRequestMade, refIndex, out olderTicksMayBeAvailable);
			bool newerTicksMayBeAvailable;
			int endIndex = FindEndIndex(barCache, lastRequestMade, refIndex, out newerTicksMayBeAvailable);
			if (barCache.Count > 0)
				for (int iBarIndex = startIndex; iBarIndex <= endIndex; iBarIndex++) {
					TimeAndSalesTick curTick = (TimeAndSalesTick)barCache[iBarIndex];
					if (curTick==null) {
						log.Warn("Null tick at barCache index: " + iBarIndex + ", startIndex:" + startIndex + ", endIndex:" + endIndex + ", cacheCount:" + barCache.Count);
						continue;
					}
					if (Filter.BarPassesFilter(curTick)) {
						ScaledTSTick scaledTick = new ScaledTSTick(curTick, aspenScale);
						linesList.AddTick(scaledTick, false);
					}
				}
			int llCount = linesList.LineCount;
			if (linesList.IsPrunningPossible()) {
				// The pruned list replaces the built one, and the client gets it through the
				// REPLACE sent below.
				linesList = LineList.PrunedLineListFactory(linesList);
			}
			// A full rebuild restarts the prune interval, so live ticks do not prune again at
			// once.
			nextPruneTime = coreMain.TimeKeeper.UtcNow.AddMinutes(PRUNE_INTERVAL_MINUTES);
			SendReplaceEvent();
			if (requestMore) {
				// Only a rebuild triggered by this handler's own request may request more. A
				// REPLACE from the instrument passes false, so it cannot start a request loop.
				if (linesList.LineCount < lineWindow.LineCount) {
					RequestMoreTicks(linesList, olderTicksMayBeAvailable, newerTicksMayBeAvailable);
				}
			}
			if (log.IsDebugEnabled)
				log.Debug("Rebuild:, numLoops:" + (endIndex - startIndex) + ", llCount:" + llCount + ", llCountAfter:"
					+ linesList.LineCount);
		}

		private void SendReplaceEvent() {
			if (linesList == null) {
				return;
			}
			TimeAndSalesEventArgs args = new TimeAndSalesEventArgs(TimeAndSalesEventArgs.ChangedVals.REPLACE,
				linesList, linesList.LineCount - 1, linesList.LastLineTickCount - 1, linesList.RefLineIndex);
			SendDataEventToParent(args);
		}
		
		private void AddTick(TimeAndSalesTick curTick)
		{
			if (!Filter.BarPassesFilter(curTick)) {
				return;
			}
			// While window requests are pending and the window has a reference time, live ticks
			// are not added. The rebuild done when the requests are satisfied reads them from the
			// cache, so adding them here would count them twice and give the wrong line count.
			if (outstandingRequests.Count > 0 && lineWindow.RefBarTime != DateTime.MaxValue) {
				// Defer to the later rebuild, else will get wrong line count
				return;
			}
			if (inst == null || inst.InstData == null || inst.InstData.InstType == InstrumentType.UNKNOWN) {
				log.Error("Could not add tick: Instrument not ready for symbol " + (inst==null ? "<null>" : inst.Symbol));
				return;
			}
			if (linesList == null) {
				linesList = new LineList(lineWindow);
			}
			if (aspenScale == null) {
				aspenScale = AspenScale.scaleFactory(inst.InstData.Scale);
			}
			int llCount = linesList.LineCount;
			// A false return means the list did not take the tick, so no event is sent.
			if (!linesList.AddTick(new ScaledTSTick(curTick, aspenScale), true)) {
				return;
			}
			TimeAndSalesEventArgs.ChangedVals changedVal;
			// Pruning happens at most once per PRUNE_INTERVAL_MINUTES. Pruning shifts line
			// indices, so the client gets a REPLACE instead of an incremental event.
			if (coreMain.TimeKeeper.UtcNow > nextPruneTime && linesList.IsPrunningPossible()) {
				nextPruneTime = coreMain.TimeKeeper.UtcNow.AddMinutes(PRUNE_INTERVAL_MINUTES);
				linesList = LineList.PrunedLineListFactory(linesList);
				changedVal = TimeAndSalesEventArgs.ChangedVals.REPLACE;
				log.Info("TNS: " + inst.LookupSymbol +" : Pruned older ticks changed to REPLACE");
			} else {
				// A higher line count after the add means the tick opened a new line. Otherwise it
				// joined the last line.
				changedVal = llCount < linesList.LineCount ?
					TimeAndSalesEventArgs.ChangedVals.NEW_LINE_ADDED :
					TimeAndSalesEventArgs.ChangedVals.NEW_TICK_ADDED;
			}
			TimeAndSalesEventArgs args = new TimeAndSalesEventArgs(changedVal, linesList,
				linesList.LineCount - 1, linesList.LastLineTickCount - 1, linesList.RefLineIndex);
			SendDataEventToParent(args);
		}

		/// <summary>
		/// Depends on inst and lineWindow being set.
		/// </summary>
		private void RequestTicks() {
			if (inst == null) {
				return; // Nothing to do
			}
			inst.SetWatching();
			// We need to request double the number of lines to get all the Ticks
			// in the line before and after the window.
			int linesMulitplier = filterState.IsFilterOn ? 2 : 1;
			int barsForward = (lineWindow.LinesForward * lineWindow.MaxTicksPerLine) * linesMulitplier;
			int barsBack = (lineWindow.LinesBack * lineWindow.MaxTicksPerLine) * linesMulitplier;

			// consider world of regular trades
			if (this.changeBarCacheToZeroMinute()) {
				// With zero-minute bars, each bar is roughly one line, so 1.5 bars are asked for
				// per line. For example, 25 lines back asks for 38 bars.
				barsForward = (int) Math.Ceiling(lineWindow.LinesForward * 1.5);
				barsBack = (int) Math.Ceiling(lineWindow.LinesBack * 1.5);
			}
			RequestBarsFromInstrument(lineWindow.RefBarTime, barsBack, barsForward);
		}

		private void RequestMoreTicks(LineList linesList, bool olderTicksMayBeAvailable, bool newerTicksMayBeAvailable) {
			// Lines before the reference line count as "back"; the rest count as "forward".
			int currentLinesBack = linesList.RefLineIndex;
			int currentLinesForward = linesList.LineCount - linesList.RefLineIndex;
			int barsBack = lastRequestMade.BarsBack;
			int barsForward = lastRequestMade.BarsForward;
			bool hadRoom = false;
			// Ask for more if needed
			if (olderTicksMayBeAvailable && currentLinesBack < lineWindow.LinesBack) {
				barsBack *= 2;
				hadRoom = true;
			}
			if (newerTicksMayBeAvailable && currentLinesForward < lineWindow.LinesForward) {
				barsForward *= 2;
				hadRoom = true;
			}
			// If cache is servicing at capacity, no point in asking for more
			if (hadRoom) {
				RequestBarsFromInstrument(lastRequestMade.RefBarTime, barsBack, barsForward);
			}
		}

		private void RequestBarsFromInstrument(DateTime refBarTime, int barsBack, int barsForward) {
			if (barsBack <= 0 && barsForward <= 0) {
				return;
			}
			// Save off the parms for the line making code to use
			BarWindowState barWindowState = new BarWindowState(refBarTime, barsBack, barsForward);
			// The combined window is stored before the requests are made. A response that arrives
			// synchronously inside RequestBarWindow then already finds the window that
			// RebuildTicks uses.
			this.lastRequestMade = barWindowState;
			// If this comes back synchronously, we're hooking into the response first
			if (barsBack > 0) {
				BarWindowState barWindowStateBack = new BarWindowState(refBarTime, barsBack, 0);
				int requestID = inst.RequestBarWindow(this, barWindowStateBack, PBW);
				// An id of 0 is not tracked, so no SATISFIED event is awaited for it.
				if (requestID != 0) {
					this.outstandingRequests[requestID] = barWindowStateBack;
				}
			}
			if (barsForward > 0) {
				BarWindowState barWindowStateFwd = new BarWindowState(refBarTime, 0, barsForward);
				int requestID = inst.RequestBarWindow(this, barWindowStateFwd, PBW);
				if (requestID != 0) {
					this.outstandingRequests[requestID] = barWindowStateFwd;
				}
			}
		}

		/// <summary>
		/// Gets the minimum width required for the field.
		/// </summary>
		public int WidthOfBiggestPrice { get { return 10; } }

		/// <summary>
		/// Gets the minimum width required for the field.
		/// </summary>
		public int WidthOfBiggestVolume { get { return 10; } }
		#endregion

		/// <param name="args">any type of TimeAndSalesEvent</param>
		private void SendDataEventToParent(TimeAndSalesEventArgs args) {
			if (isDisposed) return;
			if (log.IsDebugEnabled) log.Debug(args);
			// When the caller is a DispatcherObject, the event is posted to its UI thread.
			// Otherwise the handler is called directly on the queue thread.
			if (this.objectToNotify != null)
				this.objectToNotify.Dispatcher.BeginInvoke(DispatcherPriority.Normal, tsEventHandler, this, args);
			else
				this.tsEventHandler(this, args);
		}

		#region IBarCacheWatcher Members

		/// <summary>
		/// Define which barCaches this barCacheWatcher cares about.
		/// </summary>
		/// <param name="barWidth"></param>
		/// <returns></returns>
		bool IBarCacheWatcher.RequiresBarWidth(BaseInst.PrimitiveBarWidth barWidth) {
			return BaseInst.PrimitiveBarWidth.TIME_AND_SALES.Equals(barWidth);
		}

		/// <summary>
		/// True while any window request of this handler is still pending.
		/// </summary>
		bool IBarCacheWatcher.WaitRequestSatisfied { get { return outstandingRequests.Count!=0; } }

		/// <summary>
		/// Return the DQDelegate for the BarCacheChanged event.
		/// </summary>
		DQDelegate IBarCacheWatcher.BarCacheChangedDelegate { get { return barCacheDelegate; } }

		/// <summary>
		/// Return the queue of the barCache consumer
		/// </summary>
		DelegateQueue IBarCacheWatcher.OwnQueue { get { return ownQueue; } }

		private void OnBarCacheChanged(IAspenDisposable sender, object parms) {
			if (isDisposed) return;
			BarCacheEventArgs args = (BarCacheEventArgs) parms;
			switch (args.ChangedVal) {
				case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
					TimeAndSalesTick timeAndSalesTick = (TimeAndSalesTick) args.CurBarCache[args.CurBar];
					AddTick(timeAndSalesTick);
					break;
				case BarCacheEventArgs.ChangedVals.REPLACE:
					// Only a REPLACE that is not a reply to a request rebuilds here. Replies come
					// through REQUEST_SATISFIED.
					if (args.RequestID == 0) {
						if (inst != null) {
							int exchange = inst.InstData.Exchange;
							if (args.CurBarCache != null)
								log.Info("TNS: " + inst.LookupSymbol + " ("+ exchange+"): REPLACE InCache="
									+ args.CurBarCache.Count);
						}
						RebuildTicks((BarCache)args.CurBarCache, false); // From inst critical path
					}
					break;
				case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
					if (outstandingRequests.ContainsKey(args.RequestID)) {
						outstandingRequests.Remove(args.RequestID);
						// The rebuild waits until both the back and the forward halves have
						// answered.
						if (outstandingRequests.Count == 0) {
							if (inst != null) {
								int exchange = inst.InstData.Exchange;
								if (args.CurBarCache != null)
									log.Info("TNS: " + inst.LookupSymbol + " ("+ exchange+"): SATISFIED_REBUILD InCache="
										+ args.CurBarCache.Count);
							}
							RebuildTicks((BarCache)args.CurBarCache, true);
						}
					} else if (findOutstandingRequests.ContainsKey(args.RequestID)) {
						findOutstandingRequests.Remove(args.RequestID);
						if (findOutstandingRequests.Count == 0) {
							HandleFindTicksResponse((BarCache)args.CurBarCache);
						}
					} else {
						if (log.IsDebugEnabled)
							log.Debug("Rejecting unneeded request id " + args.RequestID);
					}
					break;
				case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
					log.Warn("Unexpected event:" + args); // Not expected because watcher says we can't be both daily.weekly, etc.
					break;
				case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
					break;
				default :
					log.Error("Internal error: undefined changed val:" + args.ChangedVal);
					break;
			}
		}
		#endregion

		/// <summary>
		/// Gets the current scale.  For displaying prices.
		/// </summary>
		/// <returns></returns>
		public AspenScale GetScale() {
			return aspenScale;
		}

		/// <summary>
		/// Gets the set of ticks in a minute on the line at lineIndex.
		/// </summary>
		/// <param name="minute">must be ticks previously retrieved, not the ticks within the minute,
		/// if ticks are requested that are not currently in the line minute, you will get an empty list.</param>
		/// <returns></returns>
		public List<BaseBar> GetTicks(DateTime minute) {
			List<BaseBar> lstBaseBars = new List<BaseBar>();
			BarCache barCache = inst.TimeAndSalesCache;
			int startIndex = barCache.IndexExactlyOnDate(AspenDate.TruncateToMinute(minute));
			if (startIndex > 0) {
				int endIndex = barCache.LastBarIndexInMinute(minute);
				for (int index = startIndex; index <= endIndex; index++) {
					lstBaseBars.Add(barCache[index]);
				}
			}
			return lstBaseBars;
		}

		/// <summary>
		/// Extreme care must be taken that the corrected values are not outside the high and low bounds of the minute.
		/// If this happens, the qvb file on the server can be corrupted and a recompile will be required to clear the mess.
		/// </summary>
		/// <param name="ticks">List BaseBars of type TimeAndSalesTick</param>
		public void ApplyTickCorrection(List<BaseBar> ticks) {
			inst.SendApplyTicksRqst(ticks);
		}

		/// <summary>
		/// Extreme care must be taken that the corrected values are not outside the high and low bounds of the minute.
		/// If this happens, the qvb file on the server can be corrupted and a recompile will be required to clear the mess.
		/// </summary>
		/// <param name="singleTick"></param>
		public void ApplyTickCorrection(ScaledTSTick singleTick) {
			// The scaled tick is rebuilt with its raw feed price before it is sent.
			TimeAndSalesTick timeAndSalesTick = new TimeAndSalesTick(singleTick.Time, singleTick.Price.FeedPrice,
				singleTick.Size, singleTick.Bate);
			inst.SendApplyTickRqst(timeAndSalesTick);
		}
		
		private void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms) {
			if (isDisposed) return;
			if (log.IsDebugEnabled) log.Debug("OnTimeZoneInfoChanged called");
			SendReplaceEvent();
		}

		private void OnConnectionChanged(IAspenDisposable sender, object parms) {
			if (isDisposed) return;
			if (log.IsDebugEnabled) log.Debug("OnConnectionChanged, connected = " +
				(parms==null ? null : parms));
			// On READY, the pending ids are dropped because their replies are not expected after
			// the reconnect, and the window is requested again.
			if (((ConnectionInfo.ConState) parms) == ConnectionInfo.ConState.READY) {
				outstandingRequests.Clear();
				RequestTicks();
			}
		}

		/// <summary>
		/// It is essential that this method only
		/// be called on the DQ, because in addition
		/// to own state it's ok to modify, it
		/// calls EndWatching which uses some data
		/// structures not synced to disposal threads.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void DoDispose(IAspenDisposable sender, Object args) {
			// Watching must end before deregistering, and both run on the core queue like the rest
			// of the handler's state changes.
			DoEndWatching(this, null);
			coreMain.GlobalEvents.DeregisterAll(this);
		}

		#region IAspenDisposable Members

		/// <summary>
		/// Not thread-safe, make this call from the main app thread only.
		/// </summary>
		public void Dispose() {
			// The flag is set at once, so event handlers and SendDataEventToParent return early.
			// The real teardown runs later on the core queue.
			if (isDisposed) return; // Can safely be called more than once
			this.isDisposed = true;
			coreMain.CoreDQ.EnqueueEvenIfDisposed(new SelreVel.Core.API.Util.DQDelegate(DoDispose), this, null);
		}

		/// <summary>
		/// True if this object has been disposed.  The object returns
		/// immediately back from all calls to public methods.
		/// </summary>
		public bool IsDisposed { get { return this.isDisposed; } }
		private bool isDisposed = false;

		#endregion

		#region FindPriceParms
		private class FindPriceParms {
			private int feedPrice; // feed price
			private DateTime startTime;
			private DateTime endTime;
			internal FindPriceParms(int feedPrice, DateTime startTime, DateTime endTime) {
				this.feedPrice = feedPrice;
				this.startTime = startTime;
				this.endTime = endTime;
			}
			internal int FeedPrice { get { return feedPrice; } }
			internal DateTime StartTime { get { return startTime; } }
			internal DateTime EndTime { get { return endTime; } }
			public override string ToString() {
				return "Price: " + feedPrice + ", startTime: " + startTime + ", endTime: " + endTime;
			}
		}
		#endregion
	}
}
