/*
 * Describes a window of bars around a reference time as a number of bars back and a number
 * forward. The constructor clamps both counts, and equality and hashing use all three fields.
 */
using System;

namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Summary description for BarWidthState.
	/// </summary>
	[Serializable]
	public class BarWindowState
	{
		const int DEFAULT_BARS_BACK = 200;
		const int DEFAULT_BARS_FORWARD = 0;

		private DateTime refBarTime;
		private int barsBack;
		private int barsForward;
		public BarWindowState(DateTime refBarTime, int barsBack, int barsForward)
		{
			this.refBarTime = refBarTime;
			// Zero or negative becomes 1, so a window always holds at least one bar back; a
			// negative forward count becomes 0.
			if (barsBack <= 0)
				barsBack = 1; // set to minimum of 1 bar
			this.barsBack = barsBack;
			if (barsForward < 0)
				barsForward = 0;
			this.barsForward = barsForward;
		}
		/// <summary>
		/// Uses DateTime.MaxValue as the reference time, with 200 bars back and 0 forward.
		/// </summary>
		public BarWindowState() : this(DateTime.MaxValue, DEFAULT_BARS_BACK, DEFAULT_BARS_FORWARD)
		{
		}
		public DateTime RefBarTime
		{
			get{return refBarTime;}
		}
		public int BarsBack
		{
			get{return barsBack;}
		}
		public int BarsForward
		{
			get{return barsForward;}
		}

		#region Overriding {

		public override bool Equals (object obj)
		{
			BarWindowState compareVal = obj as BarWindowState;
			if(compareVal == null)
				return false;
			else
                return BarsBack==compareVal.BarsBack && BarsForward==compareVal.BarsForward 
					&& RefBarTime.Equals (compareVal.RefBarTime);
		}

		public override int GetHashCode()
		{
			// Shifting the forward count 16 bits keeps back 2 with forward 1 from hashing the same
			// as back 1 with forward 2.
			return BarsBack.GetHashCode() ^ (BarsForward.GetHashCode() << 16) ^ RefBarTime.GetHashCode();
		}

		public override string ToString()
		{
			return "BarWidthValue forward=" + BarsForward.ToString() + ", back=" + BarsBack.ToString() 
				+ ", refBar=" + RefBarTime.ToString();
		}

		#endregion Overriding }
	}
}
