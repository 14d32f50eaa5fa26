/*
 * Builds one of two synced get-file requests, both typed SYNCED_GET_FILE. A first request sets a
 * flag byte at offset 19 and writes the path from offset 20. A follow-up carries a one-byte action
 * at offset 20 and a counter in ExpansionLong. The caller's index is kept only in the object, not
 * in the bytes.
 */
using System;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Silverlight.Msg.asapClientRqst
{

    class ClientDataSyncedGetFileRqst : AM.SelreVel.Core.Msg.asapClientRqst.BaseClientDataRqst
    {
        public const int ACTION_SUCCESS = 0;
        public const int ACTION_RESEND = 1;
        public const int ACTION_CANCEL = 2;


        /// <summary>
        /// The length is 20 plus the path length plus one more byte, so a 3-character path gives
        /// 24.
        /// </summary>
        public ClientDataSyncedGetFileRqst(int branch, string path, int index)
            : base(branch, PATH_ACTION_OFFSET + path.Length + 1, AM.SelreVel.Core.Msg.ClientDataMsgType.SYNCED_GET_FILE)
        {
            Bytes[FIRST_RQST_OFFSET] = 1; // Checked, see if file is there if not get it
            BytePacker.writeString(Bytes, path, PATH_ACTION_OFFSET, path.Length + 1);
            this.myGetIndex = index;
        }

        /// <summary>
        /// The length is fixed at 21, which is offsets 0 to 19 plus the single action byte.
        /// </summary>
        public ClientDataSyncedGetFileRqst(int branch, int action, int counter, int index)
            : base(branch, ACTION_RQST_LEN, AM.SelreVel.Core.Msg.ClientDataMsgType.SYNCED_GET_FILE)
        {
            Bytes[PATH_ACTION_OFFSET] = (byte)action;
            ExpansionLong = counter;
            this.myGetIndex = index;
        }


        public string getPath()
        {
            return BytePacker.unpackString(Bytes, PATH_ACTION_OFFSET);
        }

        public bool isFirst()
        {
            return Bytes[FIRST_RQST_OFFSET] != 0;
        }

        /// <summary>
        /// Reads offset 20 whatever the request kind, so on a first request it returns the first
        /// byte of the path.
        /// </summary>
        public int getAction()
        {
            return (int)Bytes[PATH_ACTION_OFFSET];
        }

        public int getIndex()
        {
            return this.myGetIndex;
        }

        public string getActionString()
        {
            switch (getAction())
            {
                case ACTION_SUCCESS:
                    return "Action Success";
                case ACTION_RESEND:
                    return "Action Resend";
                case ACTION_CANCEL:
                    return "Action Cancel";
                default:
                    // Any other value is printed in hex, e.g. 5 gives "Bad Action 0x5".
                    return "Bad Action 0x" + getAction().ToString("X");
            }
        }

        public String toString()
        {
            if (isFirst())
                return "ClientDataSyncedGetFileRqst path {" + getPath() + "} " + base.ToString();
            else
                return "ClientDataSyncedGetFileRqst " + getActionString();
        }

        const int FIRST_RQST_OFFSET = 19;
        const int FIRST_RQST_LEN = 1;

        const int PATH_ACTION_OFFSET = FIRST_RQST_OFFSET + FIRST_RQST_LEN; // PathName or action
        const int ACTION_LEN = 1;
        const int ACTION_RQST_LEN = PATH_ACTION_OFFSET + ACTION_LEN; // Action
        int myGetIndex;

    }
}
