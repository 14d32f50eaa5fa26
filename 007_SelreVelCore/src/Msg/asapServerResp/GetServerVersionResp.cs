/*
 * Decodes a server version reply into build number, build ID, table version, platform, version,
 * maintenance revision and release fields, each read at a fixed offset. ToString joins the
 * version, maintenance letter, build ID and build number into one short label.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapServerResp
{
    /// <summary>
    /// Wrapper around the returned message from a GV server command.
    /// </summary>
    internal class GetServerVersionResp : BaseServerSynchResp
    {
        /// <summary>
        /// The four bytes at offsets 17 to 20, after the 17-byte common header, are skipped; the
        /// build number starts at 21.
        /// </summary>
        private const int RESERVED_LEN = 4; //cant remember what for
        private const int BUILDNO_OFFSET = 21;
        private const int BUILDNO_LEN = 4;
        /// <summary>
        /// The build ID spans 16 bytes, from 25 up to the table byte at 41. The single-byte and
        /// 2-byte fields then pack contiguously from there.
        /// </summary>
        private const int BUILDID_OFFSET = 25;
        private const int BUILDID_LEN = 16;
        private const int MTAB_OFFSET = 41;
        private const int MTAB_LEN = 1;
        private const int PLATFORM_OFFSET = 42;
        private const int PLATFORM_LEN = 1;
        private const int VERSION_OFFSET = 43;
        private const int VERSION_LEN = 2;
        private const int MAINT_OFFSET = 45;
        private const int MAINT_LEN = 2;
        private const int RELTYPE_OFFSET = 47;
        private const int RELTYPE_LEN = 1;
        private const int RELCYCLE_OFFSET = 48;
        private const int RELCYCLE_LEN = 1;

        /// <summary>
        /// Constructed by Network Manager when a message comes in.
        /// </summary>
        /// <param name="msg">from server</param>
        internal GetServerVersionResp(byte[] msg)
            : base(msg)
        {
        }

        internal int BuildNumber
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, BUILDNO_OFFSET);
            }
        }

        internal string BuildID
        {
            get
            {
                return BytePacker.unpackString(Bytes, BUILDID_OFFSET);
            }
        }

        internal int MtabVersion
        {
            get
            {
                return Bytes[MTAB_OFFSET];

            }
        }

        internal char Platform
        {
            get
            {
                // The platform byte is cast directly to a char code.
                return (char)Bytes[PLATFORM_OFFSET];
            }
        }

        internal int Version
        {
            get
            {
                return BytePacker.unpack2ByteNum(Bytes, VERSION_OFFSET);
            }
        }

        internal char MaintRevision
        {
            get
            {
                int maint = BytePacker.unpack2ByteNum(Bytes, MAINT_OFFSET);//hack, shouldn't break at Z
                // A zero revision gives a blank. Otherwise the value minus one is added to 'a', so
                // 1 gives 'a', 2 gives 'b' and 3 gives 'c'.
                if (maint == 0)
                {
                    return ' ';
                }
                else
                {
                    return (char)('a' + maint - 1);
                }
            }
        }

        internal int ReleaseType
        {
            get
            {
                return Bytes[RELTYPE_OFFSET];
            }
        }

        internal int ReleaseCycle
        {
            get
            {
                return Bytes[RELCYCLE_OFFSET];
            }
        }

        /// <summary>
        /// Summarize the contents of this response object in a String
        /// </summary>
        public override string ToString()
        {
            // The empty string forces text joining, since int plus char would otherwise add
            // numerically. With version 5, revision 2, build ID "abc" and build number 100 this
            // gives "5b abc 100"; revision 0 gives "5  abc 100" with two spaces.
            return (Version + "" + MaintRevision) + " " + BuildID + " " + BuildNumber;
        }
    }
}
