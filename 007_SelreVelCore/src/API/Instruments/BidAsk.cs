/*
 * Records one bid or ask quote as a delta, size, time-of-day value and best flag, with value
 * equality and a shared Empty instance built from InstrumentData.NoNum. The setters are internal,
 * so code outside the assembly can change an existing instance only through CopyFrom.
 */
using System;
using System.Reflection;

using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.API.Instruments {
    public class BidAsk {
        public static BidAsk Empty = new BidAsk(InstrumentData.NoNum, 0, 1440, false);

        public BidAsk(int delta, long size, int tod, bool best) {
            Delta = delta;
            Size = size;
            TOD = tod;
            Best = best;
        }

        /// <summary>
        /// Builds a new instance from another, while CopyFrom overwrites the fields of an existing
        /// one.
        /// </summary>
        public BidAsk(BidAsk that) {
            Delta = that.Delta;
            Size = that.Size;
            TOD = that.TOD;
            Best = that.Best;
        }

        public void CopyFrom(BidAsk that) {
            Delta = that.Delta;
            Size = that.Size;
            TOD = that.TOD;
            Best = that.Best;
        }

        public override string ToString() {
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " delta:" + Delta + ", size:" + Size + ", tod:" + TOD + ", best:" + Best;
        }

        public override bool Equals(Object obj) {
            BidAsk that = obj as BidAsk;
            return that != null
                && Delta == that.Delta
                && Size == that.Size
                && Best == that.Best
                && TOD == that.TOD;
        }

        // To keep Resharper from complaining...
        public override int GetHashCode() {
            // Folds the fields in with factor 31 in the order Delta, Size, TOD, Best; unchecked
            // lets the result wrap around.
            unchecked { return ((Delta * 31 + Size.GetHashCode()) * 31 + TOD) * 31 + Best.GetHashCode(); }
        }

        public int Delta { get; internal set; }

        public long Size { get; internal set; }

        public int TOD { get; internal set; }

        public bool Best { get; internal set; }
    }
}
