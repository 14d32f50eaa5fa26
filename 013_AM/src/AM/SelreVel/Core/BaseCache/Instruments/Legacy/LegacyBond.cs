/*
 * Exposes bond fields kept in the fixed-layout raw byte record held by the LegacyInstrument base
 * as myRawData, with each property reading or writing a fixed offset in that array. The bond
 * layout starts at offset 235 and ends with the 2-byte call date at 269-270. The four yield
 * properties are read-write 4-byte floats handled with BitConverter, so they use the machine's
 * byte order. The remaining fields are read-only and are decoded through BytePacker or read as
 * single bytes. No values are held outside the array, so every get and set goes straight to
 * myRawData.
 */
using System;
using System.Text;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.Holiday;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// A legacy bond.
    /// </summary>
    internal class LegacyBond : LegacyInstrument
    {
        #region FIELDS
        /// <summary>
        /// Offsets are absolute positions in myRawData, and each one is the previous offset plus
        /// its length (235 + 4 = 239 for AYield), so the fields sit back to back with no gaps.
        /// </summary>
        private const int BYIELD_OFFSET = 235; // 0xEB  
        private const int BYIELD_LEN = 4;
        private const int AYIELD_OFFSET = 239; // 0xEF  
        private const int AYIELD_LEN = 4;
        private const int YIELD_HST_OFFSET = 243; // 0xF3  
        private const int YIELD_HST_LEN = 4;
        private const int YIELD_CHG_OFFSET = 247; // 0xF7  
        private const int YIELD_CHG_LEN = 4;
        private const int COUPON_OFFSET = 251; // 0xFB  
        private const int COUPON_LEN = 4;
        private const int ISSUER_OFFSET = 255; // 0xFF  
        private const int ISSUER_LEN = 10;
        private const int RATING_OFFSET = 265; // 0x109  
        private const int RATING_LEN = 1;
        private const int PAYMENTS_OFFSET = 266; // 0x10A  
        private const int PAYMENTS_LEN = 1;
        private const int MATURE_OFFSET = 267; // 0x10B  
        private const int MATURE_LEN = 2;
        private const int CALL_DATE_OFFSET = 269; // 0x10D  
        private const int CALL_DATE_LEN = 2;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Passes the message buffer, start offset and length straight to the base constructor,
        /// which sets up myRawData.
        /// </summary>
        internal LegacyBond(byte[] msg,
                    int offset,
                    int length)
            : base(msg, offset, length)
        {
        }
        /// <summary>
        /// Wraps raw record bytes through the base constructor; field access below still uses the
        /// absolute offsets from 235 on.
        /// </summary>
        internal LegacyBond(byte[] newRawData)
            : base(newRawData)
        { }
        #endregion

        #region PROPERTIES BYield and AYield
        public override float BYield
        {
            get
            {
                // ToSingle reads bytes 235-238 in the machine's byte order, which matches what the
                // setter writes with GetBytes.
                return BitConverter.ToSingle(myRawData, BYIELD_OFFSET);
            }
            set
            {
                // GetBytes yields exactly 4 bytes for a float, and only those 4 are copied, so
                // neighbouring fields are left untouched.
                Array.Copy(BitConverter.GetBytes(value), 0, myRawData, BYIELD_OFFSET, BYIELD_LEN);
            }
        }
        public override float AYield
        {
            get
            {
                return BitConverter.ToSingle(myRawData, AYIELD_OFFSET);
            }
            set
            {
                Array.Copy(BitConverter.GetBytes(value), 0, myRawData, AYIELD_OFFSET, AYIELD_LEN);
            }
        }
        /// <summary>
        /// Bytes 243-246 are read and written the same way as the two yields above.
        /// </summary>
        public override float YieldHst
        {
            get { return BitConverter.ToSingle(myRawData, YIELD_HST_OFFSET); }
            set
            {
                Array.Copy(BitConverter.GetBytes(value), 0, myRawData, YIELD_HST_OFFSET, YIELD_HST_LEN);
            }
        }
        public override float YieldChg
        {
            get { return BitConverter.ToSingle(myRawData, YIELD_CHG_OFFSET); }
            set
            {
                Array.Copy(BitConverter.GetBytes(value), 0, myRawData, YIELD_CHG_OFFSET, YIELD_CHG_LEN);
            }
        }

        /// <summary>
        /// Gets Coupon
        /// </summary>
        public override int Coupon
        {
            // Coupon is a 4-byte integer at 251-254 decoded by BytePacker, not a float like the
            // yields.
            get { return BytePacker.unpack4ByteNum(myRawData, COUPON_OFFSET); }
        }

        /// <summary>
        /// Gets Issuer
        /// </summary>
        public override String Issuer
        {
            // The issuer string starts at 255, and its 10-byte slot ends at 264, just before the
            // rating byte.
            get { return BytePacker.unpackString(myRawData, ISSUER_OFFSET); }
        }

        /// <summary>
        /// Gets Rating
        /// </summary>
        public override int Rating
        {
            // A single byte promoted to int, so the result is always in 0-255.
            get { return myRawData[RATING_OFFSET]; }
        }

        /// <summary>
        /// Gets Payments
        /// </summary>
        public override int Payments
        {
            // Also a single byte, at 266, so the value is always in 0-255.
            get { return myRawData[PAYMENTS_OFFSET]; }
        }

        /// <summary>
        /// Gets Mature
        /// </summary>
        public override int Mature
        {
            // Two bytes at 267-268 decoded by BytePacker.
            get { return BytePacker.unpack2ByteNum(myRawData, MATURE_OFFSET); }
        }

        /// <summary>
        /// Gets CallDate in packed format
        /// </summary>
        public override int CallDate
        {
            // Two bytes at 269-270, the last bond field; the value is returned still packed, not
            // converted to a DateTime.
            get { return (BytePacker.unpack2ByteNum(myRawData, CALL_DATE_OFFSET)); }
        }
        #endregion
    } // LegacyBond
}
