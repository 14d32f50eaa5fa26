using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
    /// <summary>
    /// QStick
    /// </summary>
    [DataContract]
    public class QStick : Study
    {
        /// <summary>
        /// Constructor. Set the property defaults.
        /// </summary>
        public QStick()
        {
            Parameters = new QStickParameters();
            DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal4;
            Lines.AddRange(new StudyLine[]{
                new StudyLine(Resources.QS, 1, ThemeColor.AdditionalStudyData5, PlotType.Histogram), 
                new HorizontalLine(Resources.Zero, 0, ThemeColor.AxisColor, DashStyles.Dash)
            });
            // Bars get the up colour or the down colour by their value. SetDisplayColor below
            // assigns the colours after each calculation.
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.AdditionalStudyData1;
            Lines[0].DownColor = ThemeColor.AdditionalStudyData2;
        }

        /// <summary>
        /// Calculate this Study using the specified cache.
        /// </summary>
        /// <param name="cache">A Study Cache containing the time series to be used in the calculation.</param>
        public override void Calculate(StudyCache cache)
        {
            IList<double> clo = cache.CloseSeries;
            IList<double> opens = cache.OpenSeries;
            if (clo == null || opens == null)
            {
                Line.DataArray = null;
                return;
            }

            QStickParameters parms = (QStickParameters)Parameters;
            // QStick is the moving average of close minus open, one value per bar.
            Line.DataArray = MovingAverage.CalculateMovingAverage(Function.Subtract(clo, opens),
                parms.AverageType, parms.Period, parms.Delay, parms.GapFill);
            // If the average returns null, there is nothing to colour.
            if (Line.DataArray == null)
            {
                return;
            }

            Function.SetDisplayColor(Line, true /* valueAtStart */, 0 /* firstDownIndex */);
        }
    }

    /// <summary>
    /// Custom class for setting the parameters
    /// </summary>
    [DataContract]
    public class QStickParameters : StudyParameters
    {
        private double period = 14;
        /// <summary>
        /// Gets or sets the period for the average defaults to 14.
        /// </summary>
        /// <value>The period.</value>
        [DataMember]
        public double Period
        {
            get { return period; }
            set { period = value; }
        }

        private MovingAverageType averageType;
        /// <summary>
        /// Gets or sets the type of the moving average.
        /// </summary>
        /// <value>The type of the average.</value>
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
            // The delay depends only on the average type and period, because the open-to-close
            // difference needs no lead-in.
            get { return MovingAverage.CalculateDelay(averageType, period); }
        }

        /// <summary>
        /// Retrieve the Line Parameters for the QStick.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }
}
