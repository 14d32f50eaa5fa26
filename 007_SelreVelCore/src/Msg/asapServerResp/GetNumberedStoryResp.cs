/*
 * Reads a numbered story reply. After the common header it holds a 4-byte story handle, a 2-byte
 * character set, a 2-byte story size and a 2-byte compressed size, followed by the story data.
 * Nothing here decompresses the data.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Interpreted server response
    /// </summary>
    internal class GetNumberedStoryResp : BaseServerSynchResp
    {
        private const int HANDLE_OFFSET = 17;
        private const int HANDLE_LEN = 4;
        private const int CHAR_SET_OFFSET = 21;
        private const int CHAR_SET_LEN = 2;
        private const int SIZE_OFFSET = 23;
        private const int SIZE_LEN = 2;
        /// <summary>
        /// The story data follows this field, starting at offset 27.
        /// </summary>
        private const int COMPRESSED_SIZE_OFFSET = 25;
        private const int COMPRESSED_SIZE_LEN = 2;

        private byte[] cachedData;

        internal GetNumberedStoryResp(byte[] msg)
            : base(msg)
        {
        }

        internal int StoryID
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET);
            }
        }

        internal int CharacterSet
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, CHAR_SET_OFFSET);
            }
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
                    // Copies from offset 17, so the segment opens with the ten bytes of handle,
                    // character set and both sizes ahead of the story data. It is built on first
                    // access and cached.
                    cachedData = new byte[Bytes.Length - HANDLE_OFFSET];

                    for (int i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + HANDLE_OFFSET];
                    }
                }

                return cachedData;
            }
        }
    }
}
