/*
 * Holds a start and an end moment. The constructor swaps them so the earlier one is the start.
 * Pairs format with month-first dates and order by start time alone.
 */
using System;

namespace AM.SelreVel.Core.Util
{
	internal class DateTimePair : IComparable
	{
		private DateTime startDate;

		private DateTime endDate;

		internal const string TICK_COUNT_FORMAT = "MM/dd/yyyy HH:mm:ss";

		internal DateTimePair(DateTime startDate, DateTime endDate)
		{
			// Equal dates take the else branch and give a zero-length pair.
			if (startDate < endDate)
			{
				StartDate = startDate;
				EndDate = endDate;
			}
			else
			{
				StartDate = endDate;
				EndDate = startDate;
			}
		}

		internal DateTime StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = value;
			}
		}

		internal DateTime EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				endDate = value;
			}
		}

		public override string ToString()
		{
			return "St:" + startDate.ToString(TICK_COUNT_FORMAT) + "- End:" + endDate.ToString(TICK_COUNT_FORMAT);
		}

		public int CompareTo(object obj)
		{
			// The long difference is reduced to its sign because it might not fit an int. Pairs
			// with equal starts compare as 0 whatever their ends.
			long ret = StartDate.Ticks - ((DateTimePair)obj).StartDate.Ticks;
			if (ret > 0)
			{
				return 1;
			}
			if (ret < 0)
			{
				return -1;
			}
			return 0;
		}
	}
}
