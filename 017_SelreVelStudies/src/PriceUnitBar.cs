/*
 * A price bar whose high and low are stored as whole box counts instead of prices, next to a
 * direction, open, close and index, while the base bar keeps its time. Prices are recovered by
 * multiplying a box count by a box size the caller supplies. A static helper turns a decimal box
 * size into an integer using a scale's units.
 */
using System;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    public class PriceUnitBar:SelreVel.Core.API.BarCaches.BaseBar 
    {
        /// <summary>
        /// Copy constructor: passes the other bar's time to the base and copies each field declared
        /// here.
        /// </summary>
        internal PriceUnitBar(PriceUnitBar that)
            : base(that.Time)
        {
            highBox = that.highBox; lowBox = that.lowBox;
            dir = that.dir; open = that.open; close = that.close;
            index = that.index;
        }
        internal PriceUnitBar(DateTime dateTime, int highBox, int lowBox, DirectionField.Direction dir
            , int open, int close, int index)
            : base(dateTime)
        {
            this.highBox = highBox; this.lowBox = lowBox; 
            this.dir = dir; this.open = open; this.close = close;
            this.index = index;
        }

        private int highBox;
        internal int HighBox
        {
            get { return highBox; }
            set { highBox = value; }
        }
        private int lowBox;
        internal int LowBox
        {
            get { return lowBox; }
            set { lowBox = value; }
        }
        /// <summary>
        /// Returns the box count times the box size, e.g. highBox 12 with boxSize 5 gives 60. The
        /// bar does not store a box size, so callers must pass the same one the boxes were built
        /// with.
        /// </summary>
        internal int High(int boxSize)
        {
            return highBox * boxSize;
        }
        internal int Low(int boxSize)
        {
            return lowBox * boxSize;
        }
        private DirectionField.Direction dir;
        internal DirectionField.Direction Dir
        {
            get { return dir; }
            set { dir = value; }
        }
        private int open;
        internal int Open
        {
            get { return open; }
            set { open = value; }
        }
        private int close;
        internal int Close
        {
            get { return close; }
            set { close = value; }
        }
        private int index;
        internal int Index
        {
            get { return index; }
            set { index = value; }
        }

        public override string ToString()
        {
            return base.ToString() + ", HiBox:" + highBox + ", LowBox:" + lowBox + ", Dir:" + dir
                + ", Open:" + open + ", Close:" + close;
        }
        /// <summary>
        /// The cast truncates toward zero: boxSize 0.255 with 100 units gives 25.5, which returns
        /// 25. A product outside the int range throws OverflowException.
        /// </summary>
        internal static int ComputeFeedPrice(decimal boxSize, AspenScale scale)
        {
            return (int)(boxSize * scale.Units);
        }

    }
}
