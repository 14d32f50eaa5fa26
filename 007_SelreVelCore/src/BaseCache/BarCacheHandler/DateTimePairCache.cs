/*
 * Keeps a list of covered time ranges, each a DateTimePair with inclusive bounds, held in start
 * order without overlaps. Append merges a new range into the ranges it touches, Remove cuts a
 * range out but keeps the edges left over, and Complement reports the gaps a requested range has
 * against the list. AddDateTimeRange returns those gaps and then records the range. The static
 * helpers split ranges into chunks of at most a given number of days and format a list for
 * logging.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SelreVel.Logging;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
	internal class DateTimePairCache
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Sorted by start with no two entries overlapping; Append, Remove and Complement all
		/// depend on that order.
		/// </summary>
		private List<DateTimePair> dateTimePairCache;

		internal DateTimePairCache()
		{
			this.dateTimePairCache = new List<DateTimePair>();
		}

		/// <summary>
		/// Adopts the given list itself rather than a copy, so it should already be sorted and free
		/// of overlaps.
		/// </summary>
		internal DateTimePairCache(List<DateTimePair> dtPairCache)
		{
			this.dateTimePairCache = dtPairCache;
		}

		internal int NumListEntries
		{
			get { return dateTimePairCache.Count; }
		}

		internal void Clear()
		{
			dateTimePairCache.Clear();
		}

		/// <summary>
		/// Returns the live internal list, so changes made by the caller change the cache.
		/// </summary>
		internal List<DateTimePair> GetDateTimePairs()
		{
			return dateTimePairCache;
		}

		internal bool HasDateTime(DateTime dt)
		{
			return FindDateTimePair(dt) != null;
		}

		/// <summary>
		/// Linear scan returning the first pair whose bounds include the time, both ends inclusive,
		/// or null when none does.
		/// </summary>
		internal DateTimePair FindDateTimePair(DateTime dt)
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("FindDateTimePair(" + dt + ")");
			}

			foreach (DateTimePair dateTimePair in dateTimePairCache)
			{
				if (dateTimePair.StartDate <= dt && dateTimePair.EndDate >= dt)
				{
					if (log.IsDebugEnabled)
					{
						log.Debug("Found " + dateTimePair);
					}
					return dateTimePair;
				}
			}
			if (log.IsDebugEnabled)
			{
				log.Debug("No pair found");
			}
			return null;
		}

		/// <summary>
		/// Walks backwards from the newest pair. Pairs wholly after the new range are skipped, and
		/// pairs that touch or overlap it widen it and are removed. The first pair ending before it
		/// fixes the insert position. With day numbers, cache [1-3],[5-7],[10-12] and Append(6,9):
		/// [10-12] is skipped, and [5-7] moves the start to 5 and is removed. [1-3] sets the index
		/// to 1, giving [1-3],[5-9],[10-12].
		/// </summary>
		internal void Append(DateTime startDate, DateTime endDate)
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Append(" + startDate + ", " + endDate + ")");
			}

			int insertIndex = 0;
			for (int index = dateTimePairCache.Count - 1; index >= 0; --index)
			{
				DateTimePair dateTimePair = dateTimePairCache[index];
				if (dateTimePair.EndDate < startDate)
				{
					insertIndex = index + 1;
					break;
				}
				if (endDate < dateTimePair.StartDate)
					continue;
				// A range already inside one pair changes nothing.
				if (dateTimePair.StartDate <= startDate && endDate <= dateTimePair.EndDate)
				{
					//No sense in inserting this one.
					return;
				}
				if (dateTimePair.StartDate < startDate)
				{
					startDate = dateTimePair.StartDate;
				}
				else if (endDate < dateTimePair.EndDate)
				{
					endDate = dateTimePair.EndDate;
				}

				if (log.IsDebugEnabled)
				{
					log.Debug("Remove from cache " + dateTimePair);
				}

				// Entries below the current index keep their positions, so the downward loop and
				// insertIndex stay valid.
				dateTimePairCache.Remove(dateTimePair);
			}

			DateTimePair dateTimePairToAdd = new DateTimePair(startDate, endDate);

			if (log.IsDebugEnabled)
			{
				log.Debug("Add to cache " + dateTimePairToAdd);
			}

			dateTimePairCache.Insert(insertIndex, dateTimePairToAdd);

			if (log.IsDebugEnabled)
			{
				log.Debug(this);
			}
		}

		/// <summary>
		/// Each overlapping pair is removed, and its parts before startDate or after endDate are
		/// kept as new pairs bounded by the cut points. With day numbers, removing (4,6) from [1-9]
		/// leaves [1-4] and [6-9].
		/// </summary>
		internal void Remove(DateTime startDate, DateTime endDate)
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Remove(" + startDate + ", " + endDate + ")");
			}

			List<DateTimePair> dpairPieces = new List<DateTimePair>();
			List<DateTimePair> dpairsToRemove = new List<DateTimePair>();

			foreach (DateTimePair curDTPair in dateTimePairCache)
			{
				if (curDTPair.EndDate < startDate)
				{
					if (log.IsDebugEnabled)
					{
						log.Debug("Skipping because " + curDTPair.EndDate + " < " + startDate);
					}
					continue;
				}
				if (endDate < curDTPair.StartDate)
				{
					if (log.IsDebugEnabled)
					{
						log.Debug("Breaking because " + curDTPair.StartDate + " > " + endDate);
					}
					break;
				}

				if (curDTPair.StartDate < startDate)
				{
					dpairPieces.Add(new DateTimePair(curDTPair.StartDate, startDate));
				}

				if (endDate < curDTPair.EndDate)
				{
					dpairPieces.Add(new DateTimePair(endDate, curDTPair.EndDate));
				}

				dpairsToRemove.Add(curDTPair);
			}

			foreach (DateTimePair curDTPair in dpairsToRemove)
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("Remove from cache " + curDTPair);
				}

				dateTimePairCache.Remove(curDTPair);
			}

			foreach (DateTimePair dateTimePairToAdd in dpairPieces)
			{
				if (log.IsDebugEnabled)
				{
					log.Debug("Add to cache " + dateTimePairToAdd);
				}
				dateTimePairCache.Add(dateTimePairToAdd);
			}

			// The leftover pieces were appended at the end, so sorting restores start order.
			dateTimePairCache.Sort();

			if (log.IsDebugEnabled)
			{
				log.Debug(this);
			}
		}

		/// <summary>
		/// Moves a cursor from startDate through the overlapping pairs in order, emitting the gap
		/// before each pair and jumping to its end. Whatever is left up to endDate is the last gap.
		/// With day numbers, cache [5-9] and Complement(3,12) gives [3-5] and [9-12].
		/// </summary>
		internal List<DateTimePair> Complement(DateTime startDate, DateTime endDate)
		{
			if (log.IsDebugEnabled)
			{
				log.Debug("Complement(" + startDate + ", " + endDate + ")");
			}

			List<DateTimePair> complement = new List<DateTimePair>();
			foreach (DateTimePair curDTPair in dateTimePairCache)
			{
				if (curDTPair.EndDate >= startDate && endDate >= curDTPair.StartDate)
				{
					if (startDate < curDTPair.StartDate)
					{
						DateTimePair addPair = new DateTimePair(startDate, curDTPair.StartDate);
						complement.Add(addPair);
					}
					startDate = curDTPair.EndDate;
				}
			}

			if (startDate < endDate)
			{
				DateTimePair addPair = new DateTimePair(startDate, endDate);
				complement.Add(addPair);
			}

			if (log.IsDebugEnabled)
			{
				log.Debug(complement);
			}

			return complement;
		}

		/// <summary>
		/// The gaps are computed before Append, so they list what was missing before this range was
		/// recorded.
		/// </summary>
		internal List<DateTimePair> AddDateTimeRange(DateTime startDate, DateTime endDate)
		{
			List<DateTimePair> rtnList = Complement(startDate, endDate);
			this.Append(startDate, endDate);
			return rtnList;
		}

		/// <summary>
		/// Pieces from every pair go into one list that is then reversed, so the result runs from
		/// the last piece of the last pair back to the first.
		/// </summary>
		internal static List<DateTimePair> BreakIntoSmallerPieces(List<DateTimePair> initialArray, int maxNumDays)
		{
			List<DateTimePair> retList = new List<DateTimePair>();
			foreach (DateTimePair curDTPair in initialArray)
			{
				retList = BreakIntoSmallerPieces(retList, curDTPair, maxNumDays);
			}
			retList.Reverse();
			return retList;
		}

		internal static List<DateTimePair> BreakIntoSmallerPieces(DateTimePair curDTPair, int maxNumDays)
		{
			List<DateTimePair> retList = new List<DateTimePair>();

			retList = BreakIntoSmallerPieces(new List<DateTimePair>(), curDTPair, maxNumDays);
			retList.Reverse();
			return retList;
		}

		/// <summary>
		/// Cuts one pair into consecutive chunks of maxNumDays that share boundaries, clipping the
		/// last chunk to the pair's end. With day numbers, [0-25] and 10 gives
		/// [0-10],[10-20],[20-25].
		/// </summary>
		private static List<DateTimePair> BreakIntoSmallerPieces(List<DateTimePair> retList, DateTimePair curDTPair, int maxNumDays)
		{
			if (curDTPair.StartDate.AddDays(maxNumDays) < curDTPair.EndDate)
			{
				DateTimePair currentPair = new DateTimePair(curDTPair.StartDate, curDTPair.StartDate.AddDays(maxNumDays));
				DateTime maxDate = DateTime.MaxValue.Date;

				do
				{
					retList.Add(new DateTimePair(currentPair.StartDate, currentPair.EndDate));
					DateTime lastDT = currentPair.EndDate;
					// Stops before AddDays would pass DateTime.MaxValue, which throws.
					if (lastDT.Date == maxDate || maxDate.Subtract(lastDT.Date).TotalDays < maxNumDays)
					{
						return retList;
					}

					DateTime endDtTm = currentPair.EndDate.AddDays(maxNumDays);
					if (endDtTm > curDTPair.EndDate)
					{
						endDtTm = curDTPair.EndDate;
					}

					currentPair =
						new DateTimePair(currentPair.EndDate, endDtTm);
				}
				while (currentPair.StartDate.AddDays(maxNumDays) < curDTPair.EndDate);

				if (currentPair.StartDate < currentPair.EndDate)
				{
					retList.Add(currentPair);
				}
			}
			else
			{
				retList.Add(curDTPair);
			}

			return retList;
		}

		public override string ToString()
		{
			return ToString(dateTimePairCache);
		}

		internal static string ToString(List<DateTimePair> datePairList)
		{
			StringBuilder sbufStatsInfo = new StringBuilder();
			sbufStatsInfo.Append("Cnt" + ":" + datePairList.Count);
			for (int i = 0; i < datePairList.Count; ++i)
			{
				sbufStatsInfo.Append(" # " + i + ":" + datePairList[i]);
			}

			return sbufStatsInfo.ToString();
		}
	}
}
