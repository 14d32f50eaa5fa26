using System;
using System.Collections.Generic;
using System.Text;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// This is stored inside a BarCache and holds DateTimePairs that tell what date-time intervals
    /// are cached in the BarCache.
    /// </summary>
    internal class DateTimePairCache
    {
        /// <summary>
        /// Pairs are kept sorted by start and non-overlapping by Append, Remove and Complement,
        /// which all rely on that order.
        /// </summary>
        List<DateTimePair> dateTimePairCache;

        internal DateTimePairCache()
        {
            dateTimePairCache = new List<DateTimePair>();
        }

        /// <summary>
        /// Uses the given list itself, so later changes act on the caller's list.
        /// </summary>
        internal DateTimePairCache(List<DateTimePair> dtPairCache)
        {
            this.dateTimePairCache = dtPairCache;
        }

        internal int NumListEntries
        {
            get
            {
                return dateTimePairCache.Count;
            }
        }

        internal void Clear()
        {
            dateTimePairCache.Clear();
        }

        internal List<DateTimePair> GetDateTimePairs()
        {
            // Returns the live list, not a copy.
            return dateTimePairCache;
        }

        internal bool HasDateTime(DateTime dt)
        {
            return (FindDateTimePair(dt) != null);
        }

        internal DateTimePair FindDateTimePair(DateTime dt)
        {
            // Start at beginning of dtCache, to find any pair at the beginning that contains dt.
            foreach (DateTimePair dtPair in dateTimePairCache)
            {
                if (dtPair.StartDate <= dt && dtPair.EndDate >= dt)
                    return dtPair;
            }
            return null;
        }

        // This function adds the period defined by startDate and endDate to the
        // dtPair list in the cache.  It ensures that the list is maintained in chronological
        // order, eliminates any overlaps, and condenses the list when possible.  The
        // cache starts empty.  When we add startDate-endDate, we might want to extend
        // the period earlier or later than initially requested.  This happens if
        // the new DT pair overlaps existing pairs in the cache.  We may need to
        // replace several pairs by a single large pair that encompasses the requested dates.
        internal void Append(DateTime startDate, DateTime endDate)
        {
            // Stays 0 when no pair ends before startDate, so the merged range goes first.
            int insertIdx = 0;
            // Scans from the newest pair backwards. Every pair that overlaps or touches the new
            // range widens it and is removed, and the scan stops at the first pair that ends
            // before startDate.
            for (int i = dateTimePairCache.Count - 1; i >= 0; i--)
            {
                DateTimePair dtPair = dateTimePairCache[i];

                if (dtPair.EndDate < startDate)
                {
                    insertIdx = i + 1;
                    break;
                }
                else if (endDate < dtPair.StartDate)
                    continue;
                else if (dtPair.StartDate <= startDate && endDate <= dtPair.EndDate)
                {
                    // Just drop this range, it's already in the list.
                    return;
                }
                else if (dtPair.StartDate < startDate)
                {
                    // Expand our range to include both dtPairs.
                    startDate = dtPair.StartDate;
                    // Do not have to worry about expanding to include end of dtPair.
                }
                else if (endDate < dtPair.EndDate)
                {
                    // Extend end date of our range to the end of the overlapped range.
                    // Do not have to worry about backing up to the start date.
                    endDate = dtPair.EndDate;
                }
                // Reached only when the pair overlaps the new range and has already been merged
                // into it.
                dateTimePairCache.RemoveAt(i);
            }

            DateTimePair rangeToCache =
                new DateTimePair(startDate, endDate);

            dateTimePairCache.Insert(insertIdx, rangeToCache);
        }

        internal void Remove(DateTime startDate, DateTime endDate)
        {
            List<DateTimePair> smallerRanges = new List<DateTimePair>();
            List<DateTimePair> removeList = new List<DateTimePair>();
            foreach (DateTimePair dtPair in dateTimePairCache)
            {
                if (dtPair.EndDate < startDate)
                    continue;
                if (dtPair.StartDate > endDate)
                    break;
                // Now range contained in dtpair or range partially overlaps dtpair
                if (dtPair.StartDate < startDate)
                    smallerRanges.Add(new DateTimePair(dtPair.StartDate, startDate));
                if (endDate < dtPair.EndDate)
                    smallerRanges.Add(new DateTimePair(endDate, dtPair.EndDate));
                removeList.Add(dtPair);
            }
            foreach (DateTimePair entryToRemove in removeList)
                dateTimePairCache.Remove(entryToRemove);
            foreach (DateTimePair entryToAdd in smallerRanges)
                dateTimePairCache.Add(entryToAdd);
            // Appended pieces go at the end, so sorting restores start order. This relies on
            // DateTimePair comparing by time.
            dateTimePairCache.Sort();
        }

        /// <summary>
        /// Returns the gaps within startDate–endDate that no held pair covers, in ascending order.
        /// An empty cache returns the whole range.
        /// </summary>
        internal List<DateTimePair> Complement(DateTime startDate, DateTime endDate)
        {
            // It is assumed that dtPairList is ordered by start date ascending
            List<DateTimePair> retList = new List<DateTimePair>();
            foreach (DateTimePair dtPair in dateTimePairCache)
            {
                if (dtPair.EndDate < startDate || endDate < dtPair.StartDate)
                    continue;
                if (startDate < dtPair.StartDate)
                {
                    DateTimePair dtPairToCache =
                        new DateTimePair(startDate, dtPair.StartDate);
                    retList.Add(dtPairToCache);
                }
                // Moves the cursor past each covered pair so the next gap starts where that pair
                // ends.
                startDate = dtPair.EndDate;
            }
            if (startDate < endDate)
            {
                DateTimePair dtPairToCache = new DateTimePair(startDate, endDate);
                retList.Add(dtPairToCache);
            }
            return retList;
        }

        internal List<DateTimePair> AddDateTimeRange(DateTime startDate, DateTime endDate)
        {
            // The gaps are computed before appending; afterwards the whole range would count as
            // covered.
            List<DateTimePair> complement = Complement(startDate, endDate);
            Append(startDate, endDate);
            return complement;
        }

        internal static List<DateTimePair> BreakIntoSmallerPieces(List<DateTimePair> initialArray, int maxNumDays)
        {
            List<DateTimePair> retList = new List<DateTimePair>();
            foreach (DateTimePair curDTPair in initialArray)
            {
                retList = BreakIntoSmallerPieces(retList, curDTPair, maxNumDays);
            }

            // The pieces are built oldest first, so reversing returns them newest first.
            retList.Reverse();
            return retList;
        }

        internal static List<DateTimePair> BreakIntoSmallerPieces(DateTimePair curDTPair, int maxNumDays)
        {
            List<DateTimePair> retList = new List<DateTimePair>();
            retList = BreakIntoSmallerPieces(retList, curDTPair, maxNumDays);
            retList.Reverse();
            return retList;
        }

        private static List<DateTimePair> BreakIntoSmallerPieces(List<DateTimePair> retList, DateTimePair curDTPair, int maxNumDays)
        {
            // Splits one range into consecutive slices of at most maxNumDays days. For example, 10
            // days with max 4 gives 0–4, 4–8, 8–10.
            if (curDTPair.StartDate.AddDays(maxNumDays) < curDTPair.EndDate)
            {
                DateTimePair dtPairToCache =
                    new DateTimePair(
                        curDTPair.StartDate,
                        curDTPair.StartDate.AddDays(maxNumDays));
                while (true)
                {
                    retList.Add(new DateTimePair(dtPairToCache.StartDate, dtPairToCache.EndDate));
                    DateTime newEndDate;
                    newEndDate = dtPairToCache.EndDate.AddDays(maxNumDays);
                    if (newEndDate > curDTPair.EndDate)
                        newEndDate = curDTPair.EndDate;
                    dtPairToCache =
                        new DateTimePair(dtPairToCache.EndDate, newEndDate);

                    // The tail slice is added only if it has a positive length, so an exact
                    // multiple yields no empty piece.
                    if (dtPairToCache.StartDate.AddDays(maxNumDays) >= curDTPair.EndDate)
                    {
                        if (dtPairToCache.StartDate < dtPairToCache.EndDate)
                            retList.Add(dtPairToCache);
                        break;
                    }
                }
            }
            else
                retList.Add(curDTPair);

            return retList;
        }

        public override string ToString()
        {
            return ToString(dateTimePairCache);
        }

        internal static string ToString(List<DateTimePair> dtPairList)
        {
            StringBuilder retString = new StringBuilder("Cnt:" + dtPairList.Count);
            for (int i = 0; i < dtPairList.Count; i++)
            {
                retString.Append(" # " + i + ":" + dtPairList[i]);
            }
            return retString.ToString();
        }

    }
}
