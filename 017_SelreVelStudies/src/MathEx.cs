/*
 * Provides numeric helpers shared by the studies. Integer Max and Min return 0 for an empty list.
 * The double versions skip NaN and return NaN when no value is left. Sum ignores NaN, and Avg
 * averages only the non-NaN values, returning 0 when there are none. FindMax and FindMin scan
 * backwards from an index over a given count of non-NaN values.
 */
using System;

namespace SelreVel.Studies {

	public static class MathEx {

		public static int Max(params int[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			// An empty argument list returns 0 instead of throwing. For example, Min(5, 3, 7)
			// gives 3, which the studies use to size loops over several series.
			int max = values.Length > 0 ? values[0] : 0;
			for (int i = 1; i < values.Length; i++) {
				if (values[i] > max) { max = values[i]; }
			}
			return max;
		}


		public static int Min(params int[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			int min = values.Length > 0 ? values[0] : 0;
			for (int i = 1; i < values.Length; i++) {
				if (values[i] < min) { min = values[i]; }
			}
			return min;
		}


		public static double Max(params double[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			// Starting from NaN lets NaN entries be skipped. For example, Max(NaN, 2, 5) gives 5,
			// and Max(NaN) gives NaN.
			double max = double.NaN;
			for (int i = 0; i < values.Length; i++) {
				double v = values[i];
				if (!double.IsNaN(v)) {
					if (double.IsNaN(max) || v > max) { max = v; }
				}
			}
			return max;
		}


		public static double Min(params double[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			double min = double.NaN;
			for (int i = 0; i < values.Length; i++) {
				double v = values[i];
				if (!double.IsNaN(v)) {
					if (double.IsNaN(min) || v < min) { min = v; }
				}
			}
			return min;
		}


		public static double Sum(params double[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			double sum = 0;
			for (int i = 0; i < values.Length; i++) {
				double v = values[i];
				if (!double.IsNaN(v)) {
					sum += v;
				}
			}
			return sum;
		}


		public static double Avg(params double[] values) {
			if (values == null) { throw new ArgumentNullException(); }
			double sum = 0;
			int count = 0;
			for (int i = 0; i < values.Length; i++) {
				double v = values[i];
				if (!double.IsNaN(v)) {
					sum += v;
					count++;
				}
			}
			// For example, Avg(2, NaN, 4) gives 3. Only NaN entries, or no entries at all, give 0.
			return count > 0 ? sum / count : 0;
		}

		/// <summary>
		/// Retrieve maximum value for specified period starting from 'start' inclusive and
		/// going backwards in time.
		/// </summary>
		public static double FindMax(System.Collections.Generic.IList<double> input, int start, int period) {
			if (input == null) {
				throw new ArgumentNullException("input");
			}
			if (start < 0 || start >= input.Count) {
				throw new ArgumentOutOfRangeException("start");
			}
			// The result is seeded with input[start]. If that value is NaN, every comparison
			// against it is false and the result stays NaN.
			double max = input[start];
			// Only non-NaN values use up period. For example, with [4, NaN, 7, 5], start 3 and
			// period 2, the scan looks at 5 and then 7, and returns 7. A period of 0 or less
			// returns input[start].
			for (int i = start; i >= 0 && period > 0; i--) {
				double x = input[i];
				if (!double.IsNaN(x)) {
					period--;
					if (x > max) max = x;
				}
			}
			return max;
		}

		public static double FindMin(System.Collections.Generic.IList<double> input, int start, int period) {
			if (input == null) {
				throw new ArgumentNullException("input");
			}
			if (start < 0 || start >= input.Count) {
				throw new ArgumentOutOfRangeException("start");
			}
			// The seed and the counting of non-NaN values work as in FindMax, with the direction
			// of comparison reversed.
			double min = input[start];
			for (int i = start; i >= 0 && period > 0; i--) {
				double x = input[i];
				if (!double.IsNaN(x)) {
					period--;
					if (x < min) min = x;
				}
			}
			return min;
		}
	}
}
