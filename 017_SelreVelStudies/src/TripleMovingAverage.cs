/*
 * Overlays three moving averages of closing prices on the price chart. Each average has its own
 * type, period and shift from TripleMovingAverageParameters. Calculate picks one input series per
 * average, computes the three averages independently, and labels each line with its period.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class TripleMovingAverage : Study
	{
		///<summary> Constructor. </summary>
		public TripleMovingAverage()
		{
			Parameters = new TripleMovingAverageParameters();
			Lines.AddRange(new StudyLine[]{
											 new StudyLine(Res.Avg1, 1, ThemeColor.Accent12   			, PlotType.Line),
											 new StudyLine(Res.Avg2, 1, ThemeColor.Accent14   			, PlotType.Line),
											 new StudyLine(Res.Avg3, 1, ThemeColor.Accent10   			, PlotType.Line),
							              });
		}

		public StudyLine AverageLine1
		{
			get {return Lines[0];}
		}

		public StudyLine AverageLine2
		{
			get {return Lines[1];}
		}

		public StudyLine AverageLine3
		{
			get {return Lines[2];}
		}

		///<summary> Calculates moving average. </summary>
		override public void Calculate(StudyCache cache)
		{
			TripleMovingAverageParameters parms = (TripleMovingAverageParameters)Parameters;

			// Setup data array
			List<IList<double>> inputs = new List<IList<double>>();
			
			List<int> shifts = new List<int>();
			shifts.Add(parms.Shift1);
			shifts.Add(parms.Shift2);
			shifts.Add(parms.Shift3);
			
			// calculate the three averages
			for (int i = 0; i < 3; i++)
			{
				IList<double> input = cache.CloseSeries;
				// Shift is set on the study itself and overwritten on each pass, so after the loop
				// it holds Shift3. A nonzero value switches that average's input from
				// cache.CloseSeries to GetDataSeries for Close.
				Shift = shifts[i];
				if (Shift != 0)
				{
					input = GetDataSeries(cache, DataSeries.Close);
				}
				inputs.Add(input);
			}
			
			// Each line averages its own chosen input, and all three use the same GapFill setting.
			AverageLine1.DataArray = MovingAverage.CalculateMovingAverage(inputs[0], parms.AverageType1, parms.Period1, parms.GapFill);
			AverageLine2.DataArray = MovingAverage.CalculateMovingAverage(inputs[1], parms.AverageType2, parms.Period2, parms.GapFill);
			AverageLine3.DataArray = MovingAverage.CalculateMovingAverage(inputs[2], parms.AverageType3, parms.Period3, parms.GapFill);
			
			// ParmString holds only the period, so with the defaults the labels are 5, 10 and 25.
			AverageLine1.ParmString = parms.Period1.ToString();
			AverageLine2.ParmString = parms.Period2.ToString();
			AverageLine3.ParmString = parms.Period3.ToString();
		} // End Calculate
	}
}
