namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetServerVersionRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetServerVersionRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetServerVersionRqst(mySeqNum) 
	/// </summary>
	internal class GetServerVersionRqst: BaseClientSynchRqst {
		
		internal GetServerVersionRqst(byte[] msg)
			: base(msg) { }

		internal GetServerVersionRqst(int mySeqNum)
			: base(GET_SERVER_VERSION_RQST_LEN, (byte) ClientServerMessageType.GET_SERVER_VERSION, NO_DATA_BYTE, mySeqNum) {
		}

		/// These messages are not validated in the Validator so this function is overriden to return true
		internal override bool sendIfNotValidated() {
			return true;
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetServerVersionRqst [" + base.ToString() + "]";
		}
	}
}
