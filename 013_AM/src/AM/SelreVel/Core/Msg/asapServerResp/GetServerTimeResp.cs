/*
 * Reads a server time reply that holds a 4-byte minute count and a 2-byte second count, and
 * combines the two into a DateTime through AspenDate.
 */
using
    System;
using
    System.Text;
using
    AM.SelreVel.Core.API.TimeServices;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class GetServerTimeResp : BaseServerSynchResp
    {
        private const int MINUTES_OFFSET = RTN_LEN;

        private const int MINUTES_LEN = 4;

        private const int SECONDS_OFFSET = RTN_LEN + 4;

        private const int SECONDS_LEN = 2;

        private const int MSG_LEN = RTN_LEN + 4 + 2;

        internal GetServerTimeResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------

        private int Minutes => BytePacker.unpack4ByteNum(Bytes, MINUTES_OFFSET);

        private int Seconds => BytePacker.unpack2ByteNum(Bytes, SECONDS_OFFSET);

        /// <summary>
        /// Minutes and seconds are both passed to AspenDate, so a reply of 10 minutes and 30
        /// seconds yields the base moment plus 10:30.
        /// </summary>
        internal DateTime Time => AspenDate.minsSince1900Factory(Minutes, Seconds);

        public override string ToString()
        {
            var ret = new StringBuilder("ServerInfoResp [");
            // Payload fields are printed only for successful replies.
            if (wasSuccessful())
            {
                ret.Append("Minutes: " + Minutes + ", ");
                ret.Append("Seconds: " + Seconds + ", ");
                ret.Append("Time: " + Time);
            }

            ret.Append(base.ToString() + "]");

            return ret.ToString();
        }
    }
}
