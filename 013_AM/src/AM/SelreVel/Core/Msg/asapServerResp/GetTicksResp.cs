/*
 * Decodes the replies to a tick request, which come in two shapes. A fixed-length header message
 * gives the start index, count, final flag and next start time. A data message instead carries a
 * compressed payload after the shared header. The caller takes the count from the header and picks
 * the getter that matches the data message, and each getter decompresses the payload again on
 * every call.
 */
using
    System;
using
    System.Text;
using
    AM.SelreVel.Core.API.TimeServices;
using
    AM.SelreVel.Core.API.Util;
using
    AM.SelreVel.Core.BaseCache.Instruments;
using
    AM.SelreVel.Core.Util;

using     AM.SelreVel.Core.BaseCache;
namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// get ticks messages and responses
    /// 
    /// rebuilds tick sequence from T0 to latest cached tick
    /// </summary>
    internal class GetTicksResp : BaseServerSynchResp
    {
        private const int DATA_OFFSET = ASAP_ASSIGNED_LEN;

        /// <summary>
        /// Header fields start at the same position as the data payload because a message carries
        /// either the header or data, never both.
        /// </summary>
        private const int START_INDEX_OFFSET = ASAP_ASSIGNED_LEN;

        private const int START_INDEX_LEN = 2;

        private const int COUNT_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int COUNT_LEN = 2;

        private const int IS_FINAL_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int IS_FINAL_LEN = 2;

        private const int NEXT_START_TIME_OFFSET = ASAP_ASSIGNED_LEN + 6;

        private const int NEXT_START_TIME_LEN = 4;

        /// <summary>
        /// This is the header length, and ToString uses an exact match against it to tell a header
        /// message from a data message.
        /// </summary>
        internal const int GET_TICKS_RESP_LEN = ASAP_ASSIGNED_LEN + 4 + 2 + 4;

        private const int INT_LEN = 4;

        private const int DATE_TIME_LEN = 4;

        private const int BATE_LEN = 2;

        internal GetTicksResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------------------

        internal uint StartIndex => (uint) BytePacker.unpack2ByteNum(Bytes, START_INDEX_OFFSET);

        internal uint Count => (uint) BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);

        /// <summary>
        /// Only the value 1 counts as final; any other value, including 2, reads as false.
        /// </summary>
        internal bool isFinal => BytePacker.unpack2ByteNum(Bytes, IS_FINAL_OFFSET) == 1;

        internal DateTime NextStartTime
        {
            get
            {
                var minutes = BytePacker.unpack4ByteNum(Bytes, NEXT_START_TIME_OFFSET);
                // Zero is a sentinel for no next start time and maps to DateTime.MinValue.
                if (minutes == 0)
                {
                    return DateTime.MinValue;
                }

                return AspenDate.minsSince1900Factory(minutes);
            }
        }

        //------------------------------------------------------------------------

        private byte[] getUncompressedData()
        {
            // Copies the whole payload after the shared header and decompresses it anew; the
            // result is not cached.
            var temp = new byte[Bytes.Length - DATA_OFFSET];
            Array.Copy(Bytes, DATA_OFFSET, temp, 0, temp.Length);
            var comp = new Compression();
            return comp.uncompressedData(temp);
        }

        private int[] getDataInt(uint count)
        {
            var temp = getUncompressedData();
            var ret = new int[(int) count];
            // Reads count 4-byte values in order, so a count of 3 reads offsets 0, 4 and 8 of the
            // uncompressed buffer.
            for (int i = 0, j = 0; i < ret.Length; i++, j += INT_LEN)
            {
                var val = BytePacker.unpack4ByteNum(temp, j);
                // The instrument's no-number marker is returned as 0, so a missing value cannot be
                // told apart from a real zero.
                if (val == Instrument.NoNum)
                {
                    val = 0;
                }

                ret[i] = val;
            }

            return ret;
        }

        /// <summary>
        /// getPrices and getVolumes decode the same way; which one applies depends on which data
        /// message the caller is handling.
        /// </summary>
        internal int[] getPrices(uint count)
        {
            return getDataInt(count);
        }

        internal int[] getVolumes(uint count)
        {
            return getDataInt(count);
        }

        internal DateTime[] getTimes(uint count)
        {
            var temp = getUncompressedData();
            var ret = new DateTime[(int) count];
            for (int i = 0, j = 0; i < ret.Length; i++, j += DATE_TIME_LEN)
            {
                var rawTime = BytePacker.unpack4ByteNum(temp, j);
                // Each 4-byte value is a minute count converted by AspenDate. Zero is not treated
                // specially here, unlike in NextStartTime.
                ret[i] = AspenDate.minsSince1900Factory(rawTime);
            }

            return ret;
        }

        internal AspenBate[] getBates(uint count)
        {
            var temp = getUncompressedData();
            var ret = new AspenBate[(int) count];
            // Bates are 2 bytes each, so a count of 3 reads offsets 0, 2 and 4.
            for (int i = 0, j = 0; i < ret.Length; i++, j += BATE_LEN)
            {
                ret[i] = new AspenBate(BytePacker.unpack2ByteNum(temp, j));
            }

            return ret;
        }

        public override string ToString()
        {
            if (Bytes.Length == GET_TICKS_RESP_LEN)
            {
                var ret = new StringBuilder("GetTicksResp [");
                ret.Append("StartIndex: " + StartIndex + ", ");
                ret.Append("Count: " + Count + ", ");
                ret.Append("isFinal: " + isFinal + ", ");
                ret.Append("NextStartTime: " + NextStartTime + ", ");
                ret.Append(base.ToString() + "]");
                return ret.ToString();
            }

            return "GetTicksResp data array";
        }
    }
}
