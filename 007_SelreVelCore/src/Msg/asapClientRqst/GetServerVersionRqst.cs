namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_SERVER_VERSION. This
    /// request asks the server for which version of ASAP the server supports.
    /// </summary>
    internal class GetServerVersionRqst : BaseClientSynchRqst {
        
        /// <summary>
        /// Wraps an existing buffer.
        /// </summary>
        internal GetServerVersionRqst( byte[] msg ) : base(msg) {}


        /// <summary>
        /// Header only; the reply reports which protocol version the server supports.
        /// </summary>
        internal GetServerVersionRqst(int mySeqNum) :

            // 17 is message length
            // 0 is message type
            // 0 is QData
            base(17, MT_GET_SERVER_VERSION_RQST, 0, mySeqNum)
        {}


        /// <summary>
        /// May be sent before the connection is validated.
        /// </summary>
        internal override bool sendIfNotValidated() { return true; }

        public override string ToString() {
			return "GetServerVersionRqst [" + base.ToString() + "]";
        }
    }
}
