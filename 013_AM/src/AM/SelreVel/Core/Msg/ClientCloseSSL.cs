/*
 * Builds an 8-byte client close frame: the 6-byte header with the client frame type and close
 * subtype, then two more bytes.
 */
namespace AM.SelreVel.Core.Msg
{
    class ClientCloseSSL : BaseSSL
    {
        internal ClientCloseSSL()
            : base(SSL_HDR_LEN + 2)
        {
            SSLType = MSG_TYPE_ASYNC_REQ;
            SubType = SSL_CLOSE_SESSION;
        }

        public override string ToString()
        {
            return "ClientCloseSSL [" + base.ToString() + "]";
        }
    }
}
