/*
 * Builds SYNCED_GET_FILE requests in two forms. The path form sets the flag byte at
 * FIRST_RQST_OFFSET to 1 and writes the path after it. The action form writes a one-byte action
 * code where the path would start and puts the counter in ExpansionLong. isFirst tells the forms
 * apart, while getPath and getAction read the same offset, so only the one matching the form is
 * meaningful. The index and the InitRqst link live only in the object and are never packed.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataSyncedGetFileRqst : BaseClientDataRqst
    {
        public const int ACTION_SUCCESS = 0;
        public const int ACTION_RESEND = 1;
        public const int ACTION_CANCEL = 2;

        private int myGetIndex = 0;
        private ClientDataSyncedGetFileRqst initRqst = null;

        private const int FIRST_RQST_OFFSET = FIRST_DATA_OFFSET;
        private const int FIRST_RQST_LEN = 1;
        private const int PATH_ACTION_OFFSET = FIRST_RQST_OFFSET + FIRST_RQST_LEN;
        private const int ACTION_LEN = 1;

        /// <summary>
        /// Covers the flag byte plus the one action byte; the action constructor never sets the
        /// flag byte.
        /// </summary>
        private const int ACTION_RQST_LEN = PATH_ACTION_OFFSET+ACTION_LEN;
        public ClientDataSyncedGetFileRqst(int branch, String path, int index) : 
            base(branch, PATH_ACTION_OFFSET + path.Length + 1, ClientDataMsgType.SYNCED_GET_FILE)
        {
            Bytes[FIRST_RQST_OFFSET] = 1;
            BytePacker.writeString(Bytes, path, PATH_ACTION_OFFSET, path.Length + 1);
            // Kept in a field only and not written into Bytes.
            myGetIndex = index;
        }
        
        /// <summary>
        /// action is meant to be one of the ACTION_* values; the byte cast keeps only its low 8
        /// bits.
        /// </summary>
        public ClientDataSyncedGetFileRqst(int branch, int action, int counter, int index)
            : base(branch,  ACTION_RQST_LEN, ClientDataMsgType.SYNCED_GET_FILE)
        {
            Bytes[PATH_ACTION_OFFSET] = (byte)action;
            ExpansionLong=counter;
            myGetIndex = index;
        }

        public String getPath()
        {
            return BytePacker.unpackString(Bytes, PATH_ACTION_OFFSET);
        }

        public bool isFirst()
        {
            return Bytes[FIRST_RQST_OFFSET] != 0;
        }

        public int getAction()
        {
            return Bytes[PATH_ACTION_OFFSET];
        }

        public int getIndex()
        {
            return myGetIndex;
        }

        public String getActionString()
        {
            // Any code outside 0..2 falls to the default, for example 5 gives "Bad Action 0x5".
            switch (getAction())
            {
                case ACTION_SUCCESS:
                    return "Action Success";
                case ACTION_RESEND:
                    return "Action Resend";
                case ACTION_CANCEL:
                    return "Action Cancel";
                default:
                    return "Bad Action 0x" + getAction().ToString("X");
            }
        }

        internal ClientDataSyncedGetFileRqst InitRqst
        {
            get
            {
                return initRqst;
            }
            set
            {
                initRqst = value;
            }
        }

        /// <summary>
        /// The path form shows the path plus the base text; the action form shows only the action
        /// text.
        /// </summary>
        public String toString()
        {
            if (isFirst())
                return "ClientDataSyncedGetFileRqst path {" + getPath() + "} " + base.ToString();
            return "ClientDataSyncedGetFileRqst " + getActionString();
        }
    }
}
