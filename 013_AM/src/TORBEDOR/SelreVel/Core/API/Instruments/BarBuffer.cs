/*
 * Holds one price bar as six integers (low, open, high, close, tick count and time) with
 * read/write properties, and gives it value semantics: two bars are equal when all six properties
 * match, and the hash mixes the same six values. Because every property has a setter, changing a
 * bar that already sits in a hash-keyed collection changes its hash and can leave it unreachable
 * there.
 */
namespace TORBEDOR.SelreVel.Core.API.Instruments {
    public class BarBuffer {
        public BarBuffer(int low, int open, int high, int close, int ticks, int time) {
            this.low = low;
            this.open = open;
            this.high = high;
            this.close = close;
            this.ticks = ticks;
            this.time = time;
        }
        private int low;
        private int open;
        private int high;
        private int close;
        private int ticks;
        private int time;

        public override string ToString() {
            // The name comes from the method's declaring type, so it reads "BarBuffer" even for an
            // instance of a derived class that does not override this method.
            return System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name 
                + " low:" + Low.ToString()
                + ", open:" + Open.ToString()
                + ", high:" + High.ToString()
                + ", close:" + Close.ToString()
                + ", ticks:" + Ticks.ToString()
                +", time:" + Time.ToString();
        }
        public override bool Equals(object obj) {
            BarBuffer other = obj as BarBuffer;
            // The null test also rejects any argument that is not a BarBuffer, since the as cast
            // yields null for it.
            return other != null && Low == other.Low
                && Open == other.Open
                && High == other.High
                && Close == other.Close
                && Ticks == other.Ticks
                && Time == other.Time;
        }
        /// <summary>
        /// The hash comes from the compared fields.
        /// </summary>
        public override int GetHashCode() {
            // Each step multiplies the running value by 31 and adds the next property, and
            // unchecked lets the product wrap instead of throwing; for example, all six fields set
            // to 1 give 1, 32, 993, 30784, 954305 and finally 29583456.
            unchecked { return ((((Low * 31 + Open) * 31 + High) * 31 + Close) * 31 + Ticks) * 31 + Time; }
        }

        #region Accessor functions
        public int Low {
            get { return low; }
            set { low = value; }
        }
        public int Open {
            get { return open; }
            set { open = value; }
        }
        public int High {
            get { return high; }
            set { high = value; }
        }
        public int Close {
            get { return close; }
            set { close = value; }
        }
        public int Ticks {
            get { return ticks; }
            set { ticks = value; }
        }
        public int Time {
            get { return time; }
            set { time = value; }
        } 
        #endregion
    }
}
