/*
 * Plots the gap between the MACD line and its signal average as a histogram around a dashed zero
 * line. Calculate reuses Macd.Calculate with the same MacdParameters, subtracts the signal list
 * from the MACD list, and then fills a per-bar colour list that marks negative bars as down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using WpfDashStyles = System.Windows.Media.DashStyles;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	[DataContract]
	public class MacdOscillator : Study
	{
		/// <summary> Constructor. </summary>
		public MacdOscillator()
		{
			Parameters = new MacdParameters();
			DefaultScale = AspenScale.AspenScaleDecimal4;
			Lines.AddRange(new StudyLine[]{
											 new StudyLine(Res.MacdOsc, 1, ThemeColor.Accent16, PlotType.Histogram),
											 new HorizontalLine(Res.Zero, 0, ThemeColor.Accent11, WpfDashStyles.Dash),
							              });

			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Accent9;
			Lines[0].DownColor = ThemeColor.Accent13;
		}
		
		public override void Calculate(StudyCache cache)
		{
			MacdParameters parms = (MacdParameters)Parameters;

			// Slow moving average as calculated
			IList<double> signalLine;
			IList<double> macdCalc = Macd.Calculate(GetDataSeries(cache, parms.Price1), GetDataSeries(cache, parms.Price2), parms, out signalLine);
			
			// then the signal line is subtracted from it. (Oscillator)
			Line.DataArray = Function.Subtract(macdCalc, signalLine);
			
			if (Line.DataArray == null)
				return;

			// The colour list gets one seed entry when it is absent or empty. The loop then
			// overwrites existing entries and appends past the end, so the first DataArray.Count
			// entries always match the data.
			if ((Line.AltColors == null) || (Line.AltColors.Count == 0))
			{
				Line.AddAltColor(StudyLineModel.AltColorType.COLOR_UP);
			}

			for (int i = 0; i < Line.DataArray.Count; i++)
			{
				StudyLineModel.AltColorType type = StudyLineModel.AltColorType.COLOR_UP;

				// Only values strictly below zero count as down; zero and NaN stay COLOR_UP,
				// because NaN < 0 is false.
				if (Line.DataArray[i] < 0)
				{
					type = StudyLineModel.AltColorType.COLOR_DOWN;
				}

				if (i < Line.AltColors.Count)
				{
					Line.AltColors[i] = type;
				}
				else
				{
					Line.AddAltColor(type);
				}
			}
		} // End Calculate
	} // End class MacdOscillator
}
