using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;

using SelreVel.Logging;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.Util
{
	public class PreprocessSymbol
	{
		/// <summary>
		/// The logger is only used for warnings about Bridge prefix parsing.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		// "magic" chars
		public const char KeyRights = '\x0001';
		/// <summary>
		/// Control characters are used as markers so that they cannot clash with anything a user
		/// types.
		/// </summary>
		public const char KeyWarrants = '\x0002';
		public const char KeyWhenIssued = '\x0003';
		public const char KeyPreferred = '\x0004';
		/// <summary>
		/// This replaces spaces so that simple form symbol parsing never sees one.
		/// </summary>
		public const char KeyNonSpace = '_';	// used to replace a space chars because simple form symbol parsing can't handle space chars


		public const char KeyBridgeAt = '\\';	// the default instrument class character

		// Characters that separate a Bridge prefix from the rest of the symbol
		public static readonly char[] BridgeClassChars = ";\\&!#*$".ToCharArray();
		public static int BEQMinimumBondNumber = 120;	// lowest accepted bond ID number before a string with a '#' char will considered to be an instrument class/ bridge macro and not a request for a bond ID.  This is a configurable setting in aspen.config

		public const uint BEQCallPrefixParse = 1;
		public const uint BEQPrefixCommandArg = 2;

		// Prefix types between country/instrument class/sector
		public const uint BEQPrefixSetup = 0;
		public const uint BEQPrefixSetupOption = 1;

		// Types of prefix status
		public const uint BEQPrefixExpected = 1;
		public const uint BEQPrefixNeedCCode = 2;

		// Some default system wide prefixes to use with the Bridge Equities feed
		public static string BEQDefaultPrefix = "US\\";
		public static string BEQDefaultOptionPrefix = "US\\";
		public static string BEQDefaultCountryCode = "US";
		public static string BEQDefaultOptionCountryCode = "US";
		public static char BEQDefaultInstrumentClass = KeyBridgeAt;
		public static char BEQDefaultOptionInstrumentClass = KeyBridgeAt;


		// Command parser, for parsing function calls from a combox
		public const char COMMAND_SEPCHAR = ';';
		const string COMMAND_SEPSTR = ";";
		static readonly string[] emptyCommands = new string[] { "" };

		static PreprocessSymbol()
		{
			// If the config value cannot be read, the default of 120 is kept. The prefix reads
			// below have no such guard.
			try { BEQMinimumBondNumber = UberMgr.Instance.GlobalConfig.BEQMinimumBondNumber; } catch { }

			// Figure out country codes and instrument class default prefixes
			BEQDefaultPrefix = UberMgr.Instance.GlobalConfig.BEQDefaultPrefix;
			BEQDefaultOptionPrefix = UberMgr.Instance.GlobalConfig.BEQDefaultOptionPrefix;

			// Only an exact three-character prefix is split. "US\" gives country "US" and class
			// '\'. Any other length keeps the built-in defaults.
			if( BEQDefaultPrefix != null && BEQDefaultPrefix.Length == 3 )
			{
				BEQDefaultCountryCode = BEQDefaultPrefix.Substring( 0, 2 );
				BEQDefaultInstrumentClass = BEQDefaultPrefix[2];
			}

			if( BEQDefaultOptionPrefix != null && BEQDefaultOptionPrefix.Length == 3 )
			{
				BEQDefaultOptionCountryCode = BEQDefaultOptionPrefix.Substring( 0, 2 );
				BEQDefaultOptionInstrumentClass = BEQDefaultOptionPrefix[2];
			}
		}

		// Query to see if a particular feeds uses the non-standard symbol syntax
		// where the symbol begins with a prefix such as "US\"
		public static bool IsUsingPrefix( AspenFeed feed )
		{
			return feed == AspenFeed.BRIDGE;
		}

		public static bool IsUsingPrefix()
		{
			return IsUsingPrefix( UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed );
		}

		public static bool IsUsingSuffix( AspenFeed feed )
		{
			return false;
		}

		public static bool IsUsingSuffix()
		{
			return false;
		}


		// A whole symbol, with no prefix or suffix parts.
		public static string Process( string symbol )
		{
			return Process( symbol, "", "" );
		}

		// Convert a user-entered symbol parts to a symbol the feed will recognize
		public static string Process( string symbol, string prefix, string suffix )
		{
			// When there is no connection, feed stays null. Only the upper-casing and suffix
			// conversion then apply, and no Bridge prefix is added.
			AspenFeed feed = null;
			if( UberMgr.Instance.CoreMain.Connected )
				feed = UberMgr.Instance.CoreMain.ConInfo.ConnectedServerInfo.Feed;

			return Process( symbol, prefix, suffix, feed );
		}


		public static string Process( string symbol, string prefix, string suffix, AspenFeed feed )
		{
			bool isReuters = false;

			if( feed == AspenFeed.REUTERS )
				isReuters = true;

			// Get rid of any space chars that the user may have typed in front or behind the symbol
			symbol = symbol.Trim();

			// Capitalize all symbols, except quoted or mixed case symbols on the Reuters feed
			if( !isReuters || (!AspenSymbol.IsQuoted( symbol ) && !AspenSymbol.IsMixedCase( symbol )) )
				symbol = symbol.ToUpper();


			// Prefix case is only normalised for feeds that use prefixes, and never for Reuters.
			if( IsUsingPrefix( feed ) && !isReuters && prefix != null )
				prefix = prefix.ToUpper();


			if( IsUsingSuffix( feed ) && !isReuters && suffix != null )
				suffix = suffix.ToUpper();


			// Convert a trailing 'WS, 'WI, 'RT or 'PR suffix to its key char
			int quote = symbol.LastIndexOf( '\'' );

			// The quote must have at least two characters after it, so Substring cannot run past
			// the end. Only those two are matched, and anything after them is dropped: "IBM'WSX"
			// becomes "IBM" plus KeyWarrants.
			if( quote >= 0 && quote <= symbol.Length - 3 )
			{
				char escape = '\0';

				switch( symbol.Substring( quote + 1, 2 ).ToUpper() )
				{
					case "WS":
						escape = KeyWarrants;
						break;
					case "WI":
						escape = KeyWhenIssued;
						break;
					case "RT":
						escape = KeyRights;
						break;
					case "PR":
						escape = KeyPreferred;
						break;
				}

				if( escape != '\0' )
				{
					// The whole suffix, from the quote onward, is replaced by a single key char,
					// so "ABC'PR" becomes "ABC" plus KeyPreferred.
					symbol = symbol.Substring( 0, quote ) + escape.ToString();
				}
			}

			// Bridge symbols need a country code and instrument class prefix
			if( feed == AspenFeed.BRIDGE )
			{
				symbol = BEQPrefixDefault( symbol, prefix );
			}

			return symbol;
		}


		//	User has explicitly asked for prospectus cover page
		public static bool BEQIsProspectCommand( string symbol )
		{
			// If does not contain a sigil cant be a prospect command
			if( symbol.IndexOfAny( "!?".ToCharArray() ) < 0 )
			{
				return false;
			}

			// The first character, the sigil, is dropped. The result counts as a prospectus
			// command only if a prefix can be skipped from what follows. "!US\IBM" gives true, and
			// "!IBM" gives false.
			if( symbol.Substring( 1 ).CompareTo( BEQSkipPrefix( symbol.Substring( 1 ), 0 ) ) != 0 )
			{
				return true;
			}

			return false;
		}

		// Heuristic test:  Does the given symbol look like some sort of q macro?
		public static bool BEQLooksLikeQMacro( string symbol )
		{
			// Any three-character symbol, such as "CL#", is taken to be a macro.
			if( symbol.Length == 3 )
			{
				return true;
			}

			int k = 0;
			while( k + 3 < symbol.Length && char.IsNumber( symbol[k + 3] ) )
			{
				k++;
			}

			int bondNum = 0;

			try
			{
				// When no digits follow index 3, k is 0 and Parse throws. The catch leaves bondNum
				// at 0, and the k > 0 test below ignores it.
				bondNum = int.Parse( symbol.Substring( 3, k ) );
			}
			catch { }

			// Test that the bond number is under the limit the system has been set to
			if( k > 0 && bondNum >= BEQMinimumBondNumber )
			{
				return false;
			}

			if( symbol.Length == k + 3 )
			{
				return true;
			}

			// cl#34p
			if( symbol.Length == k + 4 )
			{
				if( symbol[k + 3] == 'P' || symbol[k + 3] == 'p' || symbol[k + 3] == 'C' || symbol[k + 3] == 'c' )
				{
					return true;
				}
			}

			// cl#34@b_p etc
			if( symbol.Length > k + 1 )
			{
				// This is reached for forms like "CL#34@B_P", where a P or C appears somewhere
				// after the '@' or '#'.
				if( symbol[k + 3] == '@' || symbol[k + 3] == '#' )
				{
					char[] chars = "pPcC".ToCharArray();
					int i = symbol.IndexOfAny( chars, k + 3 );

					if( i > 0 && i < symbol.Length )
					{
						return true;
					}
				}
			}

			return false;
		}

		// Ensure we have an instrument class and country code in a bridge symbol
		// Use prefix that was already in symbol if we have one, use default if none can be found
		// Preserves quotation marks (result is formatted in same way as parameter)
		public static string BEQPrefixDefault( string symbolIn, string defaultPrefix )
		{
			string symbolOut;
			bool isQuoted = false;
			string workSym = symbolIn;
			string retSym = symbolIn;

			if( symbolIn.Length == 0 )
				return symbolIn;

			// A quoted symbol is unwrapped before parsing and wrapped again on return, so callers
			// get back the same format they passed in.
			if( symbolIn[0] == '\"' && symbolIn.Length > 2 )
			{
				isQuoted = true;
				workSym = symbolIn.Substring( 1, symbolIn.Length - 2 );
			}

			// The test is > 0, not >= 0, so a sigil in the first position is not converted here.
			if( workSym.IndexOfAny( "\'\",=".ToCharArray() ) > 0 )
			{
				workSym = BEQSymbolToAspen( workSym, false );
				if( isQuoted )
					retSym = "\"" + workSym + "\"";
				else
					retSym = workSym;
			}

			// Macros ('$') and prospectus commands are left as they are
			if( workSym[0] == '$' || BEQIsProspectCommand( workSym ) )
			{
				return retSym;
			}

			string countryCode;
			string instrumentClass;

			int bpr = BEQPrefixParse( workSym, out countryCode, out instrumentClass );

			// On a parse error the symbol is returned as received, with no default prefix added.
			if( bpr <= 0 )
			{
				if( bpr == 0 )
				{
					log.Warn( "Failed to parse Bridge Equities prefix in BEQPrefixDefault" );
				}

				return retSym;
			}

			//	If we have a non-empty and non-null prefix nothing to do
			if( (countryCode != null && countryCode != "") && (instrumentClass != null && instrumentClass != "") )
			{
				return retSym;
			}

			// Create prefix
			string pfx = defaultPrefix;
			// A configured or passed prefix needs at least the two-letter country code, because
			// Substring(0, 2) is taken from it below.
			if( pfx == null || pfx.Length < 2 )
				pfx = BEQDefaultPrefix;

			// Fill in missing values
			if( countryCode == null || countryCode == "" )
			{
				countryCode = pfx.Substring( 0, 2 );
			}

			char instClass = '\0';
			if( pfx.Length < 3 )
			{
				instClass = BEQDefaultInstrumentClass;
			}
			else
			{
				instClass = pfx[2];
			}

			if( instrumentClass != null && instrumentClass.Length > 0 && instrumentClass[0] == PreprocessSymbol.KeyBridgeAt && instClass == PreprocessSymbol.KeyBridgeAt )
			{
				instrumentClass = "";
			}

			if( instrumentClass != "" )
			{
				// The symbol already carries its class char, so only the country is added: "&IBM"
				// becomes "US&IBM".
				symbolOut = countryCode + workSym;
			}
			else
			{
				// With the default "US\" prefix, "IBM" becomes "US\IBM".
				symbolOut = countryCode + instClass + workSym;
			}

			if( isQuoted )
				return "\"" + symbolOut + "\"";
			else
				return symbolOut;
		}

		//	Extract the country code and instrument class of a Bridge symbol prefix
		//
		//	countryCode is two letters, for instance: 'US', or empty string
		//	instrumentClass is the class character found after the country code, or empty string
		//
		//	returns 0 for an empty symbol or a syntax error, 1 otherwise
		public static int BEQPrefixParse( string symbol, out string countryCode, out string instrumentClass )
		{
			char cutClass = '\0';

			// The out values are set to empty before any return, so callers never see null from
			// this method.
			countryCode = instrumentClass = "";
			if( symbol == null || symbol.Length == 0 )
			{
				return 0;
			}

			int symLength = symbol.Length;

			int cutCodeIdx = symbol.IndexOfAny( BridgeClassChars );

			if( symLength <= 0 )
			{
				return 0;
			}

			// cutClass stays '\0' when no class char is present.
			if( symLength > cutCodeIdx && cutCodeIdx >= 0 )
			{
				cutClass = symbol[cutCodeIdx];
			}

			//	length of 2 means probably country code followed by sequity type
			if( cutCodeIdx == 2 )
			{
				if( char.IsLetter( symbol[0] ) && char.IsLetter( symbol[1] ) && cutClass != 0 )
				{
					// A '#' at index 2 is either a bond request or a q macro. A macro is returned
					// with both parts empty, so the caller treats it as having no prefix.
					if( cutClass == '#' && BEQLooksLikeQMacro( symbol ) )
					{
						return 1;
					}

					countryCode = symbol.Substring( 0, 2 );
					instrumentClass = cutClass.ToString();
				}

				return 1;
			}

			//	No country code, only an instrument class
			if( cutCodeIdx == 0 )
			{
				instrumentClass = cutClass.ToString();
				return 1;
			}

			if( cutClass == '#' )
			{
				return 1;
			}

			// A symbol with no class char at all is treated as a plain symbol with no prefix, not
			// as an error.
			if( cutCodeIdx < 0 || cutCodeIdx == symLength )
			{
				return 1;
			}

			//	Syntax error
			return 0;
		}

		//	If string starts with a prefix of some sort return symbol with prefix removed
		//	Otherwise return what we were given
		public static string BEQSkipPrefix( string symbol, uint flags )
		{
			if( symbol == null || symbol.Length < 3 )
				return symbol;

			//	A macro skips everything up to the first class char
			if( symbol[0] == '$' && (flags & BEQPrefixCommandArg) == 0 )
			{
				// If there is no class char, IndexOfAny returns -1 and the +1 makes the whole
				// symbol come back.
				return symbol.Substring( symbol.IndexOfAny( BridgeClassChars ) + 1 );
			}
			else if( char.IsLetterOrDigit( symbol[0] ) && char.IsLetterOrDigit( symbol[1] ) && symbol.IndexOfAny( BridgeClassChars, 2 ) == 2 )
			{
				int k = 3;
				// This skips the whole run of class chars after the two-character code, so
				// "US\IBM" gives "IBM".
				while( symbol.IndexOfAny( BridgeClassChars, k ) == k )
				{
					k++;
				}

				return symbol.Substring( k );
			}

			//	Gen error:
			if( (flags & BEQCallPrefixParse) != 0 )
			{
				log.Warn( "Tried to skip bridge prefix, found no prefix to skip" );
			}

			return symbol;
		}


		//	Convert Bridge sigils to the key chars used by the Aspen symbol parser
		//	Conversion for single character sigils:
		//		"," PREFERRED
		//		""" RIGHTS
		//		"'" WARRANTS
		//		"=" WHEN ISSUED
		//		" " _
		//		"@" \ (only if doAtSign)
		public static string BEQSymbolToAspen( string symbolIn, bool doAtSign )
		{
			string symbol = symbolIn;

			// The output has the same length as the input, because every character maps to exactly
			// one character.
			StringBuilder sb = new StringBuilder();
			for( int i = 0; i < symbol.Length; i++ )
			{
				char c = symbol[i];

				char escape = c;

				switch( c )
				{
					case ',':
						escape = KeyPreferred;
						break;
					case '"':
						escape = KeyRights;
						break;
					case '\'':
						escape = KeyWarrants;
						break;
					case '=':
						escape = KeyWhenIssued;
						break;
					case ' ':
						escape = KeyNonSpace;
						break;
					case '@':
						// Without doAtSign, '@' is kept as typed.
						if( doAtSign )
						{
							escape = KeyBridgeAt;
						}

						break;
					default:	//	Preserve original value if this was not any of the aforementioned chars
						escape = c;
						break;
				}

				sb.Append( escape );
			}

			return sb.ToString();
		}



		public static string[] SplitCommands( string text )
		{
			string[] commands = emptyCommands;

			if( text == null )
			{
				return emptyCommands;
			}

			// With no quotes in the text, a plain split is used and empty segments between
			// separators are kept.
			if( text.IndexOf( "\"" ) < 0 )
			{
				if( text != null && text.Length > 0 )
					commands = text.Split( COMMAND_SEPCHAR );
			}
			else
			{
				//	Have to avoid splitting strings with quoted quote marks in them.	Yuck
				//	This is a test string
				//	"${analyticValues(12, 144, ""ceq,yld,"", tcm4005Y asof: 10d ago )}"
				if( text.IndexOf( COMMAND_SEPSTR ) < 0 )
				{
					commands = new string[1];
					commands[0] = text;
				}
				else
				{
					List<string> parts = new List<string>();

					bool quoted = false;

					StringBuilder curCommand = new StringBuilder();

					for( int i = 0; i < text.Length; i++ )
					{
						// A doubled quote "" toggles the state twice, so quotes inside a quoted
						// argument leave it still quoted.
						if( text[i] == '\"' )
						{
							quoted = !quoted;
							curCommand.Append( text[i] );
						}
						else if( text[i] == COMMAND_SEPCHAR )
						{
							// A separator inside quotes is kept as part of the current command.
							if( !quoted && curCommand.Length > 0 )
							{
								parts.Add( curCommand.ToString() );
								curCommand.Remove( 0, curCommand.Length );
							}
							else
							{
								curCommand.Append( text[i] );
							}
						}
						else
						{
							curCommand.Append( text[i] );
						}
					}

					// The last command has no trailing separator, so it is added here even when it
					// is empty.
					parts.Add( curCommand.ToString() );
					commands = parts.ToArray();
				}
			}

			return commands;
		}

	}
}
