using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// A ClientData request to delete a critical file.
    /// 
    /// Here is the ClientData spec:
    /// <code>
    /// +-------------------------------------------------------
    /// | Field         Len       Description
    /// +-------------------------------------------------------
    /// | Len           2         Length of message
    /// | Service       1 (96)    ClientData Request
    /// | QData         1         unused - set to 0
    /// | SeqNum        2         unused - set to 0
    /// | Expansion     9         unused - set to 0
    /// | SubType       1         CLIENT_DATA_DELETE
    /// | Branch        1         depending on type[ 'api' | 'crit']
    /// | Data          N         Operation data - path to file
    /// +-------------------------------------------------------
    /// </code>
    /// supportedBranches[0]= "api";
    /// supportedBranches[1]= "crit";
    /// </summary>
    internal class ClientDataDeleteRqst : BaseClientDataRqst
    {
        /// <summary>
        /// SUBTYPE_OFFSET+2 skips the subtype and branch bytes, so this equals
        /// BRANCH_OFFSET+BRANCH_LEN.
        /// </summary>
        private const int PATH_OFFSET = SUBTYPE_OFFSET + 2;

        /// <summary>
        /// The total length is the header plus the path plus a terminator. For example, path "a/b"
        /// makes PATH_OFFSET+4.
        /// </summary>
        public ClientDataDeleteRqst(int branch, string path) : base(branch, PATH_OFFSET+path.Length+1, ClientDataMsgType.DELETE) 
        {
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length+1);
        }

        public string getPath() 
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public string toString()
        {
            return "ClientDataDeleteRqst path {" + getPath() + "} " + base.ToString();
        }
    }
}
