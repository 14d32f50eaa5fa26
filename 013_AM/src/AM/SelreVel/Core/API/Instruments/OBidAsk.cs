/*
 * Immutable value of delta, size and tod integers, with value equality over all three and a
 * matching hash.
 */
using System;
using System.Reflection;


namespace AM.SelreVel.Core.API.Instruments
{
    public class OBidAsk
    {
        private int delta;
        private int size;
        private int tod;

        public OBidAsk(int delta, int size, int tod)
        {
            this.delta = delta;
            this.size = size;
            this.tod = tod;
        }

        public override String ToString()
        {
            // The name comes from reflection on the declaring type of this method, so it reads
            // OBidAsk.
            return MethodInfo.GetCurrentMethod().DeclaringType.Name + " delta:" + Delta + ", size:" + Size + ", tod:" + TOD;
        }

        public override bool Equals(Object obj)
        {
            OBidAsk bidask = obj as OBidAsk;

            // Null, or any object that is not an OBidAsk, compares unequal.
            return bidask != null && Delta == bidask.Delta && Size == bidask.Size && TOD == bidask.TOD;
        }

        /// <summary>
        /// Equals compares by value and the hash is built from the same fields, so equal instances
        /// hash alike and match as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                // Example: delta 1, size 2, tod 3 gives 528, then 16370, then 507473; unchecked
                // lets large values wrap instead of throwing.
                hash = hash * 31 + delta;
                hash = hash * 31 + size;
                hash = hash * 31 + tod;
                return hash;
            }
        }

        public int Delta
        {
            get { return delta; }
        }

        public int Size
        {
            get { return size; }
        }

        public int TOD
        {
            get { return tod; }
        }
    }
}
