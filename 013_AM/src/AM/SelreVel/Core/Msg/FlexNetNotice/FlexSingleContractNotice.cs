/*
 * Defines the common header of single-contract notices and picks the concrete notice class from
 * it. factory reads a 32-bit id at INUM_OFFSET, takes its top three bits as the notice type and
 * its low 29 bits as the inum, then passes the whole message to the matching subclass constructor.
 * The string helpers show the inum in hexadecimal together with a readable type name.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.FlexNetNotice
{
    abstract class FlexSingleContractNotice
    {
        /// <summary>
        /// These enum values differ from the type codes in the id: EXTENDED is 6 here but arrives
        /// as code 7. Convert only through factory's switch, never by casting.
        /// </summary>
        public enum NOTICE_TYPE
        {
            TRADE,
            BID,
            ASK,
            SETTLE,
            R_BID,
            R_ASK,
            EXTENDED
        }

        /// <summary>
        /// INUM_MASK and TYPE_SHIFT split the id so that the 29-bit inum and the 3-bit type never
        /// overlap.
        /// </summary>
        private const int INUM_OFFSET = 1;
        private const int INUM_MASK = 0x1FFFFFFF; // 29 bits
        private const int TYPE_SHIFT = 29;
        private const int TYPE_MASK = 7; // 3 bits

        // notice types
        private const int TRADE_MASK = 0;
        /// <summary>
        /// Codes 0 to 5 all decode through FlexPriceNotice; only code 7 goes to FlexExtendedNotice.
        /// </summary>
        private const int BID_MASK = 1;
        private const int ASK_MASK = 2;
        private const int SETTLE_MASK = 3;
        private const int R_BID_MASK = 4;
        private const int R_ASK_MASK = 5;
        private const int EXTENDED_MASK = 7;

        private NOTICE_TYPE type;
        private int inum;

        /// <summary>
        /// Worked example: an id of 0x20000ABC gives type (0x20000ABC &gt;&gt; 29) &amp; 7 = 1,
        /// which is BID, and inum 0xABC. A negative id still works, because TYPE_MASK cuts off the
        /// sign bits that the arithmetic shift brings in.
        /// </summary>
        internal static FlexSingleContractNotice factory(byte[] msg)
        {
            int iid = BytePacker.unpack4ByteNum(msg, INUM_OFFSET);
            int type = (iid >> TYPE_SHIFT) & TYPE_MASK;
            int inum = iid & INUM_MASK;
            FlexSingleContractNotice msgObj = null;
            // Code 6 has no case, so factory returns null for it, and callers must check for null.
            switch (type)
            {
                case TRADE_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.TRADE);
                    break;
                case BID_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.BID);
                    break;
                case ASK_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.ASK);
                    break;
                case SETTLE_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.SETTLE);
                    break;
                case R_BID_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.R_BID);
                    break;
                case R_ASK_MASK:
                    msgObj = new FlexPriceNotice(msg, inum, NOTICE_TYPE.R_ASK);
                    break;
                case EXTENDED_MASK:
                    msgObj = new FlexExtendedNotice(msg, inum, NOTICE_TYPE.EXTENDED);
                    break;
            }

            return msgObj;
        }

        /// <summary>
        /// Protected, so only subclasses construct notices; factory is where the code here does so.
        /// </summary>
        protected FlexSingleContractNotice(int inum, NOTICE_TYPE type)
        {
            this.inum = inum;
            this.type = type;
        }

        // accessors

        internal int getInum()
        {
            return inum;
        }

        internal NOTICE_TYPE getType()
        {
            return type;
        }

        /// <summary>
        /// The default branch covers NOTICE_TYPE values cast from integers outside the declared
        /// members.
        /// </summary>
        internal string getTypeStr()
        {
            switch (getType())
            {
                case NOTICE_TYPE.TRADE:
                    return "Trade";
                case NOTICE_TYPE.BID:
                    return "Bid";
                case NOTICE_TYPE.ASK:
                    return "Ask";
                case NOTICE_TYPE.SETTLE:
                    return "Settle";
                case NOTICE_TYPE.R_BID:
                    return "RBid";
                case NOTICE_TYPE.R_ASK:
                    return "RAsk";
                case NOTICE_TYPE.EXTENDED:
                    return "Extended";
                default:
                    return "Undefined";
            }
        }

        /// <summary>
        /// Example: inum 0xABC of type BID prints "FlexSingleContractNotice Inum: abc, Bid".
        /// </summary>
        public override string ToString()
        {
            return "FlexSingleContractNotice" +
                " Inum: " + System.Convert.ToString(getInum(), 16) +
                ", " + getTypeStr();
        }

        /// <summary>
        /// Subclasses add their own fields after this text, as FlexPriceNotice.BigString does after
        /// its type name.
        /// </summary>
        internal virtual string BigString()
        {
            return
                "Inum: " + System.Convert.ToString(getInum(), 16) +
                ", " + getTypeStr();
        }

        /// <summary>
        /// A compact form such as "abc:Bid", without the class name or the Inum label.
        /// </summary>
        internal string shortString()
        {
            return System.Convert.ToString(getInum(), 16) + ":" + getTypeStr();
        }
    }
}
