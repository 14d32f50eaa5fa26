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
	/// A <see cref="Study"/> that calculates a Moving Average Oscillator.
	/// </summary>
	[DataContract]
	public class MovingAverageOscillator : Study
	{
		/// <summary>
		/// Creates instance for the <see cref="MovingAverageOscillator"/> study. 
		/// </summary>
		public MovingAverageOscillator()
		{
			DefaultScale = AspenScale.AspenScaleDecimal3;
			Parameters = new MovingAverageOscillatorParameters();
			Lines.AddRange(new StudyLine[] { 
				new StudyLine(Resources.Osc, 1, ThemeColor.Data6, PlotType.Line),
				new HorizontalLine(Resources.Zero, 0, ThemeColor.Data3, DashStyles.Dash)
			});
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Data2;
			Lines[0].DownColor = ThemeColor.Data5;
		}

		/// <summary>
		/// Calculates the <see cref="Study"/>'s lines using the specified <see cref="StudyCache"/>.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		public override void Calculate(StudyCache cache)
		{
			MovingAverageOscillatorParameters prms = ( MovingAverageOscillatorParameters ) Parameters;
			Line.DataArray = Calculate(GetDataSeries(cache, prms.Price1), GetDataSeries(cache, prms.Price2),
				prms.AverageType1, prms.AverageType2, prms.Period1, prms.Period2, prms.Delay, prms.GapFill);
			// Colours the line with the down colour when it is below zero, after DataArray has
			// been set.
			Function.SetDisplayColor(Line, true, 0);
		}

		/// <summary>
		/// Calculates the MovingAverageOscillator using the specified input, average type, period, delay and gap fill settings.
		/// </summary>
		/// <param name="input1">The first input series.</param>
		/// <param name="input2">The second input series.</param>
		/// <param name="averageType1">The average type applied to the first input.</param>
		/// <param name="averageType2">The average type applied to the second input.</param>
		/// <param name="period1">The period of the first average.</param>
		/// <param name="period2">The period of the second average.</param>
		/// <param name="delay">The delay.</param>
		/// <param name="gapFill">Whether gaps are filled.</param>
		/// <returns>The difference of the two averages.</returns>
		public static IList<double> Calculate(IList<double> input1, IList<double> input2, MovingAverageType averageType1,
			MovingAverageType averageType2, double period1, double period2, int delay, bool gapFill)
		{
			if (input1 == null || input2 == null)
				return null;

			IList<double> ma1 = MovingAverage.CalculateMovingAverage(input1, averageType1, period1, delay, gapFill);
			IList<double> ma2 = MovingAverage.CalculateMovingAverage(input2, averageType2, period2, delay, gapFill);
			if (ma1 == null || ma2 == null)
				return null;

			// Both periods are normalised as Simple, whatever average types are chosen, so the
			// sign follows period length alone.
			double normalized1 = MovingAverage.NormalizePeriod(MovingAverageType.Simple, period1);
			double normalized2 = MovingAverage.NormalizePeriod(MovingAverageType.Simple, period2);

			// Always return a positive value when the lower frequency is above. 
			List<double> returnVal;
			// The longer period is subtracted from the shorter one, so a positive value means the
			// shorter average is above the longer.
			if (normalized1 > normalized2)
				returnVal = Function.Subtract(ma2, ma1);
			else
				returnVal = Function.Subtract(ma1, ma2);

			// need to clear these since these are result-arrays from functions.
			if (ma1 != null)
			{
				// Clearing ma1 and ma2 is safe only because Subtract has already produced
				// returnVal as a separate list.
				ma1.Clear();
				ma1 = null;
			}
			if (ma2 != null)
			{
				ma2.Clear();
				ma2 = null;
			}

			return returnVal;
		}
	}
}
