/*
 * Measures how closely recent prices fit a straight line. The static Calculate asks
 * LinearRegression for rolling sums over the period and combines them row by row into a squared
 * correlation coefficient. The result is drawn against fixed levels of 0.7 and 0.3. The override
 * reads the price series chosen in RSquaredParameters and passes that object's period.
 */
using SelreVel.Core;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates the R-Squared Index.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    public class RSquared : Study
    {
        /////  <summary>
        /////  Initializes a new instance of the RSquared class.
        /////  </summary>
        public RSquared()
            : base()
        {
            Parameters = new RSquaredParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.AddRange(new StudyLine[] {
                new StudyLine(Studies.Properties.Resources.RSquared, 1.0, ThemeColor.Close, PlotType.Line),
                new HorizontalLine(Studies.Properties.Resources.UpperLimit, 0.7, ThemeColor.Veryh, DashStyles.Dash),
                new HorizontalLine(Studies.Properties.Resources.LowerLimit, 0.3, ThemeColor.Veryh, DashStyles.Dash)
            });
        }

        /////  <summary>
        /////  Calculates the R-Squared Index.
        /////  </summary>
        /////  <param name="cache">StudyCache.</param>
        public override void Calculate(StudyCache cache)
        {
            RSquaredParameters parms = (RSquaredParameters)Parameters;
            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms.Period);
        }

        static public List<double> Calculate(
            IList<double> input,
            int period)
        {
            if (input == null)
                return null;
            double value, theta, r;
            List<double> sumX = null;
            List<double> sumY = null;
            List<double> sumX2 = null;
            List<double> sumXY = null;
            List<double> sumXYSum = null;
            List<double> sumY2 = null;

            // The six sums come back through the ref arguments; if any of them stays null, the
            // study produces no line.
            LinearRegression.CalculateSumOfSquares(input, period, ref sumX, ref sumY, ref sumY2, ref sumX2, ref sumXY, ref sumXYSum);
            if ((sumX == null) || (sumY == null) || (sumY2 == null) || (sumX2 == null) || (sumXY == null) || (sumXYSum == null))
                return null;
            // Using the shortest list keeps every index below valid for all six sums.
            int ret_len = MathEx.Min(sumX.Count, sumX2.Count, sumXY.Count, sumY.Count, sumY2.Count, sumXYSum.Count);
            List<double> ret = new List<double>(ret_len);

            for (int i = 0; i < ret_len; i++)
            {
                if (double.IsNaN(sumX[i]) || double.IsNaN(sumY[i]) || double.IsNaN(sumY2[i]) || double.IsNaN(sumX2[i])
                    || double.IsNaN(sumXY[i]) || double.IsNaN(sumXY[i]))
                    r = double.NaN;
                else if (sumX[i] != 0)
                {
                    // Each row computes (cross sum − sum × sum / n)² divided by the product of
                    // each series' (sum of squares − sum² / n). In this formula sumY and sumY2 are
                    // the two plain sums, sumX2 and sumXY are the two sums of squares, and
                    // sumXYSum is the cross-product sum.
                    theta = Math.Pow(sumXYSum[i] - sumY[i] * sumY2[i] / period, 2);		  //(Sum[i]-x*y/n)^2
                    value = (sumX2[i] - Math.Pow(sumY[i], 2) / period) * (sumXY[i] - Math.Pow(sumY2[i], 2) / period); //Formula^2 * Formula^2
                    // A zero numerator, or zero spread in either series, gives NaN instead of a
                    // ratio, so flat stretches leave a gap rather than a division by zero.
                    if (theta != 0 && value != 0)
                        r = theta / value;
                    else r = double.NaN;
                }
                else r = double.NaN;
                ret.Add(r);
            }
            return ret;
        }
    }
}
