/*
 * Turns a password into a fixed-length string. The first 11 characters, space-padded, are stirred
 * 5000 times by a generator reseeded to 1 on every call, so equal inputs give equal output.
 */
namespace AM.SelreVel.Core.Util
{
	internal class Protect
	{
		private const int PW_BUF_LEN = 11;

		private uint rseed;

		internal Protect()
		{
		}

		private uint rnd()
		{
			rseed = rseed * 214013 + 2531011;
			return rseed >> 16;
		}

		private void srnd(uint seed)
		{
			rseed = seed;
		}

		internal string mangle_pw(string password)
		{
			char[] pw = password.ToCharArray();
			byte[] buf = new byte[11];
			for (int i = 0; i < 11; i++)
			{
				if (i < pw.Length)
				{
					// Only each character's low byte is kept.
					buf[i] = (byte)pw[i];
				}
				else
				{
					buf[i] = 32;
				}
			}
			srnd(1u);
			for (int n = 0; n < 5000; n++)
			{
				int s_t = n % 11;
				uint rn = rnd() % 11;
				buf[s_t] += (byte)((uint)buf[(int)rn] + rnd());
			}
			for (int k = 0; k < 11; k++)
			{
				// Keeps the low seven bits and sets bit 6, then subtracts 1, giving 0x3F to 0x7E.
				buf[k] = (byte)((buf[k] & 0x7F | 0x40) - 1);
			}
			return HexUtils.convert(buf, 0, 11);
		}
	}
}
