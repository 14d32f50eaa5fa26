/*
 * Builds a 35-byte request carrying one tick for an instrument: its server inum, a price, a
 * two-byte bate code, a time and a tick volume, each packed at a fixed offset in Bytes. The
 * constructor fills every field, taking the inum from the instrument's ServerInum, NoNum for the
 * time and 1 for the volume.
 */
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	/// Sends a tick for an instrument to the server.
	/// </summary>
	internal class PutTickRqst : BaseClientSynchRqst
	{
		/// <summary>
		/// Layout after the header: inum at 17–20, price at 21–24, bate at 25–26, time at 27–30 and
		/// volume at 31–34.
		/// </summary>
		internal const int INUM_OFFSET = 17;
		internal const int PRICE_OFFSET = 21;
		internal const int BATE_OFFSET = 25;
		internal const int TIME_OFFSET = 27;
		internal const int TKVOL_OFFSET = 31;
		internal const int PUT_TICK_LEN = 35;
		internal const int DEFAULT_TKVOL = 1;

		private IInstrument inst;

		public PutTickRqst(
			IInstrument inst,
			int price,
			AspenBate bate
		) : base(PUT_TICK_LEN, 35)
		{
			this.inst = inst;

			Inum = inst.InstData.ServerInum;
			Price = price;
			Bate = (int)bate.MyBateCode;
			Time = InstEnums.NoNum;
			TkVol = DEFAULT_TKVOL;
		}

		internal IInstrument Inst {
			get { return inst; }
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
			// Values are cast to uint before packing, so a negative int keeps its bit pattern in
			// the 4 bytes.
			set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value); }
		}

		internal int Price {
			get { return BytePacker.unpack4ByteNum(Bytes, PRICE_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, PRICE_OFFSET, (uint)value); }
		}

		internal int Bate {
			get { return BytePacker.unpack2ByteNum(Bytes, BATE_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, BATE_OFFSET, (uint)value); }
		}

		internal int Time {
			get { return BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, TIME_OFFSET, (uint)value); }
		}

		internal int TkVol {
			get { return BytePacker.unpack4ByteNum(Bytes, TKVOL_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, TKVOL_OFFSET, (uint)value); }
		}

		public override string ToString()
		{
			return "PutTickRqst:" + inst.ToString() + ", Inum:" + Inum + ", Price:" + Price + ", Bate:" + Bate + ", Time:" + Time + ", TkVol:" + TkVol;
		}
	}
}
