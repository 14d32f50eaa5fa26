/*
 * Server reply to a session open request, laid out like ClientOpenSSL with a four-byte ID after
 * the SSL header; checkSslOpenMsg checks a received reply against the ID the client sent.
 */
using System.Text;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg {
    internal class ServerOpenSSL : BaseSSL {

        /// <summary>
        /// Static fields initialize in textual order, so ID_OFFSET must stay above
        /// SSL_OPEN_MSG_LEN.
        /// </summary>
        internal static int ID_OFFSET = SSL_HDR_LEN;
        internal const int ID_LEN = BytePacker.FOUR_BYTE_LEN;
        internal static int SSL_OPEN_MSG_LEN = ID_OFFSET + ID_LEN;

        internal virtual int ID {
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
        internal ServerOpenSSL(byte[] msg) : base(msg) {
                    
        }

        /// <summary>
        /// Build response ssl msg.
        /// </summary>
        internal ServerOpenSSL(int id) : base(SSL_OPEN_MSG_LEN) {
            SSLType = VSPConstants.ASAPC_CONFIRM_SSL_SESSION;
            SubType = 2;
            ID = id;
        }

        /// <summary>
        /// Check to see if we get a proper aspenopenssl msg.
        /// Exceptions for anything we get that is wrong.
        /// </summary>
        internal virtual void checkSslOpenMsg(int jaccId) {
            // The length is checked first, so the ID is never read from an array too short to hold
            // it.
            if(Bytes.Length != SSL_OPEN_MSG_LEN) {
                throw new ArgException("Got len: " + Bytes.Length + ", expected len: " + SSL_OPEN_MSG_LEN);
            }
            if(ID != jaccId) {
                throw new ArgException("ID mismatch, got:" + ID + ", expecting:" + jaccId);
            }
			// The checks run in a fixed order and the first failure throws, so a reply with a
			// wrong ID is reported as an ID mismatch even when its type is also wrong.
			if(MsgType != VSPConstants.ASAPC_CONFIRM_SSL_SESSION) {
				throw new ArgException("Unexpected type got:" + MsgType + ", expecting:" + VSPConstants.ASAPC_CONFIRM_SSL_SESSION);
			}
			// Any sub type other than 2, the opened code, is reported as a rejection carrying that
			// code.
			if(SubType != 2) {
				throw new ArgException("SSL Session Reject by server with code:" + SubType);
			}
        }

        /// <summary>
        /// Format msg.
        /// </summary>
        public override string ToString() {
            StringBuilder buf = new StringBuilder("ServerOpenSSL [");
            buf.Append("ID: " + ID + ", ");
            buf.Append(base.ToString() + "]");
            return buf.ToString();
        }
    }
}
