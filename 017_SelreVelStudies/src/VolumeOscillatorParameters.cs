/*
 * Settings for VolumeOscillator: two moving-average types, both exponential by default, and two
 * periods, 14 and 28 by default, all serialized. The delay and the value label are derived from
 * these four values.
 */
using System;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
	[DataContract]
	public class VolumeOscillatorParameters : StudyParameters
	{
		#region Protected fields
		private MovingAverageType averageType1 = MovingAverageType.Exponential;
		private MovingAverageType averageType2 = MovingAverageType.Exponential;
		
		private double period1 = 14d;
		private double period2 = 28d;
		#endregion
		
		#region Public Properties
		[DataMember]
		public MovingAverageType AverageType1
		{
			get
			{
				return averageType1;
			}
			set
			{
				averageType1 = value;
			}
		}
		
		[DataMember]
		public MovingAverageType AverageType2
		{
			get
			{
				return averageType2;
			}
			set
			{
				averageType2 = value;
			}
		}
		
		/// <summary>
		/// Unlike Momentum's period, these period setters store any value exactly as given,
		/// including zero or a negative number.
		/// </summary>
		[DataMember]
		public double Period1
		{
			get { return period1; }
			set { period1 = value; }
		}
		
		[DataMember]
		public double Period2
		{
			get { return period2; }
			set { period2 = value; }
		}
		
		public override int Delay
		{
			// Recomputed on every read as the larger of the two averages' delays, so it follows
			// any change to either type or period.
			get { return Math.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2)); }
		}
		#endregion // Public Properties

		#region Base Class Overrides
		public override string GetParamValueLabel()
		{
			// Both periods are joined by a comma, which gives 14,28 with the defaults.
			return String.Format("{0},{1}", Period1.ToString(), Period2.ToString());
		}
		#endregion

	}
}
