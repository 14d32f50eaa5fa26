/*
 * Produces one averaged line from a price series, using the average type, period, delay and
 * gap-fill flag held in the study's parameters. Calculate reads those parameters, pulls the chosen
 * series from the cache and passes it to CalculateMovingAverage, which normalizes the period and
 * dispatches to one routine per type. Exponential-style types take the period as a smoothing
 * fraction between 0 and 1, while the rest take a whole bar count; NormalizePeriod converts
 * between the two. Each routine here returns a list as long as its input, writing NaN for bars
 * with no value and for the first delay outputs. An exception inside the dispatch is printed to
 * the console, and the result is then null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    /// <summary>
    /// Overlay study with a single output line; its parameters must be a MovingAverageParameters
    /// because Calculate casts them to that type.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class MovingAverage : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        public MovingAverage()
        {
            Parameters = new MovingAverageParameters();
            // The study plots one line, created here with width 1 in the theme's foreground color.
            Lines.Add(new StudyLine(Resources.Avg, 1, ThemeColor.Fg1, PlotType.Line));
        }

        #region Public

        #region Methods

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <param name="par">The par.</param>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            // Stores par before delegating, because the override reads its settings back from
            // Parameters; a par that is not a MovingAverageParameters makes the cast there throw.
            Parameters = par;
            Calculate(cache);
        }

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">The cache.</param>
        public override void Calculate(StudyCache cache)
        {
            MovingAverageParameters par = (MovingAverageParameters)Parameters;
            Shift = par.Shift;
            // Uses the Delay stored in the parameters as it is, rather than deriving one with
            // CalculateDelay.
            Line.DataArray = CalculateMovingAverage(GetDataSeries(cache, par.Price), par.AverageType, par.Period, par.Delay, par.GapFill);
        }

        /// <summary>
        /// Calculates the delay.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="period">The period.</param>
        /// <returns></returns>
        public static int CalculateDelay(MovingAverageType type, double period)
        {
            // Derives the number of leading outputs to blank for a type, using the raw period
            // before NormalizePeriod runs, so exponential types accept either a bar count or a
            // fraction. For example, Exponential with period 10 gives 20, and with 0.2 gives 4 /
            // 0.2 = 20.
            int delay = 0;
            switch (type)
            {
                case MovingAverageType.Exponential:
                case MovingAverageType.NoLagExponential:
                    // A period above 1 is read as a bar count and doubled; a fraction is read as a
                    // smoothing factor, so 0.5 gives 8 and exactly 1 gives 4.
                    delay = (period > 1) ? (int)(period * 2) : (int)(4.0 / (double)period);
                    break;
                case MovingAverageType.Modified:
                    delay = (int)(period * 5);
                    break;
                case MovingAverageType.DoubleExponential:
                    // Doubles the single-exponential delay because two averages are chained;
                    // period 10 gives 2 * 20 = 40, and Triple below gives 60.
                    delay = (period > 1) ? 2 * (int)(period * 2) : 2 * (int)(4 / period);
                    break;
                case MovingAverageType.TripleExponential:
                    delay = (period > 1) ? 3 * (int)(period * 2) : 3 * (int)(4 / period);
                    break;
                case MovingAverageType.Triangular:
                    delay = (int)period;
                    // An odd or fractional period is rounded up to the next whole bar before
                    // doubling, so 9 gives 10 then 20, and 10 also gives 20.
                    if ((double)period % 2 != 0)
                    {
                        delay += 1;
                    }
                    delay *= 2;
                    break;
                default:
                    delay = (int)period;
                    break;
            }
            // A negative period reaches here as a negative delay through the default and Modified
            // branches, so it is clamped to zero.
            if (delay < 0)
            {
                delay = 0;
            }
            return delay;
        }

        /// <summary>
        /// Calculates the moving average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="parms">The parms.</param>
        /// <returns></returns>
        public static IList<double> CalculateMovingAverage(IList<double> input, MovingAverageParameters parms)
        {
            // Convenience overload that takes every setting, the delay included, straight from the
            // parameter object.
            return CalculateMovingAverage(input, parms.AverageType, parms.Period, parms.Delay, parms.GapFill);
        }

        /// <summary>
        /// Calculates the moving average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="type">The type.</param>
        /// <param name="period">The period.</param>
        /// <param name="gapFill">if set to <c>true</c> [gap fill].</param>
        /// <returns></returns>
        public static IList<double> CalculateMovingAverage(IList<double> input, MovingAverageType type, double period, bool gapFill)
        {
            // Computes the delay from the period as given; the normalization happens afterwards,
            // inside the overload it calls.
            return CalculateMovingAverage(input, type, period, CalculateDelay(type, period), gapFill);
        }

        /// <summary>
        /// Calculates the moving average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="type">The type.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <param name="gapFill">if set to <c>true</c> [gap fill].</param>
        /// <returns></returns>
        public static IList<double> CalculateMovingAverage(IList<double> input, MovingAverageType type, double period, int delay, bool gapFill)
        {
            // A null series yields null instead of an exception.
            if (input == null)
            {
                return null;
            }
            // Puts the period into the form each routine expects: Simple with 0.5 becomes 2 / 0.5
            // - 1 = 3 bars, and Exponential with 9 becomes a factor of 0.2.
            period = NormalizePeriod(type, period);
            try
            {
                switch (type)
                {
                    case MovingAverageType.Simple:
                        return CalculateSimpleAverage(input, period, delay, gapFill);
                    case MovingAverageType.Modified:
                        return CalculateModifiedAverage(input, period, delay);
                    case MovingAverageType.Exponential:
                        return CalculateExponentialAverage(input, period, delay);
                    case MovingAverageType.Weighted:
                        return CalculateWeightedAverage(input, period, delay);
                    case MovingAverageType.HamWeight:
                        return CalculateHamWeightedAverage(input, period, delay, gapFill);
                    case MovingAverageType.NoLagExponential:
                        return CalculateNoLagExponentialAverage(input, period, delay, gapFill);
                    case MovingAverageType.DoubleExponential:
                        return CalculateDoubleExponentialAverage(input, period, delay);
                    case MovingAverageType.TripleExponential:
                        return CalculateTripleExponentialAverage(input, period, delay);
                    case MovingAverageType.Adaptive:
                        // Adaptive ignores delay and gapFill and always uses 2 and 30 as its
                        // fastest and slowest periods.
                        return CalculateAdaptiveAverage(input, period, 2.0, 30.0);
                    case MovingAverageType.LeastSquares:
                        // Least squares hands the truncated bar count to TimeSeriesForecast; delay
                        // and gapFill are not passed on.
                        return TimeSeriesForecast.Calculate(input, (int)period);
                    case MovingAverageType.Triangular:
                        return CalculateTriangularAverage(input, period, delay, gapFill);
                    case MovingAverageType.WildersSmoothing:
                        return CalculateWildersSmoothing(input, period, delay);
                    default:
                        // An unrecognized type yields an all-NaN list of the input's length, so
                        // the line plots nothing but stays aligned with the bars.
                        int count = input.Count;
                        List<double> nan = new List<double>(count);
                        while (count-- > 0)
                        {
                            nan.Add(double.NaN);
                        }
                        return nan;
                }
            }
            catch (Exception e)
            {
                // After printing, control falls through to the null return below.
                Console.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Normalizes the period.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="period">The period.</param>
        /// <returns></returns>
        public static double NormalizePeriod(MovingAverageType type, double period)
        {
            // A negative period is treated as its magnitude.
            period = Math.Abs(period);
            switch (type)
            {
                case MovingAverageType.Exponential:
                case MovingAverageType.NoLagExponential:
                case MovingAverageType.DoubleExponential:
                case MovingAverageType.TripleExponential:
                    // The floor keeps the smoothing factor above zero, so the average always moves
                    // toward new prices.
                    if (period < 0.001)
                    {
                        period = 0.001;
                    }
                    // Converts a bar count n to the factor 2 / (n + 1): 9 gives 0.2, and 1 gives
                    // 1, which makes the output equal the input.
                    if (period >= 1)
                    {
                        period = 2 / (period + 1);
                    }
                    break;
                default:
                    // Near-zero periods fall back to a single bar.
                    if (period < 0.001)
                    {
                        period = 1;
                    }
                    else if (period < 1)
                    {
                        // Reads a fraction as a smoothing factor and converts it back to bars with
                        // 2 / a - 1, so 0.2 gives 9 and 0.3 gives 5.67, floored to 5.
                        period = 2 / period - 1;
                    }
                    // Count-based routines need whole bars, so 10.7 becomes 10.
                    period = Math.Floor(period);
                    break;
            }
            return period;
        }

        #endregion Methods

        #endregion Public

        #region Non-Public

        #region Methods

        /// <summary>
        /// Calculates the adaptive average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="periods">The periods.</param>
        /// <param name="fastest">The fastest.</param>
        /// <param name="slowest">The slowest.</param>
        /// <returns></returns>
        private static List<double> CalculateAdaptiveAverage(IList<double> input, double periods, double fastest, double slowest)
        {
            if (input == null)
            {
                return null;
            }
            int i, j, k;
            int count = input.Count;
            double noise = 0.0, prior, val, signal, price, yesterday, efRatio, constDiff, AMA, priorAMA = 0.0, priceErr, yNoiseErr, zNoiseErr;
            bool canCalc = false;
            List<double> output = new List<double>(count);
            // Smoothing constants for the fast and slow ends: 2/3 and 2/31 with the fixed
            // arguments passed in.
            double fastConst = 2.0 / ((double)fastest + 1.0);
            double slowConst = 2.0 / ((double)slowest + 1.0);
            for (i = 0; i < count; i++)
            {
                prior = input[i];
                // The first periods bars (indices 0 to periods - 1) always output NaN, as does
                // every NaN input.
                if (i > periods - 1)
                {
                    if (!double.IsNaN(prior))
                    {
                        // The first valid bar after that seeds the average with its own price and
                        // outputs it unchanged.
                        if (!canCalc)
                        {
                            price = prior;
                            priorAMA = price;
                            canCalc = true;
                        }
                        else
                        {
                            if (canCalc)
                            {
                                // Takes the value periods - 1 bars back as the start of the net
                                // move, stepping further back past NaNs; if every earlier value is
                                // NaN, val stays NaN.
                                j = (int)periods - 1;
                                do
                                {
                                    val = input[i - j];
                                    j += 1;
                                } while (j >= 0 && j <= i && double.IsNaN(val));

                                // With no valid earlier value the signal is zero, which leads to
                                // the slowest constant.
                                if (double.IsNaN(val))
                                {
                                    signal = 0.0;
                                }
                                else
                                {
                                    signal = Math.Abs(prior - val);
                                }
                                if (signal != 0.0)
                                {
                                    noise = 0.0;
                                    j = 0;
                                    // Noise adds the absolute bar-to-bar changes across the
                                    // window; each inner loop steps further back past NaN bars
                                    // before taking the difference.
                                    for (; j < (periods - 1); j++)
                                    {
                                        k = 0;
                                        do
                                        {
                                            zNoiseErr = input[i - (j + k)];
                                            k += 1;
                                        } while (i - (j + k) >= 0 && double.IsNaN(zNoiseErr));

                                        k = 0;
                                        do
                                        {
                                            yNoiseErr = input[i - (j + k + 1)];
                                            k += 1;
                                        } while (i - (j + k + 1) >= 0 && double.IsNaN(yNoiseErr));

                                        noise = noise + Math.Abs(zNoiseErr - yNoiseErr);
                                    }
                                    if (noise == 0.0)
                                    {
                                        efRatio = 0.0;
                                    }
                                    else
                                    {
                                        efRatio = signal / noise;
                                    }
                                }
                                else
                                {
                                    efRatio = 0.0;
                                }
                                // The efficiency ratio, signal over noise, blends the two
                                // constants and the blend is squared. With both constants at their
                                // fixed values, a ratio of 1 gives about 0.444 and a ratio of 0
                                // gives about 0.0042, so a steady trend tracks price fast and a
                                // choppy one barely moves.
                                constDiff = Math.Pow(((efRatio * (fastConst - slowConst)) + slowConst), 2);
                                price = priorAMA + (constDiff * (prior - priorAMA));
                            }
                            else
                            {
                                price = prior;
                                canCalc = true;
                            }
                            priorAMA = price;
                        }
                    }
                    else
                    {
                        price = double.NaN;
                    }
                }
                else
                {
                    price = double.NaN;
                }
                output.Add(price);
            }
            return output;
        }

        /// <summary>
        /// Calculates the double exponential average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateDoubleExponentialAverage(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            // Only the second pass takes the delay; NaN propagates through the combination below,
            // so the blanked ema2 outputs also blank the result.
            IList<double> ema1 = CalculateExponentialAverage(input, period, 0);
            IList<double> ema2 = CalculateExponentialAverage(ema1, period, delay);

            int count = input.Count;
            List<double> dema = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                double pEMA1 = ema1[i];
                double pEMA2 = ema2[i];
                if (!double.IsNaN(pEMA1) && !double.IsNaN(pEMA2))
                {
                    // Double exponential is 2 * EMA1 - EMA2; for example 2 * 10 - 9 = 11.
                    dema.Add((2.0 * pEMA1) - pEMA2);
                }
                else
                {
                    dema.Add(double.NaN);
                }
            }
            return dema;
        }

        /// <summary>
        /// Calculates the exponential average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateExponentialAverage(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            List<double> output = new List<double>(count);
            double price = 0.0;
            int i;
            // Leading NaNs are copied through and each one uses up a unit of delay, so the delay
            // counts from the start of the series, not from the first value.
            for (i = 0; i < count; i++)
            {
                price = input[i];
                if (!double.IsNaN(price))
                {
                    break;
                }
                if (delay > 0)
                {
                    delay--;
                }
                output.Add(double.NaN);
            }
            // Seeding with the first valid value makes the first output equal that value, because
            // last + (price - last) * a = price.
            double last = price;
            for (; i < count; i++)
            {
                price = input[i];
                double y;
                if (!double.IsNaN(price))
                {
                    // period is the smoothing factor here; with 0.2, last 10 and price 15 the new
                    // value is 11. A NaN bar leaves last untouched, so the average resumes from
                    // the previous value.
                    last = last + (price - last) * period;
                    y = last;
                }
                else
                {
                    y = double.NaN;
                }
                // During the delay the average keeps updating, so the first output shown is
                // already warmed up.
                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the ham weighted average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <param name="gapFill">if set to <c>true</c> [gap fill].</param>
        /// <returns></returns>
        private static List<double> CalculateHamWeightedAverage(IList<double> input, double period, int delay, bool gapFill)
        {
            if (input == null)
            {
                return null;
            }
            int i, f;
            int count = input.Count;
            int periods = (int)period;
            double price, val, fill, val2, fill2;
            // One weight is made per bar of the window; the weighted sum below is returned without
            // dividing by anything.
            HamWeights weights = new HamWeights(periods);
            List<double> output = new List<double>(count);
            fill = fill2 = double.NaN;
            i = f = 0;
            for (int j = 0; j < count; j++)
            {
                price = input[j];
                // With gapFill a NaN bar takes the last valid price; before any valid price fill
                // is still NaN, so the bar stays empty.
                if (gapFill)
                {
                    if (double.IsNaN(price))
                    {
                        price = fill;
                    }
                    else
                    {
                        fill = price;
                    }
                }

                double y;
                if (!double.IsNaN(price))
                {
                    i++;
                    // Counts valid (or filled) bars and produces output once a full window has
                    // been seen.
                    if (i >= periods)
                    {
                        // Advances the window-start pointer f to the next valid (or filled) value;
                        // f moves forward once per output, which slides the window along, and
                        // fill2 repeats the same gap filling for that trailing pointer.
                        do
                        {
                            val = input[f++];
                            if (gapFill)
                            {
                                if (double.IsNaN(val))
                                {
                                    val = fill2;
                                }
                                else
                                {
                                    fill2 = val;
                                }
                            }
                        } while (double.IsNaN(val));

                        double sum = 0;
                        int l = f;

                        val2 = val;
                        double fill3 = fill2;
                        // Applies the weights oldest-first, reading forward from the window start
                        // with its own fill state fill3, so the trailing fill2 is not disturbed.
                        foreach (double weight in weights)
                        {
                            sum += val2 * weight;
                            // Fetches the value for the next weight, skipping NaNs unless gapFill
                            // fills them, and stops at the end of the series.
                            do
                            {
                                if (l >= count)
                                {
                                    break;
                                }
                                val2 = input[l++];
                                if (gapFill)
                                {
                                    if (double.IsNaN(val2))
                                    {
                                        val2 = fill3;
                                    }
                                    else
                                    {
                                        fill3 = val2;
                                    }
                                }
                            } while (double.IsNaN(val2) && l < count);
                        }

                        y = sum;
                    }
                    else
                    {
                        y = double.NaN;
                    }
                }
                else
                {
                    y = double.NaN;
                }

                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the modified average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateModifiedAverage(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            int periodInt = (int)period;
            double num = 0;
            List<double> output = new List<double>(count);

            // This form of the modified average keeps a running sum: after each output the sum is
            // scaled by (p - 1) / p, so each new value enters at full weight and older ones decay.
            double mult = (period - 1) / period;
            int pCount = 0;
            for (int i = 0; i < count; i++)
            {
                double val = input[i];
                double y;
                if (!double.IsNaN(val))
                {
                    pCount++;
                    num += val;
                    // Trace with period 3: values 3, 6, 9 give a sum of 18 and an output of 6, and
                    // the sum becomes 12; the next value 12 gives a sum of 24, an output of 8 and
                    // a new sum of 16.
                    if (pCount >= periodInt)
                    {
                        y = num / period;
                        num *= mult;
                    }
                    else
                    {
                        y = double.NaN;
                    }
                }
                else
                {
                    y = double.NaN;
                }

                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the no lag exponential average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="periods">The periods.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateNoLagExponentialAverage(IList<double> input, double periods, int delay, bool gapFill)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            int i, pCount;
            List<double> output = new List<double>(count);
            int lag = 0;
            double ema, fill, value;
            double lagValue = 0;
            double y = double.NaN;
            i = 0;
            pCount = 0;
            // For a factor a = 2 / (n + 1), (2 - a) / a equals n, so back is about half the bar
            // count; a of 0.2 (n = 9) gives 4. The first back valid bars output NaN.
            int back = (int)(((2.0 - periods) / periods + 0.999999) / 2.0);
            // Skips leading NaNs, using up delay and pointing lag at the first valid bar.
            while (i < count && double.IsNaN(input[i]))
            {
                if (delay > 0)
                    delay--;
                output.Add(double.NaN);
                i++;
                lag = i;
            }

            // Seeds the average and the gap-fill value with the first valid input.
            ema = input[i];
            fill = input[i];

            for (; i < count; i++)
            {
                value = input[i];
                // A NaN current value gives NaN whatever gapFill is, and leaves ema unchanged.
                if (double.IsNaN(value))
                {
                    y = double.NaN;
                }
                else
                {
                    // Once back valid bars have passed, lag trails the current bar and advances
                    // one value per output, skipping NaNs or filling them when gapFill is set.
                    if (pCount++ >= back)
                    {
                        do
                        {
                            lagValue = input[lag++];
                            if (gapFill)
                            {
                                if (double.IsNaN(lagValue))
                                {
                                    lagValue = fill;
                                }
                                else
                                {
                                    fill = lagValue;
                                }
                            }
                        } while (double.IsNaN(lagValue));
                        // Uses 2 * value - lagValue as the input to the exponential step; with a =
                        // 0.2, ema 10, value 12 and lagValue 11, the result is 13 * 0.2 + 0.8 * 10
                        // = 10.6.
                        ema = (value * 2.0 - lagValue) * periods + (1 - periods) * ema;
                        y = ema;
                    }
                    else
                    {
                        y = double.NaN;
                    }
                }

                if (delay > 0)
                {
                    delay--;
                    output.Add(double.NaN);
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the simple average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateSimpleAverage(IList<double> input, double period, int delay, bool gapFill)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            int i, f;
            int periods = (int)period;
            double num = 0;

            double price, val, fill, fill2;
            fill = fill2 = double.NaN;
            List<double> output = new List<double>(count);
            i = f = 0;
            for (int j = 0; j < count; j++)
            {
                price = input[j];
                // With gapFill, a NaN bar takes the last valid price and is summed like a real
                // one.
                if (gapFill)
                {
                    if (double.IsNaN(price))
                    {
                        price = fill;
                    }
                    else
                    {
                        fill = price;
                    }
                }

                double y;
                if (!double.IsNaN(price))
                {
                    i++;
                    num += price;
                    // num holds the running sum of the latest valid values; output starts once
                    // periods of them have been seen.
                    if (i >= periods)
                    {
                        y = num / period;
                        // Removes the oldest value so num is ready for the next bar; fill2 fills
                        // removed NaNs the same way they were filled on the way in, keeping
                        // additions and removals matched.
                        do
                        {
                            val = input[f++];
                            if (gapFill)
                            {
                                if (double.IsNaN(val))
                                {
                                    val = fill2;
                                }
                                else
                                {
                                    fill2 = val;
                                }
                            }
                        } while (double.IsNaN(val));

                        // Trace with 3 bars: inputs 1, 2, 3 give a sum of 6 and an output of 2,
                        // and 1 is removed; the next input 4 gives 9 and 3, and 2 is removed.
                        num -= val;
                    }
                    else
                    {
                        y = double.NaN;
                    }
                }
                else
                {
                    y = double.NaN;
                }

                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the triangular average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateTriangularAverage(IList<double> input, double period, int delay, bool gapFill)
        {
            if (input == null)
            {
                return null;
            }
            int periods = (int)period;
            // Rounds an odd period up to even, then halves it, so 9 and 10 both become two passes
            // of 5 bars.
            if (periods % 2 != 0)
            {
                periods += 1;
            }
            periods /= 2;
            // Only the outer pass takes the delay, so the inner result stays complete as its
            // input.
            return CalculateSimpleAverage(CalculateSimpleAverage(input, periods, 0, gapFill), periods, delay, gapFill);
        }

        /// <summary>
        /// Calculates the triple exponential average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateTripleExponentialAverage(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            // Only the third pass takes the delay; its NaNs blank the combined result.
            IList<double> ema1 = CalculateExponentialAverage(input, period, 0);
            IList<double> ema2 = CalculateExponentialAverage(ema1, period, 0);
            IList<double> ema3 = CalculateExponentialAverage(ema2, period, delay);

            int count = input.Count;
            List<double> tema = new List<double>(count);
            for (int i = 0; i < count; i++)
            {
                double pEMA1 = ema1[i];
                double pEMA2 = ema2[i];
                double pEMA3 = ema3[i];
                if (!double.IsNaN(pEMA1) && !double.IsNaN(pEMA2) && !double.IsNaN(pEMA3))
                {
                    // Triple exponential is 3 * EMA1 - 3 * EMA2 + EMA3; for example 30 - 27 + 8.5
                    // = 11.5.
                    tema.Add(3.0 * pEMA1 - 3.0 * pEMA2 + pEMA3);
                }
                else
                {
                    tema.Add(double.NaN);
                }
            }
            return tema;
        }

        /// <summary>
        /// Calculates the weighted average.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateWeightedAverage(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            int periods = (int)period;
            List<double> output = new List<double>(count);
            // sub is the smallest weight; the weights p * sub, (p - 1) * sub and so on down to sub
            // add up to 1. For p = 3, sub is 1/6 and the weights are 3/6, 2/6 and 1/6, newest
            // first.
            double sub = 2d / (period * (period + 1d));
            double mult = period * sub;
            int i = 0;
            for (int j = 0; j < count; j++)
            {
                double val = input[j];
                double y;
                if (!double.IsNaN(val))
                {
                    i++;
                    if (i >= periods)
                    {
                        double mul = mult;
                        double sum = 0;
                        int per = periods;

                        // Walks back from the current bar, skipping NaNs, until periods valid
                        // values are weighted. At least that many exist because i has reached
                        // periods, so k never goes below zero. For inputs 1, 2, 3 with p = 3 the
                        // result is 2.333.
                        int k = j;
                        while (per > 0)
                        {
                            val = input[k--];
                            if (!double.IsNaN(val))
                            {
                                sum += mul * val;
                                mul -= sub;
                                per--;
                            }
                        }
                        y = sum;
                    }
                    else
                    {
                        y = double.NaN;
                    }
                }
                else
                {
                    y = double.NaN;
                }

                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        /// <summary>
        /// Calculates the wilders smoothing.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="period">The period.</param>
        /// <param name="delay">The delay.</param>
        /// <returns></returns>
        private static List<double> CalculateWildersSmoothing(IList<double> input, double period, int delay)
        {
            if (input == null)
            {
                return null;
            }
            int count = input.Count;
            List<double> output = new List<double>(count);
            double price = 0.0;
            int i;
            // Same leading-NaN and delay handling as the exponential average.
            for (i = 0; i < count; i++)
            {
                price = input[i];
                if (!double.IsNaN(price))
                {
                    break;
                }
                if (delay > 0)
                {
                    delay--;
                }
                output.Add(double.NaN);
            }
            // Seeding with the first valid value makes the first output equal that value.
            double last = price;
            for (; i < count; i++)
            {
                price = input[i];
                double y;
                if (!double.IsNaN(price))
                {
                    // Blends the new price with the previous result; period 3, last 10 and price
                    // 13 give (13 + 20) / 3 = 11. A NaN bar leaves last unchanged.
                    y = (price + (period - 1.0) * last) / period;
                    last = y;
                }
                else
                {
                    y = double.NaN;
                }
                if (delay > 0)
                {
                    output.Add(double.NaN);
                    delay--;
                }
                else
                {
                    output.Add(y);
                }
            }
            return output;
        }

        #endregion Methods

        #region Internal class

        /// <summary>
        /// Weight list for the ham-weighted average: each weight is 1/count minus a term that
        /// oscillates across the window.
        /// </summary>
        private class HamWeights : List<double>
        {
            public HamWeights(int count)
                : base(count)
            {
                double val, sub, avg;
                double iPeriods = count;
                double mult = 1.0 / iPeriods;
                double step = 0.8518518518518519 / iPeriods;
                // dbl = 2 * sin(pi / count) drives the recurrence below; with that coefficient the
                // pair (avg, val) turns through an angle of 2 * pi / count per step, one full
                // cycle over the window.
                avg = Math.Sin(Math.PI / iPeriods);
                double dbl = avg + avg;
                avg *= -step;
                val = step;
                while (count-- > 0)
                {
                    // Because the subtracted term completes a whole cycle, it cancels across the
                    // window, and for a count of 2 or more the weights add up to 1 within
                    // rounding. For a count of 2 they are about 0.0741 and 0.9259, with the larger
                    // weight on the newer value.
                    Add(mult - val);
                    avg += dbl * val;
                    val -= dbl * avg;
                }
            }
        }
        #endregion
        #endregion
    }
}
