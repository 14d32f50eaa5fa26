using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using System.Windows.Media;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;
using System.ServiceModel;
using System.ComponentModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// A <see cref="Study"/> that draws a linear regression line.
	/// </summary>
	[DataContract, Overlay(true)]
	public class LinearRegression : Study
	{
		/// <summary>
		/// Creates instance for the <see cref="LinearRegression"/> OHLC study. 
		/// </summary>
		public LinearRegression()
		{
			// Lines[0] is the regression line, and TopLine, BottomLine and SignalLine read
			// Lines[1], [2] and [3], so this order must stay as it is.
			DefaultScale = AspenScale.AspenScaleDecimal2;
			Parameters = new LinearRegressionParameters();
			Lines.AddRange( new StudyLine[] { 
				new StudyLine(Resources.Regression, 1, ThemeColor.Data4, PlotType.Line ), 
				new StudyLine(Resources.CIHigh, 1, ThemeColor.Data2, PlotType.Line, DashStyles.Dot), 
				new StudyLine(Resources.CILow, 1, ThemeColor.Data5, PlotType.Line, DashStyles.Dot),
				new StudyLine(Resources.Signal, 1, ThemeColor.Data6, PlotType.NotDrawn)
			});
		}

		/// <summary>
		/// Gets the top line from the Lines collection.
		/// </summary>
		public StudyLine TopLine
		{
			get { return Lines[1]; }
		}

		/// <summary>
		/// Gets the bottom line from the Lines collection.
		/// </summary>
		public StudyLine BottomLine
		{
			get { return Lines[2]; }
		}

		/// <summary>
		/// Gets the SignalLine,  (not drawn on chart; used to signal trend direction changes) from the Lines collection, 
		/// from the Lines collection. 
		/// </summary>
        [Browsable(false)]
        public StudyLine SignalLine
		{
		
            get 
            {
                return Lines[3];
            }
		}


		/// <summary>
		/// Calculates the <see cref="Study"/>'s lines using the specified <see cref="StudyCache"/>.
		/// </summary>
		/// <param name="cache">The data cache.</param>
		public override void Calculate( StudyCache cache )
		{
			LinearRegressionParameters prms = ( LinearRegressionParameters ) Parameters;
			IList<double> inputLine = cache.GetDataSeries( this, prms.Price );
			switch ( prms.Method )
			{
				case LinearRegressionMethod.Linear:
				case LinearRegressionMethod.Log:
					// Linear and Log share one pass that fits only the most recent Period valid
					// values. Quadratic and Continuous use a rolling fit that gives a value at
					// every bar.
					Line.DataArray = CalcLRLinear( inputLine );
					break;
				case LinearRegressionMethod.Quadratic:
				case LinearRegressionMethod.Continuous:
					Line.DataArray = CalcLRContinuous(inputLine );
					break;
			}
			// To handle "Extend Right/Left" parameters
			if (!prms.ExtendLeft || !prms.ExtendRight)
			{
				// lastIndex steps back past trailing NaN inputs so that trimming works from the
				// last real value. It stops at 0 even when index 0 is NaN.
				int count = inputLine.Count;
				int lastIndex = count - 1;
				while (lastIndex > 0 && double.IsNaN(inputLine[lastIndex])) lastIndex--;

				// For extend left:
				if (!prms.ExtendLeft)
				{
					int period = (int)prms.Period;
					int firstIndex = 0;
					while (firstIndex < count && double.IsNaN(inputLine[firstIndex])) firstIndex++;
					// Left trimming happens only when more than Period bars come before the last
					// valid one. Everything before the start of the final window, or before the
					// first valid input if that is later, becomes NaN.
					if (lastIndex > 0 && lastIndex > period)
					{
						ReplaceNaN(0, Math.Max(lastIndex - period, firstIndex));
					}
				}

				// For extend right:
				if (!prms.ExtendRight)
				{
					// Blanks every output after the last valid input. When the last input is
					// valid, this is an empty range.
					ReplaceNaN(lastIndex + 1, count);
				}
			}
		}
		
		/// <summary>
		/// Calculates the Linear Regression lines based on the values in the <see paramref="result"/> List and the <see paramref="parameters"/>.
		/// </summary>
		/// <param name="cache">The cache from which to gather the results.</param>
		/// <param name="parameters">The parameters to be from which to populate the <see cref="LinearRegression"/> instance</param>.
		/// <param name="result">The list to which the data of each calculated line is added.</param>
		public static void Calculate( StudyCache cache, StudyParameters parameters, List<IList<double>> result )
		{
			LinearRegression lr = new LinearRegression();
			lr.Parameters = parameters;
			lr.Calculate( cache );
			for ( int i = 0; i < lr.Lines.Count; i++ )
			{
				// The new list is replaced at once. Each entry added to result is the line's own
				// DataArray, not a copy.
				IList<double> res = new List<double>();
				res = lr.Lines[i].DataArray;
				result.Add( res );
			}
		}

		/// <summary>
		/// Calculates the Linear Regression lines using the specified cache and parameters.
		/// </summary>
		/// <param name="cache">The cache from which to gather the results.</param>
		/// <param name="par">The parameters to be from which to populate the <see cref="LinearRegression"/> instance</param>.
		public void Calculate( StudyCache cache, StudyParameters par )
		{
			Parameters = par;
			Calculate( cache );
		}

		//Continuous Method
		private IList<double> CalcLRContinuous(IList<double> inputLine)
		{
			if (inputLine == null)
				return null;

			int i;
			int count = inputLine.Count;
			List<double> outputLine = new List<double>(count), topLine = new List<double>(count), bottomLine = new List<double>(count);
			LinearRegressionParameters parms = ( LinearRegressionParameters ) Parameters;
			LinearRegressionMethod method = parms.Method;
			Double Ptotal = parms.Period;
			double erCoeff = parms.Sigmas;

			double Xytotal = 0;
			double Xtotal = 0;
			double Ytotal = 0;
			double Y2total = 0;
			double Xtotal2 = 0;
			double Xtotal3 = 0;
			double Xtotal4 = 0;

			double P_1_Xtotal = 0;
			double P_1_Ytotal = 0;
			double P_1_Xtotal2 = 0;
			double P_1_Ytotal2 = 0;
			double P_1_Xytotal = 0;
			double P_1_Xtotal3 = 0;
			double P_1_Xtotal4 = 0;
			double P_1_Xytotal2 = 0;

			double A = 0;
			double B = 0;
			double C = 0;
			double D = 0;
			double E = 0;

			double val;
			double er = 0, vl;
			double linVal;
			// p_1_Index follows startIndex and holds the x value of the oldest valid bar that is
			// still in the window.
			int p_1_Index = -1;
			int totalCount = 0;
			int startIndex = 0;

			for (i = 0; i < count; i++)
			{
				val = inputLine[i];
				if (double.IsNaN(val))
				{
					outputLine.Add(double.NaN);
					topLine.Add(double.NaN);
					bottomLine.Add(double.NaN);
					continue;
				}

				totalCount++;
				Xtotal += i;
				Ytotal += val;
				Xtotal2 += Math.Pow(i, 2);
				Y2total += Math.Pow(val, 2);
				Xytotal += val * i;

				if (method == LinearRegressionMethod.Quadratic)
				{
					Xtotal3 += (double)i * i * i;
					// Despite its name, Xtotal4 holds the sum of y·x². P_1_Xtotal4 holds the sum
					// of x⁴.
					Xtotal4 += val * i * i;
					P_1_Xtotal4 += (double)i * i * i * i;
				}

				// Once the window has Period valid values, a value is emitted and then the oldest
				// valid value is removed. This keeps the window at Period - 1 values until the
				// next bar is added.
				if (totalCount >= Ptotal) // Calculate and load a value to this index.
				{
					// Each sum is centred on its mean, for example Sxx = Σx² − (Σx)²/n. For x =
					// 0,1,2 and n = 3: 5 − 9/3 = 2.
					P_1_Xtotal = Xtotal2 - Xtotal * Xtotal / Ptotal;
					P_1_Ytotal = Y2total - Ytotal * Ytotal / Ptotal;
					// Rounding can make the centred sum of squares slightly negative, so it is
					// clamped at zero.
					if (P_1_Ytotal < 0.0) P_1_Ytotal = 0.0;
					P_1_Xytotal = Xytotal - Xtotal * Ytotal / Ptotal;

					if (method == LinearRegressionMethod.Quadratic)
					{
						P_1_Xtotal3 = P_1_Xtotal4 - Xtotal2 * Xtotal2 / Ptotal;
						P_1_Xytotal2 = Xtotal4 - Ytotal * Xtotal2 / Ptotal;
						P_1_Xtotal2 = Xtotal3 - Xtotal * Xtotal2 / Ptotal;
						// Solves the 2×2 normal equations for the x and x² coefficients, using
						// Cramer's rule with determinant D. D is zero when the centred x and x²
						// columns are collinear.
						D = P_1_Xtotal * P_1_Xtotal3 - P_1_Xtotal2 * P_1_Xtotal2;
						B = (P_1_Xytotal * P_1_Xtotal3 - P_1_Xytotal2 * P_1_Xtotal2) / D;
						C = (P_1_Xytotal2 * P_1_Xtotal - P_1_Xytotal * P_1_Xtotal2) / D;
						E = Ytotal / Ptotal - B * (Xtotal / Ptotal) - C * (Xtotal2 / Ptotal);
						// Residual variance of the quadratic fit, with n − 3 degrees of freedom
						// because three coefficients are estimated.
						A = (Y2total - 2 * E * Ytotal - 2 * B * Xytotal - 2 * C * Xtotal4
							+ 2 * E * B * Xtotal + 2 * E * C * Xtotal2 + 2 * B * C * Xtotal3
							+ E * E * Ptotal + B * B * Xtotal2 + C * C * P_1_Xtotal4) / (Ptotal - 3);
					}
					else // Linear:
					{
						B = P_1_Xytotal / P_1_Xtotal;
						E = Ytotal / Ptotal - B * (Xtotal / Ptotal);
						// Residual variance of the straight-line fit, with n − 2 degrees of
						// freedom. With Period = 2 this divides by zero.
						A = (P_1_Ytotal - P_1_Xytotal * P_1_Xytotal / P_1_Xtotal) / (Ptotal - 2);
					}

					// Floating error can push the variance below zero. It is clamped so the square
					// root does not return NaN.
					if (A < 0) A = 0; else A = Math.Sqrt(A);
					er = erCoeff * A;

					if (method == LinearRegressionMethod.Quadratic)
					{
						linVal = C * i * i + B * i + E;
					}
					else
					{
						linVal = B * i + E;
					}
					outputLine.Add(linVal);

					// For top and bottom lines
					if (er != 0)
					{
						topLine.Add(linVal + er);
						bottomLine.Add(linVal - er);
					}
					else
					{
						topLine.Add(double.NaN);
						bottomLine.Add(double.NaN);
					}

					// Subtract the effect of the oldest valid value in the period.
					do
					{
						// Leading NaN bars are skipped so that only a valid value is taken out of
						// the sums.
						vl = inputLine[startIndex++];
						p_1_Index++;
					}
					while (double.IsNaN(vl));

					Xtotal -= p_1_Index;
					Ytotal -= vl;

					Xtotal2 -= Math.Pow(p_1_Index, 2);
					Y2total -= Math.Pow(vl, 2);
					Xytotal -= vl * p_1_Index;

					if (method == LinearRegressionMethod.Quadratic)
					{
						// Products are taken in double so that large bar indices stay in range.
						Xtotal3 -= (double)p_1_Index * p_1_Index * p_1_Index;
						P_1_Xtotal4 -= (double)p_1_Index * p_1_Index * p_1_Index * p_1_Index;
						Xtotal4 -= vl * p_1_Index * p_1_Index;
					}
				}
				else // totalCount < Ptotal
				{
					outputLine.Add(double.NaN);
					topLine.Add(double.NaN);
					bottomLine.Add(double.NaN);
				}
			}
			
			TopLine.DataArray = topLine;
			BottomLine.DataArray = bottomLine;

			return ( IList<double> ) outputLine;
		}

		// Linear and Log methods
		private IList<double> CalcLRLinear(IList<double> inputLine)
		{
			if (inputLine == null)
				return null;

			int totalCount = 0;
			double sumX = 0, sumXY = 0, sumXsquared = 0;
			double sumY = 0, sumYsquared = 0;
			double m, b, temp = 0, vl;
			double num, num1, num2, num3, num4;
			double mx1 = 0, mx2 = 0, mx3 = 0, mx4 = 0;
			double vlPrev = double.NaN, firVl = double.NaN, signal = 0;
			int count = inputLine.Count;
			List<double> outputLine = new List<double>(count), topLine = new List<double>(count), bottomLine = new List<double>(count);
			List<double> FIRLine = new List<double>(count);
			LinearRegressionParameters parms = ( LinearRegressionParameters ) Parameters;
			LinearRegressionMethod method = parms.Method;
			double period = parms.Period;
			double erCoeff = parms.Sigmas;
			num1 = vlPrev;
			num2 = vlPrev;
			num3 = vlPrev;
			num4 = vlPrev;

			// Calc backwards so that the calc for the older bars does NOT get affected by missing data
			for (int i = count - 1; i >= 0; i--)
			{
				vl = inputLine[i];
				// Log mode cannot take the log of values ≤ 0, so those are treated as missing and
				// left out of the fit.
				if (method == LinearRegressionMethod.Log && vl <= 0)
				{
					vl = double.NaN;
				}
				else if (!double.IsNaN(vl))
				{
					// NOTE: x is actually the (bar + 1) to keep x-values >= 1 for nicer handling.
					double x = i + 1;
					if (method == LinearRegressionMethod.Log)
					{
						vl = Math.Log10(vl);
					}
					sumXY += (x * vl); // for linear over time
					sumY += vl;
					sumXsquared += (x * x);
					sumYsquared += (vl * vl);
					sumX += x;
					totalCount++;

					// Only the most recent Period values are used.
					if (totalCount >= period)
						break;
				}
			}
			if (totalCount > 0)
			{
				num3 = sumXsquared - sumX * sumX / totalCount;
				num4 = sumYsquared - sumY * sumY / totalCount;
				// Just in case - can happen w/ caching
				if (num4 < 0)
					num4 = 0;

				// Slope = Sxy / Sxx. With a single valid value, Sxx is 0, so the slope is NaN or
				// infinite.
				m = (sumXY - sumX * sumY / totalCount) / num3;

				//Y = mX + b or Log(Y) = log(m) * x + log(b) or Y=mb^x, b^x=10^(log(m)*x)
				b = sumY / totalCount - m * (sumX / totalCount);

				// Standard error of the estimate
				num = sumXY - sumX * sumY / totalCount;
				// Standard error of estimate, with n − 2 degrees of freedom. It is clamped before
				// the square root, just as in the continuous path.
				temp = (num4 - num * num / num3) / (totalCount - 2);
				if (temp < 0)
					temp = 0;
				else
					temp = Math.Sqrt(temp);

				if (erCoeff != 0)
				{
					temp = erCoeff * temp;
				}
				else
					temp = 0;

				// load the log 10 values:
				if (method == LinearRegressionMethod.Log)
				{
					// In log mode the fit is in log10 space. Raising 10 to each term turns the
					// line into b·m^x, and the band becomes a multiplicative factor.
					m = Math.Pow(10, m);
					b = Math.Pow(10, b);
					if (temp != 0)
						temp = Math.Pow(10, temp);
				}

				for (int i = 0; i < inputLine.Count; i++)
				{
					double x = i + 1;

					// Calculate value, store values in lines
					vl = 0;
					switch (method)
					{
						case LinearRegressionMethod.Linear:
							vl = m * x + b;
							break;
						case LinearRegressionMethod.Log:
							vl = (b * Math.Pow(m, x));
							break;
					}
					outputLine.Add(vl);

					// TopLine/BottomLine:
					if (temp != 0)
					{
						switch (method)
						{
							case LinearRegressionMethod.Linear:
								topLine.Add(vl + temp);
								bottomLine.Add(vl - temp);
								break;
							case LinearRegressionMethod.Log:
								topLine.Add(vl * temp);
								bottomLine.Add(vl / temp);
								break;
						}
					}
					else
					{
						topLine.Add(double.NaN);
						bottomLine.Add(double.NaN);
					}

					// Colors handling:
					vl = inputLine[i];
					// Band and line values from this bar are saved as mx2..mx4 for the next bar,
					// and the input is saved as mx1.
					num1 = topLine[i];
					num2 = bottomLine[i];
					num3 = outputLine[i]; // The LinearRegression line value
					signal = 0;

					if (i > 0)
					{
						if (mx1 <= mx3 && vl > num2)
							signal = 4;
						else if (mx1 >= mx4 && vl < num3)
							signal = 3;
						else if (mx1 <= mx4 && vl > num3)
							signal = 2;
						else if (mx1 <= mx2 && vl > num1)
							signal = 1;
						else
						{
							if (!double.IsNaN(firVl))
							{
								// When no cross condition matches, the last state (1–4) is carried
								// forward ×10 (10–40). Values ≥ 10 are never stored back, so the
								// factor is never applied twice.
								signal = firVl * 10;
							}
						}
					}
					FIRLine.Add(signal);
					// firVl keeps only the base codes 0–4, which are what the carry-forward above
					// reads.
					if (!double.IsNaN(signal) && signal < 10)
						firVl = signal;

					mx1 = vl;
					mx2 = num1;
					mx3 = num2;
					mx4 = num3;
				}
			}
			TopLine.DataArray = topLine;
			BottomLine.DataArray = bottomLine;
			SignalLine.DataArray = FIRLine;
			return outputLine;
		}

		/// <summary>
		/// Calculate sums of X, Y, X*X, Y*Y and X*Y for each value in the input over the period
		/// including the value itself and store the values in the ref params
		/// </summary>
		public static void CalculateSumOfSquares(IList<double> input,
			int period,
			ref List<double> validCounts,
			ref List<double> sumXs,
			ref List<double> sumYs,
			ref List<double> sumXsquareds,
			ref List<double> sumYsquareds,
			ref List<double> sumXYs)
		{
			if (input == null)
			{
				validCounts = null;
				sumXs = null;
				sumYs = null;
				sumXsquareds = null;
				sumYsquareds = null;
				sumXYs = null;
				return;
			}

			int i, i2, i3;
			int count = input.Count;
			double firstValue, value1, value2, value3, value4, value5, value6, value7, value8;
			validCounts = new List<double>(count);
			sumXs = new List<double>(count);
			sumYs = new List<double>(count);
			sumXsquareds = new List<double>(count);
			sumYsquareds = new List<double>(count);
			sumXYs = new List<double>(count);

			for (i = 0; i < count; i++)
			{
				// No sums are made for NaN inputs or for the first `period` indices, even if there
				// are enough valid values.
				if (double.IsNaN(input[i]) || i < period)
				{
					value1 = double.NaN;
					value4 = double.NaN;
					value5 = double.NaN;
					value6 = double.NaN;
					value7 = double.NaN;
					value8 = double.NaN;
				}
				else
				{
					value4 = 0.0;
					value5 = 0.0;
					value6 = 0.0;
					value7 = 0.0;
					value8 = 0.0;
					i3 = 0;
					value1 = 0.0;
					value2 = period + 1;

					// Walks back from i, taking `period` valid values. i3 counts NaNs skipped so
					// far, and each NaN widens the window by one more step back.
					for (i2 = i; i2 >= 0 && i2 > i - i3 - period; i2--)
					{
						firstValue = input[i2];
						if (!double.IsNaN(firstValue))
						{
							value2 -= 1.0;
							value1 += 1.0;
							// Past-to-future numbers the newest valid point period, then period −
							// 1, and so on. Otherwise the newest is 1 and older points count up.
							if (xSeriesDirectionPastToFuture)
							{
								value3 = value2;
							}
							else
							{
								value3 = value1;
							}
							// NOTE: x is the offset to keep x-values >= 1 for nicer handling (makes debugging easier to read).
							value4 += value3;
							value5 += firstValue;
							value6 += value3 * value3;
							value7 += firstValue * firstValue;
							value8 += value3 * firstValue;
						}
						else
						{
							i3++;
						}
					}
				}
				validCounts.Add(value1);
				sumXs.Add(value4);
				sumYs.Add(value5);
				sumXsquareds.Add(value6);
				sumYsquareds.Add(value7);
				sumXYs.Add(value8);
			}
		}

		/// <summary>
		/// Returns line defined by start and end indices.
		/// Start cannot be before the series start.
		/// EndIndex is inclusive; if EndIndex is past the last index of the input, null is returned.
		/// </summary>
		public static IList<double> SimplePoint2PointRegression(IList<double> input, int startIndex, int endIndex)
		{
			if (input == null)
				return null;

			if (endIndex > input.Count - 1)
				return null;

			int i;
			int i2, count;
			List<double> result = new List<double>(input.Count);
			double val;
			if (startIndex == endIndex)
			{
				for (i = 0; i < input.Count; i++)
				{
					// For a single-index range, the value at endIndex is repeated, but only at
					// endIndex itself. Every other index gets NaN.
					val = input[endIndex];
					if (double.IsNaN(val) || i > endIndex || i < startIndex)
					{
						result.Add(double.NaN);
					}
					else
					{
						result.Add(val);
					}
				}
				return result;
			}

			double sumX = 0.0;
			double sumY = 0.0;
			double sumXsquared = 0.0;
			double sumYsquared = 0.0;
			double sumXY = 0.0;
			i2 = endIndex;
			count = 0;

			// Each NaN pushes the end bound out by one, so up to endIndex − startIndex + 1 valid
			// values are gathered, capped at the end of the series.
			for (i = startIndex; i <= i2 && i < input.Count; i++)
			{
				val = input[i];
				if (!double.IsNaN(val))
				{
					sumX += i;
					sumY += val;
					sumXsquared += Math.Pow(i, 2.0);
					sumYsquared += Math.Pow(val, 2.0);
					sumXY += (i * val);
					count++;
				}
				else
				{
					i2++;
				}
			}

			double meanX = sumX / (double)count;
			double meanY = sumY / (double)count;
			double num1 = sumXsquared - Math.Pow(sumX, 2.0) / (double)count;
			double num3 = sumXY - sumX * sumY / (double)count;
			double m = num3 / num1;
			double b = meanY - meanX * m;
			for (i = 0; i < input.Count; i++)
			{
				val = input[i];
				if (double.IsNaN(val) || i > endIndex || i < startIndex)
				{
					result.Add(double.NaN);
				}
				else
				{
					// The line is evaluated at the same x = i that the fit uses.
					double num5 = m * i + b;
					result.Add(num5);
				}
			}
			return result;
		}

		private void ReplaceNaN(int startIndex, int count)
		{
			for (int i = startIndex; i < count && i < Line.DataArray.Count; i++)
			{
				// This writes into the arrays that Calculate just assigned. TopLine and BottomLine
				// come from whichever method ran.
				Line.DataArray[i] = double.NaN;
				TopLine.DataArray[i] = double.NaN;
				BottomLine.DataArray[i] = double.NaN;
				// Only CalcLRLinear sets SignalLine, so its array can still be null.
				if (SignalLine.DataArray != null)
                    SignalLine.DataArray[i] = double.NaN;
			}
		}
		
		/// <summary>
		/// This is used to send time in the same direction as data in the cached series is sent.
		/// 
		/// In charting, we typically send data down from the providing series such that the 
		/// furthest past time occurs at (index 0) and the last value being sent occurs in the future
		/// at (index Count - 1).  In PositionKeeper, the old charting calculations use the opposite format
		/// (data starts at _GetSum_x_Values[Count - 1] and increments going backwards, count--).
		/// </summary>
		public static bool xSeriesDirectionPastToFuture = true;
	}
}
