/*
 * Exposes everything after the 17-byte common header as the payload of a fund reply. It is copied
 * once on first access and then returned as the same cached array, so changes a caller makes to it
 * show in later reads.
 */
namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Factgory additional file request
    /// </summary>
    internal class GetFundResp : BaseServerSynchResp
    {
        private const int FUND_DATA_OFFSET = 17;
        private const int FUND_DATA_LEN = 1024;

        private byte[] cachedDataBytes;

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
                    // A 1041-byte message gives a 1024-byte payload.
                    cachedDataBytes = new byte[Bytes.Length - FUND_DATA_OFFSET];

                    for (int i = 0; i < cachedDataBytes.Length; i++)
                    {
                        cachedDataBytes[i] = Bytes[i + FUND_DATA_OFFSET];
                    }
                }
                return cachedDataBytes;
            }
        }

        public override string ToString()
        {
            return "GetFundResp dataLen " + Data.Length+" " + base.ToString();
        }
    }
}
