/*
 * Builds a 19-byte release request for one page, with the page number in the 2-byte body and the
 * page type kept as a single bit in header byte 8.
 */
using SelreVel.Core.API.FFPage;
using SelreVel.Core.API.Main;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	/// Used to send release a track from the server.
	/// </summary>
	internal class ReleaseFFRqst : BaseFFRqst
	{
		private const int PAGE_OFFSET = CommMsgBody.START_OFFSET;			// 17 (+ 0) zero
		private const int PAGE_LEN    = 2;

		private const int PAGE_TYPE_MASK = 0x1;

		private const int MSG_LEN = PAGE_OFFSET + PAGE_LEN;  // 19

		internal ReleaseFFRqst(int page, int pageType, FFHandler ffHandler)
		: base(MSG_LEN, 27, ffHandler)
		{
			Page = page;
			PageType = pageType;
		}

		internal int Page {
			get { return BytePacker.unpack2ByteNum(Bytes, PAGE_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, PAGE_OFFSET, value); }
		}

		internal int PageType {
			get { return Bytes[8] & PAGE_TYPE_MASK; }
			set {
				// Any nonzero type sets the bit, so setting 5 reads back as 1 and prints as 'T'.
				// Zero clears only that bit through mask 0xFE and leaves the rest of byte 8
				// unchanged.
				if (value != 0)
					Bytes[8] |= PAGE_TYPE_MASK;
				else
					Bytes[8] &= PAGE_TYPE_MASK ^ 0xff; // turn off low bit
			}
		}

		private char TypeChar(int type)
		{
			if (type != 0)
				return 'T';

			return 'K';
		}

		public override string ToString()
		{
			return "ReleaseFFRqst page " + Page + ", pageType "
				+ TypeChar(PageType) + " " + base.ToString();
		}

	}
}
