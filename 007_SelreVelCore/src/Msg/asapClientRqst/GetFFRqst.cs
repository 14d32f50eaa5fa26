/*
 * Builds a GET_FF page request. Three 2-byte numbers (page, search mode, related page) are packed
 * after the network header, and two page-type flags are stored as single bits of Bytes[8]. The
 * constructor sets every field through the properties, so the byte array is the only place these
 * values live. ToString reads them back and prints each type flag as a letter.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.API.FFPage;
using SelreVel.Core.Util;




namespace SelreVel.Core.Msg.asapClientRqst {

    /// <summary>
    /// This class represents an asap client request: BT_GET_FF. This
    /// request asks the server for information about the fact type contract.
    /// </summary>
    internal class GetFFRqst : BaseFFRqst {

        // Package this class'es member variables within the msg byte array
        private const int PAGE_OFFSET = full_network_header_len;
        private const int PAGE_LEN = 2; // in bytes
        private const int MODE_OFFSET = PAGE_OFFSET + PAGE_LEN;
        private const int MODE_LEN = 2; // in bytes
        private const int REL_PAGE_OFFSET = MODE_OFFSET + MODE_LEN;
        private const int REL_PAGE_LEN = 2; // in bytes
        /// <summary>
        /// Both type masks live in the same byte, so each setter changes only its own bit, using OR
        /// or AND-NOT, and leaves the other bit alone.
        /// </summary>
        private const int PAGE_TYPE_MASK = 0x01; // tucked into QData
        private const int REL_PAGE_TYPE_MASK = 0x02; // tucked into QData
        /// <summary>
        /// Header plus 6 bytes: 2 each for page, mode and related page.
        /// </summary>
        private const int MSG_LEN = REL_PAGE_OFFSET + REL_PAGE_LEN;


        internal GetFFRqst( int page,
                            int pageType,
                            BTSearchType btMode,
                            int relPage,
                            int relPageType, FFHandler ffHandler )
            : base( MSG_LEN, MT_GET_FF_RQST, ffHandler ) {

            Page = page;
            PageType = pageType;
            BTMode = btMode.SearchVal;
            RelPage = relPage;
            RelPageType = relPageType;
        }



        internal int   Page {
            get { return BytePacker.unpack2ByteNum(Bytes, PAGE_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, PAGE_OFFSET, value); }
        }

        internal int   PageType {
            get { return( Bytes[8] & PAGE_TYPE_MASK ); }
            // Any nonzero value sets the bit, so storing 5 here reads back as 1.
            set { 
                    if (value != 0)
                         Bytes[8] |= PAGE_TYPE_MASK;
                    else
                         Bytes[8] &= unchecked((byte)~PAGE_TYPE_MASK);
                }
        }

        internal int   BTMode {
            get { return BytePacker.unpack2ByteNum(Bytes, MODE_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, MODE_OFFSET, value); }
        }

        internal int   RelPage {
            get { return BytePacker.unpack2ByteNum(Bytes, REL_PAGE_OFFSET); }
            set { BytePacker.pack2ByteNum(Bytes, REL_PAGE_OFFSET, value); }
        }

        internal int   RelPageType {
            // The masked value would be 2, so it is mapped to 1 to give the same 0-or-1 range as
            // PageType.
            get { return( ( Bytes[8] & REL_PAGE_TYPE_MASK ) != 0 ? 1 : 0 ); }
            set { 
                    if (value != 0)
                         Bytes[8] |= REL_PAGE_TYPE_MASK;
                    else
                         Bytes[8] &= unchecked((byte)~REL_PAGE_TYPE_MASK);
            }
        }


        /// <summary>
        /// 0 prints as 'K', anything else as 'T'.
        /// </summary>
        private char TypeChar(int type) { return (type == 0 ?  'K' :  'T'); }

        public override string ToString() {
            return "GetFFRqst page " + Page.ToString() + ", pageType " + 
                TypeChar(PageType).ToString() + ", mode " + BTMode.ToString() + 
                ", relPage " + RelPage.ToString() + ", relPageType " + 
                TypeChar(RelPageType).ToString() + " " + base.ToString();
        }
    }
}
