/*
 * Builds the request sequence for the apply-bars service. The sequence is one init request
 * followed by data requests. The init request carries the instrument number, the total data length
 * and the bar width at fixed offsets after the 17-byte header, and these are read and written in
 * Bytes in place. Each data request carries up to 35 packed bars and points back to the init
 * request through InitRqst.
 */
using System.Collections.Generic;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst {
	internal class ApplyBarsInitRqst : BaseClientSynchRqst {
		private const int INUM_OFFSET = 17;
		private const int INUM_LEN = 4;
		private const int DLENGTH_OFFSET = 21;
		private const int DLENGTH_LEN = 4;
		private const int BW_OFFSET = 25;
		private const int BW_LEN = 2;

		/// <summary>
		/// 25 + 2 = 27 bytes, which is the whole init request.
		/// </summary>
		private const int RQST_LEN = BW_OFFSET + BW_LEN;

		private const int RQST_INIT_QDATA = 1;

		internal ApplyBarsInitRqst(byte[] msg)
			: base(msg) {
		}

		/// <summary>
		/// Sets QData 1 and sequence number 1. Because ResponseExpected is true, CheckSetTimer arms
		/// a timeout for this request.
		/// </summary>
		private ApplyBarsInitRqst(int inum, int dataLen, int bar_width)
			: base(RQST_LEN, Services.APPLY_BARS, RQST_INIT_QDATA, 1) {
			Inum = inum;
			DataLength = dataLen;
			BarWidth = bar_width;
		}

		internal static ICollection<BaseClientSynchRqst> GetApplyBarsMessages(int inum, List<ApplyBarsDataRqst.PackedBar> packedBars, int bar_width) {
			ICollection<BaseClientSynchRqst> arms = new List<BaseClientSynchRqst>();
			// DataLength counts 28 bytes per bar, so 80 bars give 2240. The init request is added
			// first, so it comes before every data request in the returned collection.
			ApplyBarsInitRqst ri = new ApplyBarsInitRqst(inum, CalcLen(packedBars), bar_width);
			arms.Add(ri);
			const int BARS_PER_RQST = 35;
			// Bars go out in chunks of 35: 80 bars yield data requests for indexes 0–34, 35–69 and
			// 70–79. An empty list yields only the init request, with DataLength 0.
			for (int i = 0; i < packedBars.Count; i += BARS_PER_RQST) {
				int barLen = packedBars.Count - i;
				if (barLen > BARS_PER_RQST) {
					barLen = BARS_PER_RQST;
				}
				ApplyBarsDataRqst rd = new ApplyBarsDataRqst(packedBars, i, barLen);
				rd.InitRqst = ri;
				arms.Add(rd);
			}
			return arms;
		}

		internal static ICollection<BaseClientSynchRqst> GetApplyBarsMessagesSingle(int inum, ApplyBarsDataRqst.PackedBar packedBar, int bar_width) {
			List<BaseClientSynchRqst> arms = new List<BaseClientSynchRqst>();
			// 28 matches the size of one bar in CalcLen.
			ApplyBarsInitRqst ri = new ApplyBarsInitRqst(inum, 28, bar_width);
			arms.Add(ri);
			ApplyBarsDataRqst rd = new ApplyBarsDataRqst(packedBar);
			rd.InitRqst = ri;
			arms.Add(rd);
			return arms;
		}

		private static int CalcLen(List<ApplyBarsDataRqst.PackedBar> packedBars) {
			return packedBars.Count * 28;
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value); }
		}

		private int DataLength {
			get { return BytePacker.unpack4ByteNum(Bytes, DLENGTH_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, DLENGTH_OFFSET, (uint)value); }
		}

		private int BarWidth {
			get { return BytePacker.unpack2ByteNum(Bytes, BW_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, BW_OFFSET, (uint)value); }
		}

		public override string ToString() {
			return base.ToString() + ", Inum:" + Inum + ", DataLen:" + DataLength + ", BarWidth:" + BarWidth;
		}

		internal override bool ResponseExpected {
			get { return true; }
		}
	}
}
