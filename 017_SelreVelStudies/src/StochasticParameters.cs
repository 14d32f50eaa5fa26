using System;
using System.Runtime.Serialization;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary> StochasticParameters defines parameters for Stochastic indicator. </summary>
	[DataContract]
	public class StochasticParameters : StudyParameters
	{
		/// <summary>
		/// Defaults give a 14-bar K window, with K and D each smoothed over 3 bars by the Modified
		/// average.
		/// </summary>
		private int kPeriod = 14;
		private double dAveragePeriod = 3;
		private double kAveragePeriod = 3;

		private MovingAverageType dAverageType = MovingAverageType.Modified;
		private MovingAverageType kAverageType = MovingAverageType.Modified;

		/// <summary> Construct a default instance. </summary>
		public StochasticParameters()
		{}

		///  <summary> Construct a instance. </summary>
		/// <param name="kPeriod"> The K period. </param>
        /// <param name="kAveragePeriod"> The KAverage period. </param>
        /// <param name="dAveragePeriod"> The DAverage period. </param>
		public StochasticParameters(int kPeriod, double kAveragePeriod, double dAveragePeriod)
		{
			// This overload leaves both average types at their Modified defaults.
			this.kPeriod = kPeriod;
			this.kAveragePeriod = kAveragePeriod;
			this.dAveragePeriod = dAveragePeriod;
		}

		///  <summary> Construct a instance. </summary>
		/// <param name="kPeriod"> The K period. </param>
		/// <param name="kAverageType"> The KAverage type.</param>
		/// <param name="kAveragePeriod"> The KAverage period. </param>
		/// <param name="dAverageType"> The DAverage type.</param>
		/// <param name="dAveragePeriod"> The DAverage period. </param>
		public StochasticParameters(int kPeriod, MovingAverageType kAverageType, double kAveragePeriod,
		                            MovingAverageType dAverageType, double dAveragePeriod)
		{
			this.kPeriod = kPeriod;
			this.kAverageType = kAverageType;
			this.kAveragePeriod = kAveragePeriod;
			this.dAverageType = dAverageType;
			this.dAveragePeriod = dAveragePeriod;
		}

		///<summary> Number of periods to measure Stochastics. </summary>
		[DataMember]
		public int KPeriod
		{
			get {return kPeriod;}
			set
			{
				// Zero or negative K periods are ignored and the previous value is kept.
				if (value > 0)
				{
					kPeriod = value;
				}
			}
		}

		/// <summary> Type of averaging to perform. </summary>
		[DataMember]
		public virtual MovingAverageType KAverageType
		{
			get {return kAverageType;}
			set {kAverageType = value;}
		}

		/// <summary> Number of bars to use for largest moving average. </summary>
		[DataMember]
		public virtual double KAveragePeriod
		{
			get {return kAveragePeriod;}
			set
			{
				kAveragePeriod = value;
			}
		}

		/// <summary> Type of averaging to perform. </summary>
		[DataMember]
		public virtual MovingAverageType DAverageType
		{
			get {return dAverageType;}
			set {dAverageType = value;}
		}

		///<summary> Number of bars to use for the simple moving average. </summary>
		[DataMember]
		public virtual double DAveragePeriod
		{
			get {return dAveragePeriod;}
			set
			{
				dAveragePeriod = value;
			}
		}

		/// <summary> Specifies start point for this indicator. </summary>
		public override int Delay
		{
			get
			{
				// The D average runs on top of the K window, so their delays add up. Example: K 14
				// plus a D delay of d gives 14 + d.
				int delay = kPeriod + MovingAverage.CalculateDelay(dAverageType, dAveragePeriod);

				// A K average period of 1 or less is treated as no smoothing, so it adds no delay.
				if (kAveragePeriod > 1)
				{
					delay += MovingAverage.CalculateDelay(kAverageType, kAveragePeriod);
				}
				return delay;
			}
		}

		/// <summary> Gets a string representation of the parameters </summary>
		public override string GetParamValueLabel()
		{
			// Example: the defaults give the label "14,3,3".
			return string.Format("{0},{1},{2}", KPeriod.ToString(), KAveragePeriod.ToString(), DAveragePeriod.ToString());
		}
	}
}
