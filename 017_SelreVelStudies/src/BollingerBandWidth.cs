/*
 * Measures how wide the Bollinger bands are relative to their middle. The instance Calculate gets
 * the middle band and the top and bottom bands from BollingerBands for the chosen price series. It
 * copies the shift from the parameters and stores (top - bottom) / middle for each bar. The static
 * overload accepts any three band series.
 */
#region Using directives

using System;
using System.Windows.Media;
using System.Collections.Generic;
using SelreVel.Studies;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Runtime.Serialization;
using Color=SelreVel.Windows.Media.ThemeColor;

#endregion

namespace SelreVel.Studies
{
    /// <summary>
    /// Displays the width between the bollinger band upper and 
    /// lower bands relative to the middle band. <see cref="Study"/>
    /// </summary>
    [DataContract]
    public class BollingerBandWidth : Study
    {
        public BollingerBandWidth()
        {
            Parameters = new BollingerParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Bbw, 1, Color.PlotLine1Color, PlotType.Line));
		}

		public override void Calculate(StudyCache cache) {
			BollingerParameters parms = (BollingerParameters)Parameters;
			// Copying Shift displaces this line by the same number of bars as the bands it is
			// derived from.
			Shift = parms.Shift;
			List<double> top;
			List<double> bottom;
			IList<double> middle = BollingerBands.Calculate(GetDataSeries(cache, parms.Price), parms, out top, out bottom);
			Line.DataArray = Calculate(top, middle, bottom);
		}

		public static IList<double> Calculate(IList<double> topBand, IList<double>middleBand, IList<double>bottomBand) {
			if (topBand == null || middleBand == null || bottomBand == null) { return null; }
			// The output length is that of the shortest band.
			int range = MathEx.Min(topBand.Count, middleBand.Count, bottomBand.Count);
			List<double> list = new List<double>(range);
			for (int i = 0; i < range; i++) {
				double t = topBand[i];
				double b = bottomBand[i];
				double m = middleBand[i];
				// The m != 0 test avoids division by zero. For example, top 110, bottom 90 and
				// middle 100 give 0.2.
				if (!double.IsNaN(t) && !double.IsNaN(b) && !double.IsNaN(m) && m != 0) {
					list.Add((t - b) / m);
				} else {
					list.Add(double.NaN);
				}
			}
			return list;
		}
    }
}
