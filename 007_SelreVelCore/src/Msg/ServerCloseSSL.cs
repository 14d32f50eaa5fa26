using System.Text;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    /// <summary>
    /// ServerCloseSSL msg.
    /// </summary>
    internal class ServerCloseSSL : BaseSSL {

        /// <summary>
        /// Build fixed reply.
        /// </summary>
        internal ServerCloseSSL() : base(8) {
            SSLType = VSPConstants.ASAPC_CONFIRM_SSL_SESSION;
            SubType = 6;
        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("ServerCloseSSL [");
            buf.Append(base.ToString() + "]");
            return buf.ToString();
        }
    }
}
