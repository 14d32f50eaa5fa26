namespace SelreVel.Core.Msg.asapClientRqst {


	/// <summary>
	/// This class represents an asap client request: GET_SERVER_INFO_RQST. This request
	/// asks the server for the appropriate connection information for this connection.
	/// </summary>
	internal class GetServerInfoRqst : BaseClientSynchRqst {
		/// <summary>
		/// Wraps an existing buffer.
		/// </summary>
		internal GetServerInfoRqst(byte[] msg) : base(msg) {}
		
		/// <summary>
		/// Header-only request for this connection's settings.
		/// </summary>
		internal GetServerInfoRqst(int mySeqNum) :
		
			// 17 is message length
			// 3 is message type
			// 0 is QData
			base(17, MT_GET_SERVER_INFO_RQST, 0, mySeqNum)
		{}


		/// <summary>
		/// Allowed before validation, because the connection details are needed to set up the
		/// session.
		/// </summary>
		internal override bool sendIfNotValidated() { return true; } 

		public override string ToString() {
			return "GetServerInfoRqst [" + base.ToString() + "]";
		}
    }
}
