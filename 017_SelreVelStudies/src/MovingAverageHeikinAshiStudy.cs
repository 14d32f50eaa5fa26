/*
 * Produces counters that are each written only at the last bar with data, with every other point
 * left NaN. Calculate resets the three lines and builds Heikin Ashi open, high, low and close
 * series through HeikinAshiStudy. Unless bars are minute bars under 120 or equitick, it then
 * counts runs of same-coloured HA bars over the last Months months. It also writes the average
 * length of earlier runs of the same colour. Finally it counts how many recent closes sit on the
 * same side of a 20-bar simple moving average. Both run counts are signed, and failures are
 * written to the console and swallowed.
 */
using System.Runtime.Serialization;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    public class MovingAverageHeikinAshi : Study
    {
        /// <summary>
        /// The DIRECTION and SIGNAL constants share values: DIRECTION_DOWN equals SIGNAL_UP (1) and
        /// DIRECTION_UP equals SIGNAL_DOWN (2), and CalculateHeikinAshiBars compares a
        /// SIGNAL-valued state against the DIRECTION names.
        /// </summary>
        private const int DIRECTION_DOWN = 1;
        private const int DIRECTION_UP = 2;

        private const int SIGNAL_UP = 1;
        private const int SIGNAL_DOWN = 2;
        private const int SIGNAL_NONE = 3;

        private const bool PRINT = false;

        [Browsable(false)]
        public StudyLine CurrentHABars { get { return this.Lines[0]; } }
        [Browsable(false)]
        public StudyLine AverageHABars { get { return this.Lines[1]; } }
        [Browsable(false)]
        public StudyLine SignalCrossCount { get { return this.Lines[2]; } }

        public MovingAverageHeikinAshi()
        {
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Parameters = new MovingAverageHeikinAshiParameters();
            this.Lines.AddRange(new StudyLine[] {  
                new StudyLine(SelreVel.Studies.Properties.Resources.CurrentHABars,1,ThemeColor.Chart0,  PlotType.Dots),
                new StudyLine(SelreVel.Studies.Properties.Resources.AverageHABars,1,ThemeColor.Chart4,  PlotType.Dots),
                new StudyLine(SelreVel.Studies.Properties.Resources.SignalCrossCount,1,ThemeColor.Chart11,  PlotType.Dots)
            });
        }

        public override void Calculate(StudyCache cache)
        {
            try
            {
                IList<double> highArray = cache.HighSeries;
                IList<double> lowArray = cache.LowSeries;
                IList<double> openArray = cache.OpenSeries;
                IList<double> closeArray = cache.CloseSeries;
                IList<DateTime> timeArray = cache.TimeSeries;                

                //Step-1: Prepare data  
                MovingAverageHeikinAshiParameters parameters = this.Parameters as MovingAverageHeikinAshiParameters;
                // The label text comes from the bar width and is refreshed on every pass, so it is
                // null until the first Calculate.
                parameters.TimeFrame = (cache.BarWidth).ToString();

                // This return comes before the lines are reset, so on missing or empty input all
                // three lines keep their previous data.
                if (highArray == null || lowArray == null || openArray == null || closeArray == null || timeArray == null
                    || highArray.Count == 0 || lowArray.Count == 0 || openArray.Count == 0 || closeArray.Count == 0 || timeArray.Count == 0)
                    return;

                BarWidthVal.BarWidthType barType = cache.BarWidth.WidthType;
                int barWidth = cache.BarWidth.BarWidth;

                //Check timewindow >= 120 min/ day
                bool calcInThisBarType = true;
                // Minute bars under 120 and equitick bars skip the HA run count, which leaves
                // CurrentHABars and AverageHABars all NaN; the close-versus-average count still
                // runs.
                if ((barType == BarWidthVal.BarWidthType.MINUTE && barWidth < 120) || barType == BarWidthVal.BarWidthType.EQUITICK)
                {
                    calcInThisBarType = false;
                }

                //Step-0: Initial lines
                int count = openArray.Count;
                // Each line is rebuilt as count NaN values, so only the single end-of-data point
                // set later can be non-NaN.
                CurrentHABars.DataArray = Enumerable.ToList(Enumerable.Repeat(double.NaN, count));
                AverageHABars.DataArray = Enumerable.ToList(Enumerable.Repeat(double.NaN, count));
                SignalCrossCount.DataArray = Enumerable.ToList(Enumerable.Repeat(double.NaN, count));

                //Step-1: Preparing data
                IList<double> haOpenSeries;
                IList<double> haHighSeries;
                IList<double> haLowSeries;
                IList<double> haCloseSeries;                
                HeikinAshiStudy.CalculateHeikinAshiStudy(cache, out haOpenSeries, out haHighSeries, out haLowSeries, out haCloseSeries);

                //Step-2: Calculate Heikin Ashi Bars
                if (calcInThisBarType)
                {
                    // Receives HA open and close, so bar colour compares open to close.
                    CalculateHeikinAshiBars(haOpenSeries, haCloseSeries, timeArray, parameters.Months);
                }

                //Step-3: Calculate Close Cross MAV
                CalculateCloseCrossMAV(GetDataSeries(cache, DataSeries.Close));

                //Clear
                if (haOpenSeries != null)
                {
                    // Clear empties the list objects themselves, not only these local references,
                    // so any other holder of the same lists would see them emptied.
                    haOpenSeries.Clear();
                    haOpenSeries = null;
                }
                if (haHighSeries != null)
                {
                    haHighSeries.Clear();
                    haHighSeries = null;
                }
                if (haLowSeries != null)
                {
                    haLowSeries.Clear();
                    haLowSeries = null;
                }
                if (haCloseSeries != null)
                {
                    haCloseSeries.Clear();
                    haCloseSeries = null;
                }                
            }
            catch(Exception ex)
            {
                Console.WriteLine("[MAVHA] Calculate error:{0}", ex.Message);
            }
        }

        private void CalculateHeikinAshiBars(IList<double> openArray, IList<double> closeArray, IList<DateTime> timeArray, int months)
        {
            try
            {
                int endIndex = openArray.Count - 1;

                //Step 1: Find Valid endIndex
                for (; endIndex > -1; endIndex--)
                {
                    if (!double.IsNaN(openArray[endIndex]))
                        break;
                }

                // endIndex ends on the last bar whose HA open is defined; if there is none,
                // nothing is written.
                if (endIndex < 0) return;

                //Step-2: Find startIndex
                int color = 0;
                int endColor = 0;
                DateTime currTime = timeArray[endIndex];
                DateTime Min_5 = currTime.AddMonths(-months);
                // The window runs back while bar times are no older than Months months before the
                // last bar's time. startIndex always begins at the bar before endIndex, so that
                // bar is included even when it is older than the window. A one-bar series leaves
                // startIndex at -1 and the method returns.
                int startIndex = endIndex - 1;
                int i = startIndex;
                while (i > -1 && timeArray[i] >= Min_5)
                {
                    startIndex = i--; //startIndex->Min_5 Absolute Time
                }

                if (startIndex < 0) return;

                //Step-3:  Calculate Bar
                int baseColor = SIGNAL_NONE;
                List<int> countBarsHistogramUp = new List<int>();
                List<int> countBarsHistogramDown = new List<int>();

                // countBarClassOdd is the length of the run in progress. Bars whose open equals
                // their close add to whatever run is current. Bars with a NaN open or close are
                // skipped without breaking the run.
                int countBarClassOdd = 0;
                for (int di = startIndex; di <= endIndex; di++)
                {
                    int baseBarClass = SIGNAL_NONE;
                    if ((!double.IsNaN(openArray[di])) && (!double.IsNaN(closeArray[di])))
                    {
                        if(openArray[di] > closeArray[di])
                            baseBarClass = SIGNAL_DOWN;
                        else if(openArray[di] < closeArray[di])
                            baseBarClass = SIGNAL_UP;
                    }
                    else
                    {
                        //ignore this indicator
                        continue;
                    }

                    if (baseBarClass == SIGNAL_NONE)
                    {
                        countBarClassOdd++;
                    }
                    else if (baseColor == baseBarClass)
                    {
                        countBarClassOdd++;
                    }
                    else
                    {
                        // When a run ends, its length goes to the list for its colour. A state of
                        // 1 (an up run, open below close) feeds countBarsHistogramUp, and a state
                        // of 2 (a down run) feeds countBarsHistogramDown. The first coloured bar
                        // replaces the starting SIGNAL_NONE state, so no length is recorded for
                        // it. Any open-equals-close bars before it are dropped when the count
                        // restarts at 1.
                        if (baseColor == DIRECTION_DOWN)
                        {
                            countBarsHistogramUp.Add(countBarClassOdd);
                        }
                        else if (baseColor == DIRECTION_UP)
                        {
                            countBarsHistogramDown.Add(countBarClassOdd);
                        }
                        baseColor = baseBarClass;
                        countBarClassOdd = 1;
                    }
                }

                // The final, unfinished run gives CurrentHABars, negated for a down run.
                // AverageHABars is the rounded-up mean of earlier runs of the same colour, or 0 if
                // there were none. Example: classes up, up, down, down, down, up give runs of 2, 3
                // and 1. The last run is up, so CurrentHABars is 1 and AverageHABars is ceil(2) =
                // 2.
                color = countBarClassOdd;
                if (baseColor == DIRECTION_UP)
                {
                    color = color * -1;
                    if (countBarsHistogramDown.Count > 0)
                        endColor = (int)Math.Ceiling(countBarsHistogramDown.Average());
                }
                else if (baseColor == DIRECTION_DOWN)
                {
                    if (countBarsHistogramUp.Count > 0)
                        endColor = (int)Math.Ceiling(countBarsHistogramUp.Average());
                }

                CurrentHABars.DataArray[endIndex] = color;
                AverageHABars.DataArray[endIndex] = endColor;

                if (countBarsHistogramUp != null)
                {
                    countBarsHistogramUp.Clear();
                    countBarsHistogramUp = null;
                }

                if (countBarsHistogramDown != null)
                {
                    countBarsHistogramDown.Clear();
                    countBarsHistogramDown = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[MAVHA] ProcessHeikinAshiBodyColor error:{0}", ex.Message);
            }
        }

        private void CalculateCloseCrossMAV(IList<double> closeArray)
        {
            try
            {
                //Step 1: Find Valid endIndex
                int endIndex = closeArray.Count - 1;
                for (; endIndex > -1; endIndex--)
                {
                    if (!double.IsNaN(closeArray[endIndex]))
                        break;
                }

                if (endIndex < 0) return;

                //Step-2: calculate mav(close, 20)
                IList<double> mov_mav = MovingAverage.CalculateMovingAverage(closeArray, MovingAverageType.Simple, 20, false);

                //Step-3: find crossing
                int classCount = 0;
                int bookClass = SIGNAL_NONE;
                // Walks back from the last close and stops at the first NaN close or NaN average
                // value. It also stops at the first bar on the opposite side from the first
                // non-equal bar. Bars exactly on the average add to the count without setting a
                // side.
                for (int i = endIndex; i >= 0; i--)
                {
                    if (double.IsNaN(closeArray[i]) || double.IsNaN(mov_mav[i]))
                        break;

                    int currentClass = SIGNAL_NONE;
                    if (closeArray[i] > mov_mav[i])
                    {
                        currentClass = SIGNAL_UP;
                    }
                    else if (closeArray[i] < mov_mav[i])
                    {
                        currentClass = SIGNAL_DOWN;
                    }

                    if (currentClass == SIGNAL_NONE)
                    {
                        classCount++;
                    }
                    else if (bookClass == SIGNAL_NONE)
                    {
                        bookClass = currentClass;
                        classCount++;
                    }
                    else
                    {
                        if (bookClass != currentClass)
                            break;
                        else
                            classCount++;
                    }
                }

                // Closes below the average give a negative count. Example: going back from the
                // end, closes above, on, above and then below the average give 3. If every counted
                // close equals the average, the side stays unset and the count is positive.
                if (bookClass == SIGNAL_DOWN)
                {
                    classCount = classCount * -1;
                }

                SignalCrossCount.DataArray[endIndex] = classCount;

                if (mov_mav != null)
                {
                    mov_mav.Clear();
                    mov_mav = null;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[MAVHA] CalculateCloseCrossMAV error:{0}", ex.Message);
            }
        }
    }

    public class MovingAverageHeikinAshiParameters : StudyParameters
    {
        /// <summary>
        /// Not serialized; Calculate overwrites it from the bar width on each pass, and
        /// GetParamValueLabel returns it.
        /// </summary>
        private string timeFrame;
        /// <summary>
        /// Length of the look-back window in months for the HA run count, default 6.
        /// </summary>
        private int months = 6;

        [DataMember]
        public int Months { get { return months; } set { months = value; } }
        [Browsable(false)]
        public string TimeFrame { get { return timeFrame; } set { timeFrame = value; } }

        public override string GetParamValueLabel()
        {
            return timeFrame;
        }
    }
}
