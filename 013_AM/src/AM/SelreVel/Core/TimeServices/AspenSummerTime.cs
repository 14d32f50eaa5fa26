/*
 * Tests whether a moment falls inside any daylight-saving range added with addDateRange. isDST and
 * summerAdjustment scan the ranges in the order they were added and, on the first match, return
 * true or the stored offset; otherwise they return false or 0.
 */
using AM.SelreVel.Core.Util;
using System;
using System.Collections.Generic;

namespace AM.SelreVel.Core.TimeServices
{
	internal sealed class AspenSummerTime
	{
		private int key;

		private int offset;

		private List<DateTimePair> dates;

		internal AspenSummerTime(int key, int offset)
		{
			dates = new List<DateTimePair>();
			this.key = key;
			this.offset = offset;
		}

		internal void addDateRange(DateTime start, DateTime end)
		{
			DateTimePair tmpPair = new DateTimePair(start, end);
			dates.Add(tmpPair);
		}

		internal bool isDST(DateTime time)
		{
			foreach (DateTimePair tmpDates in dates)
			{
				// Both ends are inclusive. DateTimePair puts the earlier date first, so an end
				// passed before a start still forms a valid range.
				if (tmpDates.StartDate.Ticks <= time.Ticks && tmpDates.EndDate.Ticks >= time.Ticks)
				{
					return true;
				}
			}
			return false;
		}

		internal int summerAdjustment(DateTime time)
		{
			foreach (DateTimePair tmpDates in dates)
			{
				if (tmpDates.StartDate.Ticks <= time.Ticks && tmpDates.EndDate.Ticks >= time.Ticks)
				{
					return offset;
				}
			}
			return 0;
		}
	}
}
