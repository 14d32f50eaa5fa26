namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.Util;

	/// <summary>
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetContractRqst(...)
	/// </summary>
	internal class GetContractRqst: BaseClientSynchRqst {

		internal const int INUM_OFFSET					= 17;
		internal const int INUM_LEN						= 4;
		internal const int GET_CONTRACT_RQST_LENGTH		= 21;
		int instId;
		// The unique request identifier related to this client request. 
		public string requestID;
		public bool IsSendResponseToClient = false;

		internal GetContractRqst(int inum, bool rtUpdateOriginal,
			bool rtUpdateFlex, int instId,
			bool isSendResponseToClient, string rqstID)
			: base(GET_CONTRACT_RQST_LENGTH, (byte) ClientServerMessageType.GET_CONTRACT, (byte)((rtUpdateOriginal ? QDATA_ORIG_RT_MASK : NO_DATA_BYTE) | (rtUpdateFlex ? QDATA_FLEX_RT_MASK : NO_DATA_BYTE)), 0) {
			this.Inum = inum;
			this.instId = instId;
			this.IsSendResponseToClient = isSendResponseToClient;
			// Instance id and request id stay local and are not packed into the message.
			this.requestID = rqstID;
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(this.Bytes, INUM_OFFSET); }
			set { BytePacker.pack4ByteNum(this.Bytes, INUM_OFFSET, (uint)value); }
		}
		internal int InstId { get { return this.instId; } }
		/// <summary>
		/// The unique request identifier related to this client request.
		/// </summary>
		internal String RequestID { get { return this.requestID; } }

		internal bool IsOriginalRT {
			get { return (QData & QDATA_ORIG_RT_MASK) != NO_DATA_BYTE; }
		}

		internal bool IsFlexRT {
			get { return (QData & QDATA_FLEX_RT_MASK) != NO_DATA_BYTE; }
		}

		/// Returns string for debugging
		public override string ToString() {
			return "GetContractRqst Inum:" + Inum + ", OrigRT:" + IsOriginalRT + ", FlexRT:" + IsFlexRT;
		}
	}
}
