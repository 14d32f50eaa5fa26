/*
 * Splits one file write into a list of SYNCED_WRITE_FILE messages. The first message carries the
 * path and has QData 16. It is followed by data chunks of at most 8192 bytes, each numbered in
 * ExpansionLong from 0, with QData 1 on the last chunk. Every chunk's initRqst points at the path
 * message, and isFirst and isFinal test those two QData bits.
 */
using System;
using System.Collections.Generic;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapClientRqst
{
    internal class ClientDataSyncedWriteRqst : BaseClientDataRqst
    {

        private const int PATH_DATA_OFFSET = BaseClientDataRqst.FIRST_DATA_OFFSET;
        private ClientDataSyncedWriteRqst initRqst = null;
        private int writeIndex = 0;

        private const int MAX_DATA_LEN = 8192;

        /// <summary>
        /// Example: 20000 bytes give chunks of 8192, 8192 and 3616 with counters 0, 1 and 2, so the
        /// list holds 4 messages. Empty data gives only the path message, and none in the list has
        /// the final bit set.
        /// </summary>
        public static List<ClientDataSyncedWriteRqst> factory(int branch, String path, byte[] data, int index)
        {
            List<ClientDataSyncedWriteRqst> retVal = new List<ClientDataSyncedWriteRqst>();
            ClientDataSyncedWriteRqst initRqst = new ClientDataSyncedWriteRqst(branch, path, index);
            ClientDataSyncedWriteRqst curRqst = initRqst;
            retVal.Add(initRqst);
            int curPos = 0;
            int counter = 0;
            while (curPos < data.Length)
            {
                int curLen = MAX_DATA_LEN;
                bool isLast = false;
                // The test is <=, so data of exactly 8192 bytes gives one chunk marked last rather
                // than a full chunk followed by an empty one.
                if (data.Length - curPos <= MAX_DATA_LEN)
                {
                    curLen = data.Length - curPos;
                    isLast = true;
                }
                byte[] dataToPack = new byte[curLen];
                for (int i = 0; i < curLen; i++)
                {
                    dataToPack[i] = data[i + curPos];
                }
                curPos += curLen;
                curRqst = new ClientDataSyncedWriteRqst(branch, dataToPack, isLast, counter++, index);
                curRqst.initRqst = initRqst;
                retVal.Add(curRqst);
            }
            return retVal;
        }

        private ClientDataSyncedWriteRqst(int branch, String path, int index)
            : base(branch, PATH_DATA_OFFSET + path.Length + 1, ClientDataMsgType.SYNCED_WRITE_FILE)
        {
            // Bytes.Length - PATH_DATA_OFFSET equals path.Length + 1 here, so the string gets
            // exactly its characters plus a terminator.
            BytePacker.writeString(Bytes, path, PATH_DATA_OFFSET, Bytes.Length - PATH_DATA_OFFSET);
            QData = 16;
            writeIndex = index;
        }

        /// <summary>
        /// QData is only set when isLast is true; other chunks keep whatever the base constructor
        /// gave them.
        /// </summary>
        private ClientDataSyncedWriteRqst(int branch, byte[] data, bool isLast, int counter, int index)
            : base(branch, PATH_DATA_OFFSET + data.Length, ClientDataMsgType.SYNCED_WRITE_FILE)
        {
            for (int i = 0; i < data.Length; i++)
            {
                Bytes[PATH_DATA_OFFSET + i] = data[i];
            }
            if (isLast)
            {
                QData = 1;
            }
            ExpansionLong = counter;
            writeIndex = index;
        }

        public bool isFinal()
        {
            return (QData & 1) == 1;
        }

        public bool isFirst()
        {
            return (QData & 16) == 16;
        }

        /// <summary>
        /// For the path message this yields path.Length + 1, not a data size.
        /// </summary>
        public int getDataLen()
        {
            return Bytes.Length - PATH_DATA_OFFSET;
        }

        public int getWriteIndex()
        {
            return writeIndex;
        }

        internal ClientDataSyncedWriteRqst InitRqst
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

        public String toString()
        {
            return "ClientDataSyncedWriteRqst " +" first " + isFirst() + ", final " + isFinal() + ", dataLen "+getDataLen()+ " " + base.ToString();
        }
    }
}
