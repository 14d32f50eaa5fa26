/*
 * Builds a mass index line from the high and low series. Each bar's range (high minus low) is
 * smoothed by an exponential average, and that average is smoothed again with the same period and
 * gap-fill setting. The ratio of single to double average is fed into a Summation sized by
 * SumPeriod, whose value becomes the output once it reports one. Two horizontal reference lines
 * are drawn at 27 and 26.5.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using System.Windows.Media;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using System.ServiceModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// A <see cref="Study"/> that calculates Mass Index.
	/// </summary>
	[DataContract]
	public class MassIndex : Study
	{
		/// <summary>
		/// Creates instance for the <see cref="MassIndex"/> OHLC study. 
		/// </summary>
		public MassIndex()
		{
			Parameters = new MassIndexParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[] { 
				new StudyLine(Resources.MI, 1, ThemeColor.Data6, PlotType.Line),
				new HorizontalLine(Resources.UpperLimit, 27, ThemeColor.Data3, DashStyles.Dash),
				new HorizontalLine(Resources.LowerLimit, 26.5, ThemeColor.Data3, DashStyles.Dash)
			});
		}

		/// <summary>
		/// Calculates the <see cref="Study"/>'s lines using the specified <see cref="StudyCache"/>.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		public override void Calculate(StudyCache cache)
		{
			IList<double> high = cache.HighSeries;
			IList<double> low = cache.LowSeries;

			if (high == null || low == null)
			{
				Line.DataArray = null;
				return;
			}

			MassIndexParameters prms = ( MassIndexParameters ) Parameters;

			// Only indices present in both series are used, so the output is as long as the
			// shorter series.
			int count = Math.Min(high.Count, low.Count);
			List<double> unsmoothedRanges = new List<double>(count);
			for (int i = 0; i < count; i++)
			{
				double h = high[i];
				double l = low[i];
				if (!double.IsNaN(h) && !double.IsNaN(l))
				{
					unsmoothedRanges.Add(h - l);
				}
				else
				{
					unsmoothedRanges.Add(double.NaN);
				}
			}

			IList<double> singleEMAs = MovingAverage.CalculateMovingAverage(unsmoothedRanges, MovingAverageType.Exponential, prms.AveragePeriod, prms.GapFill);
			// The second average runs over the first average's output, giving the double-smoothed
			// range used as the ratio's denominator.
			IList<double> doubleEMAs = MovingAverage.CalculateMovingAverage(singleEMAs, MovingAverageType.Exponential, prms.AveragePeriod, prms.GapFill);
			List<double> result = new List<double>(count);

			Summation sum = new Summation(prms.SumPeriod);
			for (int i = 0; i < count; i++)
			{
				double sv = singleEMAs[i];
				double dv = doubleEMAs[i];

				double newVal;
				// A zero double average would divide by zero, so it is treated like a missing
				// value: the bar gets NaN and no ratio is added to the sum.
				if (!double.IsNaN(sv) && !double.IsNaN(dv) && dv != 0)
				{
					double ratio = sv / dv;
					sum.Add(ratio);
					if (sum.HasValue)
						newVal = sum.Value;
					else
						newVal = double.NaN;
				}
				else
				{
					newVal = double.NaN;
				}

				result.Add(newVal);
			}
			Line.DataArray = result;
		}
	}
}
