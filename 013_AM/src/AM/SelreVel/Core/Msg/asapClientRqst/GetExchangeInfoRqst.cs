namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetExchangeInfoRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetExchangeInfoRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetExchangeInfoRqst(mySeqNum) 
	/// </summary>
	internal class GetExchangeInfoRqst: BaseClientSynchRqst {
		const int GET_EXCHANGE_INFO_RQST_LEN	= 17;

		internal GetExchangeInfoRqst(byte[] msg)
			: base(msg) { }

		internal GetExchangeInfoRqst(int mySeqNum)
			: base(GET_EXCHANGE_INFO_RQST_LEN, (byte) ClientServerMessageType.GET_EXCHANGE_INFO, NO_DATA_BYTE, mySeqNum) {
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetExchangeInfoRqst [" + base.ToString() + "]";
		}
	}
}
