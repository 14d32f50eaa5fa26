/*
 * Turns a password into an 11-byte code: pads with spaces or cuts to 11 bytes, stirs them 5000
 * times with a linear congruential generator seeded at 1, so equal passwords give equal results,
 * then returns them through HexUtils.convert.
 */
namespace SelreVel.Core.Util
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
			char[] charchars = password.ToCharArray();
			byte[] outbytes = new byte[PW_BUF_LEN];
			for (int i = 0; i < PW_BUF_LEN; ++i)
			{
				if (i >= charchars.Length)
					outbytes[i] = (byte)' ';
				else
					outbytes[i] = (byte)charchars[i];
			}
			srnd(1);
			for (int i = 0; i < 5000; ++i)
			{
				int v1 = i % PW_BUF_LEN;
				uint v2 = rnd() % 11;
				outbytes[v1] += (byte)(outbytes[v2] + rnd());
			}
			// keep them within the printable character range
			for (int i = 0; i < PW_BUF_LEN; ++i)
			{
				// Each byte ends up between 63 and 126.
				outbytes[i] = (byte)(((outbytes[i] & 0x7F) | 0x40) - 1);
			}
			return HexUtils.convert(outbytes, 0, PW_BUF_LEN);
		}
	}
}
