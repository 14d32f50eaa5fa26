using System;
using System.Text;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Wrapper around the returned message from a GT server command.
    /// </summary>
    internal class GetServerTimeResp : BaseServerSynchResp
    {
        private const int MINUTES_OFFSET = 17;
        private const int MINUTES_LEN = 4;
        private const int SECONDS_OFFSET = 21;
        private const int SECONDS_LEN = 2;

        /// <summary>
        /// Expected reply length: 17 header bytes + minutes (4) + seconds (2) = 23.
        /// </summary>
        private const int MSG_LEN = 23;

        /// <summary>
        /// Constructed by Network Manager when a message comes in.
        /// </summary>
        /// <param name="msg">from server</param>
        internal GetServerTimeResp(byte[] msg)
            : base(msg)
        {
        }

        private int Minutes
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, MINUTES_OFFSET);
            }
        }

        private int Seconds
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, SECONDS_OFFSET);
            }
        }

        internal DateTime Time
        {
            get
            {
                // The combined time is the minutes from 1900 plus the separate seconds field.
                return AspenDate.minsSince1900Factory(Minutes, Seconds);
            }
        }

        /// <summary>
        /// Summarize the contents of this response object in a String
        /// </summary>
        public override string ToString()
        {
            // The label says ServerInfoResp even though this is the time reply.
            StringBuilder buf = new StringBuilder("ServerInfoResp [");

            if (wasSuccessful())
            {
                buf.Append("Minutes: " + Minutes + ", ");
                buf.Append("Seconds: " + Seconds + ", ");
                buf.Append("Time: " + Time);
            }

            buf.Append(base.ToString() + "]");

            return buf.ToString();
        }
    }
}
