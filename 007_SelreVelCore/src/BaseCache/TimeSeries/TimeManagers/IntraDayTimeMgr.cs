/*
 * Builds a sorted grid of bar start times (the composite times) from lists of VOCV sessions, and
 * cuts a window of it around a reference time into timeArray. The constructor builds nothing:
 * Initialize in the base class calls buildTimesAround, which fills compositeTimeArray the first
 * time, so GetCompositeTime and ProcessNewTick only work after that. Incoming update times are
 * first floored onto the grid, then matched to, inserted into or appended to timeArray.
 * ResetBarWindowState switches to a new window only when the grid already built covers it.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using static SelreVel.Core.BaseCache.Instruments.VOCVBuilder;

namespace SelreVel.Core.BaseCache.TimeSeries.TimeManagers
{
    internal class IntraDayTimeMgr : TimeManager
    {
        private DataRules dataRules;
        private List<List<VOCV>> vocvs;

        private List<DateTime> compositeTimeArray;

        /// <summary>
        /// Only stores its arguments; compositeTimeArray stays null until Initialize runs.
        /// </summary>
        internal IntraDayTimeMgr(BarWindowState barWindowState, BarWidthVal barWidthVal, TimeKeeper timeKeeper, List<List<VOCV>> vocvs, DataRules dataRules)
            : base(barWindowState, barWidthVal, timeKeeper) {
            this.dataRules = dataRules;
            this.vocvs = vocvs;
        }

        /// <summary>
        /// Returns false and keeps the old state when the grid is null or too short for the new
        /// window, so the caller has to rebuild in that case.
        /// </summary>
        internal override bool ResetBarWindowState(BarWindowState barWindowState) {
            DateTime dt = barWindowState.RefBarTime;
            if (dt == DateTime.MaxValue) {
                // We want the current bar, not the last LastTrade
                dt = timeKeeper.UtcNow;
            }
            // The existing grid is reused only if it covers barsBack and barsForward around dt;
            // Initialize then cuts a new timeArray from it.
            if (checkExistingCTA(dt, barWindowState.BarsBack, barWindowState.BarsForward)) {
                this.barWindowState = barWindowState;
                Initialize();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Floors updateTime onto the grid. For example, with times 9:30, 9:35 and 9:40, an update
        /// at 9:37 gives a BinarySearch result of ~2, so the method returns 9:35. Times before the
        /// first slot or after the last slot give DateTime.MinValue.
        /// </summary>
        internal DateTime GetCompositeTime(DateTime updateTime, int barFwd=0) {
            int idx = compositeTimeArray.BinarySearch(updateTime);
			if (idx >= 0) {
                return compositeTimeArray[idx];
			} else {
				if (updateTime < compositeTimeArray[0]) {
					return DateTime.MinValue;
				}
				idx = ~idx;
				// If the index is off the edge
				if (idx >= compositeTimeArray.Count) {
					// The warning is logged only in live mode, where RefBarTime is MaxValue.
					if (RefBarTime == DateTime.MaxValue)
						log.Warn("Update outside of range");
					return DateTime.MinValue;
                }
                // idx is the first slot later than updateTime, so idx - 1 is the slot that
                // contains it.
                return compositeTimeArray[idx - 1];
			}
        }

        protected override int ProcessNewTick(DateTime updateTime) {
            int nextIndex;

			// From here on, updateTime is a slot start or MinValue; MinValue is rejected by the
			// check against timeArray[0] below.
			updateTime = GetCompositeTime(updateTime);
			// Insert a bar at end of array
			if (updateTime > timeArray[timeArray.Count - 1]) {
				// Only a live window grows at its end. A historical window has a fixed size, so a
				// later update returns int.MinValue.
				if (RefBarTime == DateTime.MaxValue) {
					timeArray.Add(updateTime);
					return timeArray.Count - 1;
				} else {
					return int.MinValue;
				}
			}
			if (updateTime < timeArray[0]) {
				return int.MinValue;
			}
			nextIndex = timeArray.BinarySearch(updateTime);
			if (nextIndex >= 0) {
				return nextIndex;
			}

			nextIndex = ~nextIndex;
			// Get the next available input position if there's room in between bars
			int refBarCurrIndex = RefBarIndex;
			// A slot that is missing before the reference bar is inserted at its sorted place,
			// which keeps timeArray ordered.
			if (nextIndex <= refBarCurrIndex && updateTime < timeArray[nextIndex]) {
				timeArray.Insert(nextIndex, updateTime);
				refBarCurrIndex = RefBarIndex;
				return nextIndex;
			}
			if (nextIndex >= timeArray.Count) {
				if (RefBarTime == DateTime.MaxValue)
					log.Warn("Update outside of range");
				return int.MinValue;
            }
            // Otherwise the update counts toward the bar just before its insertion point.
            return nextIndex - 1;
        }

        /// <summary>
        /// Scans forward from lastIdx, skipping sessions whose number dataRules does not contain.
        /// It returns the first session whose Close is later than date, or vocvs.Length when none
        /// is, which ends the caller's walk.
        /// </summary>
        int getNextIndex(VOCV[] vocvs, int lastIdx, DateTime date) {
            for (; lastIdx < vocvs.Length; lastIdx++) {
                VOCV vocv = vocvs[lastIdx];
                if (!dataRules.ContainsSession(vocv.SessionNumber))
                    continue;
                if (vocv.Close > date) {
                    return lastIdx;
                }
            }
            return lastIdx;
        }

        /// <summary>
        /// Takes a date and increments it by one barWidth, making sure it stays within market hours.
        /// </summary>
        /// <param name="oldDate">oldDate</param>
        /// <param name="barWidthVal">barWidthVal</param>
        /// <returns>new date</returns>
        private DateTimeOffset incrementDate(DateTimeOffset oldDate, BarWidthVal barWidthVal) {
            // When adding one bar width crosses into the next day in the offset's local date, the
            // result snaps to 00:00 of that day, so each day's slots restart at midnight. For
            // example, at 23:30 with a 60-minute width the result is 00:00, not 00:30.
            DateTimeOffset newDate = oldDate.AddMinutes(barWidthVal.BarWidth);
            if (newDate.Date != oldDate.Date) {
                return new DateTimeOffset(newDate.Year, newDate.Month, newDate.Day, 0, 0, 0, newDate.Offset);
            } else {
                return newDate;
            }
        }

        /// <summary>
        /// Builds composite times
        /// </summary>
        /// <returns>composite times</returns>
        private List<DateTime> BuildCompositeTimes() {

            /* the key is the time, the value is how many sessions have that time */
            Dictionary<DateTime, int> timesToNumberOfOccurences;

            // Any exception is logged and yields null.
            try {
                timesToNumberOfOccurences = new Dictionary<DateTime, int>();
                foreach (List<VOCV> vocvList in vocvs) {
                    VOCV[] vocvQ = vocvList.ToArray();
                    int idx = 0;
                    DateTime startTime = ((VOCV)vocvQ[idx]).Open;
                    // Shifting by 10 hours and building a -10:00 offset puts the start of the walk
                    // at midnight of the first session's date in UTC-10, so slots line up on that
                    // day's midnight.
                    DateTime itDt = startTime.AddHours(-10);
                    DateTimeOffset it = new DateTimeOffset(itDt.Year, itDt.Month, itDt.Day, 0, 0, 0, new TimeSpan(-10, 0, 0));

                    while (idx < vocvQ.Length) {
                        // it is advanced while the next slot still starts at or before the session
                        // open. Every slot from the one that contains the open up to the close is
                        // counted once, then the walk moves on.
                        while (it.UtcDateTime < ((VOCV)vocvQ[idx]).Close) {
                            DateTimeOffset nextIt = incrementDate(it, barWidthVal);

                            // Slots that end at or before the session open are skipped without
                            // being counted.
                            if (nextIt.UtcDateTime <= ((VOCV)vocvQ[idx]).Open) {
                                it = nextIt;
                                continue;/* increment while loop */
                            }

                            int count;
                            // Counts the slot's UTC start; a time that several lists reach builds
                            // up a count above 1.
                            if (timesToNumberOfOccurences.TryGetValue(it.UtcDateTime, out count)) {
                                timesToNumberOfOccurences[it.UtcDateTime] = count+1;
                            } else {
                                timesToNumberOfOccurences.Add(it.UtcDateTime, 1);
                            }
                            it = nextIt;
                        }
                        // it now lies at or past this session's Close, so the walk moves to the
                        // next session that closes later.
                        idx = getNextIndex(vocvQ, idx, it.UtcDateTime);
                    }
                }

                // With AllTimes every counted slot is kept; otherwise a slot is kept only when its
                // count equals the number of lists.
                if (dataRules.AllTimes) {
                    List<DateTime> cta = new List<DateTime>(timesToNumberOfOccurences.Keys);
                    cta.Sort();
                    return cta;
                } else {
                    int nbVOCVs = vocvs.Count;
                    List<DateTime> cta = new List<DateTime>();
                    foreach (DateTime it2 in timesToNumberOfOccurences.Keys) {
                        if (timesToNumberOfOccurences[it2] == nbVOCVs) {
                            cta.Add(it2);
                        }
                    }
                    cta.Sort();
                    return cta;
                }
            } catch(Exception e) {
                log.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns the index of time, or of the last entry before it, clamped to 0. For example,
        /// with times 10:00 and 10:05, a time of 9:00 gives ~0 - 1 = -1, which becomes 0.
        /// </summary>
        private int FindRefBarIndex(List<DateTime> times, DateTime time) {
            int ret;
            ret = times.BinarySearch(time);
            if (ret < 0) {
                ret = ~ret - 1;
                if (ret < 0)
                    ret = 0;
            }
            return ret;
        }

        private bool checkExistingCTA(DateTime middleDate, int barsBack, int barsForward) {
            if (compositeTimeArray == null)
                return false;
            // The window starts barsBack - 1 entries before the reference bar and ends barsBack +
            // barsForward entries after its start. For example, reference index 50, barsBack 10
            // and barsForward 5 give start 41 and end 56, which needs at least 57 times.
            int startIndex = FindRefBarIndex(compositeTimeArray, middleDate) - (barsBack - 1);
            int endIndex = startIndex + barsBack + barsForward ;
            bool loaded = false;

            if (startIndex >= 0 && startIndex < compositeTimeArray.Count)
                if (endIndex >= 0 && endIndex < compositeTimeArray.Count)
                    loaded = true;

            return loaded;
        }

        /// <summary>
        /// Builds a times array from startIdx to endIdx,
        /// endIdx being the index of the last bar being plot
        /// </summary>
        /// <param name="middleDate">the time of the latest bar that needs to be displayed</param>
        private void buildTimesAround(DateTime middleDate) {
            // timeArray is a fresh copy of the grid, so trimming it leaves compositeTimeArray
            // whole for later window resets.
            try {
                if (!checkExistingCTA(middleDate, BarsBack, BarsForward)) {
                    compositeTimeArray = BuildCompositeTimes();
                }
                /*SetTimeArray*/
                timeArray = new List<DateTime>(compositeTimeArray);

                int startIndex = FindRefBarIndex(timeArray, middleDate) - (BarsBack - 1);
                int endIndex = startIndex + BarsBack + BarsForward;

                // Both ends are clamped to the array.
                if (startIndex < 0)
                    startIndex = 0;
                if (endIndex >= timeArray.Count)
                    endIndex = timeArray.Count - 1;

                timeArray.RemoveRange(0, startIndex);
                // The tail is trimmed only for a historical window or with NoGap; a live window
                // keeps the later grid times after the window.
                if (RefBarTime != DateTime.MaxValue || dataRules.NoGap) {
                    int newCount = endIndex - startIndex + 1;
                    timeArray.RemoveRange(newCount, timeArray.Count - newCount);
                }
            } catch (Exception e) {
                log.Error(e);
            }
        }

        
        /// <summary>
        /// A live window is centred on the current time.
        /// </summary>
        protected override void InitializeCurrentTicks() {
            buildTimesAround(timeKeeper.UtcNow);
        }

        /// <summary>
        /// A historical window is centred on RefBarTime.
        /// </summary>
        protected override void InitializeHistoricalTicks() {
            buildTimesAround(RefBarTime);
        }
    }
}
