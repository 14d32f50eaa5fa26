/*
 * Base for single-contract Flex notices, holding an instrument number and a notice type, plus a
 * static factory that turns a raw message into a concrete notice. The factory reads a 4-byte
 * header at offset 1, takes its top three bits as the type code and its low 29 bits as the inum.
 * Codes 0 to 5 become a FlexPriceNotice. Code 7 builds a FlexExtendedNotice and converts it into a
 * FlexPriceNotice when it reports a tick, and code 6 returns null. The string helpers print the
 * inum in hex followed by the type name.
 */
using SelreVel.Core.Util;
using System;

namespace SelreVel.Core.Msg.FlexNetNotice
{
	internal abstract class FlexSingleContractNotice
	{
		/// <summary>
		/// TRADE through R_ASK equal header codes 0 to 5, but EXTENDED is 6 while its header code
		/// is 7, so a header code cannot be cast straight to this enum.
		/// </summary>
		public enum NOTICE_TYPE
		{
			TRADE = 0, // "Trade"
			BID, // "Bid"
			ASK, // "Ask"
			SETTLE, // "Settle"
			R_BID, // "RBid"
			R_ASK, // "RAsk"
			EXTENDED // "Extended"
		}

		/// <summary>
		/// Header layout: a 32-bit word at offset 1 whose top three bits are the type and whose low
		/// 29 bits are the inum.
		/// </summary>
		private const int INUM_OFFSET = 1;
		private const int INUM_MASK = 0x1FFFFFFF;
		private const int TYPE_SHIFT = 29;
		private const int TYPE_MASK = 0x07;
		private const int TRADE_MASK = 0;
		private const int BID_MASK = 1;
		private const int ASK_MASK = 2;
		private const int SETTLE_MASK = 3;
		private const int R_BID_MASK = 4;
		private const int R_ASK_MASK = 5;
		private const int EXTENDED_MASK = 7;

		private NOTICE_TYPE type = NOTICE_TYPE.TRADE;
		private int inum = 0; // signed int
		protected bool V5;
		protected bool flexLargeVolume;

		/// <summary>
		/// Turns a 5-byte Flex Content notice into a subclass of FPSCN
		/// </summary>
		/// <param name="msg">5 (or 5+ if extended notice) by Flex content msg</param>
		/// <returns>A subclass of FPSCN or null if msg type is undefined by content notice</returns>
		internal static FlexSingleContractNotice factory(byte[] msg, bool V5, bool flexLargeVolume)
		{
			int header = BytePacker.unpack4ByteNum(msg, INUM_OFFSET);
			// The literals repeat TYPE_SHIFT, TYPE_MASK and INUM_MASK and must stay in step with
			// them. The & 7 also drops sign-extended bits when the header is negative. For
			// example, 0x40000123 gives type 2 (ASK) and inum 0x123.
			int type =  (header >> 29) & 7;
			int inum = header & 0x1FFFFFFF;

			switch(type)
			{
                case TRADE_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.TRADE);
                case BID_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.BID);
                case ASK_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.ASK);
                case SETTLE_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.SETTLE);
                case R_BID_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.R_BID);
                case R_ASK_MASK:
                    return new FlexPriceNotice(msg, inum, NOTICE_TYPE.R_ASK);
                case EXTENDED_MASK:
                    // V5 and flexLargeVolume reach only the extended notice; the price-notice
                    // constructors pass false for both to the base.
                    FlexExtendedNotice fen = new FlexExtendedNotice(msg, inum, NOTICE_TYPE.EXTENDED, V5, flexLargeVolume);
                    if (fen.IsTick)
                    {
                        // The price notice takes its type from the extended notice rather than
                        // EXTENDED.
                        return new FlexPriceNotice(inum, fen.getExtenedNoticeType(), fen);
                    }
                    return fen;
                default:
                    return null;
			}
		}

        protected FlexSingleContractNotice(int inum, NOTICE_TYPE type, bool V5, bool flexLargeVolume)
        {
            this.inum = inum;
            this.type = type;
            this.V5 = V5;
            this.flexLargeVolume = flexLargeVolume;
        }

		internal int getInum()
		{
			return inum;
		}

		internal NOTICE_TYPE getType()
		{
			return type;
		}

		/// <summary>
		/// "Undefined" is only returned for a value outside the enum.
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

		public override string ToString()
		{
			// The inum is printed in hex without a 0x prefix, as in the other two string helpers.
			return "FlexSingleContractNotice Inum: " + Convert.ToString(getInum(), 16) + ", " + getTypeStr();
		}

        internal virtual string BigString()
        {
            return "Inum: " + Convert.ToString(getInum(), 16) + ", " + getTypeStr();
        }

		internal string shortString()
		{
			return Convert.ToString(getInum(), 16) + ":" + getTypeStr();
		}
	}
}
