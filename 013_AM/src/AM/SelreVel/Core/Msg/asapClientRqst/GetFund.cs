/*
 * Builds a 29-byte request holding three 4-byte numbers: search mode at 17, watch flag at 21 and
 * inum at 25. The constructor stores SearchVal from the BTSearchType and turns the bool into 1 or
 * 0.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.API.Util;

	using AM.SelreVel.Core.Util;

	/// <summary>
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetFund(...) 
	/// </summary>
	internal class GetFund: BaseClientSynchRqst {
		private const int BTMODE_OFFSET			= 17;
		private const int BTMODE_LEN				= 4;
		private const int FDMODE_OFFSET			= 21;	
		private const int FDMODE_LEN				= 4;	// 0 = existing only, 1 = forever in the future
		private const int INUM_OFFSET			= 25;	
		private const int INUM_LEN				= 4;
		/// <summary>
		/// 29 is INUM_OFFSET 25 plus INUM_LEN 4.
		/// </summary>
		private const int MSG_LEN				= 29;
		internal GetFund(int inum, BTSearchType btMode, bool startWatching)
			: base(MSG_LEN, (byte)ClientServerMessageType.GET_FUND) {
			this.Inum = inum;
			this.BTMode = btMode.SearchVal;
			this.StartWatching = startWatching;
		}

		internal int BTMode {
			get { return BytePacker.unpack4ByteNum(this.Bytes, GetFund.BTMODE_OFFSET); }
			set { BytePacker.pack4ByteNum(this.Bytes, GetFund.BTMODE_OFFSET, value); }
		}

		internal int Inum {
			get { return BytePacker.unpack4ByteNum(this.Bytes, GetFund.INUM_OFFSET); }
			set { BytePacker.pack4ByteNum(this.Bytes, GetFund.INUM_OFFSET, value); }
		}

		internal bool StartWatching {
			// On read, any nonzero value counts as true. On write, only 1 or 0 is stored.
			get { return BytePacker.unpack4ByteNum(this.Bytes, FDMODE_OFFSET) != 0; }
			set { BytePacker.pack4ByteNum(this.Bytes, FDMODE_OFFSET, value ? 1 : 0);}
		}

		/// Returns string for debugging
		public override string ToString() {
			return "GetFund inum " + this.Inum + ", mode " + this.BTMode + ", startWatching " + this.StartWatching + " " + base.ToString();
		}
	}
}
