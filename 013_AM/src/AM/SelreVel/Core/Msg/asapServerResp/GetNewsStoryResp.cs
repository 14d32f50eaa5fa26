/*
 * Reads a news story reply: a 2-byte story size, a 2-byte compressed size and a payload. The
 * payload is exposed as a copy that is built on first access and cached for the object's lifetime.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// return for use by get_news_story
    /// </summary>
    internal class GetNewsStoryResp : BaseServerSynchResp
    {
        private const int SIZE_OFFSET = ASAP_ASSIGNED_LEN;

        private const int SIZE_LEN = 2;

        private const int COMPRESSED_SIZE_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int COMPRESSED_SIZE_LEN = 2;

        internal GetNewsStoryResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------

        internal int StorySize => BytePacker.unpack2ByteNum(Bytes, SIZE_OFFSET);

        internal int CompressedStorySize => BytePacker.unpack2ByteNum(Bytes, COMPRESSED_SIZE_OFFSET);

        private byte[] cachedData;

        internal byte[] CompressedDataSegment
        {
            get
            {
                if (cachedData == null)
                {
                    // The copy begins at the size field, so the returned array still starts with
                    // the two 2-byte size values ahead of the compressed data.
                    cachedData = new byte[Bytes.Length - SIZE_OFFSET];
                    for (var i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + SIZE_OFFSET];
                    }
                }

                return cachedData;
            }
        }
    }
}
