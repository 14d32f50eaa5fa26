/*
 * Plain holder for a single period value, 0 until set.
 */
using SelreVel.Studies;

namespace SelreVel.Charts.DataModels
{
    public class PeriodParms
    {
        public int Period
        {
            get;
            set;
        }
    }
}
