/*
 * Reads a received close-service response on demand: the two-byte client ID follows the type byte
 * at offset 1, and the error code is the single byte at offset 3.
 */
using SelreVel.Core.Util;
namespace SelreVel.Core.API.ThaiNews {
    public sealed class TQCloseServiceResp : TQNewsMessageBase {
        private const int ERROR_OFFSET = 3;

        public TQCloseServiceResp(byte[] data) : base(data) {
        }

        public int ClientID {
            get {
                return BytePacker.unpack2ByteNum(data, MSG_DATA_OFFSET);
            }
        }

        public int ErrorCode {
            get {
                return data[ERROR_OFFSET];
            }
        }

        public override int getMessageType() {
            return MSG_CLOSESERVICE_RESPONSE;
        }
    }
}
