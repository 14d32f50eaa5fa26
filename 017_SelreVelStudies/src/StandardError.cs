/*
 * Computes a rolling standard error of the chosen price series around its regression line. The
 * instance Calculate passes the series and period from StandardErrorParameters to the static
 * Calculate. That method takes six per-bar sum lists from LinearRegression.CalculateSumOfSquares
 * and reduces each bar to one value, which is NaN wherever a sum it needs is NaN.
 */
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core;

namespace SelreVel.Studies
{
    [DataContract]

    public class StandardError : Study
    {
        public StandardError()
            : base()
        {
            this.Parameters = new StandardErrorParameters();
            this.DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal4;
            this.Lines.Add(new StudyLine(Resources.StdErr, 1F, SelreVel.Windows.Media.ThemeColor.GraphOrange, PlotType.Line));
        }

        /// <summary> Calculates the study
        /// </summary>
        /// <param name="cache">Cache</param>
        public override void Calculate(StudyCache cache)
        {
            StandardErrorParameters param = (StandardErrorParameters)this.Parameters;

            this.Line.DataArray = StandardError.Calculate(cache.GetDataSeries(this, param.Price), param.Period);
        }

        /// <summary> Calculates the study
        /// </summary>
        /// <param name="input">Input</param>
        /// <param name="period">Period</param>
        /// <returns>Result</returns>
        public static IList<double> Calculate(IList<double> input, int period)
        {
            if (input == null)
            {
                return null;
            }

            int nSize = input.Count;
            List<double> result = new List<double>(nSize);
            List<double> sumx = null;
            List<double> sumxx = null;
            List<double> sumy = null;
            List<double> sumxy = null;
            List<double> sumyy = null;
            List<double> lrSlopes = null;
            // The lists are filled by position, so what each one holds follows this argument
            // order.
            LinearRegression.CalculateSumOfSquares(input, period, ref sumx, ref sumxx, ref sumy, ref sumxy, ref sumyy, ref lrSlopes);

            // The output has one entry per input bar.
            for (int nSizeLoop = 0; nSizeLoop < nSize; nSizeLoop++)
            {
                double zzz;
                double sqrdZ;
                double value;
                
                if (double.IsNaN(lrSlopes[nSizeLoop]) || double.IsNaN(sumxx[nSizeLoop])
                    || double.IsNaN(sumy[nSizeLoop]) || double.IsNaN(sumxy[nSizeLoop]) || double.IsNaN(sumyy[nSizeLoop]))
                {
                    value = double.NaN;
                }
                else
                {
                    // zzz is the squared cross term divided by the spread term and is subtracted
                    // from the total variation in sqrdZ; the result is the square root of sqrdZ /
                    // (period * (period - 2)). Example with period 3: lrSlopes 28, sumxx 6, sumy
                    // 12, sumxy 14 and sumyy 56 give zzz = 144/6 = 24, sqrdZ = 168 - 144 - 24 = 0,
                    // and value 0.
                    zzz = Math.Pow(((double)period * lrSlopes[nSizeLoop] - sumxx[nSizeLoop] * sumy[nSizeLoop]), 2)
                        / ((double)period * sumxy[nSizeLoop] - Math.Pow(sumxx[nSizeLoop], 2.0));

                    sqrdZ = (double)period * sumyy[nSizeLoop] - Math.Pow(sumy[nSizeLoop], 2.0) - zzz;

                    value = Math.Sqrt(((double)(1) /
                                    ((double)(period * (period - 2)))) * sqrdZ);
                }
                result.Add(value);
            }
            return result;
        }
    }
}
