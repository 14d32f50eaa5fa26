/*
 * Reads a news index reply with a count, two 2-byte compressed sizes and an attribute byte at
 * fixed offsets. BothListsSent reports the signal bit from the base header. CompressedDataSegment
 * hands back the raw bytes without decompressing them.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Interpreted server response
    /// </summary>
    internal class GetNewsIndexResp : BaseServerSynchResp
    {
        private const int COUNT_OFFSET = 17;
        private const int COUNT_LEN = 2;
        private const int COMP_SIZE_OFFSET = 19;
        private const int COMP_SIZE_LEN = 2;
        private const int COMP_SIZE_TWO_OFFSET = 21;

        private const int ATTRIBUTE_OFFSET = 21;

        private byte[] cachedData;

        internal GetNewsIndexResp(byte[] msg)
            : base(msg)
        {
        }

        internal bool BothListsSent
        {
            get
            {
                return SignalBit;
            }
        }

        internal int Count
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
        }

        internal int CompressedSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COMP_SIZE_OFFSET);
            }
        }

        internal int CompressedSize2
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COMP_SIZE_TWO_OFFSET);
            }
        }

        internal char Attribute
        {
            get
            {
                // Casts the single byte at offset 21 straight to a char, with no further decoding.
                return (char)Bytes[ATTRIBUTE_OFFSET];
            }
        }

        internal byte[] CompressedDataSegment
        {
            get
            {
                if (cachedData == null)
                {
                    // Copies from offset 17 rather than from the end of the size fields, so the
                    // segment begins with the count and both compressed sizes. The copy is made
                    // once and cached.
                    cachedData = new byte[Bytes.Length - COUNT_OFFSET];

                    for (int i = 0; i < cachedData.Length; i++)
                    {
                        cachedData[i] = Bytes[i + COUNT_OFFSET];
                    }
                }

                return cachedData;
            }
        }
    }
}
