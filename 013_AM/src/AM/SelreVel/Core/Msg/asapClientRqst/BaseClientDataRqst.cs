/*
 * Lays out the body of a ClientData request after the common 17-byte header. The body holds a
 * one-byte subtype at offset 17 and a one-byte branch at 18, and subclasses put their operation
 * data at 19.
 */
namespace AM.SelreVel.Core.Msg.asapClientRqst
{
    internal class BaseClientDataRqst : BaseClientSynchRqst
    {
        protected const int SUBTYPE_OFFSET = SYNCH_MSG_OFFSET;
        protected const int SUBTYPE_LEN = 1;

        protected const int BRANCH_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN;
        protected const int BRANCH_LEN = 1;

        public string RequestID = null;
        public string FileType = null;
        public string Path = null;

        /// <summary>
        /// Wraps a received buffer but still overwrites its branch byte with the given value, which
        /// is truncated to its low 8 bits.
        /// </summary>
        protected BaseClientDataRqst(int branch, byte[] msg) : base(msg) {
            Bytes[BRANCH_OFFSET] = (byte) branch;
        }


        protected BaseClientDataRqst(int branch, int len, ClientDataMsgType type) 
            :base(len, (byte)REQ_CLIENT_DATA) 
        {
            // Stamps the subtype number into the same byte that getClientDataMsgType later maps
            // back to a ClientDataMsgType.
            Bytes[SUBTYPE_OFFSET] = (byte)type.getTypeNum();
            Bytes[BRANCH_OFFSET] = (byte)branch;
            
        }

        internal virtual int Branch
        {
            get { return Bytes[BRANCH_OFFSET]; }
            set { Bytes[BRANCH_OFFSET] = (byte)value; }
        }

        /**
         * ClientDataRqst type could be one of:  createDirRequestFlag, deleteRequestFlag, dirRequestFlag, getFileRequestFlag,
         * getFileInfoRequestFlag, renameRequestFlag.
         * 
         *  getFileRequestFlag, getFileInfoRequestFlag need Path data.
         * @return ClientDataMsgType client data msg type.
         */
        public ClientDataMsgType getClientDataMsgType()
        {
            return ClientDataMsgType.getClientDataMsgType(Bytes[SUBTYPE_OFFSET]);
        }

    }
}
