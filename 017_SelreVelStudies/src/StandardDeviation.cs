/*
 * Computes a rolling standard deviation of the chosen price series. The static Calculate keeps
 * running sums of values and of squares over the last period valid values. After each full window
 * it removes the oldest valid value, and it blanks the first delay rows. RelativeVolatilityIndex
 * calls it directly with a delay of zero.
 */
using SelreVel.Core;
using SelreVel.Windows.Media;
using SelreVel.Studies;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  Calculates the Standard Deviation of data.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [Overlay(true)]
    public class StandardDeviation : Study
    {
        public StandardDeviation()
            : base()
        {
            Parameters = new StandardDeviationParameters();
            Lines.Add(new StudyLine(Studies.Properties.Resources.StdDev, 1.0, ThemeColor.Close, PlotType.Line));
        }

        /////  <summary>
        /////  Calculates the Standard Deviation study.
        /////  </summary>
        /////  <param name="cache">StudyCache.</param>
        public override void Calculate(StudyCache cache)
        {
            StandardDeviationParameters parms = (StandardDeviationParameters)Parameters;
            Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price),
                                        parms.Period, parms.Delay, false);
        }

        static public IList<double> Calculate(
            IList<double> input,
            int period,
            int delay,
            bool doRMS
            )
        {
            if (input == null) return null;

            int end = input.Count;
            List<double> retVal = new List<double>(end);
            // A negative period is used by its absolute value, and zero becomes 1.
            period = Math.Abs(period);
            if (period < 1) period = 1;
            double periodAsDouble = period;
            double variance;
            // The divisor is n·n in root-mean-square mode and n·(n − 1) for the sample deviation.
            if (doRMS)
                variance = periodAsDouble * periodAsDouble;
            else
                variance = periodAsDouble * (periodAsDouble - 1);

            double sum = 0;
            double sumsqr = 0;
            int index = 0;
            int nobs = 0;

            for (int i = 0; i < end; i++)
            {
                double val = input[i];
                double SD;

                if (!(double.IsNaN(val) || (variance < 0)))
                {
                    sum += val;
                    sumsqr += val * val;
                    // Example with period 3 and values 1, 2, 3: the sum is 6 and the squares total
                    // 14, so 3·14 − 36 = 6; divided by 3·2 that gives 1, and SD is 1. A negative
                    // difference caused by rounding is flipped before the square root.
                    if (++nobs >= period)
                    {
                        SD = periodAsDouble * sumsqr - sum * sum;
                        if (SD < 0) SD = -SD;
                        SD = Math.Sqrt(SD / variance);
                        // Skipping NaN entries keeps index on the oldest value that was actually
                        // added, so sum and sumsqr hold exactly the window's valid values.
                        do
                        {
                            val = input[index++];
                        } while (double.IsNaN(val));
                        sum -= val;
                        sumsqr -= val * val;
                    }
                    else
                        SD = double.NaN;
                }
                else
                    SD = double.NaN;

                // delay counts output rows, not valid values, so the first delay rows are NaN even
                // where a deviation was already available.
                if (delay > 0)
                {
                    retVal.Add(double.NaN);
                    delay--;
                }
                else
                    retVal.Add(SD);
            }
            return retVal;
        }
    }
}
