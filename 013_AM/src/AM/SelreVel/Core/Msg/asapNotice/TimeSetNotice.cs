/*
 * Reads a time-set notice: a 4-byte minutes count at the start of the notice data, then a 2-byte
 * seconds count. The two are combined into a DateTime by AspenDate.minsSince1900Factory.
 */
using System;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;
namespace AM.SelreVel.Core.Msg.asapNotice
{
    internal class TimeSetNotice : BaseServerNotice
    {
        #region Constants
        private const int MINUTES_OFFSET = NOTICE_DATA_OFFSET;
        private const int MINUTES_LEN = BytePacker.INT_LEN;

        /// <summary>
        /// Seconds start right after the four minutes bytes.
        /// </summary>
        private const int SECONDS_OFFSET = MINUTES_OFFSET + MINUTES_LEN;
        private const int SECONDS_LEN = BytePacker.SHORT_LEN;
        #endregion
        #region Constructors
        internal TimeSetNotice(byte[] msg) : base(msg) { }
        #endregion
        #region Properties
        internal int Minutes
        {
            get { return BytePacker.unpack4ByteNum(Bytes, MINUTES_OFFSET); }
        }

        internal int Seconds
        {
            get { return BytePacker.unpack2ByteNum(Bytes, SECONDS_OFFSET); }
        }

        /// <summary>
        /// Decoded again from Bytes on every access; nothing is cached.
        /// </summary>
        internal DateTime Time
        {
            get { return AspenDate.minsSince1900Factory(Minutes, Seconds); }
        }
        #endregion
        #region Methods
        public override String ToString()
        {
            return "TimeSetNotice minutes:" + Minutes.ToString() + ", seconds:" + Seconds.ToString() + " " + base.ToString();
        }
        #endregion
    }
}
