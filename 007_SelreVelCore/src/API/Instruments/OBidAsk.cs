using System;
using System.Reflection;

namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// An instrument bid or ask packet from the server.
    /// This type is private/internal to the framework and not
    /// used by clients.
    /// </summary>
    public class OBidAsk
    {
        #region fields

        /// <summary>
        /// Holds the price as a raw integer; the scale is not known inside this class.
        /// </summary>
        private int delta;
        private int size;
        private int tod;

        #endregion fields

        #region ctors

        /// <summary>
        /// Constructs an OBidAsk to hold a bid/ask packet.
        /// </summary>
        /// <param name="delta">The price</param>
        /// <param name="size">The size</param>
        /// <param name="tod">Time of day</param>
        public OBidAsk(int delta, int size, int tod)
        {
            this.delta = delta;
            this.size = size;
            this.tod = tod;
        }

        #endregion ctors

        #region public methods

        ///<summary>
        /// Description of obda.
        /// </summary>
        /// <returns>Description of obda.</returns>
        public override String ToString()
        {
            // The name comes from the method's declaring type, so a subclass still prints
            // "OBidAsk".
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " delta:" + Delta + ", size:" + Size + ", tod:" + TOD;
        }

        //----------------------------------------------------------------------
        // public methods
        //----------------------------------------------------------------------

        /// <summary>
        /// True if Object o is the same as 'this' instance.
        /// </summary>
        /// <param name="o">Object instance</param>
        /// <returns>Whether 'this' instance is the same as Object o.</returns>
        public override bool Equals(Object o)
        {
            OBidAsk compareObject = o as OBidAsk;
            if (compareObject == null)
                return false;
            // Two packets are equal when their price, size and time of day all match; a subclass
            // instance can equal a base instance.
            return Delta == compareObject.Delta &&
                   Size == compareObject.Size &&
                   TOD == compareObject.TOD;
        }

        /// <summary>
        /// Returns the object's hash code.
        /// </summary>
        public override int GetHashCode()
        {
            // Combines price, size and time of day, so equal packets have equal hash codes.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + Delta;
                hash = hash * 31 + Size;
                hash = hash * 31 + TOD;
                return hash;
            }
        }

        #endregion public methods

        #region public properties

        /// <summary>
        /// The price
        /// </summary>
        public int Delta
        {
            get
            {
                return delta;
            }
        }

        /// <summary>
        /// The size
        /// </summary>
        public int Size
        {
            get
            {
                return size;
            }
        }

        /// <summary>
        /// Time of day
        /// </summary>
        public int TOD
        {
            get
            {
                return tod;
            }
        }

        #endregion public properties
    }
}
