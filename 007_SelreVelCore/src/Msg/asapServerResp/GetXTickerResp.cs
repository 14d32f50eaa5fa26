/*
 * Reads the 2-byte ticker id at offset 17 of the response and adds no state of its own.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
	internal class GetXTickerResp : BaseServerSynchResp
	{
		private const int ID_OFFSET = 17;
		private const int ID_LEN = 2;

		internal GetXTickerResp(byte[] msg) : base(msg) { }

        internal int XTickerID
		{
			get
			{
				return BytePacker.unpack2ByteNum(Bytes, ID_OFFSET);
			}
		}
	}
}
