/*
 * Builds or wraps a close-service request: a four-byte buffer with the type byte and then the
 * two-byte client ID at offset 1; the last byte stays zero.
 */
using SelreVel.Core.Util;
namespace SelreVel.Core.API.ThaiNews {
    public sealed class TQCloseServiceRqst : TQNewsMessageBase {
        public TQCloseServiceRqst(byte[] data) : base(data) {
        }

        public TQCloseServiceRqst(int clientID) : base(MSG_CLOSESERVICE_REQUEST, 1 + 2 + 1) {
            BytePacker.pack2ByteNum(data, MSG_DATA_OFFSET, clientID);
        }

        public override int getMessageType() {
            return MSG_CLOSESERVICE_REQUEST;
        }
    }
}
