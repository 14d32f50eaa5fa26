/*
 * Decodes a GetTicks reply, which takes one of two shapes told apart by length. A 29-byte reply,
 * or a 27-byte one without NextBlock, carries paging fields after the 17-byte header. These are
 * start index, count, final flag, next start time and next block. Any other length carries a
 * compressed data block after the header. getPrices, getVolumes, getTimes and getBates uncompress
 * it again on every call. They then read count values from offset 0, where count comes from the
 * caller and is often taken from an earlier header reply. The header getters read fixed offsets
 * whatever the shape, so they are only meaningful on the header form.
 */
using System;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.Util;


namespace SelreVel.Core.Msg.asapServerResp
{
    internal class GetTicksResp : BaseServerSynchResp
    {
        private const int DATA_OFFSET = 17;
        private const int START_INDEX_OFFSET = DATA_OFFSET;
        private const int START_INDEX_LEN = 2;
        private const int COUNT_OFFSET = START_INDEX_OFFSET + START_INDEX_LEN;
        private const int COUNT_LEN = 2;
        private const int IS_FINAL_OFFSET = COUNT_OFFSET + COUNT_LEN;
        private const int IS_FINAL_LEN = 2;
        private const int NEXT_START_TIME_OFFSET = IS_FINAL_OFFSET + IS_FINAL_LEN;
        private const int NEXT_START_TIME_LEN = 4;
        private const int NEXT_BLOCK_OFFSET = NEXT_START_TIME_OFFSET + NEXT_START_TIME_LEN;
        private const int NEXT_BLOCK_LEN = 2;
        /// <summary>
        /// 17 + 2 + 2 + 2 + 4 + 2 = 29 bytes.
        /// </summary>
        internal const int GET_TICKS_RESP_LEN = 17 + 2 + 2 + 2 + 4 + 2;

        private const int INT_LEN = 4;
        private const int DATE_TIME_LEN = 4;
        private const int BATE_LEN = 2;

        internal GetTicksResp(byte[] msg) : base(msg) { }

        internal uint StartIndex
        {
            get
            {
                return (uint)BytePacker.unpack2ByteNum(Bytes, START_INDEX_OFFSET);
            }
        }

        internal uint Count
        {
            get
            {
                return (uint)BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
        }

        internal bool isFinal
        {
            get
            {
                // Only the exact value 1 counts as final.
                return (BytePacker.unpack2ByteNum(Bytes, IS_FINAL_OFFSET) == 1);
            }
        }

        internal DateTime NextStartTime
        {
            get
            {
                int time = BytePacker.unpack4ByteNum(Bytes, NEXT_START_TIME_OFFSET);
                // A time of 0 means no next start and maps to DateTime.MinValue. Any other value
                // goes through AspenDate.minsSince1900Factory.
                if (time == 0)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return AspenDate.minsSince1900Factory(time);
                }
            }
        }

        internal uint NextBlock
        {
            get
            {
                // Only the full 29-byte form carries this field; the 27-byte form answers 0.
                if (Bytes.Length != GET_TICKS_RESP_LEN)
                {
                    return 0;
                }
                else
                {
                    return (uint)BytePacker.unpack2ByteNum(Bytes, NEXT_BLOCK_OFFSET);
                }
            }
        }

        private byte[] getUncompressedData()
        {
            // Everything after the header is passed to AGCompression, with no paging fields
            // skipped.
            int dataLen = Bytes.Length - DATA_OFFSET;
            byte[] dataBytes = new byte[dataLen];
            Array.Copy(Bytes, DATA_OFFSET, dataBytes, 0, dataBytes.Length);
            AGCompression comp = new AGCompression();
            return comp.uncompressedData(dataBytes);
        }

        /// <summary>
        /// Reads count 4-byte values at 0, 4, 8 and so on. Instrument.NoNum becomes 0. The
        /// uncompressed data must hold at least count × 4 bytes.
        /// </summary>
        private int[] getDataInt(uint count)
        {
            byte[] uncompressed = getUncompressedData();
            int[] array = new int[count];
            int i = 0;
            for (int byteIndex = 0; i < array.Length; i++, byteIndex += INT_LEN)
            {
                int num = BytePacker.unpack4ByteNum(uncompressed, byteIndex);
                if (num == Instrument.NoNum)
                {
                    num = 0;
                }
                array[i] = num;
            }
            return array;
        }

        /// <summary>
        /// Values are read as 4-byte numbers and widened to long. NoNum is compared after widening
        /// and becomes 0.
        /// </summary>
        private long[] getDataLong(uint count)
        {
            byte[] uncompressed = getUncompressedData();
            long[] array = new long[count];
            int i = 0;
            for (int byteIndex = 0; i < array.Length; i++, byteIndex += INT_LEN)
            {
                long num = BytePacker.unpack4ByteNum(uncompressed, byteIndex);
                if (num == Instrument.NoNum)
                {
                    num = 0;
                }
                array[i] = num;
            }
            return array;
        }

        internal int[] getPrices(uint count)
        {
            return getDataInt(count);
        }

        internal long[] getVolumes(uint count)
        {
            return getDataLong(count);
        }

        /// <summary>
        /// Unlike prices and volumes, NoNum is not mapped here; every 4-byte value is converted.
        /// </summary>
        internal DateTime[] getTimes(uint count)
        {
            byte[] data = getUncompressedData();
            DateTime[] array = new DateTime[count];
            int i = 0;
            for (int byteIndex = 0; i < array.Length; i++, byteIndex += DATE_TIME_LEN)
            {
                int num = BytePacker.unpack4ByteNum(data, byteIndex);
                array[i] = AspenDate.minsSince1900Factory(num);
            }
            return array;
        }

        /// <summary>
        /// Bates are 2 bytes each, so count values use count × 2 bytes.
        /// </summary>
        internal AspenBate[] getBates(uint count)
        {
            byte[] uncompressed = getUncompressedData();
            AspenBate[] array = new AspenBate[count];
            int i = 0;
            for (int byteIndex = 0; i < array.Length; i++, byteIndex += BATE_LEN)
            {
                array[i] = new AspenBate(BytePacker.unpack2ByteNum(uncompressed, byteIndex));
            }
            return array;
        }

        public override string ToString()
        {
            // A body of any other length is compressed data, so header fields are printed only for
            // the two header lengths.
            if (Bytes.Length == GET_TICKS_RESP_LEN || Bytes.Length == GET_TICKS_RESP_LEN - NEXT_BLOCK_LEN)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("GetTicksResp [");
                sb.Append("StartIndex: " + StartIndex.ToString() + ", ");
                sb.Append("Count: " + Count.ToString() + ", ");
                sb.Append("isFinal: " + isFinal.ToString() + ", ");
                sb.Append("NextStartTime: " + NextStartTime.ToString() + ", ");
                if (Bytes.Length == GET_TICKS_RESP_LEN)
                {
                    sb.Append("NextBlock: " + NextBlock.ToString() + ", ");
                }
                sb.Append(base.ToString() + "]");
                return sb.ToString();
            }
            else
            {
                return "GetTicksResp data array";
            }
        }
    }
}
