/*
 * Computes Aroon up and down lines over a period of valid bars, plus fixed guide lines at 70, 50
 * and 30. The static Calculate walks the bars from newest to oldest. For each bar it scans back
 * over the window to find how many valid bars ago the highest high and the lowest low occurred. A
 * second pass restores chronological order and blanks both lines until enough valid bars have
 * passed. Calculate(StudyCache) feeds it the cache's highs and lows and the period.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows.Media;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an Aroon.
    /// </summary>
    [DataContract]
    public class Aroon : Study
    {
        /// <summary>
        /// Initializes a new instance of the Aroon class.
        /// </summary>
        public Aroon()
        {
            this.Parameters = new PeriodParameters(25);

            this.DefaultScale = AspenScale.AspenScaleDecimal1;
            this.Lines.AddRange(
                new[]
                    {
                        new StudyLine(Resources.Up, 1, ThemeColor.StudyLine1, PlotType.Line),
                        new StudyLine(Resources.Down, 1, ThemeColor.StudyLine2, PlotType.Line),
                        new HorizontalLine(
                            Resources.UpperLimit, 70, ThemeColor.FormSecondaryText, DashStyles.Dash),
                        new HorizontalLine(
                            Resources.Zero, 50, ThemeColor.FormSecondaryText, DashStyles.Dash),
                        new HorizontalLine(
                            Resources.LowerLimit, 30, ThemeColor.FormSecondaryText, DashStyles.Dash),
                    });
        }

        /// <summary>
        /// Gets the up line.
        /// </summary>
        [Browsable(false)]
        public StudyLine UpLine
        {
            get
            {
                return this.Lines[0];
            }
        }

        /// <summary>
        /// Gets the down line.
        /// </summary>
        [Browsable(false)]
        public StudyLine DownLine
        {
            get
            {
                return this.Lines[1];
            }
        }

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> up = null;
            IList<double> down = null;
            Calculate(cache.HighSeries, cache.LowSeries, ((PeriodParameters)Parameters).Period, ref up, ref down);
            this.UpLine.DataArray = up;
            this.DownLine.DataArray = down;
        }

        /// <summary>
        /// Calculates Aroon values. Aroon std, 25.
        /// </summary>
        /// <param name="highs">The highs.</param>
        /// <param name="lows">The lows.</param>
        /// <param name="period">The period.</param>
        /// <param name="up">Array containing the calculated values.</param>
        /// <param name="down">Array containing the calculated values.</param>
        public static void Calculate(
            IList<double> highs, 
            IList<double> lows, 
            int period, 
            ref IList<double> up, 
            ref IList<double> down)
        {
            // Null highs or lows set both outputs to null.
            if (highs == null || lows == null)
            {
                up = null;
                down = null;
                return;
            }

            int i = 0, j = 0, stP = 0, edP = 0, lowCount = 0, stpT = 0, edpT = 0;
            double p1 = 0, p2 = 0;
            // Both outputs cover only the shorter of the two series.
            var count = System.Math.Min(highs.Count, lows.Count);
            var upTemp = new List<double>(count);
            var downTemp = new List<double>(count);
            up = new List<double>(count);
            down = new List<double>(count);

            // This pass appends in reverse, so upTemp[k] holds the result for bar count-1-k.
            i = count - 1;
            while (i >= 0)
            {
                if (double.IsNaN(highs[i]) || double.IsNaN(lows[i]))
                {
                    // handle invalid nan values
                    upTemp.Add(double.NaN);
                    downTemp.Add(double.NaN);
                }
                else
                {
                    edP = 0;
                    lowCount = 0;
                    stpT = 1;
                    edpT = 1;
                    var sValueM = double.NaN;
                    var sValueN = double.NaN;
                    // The window starts at bar i and reaches back period bars. j widens it by one
                    // for each NaN bar met, so it still spans period valid bars unless the start
                    // of the series comes first.
                    for (j = 0, stP = i; stP >= 0 && stP > (i - period) - j; stP--)
                    {
                        p1 = highs[stP];
                        p2 = lows[stP];

                        if (double.IsNaN(p1) || double.IsNaN(p2))
                        {
                            // handle invalid nan values
                            // if nan, skip current iteration 
                            // but since this touches stop point, account for it
                            j++;
                            continue;
                        }

                        // Strict comparisons keep the first extreme found while scanning backward,
                        // which is the most recent bar among equal highs or lows. stpT and edpT
                        // become the number of valid bars between bar i and that extreme.
                        if (p1 > sValueM || double.IsNaN(sValueM))
                        {
                            sValueM = p1;
                            stpT = edP;
                        }

                        edP++;

                        if (p2 < sValueN || double.IsNaN(sValueN))
                        {
                            sValueN = p2;
                            edpT = lowCount;
                        }

                        lowCount++;
                    }

                    var difference = (double)period;

                    // Up is (period - bars since high) / period * 100; e.g. with period 25 and the
                    // high 5 valid bars back, (25 - 5) / 25 * 100 = 80. A high on bar i itself
                    // gives 100.
                    upTemp.Add(((period - stpT) / difference) * 100);
                    downTemp.Add(((period - edpT) / difference) * 100);
                }

                i--;
            }

            // Reading upTemp from its last index back to 0 puts the results back in bar order, so
            // up[m] belongs to bar m.
            i = count - 1;
            var count2 = 0;
            while (i >= 0)
            {
                if (double.IsNaN(upTemp[i]) || double.IsNaN(downTemp[i]))
                {
                    up.Add(upTemp[i]);
                    down.Add(downTemp[i]);
                }
                else
                {
                    // count2 counts valid bars from the oldest. The first period-1 of them get
                    // NaN, because their window reaches the series start before it holds period
                    // bars.
                    count2++;
                    if (count2 >= period)
                    {
                        up.Add(upTemp[i]);
                        down.Add(downTemp[i]);
                    }
                    else
                    {
                        up.Add(double.NaN);
                        down.Add(double.NaN);
                    }
                }

                i--;
            }
        }
    }
}
