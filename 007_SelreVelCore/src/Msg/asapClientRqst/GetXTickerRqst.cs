/*
 * Packs a GET_XTICKER request in a fixed order: ID (2 bytes), flags (4), cTimer (2), iTimer (4),
 * rTimer (2) and type (2). An 8-byte EXP area follows, then the inlist string. Flags is read back
 * from the packed bytes, while the handler ID is held only in a field.
 */
using System;

using SelreVel.Core.API.XTicker;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class GetXTickerRqst : BaseClientSynchRqst
    {
        private const int ID_OFFSET = FIRST_DATA_OFFSET;
        private const int ID_LEN = 2;
        private const int FLAGS_OFFSET = ID_OFFSET + ID_LEN;
        private const int FLAGS_LEN = 4;
        private const int CTIMER_OFFSET = FLAGS_OFFSET + FLAGS_LEN;
        private const int CTIMER_LEN = 2;
        private const int ITIMER_OFFSET = CTIMER_OFFSET + CTIMER_LEN;
        private const int ITIMER_LEN = 4;
        private const int RTIMER_OFFSET = ITIMER_OFFSET + ITIMER_LEN;
        private const int RTIMER_LEN = 2;
        private const int TYPE_OFFSET = RTIMER_OFFSET + RTIMER_LEN;
        private const int TYPE_LEN = 2;
        /// <summary>
        /// The 8 EXP bytes are reserved in the layout but no value is written into them here.
        /// </summary>
        private const int EXP_OFFSET = TYPE_OFFSET + TYPE_LEN;
        private const int EXP_LEN = 8;
        private const int INLIST_OFFSET = EXP_OFFSET + EXP_LEN;

        private int handlerID;

        /// <summary>
        /// The length allows inlist.Length + 1 bytes for the string, and writeString is given
        /// inlist.Length.
        /// </summary>
        internal GetXTickerRqst(int xtickerID, int flags,
            int cTimer, int iTimer, int rTimer, int type,
            String inlist, XTickerHandler handler)
            : base(INLIST_OFFSET + inlist.Length + 1, ClientMsgType.GET_XTICKER, 0, 1)
        {
            BytePacker.pack2ByteNum(Bytes, ID_OFFSET, xtickerID);
            BytePacker.pack4ByteNum(Bytes, FLAGS_OFFSET, flags);
            BytePacker.pack2ByteNum(Bytes, CTIMER_OFFSET, cTimer);
            BytePacker.pack4ByteNum(Bytes, ITIMER_OFFSET, iTimer);
            BytePacker.pack2ByteNum(Bytes, RTIMER_OFFSET, rTimer);
            BytePacker.pack2ByteNum(Bytes, TYPE_OFFSET, type);
            BytePacker.writeString(Bytes, inlist, INLIST_OFFSET, inlist.Length);
            handlerID = handler.ID;

        }

        /// <summary>
        /// Decoded from the message bytes on each access rather than from a stored field.
        /// </summary>
        internal int Flags
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, FLAGS_OFFSET);
            }
        }

        internal int HandlerID
        {
            get
            {
                return handlerID;
            }
        }
    }
}
