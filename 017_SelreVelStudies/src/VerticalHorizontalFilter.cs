/*
 * Computes the Vertical Horizontal Filter on closes. It divides the spread between the highest and
 * lowest close over the period by the sum of the absolute close-to-close changes over the same
 * period. The period defaults to 28.
 */
using System.Runtime.Serialization;

using SelreVel.Core.API;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;

namespace SelreVel.Studies
{
	/// <summary>
	/// Vertical Horizontal Filter (VHF)
	/// </summary>
	[DataContract]
	public class VerticalHorizontalFilter : Study
    {
		public VerticalHorizontalFilter()
		{
			this.Parameters = new PeriodParameters(28);
			this.DefaultScale = AspenScale.AspenScaleDecimal2;
			this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Vhf, 1, ThemeColor.Line1, PlotType.Line));
		}

		/// <summary>
		/// Calculate Vertical Horizontal Filter values.
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			System.Collections.Generic.IList<double> close = cache.CloseSeries;
			if ( close == null)
			{
				//No data
				this.Line.DataArray = null;
				return;
			}
			int period = ((PeriodParameters)Parameters).Period;
			int len = close.Count;

			List<double> highestHigh = Function.RMax(close, period);
            IList<double> lowestLow = Function.RMin(close, period);

			IList<double> tempP1 = Function.Subtract(highestHigh, lowestLow);

            // tempC is the close series shifted one bar later, with NaN at bar 0, so close minus
            // tempC gives each bar's change.
            List<double> tempC = new List<double>(len);
			tempC.Add(double.NaN);
            for (int i = 1; i < len; ++i)
            {				
				tempC.Add(close[i - 1]);
            }

			IList<double> rangeSum = Function.RangeSum(Function.Abs(Function.Subtract(close, tempC)), period);
            // Example: a spread of 6 with absolute changes summing to 12 gives 0.5.
            IList<double> divisionResult = Function.Divide(tempP1, rangeSum);
            this.Line.DataArray = divisionResult; 
		}
    }
}
