/*
 * Reads a client-data response in which the bytes from offset 17 can be read two ways. One reading
 * is a 2-byte length followed by a payload; the other is file information: a type-info byte, a
 * modification time split into low and high words, and a file size. The inverted signal bit tells
 * whether this is the final message, and the 4-byte expansion field at offset 13 serves as a
 * counter. Nothing here checks which reading applies, so the caller must know what kind of
 * response it holds.
 */
using SelreVel.Core.API.Main;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Util;
using System;

namespace SelreVel.Core.Msg.asapServerResp
{
	/// <summary>
	/// ClientDataResp
	/// </summary>
    internal class ClientDataResp : BaseServerSynchResp
    {
        /// <summary>
        /// Codes to compare with getAction, which returns the whole type-info byte.
        /// </summary>
        public const int ACTION_SUCCESS = 0;
        public const int ACTION_RESEND = 1;
        public const int   ACTION_CANCEL = 2;

        /// <summary>
        /// LEN_OFFSET and TYPE_INFO_OFFSET are both 17: the payload layout and the file-info layout
        /// overlap.
        /// </summary>
        private const int LEN_OFFSET = 17;
        private const int LEN_LEN = 2;
        private const int DATA_OFFSET = LEN_OFFSET + LEN_LEN;

        private const int TYPE_INFO_OFFSET = 17;
        private const int TYPE_INFO_LEN = 1;
        private const int MOD_DATE_LOW_OFFSET = 18;
        private const int MOD_DATE_LOW_LEN = 4;
        private const int MOD_DATE_HIGH_OFFSET = 22;
        private const int MOD_DATE_HIGH_LEN = 4;
        private const int FILE_SIZE_OFFSET = 26;
        private const int FILE_SIZE_LEN = 4;
        /// <summary>
        /// 30 = 26 + 4, the end of the file-size field.
        /// </summary>
        private const int MSG_LEN = 30;//Equals file size offset + FILE_SIZE_LEN

        /// <summary>
        /// Bits of the type-info byte at offset 17.
        /// </summary>
        private const int EXISTS_MASK = 0x01;
        private const int DIR_MASK = 0x02;

        private byte[] cachedData = null;

        internal ClientDataResp(byte[] msg) : base(msg) {}

        internal byte[] Data
        {
            get
            {
                // The payload is copied once, from offset 19 to the end of Bytes, and cached. The
                // length field itself is not consulted, and later changes to Bytes are not seen.
                // For example, a 25-byte message yields 6 bytes.
                if (cachedData == null)
                {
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
                        // A message with nothing past offset 19 gives an empty array, never null.
                        cachedData = new byte[0];
                    }
                }
                return cachedData;
            }
        }
        /// <summary>
        /// Returns true if this is the final ClientData being sent
        /// </summary>
        public bool isFinal()
        {
            // A clear signal bit marks the final message.
            return !this.SignalBit;
        }
        /// <summary>
        /// Resend or Cancel
        /// </summary>
        public int getAction()
        {
            return this.Bytes[TYPE_INFO_OFFSET];
        }
        public int getCounter()
        {
            // ExpansionLong reads 4 bytes at offset 13.
            return this.ExpansionLong;
        }
        /// <summary>
        /// true if requested file existed
        /// </summary>
        public bool fileExists()
        {
            return (this.Bytes[TYPE_INFO_OFFSET] & EXISTS_MASK) != 0;
        }
        /// <summary>
        /// true if requested file is a directory
        /// </summary>
        public bool isDirectory()
        {
            return (this.Bytes[TYPE_INFO_OFFSET] & DIR_MASK) != 0;
        }
        /// <summary>
        /// Low Part of file mod time
        /// </summary>
        public long modDateLow()
        {
            // The 4-byte value is read as a signed int and widened, so a value with its top bit
            // set comes out negative.
            return BytePacker.unpack4ByteNum(Bytes, MOD_DATE_LOW_OFFSET);
        }
        /// <summary>
        /// High Part of file mod time
        /// </summary>
        public long modDateHigh()
        {
            return BytePacker.unpack4ByteNum(Bytes, MOD_DATE_HIGH_OFFSET);
        }
        /// <summary>
        /// size of file in bytes
        /// </summary>
        public long fileSize()
        {
            return BytePacker.unpack4ByteNum(Bytes, FILE_SIZE_OFFSET);
        }
        public override String ToString()
        {
            // Only successful responses report the final flag.
            if (wasSuccessful())
            {
                return "ClientDataResp final " + isFinal() + base.ToString();
            }
            return base.ToString();
        }
    }
}
