using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Main;
using System;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	/// Track tick sends an instrument to the server to validate it.
	/// 
	/// The server returns Cachable instrument with at least an inum.
	/// </summary>
	internal class PutContractRqst : BaseClientSynchRqst
	{
		/// <summary>
		/// The raw contract bytes follow the 17-byte header directly. The message length therefore
		/// grows with LegacyInstrumentSize.
		/// </summary>
		internal const int CON_OFFSET = 17;
		private Instrument inst;

		internal PutContractRqst(
			Instrument inst,
			InstrumentData instData
		) : base(CON_OFFSET + inst.InstData.LegacyInstrumentSize, 12)
		{
			this.inst = inst;
			// The buffer is sized from inst.InstData, but the bytes come from instData. Both must
			// report the same LegacyInstrumentSize.
			Array.Copy(
				instData.LegacyContractRawBytes, 0,
				Bytes, CON_OFFSET, instData.LegacyInstrumentSize);
		}

		internal Instrument Inst {
			get { return inst; }
			set { this.inst = value; }
		}

		public override String ToString()
		{
			return "PutContractRqst:" + inst.ToString();
		}

	}
}
