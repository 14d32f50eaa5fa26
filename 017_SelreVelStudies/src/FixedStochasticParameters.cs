using System;
using System.Runtime.Serialization;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary> FixedStochasticParameters: Stochastic indicator parameters. </summary>
	[DataContract]
	public class FixedStochasticParameters : StochasticParameters
	{
		/// <summary> Construct a default instance. </summary>
		public FixedStochasticParameters()
		{}

		///  <summary> Construct a instance. </summary>
		/// <param name="kPeriod"> The K period. </param>
		/// <param name="kAveragePeriod"> The KAverage period. </param>
		/// <param name="dAveragePeriod"> The DAverage period. </param>
		public FixedStochasticParameters(int kPeriod, double kAveragePeriod, double dAveragePeriod) : base(kPeriod, kAveragePeriod, dAveragePeriod)
		{}

		/// <summary> Type of averaging to perform. </summary>
		[DataMember]
		public override MovingAverageType KAverageType
		{
			get {return base.KAverageType;}
			set {base.KAverageType = value;}
		}

		/// <summary> Number of bars to use for largest moving average. </summary>
		[DataMember]
		public override double KAveragePeriod
		{
			get {return base.KAveragePeriod;}
			set {base.KAveragePeriod = value;}
		}

		/// <summary> Type of averaging to perform. </summary>
		[DataMember]
		public override MovingAverageType DAverageType
		{
			get {return base.DAverageType;}
			set {base.DAverageType = value;}
		}

		///<summary> Number of bars to use for the simple moving average. </summary>
		[DataMember]
		public override double DAveragePeriod
		{
			get {return base.DAveragePeriod;}
			set {base.DAveragePeriod = value;}
		}
	}
}
