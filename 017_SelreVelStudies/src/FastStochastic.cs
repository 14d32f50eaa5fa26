/*
 * A stochastic study that inherits all of its computation from ModifiedStochastic and differs only
 * in its default fixed parameters. Its overload also lets a caller run the calculation with a
 * different parameter object.
 */
#region Using directives

using System.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies;
using Color=SelreVel.Windows.Media.ThemeColor;

#endregion

namespace SelreVel.Studies
{
    /// <summary>
    /// <see cref="Study"/>
    /// </summary>
    [DataContract]
    [StudyName("FastStochastic")]
    public class FastStochastic : ModifiedStochastic
    {
        public FastStochastic()
        {
		    // The default parameter values are 9, 1 and 3.
		    Parameters = new FixedStochasticParameters(9, 1, 3);
        }


		public void Calculate(StudyCache cache, StudyParameters par) {
			// The given parameters replace the instance's own and stay in place after the call
			// returns.
			Parameters = par;
			Calculate(cache);
		}
    }
}
