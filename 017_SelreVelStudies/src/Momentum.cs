/*
 * Computes momentum as each value of the chosen series minus an earlier value, and plots it with
 * up and down colors next to a dashed horizontal line. The instance Calculate reads the series,
 * period and delay from MomentumParameters and passes them to the static overload. That overload
 * walks the input once and returns a list of the same length, with NaN wherever no value is
 * produced.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;


namespace SelreVel.Studies
{
	/// <summary>
	/// Calculates Market Momentum which is the difference between the last
	/// close and the close "n" periods ago.
	/// </summary>
	[DataContract]
	[ApplicationCategory("MarketVelocity")]
	[ApplicationCategory("OverboughtOversold")]
    public class Momentum : Study
	{
		#region Constructor
		public Momentum()
			:base()
		{
			DefaultScale = AspenScale.AspenScaleDecimal4;
			Parameters = new MomentumParameters();
			Lines.AddRange(new StudyLine[] { 
				new StudyLine(Resources.Mtm, 1d, ThemeColor.Plot1, PlotType.Line),
				new HorizontalLine(Resources.Zero, 0d, ThemeColor.Plot2, System.Windows.Media.DashStyles.Dash) });

			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Plot7;
			Lines[0].DownColor = ThemeColor.Plot5;
		}
		#endregion  // Constructor

		#region Public Methods
		public override void Calculate(StudyCache cache)
		{
			MomentumParameters p = (MomentumParameters)Parameters;
			// The delay passed here is MomentumParameters.Delay, which equals the period. The cast
			// throws InvalidCastException if Parameters is replaced with another type.
			Line.DataArray = Calculate(cache.GetDataSeries(this, p.Price), p.Period, p.Delay);
			Function.SetDisplayColor(Line, true, 0);
		}

		public static IList<double> Calculate(IList<double> input, int period)
		{
			// The shorter overload uses the period as the delay as well.
			return Calculate(input, period, period);
		}

		public static IList<double> Calculate( IList<double> input, int period, int delay )
		{
			// A null series gives a null result, not an empty list.
			if( input == null )
			{
				return null;
			}

			int count = input.Count;
			List<double> data = new List<double>(count);
			double previousClose = double.NaN;
			int i;

			// Leading NaNs are skipped, and previousClose becomes the first real value. That
			// value's own slot, like each NaN before it, is output as NaN and also uses up one
			// step of delay.
			for ( i = 0; i < count && double.IsNaN(previousClose); i++)
			{
				previousClose = input [ i ];
				if (delay > 0) delay--;
				data.Add(Double.NaN);
			}
			
			// looseFactor starts just past the anchor value and trails the loop as the next
			// candidate for previousClose.
			int looseFactor = i;
			int dataCount = 0;

			for (; i < count; i++)
			{
				double currentValue = input [ i ];
				double mtm;

				if (!double.IsNaN(currentValue))
				{
					dataCount++;
					// Only non-NaN values are counted, so the lag is measured in real values. For
					// example, input 1,2,3,4,5 with period 2 first produces 3-1 at index 2, then
					// 4-2 and 5-3, giving NaN,NaN,2,2,2.
					if( dataCount >= period )
					{
						mtm = currentValue - previousClose;
						// The anchor moves forward one real input for each difference computed,
						// skipping any NaNs.
						previousClose = double.NaN;
						while (double.IsNaN(previousClose))
							previousClose = input[looseFactor++];
					}
					else
					{
						mtm = double.NaN;
					}
				}
				else
				{
					mtm = double.NaN;
				}
				
				// Any delay still left replaces computed values with NaN. With period 2 and delay
				// 2, the example above is unchanged, because one delay step was spent in the skip
				// loop and the slot it blanks here was already NaN.
				if (delay > 0)
				{
					data.Add(Double.NaN);
					delay--;
				}
				else
				{
					data.Add(mtm);
				}
			}
			
			return data;
		}
		#endregion // Public Methods
	}
}
