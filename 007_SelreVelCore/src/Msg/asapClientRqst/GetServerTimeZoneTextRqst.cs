namespace SelreVel.Core.Msg.asapClientRqst {
    
    /// <summary>
    /// This class represents an asap client request: GET_SERVER_TIME_ZONE. This
    /// request asks the server for information about their time zone.  Only useful
    /// for Spectrum feeds where their date is a Eastern Standard Time but their
    /// intradaily data is in client's native date.
    /// </summary>
    internal class GetServerTimeZoneTextRqst : BaseClientSynchRqst {
        

        /// <summary>
        /// Constructor
        /// </summary>
        internal GetServerTimeZoneTextRqst(byte[] msg) : base(msg) {}


        /// <summary>
        /// Constructor
        /// </summary>
        internal GetServerTimeZoneTextRqst(int mySeqNum) :

            // 17 is message length
            // 5 is message type
            // 0 is QData
            base(17, MT_GET_SERVR_TIME_ZONE_RQST, 0, mySeqNum)
        {}


        /// <summary>
        /// May be sent before the connection is validated.
        /// </summary>
        internal override bool sendIfNotValidated() { return true; }

        public override string ToString() {
			return "GetServerTimeZoneTextRqst [" + base.ToString() + "]";
        }
    }
}
