namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_HOLIDAYS. This request
    /// asks the server for information about upcoming holidays.
    /// </summary>
    internal class GetHolidaysRqst : BaseClientSynchRqst {

        /// <summary>
        /// Header-only message; the constructor passes the same length, 17, as a literal.
        /// </summary>
        private const int GET_HOLIDAYS_RQST_LEN = full_network_header_len;


        /// <summary>
        /// Wraps an existing buffer.
        /// </summary>
        internal GetHolidaysRqst(byte[] msg) : base(msg) { }

        internal GetHolidaysRqst(int mySeqNum) :

            // 17 is message length
            // 6 is message type
            // 0 is QData
            base(17, MT_GET_HLDY_RQST, 0, mySeqNum)
        {}


        /// <summary>
        /// Callers wait for a holiday reply.
        /// </summary>
        internal override bool ResponseExpected { get { return true; } }


        public override string ToString() {
			return "GetHolidaysRqst [" + base.ToString() + "]";
        }
    }
}
