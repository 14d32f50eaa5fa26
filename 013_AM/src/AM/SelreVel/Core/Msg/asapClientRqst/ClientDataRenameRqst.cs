using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// A ClientData request to Change a critical file.
    /// 
    /// Here is the ClientData spec from iQServer_API:
    /// <code>
    /// +-------------------------------------------------------
    /// | Field         Len       Description
    /// +-------------------------------------------------------
    /// | Len           2         Length of message
    /// | Service       1 (96)    ClientData Request
    /// | QData         1         unused - set to 0
    /// | SeqNum        2         unused - set to 0
    /// | Expansion     9         unused - set to 0
    /// | SubType       1         CLIENT_DATA_RENAME
    /// | Branch        1         depending on type[ 'api' | 'crit']
    /// | Data          N         Operation data - source path and destination path - '\0' separated
    /// +-------------------------------------------------------
    /// </code>
    /// </summary>
    internal class ClientDataRenameRqst : BaseClientDataRqst
    {
        /// <summary>
        /// The source path starts right after the branch byte. The destination follows after the
        /// source's terminator.
        /// </summary>
        private const int SOURCEPATH_OFFSET = BRANCH_OFFSET + BRANCH_LEN;

        private string cachedSourcePath = null;
        private string cachedDestPath = null;

        public ClientDataRenameRqst(int branch, string sourcePath, string destPath)
            : base(branch, SOURCEPATH_OFFSET + sourcePath.Length + 1 + destPath.Length + 1, ClientDataMsgType.RENAME)
        {
            BytePacker.writeString(Bytes, sourcePath, SOURCEPATH_OFFSET, sourcePath.Length + 1);
            // The destination offset counts source characters plus the terminator, so both strings
            // must be one byte per character or the offsets drift.
            BytePacker.writeString(Bytes, destPath, SOURCEPATH_OFFSET + sourcePath.Length + 1, destPath.Length + 1);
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
            if (cachedDestPath == null)
            {
                // Finds the destination by skipping the source string and its terminator, so it
                // depends on getSourcePath reading the full source.
                cachedDestPath = BytePacker.unpackString(Bytes, SOURCEPATH_OFFSET + getSourcePath().Length + 1);
            }
            return cachedDestPath; 
        }

        public string toString()
        {
            return "ClientDataRenameRqst sourcePath {" + getSourcePath() + "}, destPath {" + getDestPath() + "} " + base.ToString();
        }
    }
}
