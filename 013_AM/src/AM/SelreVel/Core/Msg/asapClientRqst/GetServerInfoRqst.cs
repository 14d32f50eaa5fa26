namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetServerInfoRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetServerInfoRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetServerInfoRqst(mySeqNum) 
	/// </summary>
	internal class GetServerInfoRqst: BaseClientSynchRqst {
		
		internal GetServerInfoRqst(byte[] msg)
			: base(msg) { }

		internal GetServerInfoRqst(int mySeqNum)
			: base(GET_SERVER_INFO_RQST_LEN, (byte) ClientServerMessageType.GET_SERVER_INFO, NO_DATA_BYTE, mySeqNum) {
		}

		/// These messages are not validated in the Validator so this function is overriden to return true
		internal override bool sendIfNotValidated() {
			return true;
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetServerInfoRqst [" + base.ToString() + "]";
		}
	}
}
