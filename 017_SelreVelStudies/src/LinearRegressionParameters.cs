using System;
using SelreVel.Core.API.Price;
using System.Runtime.Serialization;
using SelreVel.Windows;
using System.Windows;

namespace SelreVel.Studies
{
	/// <summary>
	/// Provides access to configuration values that affect the calculation and rendering
	/// of <see cref="LinearRegression"/> data.
	/// </summary>
	[DataContract]
	public class LinearRegressionParameters : StudyParameters
	{
		/// <summary>
		/// Sigmas starts as NaN so that it is computed on first read from the default 95%
		/// confidence.
		/// </summary>
		private DataSeries price = DataSeries.FirstStudy;
		private double confidence = 95;
		private double period = 100;
		private LinearRegressionMethod method;
		private double fillAreaOpacity = 0.2;
		private bool extendLeft = false;
		private double sigmas = double.NaN;
		private bool extendRight = true;
		
		
		/// <summary>
		/// The percentage of how far outside the r^2 value that the limits should try to encompass the points.
		/// </summary>
		[DataMember]
		public double Confidence
		{
			get { return confidence; }
			set
			{
				// Values below 50 switch the bands off (0). Values of 100 or more are capped at
				// 99.9 so the quantile stays finite.
				if (value < 50.0)
					value = 0.0;

				if (value >= 100)
				{
					value = 99.9;
				}
				
				confidence = value;
				// Resets the cached sigmas so the next read of Sigmas recomputes them from the new
				// confidence.
				sigmas = double.NaN;
			}
		}

		/// <summary>
        /// Specify how to derive the Linear Regression calculation
        /// </summary>
		[DataMember]
        public LinearRegressionMethod Method
		{
			get { return method; }
			set { method = value; }
		}

		/// <summary>
		/// The period over to which the Linear Regression applies to.
		/// </summary>
		[DataMember]
		public double Period
		{
			get { return period; }
			set { period = value; }
		}

		/// <summary>
		/// Specify whether to perform the LinearRegression calcuation on high, low or other
		/// </summary>
		[DataMember]
		public DataSeries Price
		{
			get { return price; }
			set { price = value; }
		}

		/// <summary>
		/// Specify whether to start the line calculation from the first value of the chart
		/// Only has effect on the first/last X values (amount equivalent to Period).
		/// </summary>
		[DataMember]
		public bool ExtendLeft
		{
			get { return extendLeft; }
			set { extendLeft = value; }
		}

		/// <summary>
		/// Specify whether the end of the LinearRegression line should be extend to the latest data value.
		/// Only has effect on the last X values (amount equivalent to Period).
		/// </summary>
		[DataMember]
		public bool ExtendRight
		{
			get { return extendRight; }
			set { extendRight = value; }
		}

		// Will return sigmas calculated from Confidence.
		/// <summary>
		/// Gets the Sigmas (standard deviation). 
		/// </summary>
		public double Sigmas
		{
			get
			{
				if (double.IsNaN(sigmas))
				{
					CalcSigmas();
				}
				return sigmas;
			}
		}

		/// <summary>
		/// Gets the <see cref="StudyParameters.Delay"/>, which is extended when 
		/// the <see cref="LinearRegressionMethod"/> is either <see cref="LinearRegressionMethod.Continuous"/> or
		/// <see cref="LinearRegressionMethod.Quadratic"/>.
		/// </summary>
		public override int Delay
		{
			get
			{
				if (method == LinearRegressionMethod.Continuous || method == LinearRegressionMethod.Quadratic)
				{
					// Continuous and Quadratic double the base delay. Linear and Log halve it,
					// using integer division.
					return base.Delay * 2;
				}
				else
					return base.Delay / 2;
			}
		}

		private void CalcSigmas()
		{
			if (confidence == 0)
			{
				sigmas = 0;
			}
			else
			{
				// Turns a two-sided confidence into an upper-tail probability. For example, 95
				// gives 1 − 0.05/2 = 0.975, and the normal quantile of that is about 1.96 sigmas.
				double conf = 1 - (1.0 - confidence / 100.0) / 2;
				sigmas = NormSinV(conf);
			}
		}
		
		#region Fill Area
		/// <summary>
		/// Gets or sets an aspect of how much the area in the channel is opaque/transparent.
		/// </summary>
		[DataMember]
		public double FillAreaOpacity
		{
			get { return fillAreaOpacity; }
			set { fillAreaOpacity = value; }
		}
		#endregion

		/// <summary>
		/// Gets the <see cref="Period"/>.
		/// </summary>
		public override string GetParamValueLabel()
		{
			return this.Period.ToString();
		}

		#region NormSinV
		/* Lower tail quantile for standard normal distribution function.
		 *
		 * This function returns an approximation of the inverse cumulative
		 * standard normal distribution function.  I.e., given P, it returns
		 * an approximation to the X satisfying P = Pr{Z <= X} where Z is a
		 * random variable from the standard normal distribution.
		 *
		 * The algorithm uses a minimax approximation by rational functions
		 * and the result has a relative error whose absolute value is less
		 * than 1.15e-9.
		 */
		private static double NormSinV(double p)
		{
			double x = 0;
			double q, r;
			// Low region: a rational function in sqrt(−2 ln p). The tail formulas apply only when
			// p is strictly between 0 and 1. Any other p returns 0.
			if ((0 < p) && (p < P_LOW))
			{
				q = Math.Sqrt(-2 * Math.Log(p));
				x = (((((C1 * q + C2) * q + C3) * q + C4) * q + C5) * q + C6)
					/ ((((D1 * q + D2) * q + D3) * q + D4) * q + 1);
			}
			else
			{
				if ((P_LOW <= p) && (p <= P_HIGH))
				{
					q = p - 0.5;
					r = q * q;
					x = (((((A1 * r + A2) * r + A3) * r + A4) * r + A5) * r + A6) * q
						/ (((((B1 * r + B2) * r + B3) * r + B4) * r + B5) * r + 1);
				}
				else
				{
					// Upper tail, which mirrors the lower-tail formula through 1 − p.
					if ((P_HIGH < p) && (p < 1))
					{
						q = Math.Sqrt(-2 * Math.Log(1 - p));
						x = -(((((C1 * q + C2) * q + C3) * q + C4) * q + C5) * q + C6)
							/ ((((D1 * q + D2) * q + D3) * q + D4) * q + 1);
					}
				}
			}

			return x;
		}
		// Coefficients, RationalNormSinV approximation:
		private const double A1 = -3.969683028665376e+01;
		private const double A2 = 2.209460984245205e+02;
		private const double A3 = -2.759285104469687e+02;
		private const double A4 = 1.383577518672690e+02;
		private const double A5 = -3.066479806614716e+01;
		private const double A6 = 2.506628277459239e+00;
		private const double B1 = -5.447609879822406e+01;
		private const double B2 = 1.615858368580409e+02;
		private const double B3 = -1.556989798598866e+02;
		private const double B4 = 6.680131188771972e+01;
		private const double B5 = -1.328068155288572e+01;
		private const double C1 = -7.784894002430293e-03;
		private const double C2 = -3.223964580411365e-01;
		private const double C3 = -2.400758277161838e+00;
		private const double C4 = -2.549732539343734e+00;
		private const double C5 = 4.374664141464968e+00;
		private const double C6 = 2.938163982698783e+00;
		private const double D1 = 7.784695709041462e-03;
		private const double D2 = 3.224671290700398e-01;
		private const double D3 = 2.445134137142996e+00;
		private const double D4 = 3.754408661907416e+00;
		// Define break-points.
		private const double P_LOW = 0.02425;
		private const double P_HIGH = 0.97575;
		#endregion
	}
}
