/*
 * Builds a ClientData create-directory request whose body, after the subtype and branch bytes, is
 * the path at offset 19, and reads that path back.
 */
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataCreateDirRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = SUBTYPE_OFFSET + 2;

        /// <summary>
        /// Length is 19 + path length + 1. For the path "ab" that is 22 bytes, with 20 in the
        /// length field.
        /// </summary>
        public ClientDataCreateDirRqst(int branch, string path) 
            : base(branch, PATH_OFFSET + path.Length + 1, ClientDataMsgType.CREATE_DIR)
        {
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length + 1);
        }

        public string getPath() 
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public string toString()
        {
            return "ClientDataCreateDirRqst path {" + getPath() + "} " + base.ToString();
        }

    }
}
