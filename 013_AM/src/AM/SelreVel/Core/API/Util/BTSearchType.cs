/*
 * Names search and update operations as bit flags and wraps each one in a small object that
 * exposes the int value through SearchVal. Shared static instances cover the common operations,
 * and new instances can be built from any ScanType.
 */
namespace SelreVel.Core.API.Util {
  public class BTSearchType {
    public enum ScanType {
      /// <summary>
      /// These are single-bit operations, and the later members are ORs of them. For example, BTLE
      /// is BTLT|BTEQ = 3, BTGE is BTEQ|BTGT = 6 and BTREFRESH is BTEQ|BTIN = 0x0A.
      /// </summary>
      BTLT = 0x01,
      BTEQ = 0x02,
      BTGT = 0x04,
      BTIN = 0x08,
      BTFIRST = 0x10,
      BTLAST = 0x20,
      BTADD  = 0x40,
      BTDEL  = 0x80,
      BTPACK = 0x100,
      BTLE = 0x03,
      BTGE = 0x06,      
      BTREFRESH = 0x0A,
      /// <summary>
      /// Has the same value as BTEQ, so Enum.ToString of 2 may print either name.
      /// </summary>
      BTFIND = 0x02,
      BTDELETE = 0x80|0x02,
      BTDELFIRST = 0x80|0x10,
      BTDELLAST = 0x80|0x20
    };

    public static BTSearchType LessThan = new BTSearchType(ScanType.BTLT);
    public static BTSearchType Equal = new BTSearchType(ScanType.BTEQ);
    public static BTSearchType GreaterThan = new BTSearchType(ScanType.BTGT);
    public static BTSearchType First = new BTSearchType(ScanType.BTFIRST);
    public static BTSearchType Last = new BTSearchType(ScanType.BTLAST);
    public static BTSearchType Add = new BTSearchType(ScanType.BTADD);
    public static BTSearchType Pack = new BTSearchType(ScanType.BTPACK);
    public static BTSearchType LessEqual = new BTSearchType(ScanType.BTLE);
    public static BTSearchType GreaterEqual = new BTSearchType(ScanType.BTGE);
    public static BTSearchType Refresh = new BTSearchType(ScanType.BTREFRESH);
    /// <summary>
    /// Built from BTEQ, so Find and Equal carry the same value.
    /// </summary>
    public static BTSearchType Find = new BTSearchType(ScanType.BTEQ);
    public static BTSearchType Delete = new BTSearchType(ScanType.BTDELETE);
    public static BTSearchType DeleteFirst = new BTSearchType(ScanType.BTDELFIRST);
    public static BTSearchType DeleteLast = new BTSearchType(ScanType.BTDELLAST);

    private ScanType searchVal;

    public BTSearchType(ScanType searchVal) {
      this.searchVal = searchVal;
    }

    public int SearchVal {
      get {
        return (int)searchVal;
      }
    }

    public override string ToString() {
      return searchVal.ToString();
    }
  }
}
