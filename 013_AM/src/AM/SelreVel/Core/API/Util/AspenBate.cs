/*
 * Packs a price-field code, a set of extension flags and a regional exchange number into one int,
 * and reads each part back out. The low three bits hold the BateCode, bits 3 to 11 hold
 * BateExtension flags and bits 12 to 15 hold the RegionalExchanges value. The constructors mask
 * each part into its range, and the properties mask and shift it back out. Single-character
 * exchange codes become exchange bits through a lookup table, and equality compares the packed
 * ints.
 */
using System;
using System.Text;


namespace AM.SelreVel.Core.API.Util {
  public struct AspenBate {
  /// <summary>
  /// 4088 is 0xFF8, which selects bits 3 through 11. That covers every single BateExtension flag
  /// from SELLSIDE (0x8) to FILTERED (0x400) and keeps extensions clear of the code and exchange
  /// bits.
  /// </summary>
  private const int EXTENSION_MASK=4088;

  /// <summary>
  /// Values 0 to 7 fit exactly in the three bits selected by BATE_MASK.
  /// </summary>
  public enum BateCode {
      LAST = 0,
      TRADE = 1,
      BID = 2,
      ASK = 3,
      SETTLE = 4,
      OPEN = 5,
      CLOSE = 6,
      VOLBATE = 7,
    }

    /// <summary>
    /// Each flag is one bit inside EXTENSION_MASK, so flags can be ORed together freely; NEW_HI_LO
    /// and HI_LO_UP_DN are two such combinations.
    /// </summary>
    [Flags] public enum BateExtension {
      NO_EXTENSION = 0x0000,
      SELLSIDE     = 0x0008,
      BUYSIDE      = 0x0200,
      UPTICK       = 0x0010,
      DNTICK       = 0x0020,
      NEWHI        = 0x0040,
      NEWLO        = 0x0080,
      LIMIT        = 0x0100,
      FILTERED     = 0x0400,

      NEW_HI_LO    = NEWHI | NEWLO,
      HI_LO_UP_DN  = NEWHI | NEWLO | DNTICK | UPTICK | SELLSIDE | BUYSIDE
    }
  
  /// <summary>
  /// Selects bits 12 to 15, which gives room for exchange numbers 0 to 15.
  /// </summary>
  internal const int EXCH_MASK=0x0000f000;

  /// <summary>
  /// The order here sets the order in which Extensions() lists the set flags. The combined values
  /// are left out, so only single flag names are printed.
  /// </summary>
  private static BateExtension[] allBateExtensions = new  BateExtension[] {BateExtension.BUYSIDE, BateExtension.UPTICK, BateExtension.DNTICK,
                                                                           BateExtension.NEWHI, BateExtension.NEWLO, BateExtension.LIMIT,
                                                                           BateExtension.SELLSIDE, BateExtension.FILTERED};
	  
	  internal const int BATE_MASK=7;
  const int EXCH_SHIFT=12;

  // Regional Exchange Code identifiers, stored in the bate shifted left by EXCH_SHIFT bits
  //
  public enum RegionalExchanges {
          RX_DEFAULT  =   0,
          RX_BOSTON   =   1,
          RX_CINCIN   =   2,
          RX_MIDWEST  =   3,
          RX_PACIFIC  =   4,
          RX_NASDAQ   =   5,
          RX_PHILLY   =   6,
          RX_INSTINET =   7,
          RX_NYSE     =   8,
          RX_AMEX     =   9,

          /// <summary>
          /// Shifting 16 by EXCH_SHIFT lands on bit 16, which EXCH_MASK clears, so this value packs
          /// as RX_DEFAULT.
          /// </summary>
          MAX_REGIONAL_EXCHANGES = 16
    };

    /// <summary>
    /// Lower-case letters a through x are looked up in exch2enum_tbl by their offset from 'a'. Any
    /// other character, upper case included, gives RX_DEFAULT. For example, 'n' is index 13, which
    /// maps to RX_NYSE (8), and 8 shifted left 12 gives 0x8000.
    /// </summary>
    internal static int shiftCharExchange(char exch) {
      int s = ('a'<=exch && exch <='x') ? exch2enum_tbl[exch-'a'] : (int)RegionalExchanges.RX_DEFAULT;
      s<<=EXCH_SHIFT;
      s &= EXCH_MASK;
      return s;
    }
       
  /// <summary>
  /// Indexed by letter minus 'a', so it must keep exactly 24 entries, for a through x, to match the
  /// range check in shiftCharExchange.
  /// </summary>
  private static int[] exch2enum_tbl = new int [] {
      (int)RegionalExchanges.RX_AMEX,         //a
      (int)RegionalExchanges.RX_BOSTON  ,     //b
      (int)RegionalExchanges.RX_CINCIN  ,     //c
      (int)RegionalExchanges.RX_DEFAULT  ,   //d
      (int)RegionalExchanges.RX_DEFAULT  ,  //e
      (int)RegionalExchanges.RX_DEFAULT  ,  //f
      (int)RegionalExchanges.RX_DEFAULT  ,  //g
      (int)RegionalExchanges.RX_DEFAULT  ,  //h
      (int)RegionalExchanges.RX_INSTINET  ,  //i
      (int)RegionalExchanges.RX_DEFAULT  ,  //j
      (int)RegionalExchanges.RX_DEFAULT  ,  //k
      (int)RegionalExchanges.RX_DEFAULT  ,  //l
      (int)RegionalExchanges.RX_MIDWEST  ,  //m
      (int)RegionalExchanges.RX_NYSE  ,     //n
      (int)RegionalExchanges.RX_DEFAULT  ,  //o
      (int)RegionalExchanges.RX_PACIFIC,   //p
      (int)RegionalExchanges.RX_DEFAULT  ,  //q
      (int)RegionalExchanges.RX_DEFAULT  ,  //r
      (int)RegionalExchanges.RX_NASDAQ,    //s
      (int)RegionalExchanges.RX_NASDAQ,    //t
      (int)RegionalExchanges.RX_DEFAULT  ,  //u
      (int)RegionalExchanges.RX_DEFAULT  ,  //v
      (int)RegionalExchanges.RX_DEFAULT  ,  //w
      (int)RegionalExchanges.RX_PHILLY      //x
        };

    /// <summary>
    /// Takes an already packed value as it is, with no masking.
    /// </summary>
    public AspenBate(int bate) {
      this.bate = bate;
    }

    /// <summary>
    /// Example: BID (2), UPTICK (0x10) and RX_NYSE (8) pack to 2 | 0x10 | 0x8000 = 0x8012. Bits of
    /// a part that fall outside its field are dropped by the masks rather than spilling into a
    /// neighbouring field.
    /// </summary>
    public AspenBate(AspenBate.BateCode bateCode, AspenBate.BateExtension extensionMask, RegionalExchanges regionalExchange) {
      bate = (int)bateCode & 0x00000007 | (int)extensionMask & EXTENSION_MASK | ((int)regionalExchange << EXCH_SHIFT) & EXCH_MASK;
    }

    /// <summary>
    /// Each packed value equals the bare code, with no extensions and exchange 0.
    /// </summary>
    public static AspenBate LastBate=new AspenBate((int)BateCode.LAST);
    public static AspenBate TradeBate=new AspenBate((int)BateCode.TRADE);
    public static AspenBate BidBate=new AspenBate((int)BateCode.BID);
    public static AspenBate AskBate=new AspenBate((int)BateCode.ASK);
    public static AspenBate SettleBate=new AspenBate((int)BateCode.SETTLE);

    public BateCode MyBateCode { 
      get {
          return (BateCode)(bate& BATE_MASK);
      }
    }
    public BateExtension MyBateExtension {
        get {
                return (BateExtension)(bate&EXTENSION_MASK);
            }
      }

    public bool IsFiltered {
      get {
        return (bate & (int)BateExtension.FILTERED)!=0;
      }
    }

    /// <summary>
    /// Returns true if any bit of the argument is set. So passing a combined flag such as NEW_HI_LO
    /// tests for NEWHI or NEWLO, not for both.
    /// </summary>
    public bool HasBateExtension(AspenBate.BateExtension extension) {
      return (bate & (int)extension)!=0;
    }

    public RegionalExchanges RegionalExchange {
      get {
        return (RegionalExchanges)((bate & EXCH_MASK)>>EXCH_SHIFT);
      }
    }

    public int PackedBate {
      get {
        return bate;
      }
    }

    /// <summary>
    /// Builds a comma-separated list of the set single flags, such as "UPTICK, NEWHI", or an empty
    /// string when none are set.
    /// </summary>
    private string Extensions() {
      StringBuilder   retval = new StringBuilder();
      bool first = true;
      foreach(BateExtension ext in allBateExtensions) {
        
        if(HasBateExtension(ext)) {
          if(first) {
            first=false;
          } else {
            retval.Append(", ");
          }
          retval.Append(ext);
        }
      }
      return(retval.ToString());
    }

    public override string ToString() {
      // Reflection supplies the declaring type's name, AspenBate, as the prefix.
      return System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name+" bate:"+MyBateCode.ToString()+", extension:"+Extensions()+", regionalEx:"+RegionalExchange.ToString();
    }

    /// <summary>
    /// Two bates are equal only when every packed bit matches, including the exchange and extension
    /// bits. A boxed object of any other type is never equal.
    /// </summary>
    public override bool Equals (object obj) {
      if(obj is AspenBate)
        return PackedBate == ((AspenBate)obj).PackedBate;
      else
        return false;
    }

    public override int GetHashCode () {
      return base.GetHashCode ();
    }

    private int bate;
  }
    
}
