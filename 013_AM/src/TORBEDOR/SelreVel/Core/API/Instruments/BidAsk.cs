/*
 * Describes one bid or ask entry by an integer delta, size, time-of-day value and a best flag. It
 * is read-only after construction and compares by value, with the hash built from the same four
 * members, so equal entries always hash alike.
 */
namespace TORBEDOR.SelreVel.Core.API.Instruments {
    public class BidAsk {
        private int delta;
        private int size;
        private int tod;
        private bool best;
        public BidAsk(int delta, int size, int tod, bool best) {
            this.delta = delta;
            this.size = size;
            this.tod = tod;
            this.best = best;
        }
        #region Accessor functions
        public int Delta {
            get { return delta; }
        }
        public int Size {
            get { return size; }
        }
        public int TOD {
            get { return tod; }
        }
        public bool Best {
            get { return best; }
        } 
        #endregion

        public override string ToString() {
            return System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name 
                + " delta:" + Delta.ToString()
                + ", size:" + Size.ToString()
                + ", tod:" + TOD.ToString()
                + ", best:" + Best.ToString();
        }
        public override bool Equals(object obj) {
            BidAsk other = obj as BidAsk;
            // The comparison order differs from the hash order, but both cover the same four
            // members, which keeps Equals and GetHashCode consistent.
            return other != null && Delta == other.Delta
                  && Size == other.Size
                  && Best == other.Best
                  && TOD == other.TOD;
        }
        /// <summary>
        /// The hash is derived from the compared fields.
        /// </summary>
        public override int GetHashCode() {
            // Best contributes 1 for true and 0 for false; for example, delta 2, size 3, tod 4 and
            // best true give ((2*31+3)*31+4)*31+1 = 62590.
            unchecked { return ((Delta * 31 + Size) * 31 + TOD) * 31 + Best.GetHashCode(); }
        }
    }
}
