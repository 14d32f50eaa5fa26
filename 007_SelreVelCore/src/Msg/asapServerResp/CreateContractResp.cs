/*
 * Reads the instrument number that a create-contract response carries at offset 17, or returns
 * BAD_INUM (-1) when either return code reports a failure. ToString prints it in hex, so a failed
 * response shows 0xffffffff.
 */
using SelreVel.Core.Util;
using System;

namespace SelreVel.Core.Msg.asapServerResp
{
    internal class CreateContractResp : BaseServerSynchResp
    {
        internal const int INUM_OFFSET = 17;

        internal CreateContractResp(byte[] msg) : base(msg) { }

        internal int Inum
        {
            get
            {
                if (!wasSuccessful())
                    return BAD_INUM;

                return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
            }
        }
        
        public override String ToString()
        {
            return base.ToString() + " CreateContractResp: Inum: 0x" + Convert.ToString(Inum, 16);
        }
    }
}
