/*
 * Computes a relative-strength style index whose look-back length changes with volatility. Each
 * bar's window is DmiPeriod divided by the ratio of the current standard deviation to its moving
 * average, so higher volatility gives a shorter window. A first pass splits each price change into
 * an up part and a down part. A second pass sums those parts back over each bar's window and turns
 * them into 100 - 100 / (1 + up/down), drawn against fixed guides at 30 and 70.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using System.Windows.Media;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    [DataContract]
    public class DynamicMomentumIndex : Study
    {
        public DynamicMomentumIndex()
        {
            Parameters = new DynamicMomentumIndexParameters();
            Lines.AddRange(
                new StudyLine(Resources.Dmi, 1.0, ThemeColor.CurvePlot3, PlotType.Line),
                new HorizontalLine(Resources.UpperLimit, 70.0, ThemeColor.GridText, DashStyles.Dash),
                new HorizontalLine(Resources.LowerLimit, 30.0, ThemeColor.GridText, DashStyles.Dash));
        }

        public override void Calculate(StudyCache cache)
        {
            DynamicMomentumIndexParameters parms = (DynamicMomentumIndexParameters)Parameters;
            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms);
        }


        public static IList<double> Calculate(IList<double> input, DynamicMomentumIndexParameters parms)
        {
            if (input == null)
            {
                return null;
            }

            // calc the variable number of periods
            IList<double> stdev = StandardDeviation.Calculate(input, parms.StdDevPeriod, 0, true);
            // For example, with DmiPeriod 14, a standard deviation 1.4 times its average gives a
            // window of 10 bars, and 0.7 times its average gives 20 bars.
            IList<double> ma = MovingAverage.CalculateMovingAverage(stdev, parms.AverageType, parms.AveragePeriod, parms.GapFill);
            IList<double> periods = Function.Divide(parms.DmiPeriod,
                                        Function.Divide(stdev, ma));

            // calculate and store the intermediates
            int count = periods.Count;
            List<double> result = new List<double>(count);

            List<double> lastDown = new List<double>(count);
            List<double> lastUp = new List<double>(count);
            List<double> UDSum = new List<double>(count);
            List<double> DDSum = new List<double>(count);

            double periodCount, uddsAccum, dddsAccum, udds, ucmo;

            double prev = double.NaN;
            // btm is the fixed DmiPeriod. It divides both sums whatever window was actually
            // summed, so it cancels out in the up/down ratio.
            double btm = parms.DmiPeriod;

            // cycle 1
            for (int i = 0; i < count; i++)
            {
                udds = input[i];
                if (double.IsNaN(udds))
                {
                    lastUp.Add(double.NaN);
                    lastDown.Add(double.NaN);
                    continue;
                }
                // The first valid value is compared against a NaN prev, so neither test passes and
                // both parts are recorded as zero. NaN inputs leave prev unchanged.
                if (udds > prev)
                {
                    lastUp.Add(udds - prev);
                    lastDown.Add(0d);
                }
                else if (prev > udds)
                {
                    lastUp.Add(0d);
                    lastDown.Add(prev - udds);
                }
                else
                {
                    lastUp.Add(0d);
                    lastDown.Add(0d);
                }
                prev = udds;
            }

            // cycle 2
            for (int i = 0; i < count; i++)
            {
                uddsAccum = 0.0;
                dddsAccum = 0.0;
                periodCount = 0;
                // check if current values is nan, if so add empty, because we can't do calculations on it
                if (double.IsNaN(lastUp[i]) || double.IsNaN(lastDown[i]))
                {
                    result.Add(double.NaN);
                    continue;
                }
                // Walks back from bar i while j is within periods[i] bars of it, so a window of 10
                // sums bars i-10 through i, eleven changes in all. Each NaN bar it meets raises
                // periodCount, which stretches the window by one bar to make up for it.
                for (int j = i; j >= 0; j--)
                {
                    if (j >= i - (periods[i] + periodCount))
                    {
                        if (double.IsNaN(lastUp[j]) || double.IsNaN(lastDown[j]))
                        {
                            periodCount++;
                            continue;
                        }
                        uddsAccum += lastUp[j];
                        dddsAccum += lastDown[j];
                    }
                    else
                    {
                        break;
                    }
                }
                UDSum.Add(uddsAccum / btm);
                DDSum.Add(dddsAccum / btm);
                // Ups of 6 and downs of 2 give a ratio of 3 and a result of 100 - 100/4 = 75. With
                // no downward change the ratio is infinite and the result is 100. With no change
                // at all it is 0/0, so the result is NaN.
                ucmo = uddsAccum / btm / (dddsAccum / btm);
                result.Add(100d - 100d / (1d + ucmo));
            }
            return result;
        }
    }
}
