/*
 * Reads a paged reply whose payload is compressed: a 2-byte page number at 17, a 2-byte compressed
 * size at 19 and compressed bytes from 21 to the end. The page type comes from bit 0 of the
 * header's expansion byte at offset 8. Data decompresses the payload through Compression once and
 * keeps the result.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetFFResp
    : BaseServerSynchResp
    {
        const int PAGE_OFFSET = 17;
        const int PAGE_LEN = 2;

        const int COMPRESSED_SIZE_OFFSET = 19;
        const int COMPRESSED_SIZE_LEN = 2;

        const int DATA_OFFSET = 21;

        const int PAGE_TYPE_MASK = 0x01;

        /// <summary>
        /// Filled on the first Data read; later reads return the same array.
        /// </summary>
        byte[] cachedData;

        internal GetFFResp(byte[] msg)
            : base(msg)
        {
        }

        internal int Page
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, PAGE_OFFSET);
            }
        }

        internal int PageType
        {
            get
            {
                return (Bytes[EXPANSION_OFFSET] & PAGE_TYPE_MASK);
            }
        }

        internal byte[] Data
        {
            get
            {
                if (cachedData == null)
                {
                    Compression c = new Compression();

                    cachedData = c.uncompressedData(CompressedDataSegment);
                }
                return cachedData;
            }
        }

        int CompressedSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COMPRESSED_SIZE_OFFSET);
            }
        }

        byte[] CompressedDataSegment
        {
            get
            {
                // Takes every byte from 21 to the end of the frame; CompressedSize is not used to
                // limit it.
                byte[] d = new byte[Bytes.Length - DATA_OFFSET];
                for (int i = 0; i < d.Length; i++)
                {
                    d[i] = Bytes[i + DATA_OFFSET];
                }
                return (d);
            }
        }

        char TypeChar(int type)
        {
            // Page type 0 shows as 'K' and 1 as 'T'.
            return type == 0 ? 'K' : 'T';
        }

        public override String ToString()
        {
            if (wasSuccessful())
            {
                return "GetFFResp page " + Page + ", pageType " + TypeChar(PageType) + ", compressSize " + CompressedSize + " " + base.ToString();
            }
            else
                return (base.ToString());
        }
    }
}
