/*
 * Wraps a received close-service response buffer held by TQNewsMessageBase, reading ClientID with
 * BytePacker.unpack2ByteNum at offset 1 and ErrorCode as the single byte at offset 3; its message
 * type is 4.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQCloseServiceResp : TQNewsMessageBase
    {
        private const int ERROR_OFFSET = 3;

        public TQCloseServiceResp( byte[] data ) : base(data)
        {
        }

        public int ClientID
        {
            get
            {
                return BytePacker.unpack2ByteNum(data,1);
            }
        }

        public int ErrorCode
        {
            get
            {
                return data[ERROR_OFFSET];
            }
        }

        public override int getMessageType()
        {
            return 4;
        }
    }
}
