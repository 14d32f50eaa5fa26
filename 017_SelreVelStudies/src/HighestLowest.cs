/*
 * Marks whether the last complete bar sets the highest high, the lowest low, or both, over a
 * look-back of Period bars. The cache-based Calculate passes the high and low series and the
 * period to the list-based Calculate. That overload returns a list as long as the input. Every
 * entry is NaN except, at most, the one at the last bar where both high and low are present, which
 * holds an HH_LL code cast to double.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Instruments;
using System.Collections;
using SelreVel.Core.API.Price;
using SelreVel.Utilities;
using SelreVel.Windows.Media;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class HighestLowest : Study
    {
        public HighestLowest()
        {
            this.Parameters = new HHLLParameters();
            this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.HHLL, 1, ThemeColor.Chart3, PlotType.Line));
        }

        [Browsable(false)]
        public StudyLine OutputLine { get { return this.Lines[0]; } }

        public override void Calculate(StudyCache cache)
        {
            this.OutputLine.DataArray = this.Calculate(cache.HighSeries, cache.LowSeries, ((HHLLParameters)this.Parameters).Period);
        }

        public IList<double> Calculate(IList<double> highs, IList<double> lows, int period)
        {
            if (highs == null || lows == null)
                return null;

            int count = highs.Count;
            List<double> result = new List<double>(count);
            // Too few bars for one full period, or unequal series lengths, give an all-NaN list
            // and no marker.
            if (count < period || highs.Count != lows.Count)
            {
                for (int i = 0; i < count; i++)
                {
                    result.Add(double.NaN);
                }
                return result;
            }

            double lowestValue = double.MaxValue;
            double highestValue = double.MinValue;

            // The last bar with both values defined is the one that can get a marker; later bars
            // missing either value are passed over.
            int lastIndex = count - 1;
            for (; lastIndex >= 0; lastIndex--)
            {
                if (!double.IsNaN(highs[lastIndex]) && !double.IsNaN(lows[lastIndex]))
                    break;
            }

            int i1 = count - 1;
            int countLB = 0;
            for (; i1 >= 0; i1--)
            {
                // The list is filled from the end backwards, but every entry added is NaN, so its
                // indexes still line up with the input.
                result.Add(double.NaN);

                //Fix find low-highest in period
                if (countLB < period)
                {
                    if (!double.IsNaN(highs[i1]))
                    {
                        if (highs[i1] > highestValue)
                        {
                            highestValue = highs[i1];
                        }
                    }
                    if (!double.IsNaN(lows[i1]))
                    {
                        if (lows[i1] < lowestValue)
                        {
                            lowestValue = lows[i1];
                        }
                    }
                }

                // Only bars at or before lastIndex count toward the period, yet trailing bars
                // still feed their non-NaN values into the extremes. Example: period 3, highs
                // 5,7,6,8 and lows 4,3,5,6 give a window of the last three bars, with highest 8
                // and lowest 3. Bar 3 gets Highest, because its low of 6 is not 3.
                if (i1 <= lastIndex) countLB++;
            }

            if (lastIndex >= 0)
            {
                // The both-match test comes first, so a bar that is the highest and the lowest at
                // once gets the combined code rather than one of the single codes.
                if (   highs[lastIndex] == highestValue 
                    && lows[lastIndex] == lowestValue)
                {
                    result[lastIndex] = ((double)HH_LL.HighestLowest);
                }
                else if (lows[lastIndex] == lowestValue)
                {
                    result[lastIndex] = ((double)HH_LL.Lowest);
                }
                else if (highs[lastIndex] == highestValue)
                {
                    result[lastIndex] = ((double)HH_LL.Highest);
                }
            }

            return result;
        }


    }
}
