/*
 * Holds the moving-average type and period shared by both directional movement studies. The
 * defaults are a Modified average over 14 bars. The warm-up delay comes from
 * MovingAverage.CalculateDelay for those two values.
 */
using System.Runtime.Serialization;


namespace SelreVel.Studies
{
    [DataContract]
    public class DirectionalMovementParameters : StudyParameters
    {
        #region Members

        private MovingAverageType averageType = MovingAverageType.Modified;
        private double period = 14d;

        #endregion

        public DirectionalMovementParameters()
        { }

        public DirectionalMovementParameters(MovingAverageType avgType, double dbPeriod)
        {
            averageType = avgType;
            period = dbPeriod;
        }

        [DataMember, FeatureLevel(FeatureLevel.Advanced)]
        public MovingAverageType AverageType
        {
            get { return averageType; }
            set { averageType = value; }
        }

        /// <summary>
        /// Period is a double and has no range check here. It is passed unchanged to the averaging
        /// step.
        /// </summary>
        [DataMember]
        public double Period
        {
            get { return period; }
            set { period = value; }
        }

        public override int Delay
        {
            get { return MovingAverage.CalculateDelay(averageType, period); }
        }

        public override string GetParamValueLabel()
        {
            return this.Period.ToString();
        }
    }
}
