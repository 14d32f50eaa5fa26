using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Projection Oscillator
    /// </summary>
    [DataContract]
    public class ProjectionOscillator : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public ProjectionOscillator()
        {
            Parameters = new ProjectionOscillatorParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.Pjo, 1, ThemeColor.AdditionalStudyData5, PlotType.Line), 
                new StudyLine(Resources.Avg, 1, ThemeColor.AdditionalStudyData1, PlotType.Line), 
                new HorizontalLine(Resources.UpperLimit, 80, ThemeColor.AxisColor, DashStyles.Dash), 
                new HorizontalLine(Resources.Zero, 50, ThemeColor.AxisColor, DashStyles.Dash), 
                new HorizontalLine(Resources.LowerLimit, 20, ThemeColor.AxisColor, DashStyles.Dash)
            });
        }

        [Browsable(false)]
        public StudyLine AverageLine
        {
            get { return Lines[1] as StudyLine; }
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> topBand, bottomBand;

            ProjectionOscillatorParameters parms = (ProjectionOscillatorParameters)Parameters;

            ProjectionBands.Calculate(cache.HighSeries, cache.LowSeries, parms.ProjectionPeriod, out topBand, out bottomBand);
            IList<double> closes = cache.CloseSeries;
            if (closes == null || topBand == null || bottomBand == null)
            {
                // A missing close or band series clears both lines, so stale data is never left
                // plotted.
                Line.DataArray = AverageLine.DataArray = null;
                return;
            }

            // Works only over the common prefix of closes and both bands.
            var resultCount = MathEx.Min(closes.Count, topBand.Count, bottomBand.Count);

            var projOscSeries = new List<double>(resultCount);


            for (int i = 0; i < resultCount; ++i)
            {
                double close = closes[i];
                double topValue = topBand[i];
                double bottomValue = bottomBand[i];
                double projOsc;
                if (!double.IsNaN(close) && !double.IsNaN(topValue) && !double.IsNaN(bottomValue))
                {
                    double tvBvDiff = topValue - bottomValue;
                    // A zero band width would divide by zero, so that bar is NaN.
                    if (tvBvDiff != 0)
                    {
                        // Gives the close's position between the bands as a percentage: 0 at the
                        // bottom band, 100 at the top. Closes outside the bands fall below 0 or
                        // above 100. Example: close 12, bottom 10, top 14 gives 50.
                        projOsc = ((close - bottomValue) / tvBvDiff) * 100;
                    }
                    else
                    {
                        projOsc = double.NaN;
                    }
                }
                else
                {
                    projOsc = double.NaN;
                }

                projOscSeries.Add(projOsc);
            }

            Line.DataArray = projOscSeries;

            // The average line smooths the oscillator itself, so it inherits the NaN lead-in of
            // the bands.
            AverageLine.DataArray = MovingAverage.CalculateMovingAverage(projOscSeries, parms.AverageType, parms.AveragePeriod, parms.Delay, parms.GapFill);


        }

    }

    /// <summary>
    /// Custom class for setting the parameters for the Projection Oscillator
    /// </summary>
    [DataContract]
    public class ProjectionOscillatorParameters : StudyParameters
    {
        private int projectionPeriod = 14;
        /// <summary>
        /// Gets or sets the Projection Bands period.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public int ProjectionPeriod
        {
            get { return projectionPeriod; }
            set { projectionPeriod = value; }
        }

        private double averagePeriod = 3d;
        /// <summary>
        /// Gets or sets the number of days/weeks/months/years/periods used to compute each point in the Average series.
        /// </summary>
        /// <value>The number of days/weeks/months/years used to compute each point in the Average series.</value>
        [DataMember]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }

        private MovingAverageType averageType;
        /// <summary>
        /// Gets or sets the type of average used to compute the Average series.
        /// </summary>
        /// <value>The type of average used to compute the Average series.</value>
        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /// <summary>
        /// Gets or sets the number of periods back needed to start valid data computation.
        /// </summary>
        /// <value>The delay.</value>
        public override int Delay
        {
            // The delay adds the band period to the averaging delay, because the average can only
            // start once the oscillator has values.
            get { return ProjectionPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        /// <summary>
        /// Retrieve the Line Parameters for the ProjectionOscillator.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return string.Format("{0},{1}", ProjectionPeriod.ToString(), AveragePeriod.ToString());
        }
    }
}
