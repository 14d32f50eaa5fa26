/*
 * Builds a GET_CONTRACT request. The 4-byte inum follows the network header, and the two real-time
 * flags are folded into the header's QData at construction and read back by IsOriginalRT and
 * IsFlexRT. The instId value stays in a field and is never written into the message bytes.
 */
using SelreVel.Core.Util;



namespace SelreVel.Core.Msg.asapClientRqst {
    
    internal class GetContractRqst : BaseClientSynchRqst {

        internal const int INUM_OFFSET = full_network_header_len;
        internal const int INUM_LEN = 4;
        internal const int GET_CONTRACT_RQST_LENGTH = full_network_header_len + INUM_LEN;

        private int instId;

        /// <summary>
        /// QData is the OR of the two flag constants, so passing both true sets both bits and
        /// passing both false leaves QData at 0.
        /// </summary>
        internal GetContractRqst(int inum, bool rtUpdateOriginal, bool rtUpdateFlex, int instId) : base( GET_CONTRACT_RQST_LENGTH, MT_GET_CONTRACT_RQST, ( byte )( ( rtUpdateOriginal ? Q_GET_CONTRACT_RQST_ORIG_RT : 0 ) | ( rtUpdateFlex ? Q_GET_CONTRACT_RQST_FLEX_RT : 0 ) ), 0 ) {

            Inum = inum;
            this.instId = instId;
        }

        internal int   Inum {
            get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
            set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value); }
        }

        internal int   InstId {
            get { return instId; }
        }

        internal bool  IsOriginalRT {
            get { return ( ( QData & Q_GET_CONTRACT_RQST_ORIG_RT ) != 0 ); }
        }

        internal bool  IsFlexRT {
            get { return ( ( QData & Q_GET_CONTRACT_RQST_FLEX_RT ) != 0 ); }
        }

        internal override bool ResponseExpected { get { return true; } }

        public override string ToString() {
            return "GetContractRqst " + 
                "Inum:" + Inum.ToString() + ", OrigRT:" + IsOriginalRT.ToString() + 
                ", FlexRT:" + IsFlexRT.ToString();
        }
    }
}
