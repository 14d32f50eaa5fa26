using System;
using System.Text;

using SelreVel.Core.API.TimeServices;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Wrapper around the returned message from a GI server command.
    /// </summary>
    internal class GetServerInfoResp : BaseServerSynchResp
    {
        private const int FEED_OFFSET = 17;
        private const int FEED_LEN = 2;
        private const int IDAY_BAR_WIDTH_OFFSET = 19;
        private const int IDAY_BAR_WIDTH_LEN = 2;
        private const int TZ_OFFSET = 21;
        private const int TZ_LEN = 2;
        private const int TZTEXT_SIZE_OFFSET = 23;
        private const int TZTEXT_SIZE_LEN = 2;
        private const int SERVICE_MAP_OFFSET = 25;
        private const int SERVICE_MAP_LEN = 4;
        private const int TIME_OFFSET = 29;
        private const int TIME_LEN = 4;
        private const int SECONDS_OFFSET = 33;
        private const int SECONDS_LEN = 2;
        private const int ARES_OFFSET = 35;
        private const int ARES_LEN = 2;
        private const int SERVER_NAME_OFFSET = 37;
        /// <summary>
        /// The name takes 9 bytes plus 1 pad byte: 37 + 9 + 1 = 47, which is where the system ID
        /// starts.
        /// </summary>
        private const int SERVER_NAME_LEN = 9;
        private const int PAD_LEN = 1;
        private const int SYSTEM_ID_OFFSET = 47;
        private const int SYSTEM_ID_LEN = 4;
        private const int ARES_SERVER_NUMBER_OFFSET = 51;
        private const int ARES_SERVER_NUMBER_LEN = 2;
        private const int MAX_USER_PROFILES_OFFSET = 53;
        private const int MAX_USER_PROFILES_LEN = 2;
        private const int MAX_ACTIVE_OFFSET = 55;
        private const int MAX_ACTIVE_LEN = 2;
        private const int WATCH_LIST_LIMIT_OFFSET = 57;
        private const int WATCH_LIST_LIMIT_LEN = 4;
        private const int PERMANENT_WATCH_LIST_OFFSET = 61;
        private const int PERMANENT_WATCH_LIST_LEN = 4;

        /// <summary>
        /// Constructed by Network Manager when a message comes in.
        /// </summary>
        /// <param name="msg">from server</param>
        internal GetServerInfoResp(byte[] msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Return the feed type attribute from the returned message.
        /// </summary>
        internal int Feed
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, FEED_OFFSET);
            }
        }

        /// <summary>
        /// Return the submitted intraday bar width from the returned message.
        /// </summary>
        internal int IDayBarWidth
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, IDAY_BAR_WIDTH_OFFSET);
            }
        }

        /// <summary>
        /// Return the time zone from the returned message.
        /// </summary>
        internal int TZ
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, TZ_OFFSET);
            }
        }

        /// <summary>
        /// Return the time zone text size from the returned message.
        /// </summary>
        internal int TZTextSize
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, TZTEXT_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Return the service map from the returned message.
        /// </summary>
        internal int ServiceMap
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, SERVICE_MAP_OFFSET);
            }
        }

        private int TimeInt
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, TIME_OFFSET);
            }
        }

        /// <summary>
        /// Return the time from the returned message.
        /// </summary>
        internal DateTime Time
        {
            get
            {
                // A minute count from 1900 converted by AspenDate. The seconds field at 33 is not
                // applied here.
                return AspenDate.minsSince1900Factory(TimeInt);
            }
        }

        /// <summary>
        /// Return the ARES type from the returned message.
        /// </summary>
        internal int ARESType
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, ARES_OFFSET);
            }
        }

        /// <summary>
        /// Return the server name from the returned message.
        /// </summary>
        internal string ServerName
        {
            get
            {
                // Read as a terminated string rather than a fixed 9-byte field. It depends on a
                // terminator at or before the pad byte.
                return BytePacker.unpackString(Bytes, SERVER_NAME_OFFSET);
            }
        }

        /// <summary>
        /// Return the system ID from the returned message.
        /// </summary>
        internal UInt32 SystemID
        {
            get
            {
                // The cast keeps the bit pattern, so IDs with the top bit set read as large
                // unsigned values instead of negative ones.
                return (uint)BytePacker.unpack4ByteNum(Bytes, SYSTEM_ID_OFFSET);
            }
        }

        /// <summary>
        /// Return the server instance number from the returned message.
        /// </summary>
        internal int ARESServerNumber
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, ARES_SERVER_NUMBER_OFFSET);
            }
        }

        /// <summary>
        /// Return the maximum user profiles from the returned message.
        /// </summary>
        internal int MaxProfiles
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, MAX_USER_PROFILES_OFFSET);
            }
        }

        /// <summary>
        /// Return the maximum active user connections from the returned message.
        /// </summary>
        internal int MaxUserConnections
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, MAX_ACTIVE_OFFSET);
            }
        }

        /// <summary>
        /// Return the standard portfolio limit from the returned message.
        /// </summary>
        internal int WatchListLimit
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, WATCH_LIST_LIMIT_OFFSET);
            }
        }

        /// <summary>
        /// Return the permanent portfolio limit from the returned message.
        /// </summary>
        internal int PermanentWatchListLimit
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, PERMANENT_WATCH_LIST_OFFSET);
            }
        }

        /// <summary>
        /// Summarize the contents of this response object in a String
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder("ServerInfoResp [");

            //this always handles short messages
            if (wasSuccessful())
            {
                buf.Append("Feed: 0x" + Convert.ToString(Feed, 16) + ", ");
                buf.Append("SrvName: " + ServerName + ", ");
                buf.Append("MaxProfs: " + MaxProfiles + ", ");
                buf.Append("MaxConns: " + MaxUserConnections + ", ");
            }

            buf.Append(base.ToString() + "]");

            return buf.ToString();
        }
    }
}
