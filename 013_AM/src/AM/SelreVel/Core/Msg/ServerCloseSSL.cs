/*
 * Builds the 8-byte server close frame, the same as ClientCloseSSL but with the server frame type.
 */
namespace AM.SelreVel.Core.Msg
{
    class ServerCloseSSL : BaseSSL
    {
        internal ServerCloseSSL()
            : base(SSL_HDR_LEN + 2)
        {
            SSLType = MSG_TYPE_ASYNC_RESP;
            SubType = SSL_CLOSE_SESSION;
        }

        public override string ToString()
        {
            return "ServerCloseSSL [" + base.ToString() + "]";
        }
    }
}
