/*
 * Packs a run of time-and-sales ticks into one apply-ticks data request, using 12 bytes per tick
 * after the 17-byte header. The request whose chunk reaches the end of the list is marked as the
 * last one.
 */
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst {
	internal class ApplyTicksDataRqst : BaseClientSynchRqst {
		private const int DATA_OFFSET = 17;
		private const int RQST_DATA_QDATA = 0;
		private const int RQST_DATA_QDATA_LAST = 3;

		internal const int TICK_LEN = 4 + 4 + 2 + 2;		//// MsgTVS_t: 4 byte TValue, 4 byte TValue, 2 byte TLongValue, and 2 byte TBate
		internal const int MAX_TICK_COUNT = 83;

		private ApplyTicksInitRqst initRqst;

		internal ApplyTicksDataRqst(byte[] msg)
			: base(msg) {
		}

		internal ApplyTicksInitRqst InitRqst {
			get { return initRqst; }
			set { initRqst = value; }
		}

		/// <summary>
		/// The length is 17 + count × 12, so a full chunk of 83 ticks is 1013 bytes. Each list
		/// element must be a TimeAndSalesTick, or the cast throws InvalidCastException.
		/// </summary>
		internal ApplyTicksDataRqst(List<BaseBar> ticks, int startIndex, int count)
			: base(DATA_OFFSET + count * TICK_LEN, Services.APPLY_TICKS, RQST_DATA_QDATA, 1) {
				for (int i = 0; i < count; i++) {
					int offSetIndex = startIndex + i;
					packTick(i, (TimeAndSalesTick)ticks[offSetIndex]);
				}
				// QData becomes 3 only for the chunk that ends at the end of the list; earlier
				// chunks keep 0.
				if (startIndex + count >= ticks.Count) {
					QData = RQST_DATA_QDATA_LAST;
				}
		}

		private void packTick(int index, TimeAndSalesTick tick) {
			// Tick i starts at 17 + i × 12, with price at +0, minutes since 1900 at +4, size at +8
			// and bate at +10.
			int offset = DATA_OFFSET + index * TICK_LEN;
			BytePacker.pack4ByteNum(Bytes, offset, (uint)tick.Price);
			BytePacker.pack4ByteNum(Bytes, offset + 4, (uint)AspenDate.getMinsSince1900(tick.Time));
			BytePacker.packLong2Short(Bytes, offset + 8, (uint)tick.Size);
			BytePacker.pack2ByteNum(Bytes, offset + 10, tick.Bate.PackedBate);
		}
	}
}
