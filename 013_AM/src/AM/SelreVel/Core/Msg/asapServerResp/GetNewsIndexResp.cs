/*
 * Exposes the header fields of a news index reply and a cached copy of its payload, starting at
 * the count field. BothListsSent reports the base class signal bit.
 */
using
    System;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// return code for get_news_index
    /// </summary>
    internal class GetNewsIndexResp : BaseServerSynchResp
    {
        private const int COUNT_OFFSET = ASAP_ASSIGNED_LEN;

        private const int COUNT_LEN = 2;

        private const int COMP_SIZE_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int COMP_SIZE_LEN = 2;

        private const int COMP_SIZE_TWO_OFFSET = ASAP_ASSIGNED_LEN + 4;

        /// <summary>
        /// Shares its position with CompressedSize2, so Attribute reads only that field's first
        /// byte, as a character.
        /// </summary>
        private const int ATTRIBUTE_OFFSET = ASAP_ASSIGNED_LEN + 4;

        internal GetNewsIndexResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------

        internal bool BothListsSent => SignalBit;

        internal int Count => BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);

        internal int CompressedSize => BytePacker.unpack2ByteNum(Bytes, COMP_SIZE_OFFSET);

        internal int CompressedSize2 => BytePacker.unpack2ByteNum(Bytes, COMP_SIZE_TWO_OFFSET);

        internal char Attribute => (char) Bytes[ATTRIBUTE_OFFSET];

        private byte[] cachedData;

        internal byte[] CompressedDataSegment
        {
            get
            {
                // The copy is built once on first access and reused, so later calls return the
                // same array and a caller that modifies it changes what others see.
                if (cachedData == null)
                {
                    // The copy starts at COUNT_OFFSET, so the segment includes the count and both
                    // size fields ahead of the compressed bytes.
                    cachedData = new byte[Bytes.Length - COUNT_OFFSET];
                    for (var i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + COUNT_OFFSET];
                    }
                }

                return cachedData;
            }
        }
    }
}
