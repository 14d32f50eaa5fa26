/*
 * Panel model extended with a price-axis model and a height. These are null and 0 until assigned,
 * and disposal is inherited unchanged.
 */
using SelreVel.Charts.Models;

namespace SelreVel.Charts.DataModels
{
    public class ChartPanelFullUpdate: ChartPanelData
    {
        #region Properties
        
        public PriceAxisDataModel PriceAxis
        {
            get;
            set;
        }

        public double Height
        {
            get;
            set;
        }

        #endregion
    }
}
