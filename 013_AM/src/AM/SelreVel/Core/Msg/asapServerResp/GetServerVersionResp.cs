/*
 * Decodes the server version reply, a fixed layout with a 4-byte reserved area followed by build
 * number, build ID, flags, version and release fields. ToString joins the version, maintenance
 * letter, build ID and build number into one line.
 */
using
    AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// format for server version
    /// </summary>
    internal class GetServerVersionResp : BaseServerSynchResp
    {
        private const int RESERVED_LEN = 4;

        /// <summary>
        /// The first 4 bytes after the header are reserved, so the build number starts at +4.
        /// </summary>
        private const int BUILDNO_OFFSET = ASAP_ASSIGNED_LEN + 4;
        private const int BUILDNO_LEN = 4;

        private const int BUILDID_OFFSET = ASAP_ASSIGNED_LEN + 8;
        /// <summary>
        /// The build ID field spans 16 bytes, from +8 through +23.
        /// </summary>
        private const int BUILDID_LEN = 16;

        private const int ISAFTER_OFFSET = ASAP_ASSIGNED_LEN + 24;
        private const int ISAFTER_LEN = 1;

        private const int PLATFORM_OFFSET = ASAP_ASSIGNED_LEN + 25;
        private const int PLATFORM_LEN = 1;

        private const int VERSION_OFFSET = ASAP_ASSIGNED_LEN + 26;
        private const int VERSION_LEN = 2;

        private const int MAINT_OFFSET = ASAP_ASSIGNED_LEN + 28;
        private const int MAINT_LEN = 2;

        private const int RELTYPE_OFFSET = ASAP_ASSIGNED_LEN + 30;
        private const int RELTYPE_LEN = 1;

        private const int RELCYCLE_OFFSET = ASAP_ASSIGNED_LEN + 31;
        private const int RELCYCLE_LEN = 1;

        internal GetServerVersionResp(byte[] msg) : base(msg)
        {
        }

        //-----------------------------------------------------------

        internal int BuildNumber => BytePacker.unpack4ByteNum(Bytes, BUILDNO_OFFSET);

        internal string BuildID => BytePacker.unpackString(Bytes, BUILDID_OFFSET);

        /// <summary>
        /// Any nonzero byte counts as true.
        /// </summary>
        internal bool IsAfter302 => Bytes[ISAFTER_OFFSET] != 0;

        internal char Platform => (char) Bytes[PLATFORM_OFFSET];

        internal int Version => BytePacker.unpack2ByteNum(Bytes, VERSION_OFFSET);

        internal char MaintRevision
        {
            get
            {
                // A maintenance number of 0 means no revision letter; 1 maps to 'a', 2 to 'b', and
                // so on.
                var maint = BytePacker.unpack2ByteNum(Bytes, MAINT_OFFSET);
                if (maint == 0)
                    return ' ';
                else
                    return (char) ('a' + maint - 1);
            }
        }

        /// <summary>
        /// These are single raw bytes, so their values range from 0 to 255.
        /// </summary>
        internal int ReleaseType => Bytes[RELTYPE_OFFSET];

        internal int ReleaseCycle => Bytes[RELCYCLE_OFFSET];

        //-----------------------------------------------------------

        public override string ToString()
        {
            // For example, Version 5 with maintenance 2 prints "5b", followed by the build ID and
            // build number separated by spaces.
            return Version.ToString() + MaintRevision + " " + BuildID + " " + BuildNumber;
        }
    }
}
