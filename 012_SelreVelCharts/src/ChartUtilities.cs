/*
 * Rounds a positive value to the nearest number of the form m times a power of the base, with m
 * drawn from a given list.
 */
namespace SelreVel.Charts
{
	using System;

	public static class ChartUtilities
	{
		public static double Closest_1_2_5_Pow10(double optimalValue)
		{
			var numbers = new double[]
				{ 1, 2, 5 };
			return ClosestValueInListTimesBaseToInteger(optimalValue, numbers, 10);
		}

		public static double ClosestValueInListTimesBaseToInteger(double optimalValue, double[] numbers, double baseValue)
		{
			var basePowI = Math.Pow(baseValue, Math.Floor(Math.Log(optimalValue) / Math.Log(baseValue)));
			var bestDif = baseValue * baseValue * basePowI;
			var closestValue = 0.0;
			var minValue = baseValue * baseValue;

			foreach (var v in numbers)
			{
				var d = Math.Abs(optimalValue - v * basePowI);
				if (d < bestDif)
				{
					bestDif = d;
					closestValue = v * basePowI;
				}
				if (v < minValue)
				{
					minValue = v;
				}
			}
			// Also tries the smallest multiplier at the next power up: for 8 the loop picks 5 (off
			// by 3), but 10 is off by 2, so 10 wins.
			if (Math.Abs(optimalValue - minValue * baseValue * basePowI) < Math.Abs(optimalValue - closestValue))
			{
				closestValue = minValue * baseValue * basePowI;
			}
			return closestValue;
		}
	}
}
