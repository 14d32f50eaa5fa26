using System;
using SelreVel.Core.API.Price;
using static SelreVel.Core.API.Util.InstEnums;
#if AM_COPY
using AM.SelreVel.Core.Util;
#else
using SelreVel.Core.Util;
#endif

#if AM_COPY
// Built a second time in the program's core copy (velritix, AM_COPY), whose instrument factory
// creates it: there the copy's own classes are reached, and the flex extensions of this record have
// no place in the copy's base.
namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
#else
namespace SelreVel.Core.BaseCache.Instruments.Legacy
#endif
{
    /// <summary>
    /// Index record read in place over the raw buffer; fields from 235 to 294 follow the fixed
    /// layout below.
    /// </summary>
    internal class LegacyIndex : LegacyInstrument
    {
        private const int DIV_YIELD_OFFSET = 235;
        private const int DIV_YIELD_LEN = 4;
        private const int ISSUES_UP_OFFSET = 239;
        private const int ISSUES_UP_LEN = 2;
        private const int ISSUES_DN_OFFSET = 241;
        private const int ISSUES_DN_LEN = 2;
        private const int ISSUES_UNCH_OFFSET = 243;
        private const int ISSUES_UNCH_LEN = 2;
        private const int NOTES_OFFSET = 245;
        private const int NOTES_LEN = 32;
        private const int STATUS_OFFSET = 277;
        private const int STATUS_LEN = 2;
        private const int ACTUAL_BUYVOLUME_OFFSET = 279;
        private const int ACTUAL_BUYVOLUME_LEN = 8;
        private const int ACTUAL_VOLUME_OFFSET = 287;
        private const int ACTUAL_VOLUME_LEN = 8;

        internal LegacyIndex(byte[] msg, int offset, int length):base(msg, offset, length){
        }

        internal LegacyIndex(byte[] newRawData):base(newRawData){
        }

        public override float Yield
        {
            // BitConverter uses the machine byte order, unlike the BytePacker fields, so the 4
            // yield bytes are only portable between machines with the same endianness.
            get { return BitConverter.ToSingle(myRawData, DIV_YIELD_OFFSET); }
            set
            {
                byte[] b = BitConverter.GetBytes(value);
                Array.Copy(b, 0, myRawData, DIV_YIELD_OFFSET, DIV_YIELD_LEN);
            }
        }
#if !AM_COPY
        public override int Status
        {
            get { return (BytePacker.unpack2ByteNum(myRawData, STATUS_OFFSET)); }
            // Masked to 16 bits because the status field holds only 2 bytes; higher bits are
            // dropped.
            set{ BytePacker.pack2ByteNum(myRawData, STATUS_OFFSET, value & 0xffff);}
        }
        public override long BuyVol
        {
            get
            {
                // The 8-byte volume fields are used only when the extension is supported;
                // otherwise reads fall back to the base record.
                if (hasMTABExtensionSupport())
                    return BytePacker.unpack8ByteNum(myRawData, ACTUAL_BUYVOLUME_OFFSET);
                return base.BuyVol;
            }
            set
            {
                // Without extension support the set is ignored and the value is lost.
                if (hasMTABExtensionSupport())
                    BytePacker.pack8ByteNum(myRawData, ACTUAL_BUYVOLUME_OFFSET, value);
            }
        }
        public override long Volume
        {
            get
            {
                if (hasMTABExtensionSupport())
                {
                    long v = BytePacker.unpack8ByteNum(myRawData, ACTUAL_VOLUME_OFFSET);
                    // Zero or negative stored volume is reported as NoNumLong, so 0 cannot be told
                    // apart from no data.
                    return v <= 0 ? InstrumentData.NoNumLong : v;
                }
                return base.Volume;
            }
            set
            {
                if (hasMTABExtensionSupport())
                    BytePacker.pack8ByteNum(myRawData, ACTUAL_VOLUME_OFFSET, value);
            }
        }
#endif
    }
}
