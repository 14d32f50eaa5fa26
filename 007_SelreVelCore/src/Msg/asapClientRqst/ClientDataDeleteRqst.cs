/*
 * Builds a client-data delete request that names one path under a branch. The path is written from
 * offset 19 and read back by getPath.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataDeleteRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN + BRANCH_LEN;

        /// <summary>
        /// The length is 19 + path length + 1, so a 5-character path gives 25 bytes.
        /// </summary>
        public ClientDataDeleteRqst(int branch, string path)
            : base(branch, PATH_OFFSET + path.Length + 1 /* 1 byte length */, ClientDataMsgType.DELETE)
        {     
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length + 1);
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
