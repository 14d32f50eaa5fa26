/*
 * Builds a money flow index from the average-price and volume series. A first pass gives each bar
 * a raw flow of average times volume and files it as positive when the average rose from the last
 * valid bar, otherwise as negative. A second pass sums the most recent Period valid positive and
 * negative flows for each bar and maps their ratio onto 0 to 100. Reference lines sit at 80 and
 * 20.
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
	/// A <see cref="Study"/> that calculates Money Flow Index.
	/// </summary>
	[DataContract]
	public class MoneyFlowIndex : Study
	{
		/// <summary>
		/// Creates instance for the <see cref="MoneyFlowIndex"/> OHLC study. 
		/// </summary>
		public MoneyFlowIndex()
		{
			Parameters = new PeriodParameters(14);
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[] { 
				new StudyLine(Resources.Mfi, 1, ThemeColor.Data6, PlotType.Line),
				new HorizontalLine(Resources.UpperLimit, 80, ThemeColor.Data3, DashStyles.Dash),
				new HorizontalLine(Resources.LowerLimit, 20, ThemeColor.Data3, DashStyles.Dash)
			});
		}

		/// <summary>
		/// Calculates the MoneyFlowIndex using the specified cache and parameters.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		/// <param name="par">The parameters to use.</param>
		public void Calculate(StudyCache cache, StudyParameters par)
		{
			Parameters = par;
			Calculate(cache);
		}

		/// <summary>
		/// Calculates the <see cref="Study"/>'s lines using the specified <see cref="StudyCache"/>.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		public override void Calculate(StudyCache cache)
		{
			IList<double> average = cache.AverageSeries;
			IList<double> volume = cache.VolumeSeries;

			if (average == null || volume == null)
			{
				Line.DataArray = null;
				return;
			}

			int period = ((PeriodParameters)Parameters).Period;
			int i, j, k;
			int count = Math.Min(average.Count, volume.Count);
			List<double> result = new List<double>(count);
			List<double> positiveRawMFs = new List<double>(count);
			List<double> negativeRawMFs = new List<double>(count);
			// Holds the previous valid average; NaN bars leave it unchanged, so comparisons reach
			// across gaps, and the first valid bar has no predecessor and gets NaN flows.
			double val, lastVal = double.NaN;
			for (i = 0; i < count; i++)
			{
				val = average[i];
				if (double.IsNaN(val) || double.IsNaN(volume[i]))
				{
					positiveRawMFs.Add(double.NaN);
					negativeRawMFs.Add(double.NaN);
				}
				else
				{
					double raw = val * volume[i];
					if (!double.IsNaN(lastVal))
					{
						// An unchanged average falls to the else branch and counts as negative
						// flow.
						if (val > lastVal)
						{
							positiveRawMFs.Add(raw);
							negativeRawMFs.Add(0);
						}
						else
						{
							positiveRawMFs.Add(0);
							negativeRawMFs.Add(raw);
						}
					}
					else
					{
						positiveRawMFs.Add(double.NaN);
						negativeRawMFs.Add(double.NaN);
					}
					lastVal = val;
				}
			}

			for (i = 0; i < count; i++)
			{
				if (double.IsNaN(positiveRawMFs[i]) || double.IsNaN(negativeRawMFs[i]))
				{
					result.Add(double.NaN);
					continue;
				}

				int skipped = 0;
				double sum1 = 0;
				double sum2 = 0;
				double newVal;
				int included = 0;
				// The lower bound widens by one for each skipped NaN bar, so gaps do not shrink
				// the window; the loop stops as soon as period valid bars are summed.
				for (j = i; j >= 0 && j >= i - period - skipped; j--)
				{
					double v1 = positiveRawMFs[j];
					double v2 = negativeRawMFs[j];
					if (double.IsNaN(v1) || double.IsNaN(v2))
					{
						skipped++;
						continue;
					}
					sum1 += v1;
					sum2 += v2;
					included++;
					if (included == period)
						break;
				}

				// Too few valid bars, as near the series start, leaves the bar NaN.
				if (included < period)
				{
					newVal = double.NaN;
				}
				else
				{
					// Example: positive 300 and negative 100 give a ratio of 3 and 100 - 100/4 =
					// 75; a zero negative sum with a positive one gives infinity and 100, while
					// both zero gives NaN.
					double moneyRatio = sum1 / sum2;
					newVal = 100.0 - (100.0 / (1.0 + moneyRatio));
				}

				result.Add(newVal);
			}
			Line.DataArray = result;
		}
	}
}
