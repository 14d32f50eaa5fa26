/*
 * Reads an object reply made of a 2-byte auto-update flag followed by compressed data, which
 * DataBytes decompresses once and then caches.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class GetObjectResp : BaseServerSynchResp
    {
        private const int AUTO_UPDATE_OFFSET = ASAP_ASSIGNED_LEN;

        private const int AUTO_UPDATE_LEN = 2;

        private const int DATA_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private byte[] cachedBytes;

        internal GetObjectResp(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// Any nonzero value counts as true.
        /// </summary>
        internal bool AutoUpdate => BytePacker.unpack2ByteNum(Bytes, AUTO_UPDATE_OFFSET) != 0;

        internal byte[] DataBytes
        {
            get
            {
                if (cachedBytes == null)
                {
                    // Everything after the 2-byte flag is treated as compressed input.
                    var len = Bytes.Length - DATA_OFFSET;
                    var tmp = new byte[len];
                    for (int i = 0; i < len; i++)
                    {
                        tmp[i] = Bytes[i + DATA_OFFSET];
                    }

                    var comp = new Compression();
                    cachedBytes = comp.uncompressedData(tmp);
                }

                return cachedBytes;
            }
        }
        
        public override string ToString()
        {
            // Reading DataBytes.Length here starts the decompression if it has not already run.
            return "GetObjectResp AutoUpdate " + AutoUpdate + " DataLen " + DataBytes.Length + " " + base.ToString();
        }
    }
}
