/*
 * Reads and writes option-specific fields stored after the common instrument data in the raw
 * buffer myRawData, each at a fixed offset given by the constants below. Integer fields go through
 * BytePacker, the original strike goes through BitConverter, and single-byte fields are indexed
 * directly. The two-byte strike scale word is cached in strike_scale when the object is built. Its
 * flag getters read that cache, and its setters change the cache and write the whole word back to
 * the buffer.
 */
using System;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
    /// <summary>
    ///  This class contains option specific fields. Option fields are appended at the
    ///  end of normal instrument data fields.
    //[0 - 268]  base fields
    //[269 - 272]  option strike price
    //[273 - 278]  option OBid
    //[279 - 284]  option OAsk
    //[285 - 288]  option original strike price
    //[289]    option uscale
    //[290]    option time frame
    //strike scale:    
    //[291 - 291]    scale
    //[291 - 291]    european
    //[291 - 291]    user strike
    //[291 - 291]    track uprice
    //[293 - 296]    option uprice recent
    //[297 - 300]    option uprice bid
    //[301 - 304]    option uprice ask
    //[305 - 316]    option uprice symbol
    /// </summary>
    internal class LegacyOption : LegacyDerivative
    {

        // offsets for option specific fields appended after the end of block instrument data
        private const int STRIKE_OFFSET = 269;
        private const int STRIKE_LEN = 4;
        private const int OBID_OFFSET = 273;
        private const int OBID_LEN = 6;
        private const int OASK_OFFSET = 279;
        private const int OASK_LEN = 6;
        private const int ORGSTRIKE_OFFSET = 285;
        private const int ORGSTRIKE_LEN = 4;
        private const int USCALE_OFFSET = 289;
        private const int USCALE_LEN = 1;
        private const int TIMEFRAME_OFFSET = 290;
        private const int TIMEFRAME_LEN = 1;
        private const int STRIKE_SCALE_OFFSET = 291;
        private const int STRIKE_SCALE_LEN = 2;
        private const int UPRICE_RECENT_OFFSET = 293;
        private const int UPRICE_RECENT_LEN = 4;
        private const int UPRICE_BID_OFFSET = 297;
        private const int UPRICE_BID_LEN = 4;
        private const int UPRICE_ASK_OFFSET = 301;
        private const int UPRICE_ASK_LEN = 4;
        private const int USYMB_OFFSET = 305;
        private const int USYMB_LEN = 12;

        // bit mask for the time of day schedule for OBid/OAsk
        private const int TOD_MASK = 0xFFF;

        // bit masks for the option strike price, low 5 bits are for scale, the 6th bit set indicates European,
        // the 7th bit set indicates user has specified the strike price, the 8th bit set indicates tracking uprice.
        private const int SCALE_MASK = 0x1F;
        private const int EUROPEAN_MASK = 0x20;
        private const int USER_STRIKE_MASK = 0x40;
        private const int TRACK_UPRICE_MASK = 0x80;

        /// <summary>
        /// Copy of the two-byte word at STRIKE_SCALE_OFFSET. StrikeScale, European, UserStrike and
        /// TrackingUPrice read only this copy, so other code that writes those bytes does not
        /// change what these getters return.
        /// </summary>
        private int strike_scale;

        // used when reconstruct the instrument info from byte array
        internal LegacyOption(byte[] msg, int offset, int length) : base(msg, offset, length)
        {
            // Both constructors end with initOption, so the flag cache is loaded from myRawData as
            // soon as the base constructor returns.
            initOption();
        }

        internal LegacyOption(byte[] newRawData) : base(newRawData)
        {
            initOption();
        }

        private void initOption()
        {
            strike_scale = BytePacker.unpack2ByteNum(myRawData, STRIKE_SCALE_OFFSET);
        }

        public override int Strike
        {
            get
            {
                return BytePacker.unpack4ByteNum(myRawData, STRIKE_OFFSET);
            }
            set
            {
                BytePacker.pack4ByteNum(myRawData, STRIKE_OFFSET, value);
            }
        }

        /// <summary>
        /// Writes the same four bytes as the Strike setter.
        /// </summary>
        internal override void SetStrike(int value)
        {
            BytePacker.pack4ByteNum(myRawData, STRIKE_OFFSET, value);
        }

        /// <summary>
        /// Stored as a four-byte float in BitConverter's platform byte order rather than through
        /// BytePacker. The setter copies exactly those four bytes to 285-288.
        /// </summary>
        public override float OrgStrike
        {
            get
            {
                return BitConverter.ToSingle(myRawData, ORGSTRIKE_OFFSET);
            }
            set
            {
                Array.Copy(BitConverter.GetBytes(value), 0, myRawData, ORGSTRIKE_OFFSET, 4);
            }
        }

        /// <summary>
        /// One byte wide: the setter keeps only the low eight bits, so 300 is stored and read back
        /// as 44.
        /// </summary>
        public override int UScale
        {
            get
            {
                return myRawData[USCALE_OFFSET];
            }
            set
            {
                myRawData[USCALE_OFFSET] = (byte)value;
            }
        }

        /// <summary>
        /// Same single-byte truncation as UScale, at offset 290.
        /// </summary>
        public override int TimeFrame
        {
            get
            {
                return myRawData[TIMEFRAME_OFFSET];
            }
            set
            {
                myRawData[TIMEFRAME_OFFSET] = (byte)value;
            }
        }

        public override int StrikeScale
        {
            get
            {
                return strike_scale & SCALE_MASK;
            }
        }

        /// <summary>
        /// Only the low five bits change and the flag bits survive. With the word at 0xA3 and a
        /// scale whose value is 5, clearing gives 0xA0 and the result is 0xA5, which is then
        /// written to 291-292.
        /// </summary>
        internal override void SetStrikeScale(InstEnums.ScaleFactors value)
        {
            strike_scale &= ~SCALE_MASK; // clear lower 5 bits
            strike_scale |= ((int)value & SCALE_MASK);
            BytePacker.pack2ByteNum(myRawData, STRIKE_SCALE_OFFSET, strike_scale);
        }

        public override bool European
        {
            get
            {
                return ((strike_scale & EUROPEAN_MASK) != 0);
            }
        }

        /// <summary>
        /// Clears bit 0x20 and sets it again only when requested, leaving the scale and the other
        /// flags alone. The word is then written back so the buffer and the cache agree.
        /// </summary>
        internal override void SetEuropean(bool value)
        {
            strike_scale &= ~EUROPEAN_MASK;// clear 6th bit
            if (value)
            {
                strike_scale |= EUROPEAN_MASK;
            }
            BytePacker.pack2ByteNum(myRawData, STRIKE_SCALE_OFFSET, strike_scale);
        }

        /// <summary>
        /// No method here changes this bit or the tracking bit; SetStrikeScale and SetEuropean keep
        /// both as they were loaded.
        /// </summary>
        public override bool UserStrike
        {
            get
            {
                return ((strike_scale & USER_STRIKE_MASK) != 0);
            }
        }

        public override bool TrackingUPrice
        {
            get
            {
                return ((strike_scale & TRACK_UPRICE_MASK) != 0);
            }
        }

        /// <summary>
        /// The three underlying prices are plain four-byte numbers at 293, 297 and 301, read and
        /// written through BytePacker with no scaling.
        /// </summary>
        public override int UPriceRecent
        {
            get
            {
                return BytePacker.unpack4ByteNum(myRawData, UPRICE_RECENT_OFFSET);
            }
            set
            {
                BytePacker.pack4ByteNum(myRawData, UPRICE_RECENT_OFFSET, value);
            }
        }

        public override int UPriceBid
        {
            get
            {
                return BytePacker.unpack4ByteNum(myRawData, UPRICE_BID_OFFSET);
            }
            set
            {
                BytePacker.pack4ByteNum(myRawData, UPRICE_BID_OFFSET, value);
            }
        }

        public override int UPriceAsk
        {
            get
            {
                return BytePacker.unpack4ByteNum(myRawData, UPRICE_ASK_OFFSET);
            }
            set
            {
                BytePacker.pack4ByteNum(myRawData, UPRICE_ASK_OFFSET, value);
            }
        }

        /// <summary>
        /// Read with unpackString from 305; SetUSymb writes through writeString, limited to the 12
        /// bytes of USYMB_LEN.
        /// </summary>
        public override string USymb
        {
            get
            {
                return BytePacker.unpackString(myRawData, USYMB_OFFSET);
            }
        }

        internal override void SetUSymb(string value)
        {
            BytePacker.writeString(myRawData, value, USYMB_OFFSET, USYMB_LEN);
        }

        /// <summary>
        /// Six bytes: a two-byte day index, a two-byte price and a two-byte time word of which only
        /// the low 12 bits are kept, so a time word of 0x1ABC yields 0xABC.
        /// </summary>
        public override OBidAsk OBid
        {
            get
            {
                int dayIndx = BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET);
                int price = BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET + 2);
                int tmpTime = BytePacker.unpack2ByteNum(myRawData, OBID_OFFSET + 4);
                return new OBidAsk(dayIndx, price, TOD_MASK & tmpTime);
            }
        }

        /// <summary>
        /// Same six-byte layout as OBid, starting at 279.
        /// </summary>
        public override OBidAsk OAsk
        {
            get
            {
                int dayIndx = BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET);
                int price = BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET + 2);
                int tmpTime = BytePacker.unpack2ByteNum(myRawData, OASK_OFFSET + 4);
                return new OBidAsk(dayIndx, price, TOD_MASK & tmpTime);
            }
        }
    }
}
