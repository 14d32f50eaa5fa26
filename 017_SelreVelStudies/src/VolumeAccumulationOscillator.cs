/*
 * Computes the Volume Accumulation Oscillator. For each bar, it takes where the close sits in the
 * high-low range, from -1 at the low to 1 at the high, and multiplies that by volume. The
 * oscillator is the Period1 moving average of those values minus the Period2 moving average. The
 * instance Calculate passes the cache series and VolumeAccumOscillatorParameters to the static
 * Calculate. Each average's type and period are set separately, but both averages receive the same
 * delay.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Media;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;

namespace SelreVel.Studies
{
	/// <summary>
	/// Volume Accumulation Oscillator
	/// </summary>
	[DataContract]
	public class VolumeAccumulationOscillator : Study
    {
		public VolumeAccumulationOscillator()
		{
			this.Parameters = new VolumeAccumOscillatorParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal1;
			this.Lines.AddRange(new StudyLine[]{
				new StudyLine(SelreVel.Studies.Properties.Resources.Vao, 1.0, ThemeColor.Line1, PlotType.Line),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.Zero, 0.0, ThemeColor.Line2, DashStyles.Dash)});
			this.Lines[0].UseDownColor = true;
			this.Lines[0].Color = ThemeColor.Level3;
			this.Lines[0].DownColor = ThemeColor.Level6;
		}

		/// <summary>
		/// Calculate Volume Accumulation Oscillator Values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
            Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, cache.VolumeSeries, (VolumeAccumOscillatorParameters)Parameters);
			Function.SetDisplayColor(this.Line, true, 0);
        }

		public static System.Collections.Generic.IList<double> Calculate(System.Collections.Generic.IList<double> highs, System.Collections.Generic.IList<double> lows, System.Collections.Generic.IList<double> opens, System.Collections.Generic.IList<double> closes, System.Collections.Generic.IList<double> volumes, VolumeAccumOscillatorParameters parms)
		{
			if (highs == null || lows == null || opens == null || closes == null || volumes == null)
			{
				//No data
				return null;
			}
            // Only bars present in all five series are used.
            int min = MathEx.Min(highs.Count, lows.Count, opens.Count, closes.Count, volumes.Count);
            List<double> vao = new List<double>(min);
			for (int i = 0; i < min; i++)
			{
                double high = highs[i];
                double low = lows[i];   
                double open = opens[i];
                double close = closes[i];
                double volume = volumes[i];
				double result;
                if (!double.IsNaN(high) && !double.IsNaN(low) && !double.IsNaN(open) && !double.IsNaN(close) && !double.IsNaN(volume))
                {
                    double range = high - low;                   
                    // A zero-range bar counts as 0 here, whereas VariableAccumulationDistribution
                    // uses the full volume. Example: high 12, low 10, close 11.5 and volume 1000
                    // give (1.5 - 0.5) / 2 * 1000 = 500.
                    if (range != 0.0)
                    {
                        result = ((close - low - (high - close)) / range) * volume;
                    }
					else
					{
						result = 0.0;
					}
                }
                else
                {
                    result = double.NaN;
                }
				vao.Add(result);
			}
			// parms.Delay is the larger of the two averages' delays, and it is passed to both.
			int delay = parms.Delay;
			IList<double> maResult1 = MovingAverage.CalculateMovingAverage(vao, parms.AverageType1, parms.Period1, delay, parms.GapFill);
			IList<double> maResult2 = MovingAverage.CalculateMovingAverage(vao, parms.AverageType2, parms.Period2, delay, parms.GapFill);
			System.Collections.Generic.List<double> oscillator = new System.Collections.Generic.List<double>(min);
			// The loop reads both averages at every index below min, so each result must be at
			// least min long. A NaN in either average gives NaN. Example: averages of 600 and 450
			// give 150.
			for(int i = 0; i < min; ++i)
			{
                double value1 = maResult1[i];
                double value2 = maResult2[i];
                if (!double.IsNaN(value1) && !double.IsNaN(value2))
                {
                    oscillator.Add(value1 - value2);
                }
                else
                {
					oscillator.Add(double.NaN);
                }
			}
            return oscillator; 
		}
	}

	/// <summary>
	/// Parameters for VolumeAccumulationOscillator indicator.
	/// </summary>
	[DataContract]
	public class VolumeAccumOscillatorParameters : StudyParameters
	{
		/// <summary>
		/// The average types start at the enum's default value. The periods are doubles that
		/// default to 3 and 10.
		/// </summary>
		private MovingAverageType averageType1;
		private MovingAverageType averageType2;
		private double period1 = 3d;
		private double period2 = 10d;

		#region Data Members

		[DataMember]
		public MovingAverageType AverageType1
		{
			get
			{
				return this.averageType1;
			}
			set
			{
				this.averageType1 = value;
			}
		}

		[DataMember]
		public MovingAverageType AverageType2
		{
			get
			{
				return this.averageType2;
			}
			set
			{
				this.averageType2 = value;
			}
		}

		[DataMember]
		public double Period1
		{
			get
			{
				return this.period1;
			}
			set
			{
				this.period1 = value;
			}
		}

		[DataMember]
		public double Period2
		{
			get
			{
				return this.period2;
			}
			set
			{
				this.period2 = value;
			}
		}
		#endregion

		public override int Delay
		{
			// Takes the larger of the delays that MovingAverage.CalculateDelay reports for each
			// type and period pair.
			get { return Math.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2)); }
		}

		public override string GetParamValueLabel()
		{
			// The label lists the two periods, such as 3,10.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1}", new object[]{Period1.ToString(), Period2.ToString()});		
		}
	}
}
