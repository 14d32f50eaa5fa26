/*
 * Holds the five integer values of one spread leg and compares and hashes legs by those values.
 * setValues overwrites all five at once, which also changes the hash. A leg held as a key in a
 * hashed collection must therefore not be changed while it is stored.
 */
using System;

namespace SelreVel.Core.API.Instruments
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

        public void setValues(int uinum, int strike, int expire, int count, int flags)
        {
            this.uinum = uinum;
            this.strike = strike;
            this.expire = expire;
            this.count = count;
            this.flags = flags;
        }

        public int Uinum => uinum;

        public int Strike => strike;

        public int Expire => expire;

        public int Count => count;

        public int Flags => flags;

        public override string ToString()
        {
            // The reflected declaring type supplies the class name, SpreadLeg, as the prefix of
            // the string.
            return System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + " uinum:" + Uinum + ", strike:" + Strike +
                 ", expire:" + Expire + ", count:" + Count + ", flags:" + Flags;
        }

        /// <summary>
        /// Equality compares all five fields, and GetHashCode combines the same fields, so equal legs
        /// hash alike in dictionaries and sets.
        /// </summary>
        public override bool Equals(object obj)
        {
            SpreadLeg objSpreadLeg = obj as SpreadLeg;
            return (objSpreadLeg != null)
                && (this.Uinum == objSpreadLeg.Uinum)
                && (this.Strike == objSpreadLeg.Strike)
                && (this.Expire == objSpreadLeg.Expire)
                && (this.Count == objSpreadLeg.Count)
                && (this.Flags == objSpreadLeg.Flags);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-add wrap on overflow instead of throwing. For
            // example, with uinum 1 and the other fields 0: 17*31+1 = 528, then 16368, 507408,
            // 15729648, and the result is 487619088.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + uinum;
                hash = hash * 31 + strike;
                hash = hash * 31 + expire;
                hash = hash * 31 + count;
                hash = hash * 31 + flags;
                return hash;
            }
        }


    }
}
