using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// A ClientData request to Get File Info for a critical file.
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
    /// | SubType       1         GET_FILE_INFO
    /// | Branch        1         depending on type[ 'api' | 'crit']
    /// | Data          N         Operation data - path to file
    /// +-------------------------------------------------------
    /// </code>
    /// supportedBranches[0]= "api";
    /// supportedBranches[1]= "crit";
    /// </summary>
    internal class ClientDataGetFileInfoRqst : BaseClientDataRqst
    {
        /// <summary>
        /// The path starts two bytes after the subtype, just past the branch byte.
        /// </summary>
        private const int PATH_OFFSET = SUBTYPE_OFFSET + 2;

        /// <summary>
        /// The buffer is sized for the path plus one terminator byte, with the path counted as one
        /// byte per character.
        /// </summary>
        public ClientDataGetFileInfoRqst(int branch, string path)
            : base(branch, PATH_OFFSET + path.Length + 1, ClientDataMsgType.GET_FILE_INFO) 
        {
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length + 1);
        }

        public string getPath() 
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public string toString()
        {
            return "ClientDataGetFileInfoRqst path {" + getPath() + "} " + base.ToString();
        }
    }
}
