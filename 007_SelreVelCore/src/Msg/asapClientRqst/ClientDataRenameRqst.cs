/*
 * Builds a client-data rename request that packs a source path and a destination path back to back
 * after the branch byte, each followed by one terminator byte. Both paths are read back lazily and
 * cached.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataRenameRqst : BaseClientDataRqst
    {
        private const int SOURCEPATH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN + BRANCH_LEN;

        private string cachedSourcePath;
        private string cachedDestPath;

        /// <summary>
        /// A source of "a" and a destination of "bc" give 19 + 2 + 3 = 24 bytes, with the
        /// destination starting at 21.
        /// </summary>
        public ClientDataRenameRqst(int branch, string sourcePath, string destPath)
            : base(branch, SOURCEPATH_OFFSET + sourcePath.Length + 1 /* ZTerm */ + destPath.Length + 1 /* ZTerm */ , ClientDataMsgType.RENAME)
        {
            BytePacker.writeString(Bytes, sourcePath, SOURCEPATH_OFFSET, sourcePath.Length + 1);
            BytePacker.writeString(Bytes, destPath, SOURCEPATH_OFFSET + sourcePath.Length + 1 /* ZTerm */, destPath.Length +1 );
        }

        public string getSourcePath()
        {
            if (cachedSourcePath == null)
            {
                cachedSourcePath = BytePacker.unpackString(Bytes, SOURCEPATH_OFFSET);
            }
            return cachedSourcePath;
        }

        public string getDestPath()
        {
            // The destination's offset comes from the unpacked length of the source path, so the
            // source must round-trip with the same character count. Both values are cached after
            // the first read.
            if (cachedDestPath == null)
            {
                cachedDestPath = BytePacker.unpackString(Bytes, SOURCEPATH_OFFSET + getSourcePath().Length + 1 /* ZTerm */);
            }
            return cachedDestPath;
        }

        public string toString()
        {
            return "ClientDataRenameRqst sourcePath {" + getSourcePath() + "}, destPath {" + getDestPath() + "} " + base.ToString();
        }
    }
}
