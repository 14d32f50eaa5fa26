/*
 * Reads a news story reply with an uncompressed story size at offset 17 and a compressed size at
 * 19. CompressedDataSegment exposes the raw bytes for a caller to decompress.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Interpreted server response
    /// </summary>
    internal class GetNewsStoryResp : BaseServerSynchResp
    {
        private const int SIZE_OFFSET = 17;
        private const int SIZE_LEN = 2;
        private const int COMPRESSED_SIZE_OFFSET = 19;
        private const int COMPRESSED_SIZE_LEN = 2;

        private byte[] cachedData;

        internal GetNewsStoryResp(byte[] msg)
            : base(msg)
        {
        }

        internal int StorySize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);
            }
        }

        internal int CompressedStorySize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COMPRESSED_SIZE_OFFSET);
            }
        }

        internal byte[] CompressedDataSegment
        {
            get
            {
                if (cachedData == null)
                {
                    // The copy starts at offset 17, so its first four bytes are the two size
                    // fields. It is built once, and later calls return the same array.
                    cachedData = new byte[Bytes.Length - SIZE_OFFSET];

                    for (int i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + SIZE_OFFSET];
                    }
                }
                return cachedData;
            }
        }
    }
}
