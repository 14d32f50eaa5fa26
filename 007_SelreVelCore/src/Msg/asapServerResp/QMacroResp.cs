using System;
using SelreVel.Core.Util;


namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// in reply to QMacroReq message.  Data may be partial.
    /// </summary>
    internal class QMacroResp : BaseServerSynchResp
    {
        private const int DATA_OFFSET = 17;
        private const int IS_LITERAL_OFFSET = DATA_OFFSET;
        private const int IS_LITERAL_LEN = 1;
        private const int DATA_SEGMENT_OFFSET = IS_LITERAL_OFFSET + IS_LITERAL_LEN;

        internal QMacroResp(byte[] msg) : base(msg) { }


        internal int DataLength
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, DATA_OFFSET);
            }
        }

        /// <summary>
        /// Last segment of logically contiguous data has been received.
        /// </summary>
        internal bool EndOfSegment
        {
            get
            {
                return SignalBit;
            }
        }

        /// <summary>
        /// All data may be in one segment response or as one of several.  
        /// </summary>
        internal byte[] PartialSegment
        {
            get
            {
                // Skips the header and the one-byte literal flag. The rest is one segment, which
                // may be only part of the whole data.
                int dataLength = Bytes.Length - DATA_SEGMENT_OFFSET;
                byte[] data = new byte[dataLength];
                Array.Copy(Bytes, DATA_SEGMENT_OFFSET, data, 0, dataLength);
                return data;
            }
        }

        internal bool Compressed
        {
            get
            {
                // A zero flag byte means the segment is compressed. A nonzero byte means it is
                // literal.
                return Bytes[DATA_OFFSET] == 0;
            }
        }
    }
}
