/*
 * Reads a paged reply whose body holds a page number, a compressed size and then a compressed
 * block. Header byte 8 carries a page-type flag. Data copies the block out through
 * CompressedDataSegment and inflates it with AGCompression once, keeping the result for later
 * calls.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Reply to GetFF. Its the Factory list info
    /// </summary>
    internal class GetFFResp : BaseServerSynchResp
    {
        /// <summary>
        /// Fields follow the 17-byte common header: the page number at 17, the compressed size at
        /// 19, and the compressed block from 21 to the end of the message.
        /// </summary>
        private const int PAGE_OFFSET = 17;
        private const int PAGE_LEN = 2;
        private const int COMPRESSED_SIZE_OFFSET = 19;
        private const int COMPRESSED_SIZE_LEN = 2;
        private const int DATA_OFFSET = 21;

        private const int PAGE_TYPE_MASK = 0x1;

        private byte[] cachedData;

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
                // Keeps only bit 0 of header byte 8, so a byte of 0x03 gives 1 and 0x02 gives 0.
                return Bytes[8] & PAGE_TYPE_MASK;
            }
        }

        internal byte[] Data
        {
            get
            {
                if (cachedData == null)
                {
                    AGCompression ag = new AGCompression();
                    cachedData = ag.uncompressedData(CompressedDataSegment);
                }
                return cachedData;
            }
        }

        private int CompressedSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, COMPRESSED_SIZE_OFFSET);
            }
        }

        private byte[] CompressedDataSegment
        {
            get
            {
                // Builds a fresh copy on each call; a message of exactly 21 bytes yields an empty
                // array.
                byte[] data = new byte[Bytes.Length - DATA_OFFSET];

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Bytes[i + DATA_OFFSET];
                }

                return data;
            }
        }

        private char TypeChar(int type)
        {
            switch (type)
            {
                // Only 0 maps to 'K'; any other value, including 1, maps to 'T'.
                case 0:
                    return 'K';
                default:
                    return 'T';
            }
        }

        public override string ToString()
        {
            if (wasSuccessful())
            {
                return "GetFFResp page " + Page+""
                        + ", pageType " + TypeChar(PageType)+""
                        + ", compressSize " + CompressedSize+" " 
                        + base.ToString();
            }
            else
            {
                return base.ToString();
            }
        }
    }
}
