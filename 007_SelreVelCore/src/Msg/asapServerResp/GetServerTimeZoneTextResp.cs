using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// only gets signaled when all data given to us
    /// signal bit is tme zonetext check to make sure all the data pieces made it
    /// </summary>
    internal class GetServerTimeZoneTextResp : BaseServerSynchResp
    {
        private const int SIZE_OFFSET = 17;
        private const int SIZE_LEN = 2;
        private const int TEXT_OFFSET = 19;

        internal GetServerTimeZoneTextResp(byte[] msg)
            : base(msg)
        {
        }

        internal bool IsLast
        {
            get
            {
                // Set on the last piece of the text, which marks that all pieces have arrived.
                return SignalBit;
            }
        }

        internal int Size
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);
            }
        }

        internal String Text
        {
            get
            {
                // The text is read up to its terminator; Size is not used to limit it.
                return BytePacker.unpackString(Bytes, TEXT_OFFSET);
            }
        }

        public override string ToString()
        {
            return "GetServerTimeZoneTextResp [" + Size+", (" + Text+") " + base.ToString() + "]";
        }
    }
}
