/*
 * Reuses ModifiedStochastic's calculation and lines, and only replaces the parameters with a
 * FixedStochasticParameters built from 9, 3.0 and 3.0.
 */
using System.Runtime.Serialization;
using SelreVel.ComponentModel;

namespace SelreVel.Studies
{
    [DataContract(Namespace = DataContractNamespaces.ProFeeds)]
    [StudyName("SlowStochastic")]
    public class SlowStochastic : ModifiedStochastic
    {
        public SlowStochastic() : base()
        {
            Parameters = new FixedStochasticParameters(9, 3.0, 3.0);
        }
    }
}
