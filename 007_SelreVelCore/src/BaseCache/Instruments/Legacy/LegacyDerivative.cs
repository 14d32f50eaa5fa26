/*
 * Reads and writes derivative fields of a legacy instrument record directly in the raw byte buffer
 * held by the base class, with each property mapped to a fixed offset through BytePacker. The
 * packed word at offset 263 is decoded by initDeriv into cached months and flags, a multiplier
 * mantissa and a multiplier scale. The constructors run that decode, and so does TradeSide's
 * getter, so the cached values pick up later buffer writes only after such a read. BuyValue and
 * SellValue combine a 48-bit raw amount with that multiplier, or with the symbol's MULTIPLIER
 * field when none is packed, and rescale the result to the instrument's Scale.
 */
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;
using static SelreVel.Core.API.Util.InstEnums;
using System;
using SelreVel.Framework.DataModel;
using Price = SelreVel.Core.API.Price;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
  internal class LegacyDerivative : LegacyInstrument
  {
    /// <summary>
    /// Cached copy of the packed word. The low 12 bits are months, bits 12-13 are the trade side,
    /// the bits from 14 up (masked by MAX_BID_ASK_DELTA) are the multiplier mantissa, and the top 3
    /// bits are a signed scale exponent.
    /// </summary>
    private int pmonths_flds;
    private int mult_scale;
    private int mult_value;

    private const int SETTLE_OFFSET = 235;
    private const int SETTLE_LEN = 4;
    private const int IO_OFFSET = 239;
    private const int IO_LEN = 4;
    private const int OPEN2_OFFSET = 243;
    private const int OPEN2_LEN = 4;
    private const int CLOSE_OFFSET = 247;
    private const int CLOSE_LEN = 4;
    private const int CLOSE2_OFFSET = 251;
    private const int CLOSE2_LEN = 4;
    private const int TOTOI_OFFSET = 255;
    private const int TOTOI_LEN = 4;
    private const int TOTVOL_OFFSET = 259;
    private const int TOTVOL_LEN = 4;
    private const int PMONTHS_FLDS_OFFSET = 263;
    private const int PMONTHS_FLDS_LEN = 4;
    private const int EXPIRE_OFFSET = 267;
    private const int EXPIRE_LEN = 2;
    protected const int DERIVATE_EXTENDED_OFFSET = 269;
    /// <summary>
    /// The Bid5/Ask5 offsets start at 243, so they share bytes with Open2, Close, Close2 and TotOI;
    /// the Bid5/Ask5 getters test those fields to decide whether a level is present.
    /// </summary>
    protected const int BID5_DELTA_OFFSET = 243;
    protected const int BID5_DELTA_LEN = 2;
    protected const int BID5_SIZE_OFFSET = 245;
    protected const int BID5_SIZE_LEN = 4;
    protected const int ASK5_DELTA_OFFSET = 249;
    protected const int ASK5_DELTA_LEN = 2;
    protected const int ASK5_SIZE_OFFSET = 251;
    protected const int ASK5_SIZE_LEN = 4;
    protected const int BID_DELTA_EXT_OFFSET = 255;

    internal LegacyDerivative(byte[] msg, int offset, int length) : base(msg, offset, length)
    {
      initDeriv();
    }

    internal LegacyDerivative(byte[] newRawData) : base(newRawData)
    {
      initDeriv();
    }

    public override int Settle
    {
      get { return BytePacker.unpack4ByteNum(myRawData, SETTLE_OFFSET); }
      set { BytePacker.pack4ByteNum(myRawData, SETTLE_OFFSET, value); }
    }

    public override long OI
    {
      get
      {
        int lOI = BytePacker.unpack4ByteNum(myRawData, IO_OFFSET);
        // Values at or below the threshold read as missing. Anything else goes through uint, so a
        // stored -1 comes back as 4294967295.
        return lOI > -2147483640 ? (uint)lOI : InstrumentData.NoNumLong;
      }
      set { BytePacker.pack4ByteNum(myRawData, IO_OFFSET, (uint)value); }
    }

    public override int Bid5Price
    {
      get
      {
        // Reports NoNum when Open2 equals NoNum and the low 16 bits of Close (kept by the shift)
        // match those of NoNum.
        return (Open2 == InstrumentData.NoNum && Close << 16 == InstrumentData.NoNum << 16) ? InstrumentData.NoNum : BytePacker.unpack2ByteSigned(myRawData, BID5_DELTA_OFFSET);
      }
    }

    public override long Bid5Size
    {
      get
      {
        return (Open2 == InstrumentData.NoNum && Close << 16 == InstrumentData.NoNum << 16) ? InstrumentData.NoNumLong : BytePacker.unpack4ByteNum(myRawData, BID5_SIZE_OFFSET);
      }
    }

    public override int Ask5Price
    {
      get
      {
        // Mirrors Bid5: the level is missing when the high 16 bits of Close match NoNum's and
        // Close2 equals NoNum.
        return (Close >> 16 == InstrumentData.NoNum >> 16 && Close2 == InstrumentData.NoNum) ? InstrumentData.NoNum : BytePacker.unpack2ByteSigned(myRawData, ASK5_DELTA_OFFSET);
      }
    }

    public override long Ask5Size
    {
      get
      {
        return (Close >> 16 == InstrumentData.NoNum >> 16 && Close2 == InstrumentData.NoNum) ? InstrumentData.NoNumLong : BytePacker.unpack4ByteNum(myRawData, ASK5_SIZE_OFFSET);
      }
    }

    public override int Open2
    {
      get { return BytePacker.unpack4ByteNum(myRawData, OPEN2_OFFSET); }
      set { BytePacker.pack4ByteNum(myRawData, OPEN2_OFFSET, value); }
    }

    public override int Close
    {
      get { return (BytePacker.unpack4ByteNum(myRawData, CLOSE_OFFSET)); }
      set { BytePacker.pack4ByteNum(myRawData, CLOSE_OFFSET, value); }
    }

    public override int Close2
    {
      get { return BytePacker.unpack4ByteNum(myRawData, CLOSE2_OFFSET); }
      set { BytePacker.pack4ByteNum(myRawData, CLOSE2_OFFSET, value); }
    }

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

    public override DateTime Expire
    {
      // The 2-byte field holds a day count that AspenDate turns into a DateTime; SetExpire does
      // the reverse conversion.
      get { return AspenDate.daysSince1900Factory(BytePacker.unpack2ByteNum(myRawData, EXPIRE_OFFSET)); }
    }

    internal override void SetExpire(DateTime value)
    {
      int days = AspenDate.getDaysSince1900(value);
      BytePacker.pack2ByteNum(myRawData, EXPIRE_OFFSET, days);
    }

    /// <summary>
    /// Stores the day count as given, with no date conversion.
    /// </summary>
    internal override void pack_Expire(int value)
    {
      BytePacker.pack2ByteNum(myRawData, EXPIRE_OFFSET, value);
    }

    private void initDeriv()
    {
      pmonths_flds = BytePacker.unpack4ByteNum(myRawData, PMONTHS_FLDS_OFFSET);

      // The masked mantissa is kept as is when the exponent is not positive.
      int multMantissa = (pmonths_flds >> 14) & MAX_BID_ASK_DELTA;
      int scale_exp = pmonths_flds >> 29;
      // The arithmetic shift gives scale_exp a range of -4 to 3. A positive value is folded into
      // the mantissa and leaves scale 0, while zero or a negative value becomes the scale index;
      // for example, top bits 111 give -1 and so mult_scale 1.
      if (scale_exp > 0)
      {
        multMantissa *= Price.AspenScale.scaleFactory((ScaleFactors)scale_exp).Denominator1;
        mult_scale = 0;
      }
      else
        mult_scale = -scale_exp;
      mult_value = multMantissa;
    }

    public override int PMonthsFlds { get { return (pmonths_flds & 0xFFF); } }

    public override int TradeSide
    {
      get
      {
        // Re-decodes the packed word so that a value written by the setter, which changes only the
        // buffer, is seen here. This also refreshes Multiplier and MultScale.
        initDeriv();
        return (pmonths_flds >> 12 & 3);
      }
      // The setter replaces bits 12-13 of the packed word, keeping the months, multiplier and
      // scale bits.
      set { BytePacker.pack4ByteNum(myRawData, PMONTHS_FLDS_OFFSET, (BytePacker.unpack4ByteNum(myRawData, PMONTHS_FLDS_OFFSET) & ~0x3000) | (value << 12)); }
    }

    public override int Multiplier
    {
      // A zero mantissa means no multiplier is packed.
      get { return mult_value != 0 ? mult_value : InstrumentData.NoNum; }
    }

    public override ScaleFactors MultScale
    {
      get { return (ScaleFactors)mult_scale; }
    }

    public override long BuyValue
    {
      get
      {
        // The high 16 bits from offset 193 and the low 32 bits from 189 form a 48-bit amount. The
        // uint cast stops a set top bit in the low part from being subtracted.
        long val = ((long)BytePacker.unpack2ByteNum(myRawData, 193) << 32) +
            (uint)BytePacker.unpack4ByteNum(myRawData, 189);
        // A stored amount equal to this constant means the value is missing.
        if (val == 140737488355330L) return InstrumentData.NoNumLong;

        decimal dVal = val;
        ScaleFactors sf = Scale;
        if (mult_value > 0)
        {
          dVal *= mult_value;
          // For example, Scale 7 with mult_scale 2 gives index 9, which is over 8. The amount is
          // then divided by MultScale's denominator instead, and the index goes back to Scale.
          sf = (ScaleFactors)((int)sf + mult_scale);
          if ((int)sf > 8)
          {
            dVal /= Price.AspenScale.scaleFactory(MultScale).Denominator1;
            sf = Scale;
          }
        }
        else
        {
          // With no packed multiplier, the symbol's MULTIPLIER field is used instead; a NaN, zero
          // or negative value makes the whole value missing.
          double mult = Util.SILUtils.Instance.GetSymbolFieldValue<double>(Symbol, SILField.MULTIPLIER);
          if (!double.IsNaN(mult) && mult > 0) dVal *= (decimal)mult;
          else return InstrumentData.NoNumLong;
        }
        // Rounds half away from zero, so a quotient of 2.5 becomes 3 and -2.5 becomes -3.
        return (long)Math.Round(dVal / Price.AspenScale.scaleFactory(sf).Denominator1, MidpointRounding.AwayFromZero);
      }
    }

    public override long SellValue
    {
      get
      {
        // Repeats BuyValue's steps on the 48-bit amount at offsets 195 and 199.
        long val = ((long)BytePacker.unpack2ByteNum(myRawData, 199) << 32) +
        (uint)BytePacker.unpack4ByteNum(myRawData, 195);
        if (val == 140737488355330L) return InstrumentData.NoNumLong;

        decimal dVal = val;
        ScaleFactors sf = Scale;
        if (mult_value > 0)
        {
          dVal *= mult_value;
          sf = (ScaleFactors)((int)sf + mult_scale);
          if ((int)sf > 8)
          {
            dVal /= Price.AspenScale.scaleFactory(MultScale).Denominator1;
            sf = Scale;
          }
        }
        else
        {
          double mult = Util.SILUtils.Instance.GetSymbolFieldValue<double>(Symbol, SILField.MULTIPLIER);
          if (!double.IsNaN(mult) && mult > 0) dVal *= (decimal)mult;
          else return InstrumentData.NoNumLong;
        }
        return (long)Math.Round(dVal / Price.AspenScale.scaleFactory(sf).Denominator1, MidpointRounding.AwayFromZero);
      }
    }
  }
}
