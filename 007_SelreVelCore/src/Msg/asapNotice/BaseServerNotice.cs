/*
 * Wraps the common 17-byte header that every server notice shares. Byte 4 holds the notice type,
 * byte 5 holds QData, and bytes 6–7 hold Reserved. Bytes 13–16 hold ExpansionLong. Subclasses read
 * their own body from offset 17 on and give QData and Reserved their own meaning, such as a count,
 * a flag or a length. One constructor wraps a received byte array. The other builds a new buffer,
 * writes its length field and sets message type 0x582. MsgName turns the type byte into a readable
 * name for logging.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class BaseServerNotice: MelneRag
    {
        internal BaseServerNotice(byte[] msg) : base(msg) { }

        internal override string MsgName
        {
            get
            {
                // Several codes in this switch, such as 0x05, 0x06 and 0x0C–0x12, have no matching
                // constant below.
                switch (NoticeType)
                {
                    case 0x00:
                        return "Contract Update Notice";
                    case 0x04:
                        return "Historical Update Notice";
                    case 0x08:
                        return "Symbol Change Notice";
                    case 0x02:
                        return "News Notice";
                    case 0x15:
                        return "News Notify Notice";
                    case 0x03:
                        return "News Delete Notice";
                    case 0x07:
                        return "Time Set Notice";
                    case 0x01:
                        return "FF Notice";
                    case 0x05:
                        return "Feature Update";
                    case 0x06:
                        return "Exchange Notice";
                    case 0x09:
                        return "Alert Notice";
                    case 0x0A:
                        return "Closure Notice";
                    case 0x0B:
                        return "Object Notice";
                    case 0x0C:
                        return "DTN Segment List Notice";
                    case 0x0D:
                        return "DTN Segment Def Notice";
                    case 0x0E:
                        return "DTN News Keylist Notice";
                    case 0x0F:
                        return "DTN Seg Cat Map Notice";
                    case 0x10:
                        return "DTN Page Notice";
                    case 0x11:
                        return "DTN RT Page Notice";
                    case 0x12:
                        return "DTN Seg Notice";
                    case 0x13:
                        return "Fund Update Notice";
                    case 0x14:
                        return "Jacc Profile Notice";
                    case 0x1A:
                        return "Flex Contract Notice";
                    case 0x1B:
                        return "Flex DOM Notice";
                    case 0x1C:
                        return "Thai News Notice";

                    case 0x1D:
                        return "All News Notice";
                    case 0x1E:
                        return "XTicker Notice";
                    default:
                        // Unknown types fall back to the base name plus the code in lowercase hex.
                        // For example, type 0x1F gives base.MsgName + ":1f".
                        return base.MsgName + ":" + Convert.ToString(NoticeType, 16);
                }
            }
        }


        internal virtual int NoticeType
        {
            get
            {
                // Byte 4 of the header. The setter casts to byte, so in the default unchecked
                // context only the low 8 bits are stored.
                return Bytes[4];
            }

            set
            {
                Bytes[4] = ((byte)value);
            }
        }

        /// <summary>
        /// Byte 5 holds a single byte, so its value is 0–255. NewsDeleteNotice reads it as a handle
        /// count, ContractUpdateNotice as a tick count, and AlertNotice as the erase flag.
        /// </summary>
        internal virtual int QData
        {
            get
            {
                return Bytes[5];
            }
            set
            {
                Bytes[5] = ((byte)value);
            }
        }

        /// <summary>
        /// Bytes 6–7 hold a 2-byte number. ContractUpdateNotice exposes it as UpdateLen.
        /// </summary>
        internal virtual int Reserved
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, 6);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, 6, (uint)value);
            }
        }

        internal const int NOTICE_OFFSET = 4;
        internal const int QDATA_OFFSET = 5;
        internal const int RESERVED_OFFSET = 6;
        internal const int EXPANSION_OFFSET = 8;
        /// <summary>A notice's body starts after the 17-byte header.</summary>
        internal const int NOTICE_HEADER_LEN = 17;
        // Notice types (byte 4), as MsgName names them.
        internal const int CONTRACT_UPDATE = 0x00;
        internal const int FIXED_FORMAT = 0x01;
        internal const int NEWS = 0x02;
        internal const int NEWS_DELETE = 0x03;
        internal const int HISTORICAL_UPDATE = 0x04;
        internal const int TIME_SET = 0x07;
        internal const int SYMBOL_CHANGE = 0x08;
        internal const int ALERT = 0x09;
        internal const int CONTRACT_CLOSED = 0x0A;
        internal const int OBJECT = 0x0B;
        internal const int FUND_ACTIVE = 0x13;
        internal const int NEWS_NOTIFY = 0x15;
        internal const int FLEX_CONTRACT_UPDATE = 0x1A;
        internal const int THAI_NEWS = 0x1C;
        internal const int XTICKER_DATA = 0x1E;
        internal const int NEWS_NOTICE = NEWS;
        internal const int NEWS_DELETE_NOTICE = NEWS_DELETE;
        internal const int NEWS_NOTIFY_NOTICE = NEWS_NOTIFY;

        /// <summary>
        /// Bytes 13–16 are the last four bytes before the body starts at 17.
        /// </summary>
        protected internal virtual int ExpansionLong
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, 13);
            }

            set
            {
                BytePacker.pack4ByteNum(Bytes, 13, (uint)value);
            }
        }


        /// <summary>
        /// Writes len - 2 into bytes 0–1. For example, a 17-byte buffer gets 15 there.
        /// </summary>
        internal BaseServerNotice(int len) : base(len)
        {
            BytePacker.pack2ByteNum(Bytes, 0, (uint)(len - 2));
            MsgType = 0x582;
        }

        /// <summary>
        /// Subclasses that must go through without validation override this; AlertNotice does.
        /// </summary>
        internal override bool sendIfNotValidated()
        {
            return false;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("BaseServerNotice [");
            sb.Append("NoticeType: " + MsgName + ", ");
            sb.Append("QData: 0x" + Convert.ToString(QData, 16) + ", ");
            sb.Append("ExpLong: 0x" + Convert.ToString(ExpansionLong, 16) + ", ");
            sb.Append(base.ToString() + "]");
            return sb.ToString();
        }
    }
}
