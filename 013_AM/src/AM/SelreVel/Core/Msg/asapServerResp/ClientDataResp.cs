/*
 * Reads a reply that describes a file and may carry its contents. Byte 17 holds the existence and
 * directory flags. Two 4-byte modification date words follow at 18 and 22, and a 4-byte size at
 * 26. Data returns everything from offset 19 on, and the signal bit marks whether the reply is
 * final.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapServerResp
{
    class ClientDataResp
        : BaseServerSynchResp
    {
        const int LEN_OFFSET = 17;
        const int LEN_LEN = 2;
        const int DATA_OFFSET = 19;

        const int TYPE_INFO_OFFSET = LEN_OFFSET;
        const int TYPE_INFO_LEN = 1;

        const int MOD_DATE_LOW_OFFSET = TYPE_INFO_OFFSET + TYPE_INFO_LEN;
        const int MOD_DATE_LOW_LEN = 4;

        const int MOD_DATE_HIGH_OFFSET = MOD_DATE_LOW_OFFSET + MOD_DATE_LOW_LEN;
        const int MOD_DATE_HIGH_LEN = 4;

        const int FILE_SIZE_OFFSET = MOD_DATE_HIGH_OFFSET + MOD_DATE_HIGH_LEN;
        const int FILE_SIZE_LEN = 4;

        const int MSG_LEN = FILE_SIZE_OFFSET + FILE_SIZE_LEN;

        const int EXISTS_MASK = 0x01;
        const int DIR_MASK = 0x02;

        /// <summary>
        /// Filled on the first Data read and reused after that, so later changes to Bytes do not
        /// show in it.
        /// </summary>
        byte[] cachedData;

        internal ClientDataResp(byte[] msg)
            : base(msg)
        {
        }

        internal byte[] Data
        {
            get
            {
                if (cachedData == null)
                {
                    // Frames of 19 bytes or fewer give an empty array rather than an error.
                    if (Bytes.Length > DATA_OFFSET)
                    {
                        cachedData = new byte[Bytes.Length - DATA_OFFSET];
                        for (int i = 0; i < cachedData.Length; i++)
                        {
                            cachedData[i] = Bytes[DATA_OFFSET + i];
                        }
                    }
                    else
                    {
                        cachedData = new byte[0];
                    }
                }
                return cachedData;
            }
        }

        public bool isFinal()
        {
            // The reply is final when the signal bit is clear.
            return !SignalBit;
        }
        public bool fileExists()
        {
            // Bit 0 of byte 17 is existence and bit 1 is directory, so a flags byte of 0x03 means
            // the entry exists and is a directory.
            return (Bytes[TYPE_INFO_OFFSET] & EXISTS_MASK) != 0;
        }
        public bool isDirectory()
        {
            return (Bytes[TYPE_INFO_OFFSET] & DIR_MASK) != 0;
        }
        public long modDateLow()
        {
            return (BytePacker.unpack4ByteNum(Bytes, MOD_DATE_LOW_OFFSET));
        }
        public long modDateHigh()
        {
            return (BytePacker.unpack4ByteNum(Bytes, MOD_DATE_HIGH_OFFSET));
        }
        public long fileSize()
        {
            return (BytePacker.unpack4ByteNum(Bytes, FILE_SIZE_OFFSET));
        }

        public override String ToString()
        {
            // The final flag is only shown for successful replies.
            if (wasSuccessful())
            {
                return "ClientDataResp final " + isFinal() + base.ToString();
            }
            else
                return (base.ToString());
        }
    }
}
