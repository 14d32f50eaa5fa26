using System.Text;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    /// <summary>
    /// ClientCloseSSL msg.
    /// </summary>
    internal class ClientCloseSSL : BaseSSL {

        /// <summary>
        /// Build fixed reply.
        /// </summary>
        internal ClientCloseSSL() : base(8) {
            SSLType = VSPConstants.ASAPC_OPEN_SSL_SESSION;
            SubType = 6;
        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("ClientCloseSSL [");
            buf.Append(base.ToString() + "]");
            return buf.ToString();
        }
    }
}
