namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetServerTimeZoneTextRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetServerTimeZoneTextRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetServerTimeZoneTextRqst(mySeqNum) 
	/// </summary>
	internal class GetServerTimeZoneTextRqst: BaseClientSynchRqst {
		
		internal GetServerTimeZoneTextRqst(byte[] msg)
			: base(msg) { }

		internal GetServerTimeZoneTextRqst(int mySeqNum)
			: base(GET_SERVER_TIME_ZONE_TEXT_RQST_LEN, (byte) ClientServerMessageType.GET_SERVER_TIME_ZONE_TEXT, NO_DATA_BYTE, mySeqNum) {
		}

		/// This rqstType is not validated in the Validator so this function is overriden to return true
		internal override bool sendIfNotValidated() {
			return true;
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetServerTimeZoneTextRqst [" + base.ToString() + "]";
		}
	}
}
