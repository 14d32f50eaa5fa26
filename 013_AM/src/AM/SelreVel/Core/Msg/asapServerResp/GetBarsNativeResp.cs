using System;
using System.Collections.Generic;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// Contains the response to a RT_GET_BARS_NATIVE.
    /// There are three forms of this packet.
    /// 
    /// GetBarsNativeResp(int error, int flag, string requestID, DateTime nextTime, string symbol, uint count, int seqOfNative)
    /// ==============================
    /// create a packet with the following format:
    ///<pre>
    /// +-------------------------------------------------+
    ///  packet header
    /// +-------------------------------------------------+
    ///  error      (2 bytes)
    ///  flag       (2 bytes)
    ///  count      (2 bytes)
    ///  requestID  (33 bytes)
    ///  nextTime   (4 bytes, minutes since 1/1/1900)
    ///  symbol     (null terminated)
    /// +-------------------------------------------------+
    /// </pre>
    ///
    /// GetBarsNativeResp(List of int timeSeries, int seqOfNative)
    /// ==========================
    /// create a packet with the following format:
    ///<pre>
    /// +-------------------------------------------------+
    ///  packet header
    /// +-------------------------------------------------+
    ///  timeSeries (4 bytes per bar)
    /// +-------------------------------------------------+
    /// </pre>
    ///
    /// GetBarsNativeResp(string str, int seqOfNative)
    /// ==========================
    /// create a packet that carries a '|'-separated string after the flag field.
    internal class GetBarsNativeResp : BaseServerSynchResp
    {
        /// <summary>
        /// The fixed header ends at byte 17, so every payload form starts here; ERROR_OFFSET shares
        /// the value because error is the first field of the reply form.
        /// </summary>
        private const int DATA_OFFSET = 17;
        private const int ERROR_OFFSET = 17;
        private const int ERROR_LEN = 2;
        private const int FLAG_OFFSET = 19;
        private const int FLAG_LEN = 2;
        private const int COUNT_OFFSET = 21;
        private const int COUNT_LEN = 2;
        private const int REQUEST_ID_OFFSET = 23;
        private const int REQUEST_ID_LEN = 33;
        private const int NEXTTIME_OFFSET = 56;
        private const int NEXTTIME_LEN = 4;
        private const int SYMBOL_OFFSET = 60;

        /// <summary>
        /// Evaluates to 60, the offset where the symbol starts; the constructor adds the symbol
        /// length plus one terminator byte, so "IBM" gives a 64-byte packet.
        /// </summary>
        private const int GET_BARS_NATIVE_RESP_LEN = 17 + 33 + 4 + 2 + 2 + 2; //(error, flag, requestID, nextTime[4], symbol, count);
        private const int DATA_LEN = 4;

        /// <summary>
        /// Wraps a received packet; the field accessors decode the buffer on demand.
        /// </summary>
        internal GetBarsNativeResp(byte[] msg)
            : base(msg)
        {
        }

        // Creates a new response packet
        // error,
        // flag,
        // requestID,
        // nextTime,
        // symbol,
        // count.
        internal GetBarsNativeResp(int error, int flag, string requestID, DateTime nextTime, string symbol, uint count, int seqOfNative)
            : base(GET_BARS_NATIVE_RESP_LEN + symbol.Length + 1, seqOfNative)
        {
            // The setter copies only the ASCII characters; the extra byte counted in the base
            // length is left for the terminator.
            Symbol = symbol;
            NextTime = nextTime;
            RequestID = requestID;
            Flag = flag;
            Error = error;
            // Count is written as 2 bytes, so only the low 16 bits of the value go on the wire.
            Count = count;
        }

        // Creates a new response packet with the time series
        internal GetBarsNativeResp(List<int> timeSeries, int seqOfNative)
            : base(DATA_OFFSET + timeSeries.Count * DATA_LEN, seqOfNative)
        {
            TimeSeries = timeSeries;
        }

        // Constructs a packet that carries a '|'-separated string.
        internal GetBarsNativeResp(string str, int seqOfNative) : base(COUNT_OFFSET + str.Length, seqOfNative)
        {
            BytePacker.writeString(Bytes, str, COUNT_OFFSET, str.Length + 1);
            string tempStr = BytePacker.unpackString(Bytes, COUNT_OFFSET);
            char[] parseStr = { '|' };
            string[] packedStrArr = tempStr.Split(parseStr);
            // The sequence number is set again here after the string has been written.
            Seqnum = seqOfNative;
        }


        // Sets and gets timestamps in each bar as native aspen values (minutes since 1/1/1900).
        internal List<int> TimeSeries
        {
            get
            {
                // Any trailing bytes short of a full 4-byte slot are ignored, e.g. 31 bytes give
                // (31 - 17) / 4 = 3 items.
                int numItems = (Bytes.Length - DATA_OFFSET) / DATA_LEN;
                int[] time = new int[numItems];
                List<int> time_list = new List<int>();
                for (int i = 0; i < numItems; ++i)
                {
                    time[i] = BytePacker.unpack4ByteNum(Bytes, DATA_OFFSET + (i * DATA_LEN));
                    time_list.Add(time[i]);
                }
                return time_list;
            }
            set
            {
                // Writes only the slots the list covers; the buffer must already be large enough
                // for value.Count entries.
                for (int i = 0; i < value.Count; i++)
                {
                    BytePacker.pack4ByteNum(Bytes, DATA_OFFSET + (i * DATA_LEN), (uint)value[i]);
                }
            }
        }
        // Gets the '|'-separated entries of a string packet.
        internal List<string> TimeSeriesString
        {
            get
            {
                // The string runs up to its null terminator; an empty string gives a list with one
                // empty entry.
                string tempStr = BytePacker.unpackString(Bytes, COUNT_OFFSET);
                char[] parseStr = { '|' };
                string[] packedStrArr = tempStr.Split(parseStr);
                List<string> list = new List<string>(packedStrArr);
                return list;
            }
        }

        // Returns timeSeries as .net DateTime objects.
        internal DateTime[] getTimesNative(bool useDate)
        {
            int numItems = (Bytes.Length - DATA_OFFSET) / DATA_LEN;
            DateTime[] perioddate = new DateTime[numItems];
            if (useDate)
            {
                // Use days since 1/1/1900.
                for (int i = 0, offset = DATA_OFFSET; i < perioddate.Length; i++, offset += DATA_LEN)
                {
                    int temp = BytePacker.unpack4ByteNum(Bytes, offset);
                    // Integer division truncates, e.g. 2879 minutes gives day 1, not day 2.
                    perioddate[i] = AspenDate.daysSince1900Factory(temp / 1440);
                }
            }
            else
            {
                // Use minutes since 1/1/1900.
                for (int i = 0, offset = DATA_OFFSET; i < perioddate.Length; i++, offset += DATA_LEN)
                {
                    int temp = BytePacker.unpack4ByteNum(Bytes, offset);
                    perioddate[i] = AspenDate.minsSince1900Factory(temp);
                }
            }
            return perioddate;
        }

        // Sets and gets the symbol field as a string.
        internal string Symbol
        {
            get
            {
                return BytePacker.unpackString(Bytes, SYMBOL_OFFSET);
            }
            set
            {
                byte[] temp = System.Text.Encoding.ASCII.GetBytes(value.ToCharArray());
                Array.Copy(temp, 0, Bytes, SYMBOL_OFFSET, temp.Length);
            }
        }

        // Sets and gets the request id.
        internal string RequestID
        {
            get
            {
                return BytePacker.unpackString(Bytes, REQUEST_ID_OFFSET);
            }
            set
            {
                byte[] temp = System.Text.Encoding.ASCII.GetBytes(value.ToCharArray());
                Array.Copy(temp, 0, Bytes, REQUEST_ID_OFFSET, temp.Length);
            }
        }

        // Sets and gets the next time as a .net DateTime object.
        internal DateTime NextTime
        {
            get
            {
                int temp = BytePacker.unpack4ByteNum(Bytes, NEXTTIME_OFFSET);
                return AspenDate.minsSince1900Factory(temp);
            }
            set
            {
                // Stored as an unsigned 4-byte minute count since 1/1/1900.
                uint temp = (uint)AspenDate.getMinsSince1900(value);
                BytePacker.pack4ByteNum(Bytes, NEXTTIME_OFFSET, temp);
            }
        }

        // Sets and gets the error field.
        internal int Error
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, ERROR_OFFSET);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, ERROR_OFFSET, value);
            }
        }

        // Sets and gets the flag field.
        internal int Flag
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, FLAG_OFFSET);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, FLAG_OFFSET, value);
            }
        }

        // Sets and gets the count of the number of price qoutes in the request.
        internal uint Count
        {
            get
            {
                return (uint)BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
            }
            set
            {
                BytePacker.pack2ByteNum(Bytes, COUNT_OFFSET, value);
            }
        }
    }
}
