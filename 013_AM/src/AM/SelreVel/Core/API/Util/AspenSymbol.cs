/*
 * Wraps a ticker symbol, recording whether it arrived in double quotes and whether it mixes upper-
 * and lower-case letters, and stores it with the quotes removed. Comparison and equality ignore
 * case only when neither symbol is mixed case and neither is quoted; otherwise they compare the
 * text as it is. The hash comes from the upper-cased text, so symbols that are equal under either
 * rule share a hash.
 */
using System;

namespace SelreVel.Core.API.Util {
  public class AspenSymbol : IComparable {
    private string symbol;
    private bool isQuoted;
    private bool isMixedCase;
    private int myHashCode;

    public AspenSymbol(string symbol) {
      // Both flags are computed on the raw input. Quotes are not letters, so stripping them first
      // would not change isMixedCase.
      isQuoted = IsQuoted(symbol);
      isMixedCase = IsMixedCase(symbol);
      this.symbol = StripQuotes(symbol);
      myHashCode = this.symbol.ToUpper().GetHashCode();
    }

    public static bool IsQuoted(string symbol) {
      return symbol.StartsWith("\"") && symbol.EndsWith("\"");
    }

    public static string StripQuotes(string symbol) {
      if (!IsQuoted(symbol))
        return symbol;
      else
        return symbol.Substring(1, symbol.Length - 2);
    }

    public string Symbol {
      get {
        return symbol;
      }
    }

    /// <summary>
    /// Non-letters are ignored, so "A1b" counts as mixed while "IBM2" and "123" do not. The method
    /// returns as soon as both cases have been seen.
    /// </summary>
    public static bool IsMixedCase(string symbol) {
      char[] charaters = symbol.ToCharArray();
      bool isUpperCase = false;
      bool isLowerCase = false;
      for (int i = 0; i < charaters.Length; i++) {
        if (Char.IsUpper(charaters[i])) {
          isUpperCase = true;
          if (isLowerCase) 
            return true;
        }
        else if (Char.IsLower(charaters[i])) {
          isLowerCase = true;
          if (isUpperCase) 
            return true;
        }
      }
      return false;
    }

    public static bool IsFullyQualifiedSymbol(string symbol) {
      return symbol.StartsWith("//") || symbol.StartsWith("\"//");
    }

    public int CompareTo(AspenSymbol aspenSymbol) {
      // Example: ibm and IBM are both single-case and unquoted, so they are compared upper-cased
      // and come out equal. IbM against IBM is compared case-sensitively instead.
      if (!(!isMixedCase && !aspenSymbol.isMixedCase && !isQuoted) || aspenSymbol.isQuoted)
        return symbol.CompareTo(aspenSymbol.Symbol);
      else
        return symbol.ToUpper().CompareTo(aspenSymbol.Symbol.ToUpper());
    }

    public int CompareTo(object obj1) {
      AspenSymbol aspenSymbol = obj1 as AspenSymbol;
      // A null or an object of another type sorts as less-than and gets -1.
      if (aspenSymbol == null)
        return -1;
      return CompareTo(aspenSymbol);
    }

    public bool Equals(AspenSymbol aspenSymbol) {
      if (!(!isMixedCase && !aspenSymbol.isMixedCase && !isQuoted) || aspenSymbol.isQuoted)
        return symbol.Equals(aspenSymbol.Symbol);
      else
        return symbol.ToUpper().Equals(aspenSymbol.Symbol.ToUpper());
    }
    
    public override bool Equals (object obj1) {
      AspenSymbol aspenSymbol = obj1 as AspenSymbol;
      return aspenSymbol!=null && this.Equals(aspenSymbol);
    }

    public override int GetHashCode () {
      return this.myHashCode;
    }
    
    public override string ToString(){
      return symbol;
    }
  }
}
