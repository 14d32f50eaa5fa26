/*
 * Reads the 4-byte Inum at offset 17 of a reply to a contract creation request.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class CreateContractResp
        : BaseServerSynchResp
    {
        internal const int INUM_OFFSET = 17;

        internal CreateContractResp(byte[] msg)
            : base(msg)
        {
        }

        internal int Inum
        {
            get
            {
                // A failed reply gives BAD_INUM, -1, without reading the body, so ToString then
                // shows "0xffffffff".
                if (wasSuccessful() == false)
                    return (BAD_INUM);
                else
                    return (BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET));
            }
        }

        public override String ToString()
        {
            return (base.ToString() + " CreateContractResp: Inum: 0x" + System.Convert.ToString(Inum, 16));
        }
    }
}
