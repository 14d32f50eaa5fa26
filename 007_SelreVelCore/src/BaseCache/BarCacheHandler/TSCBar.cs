using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.API.Price;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
    /// <summary>
    /// The core Bar object is stored in memory, and other Bar types
    /// are converted from this storage.  This bar is defined such that 
    /// if the value of the data is NaN (for double) or Int64.MinValue,
    /// it means the bar has no value associated with the cell.  TSCBars
    /// are typically deep copied to the Clients, meaning that the data
    /// exists twice, once in the server, and once in each client.  This
    /// presents the challenge of how merging across the Server and Client
    /// views works.  If a server merges (updates existing bar because of 
    /// a new tick) we only have to inform any Clients that are currently 
    /// watching this information.  When the merge occurs, if nothing new
    /// occurred in the bar because of the update (IE a tick that did not
    /// update trades, time, or state) we don't inform the copied Clients
    /// because the information is not out of date and likley to be of no
    /// use at this time.
    /// </summary>
    internal class TSCBar
    {
        /// <summary>
        /// Empty cells are NaN for the prices and long.MinValue for the counts. Merge relies on
        /// these markers to tell an empty cell from a set one.
        /// </summary>
        private double open;
        private double high;
        private double low;
        private double close;
        private long ticksOrVol;
        private long openInt;

        public TSCBar()
        {
            this.open = double.NaN;
            this.high = double.NaN;
            this.low = double.NaN;
            this.close = double.NaN;
            this.ticksOrVol = unchecked(long.MinValue);
            this.openInt = unchecked(long.MinValue);
        }

        public TSCBar(PlainBar bar, AspenScale scale)
        {
            // Each raw price is scaled through AspenPrice before it is stored as a double.
            AspenPrice price = new AspenPrice(bar.Open, scale);
            this.Open = price.DoubleValue;
            price = new AspenPrice(bar.High, scale);
            this.High = price.DoubleValue;
            price = new AspenPrice(bar.Low, scale);
            this.Low = price.DoubleValue;
            price = new AspenPrice(bar.Close, scale);
            this.Close = price.DoubleValue;
            // A count of zero or less is stored as the empty marker, so a bar with no volume reads
            // as empty rather than 0.
            this.ticksOrVol = bar.TicksOrVol > 0 ? bar.TicksOrVol : unchecked(long.MinValue);
            this.openInt = bar.OpenInterest > 0 ? bar.OpenInterest : unchecked(long.MinValue);
        }

        public double Open
        {
            get { return this.open; }
            set { this.open = value; }
        }

        public double High
        {
            get { return this.high; }
            set { this.high = value; }
        }

        public double Low
        {
            get { return this.low; }
            set { this.low = value; }
        }

        public double Close
        {
            get { return this.close; }
            set { this.close = value; }
        }

        public long TicksOrVol
        {
            get { return this.ticksOrVol; }
            set { this.ticksOrVol = value; }
        }

        public long OpenInterest
        {
            get { return this.openInt; }
            set { this.openInt = value; }
        }

        public override string ToString()
        {
            return "[" + base.ToString() + "], Op=" + this.open + ", Hi=" + this.high +
                        ", Lo=" + this.low + ", Cl=" + this.close +
                        ", Tk=" + this.ticksOrVol + ", Oi=" + this.openInt;
        }

        /// <summary>
        /// Takes a new bar, and stores its information in the contained bar in a non-loss, 
        /// but new value inserted way, returns weather or not the stored contents
        /// were modified.  Doesn't use locks as there are physical limits
        /// to how the bars can be read by a Client during the update .
        /// <pre>
        /// If we modify (merge) with the following:
        ///      Bar merged alt bar data | unmerged base bar data
        ///      open:  5                | 4.0
        ///      close: 6                | no change
        ///      high:  11               | 10.0
        ///      low:   NaN              | 1.0
        /// We have:
        ///      open:  4
        ///      close: 6
        ///      high:  11
        ///      low:   1
        /// 
        /// And we would return true (modified)
        /// </pre>
        /// </summary>
        /// <param name="bar">An instance of the plain bar to store</param>
        /// <returns>True if the internal data changed.</returns>
        public bool Merge(TSCBar bar)
        {
            bool changed = false;
            // Open and close are only filled when empty; once set they are kept. changed becomes
            // true whenever the stored value was empty, even if the incoming value is NaN as well.
            if (double.IsNaN(this.open))
            {
                this.open = bar.open; changed = true;
            }

            if (double.IsNaN(this.close))
            {
                this.close = bar.close; changed = true;
            }

            // High takes the incoming value when the stored one is empty or lower, and an incoming
            // NaN never replaces a set high. Example: stored 10, incoming 11 gives 11; incoming 9
            // leaves 10.
            if (double.IsNaN(this.high) || (!double.IsNaN(bar.high) && this.high < bar.high))
            {
                this.high = bar.high; changed = true;
            }

            // Low mirrors high. Example: stored 1, incoming 0.5 gives 0.5; incoming NaN leaves 1.
            if (double.IsNaN(this.low) || (!double.IsNaN(bar.low) && this.low > bar.low))
            {
                this.low = bar.low; changed = true;
            }

            if (bar.ticksOrVol > 0)
            {
                // The empty marker is long.MinValue, so it is reset to 0 before adding. Adding 5
                // to the marker directly would leave a huge negative number instead of 5. Example:
                // empty, then 5, gives 5; a further 3 gives 8.
                if (this.ticksOrVol < 0)
                {
                    this.ticksOrVol = 0;
                }

                this.ticksOrVol += bar.ticksOrVol; 
                changed = true;
            }

            if (bar.openInt > 0)
            {
                // Open interest is replaced, not summed: the last positive value wins.
                this.openInt = bar.openInt;
                changed = true;
            }
            return changed;
        }
    }
}
