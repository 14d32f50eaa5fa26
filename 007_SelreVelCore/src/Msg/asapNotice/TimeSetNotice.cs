/*
 * Decodes a time-set notice made of a 4-byte minute count at offset 17 and a 2-byte seconds value
 * at offset 21. Time combines the two through AspenDate each time it is read, with no caching.
 */
using System;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class TimeSetNotice : BaseServerNotice
    {
        /// <summary>
        /// The offsets are given directly; the seconds field starts right after the 4 minute bytes,
        /// since 17 + 4 = 21.
        /// </summary>
        private const int MINUTES_OFFSET = 17; // 17-20 minutes
        private const int MINUTES_LEN = 4;
        private const int SECONDS_OFFSET = 21;
        private const int SECONDS_LEN = 2;

        internal TimeSetNotice(Byte[] msg)
            : base(msg)
        {
        }

        internal int Minutes
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, MINUTES_OFFSET);
            }
        }

        internal int Seconds
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, SECONDS_OFFSET);
            }
        }

        internal DateTime Time
        {
            get
            {
                // Unlike NewsNotice.StoryTime, a zero minute count is not special-cased here and
                // goes straight to the conversion.
                return AspenDate.minsSince1900Factory(Minutes, Seconds);
            }
        }

        public override String ToString()
        {
            return "TimeSetNotice minutes:" + Minutes + ", seconds:" + Seconds + " " + base.ToString();
        }
    }
}
