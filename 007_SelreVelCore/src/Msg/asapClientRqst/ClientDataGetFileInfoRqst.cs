/*
 * Builds a client-data request for a file's info, holding the branch and one path written from
 * offset 19.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataGetFileInfoRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN + BRANCH_LEN;

        /// <summary>
        /// The message length is 19 + path length + 1, for example 19 + 8 + 1 = 28 for an
        /// 8-character path.
        /// </summary>
        public ClientDataGetFileInfoRqst(int branch, string path)
            : base(branch, PATH_OFFSET + path.Length + 1 /* 1 byte length */, ClientDataMsgType.GET_FILE_INFO)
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
