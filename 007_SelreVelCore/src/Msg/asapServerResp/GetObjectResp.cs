/*
 * Reads an object reply holding a 2-byte auto-update flag at offset 17 and a compressed body from
 * offset 19 to the end, which DataBytes inflates with AGCompression.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Interpreted server response
    /// </summary>
    internal class GetObjectResp : BaseServerSynchResp
    {
        private const int AUTO_UPDATE_OFFSET = 17;
        private const int AUTO_UPDATE_LEN = 2;
        private const int DATA_OFFSET = 19;

        private byte[] cachedBytes;

        internal GetObjectResp(byte[] msg)
            : base(msg)
        {
        }

        internal bool AutoUpdate
        {
            get
            {
                // Any nonzero value counts as true.
                return BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0;
            }
        }

        internal byte[] DataBytes
        {
            get
            {
                int size = Bytes.Length - DATA_OFFSET;
                // Copying and decompression run only on first access. The cache stores the
                // decompressed bytes, so later calls skip both steps.
                if (cachedBytes == null)
                {
                    byte[] dataB = new byte[size];
                    for (int i = 0; i < size; i++)
                    {
                        dataB[i] = Bytes[i + DATA_OFFSET];
                    }
                    AGCompression ag = new AGCompression();
                    cachedBytes = ag.uncompressedData(dataB);
                }
                return cachedBytes;
            }
        }

        public override string ToString()
        {
            // Reading DataBytes here triggers decompression if it has not run yet.
            return "GetObjectResp" + " AutoUpdate " + AutoUpdate + " DataLen " + DataBytes.Length + " " + base.ToString();
        }
    }
}
