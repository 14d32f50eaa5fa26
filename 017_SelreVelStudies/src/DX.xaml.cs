/*
 * Computes the directional movement index line. It gets +DI and -DI series from
 * DirectionalMovementIndex and turns each pair into the absolute difference divided by the sum,
 * times 100. The instance Calculate first converts any AdxParameters into
 * DirectionalMovementParameters. It then passes the cache's high, low and close series to the
 * static Calculate, whose result becomes the line's data.
 */
using System;
using System.Collections.Generic;
using SelreVel.Windows.Controls;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// Directional Indicator.
    /// </summary>
    [DataContract]
    public class DX : Study
    {
        /// <summary>
        /// initailize a DX Study
        /// </summary>
        public DX()
		{
            Parameters = new DirectionalMovementParameters();

            DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal2;
			Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Dmx, 1.0, Windows.Media.ThemeColor.Gray8, PlotType.Line));
		}

        /// <summary>
        /// Calculate Study
        /// </summary>
        /// <param name="cache">data cache</param>
        public override void Calculate(StudyCache cache)
        {
            if (Parameters is AdxParameters)
            {
                AdxParameters ap = (AdxParameters)Parameters;
                // ADX-style parameters are replaced by directional movement parameters carrying
                // the DX average type, DX period and gap fill, so the cast on the next statement
                // succeeds.
                Parameters = new DirectionalMovementParameters() { AverageType = ap.DXAverageType, Period = ap.DXPeriod, GapFill = ap.GapFill };
            }

            Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries, (DirectionalMovementParameters)Parameters);
        }

        /// <summary>
        /// calculated directional movement index
        /// </summary>
        /// <param name="highs">input data</param>
        /// <param name="lows">input data</param>
        /// <param name="closes">input data</param>
        /// <param name="parms">parameters</param>
        /// <returns>directional movement index</returns>
        public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> closes, DirectionalMovementParameters parms)
        {
            if (highs == null || lows == null || closes == null || parms == null)
                return null;

            List<double> pdi;
            List<double> mdi;

            // Both output lists come back through out parameters; if either is null the whole
            // result is null.
            DirectionalMovementIndex.Calculate(highs, lows, closes, parms, out pdi, out mdi);

            if (pdi == null || mdi == null)
                return null;

            // The shorter of the two series sets the length, so indexing either list stays in
            // range.
            int count = Math.Min(pdi.Count, mdi.Count);
            List<double> data = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                double diff;
                double sPDI = pdi[i];
                double sMDI = mdi[i];
                // Example: +DI 30 and -DI 10 give |20| / 40 * 100 = 50. A NaN on either side gives
                // NaN, and both at 0 give 0 / 0, also NaN.
                if (!double.IsNaN(sPDI) && !double.IsNaN(sMDI))
                    diff = Math.Abs(sPDI - sMDI) / (sPDI + sMDI) * 100;
                else
                    diff = double.NaN;

                data.Add(diff);
            }

            return data;
        }
    }
}
