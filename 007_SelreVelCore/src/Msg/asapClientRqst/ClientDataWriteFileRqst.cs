/*
 * Splits a file upload into a sequence of client-data write requests. An init request carries the
 * path with the init-packet QData bit. Data requests of up to 1024 bytes each follow, and the
 * final one is flagged with the last-packet bit. Every data request keeps a reference to the init
 * request through InitRqst.
 */
using System.Collections.Generic;
using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataWriteFileRqst : BaseClientDataRqst
    {
        private const int PATH_DATA_OFFSET = SUBTYPE_OFFSET + SUBTYPE_LEN + BRANCH_LEN;
        private const int MAX_DATA_LEN = 1024;

        private ClientDataWriteFileRqst initRqst;

        public static List<ClientDataWriteFileRqst> factory(int branch, string path, byte[] data)
        {
            List<ClientDataWriteFileRqst> writeRqsts = new List<ClientDataWriteFileRqst>();
            ClientDataWriteFileRqst initRqst = new ClientDataWriteFileRqst(branch, path);
            // initRqst is reused for each data request below, so this copy keeps the first request
            // for the back-references.
            ClientDataWriteFileRqst initRqstCopy = initRqst;
            writeRqsts.Add(initRqst);
            for (int i = 0; i < data.Length;)
            {
                int newLen = MAX_DATA_LEN;
                bool last = false;
                // A remainder of 1024 bytes or less is the final chunk. For example, 2500 bytes
                // give chunks of 1024, 1024 and 452, and only the 452-byte chunk is marked last.
                // Empty data yields the init request alone, with no last packet.
                if ((data.Length - i) <= MAX_DATA_LEN)
                {
                    newLen = data.Length - i;
                    last = true;
                }
                byte[] chunk = new byte[newLen];
                for (int j = 0; j < newLen; j++)
                {
                    chunk[j] = data[j + i];
                }
                i += newLen;
                initRqst = new ClientDataWriteFileRqst(branch, chunk, last);
                initRqst.initRqst = initRqstCopy;
                writeRqsts.Add(initRqst);
            }
            return writeRqsts;
        }

        private ClientDataWriteFileRqst(int branch, string path)
            : base(branch, PATH_DATA_OFFSET + path.Length + 1 /* path Zterm */, ClientDataMsgType.WRITE_FILE)
        {
            // The field length equals path length + 1, which is the whole body after the branch
            // byte.
            BytePacker.writeString(Bytes, path, PATH_DATA_OFFSET, this.Bytes.Length - PATH_DATA_OFFSET);
            QData = QDATA_INIT_PACKET;
        }

        private ClientDataWriteFileRqst(int branch, byte[] data, bool isLast)  
            : base(branch, PATH_DATA_OFFSET + data.Length, ClientDataMsgType.WRITE_FILE)
        {
            for (int i = 0; i < data.Length; i++)
            {
                Bytes[PATH_DATA_OFFSET + i] = data[i];
            }
            // Only the last chunk sets QData here; other chunks keep whatever value the base
            // constructors leave.
            if (isLast)
            {
                QData = BaseClientSynchRqst.QDATA_LAST_PACKET;
            }
        }
    
        public bool isFinal()
        {
            return (QData & BaseClientSynchRqst.QDATA_LAST_PACKET) == BaseClientSynchRqst.QDATA_LAST_PACKET;
        }

        public bool isFirst()
        {
            return (QData & BaseClientSynchRqst.QDATA_INIT_PACKET) == BaseClientSynchRqst.QDATA_INIT_PACKET;
        }

        public int getDataLen()
        {
            // For the init request this is path length + 1; for a data request it is the chunk
            // size.
            return this.Bytes.Length - PATH_DATA_OFFSET;
        }

        internal ClientDataWriteFileRqst InitRqst
        {
            get { return this.initRqst; }
            set { this.initRqst = value; }
        }

        public string toString()
        {
            return "ClientDataWriteFileRqst  first " + isFirst() + ", final " + isFinal() +
                ", dataLen " + getDataLen() + " " + base.ToString();
        }
    }
}
