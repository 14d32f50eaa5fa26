/*
 * Reads a fixed-format page notice: a 2-byte page number at byte 17 and a page type from the low
 * bit of header byte 8.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class FixedFormatNotice : BaseServerNotice
    {
        private const int PAGE_OFFSET = 17;
        private const int PAGE_LEN = 2;
        private const int PAGE_TYPE_MASK = 1;

        internal FixedFormatNotice(byte[] msg) : base(msg) { }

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
                // RESERVED_OFFSET + 2 is byte 8, and only bit 0 is kept. ToString shows a 0 as 'K'
                // and a 1 as 'T'.
                return (int)(Bytes[RESERVED_OFFSET + 2]) & PAGE_TYPE_MASK;
            }
        }

        char TypeChar(int type)
        {
            return (type == 0 ? 'K' : 'T');
        }

        public override string ToString()
        {
            return ("FF Notice page " + Page.ToString() + ", pageType " + TypeChar(PageType).ToString() + " " + base.ToString());
        }
    }


}
