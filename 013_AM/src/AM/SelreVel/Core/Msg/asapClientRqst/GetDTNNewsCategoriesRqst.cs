namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an GetDTNNewsCategoriesRqst from a raw message
	/// received over the SyncChannel <br />
	/// GetDTNNewsCategoriesRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetDTNNewsCategoriesRqst(mySeqNum) 
	/// </summary>
	internal class GetDTNNewsCategoriesRqst: BaseClientSynchRqst {

		internal GetDTNNewsCategoriesRqst(byte[] msg)
			: base(msg) { }

		internal GetDTNNewsCategoriesRqst(int mySeqNum)
			: base(GET_DTN_NEWS_CATEGORIES_RQST_LEN, (byte) ClientServerMessageType.GET_DTN_NEWS_CATEGORIES, NO_DATA_BYTE, mySeqNum) {
		}

		/// These messages are not validated in the Validator so this function is overriden to return true
		internal override bool sendIfNotValidated() {
			return true;
		}

		/// Returns string for debugging
		public override string ToString() {
			return  "GetDTNNewsCategoriesRqst [" + base.ToString() + "]";
		}
	}
}
