/*
 * Provides static helpers for study calculations over double series, where NaN marks a missing
 * value that usually passes straight through to the output. Most methods return null for a null
 * input and build a new list index by index, and the two-series forms stop at the shorter input.
 * RMax, RMin, RangeSum, Slope and Cross instead look back over earlier non-NaN values, so each
 * result depends on history rather than one index. The display-setting methods write a per-index
 * AltColors list onto a StudyLine, and the price-scale pair converts a box size by the scale's
 * Units.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Studies
{
	/// <summary>
	/// This class contains convenience functions to ease calculation.
	/// </summary>
	public static class Function
	{
		#region Basic Calculations

		public static List<double> Abs(IList<double> input)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			int count = input.Count;
			List<double> results = new List<double>(count);
			for (i = 0; i < count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(Math.Abs(input[i]));
				}
			}
			return results;
		}

		/// <summary>
		/// Builds a constant series that keeps the input's NaN pattern; for example [1, NaN, 3]
		/// with value 5 gives [5, NaN, 5].
		/// </summary>
		public static List<double> CreateArray(IList<double> input, double value)
		{
			List<double> results = null;
			if (input != null)
			{
				results = new List<double>(input.Count);
				foreach (double d in input)
				{
					results.Add(Double.IsNaN(d) ? Double.NaN : value);
				}
			}
			return results;
		}
		/// <summary>
		/// Outside the inclusive range startIndex..endIndex every slot is NaN, and inside it the
		/// value is used unless the input is NaN there; count 5, start 1, end 3 gives [NaN, v, v,
		/// v, NaN]. An endIndex at or past input.Count makes input[i] throw.
		/// </summary>
		public static List<double> CreateArrayByPeriod(IList<double> input, double value, int startIndex, int endIndex)
		{
			List<double> results = null;
			if (input != null)
			{
				int count = input.Count;
				results = new List<double>(count);

				for (int i = 0; i < startIndex; i++)
				{
					results.Add(Double.NaN);
				}
				for (int i = startIndex; i <= endIndex; i++)
				{
					results.Add(Double.IsNaN(input[i]) ? Double.NaN : value);
				}
				for (int i = endIndex + 1; i < count; i++)
				{
					results.Add(Double.NaN);
				}
			}
			return results;
		}

		/// <summary>
		/// Shifts array by a given amount; positive shifts right, negative is left.
		/// </summary>
		public static IList<double> ShiftArray(IList<double> input, int shift)
		{
			// A zero shift or null input returns the same list instance rather than a copy.
			if (input == null || shift == 0)
			{
				return input;
			}
			int count = input.Count;
			if (count == 0)
			{
				return input;
			}

			List<double> results = new List<double>(count + Math.Abs(shift));

			// Starting i at -shift emits one leading NaN per step of positive shift, then copies
			// from index 0 until count values exist, dropping the tail; [a,b,c,d] shifted 1 gives
			// [NaN,a,b,c]. For shift -1, i starts at 1, giving b,c,d.
			int i = 0 - shift;
			for (; i < 0 && results.Count < count; i++)
			{
				results.Add(Double.NaN);
			}
			for (; i < count && results.Count < count; i++)
			{
				results.Add(input[i]);
			}
			// For a negative shift this pads one NaN per step at the end, so [a,b,c,d] shifted -1
			// ends as [b,c,d,NaN].
			i = shift;
			for (; i < 0; i++)
			{
				results.Add(Double.NaN);
			}
			return results;
		}

		/// <summary>
		/// Shift the array by period, but don't cutoff values at ends of array
		/// </summary>        
		public static IList<double> ShiftAndPreserveArray(IList<double> input, int period)
		{
			// The result length is Count + period: a positive period prepends that many NaNs and
			// keeps every input value. A negative period just returns the first Count + period
			// values unshifted, so count 5 with period -2 yields input[0..2].
			int total = input.Count + period;
			List<double> results = new List<double>(total);
			for (int i = 0; i < total; i++)
			{
				if (period > 0 && i >= period)
					results.Add(input[i - period]);
				else if (period < 0 && i < input.Count)
					results.Add(input[i]);
				else
					results.Add(Double.NaN);
			}
			return results;
		}

		/// <summary>
		/// Each non-NaN index takes the max of itself and earlier non-NaN values, counting period
		/// non-NaN values including itself; NaN indices stay NaN. For [3, NaN, 1, 5, 2] with period
		/// 2 this gives [3, NaN, 3, 5, 5]. A period of zero or less returns the input values.
		/// </summary>
		public static List<double> RMax(IList<double> input, int period)
		{
			int count = input.Count;
			List<double> results = new List<double>(count);
			// we're going to start from the front of the input array and move down the list until
			// we find a non-NaN value. Then we will start with this index and move backwards.
			// We will add the max value of each value encountered until our sigma index runs out
			for (int i = 0; i < count; i++)
			{
				double xMax = input[i];
				if (!double.IsNaN(xMax))
				{
					// we aren't running into a NaN value, so move backwards collecting max values
					for (int j = 0, k = i; k >= 0 && j < period; k--)
					{
						double currentValue = input[k];
						if (!Double.IsNaN(currentValue))
						{
							j++;
							if (currentValue > xMax)
							{
								xMax = currentValue;
							}
						}
					}
				}
				results.Add(xMax);
			}
			return results;
		}

		/// <summary>
		/// Mirror of RMax using the minimum; [3, NaN, 1, 5, 2] with period 2 gives [3, NaN, 1, 1,
		/// 2].
		/// </summary>
		public static List<double> RMin(IList<double> input, int period)
		{
			int count = input.Count;
			List<double> results = new List<double>(count);
			// we're going to start from the front of the input array and move down the list until
			// we find a non-NaN value. Then we will start with this index and move backwards.
			// We will add the min value of each value encountered until our sigma index runs out
			for (int i = 0; i < count; i++)
			{
				double xMin = input[i];
				if (!double.IsNaN(xMin))
				{
					// we aren't running into a NaN value, so move backwards collecting min values
					for (int j = 0, k = i; k >= 0 && j < period; k--)
					{
						double currentValue = input[k];
						if (!Double.IsNaN(currentValue))
						{
							j++;
							if (currentValue < xMin)
							{
								xMin = currentValue;
							}
						}
					}
				}
				results.Add(xMin);
			}
			return results;
		}

		public static List<double> Power(IList<double> input, double power)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					// Math.Pow returns NaN for a negative base with a fractional power, so NaN can
					// appear even where the input was valid.
					results.Add(Math.Pow(input[i], power));
				}
			}
			return results;
		}

		public static List<double> Add(IList<double> termA, IList<double> termB)
		{
			if (termA == null || termB == null)
			{
				return null;
			}
			int i;
			// Only indices present in both lists are produced, so unequal lengths silently
			// truncate to the shorter one.
			int count = Math.Min(termA.Count, termB.Count);
			List<double> results = new List<double>(count);
			for (i = 0; i < count; i++)
			{
				if (Double.IsNaN(termA[i]) || Double.IsNaN(termB[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(termA[i] + termB[i]);
				}
			}
			return results;
		}

		public static List<double> Add(IList<double> input, double scalar)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(input[i] + scalar);
				}
			}
			return results;
		}

		public static List<double> Subtract(IList<double> termA, IList<double> termB)
		{
			if (termA == null || termB == null)
			{
				return null;
			}
			int count = Math.Min(termA.Count, termB.Count);
			List<double> results = new List<double>(count);
			for (int i = 0; i < count; i++)
			{
				double a = termA[i];
				double b = termB[i];
				if (Double.IsNaN(a) || Double.IsNaN(b))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(a - b);
				}
			}
			return results;
		}

		public static List<double> Subtract(IList<double> termA, double scalar)
		{
			if (termA == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(termA.Count);
			for (i = 0; i < termA.Count; i++)
			{
				if (Double.IsNaN(termA[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(termA[i] - scalar);
				}
			}
			return results;
		}

		public static List<double> Multiply(IList<double> termA, IList<double> termB)
		{
			if (termA == null || termB == null)
			{
				return null;
			}
			int i;
			int count = Math.Min(termA.Count, termB.Count);
			List<double> results = new List<double>(count);
			for (i = 0; i < count; i++)
			{
				if (Double.IsNaN(termA[i]) || Double.IsNaN(termB[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(termA[i] * termB[i]);
				}
			}
			return results;
		}

		public static List<double> Multiply(IList<double> input, double scalar)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(input[i] * scalar);
				}
			}
			return results;
		}

		public static List<double> Divide(IList<double> termA, IList<double> termB)
		{
			if (termA == null || termB == null)
			{
				return null;
			}
			int i;
			int count = Math.Min(termA.Count, termB.Count);
			List<double> results = new List<double>(count);
			for (i = 0; i < count; i++)
			{
				// A zero divisor gives NaN rather than infinity.
				if (Double.IsNaN(termA[i]) || Double.IsNaN(termB[i]) || termB[i] == 0)
				{
					results.Add(Double.NaN);
				}
				else if (termA[i] == 0)
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(termA[i] / termB[i]);
				}
			}
			return results;
		}

		public static List<double> Divide(IList<double> input, double scalar)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				// A zero scalar turns every element into NaN.
				if (Double.IsNaN(input[i]) || scalar == 0)
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(input[i] / scalar);
				}
			}
			return results;
		}

		public static List<double> Divide(double scalar, IList<double> input)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				// Only a zero scalar is caught here; a zero element still divides, so 1 / 0 yields
				// positive infinity.
				if (Double.IsNaN(input[i]) || scalar == 0)
				{
					results.Add(Double.NaN);
				}
				else
				{
					results.Add(scalar / input[i]);
				}
			}
			return results;
		}

		public static List<double> Sqrt(IList<double> input)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			List<double> results = new List<double>(input.Count);
			for (i = 0; i < input.Count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
				}
				else
				{
					// Math.Sqrt returns NaN for negative values.
					results.Add(Math.Sqrt(input[i]));
				}
			}
			return results;
		}

		/// <summary>
		/// Sum of the last range non-NaN values of the array at each index
		/// </summary>
		public static List<double> RangeSum(IList<double> input, int range)
		{
			if (input == null)
			{
				return null;
			}
			int i, j, rangeShift;
			int count = input.Count;
			List<double> results = new List<double>(count);
			double x;
			double sum = 0;
			for (i = 0; i < count; i++)
			{
				if (Double.IsNaN(input[i]))
				{
					results.Add(Double.NaN);
					continue;
				}
				//initilize the Nan loop up variable
				rangeShift = 0;
				//variable to count the difference between the Range and nonNanCount
				sum = 0;
				double numCount = 0;
				// Each NaN met while walking back bumps rangeShift, which widens the window by
				// one, so the sum covers the last range non-NaN values or fewer near the start.
				// For [1, NaN, 2, 3] with range 2, index 2 sums 2 and 1 to give 3, and index 3
				// sums 3 and 2 to give 5.
				for (j = i; j >= 0 && (j > (i - range - rangeShift)); j--)
				{
					x = input[j];
					if (Double.IsNaN(x))
						rangeShift++;
					else
						sum += x;

					numCount++;
				}
				results.Add(sum);
			}
			return results;
		}

		public static double HighestHigh(IList<double> input, int startIndex, int endIndex)
		{
			if (input == null)
			{
				return Double.NaN;
			}
			int i;
			double n = Double.NaN;
			// The range is inclusive and clamped to the end of the input; an empty range returns
			// NaN.
			for (i = startIndex; i <= endIndex && i < input.Count; i++)
			{
				// A leading NaN seeds n, and later values replace it; a NaN after a valid value is
				// skipped because comparisons with NaN are false. For [NaN, 4, 7, 2] over 0..3 the
				// result is 7.
				if (Double.IsNaN(n))
				{
					n = input[i];
				}
				else if (input[i] > n)
				{
					n = input[i];
				}
			}

			return n;
		}

		public static double LowestLow(IList<double> input, int startIndex, int endIndex)
		{
			if (input == null)
			{
				return Double.NaN;
			}
			int i;
			double n = Double.NaN;
			// Same scan as HighestHigh, keeping the smallest value instead.
			for (i = startIndex; i <= endIndex && i < input.Count; i++)
			{
				if (Double.IsNaN(n))
				{
					n = input[i];
				}
				else if (input[i] < n)
				{
					n = input[i];
				}
			}
			return n;
		}

		public static List<double> Slope(IList<double> input, double period)
		{
			if (input == null)
			{
				return null;
			}
			int i;
			int count = input.Count;
			List<double> results = new List<double>(count);
			for (i = 0; i < count; i++)
			{
				double yVal;
				// Indices before the period have no earlier point to compare against, so they are
				// NaN; the period is truncated to an int.
				if (i >= (int)period)
				{
					double y = input[i];
					if (Double.IsNaN(y))
					{
						yVal = Double.NaN;
					}
					else
					{
						double ynMinus, xnMinus;
						double xn = i;
						int j = i - (int)period;
						// Steps back from i - period past NaN values to the nearest valid earlier
						// point, and the run in x widens to match. For [1, 2, NaN, 5] with period
						// 2, index 3 gives (5 - 2) / (3 - 1) = 1.5. If every earlier value is NaN,
						// the result is NaN.
						do
						{
							xnMinus = j;
							ynMinus = input[j];
							j--;
						} while (j >= 0 && Double.IsNaN(ynMinus));

						yVal = (y - ynMinus) / (xn - xnMinus);
					}
				}
				else
				{
					yVal = Double.NaN;
				}
				results.Add(yVal);
			}
			return results;
		}
		public static List<double> Cross(IList<double> termA, IList<double> termB)
		{
			if (termA == null || termB == null)
			{
				return null;
			}

			int count = Math.Min(termA.Count, termB.Count);
			List<double> results = new List<double>(count);
			// Each last value tracks its own series' most recent non-NaN value, so a gap in one
			// series does not reset the comparison.
			double termALast = double.NaN;
			double termBLast = double.NaN;
			// Cross of termA and termB
			for (int i = 0; i < count; i++)
			{
				double termAValue = termA[i];
				double termBValue = termB[i];

				if (Double.IsNaN(termAValue) || Double.IsNaN(termBValue))
				{
					results.Add(Double.NaN);
				}
				else if (Double.IsNaN(termALast) || Double.IsNaN(termBLast))
				{
					results.Add(Double.NaN);
				}
				else if (termALast <= termBLast && termAValue > termBValue)
				{
					results.Add(1);
				}
				else if (termALast >= termBLast && termAValue < termBValue)
				{
					results.Add(-1);
				}
				else
				{
					results.Add(0);
				}
				if (!Double.IsNaN(termAValue))
				{
					termALast = termAValue;
				}
				if (!Double.IsNaN(termBValue))
				{
					termBLast = termBValue;
				}
			}
			return results;
		}

		#endregion

		#region Display Setting
		public static void SetDisplayColor(StudyLine Line, bool isDrawLineCompareValue, int compareValue = 0)
		{
			try
			{
				if (Line.DataArray != null)
				{
					// The flag on the line is set to the opposite of the comparison mode chosen
					// here.
					Line.IsDrawLineComparePrice = !isDrawLineCompareValue;
					// Index 0 is seeded as COLOR_UP because the previous-value mode starts its
					// loop at 1 and has nothing to compare the first point with. In compare-value
					// mode the loop overwrites it.
					List<StudyLineModel.AltColorType> altColors = new List<StudyLineModel.AltColorType>()
					{
						StudyLineModel.AltColorType.COLOR_UP
					};

					for (int i = isDrawLineCompareValue ? 0 : 1; i < Line.DataArray.Count; i++)
					{
						StudyLineModel.AltColorType colType = StudyLineModel.AltColorType.COLOR_UP;
						if (isDrawLineCompareValue)
						{
							// A NaN value fails the less-than test, so it stays COLOR_UP.
							if (Line.DataArray[i] < compareValue)
							{
								colType = StudyLineModel.AltColorType.COLOR_DOWN;
							}
						}
						else
						{
							//comparing with pre value
							if (Line.DataArray[i] < Line.DataArray[i - 1])
							{
								colType = StudyLineModel.AltColorType.COLOR_DOWN;
							}
						}

						if (i < altColors.Count)
						{
							altColors[i] = colType;
						}
						else
						{
							altColors.Add(colType);
						}
					}
					Line.AltColors = altColors;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("[SetDisplayColor] " + ex.StackTrace);
			}
		}

		public static void SetDisplayColor(StudyLine Line, StudyLine Compareline)
		{
			try
			{
				if (Line.DataArray != null
					&& Compareline.DataArray != null)
				{
					List<StudyLineModel.AltColorType> altColors = new List<StudyLineModel.AltColorType>()
					{
						StudyLineModel.AltColorType.COLOR_UP
					};

					for (int i = 0; i < Line.DataArray.Count; i++)
					{
						StudyLineModel.AltColorType colType = StudyLineModel.AltColorType.COLOR_UP;

						// Values with no counterpart in the compare line, or facing a NaN there,
						// stay COLOR_UP.
						if (i < Compareline.DataArray.Count && !Double.IsNaN(Compareline.DataArray[i]) && Line.DataArray[i] < Compareline.DataArray[i])
						{
							colType = StudyLineModel.AltColorType.COLOR_DOWN;
						}

						if (i < altColors.Count)
						{
							altColors[i] = colType;
						}
						else
						{
							altColors.Add(colType);
						}
					}
					Line.AltColors = altColors;
				}
			}
			catch (Exception ex)
			{
				throw new Exception("[SetDisplayColorLine] " + ex.StackTrace);
			}
		}

		public static void SetDisplayColorRisingFalling(StudyLine Line)
		{
			if (Line.DataArray != null)
			{
				List<StudyLineModel.AltColorType> altColors = new List<StudyLineModel.AltColorType>()
				{
					StudyLineModel.AltColorType.COLOR_UP
				};

				// preValue holds the last non-NaN value, so NaN entries are colored COLOR_UP
				// without breaking the rising or falling comparison.
				double preValue = Double.NaN;
				for (int i = 0; i < Line.DataArray.Count; i++)
				{
					double curValue = Line.DataArray[i];
					StudyLineModel.AltColorType colType = StudyLineModel.AltColorType.COLOR_UP;

					if (!Double.IsNaN(curValue))
					{
						if (!Double.IsNaN(preValue))
						{
							// Non-negative values are UP when rising and LIGHT_UP otherwise, while
							// negative values are LIGHT_DOWN when rising and DOWN otherwise. For
							// [1, 2, 1.5, -1, -0.5] this gives UP, UP, LIGHT_UP, DOWN, LIGHT_DOWN.
							if (curValue >= 0)
							{
								colType = curValue > preValue ?
									StudyLineModel.AltColorType.COLOR_UP : StudyLineModel.AltColorType.COLOR_LIGHT_UP;
							}
							else
							{
								colType = curValue > preValue ?
									StudyLineModel.AltColorType.COLOR_LIGHT_DOWN : StudyLineModel.AltColorType.COLOR_DOWN;
							}
						}
						else
						{
							// The first valid value has no predecessor, so only its sign picks the
							// color.
							colType = curValue >= 0 ?
									StudyLineModel.AltColorType.COLOR_UP : StudyLineModel.AltColorType.COLOR_DOWN;
						}
						preValue = curValue;
					}

					if (i < altColors.Count)
					{
						altColors[i] = colType;
					}
					else
					{
						altColors.Add(colType);
					}
				}
				Line.AltColors = altColors;
			}
		}
		#endregion

		#region Price Scale
		public static int ComputeFeedPrice(decimal boxSize, Core.API.Price.AspenScale scale)
		{
			// The cast truncates toward zero, and a product outside int range throws
			// OverflowException; if Units were 100, a box size of 0.25 would give 25.
			return (int)(boxSize * (decimal)scale.Units);
		}

		public static double ComputeAspenPrice(double boxSize, Core.API.Price.AspenScale scale)
		{
			// This is the inverse of ComputeFeedPrice, rounded to NumDigits, which Math.Round
			// requires to lie between 0 and 15; with Units 100, an input of 25 gives 0.25.
			return Math.Round((boxSize / scale.Units), scale.NumDigits);
		}
		#endregion

	} // end: public static class Function
} // end: namespace SelreVel.Studies
