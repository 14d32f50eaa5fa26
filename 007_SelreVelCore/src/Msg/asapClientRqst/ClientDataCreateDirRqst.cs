/*
 * Builds a CREATE_DIR request for one branch. The path is written just after the base data header,
 * with one byte per character plus a terminator, and getPath reads it back from the same offset.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataCreateDirRqst : BaseClientDataRqst
    {
        private const int PATH_OFFSET = FIRST_DATA_OFFSET;
        
        /// <summary>
        /// The message length reserves path.Length + 1 bytes after PATH_OFFSET, and writeString is
        /// given that same room.
        /// </summary>
        public ClientDataCreateDirRqst(int branch, String path) : base(branch,  PATH_OFFSET + path.Length + 1, ClientDataMsgType.CREATE_DIR)
        {
            BytePacker.writeString(Bytes, path, PATH_OFFSET, path.Length + 1);
        }

        public String getPath()
        {
            return BytePacker.unpackString(Bytes, PATH_OFFSET);
        }

        public String toString()
        {
            return "ClientDataCreateDirRqst path {" + getPath() + "} " + base.ToString();
        }
    }
}
