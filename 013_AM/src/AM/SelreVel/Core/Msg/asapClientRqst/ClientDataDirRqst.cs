using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// A ClientData request to list a directory, optionally recursively.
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
    /// | SubType       1         DIR_LISTING or DIR_LISTING_RECURSIVE
    /// | Branch        1         depending on type[ 'api' | 'crit']
    /// | Data          N         Operation data - path to directory
    /// +-------------------------------------------------------
    /// </code>
    /// </summary>
    internal class ClientDataDirRqst : BaseClientDataRqst
    {
        /// <summary>
        /// The path data starts right after the one-byte branch field.
        /// </summary>
        private const int PATH_OFFSET = SUBTYPE_OFFSET + 2;

        /// <summary>
        /// The recursive flag chooses the subtype and does not change the payload.
        /// </summary>
        public ClientDataDirRqst(int branch, string path, bool recursive)
            : base(branch, PATH_OFFSET + path.Length + 1, (recursive)? ClientDataMsgType.DIR_LISTING_RECURSIVE : ClientDataMsgType.DIR_LISTING) 
        {
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length + 1);
        }

        public string getPath() 
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public string toString()
        {
            return "ClientDataDirRqst path {" + getPath() + "} " + base.ToString();
        }
    }
}
