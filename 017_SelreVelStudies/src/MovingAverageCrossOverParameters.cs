/*
 * Holds the crossover study's settings: two periods, two average types, two shifts and a fill
 * opacity, all serialized. Delay combines the two averages by taking the larger of their delays.
 * The label shows both periods.
 */
using System;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    [DataContract]
    [LocalizationResourceType(typeof(MovingAverageCrossOver))]
    public class MovingAverageCrossOverParameters : StudyParameters
    {
        /// <summary>
        /// The periods are doubles with defaults 10 and 25. No setter here checks its range.
        /// </summary>
        private double period1 = 10;
        private double period2 = 25;
        /// <summary>
        /// Both averages default to exponential.
        /// </summary>
        private MovingAverageType averageType1 = MovingAverageType.Exponential;
        private MovingAverageType averageType2 = MovingAverageType.Exponential;
        /// <summary>
        /// A shift of 0 makes the study use the plain close series.
        /// </summary>
        private int shift1 = 0;
        private int shift2 = 0;
        private double fillAreaOpacity = 0.2;
        
        #region Properties
        [DataMember]
        public double Period1
        {
            get
            {
                return period1;
            }
            set
            {
                period1 = value;
            }
        }
        [DataMember]
        public MovingAverageType AverageType1
        {
            get
            {
                return averageType1;
            }
            set
            {
                averageType1 = value;
            }
        }
        [DataMember]
        public Int32 Shift1
        {
            get
            {
                return shift1;
            }
            set
            {
                shift1 = value;
            }
        }
        [DataMember]
        public double Period2
        {
            get
            {
                return period2;
            }
            set
            {
                period2 = value;
            }
        }
        [DataMember]
        public MovingAverageType AverageType2
        {
            get
            {
                return averageType2;
            }
            set
            {
                averageType2 = value;
            }
        }

        [DataMember]
        public Int32 Shift2
        {
            get
            {
                return shift2;
            }
            set
            {
                shift2 = value;
            }
        }
       
        /// <summary>
        /// The larger of the two delays wins. If CalculateDelay returned 9 for the first average
        /// and 24 for the second, the study would report 24.
        /// </summary>
        public override int Delay
        {
            get
            {
                return Math.Max(MovingAverage.CalculateDelay(averageType1, period1), MovingAverage.CalculateDelay(averageType2, period2));
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Serialized with the other settings. The default is 0.2.
        /// </summary>
        [DataMember]
        public double FillAreaOpacity
        {
            get
            {
                return fillAreaOpacity;
            }
            set
            {
                fillAreaOpacity = value;
            }
        }

        /// <summary>
        /// With the defaults this produces "10,25". A fractional period is formatted with the
        /// current culture, so a comma decimal separator would also appear inside a value.
        /// </summary>
        public override string GetParamValueLabel()
        {
            return String.Format("{0},{1}", Period1.ToString(), Period2.ToString());
        }
        #endregion
    }
}
