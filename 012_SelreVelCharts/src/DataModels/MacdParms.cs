/*
 * Plain holder for three MACD period values, Period1 to Period3, each 0 until set.
 */
namespace SelreVel.Charts.DataModels
{
    public class MacdParms
    {
        public int Period1
        {
            get;
            set;
        }

        public int Period2
        {
            get;
            set;
        }

        public int Period3
        {
            get;
            set;
        }
    }
}
