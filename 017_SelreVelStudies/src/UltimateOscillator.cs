/*
 * Computes the Ultimate Oscillator, a weighted blend of three buying-pressure ratios over short,
 * medium and long periods, scaled by 100 and drawn with guide lines at 70 and 30. Calculate first
 * builds close minus true low for each bar. For each of the three periods from
 * UltimateOscillatorParameters, it divides the running sums of that value by the running sums of
 * true range. The three ratios are weighted 4, 2 and 1, then divided by 7.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows.Media;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	/// <summary>
	/// Ultimate Oscillator
	/// </summary>
	[DataContract]
	public class UltimateOscillator : Study
    {
		public UltimateOscillator()
		{
			this.Parameters = new UltimateOscillatorParameters();
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
			this.Lines.AddRange(new StudyLine[]{
				new StudyLine(SelreVel.Studies.Properties.Resources.UO, 1.0, ThemeColor.Line1, PlotType.Line),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.UpperLimit, 70, ThemeColor.Line2, DashStyles.Dash),
				new HorizontalLine(SelreVel.Studies.Properties.Resources.LowerLimit, 30, ThemeColor.Line2, DashStyles.Dash)});
        }

		/// <summary>
		/// Calculate Ultimate Oscillator values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			System.Collections.Generic.IList<double> trueLow = cache.TrueLowSeries;
			System.Collections.Generic.IList<double> close = cache.CloseSeries;
			System.Collections.Generic.IList<double> trueRange = cache.TrueRangeSeries;
			if (close == null || trueLow == null || trueRange == null)
			{
				//No data
				this.Line.DataArray = null;
				return;
			}
			UltimateOscillatorParameters parameters = (UltimateOscillatorParameters)Parameters;

			System.Collections.Generic.IList<double> tempP1, tempP2, tempP3; // Final result
			// The length uses only true low and close, and trueRange is passed to
			// Function.RangeSum as it is.
			int len = Math.Min(trueLow.Count, close.Count);
			System.Collections.Generic.List<double> tempPrice = new System.Collections.Generic.List<double>(len);
			for (int i = 0; i < len; ++i)
			{
				// A NaN in either input gives NaN buying pressure for that bar.
				if (double.IsNaN(trueLow[i]) || double.IsNaN(close[i]))
				{
					tempPrice.Add(double.NaN);
				}
				else
				{
					tempPrice.Add(close[i] - trueLow[i]);
				}
			}

			// rangeSum1 holds the Period1 ratio, tempP1 the Period2 ratio and tempP2 the Period3
			// ratio, and tempP3 then receives their weighted sum.
			System.Collections.Generic.List<double> rangeSum1 = Function.Divide(Function.RangeSum(tempPrice, parameters.Period1), Function.RangeSum(trueRange, parameters.Period1));
			tempP1 = Function.Divide(Function.RangeSum(tempPrice, parameters.Period2), Function.RangeSum(trueRange, parameters.Period2));
			tempP2 = Function.Divide(Function.RangeSum(tempPrice, parameters.Period3), Function.RangeSum(trueRange, parameters.Period3));
			// Example with ratios 0.5, 0.6 and 0.4: 4 * 0.5 + 2 * 0.6 + 0.4 = 3.6, and 3.6 / 7 *
			// 100 = 51.43.
			tempP3 = Function.Add(Function.Add
				(Function.Multiply(rangeSum1, 4.0)
				, Function.Multiply(tempP1, 2.0))
				, tempP2);
			this.Line.DataArray = Function.Multiply(Function.Divide(tempP3, 7.0), 100.0);   
		}
    }

	/// <summary>
	/// Parameters for UltimateOscillator indicator.
	/// </summary>
	[DataContract]
	public class UltimateOscillatorParameters : StudyParameters
	{
		/// <summary>
		/// Defaults are 7, 14 and 28 bars, and Period1 carries weight 4 while Period3 carries
		/// weight 1. The setters accept any value.
		/// </summary>
		private int period1 = 7;
		private int period2 = 14;
		private int period3 = 28;

		[DataMember]
		public int Period1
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
		public int Period2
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

		[DataMember]
		public int Period3
		{
			get
			{
				return this.period3;
			}
			set
			{
				this.period3 = value;
			}
		}

		public override string GetParamValueLabel()
		{
			// The label is the three periods joined with commas, such as 7,14,28.
			return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new object[]{Period1.ToString(), Period2.ToString(), Period3.ToString()});
		}
    }
}
