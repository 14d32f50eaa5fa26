/*
 * Builds a create-contract request. The 2-byte instrument type, exchange and scale sit at offsets
 * 17, 19 and 21, a 20-byte symbol field at 23, and the description runs from 43 to the end of the
 * message. The instrument object is kept alongside the request but is not written into Bytes.
 */
using System;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst {
	internal class CreateContractRqst : BaseClientSynchRqst {
		/// <summary>
		/// Carried alongside the request and not packed into Bytes.
		/// </summary>
		private IInstrument inst;

		internal const int TYPE_OFFSET = 17;
		internal const int TYPE_LEN = 2;
		internal const int EXCHANGE_OFFSET = 19;
		internal const int EXCHANGE_LEN = 2;
		internal const int SCALE_OFFSET = 21;
		internal const int SCALE_LEN = 2;
		internal const int SYMBOL_OFFSET = 23;
		internal const int SYMBOL_LEN = 20;
		internal const int DESC_OFFSET = 43;

		/// <summary>
		/// The length is 43 + description length + 1, so a 4-character description gives 48 bytes.
		/// The Description setter fills everything from offset 43 onward, so the message length
		/// must be fixed before it runs.
		/// </summary>
		internal CreateContractRqst(int instrumentType, int exchangeNum, int scale,
								  string symbol, string description, IInstrument inst)
			: base(43 + description.Length + 1 /*ZTerminator*/, Services.CREATE_CONTRACT) {
			this.InstrumentType = instrumentType;
			this.Exchange = exchangeNum;
			this.Scale = scale;
			this.Symbol = symbol;
			this.Description = description;
			this.inst = inst;
		}

		internal int InstrumentType {
			get {
				return BytePacker.unpack2ByteNum(Bytes, TYPE_OFFSET);
			}
			set {
				BytePacker.pack2ByteNum(Bytes, TYPE_OFFSET, value);
			}
		}

		internal int Exchange {
			get {
				return BytePacker.unpack2ByteNum(Bytes, EXCHANGE_OFFSET);
			}
			set {
				BytePacker.pack2ByteNum(Bytes, EXCHANGE_OFFSET, value);
			}
		}

		internal int Scale {
			get {
				return BytePacker.unpack2ByteNum(Bytes, SCALE_OFFSET);
			}
			set {
				BytePacker.pack2ByteNum(Bytes, SCALE_OFFSET, value);
			}
		}

		internal string Symbol {
			get {
				return BytePacker.unpackString(Bytes, SYMBOL_OFFSET);
			}
			set {
				// The last argument is the symbol field length, SYMBOL_LEN (20).
				BytePacker.writeString(Bytes, value, SYMBOL_OFFSET, SYMBOL_LEN);
			}
		}

		internal string Description {
			get {
				return BytePacker.unpackString(Bytes, DESC_OFFSET);
			}
			set {
				// The field length is Bytes.Length − 43, which is description length + 1 under the
				// constructor's sizing.
				BytePacker.writeString(Bytes, value, DESC_OFFSET, Bytes.Length - DESC_OFFSET);
			}
		}

		internal IInstrument Inst {
			get {
				return this.inst;
			}
			set {
				this.inst = value;
			}
		}

		public override string ToString() {
			return "CreateContractRqst Type:" + this.InstrumentType +
				", Exchange:" + this.Exchange +
				", Scale:" + this.Scale +
				", Symbol:" + this.Symbol +
				", Description:" + this.Description;
		}
	}
}
