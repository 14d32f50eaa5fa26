namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using System;
	using System.Text;
	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.API.Util;

	/// <summary>
	/// This class can be used to instantiate an GetSymbolRqst from a raw message
	/// received over the SyncChannel<br />
	/// GetSymbolRqst(byte[] data)<br />
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetSymbolRqst(...) 
	/// </summary>
	internal class GetSymbolRqst: BaseClientSynchRqst {

		internal const int SYMBOL_OFFSET				= 17;
		int instId;
		// The unique request identifier related to this client request. 
		public string requestID;
		public bool IsSendResponseToClient = false;

		public GetSymbolRqst (byte[] data) : base(data) { }

		internal GetSymbolRqst(String symbol, int instId, bool isSendResponseToClient, string rqstID)
			: base(SYMBOL_OFFSET + symbol.Length + 1, (byte) ClientServerMessageType.GET_SYMBOL) {
			// Quoted or mixed-case symbols keep their case; all others are sent upper case.
			if (!AspenSymbol.IsQuoted(symbol) && !AspenSymbol.IsMixedCase(symbol)) {
				symbol = symbol.ToUpper();
			}
			this.Symbol = symbol;
			this.IsSendResponseToClient = isSendResponseToClient;
			this.instId = instId;
			this.requestID = rqstID;
		}

		internal String Symbol {
			get { return BytePacker.unpackString(this.Bytes, SYMBOL_OFFSET); }
			set {
				// ASCII encoding turns non-ASCII characters into single replacement bytes, which
				// keeps the byte count equal to the string length.
				byte[] byte_array = Encoding.ASCII.GetBytes(value.ToCharArray());
				// Only the symbol bytes are copied; the trailing null comes from the buffer's
				// initial zero.
				Array.Copy(byte_array, 0, this.Bytes, SYMBOL_OFFSET, byte_array.Length);
			}
		}
		internal int InstId { get { return this.instId; } }
		/// <summary>
		/// The unique request identifier related to this client request.
		/// </summary>
		internal String RequestID { get { return this.requestID; } }
		/// Returns string for debugging
		public override string ToString() {
			return "GetSymbolRqst Sym:" + Symbol + ", InstId:" + InstId;
		}
	}
}
