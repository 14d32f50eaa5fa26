/*
 * Reads a bar-data response in one of two shapes. The first is a 23-byte header holding a 4-byte
 * next start time in minutes since 1900 and a 2-byte count. The second is a data packet whose
 * bytes from offset 17 on are compressed. getDataInt, getDataLong and getTimes each decompress
 * that payload afresh with AGCompression and split it into 4-byte values, read as signed ints, as
 * unsigned values held in longs, or as dates. ToString chooses a reading from the message length.
 */
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;
using System;
using System.Reflection;
using System.Text;
using AspenLogging = SelreVel.Logging;

namespace SelreVel.Core.Msg.asapServerResp
{
    internal class GetBarsResp : BaseServerSynchResp
    {
        /// <summary>
        /// Both shapes start their content at offset 17, so DATA_OFFSET and NEXT_START_TIME_OFFSET
        /// coincide.
        /// </summary>
        private const int DATA_OFFSET = 17;

        private const int NEXT_START_TIME_OFFSET = 17;
        private const int NEXT_START_TIME_LEN = 4;

        private const int COUNT_OFFSET = NEXT_START_TIME_OFFSET + NEXT_START_TIME_LEN;
        private const int COUNT_LEN = 2;

        /// <summary>
        /// 17 + 4 + 2 = 23, the length of a header-only message.
        /// </summary>
        internal const int GET_BARS_RESP_LEN = 23;

        private const int INT_LEN = 4;
        private const int DATE_TIME_LEN = INT_LEN;

        static readonly AspenLogging.ILog log =
        AspenLogging.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal GetBarsResp(byte[] msg) : base(msg) { }

        /// <summary>
        /// Returns the date time of when the next packet in the message
        /// must be sent
        /// </summary>
        internal DateTime NextStartTime
        {
            get
            {
                int exMin = BytePacker.unpack4ByteNum(Bytes, NEXT_START_TIME_OFFSET);
                // 0 maps to DateTime.MinValue rather than being passed to the date factory.
                if (exMin == 0)
                {
                    return DateTime.MinValue;
                }
                return AspenDate.minsSince1900Factory(exMin);
            }
        }

        internal uint Count
        {
            get
            {
                return (uint)BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
        }

        /// <summary>
        /// Decompresses on every call, so reading both the values and the times decompresses twice.
        /// </summary>
        private byte[] getUncompressedData()
        {
            byte[] data = new byte[Bytes.Length - DATA_OFFSET];
            Array.Copy(Bytes, DATA_OFFSET, data, 0, data.Length);
            AGCompression compress = new AGCompression();
            return compress.uncompressedData(data);
        }
        internal int[] getDataInt()
        {
            byte[] data = getUncompressedData();
            // Trailing bytes that do not fill 4 are dropped; 10 bytes give 2 values.
            int[] rtn = new int[data.Length / INT_LEN];
            for (int i = 0, n = 0; i < rtn.Length; ++i, n += 4)
            {
                rtn[i] = BytePacker.unpack4ByteNum(data, n);
            }
            return rtn;
        }

        internal long[] getDataLong()
        {
            byte[] data = getUncompressedData();
            long[] rtn = new long[data.Length / INT_LEN];
            for (int i = 0, n = 0; i < rtn.Length; ++i, n += 4)
            {
                // Casting to uint before widening keeps the top bit as magnitude, so 0xFFFFFFFF
                // becomes 4294967295 rather than -1.
                rtn[i] = (uint)BytePacker.unpack4ByteNum(data, n);
            }
            return rtn;
        }

        internal DateTime[] getTimes(bool useDate)
        {
            byte[] data = getUncompressedData();
            DateTime[] rtn = new DateTime[data.Length / INT_LEN];
            if (useDate)
            { //daily
                for (int i = 0, n = 0; i < rtn.Length; ++i, n += 4)
                {
                    int intDate = BytePacker.unpack4ByteNum(data, n);
                    // Daily values are still in minutes and are divided by 1440 into whole days;
                    // 2880 gives day 2, and any part of a day is dropped.
                    rtn[i] = AspenDate.daysSince1900Factory(intDate / (60 * 24));
                }
            }
            else
            {
                for (int i = 0, n = 0; i < rtn.Length; ++i, n += 4)
                {
                    int intDate = BytePacker.unpack4ByteNum(data, n);
                    rtn[i] = AspenDate.minsSince1900Factory(intDate);
                }
            }

            return rtn;
        }
        public override string ToString()
        {

            // Only an exact 23-byte message is treated as a header; anything else is decompressed
            // and its times read as minutes.
            if (Bytes.Length == GET_BARS_RESP_LEN)
            {
                StringBuilder b2 = new StringBuilder("GetBarsResp header[");
                b2.Append("NextStartTime: " + NextStartTime + ", ");
                b2.Append("Count: " + Count + ", ");
                b2.Append(" " + base.ToString() + "]");
                return b2.ToString();
            }
            StringBuilder b = new StringBuilder("GetBarsResp data[ Vals:");
            int[] vals = getDataInt();
            foreach (int v in vals)
            {
                b.Append(" " + v);
            }
            b.Append(" Times:");
            DateTime[] times = getTimes(false);
            foreach (DateTime t in times)
            {
                b.Append(" " + t);
            }
            b.Append(" " + base.ToString() + "]");
            return b.ToString();

        }
    }
}
