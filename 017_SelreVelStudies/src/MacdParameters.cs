using System;
using System.Runtime.Serialization;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary> Parameters for a <see cref="Macd"/> study. </summary>
	[DataContract]
	public class MacdParameters : StudyParameters
	{
		private DataSeries input1 = DataSeries.Close;
		private DataSeries input2 = DataSeries.Close;

		private MovingAverageType averageType1 = MovingAverageType.Exponential;
		private MovingAverageType averageType2 = MovingAverageType.Exponential;
		private MovingAverageType signalType = MovingAverageType.Exponential;

		/// <summary>
		/// The default periods are fractional and below 1. How they are read depends on
		/// MovingAverage's handling of each average type.
		/// </summary>
		private double period1 = .1;
		private double period2 = .2;
		private double signalPeriod = .3;

		/// <summary> First price look up for this study. </summary>
		[DataMember]
		public DataSeries Price1
		{
			get { return input1; }
			set { input1 = value; }
		}

		/// <summary> Second price look up for this study. </summary>
		[DataMember]
		public DataSeries Price2
		{
			get { return input2; }
			set { input2 = value; }
		}

		/// <summary> Determines how the fast MA should be calculated. </summary>
		[DataMember]
		public MovingAverageType AverageType1
		{
			get {return averageType1;}
			set {averageType1 = value;}
		}

		/// <summary> Determines how the slow MA should be calculated. </summary>
		[DataMember]
		public MovingAverageType AverageType2
		{
			get {return averageType2;}
			set {averageType2 = value;}
		}

		///<summary> Number of bars to use in the fast moving average calculation. </summary>
		[DataMember]
		public double Period1
		{
			get {return period1;}
			set
			{
				// Don't check bounds in case of up-conversion from SMA type that allows 0 periods
				period1 = value;
			}
		}

		///<summary> Number of bars that use in the slow moving average calculation. </summary>
		[DataMember]
		public double Period2
		{
			get {return period2;}
			set
			{
				// Don't check bounds in case of up-conversion from SMA type that allows 0 periods
				period2 = value;
			}
		}

		/// <summary> Determines how the signal MA should be calculated. </summary>
		[DataMember]
		public MovingAverageType SignalAverageType
		{
			get {return signalType;}
			set {signalType = value;}
		}

		///<summary> Number of bars that use in the signal calculation. </summary>
		[DataMember]
		public double SignalPeriod
		{
			get {return signalPeriod;}
			set
			{
				signalPeriod = value;
			}
		}

		/// <summary> Maximum Delay between <see cref="MovingAverageType"/> and Period1 and <see cref="MovingAverageType"/> Period2. </summary>
		public int MaxDelay
		{
			// The slowest of the two averages sets the point where the MACD line first becomes
			// valid.
			get {return Math.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2));}
		}

		/// <summary> Specifies start point for this Study with output in a List. </summary>
		public override int Delay
		{
			// The signal average only starts once the MACD has values, so its delay is added to
			// MaxDelay rather than taken as a maximum.
			get {return MaxDelay + MovingAverage.CalculateDelay(signalType, signalPeriod);}
		}

		/// <summary> Gets a string representation of the parameters. </summary>
		public override string GetParamValueLabel()
		{
			// Only the periods appear in the label; average types and prices are left out.
			return string.Format("{0},{1},{2}", Period1.ToString(), Period2.ToString(), SignalPeriod.ToString());
		}
	} // End class MacdParameters
}
