/*
 * Splits the bytes after offset 17 into consecutive null-terminated names, parsing them on the
 * first call and caching the list. For example, "A", "BC" are read at offsets 17 and 19, and the
 * index then reaches 22.
 */
using SelreVel.Core.Util;
using System.Collections.Generic;

namespace SelreVel.Core.Msg.asapServerResp
{
	internal class GetPredefXTickerResp : BaseServerSynchResp
	{
		private const int DATA_OFFSET = 17;

        internal GetPredefXTickerResp(byte[] msg) : base(msg){}

		private ICollection<string> cachedData = null;

		internal ICollection<string> getPredefinedSet()
		{
			if (cachedData == null)
			{
				cachedData = new List<string>();
				int indx = DATA_OFFSET;
				while (indx < this.Bytes.Length)
				{
					string name = BytePacker.unpackString(this.Bytes, indx);
					indx = indx + name.Length + 1;
					cachedData.Add(name);
				}
			}
			return cachedData;
		}
	}
}
