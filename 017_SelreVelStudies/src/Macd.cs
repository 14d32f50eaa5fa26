using System.ComponentModel;
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using WpfDashStyles = System.Windows.Media.DashStyles;
using WpfColors = System.Windows.Media.Colors;
using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	[DataContract]
	public class Macd : Study
	{
		/// <summary> Constructor. </summary>
		public Macd()
		{
			Parameters = new MacdParameters();
			DefaultScale = AspenScale.AspenScaleDecimal4;
			Lines.AddRange(new StudyLine[]{
											 new StudyLine(Res.Macd, 1, ThemeColor.Accent12, PlotType.Line),
											 new StudyLine(Res.Signal, 1, ThemeColor.Accent14, PlotType.Line),
											 new HorizontalLine(Res.Zero, 0, ThemeColor.Accent11, WpfDashStyles.Dash),
							              });
			// Up and down colours are both set to the same accent, so the MACD line colour does
			// not change with its sign.
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Accent12;
			Lines[0].DownColor = ThemeColor.Accent12;
		}

		[Browsable(false)]
		public StudyLine MacdLine
		{
			get { return Lines[0]; }
		}

		[Browsable(false)]
		public StudyLine SignalLine
		{
			get { return Lines[1]; }
		}

		///<summary>
		/// Calculates Moving Average Convergence/Divergence.
		/// One of the MovingAverageTypes must be OSCILLATOR!
		///
		/// Fast and slow moving average Oscillator - The difference between
		/// a fast and slow moving average.
		/// Also there is a second (signal) moving average, calculated using
		/// the Oscillator as price data.
		///
		/// Use:
		/// - When the indicator line is below the signal line, its better to sell.
		/// - When is above the signal line, its better to buy.
		/// - When the divergence crosses the midline, it's the middle of a
		///   bearish or bullish movement respectively.
		/// </summary>
		override public void Calculate(StudyCache cache)
		{
			MacdParameters parms = (MacdParameters)Parameters;
			
			// Setup data array
			IList<double> signalList;
			IList<double> macdList;
			// The two prices are fetched separately, so the fast and slow averages can be taken
			// from different series.
			macdList = Calculate(GetDataSeries(cache, parms.Price1), GetDataSeries(cache, parms.Price2), parms, out signalList);
			Line.DataArray = macdList;
			// Called after DataArray is assigned, so the colours are based on the new values,
			// split at 0.
			Function.SetDisplayColor(Line, true, 0);

			SignalLine.DataArray = signalList;
		} // End Calculate

		/// <summary>
		/// Calculates Moving Average Convergence/Divergence
		/// One of the MovingAverageTypes must be OSCILLATOR!
		///
		/// Fast and slow moving average Oscillator - The difference
		/// between a fast and slow moving average.
		/// Also there is a second (signal) moving average, calculated using
		/// the Oscillator as price data.
		///
		/// Use:
		/// - When the indicator line is below the signal line, its better to sell.
		/// - When is above the signal line, its better to buy.
		/// - When the divergence crosses the midline, it's the middle
		///   of a bearish or bullish movement respectively.
		/// </summary>
		public static IList<double> Calculate(IList<double> input1, IList<double> input2, MacdParameters parms, out IList<double> signal)
		{
			IList<double> macd = MovingAverageOscillator.Calculate(input1, input2,
				parms.AverageType1, parms.AverageType2, parms.Period1, parms.Period2, parms.MaxDelay, parms.GapFill);
			signal = MovingAverage.CalculateMovingAverage(macd, parms.SignalAverageType, parms.SignalPeriod, parms.GapFill);
			return macd;
		}
	} // End class Macd
}
