/*
 * Builds a smoothed commodity channel index. Calculate runs CommodityChannelIndex.Calculate on the
 * cache's average series and then takes a simple moving average of that result over AveragePeriod.
 * The parameters' Delay, which is the sum of both periods, is passed to the averaging step.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	public class CommodityChannelIndexAverage : Study
	{
		#region Constructors
		public CommodityChannelIndexAverage()
		{
			Parameters = new CciAvgParameters();
			Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.CciAvg, 1, ThemeColor.COLOR_PLOT13, PlotType.Line));
		}
		#endregion

		#region IStudy Members
		public override void Calculate(StudyCache cache)
		{
			CciAvgParameters p = (CciAvgParameters)Parameters;
			// CciPeriod is given for both period arguments of the index calculation.
			IList<double> cci = CommodityChannelIndex.Calculate(cache.AverageSeries, p.CciPeriod, p.CciPeriod);
			// Gap filling is always off here, whatever the inherited GapFill setting holds.
			Line.DataArray = MovingAverage.CalculateMovingAverage(cci, MovingAverageType.Simple, p.AveragePeriod, p.Delay, false);
		}
		#endregion

	}

	[DataContract]
	public class CciAvgParameters : StudyParameters
	{
		private int averagePeriod = 10;
		private int cciPeriod = 20;

		#region Constructors

		public CciAvgParameters() { }

		#endregion

		[DataMember]
		public int CciPeriod
		{
			get
			{
				return cciPeriod;
			}
			set
			{
				cciPeriod = value;
			}
		}

		[DataMember]
		public int AveragePeriod
		{
			get
			{
				return averagePeriod;
			}
			set
			{
				averagePeriod = value;
			}
		}

		public override int Delay
		{
			// With the defaults this is 20 + 10 = 30.
			get { return cciPeriod + averagePeriod; }
		}

        public override string GetParamValueLabel() {
			return String.Format("{0},{1}", CciPeriod.ToString(), AveragePeriod.ToString());
        }
	}
}
