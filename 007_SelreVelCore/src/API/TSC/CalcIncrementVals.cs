using System;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// CalculationIncrementVals struct is a simple structure that defines the rate at which an algorithm should calculate.
	/// The <code>CalcIncrement</code> can be TICK, BAR, MILLIS. The <code>HowOften</code> value defines how often
	/// calculations should occur per BarCalcIncrement unit. Example: BarCalcIncrement.BAR, 1 implies that values for an algorithm
	/// should be calculated once per bar. The BarCalcIncrement.MILLIS, 500 implies that the algorithm should be calculated every
	/// 500 milliseconds. The BarCalcIncrement.TICK, 50 implies that a calculation should take place after every 50 ticks.
	/// </summary>
	public struct CalcIncrementVals
	{
		/// <summary>
		/// Defines Quantum for calculating an algorithm
		/// </summary>
		public enum BarCalcIncrement
		{
			/// <summary>
			/// Defines a new tick as a quantum for calculation
			/// </summary>
			TICK,
			/// <summary>
			/// Defines a new bar as a quantum for calculation
			/// </summary>
			BAR,
			/// <summary>
			/// Defines a new millisecond boundry as a quantum for calculation
			/// </summary>
			MILLIS
		}
		/// <summary>
		/// The default struct value is TICK with howOften 0, because TICK is the first enum member.
		/// </summary>
		private BarCalcIncrement calcIncr;
		private int howOften;

		/// <summary>
		/// Constructs the CalcIncrementVals structure
		/// </summary>
		/// <param name="calcIncr">type of increment to calculate with</param>
		/// <param name="howOften">size of the increment to calculate with</param>
		public CalcIncrementVals(BarCalcIncrement calcIncr, int howOften)
		{
			this.calcIncr = calcIncr;
			this.howOften = howOften;
		}
		/// <summary>
		/// Gets the CalculationIncrement that is used for calculations
		/// </summary>
		public BarCalcIncrement CalcIncrement
		{
			get
			{
				return calcIncr;
			}
		}
		/// <summary>
		/// Gets the value of how often calculations should occur
		/// </summary>
		public int HowOften
		{
			get
			{
				return howOften;
			}
		}
		/// <summary>
		/// A string representation of this object
		/// </summary>
		/// <returns>a string representation of this object</returns>
		public override string ToString()
		{
			return "[CalcIncrement:" + calcIncr.ToString() + ", howOften:" + howOften.ToString() + "]";
		}
		/// <summary>
		/// Compares this object with another to test if they are equal to one another
		/// </summary>
		/// <param name="obj">object to test equality of</param>
		/// <returns>true if objects are equal</returns>
		public override bool Equals(object obj)
		{
			// Boxed values of other types return false. The increment and count must both match,
			// so BAR 1 and TICK 1 differ.
			if (!(obj is CalcIncrementVals))
			{
				return false;
			}                
			CalcIncrementVals o = (CalcIncrementVals)obj;
			return (o.CalcIncrement.Equals(CalcIncrement)&& (o.HowOften == HowOften));
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

}
