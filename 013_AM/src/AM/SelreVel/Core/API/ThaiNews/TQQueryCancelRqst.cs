using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Cancels the searches of one session; the five bytes are the type, a two-byte client ID, the
    /// session byte and one unused byte.
    /// </summary>
    public sealed class TQQueryCancelRqst : TQNewsMessageBase
    {
        /// <summary>
        /// TQNews query cancel request.
        /// </summary>
        /// <param name="data">A byte stream of TQNews query cancel message.</param>
        public TQQueryCancelRqst(byte[] data) : base(data)
        {
        }

        /// <summary>
        /// TQNews query cancel request.
        /// </summary>
        /// <param name="clientID">Client id.</param>
        /// <param name="sessionID">Session id.</param>
        public TQQueryCancelRqst(int clientID, int sessionID)
            : base(TQNewsMsgType.TQ_QUERY_CANCEL_REQUEST, 5)
        {
            BytePacker.pack2ByteNum(data, 1, clientID);
            // Session IDs travel as one byte, so values above 255 are cut to their low 8 bits.
            data[3] = (byte)sessionID;
        }

        public override int getMessageType()
        {
           return TQNewsMsgType.TQ_QUERY_CANCEL_REQUEST;
        }
    }
}
