/*
 * Builds a ClientData get-file request. The base constructor sets service 96, the GET_FILE subtype
 * and the branch, and the path then goes in at offset 19.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    /// A ClientData request to get a critical file.
    /// supportedBranches[0]= "api";
    /// supportedBranches[1]= "crit";
    /// </summary>
    internal class ClientDataGetFileRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = SUBTYPE_OFFSET + 2;

        public ClientDataGetFileRqst(int branch, string path)
            : base(branch, PATH_OFFSET + path.Length + 1, ClientDataMsgType.GET_FILE) 
        {
            // The write span is the path plus one byte, which reaches the final byte of the 19 +
            // length + 1 buffer, so nothing follows it in the request.
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length+1);
        }

        public string getPath() 
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public string toString()
        {
            return "ClientDataGetFileRqst path {" + getPath() + "} " + base.ToString();
        }
    }
}
