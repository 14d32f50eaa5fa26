/*
 * Immutable spread leg of five integers (uinum, strike, expire, count, flags), with value equality
 * over all five and a hash consistent with it.
 */
using System;
using System.Reflection;


namespace AM.SelreVel.Core.API.Instruments
{
    public class SpreadLeg
    {
        private int uinum;
        private int strike;
        private int expire;
        private int count;
        private int flags;

        public SpreadLeg(int uinum, int strike, int expire, int count, int flags)
        {
            this.uinum = uinum;
            this.strike = strike;
            this.expire = expire;
            this.count = count;
            this.flags = flags;
        }

        public override String ToString()
        {
            // Reflection yields the declaring type's name, SpreadLeg.
            return MethodInfo.GetCurrentMethod().DeclaringType.Name + " uinum:" + Uinum + ", strike:" + Strike + ", expire:" + Expire + ", count:" + Count + ", flags:" + Flags;
        }

        public override bool Equals(Object obj)
        {
            SpreadLeg leg = obj as SpreadLeg;

            // Null, or an object that is not a SpreadLeg, is never equal.
            return leg != null && Uinum == leg.Uinum && Strike == leg.Strike && Expire == leg.Expire && Count == leg.Count && Flags == leg.Flags;
        }

        /// <summary>
        /// Value hash over all five fields, consistent with Equals, so equal legs are found as the
        /// same key in hash collections.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Each field is weighted by a different power of 31, so moving a value between
                // fields usually changes the hash; uinum 1 with the rest 0 gives 487619088.
                hash = hash * 31 + uinum;
                hash = hash * 31 + strike;
                hash = hash * 31 + expire;
                hash = hash * 31 + count;
                hash = hash * 31 + flags;
                return hash;
            }
        }

        public int Uinum
        {
            get { return uinum; }
        }

        public int Strike
        {
            get { return strike; }
        }

        public int Expire
        {
            get { return expire; }
        }

        public int Count
        {
            get { return count; }
        }

        public int Flags
        {
            get { return flags; }
        }
    }
}
