/*
 * Splits feed-specific instrument symbols into a base, a suffix, and an expiration month name. The
 * public entry points send TENFORE and BRIDGE symbols to their own helpers. Every other feed goes
 * through one shared path that looks for an underscore, a "D_" marker, or the first digit.
 * GetSymbolExtension and GetExpirationMonth share processSymbol; its flag chooses between
 * returning the suffix text and turning one character into a month. Month characters are read
 * either by letter arithmetic or as positions in the Continuation month-code strings. Each method
 * logs any exception and returns an empty string instead of throwing.
 */
namespace SelreVel.Core.Util
{
    using System;
    using System.Reflection;
    using SelreVel.Core.API.Util;
    using SelreVel.Core.API.Instruments;
    using SelreVel.Core.BaseCache.Continuations;
    using SelreVel.Logging;

    internal class SymbolParser
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private const char RT_NC_XCH = '.';
        private const int LME_XCHG = 35;
        /// <summary>
        /// Concatenated so the COMSTOCK scans can test for a code from either set with one
        /// IndexOfAny call.
        /// </summary>
        private static readonly String ALL_MONTH_CODES = Continuation.STANDARD_MONTH_CODES + Continuation.GLOBEX_MONTH_CODES;
        /// <summary>
        /// Private constructor, so the class is used only through its static methods.
        /// </summary>
        private SymbolParser()
        {
        }

        /// <summary>
        /// Returns the part of the symbol after its base; for the generic feeds, an underscore
        /// separator stays in the result.
        /// </summary>
        internal static String GetSymbolExtension(String symbol, AspenFeed feed, InstrumentType instType, bool equityMonthCodes, int exchange)
        {
            return processSymbol(symbol, feed, instType, true, equityMonthCodes, exchange);
        }

        /// <summary>
        /// Returns the full month name decoded from the symbol, or an empty string when no month
        /// can be read.
        /// </summary>
        internal static String GetExpirationMonth(String symbol, AspenFeed feed, InstrumentType instType, bool equityMonthCodes, int exchange)
        {
            return processSymbol(symbol, feed, instType, false, equityMonthCodes, exchange);
        }

        internal static String GetSymbolBase(String symbol, AspenFeed feed, InstrumentType instType)
        {
            try
            {
                if (feed == AspenFeed.TENFORE)
                {
                    return TenForeFindSymbolBase(symbol, instType);
                }
                else if (feed == AspenFeed.BRIDGE)
                {
                    return BridgeFindSymbolBase(symbol);
                }
                else
                {
                    // Searching from index 1 keeps a leading underscore from being taken as the
                    // base/suffix separator.
                    int idx = symbol.IndexOf('_', 1);
                    // A DTN symbol containing "D_" skips the underscore split, because its
                    // underscore is part of that marker; it is scanned for digits like a symbol
                    // with no underscore.
                    if (idx < 0 || (feed == AspenFeed.DTN && symbol.IndexOf("D_") >= 0))
                    {
                        idx = 0;
                        int len = symbol.Length;
                        if (len > 2)
                        {
                            if (feed == AspenFeed.COMSTOCK)
                            {
                                // While the rest of the symbol still contains any month-code
                                // character, idx moves at least two places and then on to the next
                                // digit, so it ends at the digit after the last month-code run.
                                while (symbol.Substring(idx, symbol.Length - idx).IndexOfAny(ALL_MONTH_CODES.ToCharArray()) >= 0)
                                {
                                    idx++;
                                    while (++idx < symbol.Length && !Char.IsDigit(symbol[idx])) ;
                                }
                            }
                            else
                            {
                                // Other feeds take the base as everything before the first digit,
                                // counting from index 1; for example "ESZ5" stops at index 3,
                                // giving "ESZ".
                                idx = 1;
                                while (idx < symbol.Length && !Char.IsDigit(symbol[idx]))
                                    idx++;
                            }
                            // For REUTERS only Type 1 backs off one character, whereas other feeds
                            // also back off for options; "ESZ5" as an option on a non-REUTERS feed
                            // then gives base "ES", leaving "Z5" as the suffix.
                            if (feed == AspenFeed.REUTERS)
                            {
                                if (instType.Type == 1)
                                    idx--;
                            }
                            else if (instType.IsOpt || instType.Type == 1)
                            {
                                idx--;
                            }
                        }
                        else
                            idx = len;
                    }
                    return symbol.Substring(0, idx);
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// Turns 1 to 12 into the full month name through the "MMMM" DateTime format, which depends
        /// on the current culture; any other value, including the -1 and 0 used elsewhere for "not
        /// found", gives "".
        /// </summary>
        private static String getMonth(int mcode)
        {
            if (mcode >= 1 && mcode <= 12)
            {
                DateTime dt = new DateTime(2000, mcode, 1);
                return dt.ToString("MMMM");
            }
            return "";
        }

        /// <summary>
        /// Shared by the extension and month entry points. For the generic feeds it finds idx,
        /// where the suffix starts or the month character sits. ch picks the decoding: nonzero
        /// means letter arithmetic and zero means a month-code table lookup.
        /// </summary>
        private static String processSymbol(String symbol, AspenFeed feed, InstrumentType instType, bool isExtension, bool equityMonthCodes, int exchange)
        {
            try
            {
                if (feed == AspenFeed.TENFORE)
                {
                    return TenForeFindProcessSymbol(symbol, feed, instType, isExtension, equityMonthCodes);
                }
                else if (feed == AspenFeed.BRIDGE)
                {
                    return BridgeFindProcessSymbol(symbol, feed, instType, isExtension);
                }
                else
                {
                    int ch = 0;
                    int idx = 0;
                    // A REUTERS option month is the last uppercase letter before the first '.'. It
                    // decodes as A to L giving 1 to 12 and M to X giving 1 to 12 again, so both
                    // 'C' and 'O' give 3. With no uppercase letter, ch stays 0 and the result is
                    // "".
                    if (feed == AspenFeed.REUTERS && !isExtension && instType.IsOpt)
                    {
                        while (idx < symbol.Length && symbol[idx] != RT_NC_XCH)
                        {
                            if (Char.IsUpper(symbol[idx]))
                            {
                                ch = symbol[idx];
                            }
                            idx++;
                        }
                        if (ch >= 'M')
                            ch -= 'L';
                        else
                            ch -= 0x40;
                        return getMonth(ch);
                    }
                    // COMSTOCK Type 2 symbols have neither a suffix nor a month here.
                    if (feed == AspenFeed.COMSTOCK && instType.Type == 2)
                    {
                        return "";
                    }
                    // Letter arithmetic is the default; the DTN and no-underscore branches below
                    // switch to the table lookup by clearing ch.
                    ch = 1;
                    idx = symbol.IndexOf("D_");
                    // For a DTN "D_" symbol, idx moves past the marker to the first digit after
                    // it, and steps back one for options and Type 1, so the character read is the
                    // one before that digit.
                    if (feed == AspenFeed.DTN && idx >= 0)
                    {
                        idx++;
                        while (++idx < symbol.Length && !Char.IsDigit(symbol[idx])) ;
                        if (instType.IsOpt || instType.Type == 1)
                        {
                            idx--;
                        }
                        ch = 0;
                    }
                    else
                    {
                        // The index is found in the substring from 1, so the increment maps it
                        // back to the full symbol and points at the underscore itself; the suffix
                        // then includes the underscore, while the month is read after it.
                        idx = symbol.Substring(1).IndexOf('_');
                        if (idx >= 0)
                            idx += isExtension ? 1 : 2;
                        else if (symbol.Length > 2)
                        {
                            // With no underscore, idx stops at the first digit at index 2 or
                            // later: for "ESZ5" it reaches 3 and then, for an option, steps back
                            // to 'Z' at 2.
                            idx = 0;
                            if (feed == AspenFeed.COMSTOCK)
                            {
                                while (symbol.Substring(idx, symbol.Length - idx).IndexOfAny(ALL_MONTH_CODES.ToCharArray()) >= 0)
                                {
                                    idx++;
                                    while (++idx < symbol.Length && !Char.IsDigit(symbol[idx])) ;
                                }
                            }
                            else
                            {
                                idx++;
                                while (++idx < symbol.Length && !Char.IsDigit(symbol[idx])) ;
                            }
                            if ((instType.IsOpt && feed != AspenFeed.REUTERS) || instType.Type == 1)
                            {
                                idx--;
                            }
                            else if (!isExtension)
                            {
                                return "";
                            }
                            ch = 0;
                        }
                        else
                            return "";
                    }
                    // For this exchange's COMSTOCK options the suffix and month character begin
                    // one place further right.
                    if (exchange == LME_XCHG && instType.IsOpt && feed == AspenFeed.COMSTOCK)
                    {
                        idx++;
                    }
                    if (isExtension)
                    {
                        // The suffix runs from idx to the end of the symbol.
                        return symbol.Substring(idx);
                    }
                    else
                    {
                        if (feed == AspenFeed.COMSTOCK)
                        {
                            // COMSTOCK options use letter arithmetic only when equityMonthCodes is
                            // set, and step back four places if idx lands on a digit. All other
                            // COMSTOCK symbols use the table lookup, whatever the earlier branches
                            // chose.
                            if (instType.IsOpt)
                            {
                                ch = (equityMonthCodes) ? 1 : 0;
                                if (ch == 1)
                                {
                                    if (Char.IsDigit(symbol[idx]))
                                        idx -= 4;
                                }
                            }
                            else
                                ch = 0;
                        }
                        if (ch != 0)
                        {
                            ch = symbol[idx];
                            // 'A'..'L' minus 0x40 give 1..12 and 'M'..'X' minus 'L' give 1..12, so
                            // put and call style letter pairs map to the same month.
                            if (ch >= 'M')
                                ch -= 'L';
                            else
                                ch -= 0x40;
                        }
                        else
                        {
                            // The standard codes are tried before the Globex codes. The month
                            // number is the code's position plus one; a character found in neither
                            // leaves ch at 0, giving "".
                            int m = 0;
                            m = Continuation.STANDARD_MONTH_CODES.IndexOf(symbol[idx]);
                            if (m >= 0)
                            {
                                ch = m + 1;
                            }
                            else
                            {
                                m = Continuation.GLOBEX_MONTH_CODES.IndexOf(symbol[idx]);
                                if (m >= 0)
                                {
                                    ch = m + 1;
                                }
                            }
                        }
                        return getMonth(ch);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// The TENFORE suffix is the text left after the first symBase.Length characters. An
        /// extension request returns it, and a suffix equal to the whole symbol (an empty base)
        /// means no month.
        /// </summary>
        private static String TenForeFindProcessSymbol(String symbol, AspenFeed feed, InstrumentType instType, bool isExtension, bool equityMonthCodes)
        {
            try
            {
                String symBase = TenForeFindSymbolBase(symbol, instType);
                String ext = symbol.Substring(symBase.Length);
                if (isExtension)
                    return ext;
                else if (ext.Equals(symbol))
                    return "";
                else
                {
                    int m = -1;
                    // The month character is read at index ext.Length + 1 of the full symbol, not
                    // inside ext. It is looked up first in the standard codes and then in the
                    // Globex codes.
                    int code = Continuation.STANDARD_MONTH_CODES.IndexOf(symbol[(ext.Length + 1)]);
                    if (code >= 0)
                    {
                        m = code + 1;
                    }
                    else
                    {
                        code = Continuation.GLOBEX_MONTH_CODES.IndexOf(symbol[(ext.Length + 1)]);
                        if (code >= 0)
                            m = code + 1;
                    }
                    // With equityMonthCodes set, letter arithmetic on the same character replaces
                    // any table result.
                    if (equityMonthCodes)
                    {
                        if (symbol[(ext.Length + 1)] >= 'M')
                            m = symbol[(ext.Length + 1)] - 'L';
                        else
                            m = symbol[(ext.Length + 1)] - 0x40;
                    }
                    return getMonth(m);
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// BRIDGE suffix and month come from the prefix-stripped symbol minus its base. A single
        /// leading underscore in the suffix is dropped before anything is returned.
        /// </summary>
        private static String BridgeFindProcessSymbol(String symbol, AspenFeed feed, InstrumentType instType, bool isExtension)
        {
            try
            {
                String sym = BridgeSkipPrefix(symbol);
                String symBase = BridgeFindSymbolBase(symbol);
                String ext = sym.Substring(symBase.Length);
                if (ext.Length == 0)
                {
                    return "";
                }
                if (ext[0] == '_')
                {
                    ext = ext.Substring(1);
                }

                if (isExtension)
                {
                    return ext;
                }
                else if (!instType.IsOpt && instType.Type != 1)
                {
                    return "";
                }
                else
                {
                    int m = -1;
                    // The backslash test uses the original symbol, matching the check in
                    // BridgeFindSymbolBase. In that form the suffix must start with two digits,
                    // which are skipped before the standard-code lookup; Globex codes are not
                    // tried here.
                    if (symbol.IndexOf('\\') >= 0)
                    {
                        if (Char.IsDigit(ext[0]) && Char.IsDigit(ext[1]))
                        {
                            ext = ext.Substring(2);
                            m = Continuation.STANDARD_MONTH_CODES.IndexOf(ext[0]);
                            if (m >= 0)
                            {
                                m = m + 1;
                            }
                            // After a first match, a second lookup is made, after dropping one
                            // leading digit if present, and its match replaces m. When nothing
                            // matches, m stays -1 or 0 and the result is "".
                            if (m > 0)
                            {
                                if (ext.Length > 1 && Char.IsDigit(ext[0]))
                                {
                                    ext = ext.Substring(1);
                                }
                                int code = Continuation.STANDARD_MONTH_CODES.IndexOf(ext[0]);
                                if (code >= 0)
                                {
                                    m = code + 1;
                                }
                            }
                        }
                    }
                    else
                    {
                        // In the non-backslash form, one leading digit is skipped and the next
                        // letter is decoded by the same A–L / M–X arithmetic as the other feeds.
                        if (Char.IsDigit(ext[0]))
                        {
                            ext = ext.Substring(1);
                        }
                        m = ext[0];
                        if (m >= 'M')
                            m -= 'L';
                        else
                            m -= 0x40;
                    }
                    return getMonth(m);
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// Types 2, 3, 6, 8, 9 and 12 use the whole symbol as base, and Type 1 drops its last two
        /// characters. Other types skip any leading digits and take the text from the next digit
        /// onward. From there the kept part begins at the last of its leading digits: "AB12CD"
        /// gives "12CD" and then "2CD".
        /// </summary>
        private static String TenForeFindSymbolBase(String symbol, InstrumentType instType)
        {
            try
            {
                if (symbol.Length <= 2)
                    return symbol;

                switch (instType.Type)
                {
                    case 2:
                    case 3:
                    case 6:
                    case 8:
                    case 9:
                    case 12:
                        return symbol;

                    case 1:
                        return symbol.Substring(0, symbol.Length - 2);

                    default:
                        int i = 0, j;
                        for (; Char.IsDigit(symbol[i]); i++) ;
                        i = symbol.IndexOfAny("0123456789".ToCharArray(), i, symbol.Length - i);
                        String symBase = symbol.Substring(i, symbol.Length - i);
                        if (symBase.Length > 0)
                        {
                            i = 0;
                            for (j = symBase.Length; j > 0 && Char.IsDigit(symBase[i]); j--, i++) ;
                            if (i > 0)
                            {
                                i = i - 1;
                                symBase = symBase.Substring(i, symBase.Length - i);
                            }
                            return symBase;
                        }
                        else
                        {
                            return symbol.Substring(0, symbol.Length - 2);
                        }
                }
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// Returns the index of the first character of source not in matchingChars. It returns -1
        /// when every character matches, and for an empty source.
        /// </summary>
        private static int myStrSpn(String source, String matchingChars)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (matchingChars.IndexOf(source[i]) < 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Strips a BRIDGE prefix in one of two forms. One is a leading '$' followed by any run of
        /// the listed punctuation; the other is two letters followed by such a run, so "AB$$XYZ"
        /// becomes "XYZ". Symbols shorter than three characters are returned unchanged.
        /// </summary>
        private static String BridgeSkipPrefix(String symbol)
        {
            try
            {
                if (symbol.Length < 3)
                {
                    return symbol;
                }
                int i;
                if (symbol[0] == '$')
                {
                    i = myStrSpn(symbol, ";\\&!#*$");
                    return symbol.Substring(i);
                }
                else if (Char.IsLetter(symbol[0]) && Char.IsLetter(symbol[1]) && ";\\&!#*$".IndexOf(symbol[2]) >= 0)
                {
                    i = myStrSpn(symbol.Substring(2), ";\\&!#*$") + 2;
                    return symbol.Substring(i);
                }
                return symbol;
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }

        /// <summary>
        /// The base is taken from the prefix-stripped symbol. In the backslash form it is one
        /// optional letter or digit, then letters, then an optional '.' plus three letters, all
        /// counted into the base. Otherwise it is the leading run of letters, digits and hyphens,
        /// so "IBM-A.X" gives "IBM-A".
        /// </summary>
        private static String BridgeFindSymbolBase(String symbol)
        {
            try
            {
                String sym = BridgeSkipPrefix(symbol);
                int i = 0;
                if (symbol.IndexOf('\\') >= 0)
                {
                    if (Char.IsLetterOrDigit(sym[i]))
                        i++;
                    while (Char.IsLetter(sym[i]))
                        i++;
                    if (sym[i] == RT_NC_XCH && Char.IsLetter(sym[i + 1]) && Char.IsLetter(sym[i + 2]) && Char.IsLetter(sym[i + 3]))
                    {
                        i += 4;
                    }
                }
                else
                {
                    while (Char.IsLetterOrDigit(sym[i]) || sym[i] == '-')
                        if (++i == sym.Length)
                            break;
                }
                return sym.Substring(0, i);
            }
            catch (Exception e)
            {
                log.Error(e, e);
                return "";
            }
        }
    }
}
