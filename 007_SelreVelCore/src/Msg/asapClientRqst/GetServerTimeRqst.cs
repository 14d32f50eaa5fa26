namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_SERVER_TIME. This request
    /// asks the server for the current time.
    /// </summary>
    internal class GetServerTimeRqst : BaseClientSynchRqst {
        
        /// <summary>
        /// Wraps an existing buffer.
        /// </summary>
        internal GetServerTimeRqst(byte[] msg) : base(msg) {}
    

        /// <summary>
        /// Header only; the server time comes back in the reply.
        /// </summary>
        internal GetServerTimeRqst(int mySeqNum) :

            // 17 is message length
            // 4 is message type
            // 0 is QData
            base(17, MT_GET_SERVER_TIME_RQST, 0, mySeqNum)
        {}


        /// <summary>
        /// May be sent before the connection is validated.
        /// </summary>
        internal override bool sendIfNotValidated() { return true; }

        public override string ToString() {
			return "GetServerTimeRqst [" + base.ToString() + "]";
        }
    }
}
