/*
 * Builds a client-data directory-listing request for one path under a branch. The flag chooses
 * between the recursive and the plain listing subtype.
 */
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataDirRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN + BRANCH_LEN;

        /// <summary>
        /// The length is 19 + path length + 1, and the path field spans the rest of the message.
        /// </summary>
        public ClientDataDirRqst(int branch, string path, bool recursive) : base(branch, PATH_OFFSET + path.Length + 1 /* 1 byte length */, recursive ? ClientDataMsgType.DIR_LISTING_RECURSIVE : ClientDataMsgType.DIR_LISTING)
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
