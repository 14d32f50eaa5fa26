/*
 * Builds or wraps a query cancel request: five bytes holding the type, the two-byte client ID at
 * offset 1 and the session ID's low byte at offset 3; byte 4 stays zero.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQQueryCancelRqst.
    /// </summary>
    public sealed class TQQueryCancelRqst : TQNewsMessageBase {
        public TQQueryCancelRqst(byte[] data) : base(data) {
        }

        public TQQueryCancelRqst(int clientID, int sessionID) : base(MSG_QUERY_CANCEL, 1 + 4) {
            BytePacker.pack2ByteNum(data, MSG_DATA_OFFSET, clientID);
            data[MSG_DATA_OFFSET + 2] = (byte)sessionID;
        }

        public override int getMessageType() {
            return MSG_QUERY_CANCEL;
        }
    }
}
