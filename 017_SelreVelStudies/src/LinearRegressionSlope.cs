using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

using Res = SelreVel.Studies.Properties.Resources;

namespace SelreVel.Studies
{
	[DataContract]
	public class LinearRegressionSlope : Study
	{
		///<summary> Returns a normalized rate-of-change to give an idea of how strong a trend is. </summary>
		public LinearRegressionSlope()
		{
			Parameters = new LinearRegressionSlopeParameters();
			DefaultScale = AspenScale.AspenScaleDecimal2;

			Lines.Add(new StudyLine(Res.LSlope, 1, ThemeColor.Accent16, PlotType.Line));
			Lines[0].UseDownColor = true;
			Lines[0].Color = ThemeColor.Accent9;
			Lines[0].DownColor = ThemeColor.Accent13;
		}
	
		///<summary> Linear Regression Slope </summary>
		public override void Calculate(StudyCache cache)
		{	
			LinearRegressionSlopeParameters  parms = (LinearRegressionSlopeParameters)Parameters;

			// The input series can be null; the static helper then returns null, so the line has
			// no plot.
			Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms.Period);
			
			// Colours the slope by sign, split at 0, so rising and falling trends can be told
			// apart.
			Function.SetDisplayColor(Line, true, 0);
		} // End Calculate
	
		///<summary> Linear Regression Slope Helper.</summary> 
		///<remarks> Useful for Indicator and Filter calculation. Accepts generic input and parameters.</remarks>
		///<param name="input">Input time series</param>
		///<param name="period">Period</param>
		///<returns>Calculated time series</returns>
		public static List<double> Calculate(IList<double> input, int period)
		{
			if (input == null)
				return null;

			List<double> x = null, xx = null, xy = null, y = null, yy = null;
			List<double> ysrc = null;
			List<double> output;

			// The helper fills the sum lists by reference. If any of them comes back null, no
			// slope is produced.
			LinearRegression.CalculateSumOfSquares(input, period, ref x, ref xx, ref xy, ref y, ref yy, ref ysrc);

			if (x == null || xx == null || xy == null || y == null || yy == null || ysrc == null)
				return null;

			// Only the overlap of all six lists is used, so the output is as long as the shortest
			// one.
			int len = MathEx.Min(x.Count, y.Count, yy.Count, xx.Count, xy.Count, ysrc.Count);
			output = new List<double>(len);

			for (int i = 0; i < len; i++)
			{
				if (double.IsNaN(x[i]) || double.IsNaN(xx[i]) || double.IsNaN(xy[i]) || double.IsNaN(y[i]) || double.IsNaN(yy[i]) || double.IsNaN(yy[i]))
				{
					output.Add(double.NaN);
					continue;
				}

				// A zero denominator becomes NaN; a zero numerator is a slope of 0, so an exactly
				// flat window shows a slope of 0.
				if (x[i] != 0)
				{
					double denom = x[i]*y[i] - xx[i]*xx[i];
					double numer = x[i]*ysrc[i] - xx[i]*xy[i];

					if (denom != 0)
					{
						output.Add(numer / denom);
						continue;
					}
				}
				// problem above, over-ride result with NaN
				output.Add(double.NaN);
			}
			return output;
		} // End Calculate
	} // End LinearRegressionSlope

	/// <summary> LinearRegressionSlopeParameters</summary>
	[DataContract]
	public class LinearRegressionSlopeParameters : StudyParameters
	{
		private int period = 14;
		private DataSeries price = DataSeries.FirstStudy;

		///<summary> Number of periods to measure Linear Regression Slope. </summary>
		[DataMember]
		public int Period
		{
			get {return period;}
			set
			{
				// Zero or negative periods are ignored and the previous value is kept.
				if (value > 0)
				{
					period = value;
				}
			}
		}
		
		/// <summary> Data used to feed the filter</summary>
		[DataMember]
		public DataSeries Price
		{
			get {return price;}
			set {price = value;}
		}
		
		/// <summary> Specifies start point for this indicator. </summary>
		public override int Delay
		{
			get {return period;}
		}
	
		///<summary> Gets a string representation of the parameters</summary>
		public override string ToString()
		{
			return period.ToString();
		}

		/// <summary> Gets a string representation of the parameters. </summary>
		public override string GetParamValueLabel()
		{
			return Period.ToString();
		}
	} // End class LinearRegressionSlopeParameters
}
