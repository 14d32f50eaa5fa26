/*
 * Decodes a symbol change notice: a 2-byte operation code, the old and new 4-byte inums, a 2-byte
 * instrument type, and then the symbol string. Every property decodes straight from the bytes on
 * each access, with nothing cached. OpType maps the raw code to the enum, Operation turns that
 * into display text, and ToString combines them all.
 */
using System;

using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class SymbolChangeNotice : BaseServerNotice
    {
        private const int OPERATION_OFFSET = NOTICE_HEADER_LEN;
        private const int OPERATION_LEN = 2;
        private const int OLD_INUM_OFFSET = OPERATION_OFFSET + OPERATION_LEN;
        private const int NEW_INUM_OFFSET = OLD_INUM_OFFSET + 4;
        private const int TYPE_OFFSET = NEW_INUM_OFFSET + 4;
        private const int TYPE_LEN = 2;
        private const int SYMBOL_OFFSET = TYPE_OFFSET + TYPE_LEN;
        private const int SYMBOL_LEN = 2;

        /// <summary>
        /// Codes 0..4 match the wire values one to one; UNKNOWN stands for any other code.
        /// </summary>
        internal enum OperationType
        {
            CLEAR = 0,
            CLEAR_ALL = 1,
            ADD = 2,
            DELETE = 3,
            CHANGE = 4,
            UNKNOWN = 5
        }

        internal SymbolChangeNotice(Byte[] msg)
            : base(msg)
        {
            // nothing additional to do!
        }

        internal OperationType OpType
        {
            get
            {
                // Any value outside 0..4 maps to UNKNOWN, for example a raw 7, as does a raw 5.
                switch (BytePacker.unpack2ByteNum(Bytes, OPERATION_OFFSET))
                {
                    case 0:
                        return OperationType.CLEAR;
                    case 1:
                        return OperationType.CLEAR_ALL;
                    case 2:
                        return OperationType.ADD;
                    case 3:
                        return OperationType.DELETE;
                    case 4:
                        return OperationType.CHANGE;
                    default:
                        return OperationType.UNKNOWN;
                }
            }
        }

        internal String Operation
        {
            get
            {
                // Switches on the decoded OpType, so any raw code outside 0..4 ends in the default
                // text.
                switch (OpType)
                {
                    case OperationType.CLEAR:
                        return "Clear";
                    case OperationType.CLEAR_ALL:
                        return "Clear All";
                    case OperationType.ADD:
                        return "Add";
                    case OperationType.DELETE:
                        return "Delete";
                    case OperationType.CHANGE:
                        return "Change";
                    default:
                        return "UNKNOWN OPERATION?!";
                }
            }
        }

        internal int OldInum
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, OLD_INUM_OFFSET);
            }
        }

        internal int NewInum
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, NEW_INUM_OFFSET);
            }
        }

        internal int Type
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, TYPE_OFFSET);
            }
        }

        internal String Symbol
        {
            get
            {
                return BytePacker.unpackString(Bytes, SYMBOL_OFFSET);
            }
        }

        public override String ToString()
        {
            // The type is shown via InstrumentType.getInstrument, and the inums through
            // Convert.ToString.
            return "SymbolChangeNotice [Symbol: " + Symbol
                    + " Type: " + InstrumentType.getInstrument(Type)
                    + ", Op: " + Operation
                    + ", Old: " + Convert.ToString(OldInum)
                    + ", New: " + Convert.ToString(NewInum) + ", " + base.ToString() + "]";
        }
    }
}
