using System;

namespace SelreVel.Core.Util
{
	internal class BytePacker
	{
		/* maximum value allowable in four byte input into packLong2Short() */
		public const int MAX_FOUR_BYTE_2_TWO_BYTE_VAL = 3276750;
		public const int TWO_BYTE_LEN = 2;
		public const int FOUR_BYTE_LEN = 4;
		public const int SHORT_LEN = TWO_BYTE_LEN;
		public const int INT_LEN = FOUR_BYTE_LEN;

		internal BytePacker()
		{
		}

		internal static void pack2ByteNum(byte[] dest, int offset, int twoByteNumToPack)
		{
			pack2ByteNum(dest, offset, (uint)twoByteNumToPack);
		}

		internal static void pack2ByteNum(byte[] dest, int offset, ulong twoByteNumToPack)
		{
			pack2ByteNum(dest, offset, (uint)twoByteNumToPack);
		}

		/*
		* This function is used to pack a number into a two byte sequence.  
		* The number is packed least significant byte first, so the byte 
		* array will append the least significant byte at index 'offset'.
		* 
		* @param dest the byte array to add the number to
		* @param offset the spot to add the number to
		* @param twoByteNumToPack the uint to be packed in LSB byte first
		* 
		*/
		internal static void pack2ByteNum(byte[] dest,
													   int offset,
													   uint twoByteNumToPack)
		{
			dest[offset] = (byte)(twoByteNumToPack & 0xFF);
			// put the LSB first
			dest[offset + 1] = (byte)((twoByteNumToPack >> 8) & 0xFF);
			// put the MSB second
		}

		/*
		 * This function packs a number that fits into FOUR BASE-256 bytes into
		 * TWO BASE-256 bytes.  No accuracy of the number is lost if and only if
		 * the number is less than 32768 (fits into fifteen bits with room to spare).
		 * 
		 * If the fourByte number >= 32768, but less than 3276750.72, then
		 * this function tries to pack it into two bytes by dividing the data
		 * by 100, and storing the 100x divided data into two bytes using 2^15 (32768)
		 * as a mask  
		 *
		 * NOTES: 
		 *         1. In the case of prices, this means range of values
		 *            can be from 0 to 32767.99
		 * 
		 *         2. In the case of I need accuracy to X digits past the decimal 
		 *            point, the packing mechanism should be adjusted accordingly.
		 * 
		 *         3. With this implementation, dealing with numbers as high as
		 *            FOUR BYTE can result in error. The error comes when 
		 *            these numbers are packed into TWO BYTE, so users should
		 *            be careful of precision loss when using this function:
		 *            
		         *   FOUR BYTES should only contain non-division prices greater 
		         *   than 32,767.99 i.e. 72084.10 between [32768, 3276750],  
		         *   2 byte representation loses precision of 0.01 at the hundredth
		         *   decimal place;    			
		 */

		internal static void packLong2Short(byte[] dest,
														  int offset,
														  uint fourByteNumToPack)
		{
			// if the fourByteNumToPack is cast as FOUR BYTE NUMBER,
			// 		the range is [0, 2^31)
			// 		NOTE: this is different than just a UNSIGNED INT.
			// 				 if FOUR_BYTE_NUMBER, the value that can be standard 
			// 				 represented is exactly 2^31 LESS than a standard UINT
			//
			//
			// 	Meaning: 
			// 			 if ASAPINT is UNSIGNED, this function will capture a value
			// 			 in the range [2^31, 2^32)

			if (fourByteNumToPack < 32768u)
			{
				pack2ByteNum(dest, offset, fourByteNumToPack);    // If the number is LT 2^15, the
				// number will fit into 2^15, so
				// we have 100x precision and can
				// just shove the number straight
				// into two bytes
			}
			else if (fourByteNumToPack < MAX_FOUR_BYTE_2_TWO_BYTE_VAL)
			{
				// if the number is not LT 2^15
				// we can only store its 100x data because
				// of overflow issues... we add 50 so we
				// can round to the nearest whole number
				// when dividing by 100
				//
				pack2ByteNum(dest,
									  offset,
									  ((fourByteNumToPack + 50u) / 100u) | 32768u);
				//
				// by bitwise OR'ing with 2^15, we can
				// determine when we have to multiply by 100
				// when decoding, remember that
				// 							0x8000 = 100000000000000
				//
			}
			else
			{
				pack2ByteNum(dest,
									   offset,
									   0);
			}
		}

		/*
		* This function is used to pack a number into a four byte sequence.  
		* The number is packed least significant byte first, so the byte 
		* array will append the least significant byte at index 'offset'
		* and append the most significant byte at index 'offset+3'.
		* 
		* @param dest the byte array to add the number to
		* @param offset the spot to add the number to
		* @param fourByteNumToPack the uint to be packed in LSB byte first
		* 
		*/
		internal static void pack4ByteNum(byte[] dest,
													   int offset,
													   int fourByteNumToPack)
		{
			pack4ByteNum(dest, offset, (uint)fourByteNumToPack);
		}

		internal static void pack4ByteNum(byte[] dest,
													   int offset,
													   ulong fourByteNumToPack)
		{
			pack4ByteNum(dest, offset, (uint)fourByteNumToPack);
		}

		internal static void pack4ByteNum(byte[] dest,
													   int offset,
													   uint fourByteNumToPack)
		{
			dest[offset] = (byte)(fourByteNumToPack & 0xFF);
			// put the least significant byte
			// in first
			dest[offset + 1] = (byte)((fourByteNumToPack >> 8) & 0xFF);
			dest[offset + 2] = (byte)((fourByteNumToPack >> 16) & 0xFF);
			dest[offset + 3] = (byte)((fourByteNumToPack >> 24) & 0xFF);
		}

		internal static void pack8ByteNum(byte[] dest,
													   int offset,
													   long eightByteNumToPack)
		{
			pack8ByteNum(dest, offset, (ulong)eightByteNumToPack);
		}

		internal static void pack8ByteNum(byte[] dest,
													   int offset,
													   ulong eightByteNumToPack)
		{
			dest[offset] = (byte)(eightByteNumToPack & (ushort)0xFF);
			dest[offset + 1] = (byte)((eightByteNumToPack >> 8) & (ushort)0xFF);
			dest[offset + 2] = (byte)((eightByteNumToPack >> 16) & (ushort)0xFF);
			dest[offset + 3] = (byte)((eightByteNumToPack >> 24) & (ushort)0xFF);
			dest[offset + 4] = (byte)((eightByteNumToPack >> 32) & (ushort)0xFF);
			dest[offset + 5] = (byte)((eightByteNumToPack >> 40) & (ushort)0xFF);
			dest[offset + 6] = (byte)((eightByteNumToPack >> 48) & (ushort)0xFF);
			dest[offset + 7] = (byte)((eightByteNumToPack >> 56) & (ushort)0xFF);
		}

		/*
		* This function is used to unpack a two byte number as received from
		* the front end.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static int unpack2ByteNum(byte[] src, int offset)
		{
			int retVal;
			retVal = src[offset] & 0xFF;						// unpack the least significant byte
			retVal += ((src[offset + 1] & 0xFF) << 8);	// unpack the most significant byte
			return retVal;
		}

		/*
		* This function is used to unpack a two byte *SIGNED* number as received from
		* the front end.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static int unpack2ByteSigned(byte[] src, int offset)
		{
			int retVal;
			retVal = ((src[offset]) & 0xFF);					// unpack the least significant byte
			retVal += ((src[offset + 1] & 0xFF) << 8);	// unpack the most significant byte

			if ((retVal & 0x8000) != 0)	// if the int would appear negative
			{
				retVal = retVal | -(0x10000);		// fill the rest of the bits with 1's
				// so the int will display correctly
			}

			return retVal;
		}

		/*
		* This function is used to unpack a four byte number as received from
		* a source.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static int unpack4ByteNum(byte[] src, int offset)
		{
			return (src[offset] & 0xFF) + ((src[offset + 1] & 0xFF) << 8) + ((src[offset + 2] & 0xFF) << 16) + ((src[offset + 3] & 0xFF) << 24);
		}

		/*
		* This function is used to unpack a six byte number as received from
		* a source.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static long unpack6ByteNum(byte[] src, int offset)
		{
			long retVal = (long)src[offset + 5];
			for (int i = 4; i >= 0; i--)
			{
				retVal <<= 8;
				retVal += src[offset + i];
			}
			return retVal;
		}

		/*
		* This function is used to unpack a six byte SIGNED number as received from
		* a source.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static long unpack6ByteSigned(byte[] src, int offset)
		{
			long retVal = (long)src[offset + 5];
			for (int i = 4; i >= 0; i--)
			{
				retVal <<= 8;
				retVal += src[offset + i];
			}
			if ((retVal & 0x800000000000L) != 0)	// if the long would appear negative
			{
				retVal = retVal | -(0x1000000000000L);		// fill the rest of the bits with 1's
				// so the int will display correctly
			}
			return retVal;
		}


		/*
		* This function is used to unpack a eight byte number as received from
		* a source.  The number is packed least significant byte first so
		* that the least significant byte will be stored at index 'offset'.
		* 
		* @param src the array with the packed number
		* @param offset the spot that the packed number starts at in the array
		*  
		*/
		internal static long unpack8ByteNum(byte[] src, int offset)
		{
			long retVal = (long)src[offset + 7];
			for (int i = 6; i >= 0; i--)
			{
				retVal <<= 8;
				retVal += src[offset + i];
			}
			return retVal;
		}

		internal static string unpackString(byte[] msg, int offset)
		{
			int a = 0;

			for (int i = offset; i < msg.Length; ++i)
			{
				if (msg[i] == 0x00)
				{
					break;
				}
				a++;
			}

			char[] result = new char[msg.Length];
			msg.CopyTo(result, 0);
			return new String(result, offset, a);
		}

		internal static string xTickerUnpackString(byte[] msg, int offset)
		{
			int num_null_chars = 0, length = 0;

			for (int i = offset; i < msg.Length; ++i)
			{
				if (msg[i] == 0x00)
				{
					num_null_chars++;
				}
				if (num_null_chars == 2)
				{
					break;
				}
				length++;
			}

			char[] result = new char[msg.Length];
			msg.CopyTo(result, 0);
			return new String(result, offset, length);
		}

		internal static void writeString(byte[] msg, string fromStr, int offset, int maxLen)
		{
			if (fromStr != null)
			{
				int len = fromStr.Length;
				if (len >= maxLen) len = maxLen - 1;

				for (int i = 0; i < len; ++i)
				{
					msg[i + offset] = (byte)fromStr[i];
				}
			}
		}
	}
}
