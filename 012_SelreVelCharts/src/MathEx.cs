namespace SelreVel.Charts
{
	public class MathEx
	{
		/// <summary>
		/// Positive n is rounded up to the next multiple of div; for other n the cast to int
		/// truncates toward zero and overflows for large quotients.
		/// </summary>
		public static double Ceiling(double n, double div)
		{
			if (n > 0)
			{
				return System.Math.Ceiling(n / div) * div;
			}
			return ((int)(n / div)) * div;
		}

		/// <summary>
		/// Integer division truncates toward zero, so positive n is raised by div - 1 first, for
		/// example Ceiling(7, 5) = 10 and Ceiling(-7, 5) = -5.
		/// </summary>
		public static int Ceiling(int n, int div)
		{
			if (n > 0)
			{
				n += div - 1;
			}
			return (n / div) * div;
		}

		public static long Ceiling(long n, long div)
		{
			if (n > 0)
			{
				n += div - 1;
			}
			return (n / div) * div;
		}

		public static double Floor(double n, double div)
		{
			if (n < 0)
			{
				return System.Math.Floor(n / div) * div;
			}
			return ((int)(n / div)) * div;
		}

		/// <summary>
		/// Negative n is lowered by div - 1 first, so truncation still floors, for example
		/// Floor(-7, 5) = -10.
		/// </summary>
		public static int Floor(int n, int div)
		{
			if (n < 0)
			{
				n += 1 - div;
			}
			return (n / div) * div;
		}

		public static long Floor(long n, long div)
		{
			if (n < 0)
			{
				n += 1 - div;
			}
			return (n / div) * div;
		}
	}
}
