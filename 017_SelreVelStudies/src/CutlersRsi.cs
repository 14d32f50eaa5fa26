using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using WpfDashStyles = System.Windows.Media.DashStyles;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	/// <summary>
	/// Cutler's RSI averages the up and down moves with a simple average, not the smoothed average
	/// used by Wilder's RSI; the upper and lower guides are drawn at 80 and 20.
	/// </summary>
	[DataContract]
	public class CutlersRsi : Study
	{
		/// <summary> Constructor.</summary>
		public CutlersRsi()
		{
			Parameters = new CutlersRsiParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Lines.AddRange(new StudyLine[]{
											 new    StudyLine       (Res.Crsi, 1, ThemeColor.Accent16, PlotType.Line),
											 new    HorizontalLine  (Res.UpperLimit, 80, ThemeColor.Accent11, WpfDashStyles.Dash),
											 new    HorizontalLine  (Res.LowerLimit, 20, ThemeColor.Accent11, WpfDashStyles.Dash),
							}  );
		}
	
		/// <summary> Calculates Relative Strength Index (RSI). </summary>
		override public void Calculate(StudyCache cache)
		{	
			CutlersRsiParameters parms = (CutlersRsiParameters) Parameters;
			
			// Setup data array
			IList<double> input = cache.GetDataSeries(this, parms.Price);
			// The line is cleared first, so every early return leaves no plot rather than stale
			// data.
			Line.DataArray = null;
			
			if (input == null)
				return;
			
			int len = input.Count;
			// The output lists are roughly as long as the input
			var rsi = new List<double>(len);
			var data1 = new List<double>(len);
			var data2 = new List<double>(len);

			double val;
			double prev = double.NaN;
			double data1Val;
			double data2Val;

			// First we calculate the rate of change from session to session
			// and store the results into data1 and data2.
			for (int i = 0; i < len; i++)
			{
				val = input[i];

				if (!double.IsNaN(val))
				{
					// A NaN bar does not reset prev, so the next valid bar is compared with the
					// last valid bar before the gap.
					if (!double.IsNaN(prev))
					{
						if(val > prev)
						{
							data1Val = val - prev;
							data2Val = 0;
						}
						else if(prev > val)
						{
							data1Val = 0;
							data2Val = prev - val;
						}
						else
						{
							data1Val = 0;
							data2Val = 0;
						}
					}
					else
					{
						// if this is the first one, there is no session rate of change
						data1Val = double.NaN;
						data2Val = double.NaN;
					}

					// Get next prev (last) value
					prev = val;
				}
				else
				{
					data1Val = double.NaN;
					data2Val = double.NaN;
				}

				data1.Add(data1Val);
				data2.Add(data2Val);
			}

			var periodData1 = MovingAverage.CalculateMovingAverage(data1, MovingAverageType.Simple, parms.Period, parms.GapFill);
			var periodData2 = MovingAverage.CalculateMovingAverage(data2, MovingAverageType.Simple, parms.Period, parms.GapFill);
			
			if ((periodData1 == null) || (periodData2 == null))
				return;

			len = Math.Min(periodData1.Count, periodData2.Count);
			
			for (int i = 0; i < len; i++)
			{	
				// The formula for RSI is RSI = 100 - 100/(1 + RS), where
				// RS = Average of 'n' up sessions / Average of 'n' down sessions
				if (!double.IsNaN(periodData1[i]) && !double.IsNaN(periodData2[i]))
				{
					// If every move in the window is up, the down average is 0 and RS is
					// +Infinity, giving 100. If both averages are 0, RS is NaN and the bar is NaN.
					// Example: averages 2 and 1 give RS 2 and RSI 100 - 100/3 ≈ 66.67.
					double RS = periodData1[i] / periodData2[i];
					val = 100 - (100 / (1 + RS));
				}
				else
				{
					val = double.NaN;
				}
				
				rsi.Add(val);
			}
			Line.DataArray = rsi;
		} // End Calculate

	} // End class CutlersRsi
}
