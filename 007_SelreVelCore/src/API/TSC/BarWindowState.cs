using System;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// Represents the window of bars that the TS Container will collect information from. The
	/// RefBarTime is the time of the last bar visible on the chart. BarsBack is the number of bars prior to and including the
	/// ref bar. BarsForward is the number of bars after the ref bar. <p>
	/// Example: A TSC configured with a daily bar window state with RefBar=1/1/2005, BarsBack=10, BarsForward=3 would maintain
	/// 10 bars from 12/22/2004 to 1/1/2005 plus 2 bars forward to the end of the data.
	/// </summary>
	[Serializable]
	public class BarWindowState
	{
		private const int DEFAULT_BARS_BACK = 200;
		private const int DEFAULT_BARS_FORWARD = 0;
		public const int DEFAULT_BARS_FORWARD_TSE = 60;
		private DateTime refBarTime;
		private int barsBack;
		private int barsForward;
		/// <summary>
		/// Constructor that builds the BarWindowState withn the specified values.
		/// </summary>
		/// <param name="refBarTime">time of reference bar</param>
		/// <param name="barsBack">number of bars before and including ref bar</param>
		/// <param name="barsForward">number of bars after ref bar to end of data</param>
		public BarWindowState(DateTime refBarTime, int barsBack, int barsForward)
		{
			// refBarTime is kept as given. Counts are clamped, so (t, 0, -3) becomes one bar back
			// and zero forward.
			this.refBarTime = refBarTime;
			if (barsBack <= 0)
			{
				barsBack = 1;
			}
			this.barsBack = barsBack;
			if (barsForward < 0)
			{
				barsForward = 0;
			}
			this.barsForward = barsForward;
		}
		/// <summary>
		/// Returns a budget barWidthState that has an infinite backwards from time, 200 bars back and 0 bars forward
		/// </summary>
		public BarWindowState() : this(DateTime.MaxValue, DEFAULT_BARS_BACK, DEFAULT_BARS_FORWARD)
		{
		}
		/// <summary>
		/// Gets the date/time of reference bar
		/// </summary>
		public DateTime RefBarTime
		{
			get
			{
				return refBarTime;
			}
		}
		/// <summary>
		/// Gets the number of bars prior to and including ref bar
		/// </summary>
		public int BarsBack
		{
			get
			{
				return barsBack;
			}
		}
		/// <summary>
		/// Gets the number of bars after ref bar to end of data
		/// </summary>
		public int BarsForward
		{
			get
			{
				return barsForward;
			}
		}
		
		/// <summary>
		/// Compares this BarWindowState to another by comparing <code>barsForward</code>,
		/// <code>barsBack</code>, and <code>refBarTime</code>.
		/// </summary>
		/// <param name="obj">BarWindowState to compare with</param>
		/// <returns><code>true</code> if BarWindowStates are the same</returns>
		public override bool Equals(object obj)
		{
			BarWindowState o = obj as BarWindowState;
			if (o == null)
			{
				return false;
			}
			// All three fields must match, and the reference time must match exactly.
			if (BarsBack == o.BarsBack && BarsForward == o.BarsForward)
			{
				return RefBarTime.Equals(o.RefBarTime);
			}
			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = refBarTime.GetHashCode();
				hash = hash * 31 + barsBack;
				hash = hash * 31 + barsForward;
				return hash;
			}
		}
		/// <summary>
		/// Prints object state
		/// </summary>
		/// <returns>Information about barWindowState</returns>
		public override string ToString()
		{
			return "BarWidthValue forward=" + BarsForward + ", back=" + BarsBack + ", refBar=" + RefBarTime;
		}
	}

}
