/*
 * Turns an ObjectNotice into a page update. Bits of notice.Onum give the page type and number, and
 * the feed decides whether DataBytes is parsed as a ReutersObject or a BridgeObject.
 */
using System;
using System.Text;
using AM.SelreVel.Core.Msg.asapNotice;
using AM.SelreVel.Core.API.Util;


namespace AM.SelreVel.Core.API.FFPage
{
    public class FFObjectUpdate
    {
        private int pageNumber;
        private char pageType;
        private BridgeObject bridgeObject;
        private ReutersObject reutersObject;


        internal FFObjectUpdate(ObjectNotice notice, AspenFeed feed)
        {
            try
            {
                // Bit 20 (0x00100000) selects the type: clear gives 'K', set gives 'T'.
                pageType = ((notice.Onum & 0x00100000) == 0) ? 'K' : 'T';

                // Keeps the low 16 bits; Onum 0x00101234 yields type 'T' and page 4660.
                pageNumber = notice.Onum & 0x0000FFFF;

                // Exactly one of the two objects is built and the other stays null, which ToString
                // relies on.
                if (feed == AspenFeed.REUTERS)
                {
                    reutersObject = new ReutersObject(notice.DataBytes);
                }
                else
                {
                    bridgeObject = new BridgeObject(notice.DataBytes);
                }
            }
            catch(Exception)
            {
                // Page -1 and type space mark a notice that could not be read, such as a null
                // notice or one whose object construction threw.
                pageNumber = -1;
                pageType = ' ';
            }
        }

        public int PageNumber
        {
            get { return pageNumber; }
        }

        public char PageType
        {
            get { return pageType; }
        }

        public ReutersObject ReutersObject
        {
            get { return reutersObject; }
        }

        public BridgeObject BridgeObject
        {
            get { return bridgeObject; }
        }

        public override string ToString()
        {
            StringBuilder data = new StringBuilder();
            data.Append("FFObjectUpdate pageNumber: " + PageNumber + ", type " + PageType);
            if (this.BridgeObject != null)
            {
                data.Append(" " + this.BridgeObject);
            }
            if (this.ReutersObject != null)
            {
                data.Append(" " + this.ReutersObject);
            }
            return data.ToString();
        }

    }
}
