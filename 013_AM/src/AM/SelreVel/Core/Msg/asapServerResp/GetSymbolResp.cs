using
    System;
using
    System.Text;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    //
    //  Standard Return Code
    //
    //  byte        System Return Code
    //  byte        Service Return Code
    //
    //  Service Return Code = 0 means successful return, non-zero is an error
    //
    //  GetSymbolResp:
    //  followed by...
    //  4 byte unsigned parameter
    //  
    internal class GetSymbolResp : BaseServerSynchResp
    {
        /// <summary>
        /// A fixed absolute offset, not one relative to ASAP_ASSIGNED_LEN; 17 is also the length of
        /// the error replies built by the factory.
        /// </summary>
        internal const int INUM_OFFSET = 17;

        internal GetSymbolResp(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// Gives -1 on failure without reading the bytes, so a short error reply is never read past
        /// its end.
        /// </summary>
        internal int Inum => !wasSuccessful() ? -1 : BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);

        //----------------------------------------------------------------

        public override string ToString()
        {
            return base.ToString() + " GetSymbolResp: Inum: 0x" + Convert.ToString(Inum, 16);
        }
    }
}
