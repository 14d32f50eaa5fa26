using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of FixedFormatNotice.
    /// </summary>
    // A RT_NOTICE/INL_FIXED_KEYWORD.
    internal class FixedFormatNotice:BaseServerNotice
    {
        // Fixed format specific expansion.
        private const int PAGE_OFFSET = 17;
        private const int PAGE_LEN = 2;

        // Type contained in page type field.
        private const int PAGE_TYPE_MASK = 0x01;
        
        //Constructs a FixedFormatNotice.
        internal FixedFormatNotice(byte[] msg):base(msg){}
        
        //Returns the fixed format page number.
        internal int Page {
            get {
                return BytePacker.unpack2ByteNum(this.Bytes, PAGE_OFFSET);
            }
        }


        //Returns the page type. 0:k, 1:t.
        internal int PageType {
            get {
                // The page type is the low bit of the first expansion byte, not part of the page
                // field at 17.
                return this.Bytes[EXPANSION_OFFSET] & PAGE_TYPE_MASK;
            }
        }
        
		
        //Returns for next methods below.
        private char TypeChar(int type) {
            // Zero maps to 'K'; any other value maps to 'T'.
            return (type == 0) ? 'K' : 'T';
        }
        
        public override string ToString() {
            return "FF Notice page " + this.Page.ToString() + ", pageType " +
                this.TypeChar(this.PageType) + " " + base.ToString();
        }
    }
}
