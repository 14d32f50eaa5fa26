/*
 * Computes Parabolic SAR dots from highs and lows. The static Calculate first skips leading bars
 * with missing data. It then scans for a bar where high and low move the same way to choose a
 * starting direction, walks past that move, and finally runs a Long/Short state machine. In that
 * machine the stop value trails the extreme price by an acceleration factor, which grows by
 * Accelerator on each new extreme while it is below Limit. The instance overloads read
 * ParabolicParameters, and the two-argument overload replaces the stored Parameters before
 * calculating.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    using SelreVel.Studies.Properties;

    using SelreVel.Windows.Media;

    [DataContract]
    [Overlay(true)]
    public class Parabolic : Study
    {
        /// <summary>
        /// Parabolic states.
        /// </summary>
        private enum ParabolicState
        {
            Long,
            Short
        }

        public Parabolic()
        {
            this.Parameters = new ParabolicParameters();
            this.Lines.Add(new StudyLine(Resources.Parab, 1, ThemeColor.ColorId12, PlotType.Dots));
        }

        /// <summary>
        /// Overload version, as place thresholds to the study directly.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        /// <param name="par">The threshold par.</param>
        public void Calculate(StudyCache cache, StudyParameters par)
        {
            // The replacement persists, so later parameterless Calculate calls also use par. par
            // must be a ParabolicParameters, or the cast in Calculate throws.
            this.Parameters = par;
            this.Calculate(cache);
        }

        /// <summary>
        /// Calculates the data using the provided cache.
        /// </summary>
        /// <param name="cache">The data cache.</param>
        public override void Calculate(StudyCache cache)
        {
            ParabolicParameters param = (ParabolicParameters)this.Parameters;

            this.Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, param.Accelerator, param.Limit);
        }

        public static IList<double> Calculate(IList<double> highs, IList<double> lows, double accelerator, double limit)
        {
            if (highs == null || lows == null)
            {
                return null;
            }

            // initialize
            int count = Math.Min(highs.Count, lows.Count);
            List<double> spSarResult = new List<double>(count);
            spSarResult.Add(double.NaN);

            double currentHigh, currentLow;
            double previousHigh = double.NaN;
            double previousLow = double.NaN;
            double diffHigh = double.NaN;
            double diffLow = double.NaN;
            ParabolicState parabolicState;
            bool firstTime = true;

            double acceleratorFactorCalc = accelerator;
            double extremeHigh = double.NaN;
            double extremeLow = double.NaN;
            double extremeDefault = double.NaN;

            int index = 0;

            // get past the early blanks 
            while (index < count && (double.IsNaN(previousHigh) || double.IsNaN(previousLow)))
            {
                previousHigh = highs[index];
                previousLow = lows[index];
                index++;
            }

            // make sure there is some trend 
            while (index < count)
            {
                currentHigh = highs[index];
                currentLow = lows[index];
                if (!(double.IsNaN(currentHigh) || double.IsNaN(currentLow)))
                {
                    diffHigh = currentHigh - previousHigh;
                    diffLow = currentLow - previousLow;
                    previousHigh = currentHigh;
                    previousLow = currentLow;
                    if ((diffHigh > 0 && diffLow > 0) || (diffHigh < 0 && diffLow < 0))
                    {
                        break;
                    }
                }

                index++;
            }

            // A rising pair starts the state as Short. The loop runs until a high drops, and the
            // SAR starts from that bar's high. A missing trend leaves diffHigh NaN, and since NaN
            // > 0 is false, it falls to the else branch.
            if (diffHigh > 0)
            {
                for (; index < count && diffHigh >= 0; ++index)
                {
                    currentHigh = highs[index];
                    currentLow = lows[index];

                    if (!(double.IsNaN(currentHigh) || double.IsNaN(currentLow)))
                    {
                        diffHigh = currentHigh - previousHigh;
                        previousHigh = currentHigh;
                        previousLow = currentLow;
                    }
                }

                parabolicState = ParabolicState.Short;
                extremeDefault = previousHigh;
            }
            else
            {
                // Mirror of the rising case: it runs until a low rises, and the SAR starts Long
                // from that bar's low. When diffLow is NaN the loop body is skipped.
                while (index < count && diffLow <= 0)
                {
                    currentHigh = highs[index];
                    currentLow = lows[index];

                    if (!(double.IsNaN(currentHigh) || double.IsNaN(currentLow)))
                    {
                        diffLow = currentLow - previousLow;
                        previousHigh = currentHigh;
                        previousLow = currentLow;
                    }

                    index++;
                }

                parabolicState = ParabolicState.Long;
                extremeDefault = previousLow;
            }

            // a blank for each skipe 
            for (int i = 0; i < index; ++i)
            {
                spSarResult.Add(double.NaN);
            }

            for (; index < count; ++index)
            {
                currentHigh = highs[index];
                currentLow = lows[index];
                if (double.IsNaN(currentHigh) || double.IsNaN(currentLow))
                {
                    spSarResult.Add(double.NaN);
                    continue;
                }

                // Reseeds both extremes from the current bar, both at the start and after every
                // reversal.
                if (firstTime)
                {
                    extremeHigh = currentHigh;
                    extremeLow = currentLow;
                    firstTime = false;
                }

                if (parabolicState == ParabolicState.Long)
                {
                    // In Long, a low at or below the SAR flips the state to Short. The new SAR is
                    // the higher of the tracked extreme high and this bar's high, and the factor
                    // resets to Accelerator.
                    if (extremeDefault >= currentLow)
                    {
                        parabolicState = ParabolicState.Short;
                        extremeDefault = extremeHigh > currentHigh ? extremeHigh : currentHigh;
                        firstTime = true;
                        acceleratorFactorCalc = accelerator;
                    }
                    else
                    {
                        if (currentHigh > extremeHigh)
                        {
                            extremeHigh = currentHigh;
                            if (acceleratorFactorCalc < limit)
                            {
                                acceleratorFactorCalc += accelerator;
                            }
                        }

                        // Moves the SAR toward the extreme high by the factor. For example, SAR
                        // 100, extreme 110 and factor 0.02 give 100.2.
                        extremeDefault += (extremeHigh - extremeDefault) * acceleratorFactorCalc;
                        // Caps the SAR at the lower of the current and previous lows, so in Long
                        // it never sits above either.
                        if (extremeDefault > currentLow || extremeDefault > previousLow)
                        {
                            if (currentLow <= previousLow)
                            {
                                extremeDefault = currentLow;
                            }
                            else
                            {
                                extremeDefault = previousLow;
                            }
                        }
                    }
                }
                else
                {
                    // In Short, a high at or above the SAR flips the state to Long, starting from
                    // the lower of the tracked extreme low and this bar's low.
                    if (extremeDefault <= currentHigh)
                    {
                        parabolicState = ParabolicState.Long;
                        extremeDefault = extremeLow < currentLow ? extremeLow : currentLow;
                        firstTime = true;
                        acceleratorFactorCalc = accelerator;
                    }
                    else
                    {
                        if (currentLow < extremeLow)
                        {
                            extremeLow = currentLow;
                            if (acceleratorFactorCalc < limit)
                            {
                                acceleratorFactorCalc += accelerator;
                            }
                        }

                        // For example, SAR 110, extreme low 100 and factor 0.04 give 109.6.
                        extremeDefault -= (extremeDefault - extremeLow) * acceleratorFactorCalc;
                        // Floors the SAR at the higher of the current and previous highs, so in
                        // Short it never sits below either.
                        if (extremeDefault < currentHigh || extremeDefault < previousHigh)
                        {
                            if (currentHigh >= previousHigh)
                            {
                                extremeDefault = currentHigh;
                            }
                            else
                            {
                                extremeDefault = previousHigh;
                            }
                        }
                    }
                }

                // Previous high and low advance only on valid bars, so a NaN gap is bridged by
                // comparing against the last valid bar.
                previousHigh = currentHigh;
                previousLow = currentLow;
                spSarResult.Add(extremeDefault);
            }

            return spSarResult;
        }
    }
}
