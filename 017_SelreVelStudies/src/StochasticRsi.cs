/*
 * Runs ModifiedStochastic's calculation on the RSI of closing prices. The override computes RSI
 * with RsiPeriod and passes that single series as high, low and close. Each value therefore shows
 * where RSI sits within its own recent range.
 */
using System.Runtime.Serialization;
using SelreVel.ComponentModel;
using SelreVel.Studies;
using System.Collections.Generic;

namespace SelreVel.Studies
{
    /////  <summary>
    /////  the Stochastic RSI study.
    /////  </summary>
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [StudyName("StochasticRsi")]
    public class StochasticRsi : ModifiedStochastic
    {
        public StochasticRsi()
            : base()
        {
            Parameters = new StochasticRsiParameters();
        }

        public override void Calculate(StudyCache cache)
        {
            IList<double> d = (IList<double>)RelativeStrengthIndex.Calculate(
                cache.CloseSeries, ((StochasticRsiParameters)Parameters).RsiPeriod);
            Calculate(d, d, d);
        }
    }
}
