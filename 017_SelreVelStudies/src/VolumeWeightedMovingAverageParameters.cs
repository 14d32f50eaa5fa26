/*
 * Carries the VWMA settings: average type, source series, period and bar shift. The localization
 * attribute points resource lookup at the VolumeWeightedMovingAverage type.
 */
using SelreVel.Core.API;
using System.Runtime.Serialization;
using SelreVel.Core.API.Util;
using SelreVel.Windows;

namespace SelreVel.Studies
{
    [DataContract]
    [LocalizationResourceType(typeof(VolumeWeightedMovingAverage))]
    public class VolumeWeightedMovingAverageParameters : StudyParameters
    {
        /// <summary>
        /// Defaults are an exponential average over 5 bars of the first-study series with no shift.
        /// No setter checks its value.
        /// </summary>
        private MovingAverageType averageType = MovingAverageType.Exponential;
        private DataSeries price = DataSeries.FirstStudy;
        private double period = 5;
        private int shift = 0;

        [DataMember]
        public virtual MovingAverageType AverageType
        {
            get { return averageType; }
            set { this.averageType = value; }
        }

        [DataMember]
        public DataSeries Price
        {
            get { return this.price; }
            set { this.price = value; }
        }

        /// <summary>
        /// Period is a double and is passed unchanged to the moving average calculation.
        /// </summary>
        [DataMember]
        public double Period
        {
            get { return this.period; }
            set { this.period = value; }
        }

        [DataMember]
        public int Shift
        {
            get { return shift; }
            set { shift = value; }
        }

        /// <summary>
        /// The label shows the period alone, for example 5.
        /// </summary>
        public override string GetParamValueLabel()
        {
            return string.Format("{0}", this.Period.ToString());
        }
    }
}
