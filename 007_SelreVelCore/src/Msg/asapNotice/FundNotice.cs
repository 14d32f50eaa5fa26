/*
 * Exposes a fund notice's body, meaning every byte after the 17-byte header. The copy is made once
 * on first access and the same array is returned afterwards.
 */
using System;
namespace SelreVel.Core.Msg.asapNotice
{

    internal class FundNotice : BaseServerNotice
    {
        internal const int DATA_OFFSET = 17;
        byte[] cachedBytes = null;

        internal FundNotice(byte[] msg) : base(msg) {}

        internal byte[] DataBytes
        {
            get
            {
                if (cachedBytes == null)
                {
                    // The message must have at least 17 bytes; exactly 17 gives an empty array.
                    int dataLen = Bytes.Length - DATA_OFFSET;
                    cachedBytes = new byte[dataLen];
                    for (int inx = 0; inx < dataLen; inx++)
                        cachedBytes[inx] = Bytes[inx + DATA_OFFSET];
                }
                return cachedBytes;
            }
        }

        public override String ToString()
        {
            return "FundNotice dataLen " + DataBytes.Length + "]";
        }
    }
}
