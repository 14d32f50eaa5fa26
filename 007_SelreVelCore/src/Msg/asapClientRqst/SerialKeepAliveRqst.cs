/*
 * Builds a PING message that carries a 4-byte serial number right after the header. The byte[]
 * constructor wraps a message that was already received.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class SerialKeepAliveRqst : BaseClientSynchRqst
    {
        private const int DATA_OFFSET = HEADER_LEN;
        /// <summary>
        /// The header plus one 4-byte serial number.
        /// </summary>
        private const int MSG_LEN = DATA_OFFSET + 4;

        internal SerialKeepAliveRqst(byte[] msg)
            : base(msg)
        { 
        }
        internal SerialKeepAliveRqst(int serialNo) 
            : base(MSG_LEN, ClientMsgType.PING)
        {
            BytePacker.pack4ByteNum(Bytes, DATA_OFFSET, serialNo); 
        }

    }
}
