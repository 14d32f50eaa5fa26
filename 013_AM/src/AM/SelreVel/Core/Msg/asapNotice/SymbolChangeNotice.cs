using System;
using AM.SelreVel.Core.Util;
namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Layout after the notice data offset: a 2-byte operation, a 4-byte old inum, a 4-byte new
    /// inum, a 2-byte type, then the symbol string.
    /// </summary>
    internal class SymbolChangeNotice : BaseServerNotice
    {
        #region Types
        internal enum OperationType
        {
            CLEAR = 0x0000, CLEAR_ALL, ADD, DELETE, CHANGE, UNKNOWN
        }

        #endregion
        #region vars
        private const int OPERATION_OFFSET = BaseServerNotice.NOTICE_DATA_OFFSET;
        private const int OPERATION_LEN = 2;

        /// <summary>
        /// Each offset chains from the one before it, so changing a length shifts every field after
        /// it. For example, if the data offset is D, the old inum sits at D+2, the new inum at D+6,
        /// the type at D+10 and the symbol at D+12.
        /// </summary>
        private const int OLD_INUM_OFFSET = OPERATION_OFFSET + OPERATION_LEN;

        private const int NEW_INUM_OFFSET = OLD_INUM_OFFSET + BytePacker.INT_LEN;

        private const int TYPE_OFFSET = NEW_INUM_OFFSET + BytePacker.INT_LEN;
        private const int TYPE_LEN = 2;

        private const int SYMBOL_OFFSET = TYPE_OFFSET + TYPE_LEN;
        /// <summary>
        /// SYMBOL_LEN is never read. The symbol is unpacked from SYMBOL_OFFSET to the end of its
        /// string, so its length does not come from this constant.
        /// </summary>
        private const int SYMBOL_LEN = 2;
        #endregion
        #region Constructors

        internal SymbolChangeNotice(byte[] msg) : base(msg) { }
        
        #endregion
        #region properties

        internal OperationType OpType
        {
            get
            {
                // From asapFFMsgs.h
                //	SYMBOL_CLEAR   0	// Just this inum's data should be  cleared
                //	SYMBOL_CLEARALL  1	// All inum's DB should be cleared
                //	SYMBOL_ADD	  2	// An inum's data should be discarded, and symbol added to the appropriate tradable
                //	SYMBOL_DELETE   3	// An inum's data should be removed, and symbol deleted from the appropriate tradable file
                //	SYMBOL_CHANGE   4	// A symbol is being deleted, another is being added where the deleted one was in its exchange
                int opI = BytePacker.unpack2ByteNum(Bytes, OPERATION_OFFSET);
                // Wire values outside 0 to 4 map to UNKNOWN instead of being cast, so a new server
                // operation code cannot produce an undefined enum value.
                switch (opI)
                {
                    case 0: return OperationType.CLEAR;
                    case 1: return OperationType.CLEAR_ALL;
                    case 2: return OperationType.ADD;
                    case 3: return OperationType.DELETE;
                    case 4: return OperationType.CHANGE;
                    default: return OperationType.UNKNOWN;
                }
            }
        }

        internal String Operation
        {
            get
            {
                // The packet is decoded on every read. Nothing is cached here.
                OperationType opType = OpType;
                switch (opType)
                {
                    case OperationType.CLEAR: return "Clear";
                    case OperationType.CLEAR_ALL: return "Clear All";
                    case OperationType.ADD: return "Add";
                    case OperationType.DELETE: return "Delete";
                    case OperationType.CHANGE: return "Change";
                    default: return "UNKNOWN OPERATION?!";
                }
            }
        }

        internal int OldInum
        {
            get { return BytePacker.unpack4ByteNum(Bytes, OLD_INUM_OFFSET); }
        }

        internal int NewInum
        {
            get { return BytePacker.unpack4ByteNum(Bytes, NEW_INUM_OFFSET); }
        }

        internal int Type
        {
            get { return BytePacker.unpack2ByteNum(Bytes, TYPE_OFFSET); }
        }

        /// <summary>
        /// Takes the symbol string from the packet.
        /// </summary>
        internal String Symbol
        {
            get
            {
                String sym = BytePacker.unpackString(Bytes, SYMBOL_OFFSET);
                return sym;
            }
        }

        #endregion
        
        #region Methods

        public override String ToString()
        {
            // Reading the string decodes the operation, both inums and the symbol from the packet
            // bytes.
            String txt = "SymbolChangeNotice [Symbol: " + Symbol + " Op: " + Operation
                    + ", Old: " + Convert.ToString(OldInum)
                    + ", New: " + Convert.ToString(NewInum)
                    + ", " + base.ToString() + "]";
            return txt;
        }

        #endregion
    }
}
