/*
 * Keeps two lines: the first a running sum of close values over a bar window, the second an
 * undrawn copy of the closes. Calculate(StudyCache) only sizes the first line with zeros and
 * passes the closes to the second line. The static Calculate does the summing, picking the window
 * either by a reference time (left time-axis alignment) or by first and last bar indices.
 * FirstBar, LastBar, RefTime and TimeAxisAlignment are hidden from the property grid and match
 * that method's window arguments.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Windows.Media;

    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an AdvancedDeclinedLine.
    /// </summary>
    [DataContract]
    public class AdvancedDeclinedLine : Study
    {
        /// <summary>
        /// Initialize the AdvancedDeclinedLine Class.
        /// </summary>
        public AdvancedDeclinedLine()
        {
            this.DefaultScale = AspenScale.AspenScaleDecimal2;

            this.Lines.Add(new StudyLine(Resources.ADLine, 1, ThemeColor.StudyLine1, PlotType.Line));
            this.Lines.Add(new StudyLine(Resources.Close, 1, ThemeColor.StudyLine2, PlotType.NotDrawn));

            // The summing line switches between the up and down theme colours instead of using a
            // single colour.
            this.Lines[0].UseDownColor = true;
            this.Lines[0].Color = ThemeColor.Up;
            this.Lines[0].DownColor = ThemeColor.Dn;
        }

        /// <summary>
        /// Gets or sets the firstBar.
        /// </summary>
        [Browsable(false)]
        public int FirstBar { get; set; }

        /// <summary>
        /// Gets or sets the lastBar.
        /// </summary>
        [Browsable(false)]
        public int LastBar { get; set; }

        /// <summary>
        /// Gets or sets the RefTime.
        /// </summary>
        [Browsable(false)]
        public DateTime RefTime { get; set; }

        /// <summary>
        /// Gets or sets the displayMode.
        /// </summary>
        [Browsable(false)]
        public AlignmentX TimeAxisAlignment { get; set; }

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            // Nothing is reset when there are no closes, so the first line then keeps whatever
            // data it already had.
            if (cache.CloseSeries != null && cache.CloseSeries.Count > 0)
            {
                // The zero-filled array is rebuilt only when its length no longer matches the
                // close series, so an update of the same length keeps the earlier values.
                if (this.Lines[0].DataArray == null || this.Lines[0].DataArray.Count != cache.CloseSeries.Count)
                {
                    this.Lines[0].DataArray = Enumerable.Repeat(0.0, cache.CloseSeries.Count).ToList();
                    Function.SetDisplayColor(this.Lines[0], true, 0);
                }
            }

            // The raw closes always go to the undrawn second line, even when the series is null or
            // empty.
            this.Lines[1].DataArray = cache.CloseSeries;
        }

        /// <summary>
        /// Calculates.
        /// </summary>
        /// <param name="closes">The close.</param>
        /// <param name="firstBar">The firstBar.</param>
        /// <param name="lastBar">The lastBar.</param>
        /// <param name="alignment">The displayModel.</param>
        /// <param name="ADs">The ADs.</param>
        public static void Calculate(IList<double> closes, IList<DateTime> times, int firstBar, int lastBar, DateTime RefTime, AlignmentX alignment, out List<double> ADs)
        {
            // A null close series gives a null result rather than an empty list.
            if (closes == null)
            {
                ADs = null;
                return;
            }

            int minBar;
            int moxBar;

            // Both branches cap the last bar at closes.Count; they differ only in minBar, which is
            // 0 when both bounds are zero and firstBar otherwise.
            if (firstBar == 0 && lastBar == 0)
            {
                minBar = 0;
                if (closes.Count < lastBar)
                {
                    moxBar = closes.Count;
                }
                else
                {
                    moxBar = lastBar;
                }
            }
            else
            {
                minBar = firstBar;
                if (closes.Count < lastBar)
                {
                    moxBar = closes.Count;
                }
                else
                {
                    moxBar = lastBar;
                }
            }

            // The output always has one entry per close, with NaN for bars outside the window or
            // with a NaN close, so it stays aligned with the input.
            var count = closes.Count;
            var ads = new List<double>(count);

            var tempValue1 = double.NaN;
            double tempValue2;
            var lastvalidValue = double.NaN;

            for (var i = 0; i < count; i++)
            {
                tempValue2 = double.NaN;

                // Left alignment selects bars by time (at or after RefTime) and ignores minBar;
                // other alignments select by index from minBar to moxBar inclusive. times must
                // hold at least closes.Count entries.
                if (alignment == AlignmentX.Left)
                {
                    if (times[i] >= RefTime && i <= moxBar)
                    {
                        tempValue1 = closes[i];
                        if (!double.IsNaN(tempValue1))
                        {
                            // The first valid close seeds the sum and later ones add to it; e.g.
                            // closes 2, 3, NaN, 5, all inside the window, give 2, 5, NaN, 10.
                            if (double.IsNaN(lastvalidValue))
                            {
                                lastvalidValue = tempValue1;
                            }
                            else
                            {
                                lastvalidValue += tempValue1;
                            }

                            tempValue2 = lastvalidValue;
                        }
                    }
                }
                else
                {
                    if (i >= minBar && i <= moxBar)
                    {
                        tempValue1 = closes[i];
                        if (!double.IsNaN(tempValue1))
                        {
                            if (double.IsNaN(lastvalidValue))
                            {
                                lastvalidValue = tempValue1;
                            }
                            else
                            {
                                lastvalidValue += tempValue1;
                            }

                            tempValue2 = lastvalidValue;
                        }
                    }
                }

                ads.Add(tempValue2);
            }

            ADs = ads;
        }
    }
}
