/*
 * Two palettes hand out theme colours by position, wrapping around modulo their length; a negative
 * index reads as Transparent and is ignored on write. Each instance copies its default sequence
 * into its own list, so setting an entry changes only that instance. CandleStudyColors can also
 * pick the first of its colours not yet in use.
 */
namespace SelreVel.Charts
{
	using System.Collections.Generic;

	using SelreVel.Windows.Media;

	public class StudyColors
	{
		private static ThemeColor[] DefaultSequence = new ThemeColor[]
		{
			ThemeColor.PriceBar,
			ThemeColor.Volume,
			ThemeColor.Magenta,
			ThemeColor.Cyan,
			ThemeColor.Red,
			ThemeColor.Orange,
			ThemeColor.Yellow,
			ThemeColor.Lime,
			ThemeColor.Green,
			ThemeColor.Blue,
			ThemeColor.Brass,
			ThemeColor.Khaki,
			ThemeColor.LightPink,
			ThemeColor.LightGoldenrodYellow,
		};

		private List<ThemeColor> sequence = new List<ThemeColor>(14);

		public StudyColors()
		{
			sequence.AddRange(DefaultSequence);
		}

		public ThemeColor this[int index]
		{
			get
			{
				if ((index >= 0) && (sequence.Count > 0))
				{
					// With the 14 default colours, index 15 wraps to 1 and returns Volume.
					return sequence[index % sequence.Count];
				}
				return ThemeColor.Transparent;
			}
			set
			{
				if ((index >= 0) && (sequence.Count > 0))
				{
					sequence[index % sequence.Count] = value;
				}
			}
		}

		public int Count
		{
			get
			{
				return sequence.Count;
			}
		}
	}

	public class CandleStudyColors
	{
		private static ThemeColor[] DefaultSequence = new ThemeColor[]
		{
			ThemeColor.Red,
			ThemeColor.Yellow,
			ThemeColor.Lime,
			ThemeColor.Green,
		};

		private List<ThemeColor> sequence;

		public CandleStudyColors()
		{
			sequence = new List<ThemeColor>(4);
			sequence.AddRange(DefaultSequence);
		}

		public ThemeColor this[int index]
		{
			get
			{
				if ((index >= 0) && (sequence.Count > 0))
				{
					return sequence[index % sequence.Count];
				}
				return ThemeColor.Transparent;
			}
			set
			{
				if ((index >= 0) && (sequence.Count > 0))
				{
					sequence[index % sequence.Count] = value;
				}
			}
		}

		public int Count
		{
			get
			{
				return sequence.Count;
			}
		}

		/// <summary>
		/// E.g. with Red and Yellow used this returns Lime; if all four are used it falls back to
		/// originColor.
		/// </summary>
		public ThemeColor GetNextColor(List<ThemeColor> usedColor, 
			ThemeColor originColor)
		{
			ThemeColor nextCandleColor = originColor;

			foreach (ThemeColor c in sequence)
			{
				if (!usedColor.Contains(c))
				{
					nextCandleColor = c;
					break;
				}
			}
			return nextCandleColor;
		}
	}
}
