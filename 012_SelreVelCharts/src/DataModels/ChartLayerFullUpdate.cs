/*
 * Extends the layer model with time-scale settings: alignment, auto-scale, bar index, bar pitch
 * and reference time, the same five values TimeScaleData holds. Disposal is inherited, so Dispose
 * only clears the base lists.
 */
using SelreVel.Charts.Models;
using System;
using System.Windows.Media;

namespace SelreVel.Charts.DataModels
{
    public class ChartLayerFullUpdate:ChartLayerData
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

        public Double RefTime
        {
            get;
            set;
        }
        #endregion
    }
}
