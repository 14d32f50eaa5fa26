/*
 * Builds and reads the session open request: the SSL header with sub type 1, followed by a
 * four-byte ID.
 */
using System.Text;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    /// <summary>
    /// ClientOpenSSL msg.
    /// </summary>
    internal class ClientOpenSSL : BaseSSL {

        /// <summary>
        /// These are static, not const, so they initialize in textual order; ID_OFFSET must stay
        /// above SSL_OPEN_MSG_LEN, or the length would be computed with an ID offset of 0.
        /// </summary>
        internal static int ID_OFFSET = SSL_HDR_LEN;
        internal const int ID_LEN = BytePacker.FOUR_BYTE_LEN;
        internal static int SSL_OPEN_MSG_LEN = ID_OFFSET + ID_LEN;

        internal virtual	int ID {
            // 4 bytes 
            get {
                return BytePacker.unpack4ByteNum(Bytes, ID_OFFSET);
            }
            set {
                BytePacker.pack4ByteNum(Bytes, ID_OFFSET, (uint)value);
            }
        }

        /// <summary>
        /// Follow pattern.
        /// </summary>
        internal ClientOpenSSL(byte[] msg) : base(msg) {
                    
        }

        /// <summary>
        /// Build request ssl msg.
        /// </summary>
        internal ClientOpenSSL(int ID) : base(SSL_OPEN_MSG_LEN) {
            // The base constructor has already written the length field, so only the type, sub
            // type and ID remain to be set.
            SSLType = VSPConstants.ASAPC_OPEN_SSL_SESSION;
            SubType = 1;
            this.ID = ID;
        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("ClientOpenSSL [");
            buf.Append("ID: " + ID + ", ");
            buf.Append(base.ToString() + "]");
            return buf.ToString();
        }
    }
}
