/*
 * Describes a stock split as two float ratios and a date, all immutable once built; the date is
 * made from a ushort through AspenDate.daysSince1900Factory. Instances are equal when all three
 * values match. They sort by ratio1 descending, then ratio2 descending, then date ascending.
 */
using System;
using System.Reflection;

using SelreVel.Core.API.TimeServices;

namespace SelreVel.Core.API.Instruments {
    public sealed class SplitInfo : IComparable {
        private readonly float ratio1;
        private readonly float ratio2;
        private readonly DateTime date;

        public SplitInfo(float ratio1, float ratio2, ushort date) {
            this.ratio1 = ratio1;
            this.ratio2 = ratio2;
            this.date = AspenDate.daysSince1900Factory(date);
        }

        public override string ToString() {
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " ratio1:" + Ratio1 + ", ratio2:" + Ratio2 + ", date:" + Date;
        }

        public override bool Equals(Object obj) {
            SplitInfo that = obj as SplitInfo;
            return that != null
                && Ratio1 == that.Ratio1
                && Ratio2 == that.Ratio2
                && Date == that.Date;
        }

        /// <summary>
        /// Returns -1 for null or a non-SplitInfo. The magnitudes 2 and 3 only show which field
        /// decided, and only the sign counts under IComparable. Example: this.ratio1 2 against
        /// that.ratio1 3 returns 2, so this instance sorts after.
        /// </summary>
        public int CompareTo(Object o) {
            SplitInfo that = o as SplitInfo;
            if (that == null) {
                return -1;
            }
            if (this.ratio1 > that.ratio1) { return -2; }
            if (this.ratio1 < that.ratio1) { return 2; }
            if (this.ratio2 > that.ratio2) { return -3; }
            if (this.ratio2 < that.ratio2) { return 3; }
            // When both ratios match, DateTime order decides, with the earlier date first.
            return this.date.CompareTo(that.date);
        }

        // To keep Resharper from complaining...
        public override int GetHashCode() {
            unchecked {
                int hash = ratio1.GetHashCode();
                hash = hash * 31 + ratio2.GetHashCode();
                hash = hash * 31 + date.GetHashCode();
                return hash;
            }
        }

        public float Ratio1 {
            get { return ratio1; }
        }

        public float Ratio2 {
            get { return ratio2; }
        }

        public DateTime Date {
            get { return date; }
        }
    }
}
