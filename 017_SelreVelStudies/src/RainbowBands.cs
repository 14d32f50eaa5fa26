using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// Rainbow Bands
    /// </summary>
    [Overlay(true), DataContract]
    public class RainbowBands : Study
    {
        /// <summary>
        /// Constructor. Set property defaults.
        /// </summary>
        public RainbowBands()
        {
            Parameters = new RainbowParameters();

            Lines.AddRange(new StudyLine[]{
                    new StudyLine(Resources.Avg1, 1, ThemeColor.AdditionalStudyData2, PlotType.Line), 
                    new StudyLine(Resources.Avg2, 1, ThemeColor.AdditionalStudyData2, PlotType.Line), 
                    new StudyLine(Resources.Avg3, 1, ThemeColor.TrendUp, PlotType.Line), 
                    new StudyLine(Resources.Avg4, 1, ThemeColor.AdditionalStudyData5, PlotType.Line), 
                    new StudyLine(Resources.Avg5, 1, ThemeColor.AdditionalStudyData1, PlotType.Line), 
                    new StudyLine(Resources.Avg6, 1, ThemeColor.AdditionalStudyData1, PlotType.Line),
                    new StudyLine(Resources.Avg7, 1, ThemeColor.TrendDown, PlotType.Line),
                    new StudyLine(Resources.Avg8, 1, ThemeColor.ColorStrongDown, PlotType.Line), 
                    new StudyLine(Resources.Avg9, 1, ThemeColor.AdditionalStudyData3, PlotType.Line), 
                    new StudyLine(Resources.Avg10, 1, ThemeColor.AdditionalStudyData3, PlotType.Line)
                });
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            RainbowParameters parms = (RainbowParameters)Parameters;

            IList<double> input = GetDataSeries(cache, parms.Price);
            if (input == null)
            {
                foreach (StudyLine line in Lines)
                {
                    line.DataArray = null;
                }

                return;
            }

            double period = parms.Period;
            MovingAverageType averageType = parms.AverageType;
            int delay = parms.Delay;
            bool gapFill = parms.GapFill;

            // Each line averages the previous line's output, not the raw input. Line n is the
            // price averaged n times, so every band lags the one before it. Lines must therefore
            // stay in this order.
            foreach (StudyLine line in Lines)
            {
                IList<double> result = MovingAverage.CalculateMovingAverage(input, averageType,
                    period, delay, gapFill);
                line.DataArray = result;
                // Feeds this band into the next average.
                input = result;
            }
        }
    }

    /// <summary>
    /// Custom class for setting the parameters used in all Rainbow technicals.
    /// </summary>
    [DataContract]
    public class RainbowParameters : StudyParameters
    {
        private DataSeries price = DataSeries.FirstStudy;
        /// <summary>
        /// gets or sets the data point used for calculation.
        /// </summary>
        /// <value>The data point used for calculation.</value>
        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }

        private double period = 2;
        /// <summary>
        /// Gets or sets the number of days/weeks/months/years used to compute each point in the Moving Average series.
        /// </summary>
        /// <value>The number of days/weeks/months/years used to compute each point in the MA series.</value>
        [DataMember]
        public double Period
        {
            get { return period; }
            set { period = value; }
        }

        private MovingAverageType averageType;
        /// <summary>
        /// Gets or sets the type of average used to compute the MA series.
        /// </summary>
        /// <value>The type of average used to compute the MA series.</value>
        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /// <summary>
        /// Gets or sets the number of periods before calculations are to start.
        /// </summary>
        /// <value>The delay.</value>
        public override int Delay
        {
            // Ten chained averages each add their own delay. The total is ten times one average's
            // delay; for example, a delay of 1 per average gives 10.
            get { return MovingAverage.CalculateDelay(averageType, period) * 10; }
        }

        /// <summary>
        /// Get the labels to display for the various parameters for this line.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
