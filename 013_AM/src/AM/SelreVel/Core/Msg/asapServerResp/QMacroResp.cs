/*
 * Reads one segment of a macro reply: a flag byte that marks whether the data is compressed, then
 * the segment bytes. The base signal bit marks the end of the segment.
 */
using
    System;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    internal class QMacroResp : BaseServerSynchResp
    {
        private const int DATA_OFFSET = ASAP_ASSIGNED_LEN;

        private const int IS_LITERAL_OFFSET = ASAP_ASSIGNED_LEN;

        private const int IS_LITERAL_LEN = 1;

        private const int DATA_SEGMENT_OFFSET = ASAP_ASSIGNED_LEN + 1;

        internal QMacroResp(byte[] msg) : base(msg)
        {
        }

        /// <summary>
        /// Reads 4 bytes starting at the same position as the flag byte.
        /// </summary>
        internal int DataLength  => BytePacker.unpack4ByteNum(Bytes, DATA_OFFSET);

        internal bool  EndOfSegment => SignalBit;

        internal byte[] PartialSegment
        {
            get
            {
                var len = Bytes.Length - DATA_SEGMENT_OFFSET;
                var ret = new byte[len];
                // A new copy is made on every access; nothing is cached.
                Array.Copy(Bytes, DATA_SEGMENT_OFFSET, ret, 0, len);

                return ret;
            }
        }

        /// <summary>
        /// A flag byte of 0 means compressed, and any other value means not compressed.
        /// </summary>
        internal bool Compressed => Bytes[DATA_OFFSET] == 0;

    }
}
