using SelreVel.Core.API.Price;
using System.Runtime.Serialization;
using SelreVel.Windows;
using System.Windows;

namespace SelreVel.Studies
{
	/// <summary>
	/// Provides access to configuration values that affect the calculation and rendering
	/// of <see cref="MassIndex"/> data.
	/// </summary>
	[DataContract]
	public class MassIndexParameters : StudyParameters
	{
		private double averagePeriod = 9;
		private int sumPeriod = 25;

		/// <summary>
		/// The period to over which the EMA applies to.
		/// </summary>
		[DataMember]
		public double AveragePeriod
		{
			get { return averagePeriod; }
			set { averagePeriod = value; }
		}

		/// <summary>
		/// The period that the Sum applies to.
		/// </summary>
		[DataMember]
		public int SumPeriod
		{
			get { return sumPeriod; }
			set { sumPeriod = value; }
		}

		/// <summary>
		/// Gets the number of data points that would contribute influence on the
		/// results before <see cref="MassIndex"/> is valid.
		/// </summary>
		public override int Delay
		{
			// Adds the sum window to two EMA warm-up periods, because the EMA is taken twice in
			// series.
			get { return sumPeriod + MovingAverage.CalculateDelay( MovingAverageType.Exponential, averagePeriod ) * 2; }
		}

		/// <summary>
		/// Gets the <see cref="AveragePeriod"/>,<see cref="SumPeriod"/>.
		/// </summary>
		public override string GetParamValueLabel()
		{
			return string.Format("{0},{1}", AveragePeriod.ToString(), SumPeriod.ToString());
		}
	}
}
