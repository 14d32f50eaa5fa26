/*
 * Exposes the bond fields of a legacy instrument record by reading and writing fixed byte
 * positions in the raw buffer that the base class holds. The four yields are 4-byte floats that
 * can be read and written in place. Coupon, issuer, rating, payments, maturity and call date can
 * only be read.
 */
using System;

namespace SelreVel.Core.BaseCache.Instruments.Legacy
{
	internal class LegacyBond:LegacyInstrument
	{
		/// <summary>
		/// The fields sit back to back from byte 235, and the call date ends at 269 + 2. Every
		/// accessor here therefore needs a buffer of at least 271 bytes, and BitConverter or
		/// Array.Copy throws on a shorter one.
		/// </summary>
		private const int BYIELD_OFFSET = 235;
		private const int BYIELD_LEN = 4;
		private const int AYIELD_OFFSET = 239;
		private const int AYIELD_LEN = 4;
		private const int YIELD_HST_OFFSET = 243;
		private const int YIELD_HST_LEN = 4;
		private const int YIELD_CHG_OFFSET = 247;
		private const int YIELD_CHG_LEN = 4;
		private const int COUPON_OFFSET = 251;
		private const int COUPON_LEN = 4;
		private const int ISSUER_OFFSET = 255;
		private const int ISSUER_LEN = 10;
		private const int RATING_OFFSET = 265;
		private const int RATING_LEN = 1;
		private const int PAYMENTS_OFFSET = 266;
		private const int PAYMENTS_LEN = 1;
		private const int MATURE_OFFSET = 267;
		private const int MATURE_LEN = 2;
		private const int CALL_DATE_OFFSET = 269;
		private const int CALL_DATE_LEN = 2;

		/// <summary>
		/// Both constructors pass straight to the base class, which owns myRawData. No
		/// bond-specific check is made on the buffer size.
		/// </summary>
		internal LegacyBond(byte[]  msg, int offset, int length)
			: base(msg, offset, length) 
		{
		}
		internal LegacyBond(byte[] newRawData)
			: base(newRawData)
		{
		}
		/// <summary>
		/// The getter and setter both use BitConverter, which follows the machine's byte order, so
		/// a value written here reads back unchanged on the same machine.
		/// </summary>
		public override float BYield
		{
			get 
			{
				return System.BitConverter.ToSingle(myRawData, BYIELD_OFFSET);
			}
			set 
			{
				Array.Copy (BitConverter.GetBytes (value), 0, myRawData, BYIELD_OFFSET, BYIELD_LEN);
			}
		}
		public override float AYield
		{
			get 
			{
				return System.BitConverter.ToSingle(myRawData, AYIELD_OFFSET);
			}
			set 
			{
				Array.Copy (BitConverter.GetBytes (value), 0, myRawData, AYIELD_OFFSET, AYIELD_LEN);
			}
		}
		public override float YieldHst
		{
			get 
			{
				return System.BitConverter.ToSingle(myRawData, YIELD_HST_OFFSET);
			}
			set 
			{
				Array.Copy (BitConverter.GetBytes (value), 0, myRawData, YIELD_HST_OFFSET, YIELD_HST_LEN);
			}
		}
		public override float YieldChg
		{
			get 
			{
				return System.BitConverter.ToSingle(myRawData, YIELD_CHG_OFFSET);
			}
			set 
			{
				Array.Copy (BitConverter.GetBytes (value), 0, myRawData, YIELD_CHG_OFFSET, YIELD_CHG_LEN);
			}
		}
		/// <summary>
		/// Read-only: the four bytes at 251 are decoded by the shared packer rather than by
		/// BitConverter.
		/// </summary>
		public override int Coupon
		{
			get 
			{
				return Util.BytePacker.unpack4ByteNum(myRawData,COUPON_OFFSET);
			}
		}
		public override string Issuer
		{
			get 
			{
				return Util.BytePacker.unpackString(myRawData, ISSUER_OFFSET);
			}
		}
		/// <summary>
		/// The byte widens to int without a sign, so the result ranges from 0 to 255.
		/// </summary>
		public override int Rating
		{
			get 
			{
				return myRawData[RATING_OFFSET]; 
			}
		}
		public override int Payments
		{
			get 
			{
				return myRawData[PAYMENTS_OFFSET]; 
			}
		}
		/// <summary>
		/// The two bytes at 267 and 268 are decoded by the shared packer, and CallDate decodes 269
		/// and 270 the same way.
		/// </summary>
		public override int Mature
		{
			get 
			{
				return SelreVel.Core.Util.BytePacker.unpack2ByteNum(myRawData,MATURE_OFFSET);
			}
		}
		public override int CallDate
		{
			get 
			{
				return SelreVel.Core.Util.BytePacker.unpack2ByteNum(myRawData, CALL_DATE_OFFSET);
			}
		}
	}
}
