/*
 * Lays out a request as the TQExt header, a two-byte request ID at offset 6 and the payload from
 * offset 8. The payload getters are overridden to skip the ID. GetRespHashCode derives the key
 * under which the matching response is expected.
 */
using System;
using System.Text;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.TQExtResp;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.TQExtRqst {
    internal abstract class BaseTQExtRqst : TQExtMsg {
        internal const int TQEXTRQST_ID_OFFSET = BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN + BytePacker.TWO_BYTE_LEN;
        internal const int TQEXTRQST_ID_LEN = BytePacker.TWO_BYTE_LEN;
        internal const int TQEXTRQST_PAYLOAD_OFFSET = TQEXTRQST_ID_OFFSET + TQEXTRQST_ID_LEN;

        /// <summary>
        /// Two spaces are prepended to reserve the two ID bytes, since each space encodes as one
        /// UTF-8 byte; RequestID then overwrites them.
        /// </summary>
        internal BaseTQExtRqst(ushort service, ushort reqId, string payload) : base((ushort)VSPConstants.TQEXTRQST_MSG_TYPE, service, "  " + payload) {
            RequestID = reqId;
        }

        internal BaseTQExtRqst(byte[] data) : base(data) {
        }

        internal ushort RequestID {
            get {
                return (ushort)BytePacker.unpack2ByteNum(this.Bytes, TQEXTRQST_ID_OFFSET);
            }
            set {
                BytePacker.pack2ByteNum(this.Bytes, TQEXTRQST_ID_OFFSET, value);
            }
        }

        internal override string getPayload() {
            return UTF8Encoding.UTF8.GetString(this.Bytes, TQEXTRQST_PAYLOAD_OFFSET, this.Bytes.Length - TQEXTRQST_PAYLOAD_OFFSET);
        }

        internal override byte[] getPayloadBytes() {
            byte[] str = new byte[this.Bytes.Length - TQEXTRQST_PAYLOAD_OFFSET];
            System.Buffer.BlockCopy(this.Bytes, TQEXTRQST_PAYLOAD_OFFSET, str, 0, str.Length);
            return str;
        }

        internal override ArraySegment<byte> getPayloadSegment() {
            return new ArraySegment<byte>(this.Bytes, TQEXTRQST_PAYLOAD_OFFSET, this.Bytes.Length - TQEXTRQST_PAYLOAD_OFFSET);
        }

        internal int GetRespHashCode() {
            int msgType;
            switch (this.ServiceType)
            {
                case SILSymbolRqst.SvcType:
                    msgType = 1;
                    break;
                case TimeSeriesSvcRqst.SvcType:
                    msgType = 44;
                    break;
                case AAAauthorizeRqst.SvcType:
                    msgType = AAAauthorizeResp.SvcType;
                    break;
                case AAAauthenRqst.SvcType:
                    msgType = AAAauthenResp.SvcType;
                    break;
                default:
                    // Services not listed here assume the reply service is the request service
                    // plus one.
                    msgType = this.ServiceType + 1;
                    break;
            }

            // The reply service goes in the high 16 bits and the ID in the low 16: AAAauthenRqst
            // with ID 5 gives (15 << 16) + 5 = 983045.
            return ((msgType << 16) + RequestID);

        }
    }
}
