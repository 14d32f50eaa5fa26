/*
 * Builds or wraps a close-service request of message type 3; the clientID constructor passes 3 and
 * 4 to the base, then packs clientID at offset 1.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQCloseServiceRqst : TQNewsMessageBase
    {
        public TQCloseServiceRqst( byte[] data ) : base(data)
        {
        }

        public TQCloseServiceRqst
        (
            int     clientID
        )
            : base((byte)3, 4)
        {
            BytePacker.pack2ByteNum(data, 1, clientID);
        }

        public override int getMessageType()
        {
            return 3;
        }
    }
}
