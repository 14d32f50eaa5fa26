/*
 * Holds depth, cycle and period settings whose setters silently keep the old value when given one
 * out of range, and parses a period from text by its first letter.
 */
namespace SelreVel.Charts
{
	using System;

	public class Seasonal
	{
		private int depth = 5;
		private int cycle = 1;
		private SeasonalType type = SeasonalType.Yearly;

		public Seasonal()
		{
		}

		public Seasonal(int depth, int cycle, SeasonalType type)
		{
			// Goes through the setters, so an out-of-range depth or cycle leaves the defaults 5
			// and 1 in place.
			Depth = depth;
			Cycle = cycle;
			this.type = type;
		}

		public int Depth
		{
			get
			{
				return depth;
			}
			set
			{
				if ((depth != value) && (value >= 0) && (value <= 50))
				{
					depth = value;
				}
			}
		}

		public int Cycle
		{
			get
			{
				return cycle;
			}
			set
			{
				if ((cycle != value) && (value > 0) && (value <= 1000))
				{
					cycle = value;
				}
			}
		}

		public SeasonalType Type
		{
			get
			{
				return type;
			}
			set
			{
				if (type != value)
				{
					type = value;
				}
			}
		}

		public static SeasonalType ParseType(string str)
		{
			if (str == null)
			{
				throw new ArgumentNullException();
			}

			var t = SeasonalType.Yearly;
			// An empty string, or any first letter other than D, M or W, gives Yearly.
			if (str.Length > 0)
			{
				switch (Char.ToUpper(str[0]))
				{
					case 'D':
						t = SeasonalType.Daily;
						break;
					case 'M':
						t = SeasonalType.Monthly;
						break;
					case 'W':
						t = SeasonalType.Weekly;
						break;
					case 'A':
					case 'Y':
					default:
						t = SeasonalType.Yearly;
						break;
				}
			}
			return t;
		}
	}
}
