/*
 * Flat form of one line segment, written by TrendViewModel.ConvertToTrendData and read back by
 * ConvertToTrendObject. Start and end values sit in two-element arrays, and Dispose lets an owner
 * drop the property bag.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.TrendLines.DataModels
{
    public class TrendLineData : IDisposable
    {
        public TrendLineData() 
        {
            // Index 0 is the start point and index 1 the end point in Price, Time and Ext, and the
            // converters read both slots directly.
            this.Price = new double[2];
            this.Time = new double[2];
            this.Ext = new int[2];
            this.Properties = new Dictionary<string, object>();
        }

        public int Type
        {
            get;
            set;
        }

        public double[] Price
        {
            get;
            set;
        }

        public double[] Time
        {
            get;
            set;
        }

        public int[] Ext
        {
            get;
            set;
        }

        public string Color
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        public string Label
        {
            get;
            set;
        }

        public double Value
        {
            get;
            set;
        }

        public double Opacity
        {
            get;
            set;
        }

        public bool Visible
        {
            get;
            set;
        }

        public bool Baseline
        {
            get;
            set;
        }

        public Dictionary<string, object> Properties
        {
            get;
            set;
        }

        /// <summary>
        /// Clear empties the dictionary object itself, so a segment that was given the same
        /// dictionary by ConvertToTrendData loses its entries too; a repeated call skips the block
        /// once Properties is null.
        /// </summary>
        public void Dispose()
        {
            if (this.Properties != null)
            {
                this.Properties.Clear();
                this.Properties = null;
            }
        }
    }
}
