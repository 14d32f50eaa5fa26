/*
 * Builds the apply-ticks request sequence: an init request followed by ApplyTicksDataRqst chunks.
 * The init request holds the instrument number, the total tick data length and a replace flag that
 * the constructor always sets. Each chunk holds at most 83 ticks and is linked back to the init
 * request. The fields sit at fixed offsets after the 17-byte header.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst {
	internal class ApplyTicksInitRqst : BaseClientSynchRqst {
		private const int INUM_OFFSET = 17;
		private const int INUM_LEN = 4;
		private const int DLENGTH_OFFSET = 21;
		private const int DLENGTH_LEN = 4;
		private const int REPLACE_OFFSET = 25;
		private const int REPLACE_LEN = 2;

		/// <summary>
		/// 25 + 2 = 27 bytes for the whole init request.
		/// </summary>
		private const int RQST_LEN = REPLACE_OFFSET + REPLACE_LEN;

		private const int RQST_INIT_QDATA = 1;

		internal ApplyTicksInitRqst(byte[] msg)
			: base(msg) {
		}

		private ApplyTicksInitRqst(int inum, int dataLen)
			: base(RQST_LEN, Services.APPLY_TICKS, RQST_INIT_QDATA, 1) {
			Inum = inum;
			DataLength = dataLen;
			// Stored as a 2-byte value: 1 for true, 0 for false.
			Replace = true;
		}

		internal static List<BaseClientSynchRqst> GetApplyTicksMessages(int inum, List<BaseBar> ticks) {
			List<BaseClientSynchRqst> arms = new List<BaseClientSynchRqst>();
			// DataLength is 12 bytes per tick, so 200 ticks give 2400.
			arms.Add(new ApplyTicksInitRqst(inum, CalcLen(ticks)));
			// 200 ticks give chunks of 83, 83 and 34, and ApplyTicksDataRqst flags the 34-tick
			// chunk as last. An empty list gives only the init request.
			for (int i = 0; i < ticks.Count; i += ApplyTicksDataRqst.MAX_TICK_COUNT) {
				int tickLen = Math.Min(ticks.Count - i, ApplyTicksDataRqst.MAX_TICK_COUNT);
				ApplyTicksDataRqst rd = new ApplyTicksDataRqst(ticks, i, tickLen);
				// arms[0] is always the init request added above.
				rd.InitRqst = (ApplyTicksInitRqst)arms[0];
				arms.Add(rd);
			}
			return arms;
		}

		private static int CalcLen(List<BaseBar> ticks) {
			return ticks.Count * ApplyTicksDataRqst.TICK_LEN;
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value); }
		}

		private int DataLength {
			get { return BytePacker.unpack4ByteNum(Bytes, DLENGTH_OFFSET); }
			set { BytePacker.pack4ByteNum(Bytes, DLENGTH_OFFSET, (uint)value); }
		}

		private bool Replace {
			get { return BytePacker.unpack2ByteNum(Bytes, REPLACE_OFFSET) == 1; }
			set { BytePacker.pack2ByteNum(Bytes, REPLACE_OFFSET, value == true ? (uint)1 : (uint)0); }
		}

		public override string ToString() {
			return base.ToString() + ", Inum:" + Inum + ", DataLen:" + DataLength + ", Replace?:" + Replace;
		}

		internal override bool ResponseExpected {
			get { return true; }
		}
	}
}
