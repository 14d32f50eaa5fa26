/*
 * Decodes a fixed-layout server information reply. Every field sits at a constant offset after the
 * shared header, so there is no count or separator to walk. Each property unpacks its bytes on
 * demand, and the 4-byte time value becomes a DateTime through AspenDate as a minute count.
 * ToString prints a short summary only when the base class reports success.
 */
using
    System;
using
    System.Text;
using
    AM.SelreVel.Core.API.TimeServices;
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    //  format for pGET_SVR_INFO responses
    //  these responses have no zero separator or count
    //  as they have fixed length fields
    //

    /// <summary>
    /// format for pGET_SVR_INFO responses
    /// </summary>
    internal class GetServerInfoResp : BaseServerSynchResp
    {
        private const int FEED_OFFSET = ASAP_ASSIGNED_LEN;

        private const int FEED_LEN = 2;

        private const int IDAY_BAR_WIDTH_OFFSET = ASAP_ASSIGNED_LEN + 2;

        private const int IDAY_BAR_WIDTH_LEN = 2;

        private const int TZ_OFFSET = ASAP_ASSIGNED_LEN + 4;

        private const int TZ_LEN = 2;

        private const int TZTEXT_SIZE_OFFSET = ASAP_ASSIGNED_LEN + 6;

        private const int TZTEXT_SIZE_LEN = 2;

        /// <summary>
        /// This 4-byte field at +8 pushes the time value to +12.
        /// </summary>
        private const int SERVICE_MAP_OFFSET = ASAP_ASSIGNED_LEN + 8;

        private const int SERVICE_MAP_LEN = 4;

        private const int TIME_OFFSET = ASAP_ASSIGNED_LEN + 12;

        private const int TIME_LEN = 4;

        /// <summary>
        /// The 2-byte seconds field at +16 is not combined into Time; only the minutes value is
        /// used there.
        /// </summary>
        private const int SECONDS_OFFSET = ASAP_ASSIGNED_LEN + 16;

        private const int SECONDS_LEN = 2;

        private const int ARES_OFFSET = ASAP_ASSIGNED_LEN + 18;

        private const int ARES_LEN = 2;

        /// <summary>
        /// The 9 name bytes plus 1 pad byte occupy +20 through +29, which is why SYSTEM_ID_OFFSET
        /// is +30.
        /// </summary>
        private const int SERVER_NAME_OFFSET = ASAP_ASSIGNED_LEN + 20;

        private const int SERVER_NAME_LEN = 9;

        private const int PAD_LEN = 1;

        private const int SYSTEM_ID_OFFSET = ASAP_ASSIGNED_LEN + 30;

        private const int SYSTEM_ID_LEN = 4;

        private const int ARES_SERVER_NUMBER_OFFSET = ASAP_ASSIGNED_LEN + 34;

        private const int ARES_SERVER_NUMBER_LEN = 2;

        private const int MAX_USER_PROFILES_OFFSET = ASAP_ASSIGNED_LEN + 36;

        private const int MAX_USER_PROFILES_LEN = 2;

        private const int MAX_ACTIVE_OFFSET = ASAP_ASSIGNED_LEN + 38;

        private const int MAX_ACTIVE_LEN = 2;

        private const int WATCH_LIST_LIMIT_OFFSET = ASAP_ASSIGNED_LEN + 40;

        private const int WATCH_LIST_LIMIT_LEN = 4;

        /// <summary>
        /// This is the last field and covers +44 through +47, so a complete reply is at least
        /// ASAP_ASSIGNED_LEN + 48 bytes.
        /// </summary>
        private const int PERMANENT_WATCH_LIST_OFFSET = ASAP_ASSIGNED_LEN + 44;

        private const int PERMANENT_WATCH_LIST_LEN = 4;

        internal GetServerInfoResp(byte[] msg) : base(msg)
        {
        }

        //------------------------------------------------------------

        internal int Feed => BytePacker.unpack2ByteNum(Bytes, FEED_OFFSET);

        internal int IDayBarWidth => BytePacker.unpack2ByteNum(Bytes, IDAY_BAR_WIDTH_OFFSET);

        internal int TZ => BytePacker.unpack2ByteNum(Bytes, TZ_OFFSET);

        internal int TZTextSize => BytePacker.unpack2ByteNum(Bytes, TZTEXT_SIZE_OFFSET);

        internal int ServiceMap => BytePacker.unpack4ByteNum(Bytes, SERVICE_MAP_OFFSET);

        private int TimeInt => BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET);

        internal DateTime Time => AspenDate.minsSince1900Factory(TimeInt);

        internal int ARESType => BytePacker.unpack2ByteNum(Bytes, ARES_OFFSET);

        /// <summary>
        /// Reads a string starting at +20. Its extent is decided by BytePacker.unpackString, not by
        /// SERVER_NAME_LEN.
        /// </summary>
        internal string ServerName => BytePacker.unpackString(Bytes, SERVER_NAME_OFFSET);

        /// <summary>
        /// The cast to uint makes a value with the top bit set read as a large positive number
        /// rather than a negative one.
        /// </summary>
        internal uint SystemID => (uint) BytePacker.unpack4ByteNum(Bytes, SYSTEM_ID_OFFSET);

        internal int ARESServerNumber => BytePacker.unpack2ByteNum(Bytes, ARES_SERVER_NUMBER_OFFSET);

        internal int MaxProfiles => BytePacker.unpack2ByteNum(Bytes, MAX_USER_PROFILES_OFFSET);

        internal int MaxUserConnections => BytePacker.unpack2ByteNum(Bytes, MAX_ACTIVE_OFFSET);

        internal int WatchListLimit => BytePacker.unpack4ByteNum(Bytes, WATCH_LIST_LIMIT_OFFSET);

        internal int PermanentWatchListLimit => BytePacker.unpack4ByteNum(Bytes, PERMANENT_WATCH_LIST_OFFSET);

        public override string ToString()
        {
            var ret = new StringBuilder("ServerInfoResp [");
            // On a failed reply the payload fields are skipped and only the base description is
            // printed.
            if (wasSuccessful())
            {
                // Feed is shown in hexadecimal, so 255 prints as "0xff".
                ret.Append("Feed: 0x" + Convert.ToString(Feed, 16) + ", ");
                ret.Append("SrvName: " + ServerName + ", ");
                ret.Append("MaxProfs: " + MaxProfiles + ", ");
                ret.Append("MaxConns: " + MaxUserConnections + ", ");
            }

            ret.Append(base.ToString() + "]");

            return ret.ToString();
        }
    }
}
