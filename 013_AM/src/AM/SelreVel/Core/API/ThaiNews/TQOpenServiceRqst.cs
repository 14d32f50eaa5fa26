/*
 * Wraps a received open-service request or builds one from a user name. The buffer is sized as one
 * leading byte, the name's length and one length-prefix byte, and the name is packed at offset 1.
 */
namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQOpenServiceRqst : TQNewsMessageBase
    {
        public TQOpenServiceRqst(byte[] data) : base(data)
        {
        }

        public TQOpenServiceRqst(string userName)
            : base(TQNewsMsgType.TQ_OPEN_SERVICE_REQUEST, 1 + userName.Length + 1)
        {
            int skipByte;
            packVarLengthString(userName, 1, out skipByte);
        }

        public override int getMessageType()
        {
           return TQNewsMsgType.TQ_OPEN_SERVICE_REQUEST;
        }
    }
}
