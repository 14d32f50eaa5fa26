/*
 * Immutable value pair of an increment kind (TICK, BAR or MILLIS) and a count saying how often,
 * compared by both fields.
 */
using System;

namespace AM.SelreVel.Core.API.TSC
{
	/// <summary>
	/// Summary description for CalcIncrements.
	/// </summary>
	public struct CalcIncrementVals
	{
		private BarCalcIncrement calcIncr;
		private int howOften;

		public CalcIncrementVals(BarCalcIncrement calcIncr, int howOften)
		{
			this.calcIncr = calcIncr;
			this.howOften= howOften;
		}

		public BarCalcIncrement CalcIncrement
		{	
			get { return calcIncr;}
		}
		public int HowOften
		{
			get{ return howOften;}
		}
		public override string ToString()
		{
			// Prints, for example, "[CalcIncrement:BAR, howOften:5]".
			return "[CalcIncrement:" + calcIncr.ToString() + ", howOften:" + howOften.ToString() + "]";
		}
		public override bool Equals(object obj)
		{
            // Dont change to 'as cast' coz it is a 'struct'
			if(! (obj is CalcIncrementVals))
				return false;
			else
			{
				CalcIncrementVals compareVal = (CalcIncrementVals) obj;
				return compareVal.CalcIncrement.Equals(CalcIncrement) 
					&& compareVal.HowOften == HowOften;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}

		public enum BarCalcIncrement
		{ 
			TICK,
			BAR,
			MILLIS
		}
	}
}
