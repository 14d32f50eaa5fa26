/*
 * Builds an open-service request: the type byte, then the user name with its length prefix; the
 * buffer size counts a one-byte prefix, which packVarLength writes for lengths under 128.
 */
namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQOpenServiceRqst.
    /// </summary>
    public sealed class TQOpenServiceRqst : TQNewsMessageBase {
        public TQOpenServiceRqst(byte[] data) : base(data) {
        }

        public TQOpenServiceRqst(string userName) : base(MSG_OPENSERVICE_REQUEST, 1 + userName.Length + 1) {
            int length;
            packVarLengthString(userName, MSG_DATA_OFFSET, out length);
        }

        public override int getMessageType() {
            return MSG_OPENSERVICE_REQUEST;
        }
    }
}
