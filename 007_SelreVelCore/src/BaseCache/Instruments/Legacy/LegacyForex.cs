/*
 * Exposes forex-specific fields of a legacy instrument record by reading fixed offsets in the base
 * class's raw byte buffer through BytePacker. Each property here is read-only, and construction
 * only hands the buffer to the base class.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Util;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
  internal class LegacyForex : LegacyInstrument
  {
    private const int BANK_OFFSET = 235;
    private const int BANK_LEN = 4;
    private const int FORWARDS_OFFSET = 239;
    /// <summary>
    /// Seven 4-byte forward values packed back to back, read one at a time by getForward.
    /// </summary>
    private const int FORWARDS_LEN = 28;
    private const int FXDOC_OFFSET = 267;
    private const int FXDOC_LEN = 2;
    private const int FXMOD_OFFSET = 269;
    private const int FXMOD_LEN = 2;
    private const int FXPRE_OFFSET = 271;
    private const int FXPRE_LEN = 4;
    private const int FXPOST_OFFSET = 275;
    private const int FXPOST_LEN = 4;
    private const int TS1LOW_OFFSET = 279;
    private const int TS1LOW_LEN = 4;
    private const int FWD_TERM_OFFSET = 283;
    private const int FWD_TERM_LEN = 2;
    private const int CID_OFFSET = 285;
    private const int CID_LEN = 20;

    internal LegacyForex(byte[] msg, int offset, int length)
      : base(msg, offset, length)
    {
    }

    internal LegacyForex(byte[] newRawData)
      : base(newRawData)
    {
    }

    public override string Bank
    {
      // The four bank bytes become chars one for one.
      get { return new string(new char[] {(char)myRawData[235], (char)myRawData[236], (char)myRawData[237], (char)myRawData[238]}); }
    }

    public override int FxDOC
    {
      // FxDOC and FxMod are 2-byte fields and FxPre and FxPost are 4-byte fields, laid out at
      // adjacent offsets.
      get { return BytePacker.unpack2ByteNum(myRawData, FXDOC_OFFSET); }
    }

    public override int FxMod
    {
      get { return BytePacker.unpack2ByteNum(myRawData, FXMOD_OFFSET); }
    }

    public override int FxPre
    {
      get { return BytePacker.unpack4ByteNum(myRawData, FXPRE_OFFSET); }
    }

    public override int FxPost
    {
      get { return BytePacker.unpack4ByteNum(myRawData, FXPOST_OFFSET); }
    }

    public override int TS1Low
    {
      get { return BytePacker.unpack4ByteNum(myRawData, TS1LOW_OFFSET); }
    }

    public override int FwdTerm
    {
      get { return BytePacker.unpack2ByteNum(myRawData, FWD_TERM_OFFSET); }
    }

    public override string ContribID
    {
      // The string starts at 285 within a 20-byte area; unpackString decides where it ends.
      get { return BytePacker.unpackString(myRawData, CID_OFFSET); }
    }

    protected override int getForward(int indx)
    {
      // Entry indx starts at FORWARDS_OFFSET + indx * 4, so indx 2 reads bytes 247 to 250 and
      // indexes 0 to 6 stay inside the forwards area.
      return BytePacker.unpack4ByteNum(myRawData, FORWARDS_OFFSET + (indx * 4));
    }
  }
}
