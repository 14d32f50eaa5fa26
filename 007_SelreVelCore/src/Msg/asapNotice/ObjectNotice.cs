/*
 * Decodes a notice with a 4-byte object number at offset 17 and a compressed payload from offset
 * 21 to the end of the message. DataBytes copies that payload out and decompresses it with
 * AGCompression on first access, then caches the result.
 */
using System;

using SelreVel.Core.Util;

namespace SelreVel.Core.Msg.asapNotice
{
    internal class ObjectNotice : BaseServerNotice
    {
        /// <summary>
        /// The offset is fixed at 17 here rather than taken from NOTICE_HEADER_LEN as the other
        /// notices do.
        /// </summary>
        private const int ONUM_OFFSET = 17; // 17-20 ONUM
        private const int ONUM_LEN = 4;

        private const int DATA_OFFSET = ONUM_OFFSET + ONUM_LEN;// 21-end
        private byte[] cachedBytes;

        internal ObjectNotice(Byte[] msg)
            : base(msg)
        {
        }

        internal int Onum
        {
            get
            {
                return BytePacker.unpack4ByteNum(Bytes, ONUM_OFFSET);
            }
        }
        
        internal byte[] DataBytes
        {
            get
            {
                // Decompression runs only once; later reads return the same cached array.
                if (cachedBytes == null)
                {
                    int dataBytesLen = Bytes.Length - DATA_OFFSET;
                    byte[] compressedBytes = new byte[dataBytesLen];
                    for (int i = 0; i < dataBytesLen; i++)
                    {
                        compressedBytes[i] = Bytes[i + DATA_OFFSET];
                    }
                    AGCompression aGCompression = new AGCompression();
                    cachedBytes = aGCompression.uncompressedData(compressedBytes);
                }
                return cachedBytes;
            }
        }

        public override String ToString()
        {
            // Reading DataBytes.Length here triggers decompression if it has not run yet.
            return "Object Notice Onum " + Onum + " DataLen " + DataBytes.Length + " " + base.ToString();
        }
    }
}
