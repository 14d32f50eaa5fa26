using System;
using System.Runtime.Serialization;

using SelreVel.Core.API.Util;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary> TripleMovingAverageParameters defines parameters for MultiMovingAverage (Triple moving average). </summary>
	[DataContract]
	[LocalizationResourceType(typeof(TripleMovingAverage))]
	public class TripleMovingAverageParameters : StudyParameters
	{
		/// <summary>
		/// Defaults give a 5, 10 and 25 bar set of averages; the three average types take the
		/// enum's default value.
		/// </summary>
		private double period1 = 5;
		private double period2 = 10;
		private double period3 = 25;
		
		private MovingAverageType averageType1;
		private MovingAverageType averageType2;
		private MovingAverageType averageType3;

		private int shift1;
		private int shift2;
		private int shift3;

		/// <summary> Base moving average period.</summary>
		[DataMember]
		public double Period1
		{
			get {return period1;}
			// Periods are double and unchecked, so zero, negative or fractional values reach
			// MovingAverage unchanged.
			set {
				period1 = value;
			}
		}

		/// <summary> Type of averaging to perform, for base moving average.</summary>
		[DataMember]
		public MovingAverageType AverageType1
		{
			get {return averageType1;}
			set {averageType1 = value;}
		}

		/// <summary> The number of bars to shift the starting point of this indicator</summary>
		[DataMember]
		public int Shift1
		{
			get {return shift1;}
			set {shift1 = value;}
		}

		/// <summary> Base moving average period.</summary>
		[DataMember]
		public double Period2
		{
			get {return period2;}
			set {
				period2 = value;
			}
		}

		/// <summary> Type of averaging to perform, for base moving average.</summary>
		[DataMember]
		public MovingAverageType AverageType2
		{
			get {return averageType2;}
			set {averageType2 = value;}
		}

		/// <summary> The number of bars to shift the starting point of this indicator</summary>
		[DataMember]
		public int Shift2
		{
			get {return shift2;}
			set {shift2 = value;}
		}

		/// <summary> Base moving average period.</summary>
		[DataMember]
		public double Period3
		{
			get {return period3;}
			set {
				period3 = value;
			}
		}

		/// <summary> Type of averaging to perform, for base moving average.</summary>
		[DataMember]
		public MovingAverageType AverageType3
		{
			get {return averageType3;}
			set {averageType3 = value;}
		}

		/// <summary> The number of bars to shift the starting point of this indicator</summary>
		[DataMember]
		public int Shift3
		{
			get {return shift3;}
			set {shift3 = value;}
		}

		/// <summary> Number of bars needed to calculate this moving average. </summary>
		public override int Delay
		{
			// Delay is the largest of the three per-line delays, because the chart can only start
			// where the slowest average has data. Shifts are not included in this value.
			get {return MathEx.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2),
			                       MovingAverage.CalculateDelay(averageType3, period3));}
		}

		/// <summary> Return simple/exponential weighted moving average list parameters </summary>
		public override string GetParamValueLabel()
		{
			// Example: the default periods give the label "5,10,25".
			return string.Format("{0},{1},{2}", Period1.ToString(), Period2.ToString(), Period3.ToString());
		}
	}
}
