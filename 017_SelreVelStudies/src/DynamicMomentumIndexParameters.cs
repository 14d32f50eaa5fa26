/*
 * Holds the settings of the dynamic momentum index: the source series, the standard deviation
 * window, the type and length of the average applied to that deviation, and the base DmiPeriod.
 * Delay adds the two integer windows to the averaging delay; with the defaults that is 5 + 14 plus
 * the delay of a 10-bar average.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class DynamicMomentumIndexParameters : StudyParameters
    {
        /// <summary>
        /// This field has no initialiser, so it starts as the enum's default value.
        /// </summary>
        private MovingAverageType averageType;

        [DataMember]
        public DataSeries Price
        {
            get { return price; }
            set { price = value; }
        }


        [DataMember]
        public int StdDevPeriod
        {
            get { return stdDevPeriod; }
            set { stdDevPeriod = value; }
        }


        [DataMember]
        public double AveragePeriod
        {
            get { return averagePeriod; }
            set { averagePeriod = value; }
        }


        [DataMember]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }


        [DataMember]
        public int DmiPeriod
        {
            get { return dmiPeriod; }
            set { dmiPeriod = value; }
        }


        public override int Delay
        {
            get { return stdDevPeriod + dmiPeriod + MovingAverage.CalculateDelay(averageType, averagePeriod); }
        }

        public override string GetParamValueLabel()
        {
            // The three periods are joined with commas, giving 5,10,14 for the defaults.
            return string.Format("{0},{1},{2}", StdDevPeriod.ToString(), AveragePeriod.ToString(), DmiPeriod.ToString());
        }

        private DataSeries price = DataSeries.FirstStudy;
        private double averagePeriod = 10.0;
        private int stdDevPeriod = 5;
        private int dmiPeriod = 14;
    }
}
