using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
	/// <summary>
	/// Returning the symbol in the correct format.
	/// This sees its specific information, the rest is cast back to super's.
	/// </summary>
	internal class GetSymbolResp : BaseServerSynchResp
	{
		internal const int INUM_OFFSET = 17;
		
		internal GetSymbolResp(byte[] msg) : base(msg)
		{
		}
        internal int Inum
        {
            get
            {
                // A failed reply returns -1 instead of reading bytes that may not be there, so -1
                // cannot be told apart from an inum with all bits set.
                if (!wasSuccessful())
                    return -1;
                return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
            }
        }

        public override string ToString()
        {
            // Inum is printed in hex; the -1 failure value prints as ffffffff.
            return base.ToString() +
                " GetSymbolResp: Inum: 0x" + Convert.ToString(Inum, 16);
        }
    }
}
