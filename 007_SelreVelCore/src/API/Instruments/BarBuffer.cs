/*
 * Holds one price bar as mutable integer low, open, high and close values plus a tick count and a
 * time, with value equality over the exposed properties. Ticks is read through a mask, so equality
 * and hashing see only its low 31 bits, while TicksRaw still returns the value as stored.
 */
using System;
using System.Reflection;

namespace SelreVel.Core.API.Instruments {
    public class BarBuffer {

        private int low;
        private int open;
        private int high;
        private int close;
        private long ticks;
        private int time;

        public BarBuffer(int low, int open, int high, int close, long ticks, int time) {
            this.low = low;
            this.open = open;
            this.high = high;
            this.close = close;
            this.ticks = ticks;
            this.time = time;
        }

        /// <summary>
        /// Overwrites all six fields in place, so one instance can be reused for successive bars;
        /// the arguments follow the constructor's order.
        /// </summary>
        public void setBar(int low, int open, int high, int close, long ticks, int time) {
            this.low = low;
            this.open = open;
            this.high = high;
            this.close = close; this.ticks = ticks;
            this.time = time;
        }

        public override string ToString() {
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " low:" + Low + ", open:" + Open + ", high:" + High + ", close:" + Close + ", ticks:" + Ticks + ", time:" + Time;
        }

        /// <summary>
        /// Compares through the properties, so the Ticks mask applies: two buffers whose stored
        /// ticks differ only above bit 30 compare equal.
        /// </summary>
        public override bool Equals(Object obj) {
            BarBuffer that = obj as BarBuffer;
            return that != null
                && this.Low == that.Low
                && this.Open == that.Open
                && this.High == that.High
                && this.Close == that.Close
                && this.Ticks == that.Ticks
                && this.Time == that.Time;
        }

        // To keep Resharper from complaining...
        public override int GetHashCode() {
            // unchecked lets the multiply-add chain wrap on overflow instead of throwing when
            // overflow checking is on.
            unchecked {
                int hash = 17;
                hash = hash * 31 + Low;
                hash = hash * 31 + Open;
                hash = hash * 31 + High;
                hash = hash * 31 + Close;
                hash = hash * 31 + Ticks.GetHashCode();
                hash = hash * 31 + Time;
                return hash;
            }
        }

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

        public long TicksRaw {
            get { return ticks; }
        }

        public long Ticks {
            // Keeps only the low 31 bits, so a stored 0x100000005 reads as 5; the setter stores
            // the full value unmasked.
            get { return (ticks & 0x000000007fffffff); }
            set { ticks = value; }
        }

        public int Time {
            get { return time; }
            set { time = value; }
        }
    }
}
