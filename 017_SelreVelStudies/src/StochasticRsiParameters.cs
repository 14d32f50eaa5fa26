/*
 * Stochastic RSI settings that add an RSI lookback to the inherited stochastic parameters,
 * serialized through DataContract, and fold it into the warm-up delay and the display label.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class StochasticRsiParameters : StochasticParameters
    {
        public StochasticRsiParameters()
            : base(14, MovingAverageType.Simple, 1, MovingAverageType.Exponential, 3)
        {
        }

        private int rsiPeriod = 14;

        [DataMember]
        public int RsiPeriod
        {
            get { return this.rsiPeriod; }
            set { this.rsiPeriod = value; }
        }

        public override int Delay
        {
            get 
            { 
                // The RSI period adds to the stochastic warm-up; with the default 14 and a base
                // delay of d, the result is 14 + d.
                return this.rsiPeriod + base.Delay; 
            }
        }


        public override string GetParamValueLabel()
        {
            // Puts the RSI period first, then the three stochastic periods, separated by commas
            // with no spaces.
            return string.Format("{0},{1},{2},{3}", new object[] { this.RsiPeriod, this.KPeriod.ToString(), this.KAveragePeriod.ToString(), this.DAveragePeriod.ToString() });
        }
    }
}
