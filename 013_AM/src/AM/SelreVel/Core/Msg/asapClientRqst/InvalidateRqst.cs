namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;

	/// <summary>
	/// This class can be used to instantiate an InvalidateRqst from a raw message
	/// received over the SyncChannel <br />
	/// InvalidateRqst(msg) <br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// InvalidateRqst(seqNum) 
	/// </summary>
	internal class InvalidateRqst: BaseClientSynchRqst {
		private const byte MY_QDATA			= 0;
		// this request is sent to indicate that this client is not expecting any more messages from server for a specific data request

		internal InvalidateRqst(byte[] msg)
			: base(msg) { }

		internal InvalidateRqst(int seqNum)
			: base(INVALIDATE_RQST_LEN, (byte) ClientServerMessageType.ASPENCORE_INVALIDATE, MY_QDATA, seqNum) {
		}
	}
}
