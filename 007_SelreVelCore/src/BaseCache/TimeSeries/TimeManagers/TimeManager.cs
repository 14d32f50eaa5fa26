using System;
using System.Collections.Generic;
using System.Reflection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.TimeSeries.TimeManagers
{
    /// <summary>
    /// Baseclass for the various TimeManagers
    /// </summary>
	internal abstract class TimeManager{

        /// <summary>
        /// The log instance
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// The timeArray list
		/// </summary>
		protected List<DateTime> timeArray;
		/// <summary>
		/// The barWindowState instance
		/// </summary>
		protected BarWindowState barWindowState;
		/// <summary>
		/// The barWidthVal instance
		/// </summary>
		protected BarWidthVal barWidthVal;
        /// <summary>
        /// The timeKeeper instance
        /// </summary>
        protected TimeKeeper timeKeeper;
		/// <summary>
		/// The cache for the reference bar index number
		/// </summary>
		private int cachedRefBarIndex;

        /// <summary>
        /// Processes the time array when a new tick in inserted
        /// </summary>
        /// <param name="updateTime">the update time</param>
        /// <returns>an int representing the new tick</returns>
        protected abstract int ProcessNewTick(DateTime updateTime);

		
        /// <summary>
        /// Initializes current ticks
        /// </summary>
        protected abstract void InitializeCurrentTicks();

        /// <summary>
        /// Initializes historical ticks
        /// </summary>
        protected abstract void InitializeHistoricalTicks();

        private TimeManager() {
			CurBarTime = DateTime.MinValue;
		}

        internal TimeManager(BarWindowState barWindowState, BarWidthVal barWidthVal, TimeKeeper timeKeeper) {
			this.barWindowState = barWindowState;
			this.barWidthVal = barWidthVal;
            this.timeKeeper = timeKeeper;
            timeArray = new List<DateTime>();
        }

        /// <summary>
        /// This is the live list, not a copy. Subclasses replace it during initialization.
        /// </summary>
        internal List<DateTime> TimeArray {
			get { return timeArray; }
		}

		internal virtual bool ResetBarWindowState(BarWindowState barWindowState) {
			return false;
		}

		/// <summary>
		/// A zero-minute width means tick or volume bars, whose times do not follow a fixed step.
		/// </summary>
		protected bool IsLinear {
			get { return !barWidthVal.IsZeroMinute; }
		}

		public int BarsForward {
			get {
				// Non-linear live charts get no forward bars, because future tick bar times cannot
				// be known in advance.
				if (IsLinear || RefBarTime != DateTime.MaxValue)
					return barWindowState.BarsForward;
				return 0;
			}
		}

		internal virtual DateTime CurBarTime {
			get; set;
		}

		protected int BarsBack
		{
			get { return barWindowState.BarsBack; }
		}

		protected DateTime RefBarTime
		{
			get { return barWindowState.RefBarTime; }
		}

        /// <summary>
        /// Method to compute reference bar index
        /// </summary>
        /// <returns>an int representing the index</returns>
        private int computedRefBarIndex() {
			DateTime dt = barWindowState.RefBarTime;
			if (dt == DateTime.MaxValue) {
				if (IsLinear) {
					// Live linear charts use the current minute as the reference time.
					dt = timeKeeper.UtcNow.TruncateToMinute();
					// Have to special case daily charts that are past end of day, in which case we just want the last LastTrade
					if (this is DailyTimeMgr && CurBarTime > dt)
						dt = CurBarTime;
				} else {
					// For live tick charts the reference bar is the last bar before the forward
					// bars, clamped to 0 on an empty array.
					int index = timeArray.Count - 1 - BarsForward;
					if (index < 0)
						return 0;
					return index;
				}
			}
			int idx = timeArray.BinarySearch(dt);
			if (idx >= 0) {
				return idx;
			}
			// On a miss this takes the bar at or before dt, clamped to 0.
			idx = ~idx - 1;
			if (idx < 0)
				idx = 0;
			return idx;
		}

		internal int RefBarIndex {
			get {
				int currRefBarIndex;
				// The cache only moves forward, so the reference bar never steps back during a
				// session. It resets when it no longer indexes into the array, or after Initialize
				// or ClearRefBarCache sets it to int.MinValue.
				if ((currRefBarIndex = computedRefBarIndex()) > cachedRefBarIndex || this.cachedRefBarIndex >= timeArray.Count)
					cachedRefBarIndex = currRefBarIndex;
				return cachedRefBarIndex;
			}
		}

		internal void ClearRefBarCache() {
			cachedRefBarIndex = int.MinValue;
		}

		internal int InsertUpdateNewTick(DateTime updateTime) {
			int ret = ProcessNewTick(updateTime);
			// On a live chart, a tick landing on a later bar moves the cached reference bar to it.
			// int.MinValue results are filtered out through IsNotANumber.
			if (barWindowState.RefBarTime == DateTime.MaxValue && !InstEnums.IsNotANumber(ret) && ret > cachedRefBarIndex)
				cachedRefBarIndex = ret;
			return ret;
		}

		internal void Initialize() {
			// The cache is cleared before the arrays are rebuilt, so the first RefBarIndex read
			// takes the fresh computed value.
			cachedRefBarIndex = int.MinValue;
			if (barWindowState.RefBarTime == DateTime.MaxValue)
				InitializeCurrentTicks();
			else
				InitializeHistoricalTicks();
		}
	}
}
