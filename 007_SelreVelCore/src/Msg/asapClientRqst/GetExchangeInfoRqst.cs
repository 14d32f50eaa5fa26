namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_EXCHANGE_INFO. This request
    /// asks the server for information about an exchange.
    /// </summary>
    internal class GetExchangeInfoRqst : BaseClientSynchRqst {

        /// <summary>
        /// The message is header only and has no body; the constructors pass 17 directly.
        /// </summary>
        private const int GET_EXCHANGE_INFO_RQST_LEN = full_network_header_len;


        /// <summary>
        /// Wraps a received or prebuilt buffer without setting fields.
        /// </summary>
        internal GetExchangeInfoRqst(byte[] msg) : base(msg) { }

        internal GetExchangeInfoRqst(int mySeqNum) :

            // 17 is message length
            // 7 is message type
            // 0 is QData
            base(17, MT_GET_EXCHANGE_INFO_RQST, 0, mySeqNum)
        {}


        /// <summary>
        /// Callers wait for a reply to this request.
        /// </summary>
        internal override bool ResponseExpected { get { return true; } }

        public override string ToString() {
			return "GetExchangeInfoRqst [" + base.ToString() + "]";
        }
    }
}
