/*
 * Exposes the body of a fundamental data reply: every byte from offset 17 to the end, copied once
 * and cached.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetFundResp
     : BaseServerSynchResp
    {
        const int FUND_DATA_OFFSET = 17;
        const int FUND_DATA_LEN = 1024;

        byte[] cachedDataBytes;

        internal GetFundResp(byte[] msg)
            : base(msg)
        {
        }

        internal byte[] Data
        {
            get
            {
                if (cachedDataBytes == null)
                {
                    // A frame of exactly 17 bytes gives an empty array. Later changes to Bytes do
                    // not reach the cached copy.
                    cachedDataBytes = new byte[Bytes.Length - FUND_DATA_OFFSET];
                    for (int i = 0; i < cachedDataBytes.Length; i++)
                        cachedDataBytes[i] = Bytes[i + FUND_DATA_OFFSET];
                }
                return (cachedDataBytes);
            }
        }

        public override String ToString()
        {
            return "GetFundResp dataLen " + Data.Length + " " + base.ToString();
        }
    }
}
