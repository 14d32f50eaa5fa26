namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetServerTimeRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetServerTimeRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetServerTimeRqst(mySeqNum) 
	/// </summary>
	internal class GetServerTimeRqst: BaseClientSynchRqst {
		
		internal GetServerTimeRqst(byte[] msg) : base(msg) { }

		internal GetServerTimeRqst(int mySeqNum)
			: base(GET_SERVER_TIME_RQST_LEN, (byte) ClientServerMessageType.GET_SERVER_TIME, NO_DATA_BYTE, mySeqNum) {
		}

		/// This rqstType is not validated in the Validator so this function is overriden to return true
		internal override bool sendIfNotValidated() {
			return true;
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetServerTimeRqst [" + base.ToString() + "]";
		}
	}
}
