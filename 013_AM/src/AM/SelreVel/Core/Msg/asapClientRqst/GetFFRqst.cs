/*
 * Builds a 23-byte request with three 2-byte numeric fields: page at 17, search mode at 19 and
 * related page at 21. The two page types are not fields of their own but single bits in the byte
 * at SubclassByte1Offset. The constructor stores the SearchVal of the given BTSearchType, not the
 * object itself.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst {
	using AM.SelreVel.Core.Msg;
	using AM.SelreVel.Core.Util;
	using AM.SelreVel.Core.API.Util;

	/// <summary>
	/// To create a request to be sent over the SendSyncChannel use<br />
	/// GetFFRqst(...)
	/// </summary>
	internal class GetFFRqst: BaseFFRqst {
		private const int PAGE_OFFSET				= 17;
		private const int PAGE_LEN					= 2;
		private const int MODE_OFFSET				= 19;
		private const int MODE_LEN					= 2;
		private const int REL_PAGE_OFFSET			= 21;
		private const int REL_PAGE_LEN				= 2;
		private const int PAGE_TYPE_MASK				= 0x01;
		private const int REL_PAGE_TYPE_MASK			= 0x02;
		/// <summary>
		/// 23 is REL_PAGE_OFFSET 21 plus REL_PAGE_LEN 2.
		/// </summary>
		private const int MSG_LEN					= 23;

		internal GetFFRqst(int page, int pageType, BTSearchType btMode,
			int relPage, int relPageType)
			: base(MSG_LEN, (byte)ClientServerMessageType.ASPENCORE_GET_FF_RQST) {
			this.Page = page;
			this.PageType = pageType;
			this.BTMode = btMode.SearchVal;
			this.RelPage = relPage;
			this.RelPageType = relPageType;
		}
		internal int Page {
			get { return BytePacker.unpack2ByteNum(this.Bytes, GetFFRqst.PAGE_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, GetFFRqst.PAGE_OFFSET, value); }
		}
		internal int PageType {
			// Because the mask is 0x01, the result is already 0 or 1.
			get { return this.Bytes[SubclassByte1Offset] & PAGE_TYPE_MASK; }
			set {
				// Any nonzero value sets the bit. For example, 5 sets it and reads back as 1.
				// Clearing ANDs with the inverted mask, cast to byte inside unchecked because ~ on
				// an int gives a negative value.
				if (value != 0) {
					this.Bytes[SubclassByte1Offset] |= PAGE_TYPE_MASK;
				} else {
					this.Bytes[SubclassByte1Offset] &= unchecked((byte)~(PAGE_TYPE_MASK));
				}
			}
		}
		internal int BTMode {
			get { return BytePacker.unpack2ByteNum(this.Bytes, GetFFRqst.MODE_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, GetFFRqst.MODE_OFFSET, value); }
		}
		internal int RelPage {
			get { return BytePacker.unpack2ByteNum(this.Bytes, GetFFRqst.REL_PAGE_OFFSET); }
			set { BytePacker.pack2ByteNum(this.Bytes, GetFFRqst.REL_PAGE_OFFSET, value); }
		}
		internal int RelPageType {
			// The mask is 0x02, so the bit is folded to 0 or 1 here. Without this the getter would
			// return 2, and TypeChar would misread it.
			get { return (this.Bytes[SubclassByte1Offset] & REL_PAGE_TYPE_MASK) == 0 ? 0 : 1; }
			set {
				if (value != 0) {
					this.Bytes[SubclassByte1Offset] |= REL_PAGE_TYPE_MASK;
				} else {
					this.Bytes[SubclassByte1Offset] &= unchecked((byte)~(REL_PAGE_TYPE_MASK));
				}
			}
		}
		/// <summary>
		/// Gives 'K' only when the type equals IMPLIED_BASE_TYPE and 'T' for every other value.
		/// </summary>
		char TypeChar(int type) { return type == IMPLIED_BASE_TYPE ? 'K' : 'T'; }
		/// Returns string for debugging
		public override string ToString() {
			return  "GetFFRqst page " + this.Page + ", pageType " + this.TypeChar(this.PageType) + ", mode " + this.BTMode + ", relPage " + this.RelPage + ", relPageType " + this.TypeChar(this.RelPageType) + " " + base.ToString();
		}
	}
}
