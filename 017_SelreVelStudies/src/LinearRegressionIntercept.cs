/*
 * Plots a regression-based intercept of the chosen price series as an overlay line. The instance
 * Calculate passes the series and period from LinearRegressionInterceptParameters to the static
 * Calculate. That method asks LinearRegression.CalculateSumOfSquares for six per-bar sum lists and
 * combines them bar by bar, first into a slope and then into an intercept. If any sum list is
 * null, the whole result is null.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]

    public class LinearRegressionIntercept : Study
    {
        public LinearRegressionIntercept()
            : base()
        {
            this.Parameters = new LinearRegressionInterceptParameters();
            this.DefaultScale = Core.API.Price.AspenScale.AspenScaleDecimal2;
            this.Lines.Add(new StudyLine(Resources.LIntercept, 1F, SelreVel.Windows.Media.ThemeColor.GraphRed, PlotType.Line));
        }

        /// <summary> Calculates the study
        /// </summary>
        /// <param name="cache">Cache</param>
        public override void Calculate(StudyCache cache)
        {
            LinearRegressionInterceptParameters param = (LinearRegressionInterceptParameters)this.Parameters;

            this.Line.DataArray = LinearRegressionIntercept.Calculate(cache.GetDataSeries(this, param.Price), param.Period);
        }

        /// <summary> Calculates the study.
        /// </summary>
        /// <param name="input">Input time-series</param>
        /// <param name="period">Period parameter</param>
        /// <returns>Result</returns>
        public static List<double> Calculate(IList<double> input, int period)
        {
            if (input == null)
            {
                return null;
            }

            int nSize;
            int nSizeLoop;
            double denominator;
            double numerator;
            double value;
            double intercept = 0;
            List<double> xy = null;
            List<double> xx = null;
            List<double> yy = null;
            List<double> x = null;
            List<double> y = null;
            List<double> result = null;
            List<double> intercepts = null;

            // The six lists are filled by reference in this argument order, and the formulas below
            // depend on that slot order rather than on the local names.
            LinearRegression.CalculateSumOfSquares(input, period, ref xy, ref xx, ref yy, ref x, ref y, ref result);

            if (xy == null || xx == null || yy == null || x == null || y == null || result == null)
            {
                return null;
            }

            // Taking the smallest count keeps every index inside all six lists, so the output can
            // be shorter than the input when the lists differ in length.
            nSize = Math.Min(xy.Count, x.Count);
            nSize = Math.Min(nSize, y.Count);
            nSize = Math.Min(nSize, xx.Count);
            nSize = Math.Min(nSize, yy.Count);
            nSize = Math.Min(nSize, result.Count);

            intercepts = new List<double>(nSize);

            for (nSizeLoop = 0; nSizeLoop < nSize; nSizeLoop++)
            {
                if (double.IsNaN(xy[nSizeLoop]) || double.IsNaN(xx[nSizeLoop]) || double.IsNaN(yy[nSizeLoop]) || double.IsNaN(x[nSizeLoop]) || double.IsNaN(y[nSizeLoop]) || double.IsNaN(y[nSizeLoop]))
                {
                    value = double.NaN;
                    intercept = double.NaN;
                }
                else if (xy[nSizeLoop] != 0)
                {
                    // This has the same shape as the least-squares slope formula. For example,
                    // xy=3, x=14, xx=6, result=28 and yy=12 give denominator 3*14-6*6=6 and
                    // numerator 3*28-6*12=12, so value is 2, and the intercept is (12-2*6)/3=0.
                    denominator = (xy[nSizeLoop] * x[nSizeLoop]) - (xx[nSizeLoop] * xx[nSizeLoop]);
                    numerator = (xy[nSizeLoop] * result[nSizeLoop]) - (xx[nSizeLoop] * yy[nSizeLoop]);

                    // A zero denominator gives NaN for value, and that NaN carries through the
                    // intercept arithmetic below.
                    if (denominator != 0)
                    {
                        value = numerator / denominator;
                    }
                    else
                    {
                        value = double.NaN;
                    }

                    if (value != double.NaN)
                    {
                        intercept = (yy[nSizeLoop] - (value * xx[nSizeLoop])) / xy[nSizeLoop];
                    }
                    else
                    {
                        intercept = double.NaN;
                    }
                }
                else
                {
                    intercept = double.NaN;
                }
                intercepts.Add(intercept);
            }
            return intercepts;
        }
    }
}
