/*
 * Builds bar-data messages of type BAR_RSP. Each PackedBar turns one bar into a 28-byte record,
 * and the constructors copy records back to back after the header. The list constructor packs a
 * slice chosen by startIndex and count. It switches QData to the last value once that slice
 * reaches the end of the list. The single-bar constructor always marks its one record as last, and
 * the byte[] constructor wraps bytes that were already received.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ApplyBarsDataRqst : BaseClientSynchRqst
    {

        /// <summary>
        /// Read and written only through InitRqst; no code in this class reads it.
        /// </summary>
        private ApplyBarsInitRqst initRqst = null;
        const int DATA_OFFSET = HEADER_LEN;
        const int RQST_DATA_QDATA = 0;
        const int RQST_DATA_QDATA_LAST = 3;
        /// <summary>
        /// Seven 4-byte fields per bar: time, low, open, high, close, tick count or volume, and
        /// open interest, so 7 * 4 = 28.
        /// </summary>
        internal const int BAR_LEN = 28;
        internal const int MAX_BAR_COUNT = 35;

        internal class PackedBar
        {
            private byte[] packedValue;
            private DateTime time;

            /// <summary>
            /// isDate picks which AspenDate conversion fills the first 4 bytes. The price order on
            /// the wire is low, open, high, close, which differs from the parameter order. dt is
            /// also kept unpacked in time so callers can read it without decoding.
            /// </summary>
            internal PackedBar(DateTime dt, bool isDate, int open, int high, int low, int close, int tickCountVol, int openInt)
            {
                packedValue=new byte[BAR_LEN];
                time = dt;
                if (isDate)
                {
                    BytePacker.pack4ByteNum(this.packedValue, 0, (int)AspenDate.getDateMinsSince1900(dt));
                }
                else
                {
                    BytePacker.pack4ByteNum(this.packedValue, 0, (int)AspenDate.getMinsSince1900(dt));
                } 
                BytePacker.pack4ByteNum(packedValue, 4, low);
                BytePacker.pack4ByteNum(packedValue, 8, open);
                BytePacker.pack4ByteNum(packedValue, 12, high);
                BytePacker.pack4ByteNum(packedValue, 16, close);
                BytePacker.pack4ByteNum(packedValue, 20, tickCountVol);
                BytePacker.pack4ByteNum(packedValue, 24, openInt);
            }
            
            internal byte[] PackedValue
            {
                get
                {
                    return packedValue;
                }
            }

            internal DateTime Time
            {
                get
                {
                    return time;
                }
            }
        }

        internal ApplyBarsDataRqst(byte[] msg)
            : base(msg)
        { 
        }

        internal ApplyBarsInitRqst InitRqst
        {
            get
            {
                return initRqst;
            }
            set
            {
                initRqst = value;
            }
        }

        /// <summary>
        /// The message length is DATA_OFFSET + count * 28. Example: with 50 bars, startIndex 35 and
        /// count 15, it packs list entries 35..49; 35 + 15 &gt;= 50, so QData becomes
        /// RQST_DATA_QDATA_LAST. startIndex + count must not exceed packedBars.Count, or the list
        /// indexer throws.
        /// </summary>
        internal ApplyBarsDataRqst(List<PackedBar> packedBars, int startIndex, int count)
            : base(DATA_OFFSET+count*BAR_LEN, ClientMsgType.BAR_RSP, RQST_DATA_QDATA, 1)
        {
            for (int i = 0; i < count; i++)
            {
                int curIndex = startIndex + i;
                packBars(i, packedBars[curIndex]);
            }
            if (startIndex + count >= packedBars.Count)
            {
                QData = RQST_DATA_QDATA_LAST;
            }
        }

        internal ApplyBarsDataRqst(PackedBar packedBar)
            : base(DATA_OFFSET + BAR_LEN, ClientMsgType.BAR_RSP, RQST_DATA_QDATA_LAST, 1)
        {
            packBars(0, packedBar);
        }

        private void packBars(int index, PackedBar packedBar)
        {
            // Record i starts at DATA_OFFSET + i * 28; for example, index 2 starts 56 bytes after
            // the header.
            int curPos = DATA_OFFSET + index * BAR_LEN;
            Array.Copy(packedBar.PackedValue, 0, Bytes, curPos, BAR_LEN);
        }
    }
}
