using SelreVel.Core.API.Main;
using SelreVel.Core.Util;


namespace SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// DSMgr Originated Message asapClientRqst/asapServerRqst
    ///
    /// MsgID = 14
    /// </summary>
    internal class StopUpdatesRqst : BaseClientSynchRqst
	{
		// This message is formatted so that it can be used for a single inum
		// or for a collection of inums (ex conVarue pairs).

		internal const int COUNT_OFFSET = CommMsgBody.START_OFFSET;			// 17 (+ 0) zero
		internal const int COUNT_LEN    = 2;

		// messages always follow and always 4 bytes.

		internal const int INUMS_OFFSET = COUNT_OFFSET + COUNT_LEN;			// 19 (+ 2) zero
		internal const int INUM_LEN = 4;

        /// <summary>
        /// Layout: a 2-byte count at 17, then one 4-byte inum per entry. Three inums give 19 + 12 =
        /// 31 bytes.
        /// </summary>
        internal StopUpdatesRqst(int[] inums) : base(INUMS_OFFSET + inums.Length * INUM_LEN, 14)
		{
			// The count is written first so that the Inums getter reads the same number of entries
			// that were packed.
			Count = inums.Length;
			Inums = inums;

			// specialized for now until I move beyond a single inum
			// These two bytes specify the message type.

			Bytes[8] = 1;
			// Header byte 8 and the 2-byte field at offset 11 are fixed at 1 and 3 for this
			// message type.
			BytePacker.pack2ByteNum(Bytes, 11, 3);
		}

		internal int Count {
			get { return BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, COUNT_OFFSET, (uint)value); }
		}

		internal int[] Inums {
			get {
				// The count comes from the buffer, not from an array length. A zero count returns
				// an empty array.
				int count = Count;
				int[] inums = new int[count];
				for (int i = 0; i < count; ++i)
					inums[i] = BytePacker.unpack4ByteNum(Bytes, INUMS_OFFSET + i * INUM_LEN);
				return inums;
			}

			set {
				for (int i = 0; i < value.Length; ++i)
					BytePacker.pack4ByteNum(Bytes, INUMS_OFFSET + i * INUM_LEN, (uint)value[i]);
			}
		}

		public override string ToString()
		{
			// Only the first inum is shown. This reads index 0, so an empty inum array throws
			// here.
			return "StopUpdatesRqst Count: " + Count + " Inum: " + Inums[0];
		}
    }
}
