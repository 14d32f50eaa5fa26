/*
 * Reads an object notice: a 4-byte onum at offset 17, and a payload from offset 21 to the end that
 * is passed through Util.Compression before use. The processed payload is cached.
 */
using System;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.Msg.asapNotice
{
    /// <summary>
    /// Description of ObjectNotice.
    /// </summary>
    /// 
    //A RT_NOTICE/NL_OBJECT.
    internal class ObjectNotice:BaseServerNotice
    {
        // Expansion fields.
        private const int ONUM_OFFSET = 17;
        private const int ONUM_LEN = 4;

        private const int DATA_OFFSET = 21;
		private byte[] cachedBytes;
        
        //Constructs an ObjectNotice.
        internal ObjectNotice(byte[] msg):base(msg) {}
        //Returns the onum fields.
        internal int Onum {
            get {
                return BytePacker.unpack4ByteNum(this.Bytes, ONUM_OFFSET);
            }
        }

        //Returns the object's uncompressed raw data.
        internal byte[] DataBytes {
            get {
               if(this.cachedBytes==null) {
                    // Every byte after offset 21 is treated as the payload. The copy is made only
                    // on first access, and the result of uncompressedData is kept in cachedBytes
                    // so later reads skip the work.
                    int compressedLen = this.Bytes.Length - DATA_OFFSET;
                    byte[] temp = new byte[compressedLen];
                    for(int i = 0; i < compressedLen; i++) {
                        temp[i] = this.Bytes[i + DATA_OFFSET];
                    }
                    Compression compression = new Util.Compression();
                    this.cachedBytes = compression.uncompressedData(temp);
                }
                return this.cachedBytes;
            }
        }
        
        /// <summary>
        /// Reading DataBytes here triggers the payload processing if it has not run yet.
        /// </summary>
        public override string ToString() {
            return "Object Notice Onum " + this.Onum.ToString()
                + " DataLen " + this.DataBytes.Length.ToString()
                + " " + base.ToString();
        }
    }
}
