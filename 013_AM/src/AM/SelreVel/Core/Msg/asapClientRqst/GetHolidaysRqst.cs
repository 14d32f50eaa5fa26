namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetHolidaysRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetHolidaysRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetHolidaysRqst(mySeqNum) 
	/// </summary>
	internal class GetHolidaysRqst: BaseClientSynchRqst {
		const int GET_HOLIDAYS_RQST_LEN			= 17;
		
		internal GetHolidaysRqst(byte[] msg)
			: base(msg) { }

		internal GetHolidaysRqst(int mySeqNum)
			: base(GET_HOLIDAYS_RQST_LEN, (byte) ClientServerMessageType.GET_HOLIDAYS, NO_DATA_BYTE, mySeqNum) {
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetHolidaysRqst [" + base.ToString() + "]";
		}
	}
}
