/*
 * Exposes derivative fields kept in the raw byte record of a LegacyInstrument, reading and writing
 * fixed offsets from 235 on through BytePacker. Bytes 243-254 serve two layouts. They normally
 * hold Open2, Close and Close2, but the fifth-level bid and ask properties read the same bytes as
 * a signed 2-byte price delta plus a 4-byte size for each side. These depth properties return 0
 * when all three normal fields equal InstEnums.NoNum. Expiry is stored as a 2-byte day count since
 * 1900, which AspenDate converts to and from DateTime, and the trade side is packed into bits
 * 12-13 of a 4-byte word at 263.
 */
using System;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.Holiday;
using AM.SelreVel.Core.Util;

namespace AM.SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    /// A legacy derivative.
    /// </summary>
    internal class LegacyDerivative : LegacyInstrument
    {
        /// <summary>
        /// Holds the last 4-byte word read by the TradeSide getter; nothing else in this class
        /// reads it.
        /// </summary>
        private int div_type;

        #region FIELDS
        /// <summary>
        /// Normal layout: seven 4-byte fields from 235 to 266, followed by the 2-byte expiry at
        /// 267-268.
        /// </summary>
        private const int SETTLE_OFFSET = 235; // 0xEB  
        private const int SETTLE_LEN = 4;
        private const int IO_OFFSET = 239; // 0xEF  
        private const int IO_LEN = 4;
        private const int OPEN2_OFFSET = 243; // 0xF3  
        private const int OPEN2_LEN = 4;
        private const int CLOSE_OFFSET = 247; // 0xF7  
        private const int CLOSE_LEN = 4;
        private const int CLOSE2_OFFSET = 251; // 0xFB  
        private const int CLOSE2_LEN = 4;
        private const int TOTOI_OFFSET = 255; // 0xFF  
        private const int TOTOI_LEN = 4;
        private const int TOTVOL_OFFSET = 259; // 0x103  
        private const int TOTVOL_LEN = 4;
        private const int UNUSED_OFFSET = 263; // 0x107  
        private const int UNUSED_LEN = 4;
        private const int EXPIRE_OFFSET = 267; // 0x10B  
        private const int EXPIRE_LEN = 2;

        /// <summary>
        /// Depth layout over the same bytes: bid delta 243-244, bid size 245-248, ask delta 249-250
        /// and ask size 251-254. These overlap Open2 (243-246), Close (247-250) and Close2
        /// (251-254).
        /// </summary>
        protected const int BID5_DELTA_OFFSET = 243; // 0xF3
        protected const int BID5_DELTA_LEN = 2;
        protected const int BID5_SIZE_OFFSET = 245; // 0xF5
        protected const int BID5_SIZE_LEN = 4;

        protected const int ASK5_DELTA_OFFSET = 249; // 0xF9
        protected const int ASK5_DELTA_LEN = 2;
        protected const int ASK5_SIZE_OFFSET = 251; // 0xFB
        protected const int ASK5_SIZE_LEN = 4;

        /// <summary>
        /// The first offset past the expiry field (267 + 2 = 269).
        /// </summary>
        protected const int DERIVATE_EXTENDED_OFFSET = 269; // 0x10D
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Passes the message buffer, start offset and length straight to the base constructor.
        /// </summary>
        internal LegacyDerivative(byte[] msg,
                    int offset,
                    int length)
            : base(msg, offset, length)
        {
        }
        /// <summary>
        /// Wraps raw record bytes through the base constructor.
        /// </summary>
        internal LegacyDerivative(byte[] newRawData)
            : base(newRawData)
        { }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Settle and OI are read-write 4-byte integers at 235 and 239.
        /// </summary>
        public override int Settle
        {
            get { return BytePacker.unpack4ByteNum(myRawData, SETTLE_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, SETTLE_OFFSET, value); }
        }

        public override int OI
        {
            get { return BytePacker.unpack4ByteNum(myRawData, IO_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, IO_OFFSET, value); }
        }

        public override int Bid5Price
        {
            get
            {
                // When Open2, Close and Close2 all hold the NoNum marker, the depth price is
                // reported as 0; otherwise the shared bytes are read as depth data.
                if (Open2 == InstEnums.NoNum && Close == InstEnums.NoNum && Close2 == InstEnums.NoNum)
                    return 0;
                // Signed read, so the 2-byte bid delta at 243-244 can be negative.
                return BytePacker.unpack2ByteSigned(myRawData, BID5_DELTA_OFFSET);
            }
        }
        public override int Bid5Size
        {
            get
            {
                if (Open2 == InstEnums.NoNum && Close == InstEnums.NoNum && Close2 == InstEnums.NoNum)
                    return 0;
                // All 4 bytes set aside for the size are read.
                return BytePacker.unpack4ByteNum(myRawData, BID5_SIZE_OFFSET);
            }
        }
        public override int Ask5Price
        {
            get
            {
                if (Open2 == InstEnums.NoNum && Close == InstEnums.NoNum && Close2 == InstEnums.NoNum)
                    return 0;
                // The ask delta at 249-250 lies inside the bytes that Close uses.
                return BytePacker.unpack2ByteSigned(myRawData, ASK5_DELTA_OFFSET);
            }
        }
        public override int Ask5Size
        {
            get
            {
                if (Open2 == InstEnums.NoNum && Close == InstEnums.NoNum && Close2 == InstEnums.NoNum)
                    return 0;
                // The ask size at 251-254 uses exactly the Close2 bytes.
                return BytePacker.unpack4ByteNum(myRawData, ASK5_SIZE_OFFSET);
            }
        }

        /// <summary>
        /// Writing Open2, Close or Close2 also changes what the depth properties return, because
        /// they share bytes 243-254.
        /// </summary>
        public override int Open2
        {
            get { return BytePacker.unpack4ByteNum(myRawData, OPEN2_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, OPEN2_OFFSET, value); }
        }

        public override int Close
        {
            get { return BytePacker.unpack4ByteNum(myRawData, CLOSE_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, CLOSE_OFFSET, value); }
        }

        public override int Close2
        {
            get { return BytePacker.unpack4ByteNum(myRawData, CLOSE2_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, CLOSE2_OFFSET, value); }
        }

        /// <summary>
        /// TotOI and TotVol are read-write 4-byte integers at 255 and 259.
        /// </summary>
        public override int TotOI
        {
            get { return BytePacker.unpack4ByteNum(myRawData, TOTOI_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, TOTOI_OFFSET, value); }
        }

        public override int TotVol
        {
            get { return BytePacker.unpack4ByteNum(myRawData, TOTVOL_OFFSET); }
            set { BytePacker.pack4ByteNum(myRawData, TOTVOL_OFFSET, value); }
        }

        public override DateTime Expire //this is stored as Daysince1900 
        {
            // Reads the 2-byte day count at 267-268 and converts it; no time of day is stored.
            get { return AspenDate.daysSince1900Factory(BytePacker.unpack2ByteNum(myRawData, EXPIRE_OFFSET)); }
        }

        /// <summary>
        /// this is a packed datetime datatype 
        /// </summary>
        /// <param name="value"></param>
        internal override void SetExpire(DateTime value)
        {
            // Only a whole day count is kept, so the time-of-day part of value is not stored.
            int daysSince1900 = AspenDate.getDaysSince1900(value);
            BytePacker.pack2ByteNum(myRawData, EXPIRE_OFFSET, daysSince1900);
        }

        /// <summary>
        /// Input must be days since 1900 (internal)
        /// </summary>
        /// <param name="value"></param>
        internal override void pack_Expire(int value)
        {
            // Writes the same 2 bytes as SetExpire but does no conversion, for callers that
            // already hold the day count.
            BytePacker.pack2ByteNum(myRawData, EXPIRE_OFFSET, value);
        }

        public override int TradeSide
        {
            get
            {

                // Every read also stores the whole word in div_type.
                div_type = BytePacker.unpack4ByteNum(myRawData, UNUSED_OFFSET);

                // The shift and mask keep only bits 12-13, giving 0-3; for example, a word of
                // 0x3000 gives 3 and 0x1000 gives 1.
                return (div_type >> 12) & 3;
            }
            set
            {
                // Only bits 12-13 of the 4-byte word are replaced, so its other bits are kept.
                BytePacker.pack4ByteNum(myRawData, UNUSED_OFFSET, (BytePacker.unpack4ByteNum(myRawData, UNUSED_OFFSET) & ~0x3000) | (value << 12));
            }
        }
        #endregion
    } // LegacyDerivative
}
