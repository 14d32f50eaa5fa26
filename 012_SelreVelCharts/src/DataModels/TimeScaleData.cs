/*
 * Holds time-scale settings: WPF AlignmentX alignment, an auto-scale flag, a bar index, the bar
 * pitch and a reference time. ChartLayerFullUpdate carries the same five properties.
 */
using System;
using System.Windows.Media;

namespace SelreVel.Charts.DataModels
{
    public class TimeScaleData
    {
        #region Properties

        public AlignmentX Alignment
        {
            get;
            set;
        }

        public Boolean AutoScale
        {
            get;
            set;
        }

        public int BarIndex
        {
            get;
            set;
        }

        public int BarPitch
        {
            get;
            set;
        }
       
        public double RefTime
        {
            get;
            set;
        }
        #endregion
    }
}
