using System;
using System.Collections.Generic;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Class with several static extension methods.
	/// </summary>
	public static class InstEnumsExtension
	{
		public static bool IsNotANumber(this int number)
		{
			return InstEnums.IsNotANumber(number);
		}

		/// <summary>
		/// Static method translating MarketStatus into user readable strings.
		/// </summary>
		/// <returns>String for the status.</returns>
		public static string ToUserString(this InstEnums.MarketStatus status)
		{
			// Any status without a case, including UNKNOWN, falls to default and gives an empty
			// string.
			string status2 = string.Empty;

			// STARTUP, CLOSED, CLOSED2 and AFTERMARKET all display as "Closed".
			switch(status)
			{
				case InstEnums.MarketStatus.STARTUP:
				case InstEnums.MarketStatus.CLOSED:
				case InstEnums.MarketStatus.CLOSED2:
				case InstEnums.MarketStatus.AFTERMARKET:
					status2 = "Closed";
					break;
				case InstEnums.MarketStatus.PRE_OPEN1:
					status2 = "Pre-Open1";
					break;
				case InstEnums.MarketStatus.OPEN1:
					status2 = "Open1";
					break;
				case InstEnums.MarketStatus.INTERMISSION:
					status2 = "Intermission";
					break;
				case InstEnums.MarketStatus.PRE_OPEN2:
					status2 = "Pre-Open2";
					break;
				case InstEnums.MarketStatus.OPEN2:
					status2 = "Open2";
					break;
				case InstEnums.MarketStatus.PRE_CLOSE:
					status2 = "Pre-Close";
					break;
				case InstEnums.MarketStatus.OFFHOUR:
					status2 = "OffHour";
					break;
				case InstEnums.MarketStatus.HALT:
					status2 = "Halt";
					break;
				case InstEnums.MarketStatus.PRE_MORNING:
					status2 = "Pre-Morning";
					break;
				case InstEnums.MarketStatus.MORNINGSESSION:
					status2 = "MorningSession";
					break;
				case InstEnums.MarketStatus.PRE_AFTERNOON:
					status2 = "Pre-Afternoon";
					break;
				case InstEnums.MarketStatus.AFTERNOONSESSION:
					status2 = "AfternoonSession";
					break;
				case InstEnums.MarketStatus.SETTLEMENTSESSION:
					status2 = "SettlementSession";
					break;
				case InstEnums.MarketStatus.INTERMISSION2:
					status2 = "Intermission2";
					break;
				case InstEnums.MarketStatus.INTERMISSIOM3:
					status2 = "Intermission3";
					break;
				case InstEnums.MarketStatus.PRE_NIGHT:
					status2 = "Pre-Night";
					break;
				case InstEnums.MarketStatus.NIGHTSESSION:
					status2 = "NightSession";
					break;
				case InstEnums.MarketStatus.CIRCUIT_BREAKER:
					status2 = "CircuitBreaker";
					break;
				case InstEnums.MarketStatus.PRE_TRADE:
					status2 = "Pre-Trade";
					break;
				case InstEnums.MarketStatus.DAYSESSION:
					status2 = "DaySession";
					break;
				default:
					status2 = string.Empty;
					break;
			}

			return status2;
		}
		
		/// <summary>
		/// Returns a short label for the flag. The new and SN forms of the same notice share one
		/// label, and flags without a label return an empty string.
		/// </summary>
		public static string ToShortString(this InstEnums.TradeFlags flag)
		{
			string str;
			switch (flag)
			{
				case InstEnums.TradeFlags.TRD_CAUTION: str = "C"; break;
				case InstEnums.TradeFlags.TRD_NOTICE_PENDING:
				case InstEnums.TradeFlags.TRD_SN_NOTICE_PENDING: str = "NP"; break;
				case InstEnums.TradeFlags.TRD_NONCOMPLIANCE:
				case InstEnums.TradeFlags.TRD_SN_NONCOMPLIANCE: str = "NC"; break;
				case InstEnums.TradeFlags.TRD_NOTICE_RECEIVED:
				case InstEnums.TradeFlags.TRD_SN_NOTICE_RECEIVED: str = "NR"; break;
				case InstEnums.TradeFlags.TRD_STABILIZATION:
				case InstEnums.TradeFlags.TRD_SN_STABILIZATION: str = "ST"; break;
				case InstEnums.TradeFlags.TRD_HALT: str = "H"; break;
				case InstEnums.TradeFlags.TRD_SUSPEND: str = "SP"; break;
				case InstEnums.TradeFlags.TRD_CIRCUIT_BREAKER: str = "CKT BKR"; break;
				case InstEnums.TradeFlags.TRD_PAUSE: str = "P"; break;
				case InstEnums.TradeFlags.TRD_FULLHALT: str = "FH"; break;
				case InstEnums.TradeFlags.TRD_EXPIRED: str = "EXP"; break;
				case InstEnums.TradeFlags.TRD_DELISTED: str = "DLST"; break;
				case InstEnums.TradeFlags.TRD_SN_CAUTION_BUSINESS: str = "CB"; break;
				case InstEnums.TradeFlags.TRD_SN_CAUTION_STATEMENT: str = "CS"; break;
				case InstEnums.TradeFlags.TRD_SN_CAUTION_FREEFLOAT: str = "CF"; break;
				case InstEnums.TradeFlags.TRD_SN_CAUTION_NONCOMPLIANCE:	str = "CC"; break;
				default: str = string.Empty; break;
			}
			return str;
		}
		
		/// <summary>
		/// Convert a ushort value to trade flags.
		/// </summary>
		/// <param name="values">values</param>
		/// <param name="strBuildId">Server build id which provides the raw value</param>
		/// <param name="buildNo">Server build no. which provides the raw value</param>
		/// <returns>flags</returns>
		public static InstEnums.TradeFlags[] ToTradeFlags(this ushort values, string strBuildId = null, int buildNo = -1)
		{
			// The starting capacity is only a hint, and the list can still grow past 5 entries.
			List<InstEnums.TradeFlags> flags = new List<InstEnums.TradeFlags>( 5 ); //at most we ALWAYS have 5, just making it a string word

			// The top 4 bits of the 16-bit raw value, giving 0 to 15.
			int bits = (values >> 12);
			// The server version is read even when both arguments are supplied, so UberMgr's
			// connection info has to be available.
			var version = UberMgr.Instance.CoreMain.ConInfo.ConnectedServerVersion;
			
			if (strBuildId == null)
			{
				strBuildId = version.BuildID;
			}
			
			if (buildNo < 0)
			{
				buildNo = version.BuildNumber;
			}
			
			int result = 0;
			// If the build ID cannot be parsed, result becomes 0 and no flags are returned.
			Int32.TryParse(strBuildId, out result);
			
			// Both the build ID has to be above 5 and the build number above 60 for this newer
			// layout to be used.
			if (result > 5 && buildNo > 60) //kludge new code for do-not-fade-last-state-at-session-transition
			{
				// A high nibble of 8 to 15 maps directly onto TradeFlags values 8 to 15.
				if(bits >= 8 && bits <= 15) //early 4 bits are formatting, bits 9-5 in LSB, fixed issue 33
				{
					flags.Add( (InstEnums.TradeFlags) (bits) ); //can't break in, fixed problem with rule set
				}
				int begin = 0;
				// When bit 11 is set, TRD_CAUTION is added and bits 0 to 3 are skipped. For
				// example, 0x0810 gives [TRD_CAUTION, TRD_SN_CAUTION_NONCOMPLIANCE], because bit 4
				// maps to 16 + 4 = 20.
				if ((values & (1 << 11)) == (1 << 11))//R.FADING_CAUTION indicator is left in MSB, 12th bit
				{
					flags.Add( InstEnums.TradeFlags.TRD_CAUTION );
					begin = 4;
				}
				for (int i = begin; i < 8; i++) //officially this is 8!
				{
					int cmp = 1 << i;
					if ((values & cmp) == cmp) //can't break in, have to go through all bits, if later parcel attachment shows a scid belowit
					{
						// This maps bit i to 16 + i. For example, bit 0 becomes
						// TRD_SN_CAUTION_BUSINESS.
						flags.Add( (InstEnums.TradeFlags) (i + 16) ); //enum 16-TRD_HALT is where the 8 good scid bits start!
					}
				};
			}
			
			else if(result > 5) //someother version we have to check
			{
				InstEnums.TradeFlags r = InstEnums.TradeFlags.TRD_NONE;
				if(bits > 0 && bits <= 14) //early 4 bits are formatting, bits 9-5 in LSB, fixed issue 33
				{
					// A high nibble of 8 to 14 is added straight away. A nibble of 1 to 7 is held
					// back and appended after the 3-bit groups, and 15 is ignored.
					if(bits >= 8) //high Vix revisions include the 8 sonc scid bits along side the 4 bpc group bits
					{
						flags.Add( (InstEnums.TradeFlags) (bits) );
					}
					else //early Vix revisions will overwite the BPC bits with the sonc flag bit
						r = (InstEnums.TradeFlags) (bits);
				}
				for (int i = 0; i < 4; i++) //officially this is 8, but only four bits are set.  Rithmic expressively does NOT implement this because it conflicts with other existing functions, and we're not going to extinguish those functions.
					//Instead, this logic has been put in to just only include the 4 bits which work with the BPC bits
				{
					// Each 3-bit group from bits 0 to 11 becomes a flag from 1 to 7. For example,
					// 0x0009 gives 1 from bits 0 to 2 and 1 from bits 3 to 5, so TRD_UNUSED_1 is
					// added twice, because duplicates are not removed.
					bits = (values >> (i * 3)) & 7; //rithmic starts off with 1, so combos of 7 are illegal, like 111,  they dont mask and Aspen bits conflict with the new SE bits
					if(bits > 0 && bits <= 14) //early 4 bits are formatting, bits 9-5 in LSB, fixed issue 33
					{
						flags.Add( (InstEnums.TradeFlags) (bits) );
					}
				};
				// The held-back high-nibble flag comes last, after the 3-bit group flags.
				if((int)r > 0) //1-7 is Aspen caution tags, 8 thru 15 is Vix filtered BPC I/T and N/C flags
				{
					flags.Add(r);
				}
				
			}
			
			// If the build ID is 5 or lower, this returns an empty array.
			return flags.ToArray(); //FORCE THIS TO BE THE THING TO RETURN
		}
	}
}
