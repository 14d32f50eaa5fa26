/*
 * Holds one bar of data: open, high, low and close prices as ints, a ticks-or-volume count and an
 * open interest as longs, and eight doubles for buy, sell, auction and total volume and value. The
 * constructor marks every field as unset, using Int32.MinValue for prices, Int64.MinValue for the
 * longs and NaN for the doubles. Callers must test for these markers before using a value.
 * AddAdjustmentFactory returns a shifted copy and leaves the unset markers intact.
 */
using System;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TSC;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// Bar data structure, managed by Bar Cache. 
    /// </summary>
    internal class PlainBar : BaseBar
    {

        /// <summary>
        /// Equals the number of data fields declared below: four prices, two longs and eight
        /// doubles. It does not count the time held by BaseBar.
        /// </summary>
        internal static int NUM_FIELDS = 14;

        private int open;                       // Open Price
        private int high;                       // High Price
        private int low;                        // Low Price
        private int close;                      // Close Price

        /// <summary>
        /// Whether this holds a tick count or a volume depends on the cache type, not on the bar
        /// itself.
        /// </summary>
        private long ticksOrVol;                // Ticks or Volume, depending on the cache type
        private long openInt;                   // Open Interest 
        
        private double buyVol;                  // Actual buy volume, or double.NaN
        private double sellVol;                 // Actual sell volume, or double.NaN
        private double atoVol;                 // Actual AtoAuction volume, or double.NaN
        private double totVol;                 // Actual Total volume, or double.NaN
        
        private double buyVal;                  // Actual buy value, or double.NaN
        private double sellVal;                 // Actual sell value, or double.NaN
        private double atoVal;                 // Actual AtoAuction value, or double.NaN
        private double totVal;                 // Actual Total value, or double.NaN
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time"></param>
        internal PlainBar(DateTime time) : base(time)
        {

            // Int32.MinValue marks a price that was never set. AddAdjustmentFactory checks for it,
            // so the marker is never shifted into a real-looking price.
            open = Int32.MinValue;
            high = Int32.MinValue;
            low = Int32.MinValue;
            close = Int32.MinValue;

            ticksOrVol = Int64.MinValue;
            openInt = Int64.MinValue;

            // NaN means the figure was not supplied. Any arithmetic on a NaN field yields NaN, so
            // test it with double.IsNaN before use.
            buyVol = Double.NaN;
            sellVol = Double.NaN;
            atoVol = Double.NaN;
            totVol = Double.NaN;

            buyVal = Double.NaN;
            sellVal = Double.NaN;
            atoVal = Double.NaN;
            totVal = Double.NaN;
        }

        // Direct access
        internal Int32 Open
        {
            get { return open; }
            set { open = value; }
        }

        internal Int32 High
        {
            get { return high; }
            set { high = value; }
        }

        internal Int32 Low
        {
            get { return low; }
            set { low = value; }
        }

        internal Int32 Close
        {
            get { return close; }
            set { close = value; }
        }

        internal Int64 TicksOrVol
        {
            get { return ticksOrVol; }
            set { ticksOrVol = value; }
        }

        internal Int64 OpenInterest
        {
            get { return openInt; }
            set { openInt = value; }
        }

        internal double ActualBuyVolume
        {
            get { return buyVol; }
            set { buyVol = value; }
        }

        internal double ActualSellVolume
        {
            get { return sellVol; }
            set { sellVol = value; }
        }

        internal double ActualAtoVolume
        {
            get { return atoVol; }
            set { atoVol = value; }
        }

        internal double ActualTotVolume
        {
            get { return totVol; }
            set { totVol = value; }
        }

        internal double ActualBuyValue
        {
            get { return buyVal; }
            set { buyVal = value; }
        }

        internal double ActualSellValue
        {
            get { return sellVal; }
            set { sellVal = value; }
        }

        internal double ActualAtoValue
        {
            get { return atoVal; }
            set { atoVal = value; }
        }

        internal double ActualTotValue
        {
            get { return totVal; }
            set { totVal = value; }
        }

        /// <summary>
        /// Builds a new bar and leaves this one unchanged. Only set prices are shifted, so with
        /// open 1000 and adjustment -25 the copy has open 975, while an unset high stays
        /// Int32.MinValue. Volumes, values and open interest are copied as they are.
        /// </summary>
        internal override BaseBar AddAdjustmentFactory(int adjustment)
        {
            PlainBar clone = new PlainBar(this.Time);
            clone.open = this.open == Int32.MinValue ? Int32.MinValue : this.open + adjustment;
            clone.high = this.high == Int32.MinValue ? Int32.MinValue : this.high + adjustment;
            clone.low = this.low == Int32.MinValue ? Int32.MinValue : this.low + adjustment;
            clone.close = this.close == Int32.MinValue ? Int32.MinValue : this.close + adjustment;
            clone.ticksOrVol = ticksOrVol;
            clone.openInt = openInt;
            clone.buyVol = buyVol;
            clone.sellVol = sellVol;
            clone.atoVol = atoVol;
            clone.totVol = totVol;
            clone.buyVal = buyVal;
            clone.sellVal = sellVal;
            clone.atoVal = atoVal;
            clone.totVal = totVal;
            return clone;
        }

        //
        // Useful
        //
        public override string ToString()
        {
            // Shows only prices, ticks-or-volume and open interest, not the eight volume and value
            // doubles.
            return "[" + base.ToString() + "], Op=" + open +
                ", Hi=" + high + ", Lo=" + low + ", Cl=" + close +
                ", Tk=" + ticksOrVol + ", Oi=" + openInt;
        }
    }
}
