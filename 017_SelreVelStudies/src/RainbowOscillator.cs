/*
 * Builds a rainbow oscillator from one chosen price series by smoothing it ten times in a chain,
 * with each moving average taking the previous one as its input. For each bar it compares the
 * price with the mean of the ten averages and scales the gap by the price's high-low spread over a
 * ten-bar window, plotting the result as a two-colored histogram. The spread of the price and all
 * ten averages, scaled the same way, forms a top band and its mirror-image bottom band. It shares
 * RainbowParameters with RainbowBands, whose Delay is ten times the delay of one average.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Rainbow Oscillator
    /// </summary>
    [DataContract]
    public class RainbowOscillator : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public RainbowOscillator()
        {
            // Uses the same parameter type as RainbowBands, so Price, Period, AverageType and the
            // tenfold Delay mean the same in both studies.
            Parameters = new RainbowParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            // Order matters here: TopLine and BottomLine read Lines[1] and Lines[2], and the first
            // entry is the histogram that gets up and down colors below. The zero line at index 3
            // is never filled by Calculate.
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.Rbo, 1, ThemeColor.AdditionalStudyData5, PlotType.Histogram), 
                new StudyLine(Resources.Top, 1, ThemeColor.AdditionalStudyData1, PlotType.Line), 
                new StudyLine(Resources.Btm, 1, ThemeColor.AdditionalStudyData1, PlotType.Line), 
                new HorizontalLine(Resources.Zero, 0, ThemeColor.AxisColor, DashStyles.Dash)
            });

            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.TrendDown;
            Lines[0].DownColor = ThemeColor.AdditionalStudyData2;
        }

        /// <summary>
        /// Gets or sets the top line.
        /// </summary>
        /// <value>The top line.</value>
        [Browsable(false)]
        public StudyLine TopLine
        {
            get { return Lines[1]; }
        }

        /// <summary>
        /// Gets or sets the bottom line.
        /// </summary>
        /// <value>The bottom line.</value>
        [Browsable(false)]
        public StudyLine BottomLine
        {
            get { return Lines[2]; }
        }

        /// <summary>
        /// Calculate the Rainbow Oscillator using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            RainbowParameters parms = (RainbowParameters)Parameters;

            IList<double> input = GetDataSeries(cache, parms.Price);
            if (input == null)
            {
                StudyLine line = Line;
                StudyLine topLine = TopLine;
                // With no input series, all three computed lines are cleared so no values from an
                // earlier run stay on the chart.
                BottomLine.DataArray = topLine.DataArray = line.DataArray = null;
                return;
            }

            double period = parms.Period;
            MovingAverageType averageType = parms.AverageType;
            // Every one of the ten averages receives the full tenfold Delay, not the delay of a
            // single average.
            int delay = parms.Delay;
            bool gapFill = parms.GapFill;

            // Create 10 successive moving averages of input data
            IList<double> ma1 = MovingAverage.CalculateMovingAverage(input, averageType, period, delay, gapFill);
            // Each stage feeds on the previous stage's output, so ma10 carries the lag of all ten
            // averages stacked together.
            IList<double> ma2 = MovingAverage.CalculateMovingAverage(ma1, averageType, period, delay, gapFill);
            IList<double> ma3 = MovingAverage.CalculateMovingAverage(ma2, averageType, period, delay, gapFill);
            IList<double> ma4 = MovingAverage.CalculateMovingAverage(ma3, averageType, period, delay, gapFill);
            IList<double> ma5 = MovingAverage.CalculateMovingAverage(ma4, averageType, period, delay, gapFill);
            IList<double> ma6 = MovingAverage.CalculateMovingAverage(ma5, averageType, period, delay, gapFill);
            IList<double> ma7 = MovingAverage.CalculateMovingAverage(ma6, averageType, period, delay, gapFill);
            IList<double> ma8 = MovingAverage.CalculateMovingAverage(ma7, averageType, period, delay, gapFill);
            IList<double> ma9 = MovingAverage.CalculateMovingAverage(ma8, averageType, period, delay, gapFill);
            IList<double> ma10 = MovingAverage.CalculateMovingAverage(ma9, averageType, period, delay, gapFill);

            // The count comes from the input alone. The loop indexes all ten averages up to
            // input.Count, so each average must return at least as many points as its input.
            int resultCount = input.Count;
            var osc = new List<double>(resultCount);
            var top = new List<double>(resultCount);
            var bottom = new List<double>(resultCount);

            // price value minus average of the MA values divided by range calculated from min and max of prices over the last 10 periods times 100
            for (int i = 0; i < resultCount; ++i)
            {
                double inputValue = input[i];
                // individual MA values
                double ma1Value = ma1[i];
                double ma2Value = ma2[i];
                double ma3Value = ma3[i];
                double ma4Value = ma4[i];
                double ma5Value = ma5[i];
                double ma6Value = ma6[i];
                double ma7Value = ma7[i];
                double ma8Value = ma8[i];
                double ma9Value = ma9[i];
                double ma10Value = ma10[i];
                double avg = MathEx.Avg(ma1Value, ma2Value, ma3Value, ma4Value, ma5Value,
                    ma6Value, ma7Value, ma8Value, ma9Value, ma10Value);

                // This window length of ten is passed to FindMax and FindMin as a fixed number and
                // does not follow Period.
                int shortestPeriod = 10;
                // find max and min values
                double max = MathEx.FindMax(input, i, shortestPeriod);
                double min = MathEx.FindMin(input, i, shortestPeriod);
                double diff = max - min;

                // A flat window, where max equals min, gives NaN for all three outputs at this bar
                // instead of dividing by zero. A NaN diff passes this test but still yields NaN
                // through the divisions.
                if (diff != 0)
                {
                    // For example, a price of 105, a mean of averages of 100 and a window from 90
                    // to 110 give (105 - 100) / 20 * 100 = 25.
                    osc.Add((inputValue - avg) / diff * 100.0);
                    double maxMa = MathEx.Max(inputValue, ma1Value, ma2Value, ma3Value, ma4Value, ma5Value,
                        ma6Value, ma7Value, ma8Value, ma9Value, ma10Value);
                    double minMa = MathEx.Min(inputValue, ma1Value, ma2Value, ma3Value, ma4Value, ma5Value,
                        ma6Value, ma7Value, ma8Value, ma9Value, ma10Value);
                    // The band width is the spread among the price and its ten averages, as a
                    // percent of the window range. If those values span 98 to 105 and diff is 20,
                    // the top is 35 and the bottom, being its negation, is -35, so the bands are
                    // always symmetric about zero.
                    double topBottom = ((maxMa - minMa) / diff) * 100.0;
                    top.Add(topBottom);                    
                    bottom.Add(-topBottom);
                }
                else
                {
                    osc.Add(double.NaN);
                    top.Add(double.NaN);
                    bottom.Add(double.NaN);
                }
            }

            Line.DataArray = osc;
            // Coloring is applied only after Line holds the new oscillator values, because the
            // line itself is what gets handed over.
            Function.SetDisplayColor(Line, true /* valueAtStart */, 0 /* firstDownIndex */);
            TopLine.DataArray = top;
            BottomLine.DataArray = bottom;
        }
    }
}
