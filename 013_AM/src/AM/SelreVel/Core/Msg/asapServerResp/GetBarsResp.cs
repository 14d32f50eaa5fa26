using System;
using System.Text;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class GetBarsResp
        : BaseServerSynchResp
    {
        const int DATA_OFFSET = 17;

        const int NEXT_START_TIME_OFFSET = 17;
        const int NEXT_START_TIME_LEN = 4; // based on actual implementation

        const int COUNT_OFFSET = 21;
        const int COUNT_LEN = 2; // based on actual implementation

        internal const int GET_BARS_RESP_LEN = 23; // effectively this is the non-compressed message length
	    const int INT_LEN = 4;  // this is the byte count of int...might be useful as a default value
	    const int DATE_TIME_LEN = INT_LEN;  // this is how many bytes are used to represent a date/time value in the ASAP Protocol

        internal GetBarsResp(byte[] msg)
            : base(msg)
        {
        }

        internal DateTime NextStartTime
        {
            get
            {
                int nst = BytePacker.unpack4ByteNum(Bytes, NEXT_START_TIME_OFFSET);
                if (nst == 0)
                {
                    return DateTime.MinValue;
                }

                return AspenDate.minsSince1900Factory(nst);
            }
        }

        internal uint Count
        {
            get
            {
                return ((uint)BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET));
            }
        }

        byte[] getUncompressedData()
        {
            byte[] msgData = new byte[Bytes.Length - DATA_OFFSET];
            Array.Copy(Bytes, DATA_OFFSET, msgData, 0, msgData.Length);

            Compression c = new Compression();

            return c.uncompressedData(msgData);
        }

        internal int[] getDataInt()
        {
            // NOTE that data may be interpreted as a mix of Ints and DateTimes depending on the FreqCode
            byte[] bytes = getUncompressedData();
            int[] data = new int[bytes.Length / sizeof(int)];
            for (int i = 0, j = 0; i < data.Length; i++, j += sizeof(int))
            {
                data[i] = BytePacker.unpack4ByteNum(bytes, j);
            }
            return (data);
        }

	    internal DateTime[] getTimes(bool useDate)
	    {
            // NOTE that data may be interpreted as a mix of Ints and DateTimes depending on the FreqCode
		    byte[] bytes = getUncompressedData();
            int count = bytes.Length / DATE_TIME_LEN;

		    DateTime[] times = new DateTime[count];

            if (useDate)
            {
                for (int i = 0, j = 0; i < count; i++, j += DATE_TIME_LEN)
                {
                    int val = BytePacker.unpack4ByteNum(bytes, j);
                    times[i] = AspenDate.daysSince1900Factory(val / 1440);
                }
            }
            else
            {
                for (int i = 0, j = 0; i < count; i++, j += DATE_TIME_LEN)
                {
                    int val = BytePacker.unpack4ByteNum(bytes, j);
                    times[i] = AspenDate.minsSince1900Factory(val);
                }
            }
		    return (times);
	    }

        public override String ToString()
        {
            if (Bytes.Length == GET_BARS_RESP_LEN)
            {
                StringBuilder buff = new StringBuilder("GetBarsResp header[");
                buff.Append("NextStartTime: " + NextStartTime + ", ");
                buff.Append("Count: " + Count + ", ");
                buff.Append(" " + base.ToString() + "]");
                return (buff.ToString());
            }
            else
            {
                StringBuilder buff = new StringBuilder("GetBarsResp data[ Vals:");
                int[] vals = getDataInt();
                foreach (int val in vals)
                {
                    buff.Append(" " + val);
                }
                buff.Append(" Times:");
                DateTime[] times = getTimes(false);
                foreach (DateTime val in times)
                {
                    buff.Append(" " + val);
                }
                buff.Append(" " + base.ToString() + "]");
                return (buff.ToString());
            }
        }
    }
}
