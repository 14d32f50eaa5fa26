/*
 * Plain holder for a moving-average setting: average type, period and price series, each at its
 * enum or numeric zero until set.
 */
using SelreVel.Studies;

namespace SelreVel.Charts.DataModels
{
    public class MavParms
    {
        public MovingAverageType AverageType
        {
            get;
            set;
        }

        public int Period
        {
            get;
            set;
        }

        public DataSeries Price
        {
            get;
            set;
        }
    }
}
