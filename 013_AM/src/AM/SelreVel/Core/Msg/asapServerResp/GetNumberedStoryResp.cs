/*
 * Reads a numbered story reply: a 4-byte story ID, a 2-byte character set, then the story size and
 * compressed size, followed by the story data. CompressedDataSegment copies everything from the ID
 * onward once and caches it.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// return used by get_numbered_story
    /// </summary>
    internal class GetNumberedStoryResp : BaseServerSynchResp
    {
        private const int HANDLE_OFFSET = ASAP_ASSIGNED_LEN;

        private const int HANDLE_LEN = 4;

        private const int CHAR_SET_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int CHAR_SET_LEN = 2;

        private const int SIZE_OFFSET = ASAP_ASSIGNED_LEN + 6;

        private const int SIZE_LEN = 2;

        private const int COMPRESSED_SIZE_OFFSET = ASAP_ASSIGNED_LEN + 8;

        private const int COMPRESSED_SIZE_LEN = 2;

        internal GetNumberedStoryResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------

        internal int StoryID => BytePacker.unpack4ByteNum(Bytes, HANDLE_OFFSET);

        internal int CharacterSet => BytePacker.unpack2ByteNum(Bytes, CHAR_SET_OFFSET);

        internal int StorySize => BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);

        internal int CompressedStorySize => BytePacker.unpack2ByteNum(Bytes, COMPRESSED_SIZE_OFFSET);

        private byte[] cachedData;

        internal byte[] CompressedDataSegment
        {
            get
            {
                if (cachedData == null)
                {
                    // Starting at HANDLE_OFFSET means the segment keeps all four header fields (10
                    // bytes) in front of the compressed story.
                    cachedData = new byte[Bytes.Length - HANDLE_OFFSET];
                    for (var i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + HANDLE_OFFSET];
                    }
                }

                return cachedData;
            }
        }
    }
}
