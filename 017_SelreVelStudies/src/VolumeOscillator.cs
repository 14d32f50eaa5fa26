/*
 * Plots the ratio of two moving averages of volume, together with a dashed horizontal line. Both
 * averages take their types, periods, shared delay and gap fill from VolumeOscillatorParameters.
 * The results are then divided index by index.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;


namespace SelreVel.Studies
{
	[DataContract]
	public class VolumeOscillator : Study
	{
		public VolumeOscillator()
			:base()
		{
			Parameters = new VolumeOscillatorParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[] {
				new StudyLine(Resources.VolOsc, 1d, ThemeColor.Plot1, PlotType.Line),
				new HorizontalLine(Resources.Zero, 1d, ThemeColor.Plot2, System.Windows.Media.DashStyles.Dash) });
		}

		public override void Calculate(StudyCache cache)
		{
			IList<double> vol = cache.VolumeSeries;
			// When there is no volume, the line's data is cleared and no averages are computed.
			if (vol == null)
			{
				Line.DataArray = null;
				return;
			}
			
			VolumeOscillatorParameters p = (VolumeOscillatorParameters)Parameters;
			
			// Both averages receive p.Delay, which is the larger of the two delays
			// MovingAverage.CalculateDelay gives for the chosen types and periods.
			IList<double> ma1 = MovingAverage.CalculateMovingAverage(vol, p.AverageType1, p.Period1, p.Delay, p.GapFill)  ;
			IList<double> ma2 = MovingAverage.CalculateMovingAverage(vol, p.AverageType2, p.Period2, p.Delay, p.GapFill);
			// The output is only as long as the shorter of the two averages.
			int count = Math.Min(ma1.Count, ma2.Count);
			List<double> data = new List<double>(count);
			
			for (int i = 0; i < count; i++)
			{
				double f1 = ma1[i];
				double f2 = ma2[i];
				
				// prevent zero divides.
				if (!Double.IsNaN(f1) && !Double.IsNaN(f2) && f2 != 0.0)
				{
					// For example, a first average of 1200 over a second of 1000 plots 1.2.
					data.Add((double)f1 / f2);
				}
				else
				{
					data.Add(Double.NaN);
				}
			}
			
			Line.DataArray = data;
		}
	}
}
