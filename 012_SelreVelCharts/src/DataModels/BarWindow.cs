/*
 * Copies a BarWindowState into a plain model. It converts the reference bar time to a double with
 * ToTimestamp and keeps the bar counts before and after that bar.
 */
using SelreVel.Core.API.TSC;
using SelreVel.Utilities;

namespace SelreVel.Charts.DataModels
{
    public class BarWindow
    {
        #region Constructors

        public BarWindow(BarWindowState bw)
        {
            // Values are taken once here, so the model does not follow later changes to bw.
            RefTime = bw.RefBarTime.ToTimestamp();
            BarsBack = bw.BarsBack;
            BarsForward = bw.BarsForward;
        }

        #endregion

        #region Properties

        public double RefTime
        {
            get;
            set;
        }

        public int BarsBack
        {
            get;
            set;
        }

        public int BarsForward
        {
            get;
            set;
        }

        #endregion
    }
}
