/*
 * Draws five horizontal retracement levels over the most recent span of months. It finds the bar
 * where that span starts, then the highest high and lowest low from there to the end, and places
 * each level as a fraction of the move between them. Calculate(StudyCache) fills all five lines
 * with NaN and then writes the level prices only from the start bar onward. The second GetStartIdx
 * and ChheckNumberofBarbacks, with the bar-count constants, offer a start index based on bar count
 * and a minimum-history check per bar width.
 */
namespace SelreVel.Studies
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;

    using SelreVel.Core.API.Price;
    using SelreVel.Core.API.TSC;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an AutoFibonacciRetracement.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class AutoFibonacciRetracement : Study
    {
        /// <summary>
        /// Initialize an instance of the AutoFibonacciRetracement class.
        /// </summary>
        public AutoFibonacciRetracement()
        {
            this.DefaultScale = AspenScale.AspenScaleDecimal2;
            this.Parameters = new AutoFibonacciRetracementParameters();
            this.Lines.AddRange(
                new[]
                    {
                        new StudyLine(Resources.Fib0, 1, ThemeColor.StudyLine6, PlotType.Line), 
                        new StudyLine(Resources.Fib1, 1, ThemeColor.StudyLine9, PlotType.Line), 
                        new StudyLine(Resources.Fib2, 1, ThemeColor.StudyLine13, PlotType.Line), 
                        new StudyLine(Resources.Fib3, 1, ThemeColor.StudyLine11, PlotType.Line), 
                        new StudyLine(Resources.Fib4, 1, ThemeColor.StudyLine10, PlotType.Line), 
                    });
        }

        /// <summary>
        /// Gets the minor zero line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Fib0
        {
            get
            {
                return this.Lines[0];
            }
        }

        /// <summary>
        /// Gets the minor one line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Fib1
        {
            get
            {
                return this.Lines[1];
            }
        }

        /// <summary>
        /// Gets the minor two line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Fib2
        {
            get
            {
                return this.Lines[2];
            }
        }

        /// <summary>
        /// Gets the minor three line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Fib3
        {
            get
            {
                return this.Lines[3];
            }
        }

        /// <summary>
        /// Gets the minor four line.
        /// </summary>
        [Browsable(false)]
        public StudyLine Fib4
        {
            get
            {
                return this.Lines[4];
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
            try
            {
                var studyParameters = (AutoFibonacciRetracementParameters)this.Parameters;
                var highSeries = cache.HighSeries;
                var lowSeries = cache.LowSeries;
                var timeSeries = cache.TimeSeries;

                // Any missing or empty input clears all five lines to null, so earlier levels are
                // not left on the chart.
                if ((timeSeries == null) || (highSeries == null) || (lowSeries == null) || (timeSeries.Count == 0)
                    || (highSeries.Count == 0) || (lowSeries.Count == 0))
                {
                    // Reset if there is no data
                    this.Fib4.DataArray = this.Fib3.DataArray = this.Fib2.DataArray = this.Fib1.DataArray =
                    this.Fib0.DataArray = null;
                    return;
                }

                // The arrays are sized to the high series. The low and time series are read at the
                // same positions, so they need at least as many entries.
                int count = highSeries.Count;

                // Initialize the data series and data properties
                this.Fib0.DataArray = Enumerable.Repeat(double.NaN, count).ToList();
                this.Fib1.DataArray = Enumerable.Repeat(double.NaN, count).ToList();
                this.Fib2.DataArray = Enumerable.Repeat(double.NaN, count).ToList();
                this.Fib3.DataArray = Enumerable.Repeat(double.NaN, count).ToList();
                this.Fib4.DataArray = Enumerable.Repeat(double.NaN, count).ToList();

                // calc start idx
                int startIdx = this.GetStartIdx(highSeries, timeSeries, studyParameters.Months);

                // A negative start means there is no valid high or no earlier bar inside the month
                // span, so the lines stay all NaN.
                if (startIdx < 0)
                {
                    return;
                }

                int highIdx = startIdx;
                int lowIdx = startIdx;
                // If the current best index holds NaN, the next bar replaces it, so a NaN at
                // startIdx does not block the search. Strict comparisons keep the earliest of
                // equal extremes.
                for (int i = startIdx + 1; i < count; i++)
                {
                    // If high series at high index is NaN take current index as high
                    // otherwise take current index if it is higher
                    if (double.IsNaN(highSeries[highIdx]))
                    {
                        highIdx = i;
                    }
                    else
                    {
                        if (highSeries[i] > highSeries[highIdx])
                        {
                            highIdx = i;
                        }
                    }

                    // If low series at low index is NaN take current index as low 
                    // otherwise take current index if it is lower
                    if (double.IsNaN(lowSeries[lowIdx]))
                    {
                        lowIdx = i;
                    }
                    else
                    {
                        if (lowSeries[i] < lowSeries[lowIdx])
                        {
                            lowIdx = i;
                        }
                    }
                }

                double startValue = double.NaN;
                double endValue = double.NaN;
                // The older extreme is the start of the move. A low before the high measures down
                // from the high; otherwise, including when both indices are equal, levels measure
                // up from the low.
                if (lowIdx < highIdx)
                {
                    startValue = highSeries[highIdx];
                    endValue = lowSeries[lowIdx];
                }
                else
                {
                    startValue = lowSeries[lowIdx];
                    endValue = highSeries[highIdx];
                }

                double difference = endValue - startValue;

                // E.g. a low of 100 followed by a high of 150 gives start 150 and difference -50,
                // so a 0.5 level is 150 - 25 = 125.
                double fib0 = startValue + (difference * studyParameters.Level0);
                double fib1 = startValue + (difference * studyParameters.Level1);
                double fib2 = startValue + (difference * studyParameters.Level2);
                double fib3 = startValue + (difference * studyParameters.Level3);
                double fib4 = startValue + (difference * studyParameters.Level4);

                // Bars before startIdx keep NaN, so the levels span only the searched period.
                for (int i = startIdx; i < count; i++)
                {
                    this.Fib0.DataArray[i] = fib0;
                    this.Fib1.DataArray[i] = fib1;
                    this.Fib2.DataArray[i] = fib2;
                    this.Fib3.DataArray[i] = fib3;
                    this.Fib4.DataArray[i] = fib4;
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the console and not rethrown, so the lines keep
                // whatever was assigned before it.
                Console.WriteLine(@"[FIB] Calculare error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Returns the earliest bar before the last valid high whose time is no earlier than that
        /// bar's time minus month months. E.g. if the last valid high is at index 10 and bars 7 to
        /// 9 fall inside the span but bar 6 does not, it returns 7. It returns -1 if bar 9 is
        /// already outside the span or no high is valid.
        /// </summary>
        private int GetStartIdx(
            IList<double> highSeries, IList<DateTime> timeSeries, int month)
        {
            int i = highSeries.Count - 1;
            int startIdx = -1;
            // Trailing NaN highs are skipped, so the span is measured from the last bar with data.
            while ((i > -1) && double.IsNaN(highSeries[i]))
            {
                i--;
            }

            if (i >= 0)
            {
                DateTime lastRecordTime = timeSeries[i];
                DateTime timeRange = lastRecordTime.AddMonths(-month);
                int j = i - 1;
                while ((j > -1) && (timeSeries[j] >= timeRange))
                {
                    startIdx = j--;
                }
            }

            return startIdx;
        }

        /// <summary>
        /// Walks back from the end, counting non-NaN values until expectBars are found or index 0
        /// is reached, and returns the index one below the earliest counted value. E.g. ten valid
        /// values and expectBars 3 count indices 9, 8 and 7 and return 6. An empty series returns
        /// -1.
        /// </summary>
        private int GetStartIdx(IList<double> dataSeries, int expectBars)
        {
            int validbarcount = 0;
            int j = dataSeries.Count - 1;
            while ((validbarcount < expectBars) && (j > 0))
            {
                if (!double.IsNaN(dataSeries[j]))
                {
                    validbarcount++;
                }

                j--;
            }

            return j;
        }

        /// <summary>
        /// Returns false when the series has fewer bars than the threshold for its bar width type.
        /// It returns true otherwise, including for types not listed.
        /// </summary>
        private bool ChheckNumberofBarbacks(StudyCache cache)
        {
            bool jumpoutfunction = true;
            BarWidthVal.BarWidthType currentBarType = cache.BarWidth.WidthType;
            int currentBarWidth = cache.BarWidth.BarWidth;
            int Counter = cache.HighSeries.Count;

            switch (currentBarType)
            {
                // minute bars
                case BarWidthVal.BarWidthType.MINUTE:
                    // Widths up to 60 are first compared with BAR_60MIN; any width up to 120 that
                    // gets past that test is then compared with BAR_120MIN. E.g. 30-minute bars
                    // with 300 bars return false, and widths above 120 always return true.
                    if ((currentBarWidth <= 60) && (Counter < BAR_60MIN))
                    {
                        jumpoutfunction = false;
                    }
                    else if ((currentBarWidth <= 120) && (Counter < BAR_120MIN))
                    {
                        jumpoutfunction = false;
                    }

                    break;
                    // day bars
                case BarWidthVal.BarWidthType.DAILY:
                    if (Counter < BAR_DAY)
                    {
                        jumpoutfunction = false;
                    }

                    break;
                    // week bars
                case BarWidthVal.BarWidthType.WEEKLY:
                    if (Counter < BAR_WEEK)
                    {
                        jumpoutfunction = false;
                    }

                    break;
                    // month bars
                case BarWidthVal.BarWidthType.MONTHLY:
                    if (Counter < BAR_MONTH)
                    {
                        jumpoutfunction = false;
                    }

                    break;
            }

            return jumpoutfunction;
        }

        #region Constants

        /// <summary>
        /// Minimum bar counts, one per bar width case, compared with the high series length in
        /// ChheckNumberofBarbacks.
        /// </summary>
        private const int BAR_60MIN = 488;

        private const int BAR_120MIN = 244;

        private const int BAR_DAY = 61;

        private const int BAR_WEEK = 13;

        private const int BAR_MONTH = 3;

        #endregion
    }
}
