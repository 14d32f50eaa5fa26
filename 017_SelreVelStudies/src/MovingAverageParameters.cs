using System;
using System.Runtime.Serialization;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	///<summary>
	/// MovingAverageParameters defines parameters for MovingAverage.
	///</summary>
	[DataContract]
	public class MovingAverageParameters : StudyParameters
	{
		/// <summary>
		/// Defaults: a 5-bar simple average of the first study's series, with no shift.
		/// </summary>
		private MovingAverageType averageType = MovingAverageType.Simple;
		private DataSeries price = DataSeries.FirstStudy;
		private double period = 5;
		private int shift = 0;

		///<summary> Default Costructor. </summary>
		public MovingAverageParameters()
		{}
		
		///<summary> Parametrized Costructor. </summary>
		/// <param name="averageType">Type of Moving Average</param>
		/// <param name="period">Number of bars involved in the calculation</param>
		public MovingAverageParameters(MovingAverageType averageType, double period)
		{
			// Price and shift keep their field defaults in this constructor.
			this.averageType = averageType;
			this.period = period;
		}
		
		/// <summary> Type of averaging to perform. </summary>
		[DataMember]
		public virtual MovingAverageType AverageType
		{
			get {return averageType;}
			set {averageType = value;}
		}

		///<summary> Number of bars that use in the moving average calculation. </summary>
		[DataMember]
		public double Period
		{
			get {return period;}
			// The period is not range checked, so any double reaches MovingAverage.CalculateDelay
			// and the calculation.
			set
			{
				period = value;
			}
		}

		///<summary> Price lookup for this study. </summary>
		[DataMember]
		public DataSeries Price
		{
			get {return price;}
			set {price = value;}
		}

		///<summary> Number of bars needed to calculate this moving average. </summary>
		public override int Delay
		{
			// Delay depends only on the type and period; Shift does not change it.
			get {return MovingAverage.CalculateDelay(averageType, period);}
		}

		///<summary> The number of bars to shift the starting point of this indicator. </summary>
		[DataMember]
		public int Shift
		{
			get {return shift;}
			set {shift = value;}
		}
		
		///<summary> Gets a string representation of the parameters. </summary>
		public override string ToString()
		{
			return period.ToString();
		}

		/// <summary> Gets a string representation of the parameters. </summary>
		public override string GetParamValueLabel()
		{
			return Period.ToString();
		}
	}
}
