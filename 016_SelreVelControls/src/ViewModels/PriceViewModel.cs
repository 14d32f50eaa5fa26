/*
 * Presents an AspenPrice as display strings and flags, splitting it into a whole part and up to
 * two fractions; a gap price shows blanks.
 */
using SelreVel.ApplicationModel;
using SelreVel.Core.API.Price;

namespace SelreVel.Controls.ViewModels
{
	public class PriceViewModel : ViewModel
	{
		#region Variables
		private AspenPrice price;
		#endregion

		#region Constructors

		public PriceViewModel()
		{
			Price = AspenPrice.Gap;
		}

		public PriceViewModel(AspenPrice price)
		{
			Price = price;
		}

		#endregion

		#region Properties

		public AspenPrice Price
		{
			get { return price; }
			set
			{
				// Null becomes Gap, so every getter below can dereference price without checks.
				if (value == null)
					value = AspenPrice.Gap;
				price = value;
				// A null name follows the INotifyPropertyChanged convention for all properties,
				// which fits because every display property derives from price.
				RaisePropertyChanged(null);
			}
		}

		public bool DisplayFraction1 { get { return !price.IsGap && price.Scale.IsTwoFractions; } }

		public bool DisplayFraction2 { get { return !price.IsGap && !price.Scale.IsDecimal; } }

		/// <summary>
		/// The "00" format pads to two digits, e.g. numerator 5 shows "05".
		/// </summary>
		public string Numerator1 { get { return !DisplayFraction1 ? "" : price.Numerator1.ToString("00"); } }

		public string Numerator2
		{
			get
			{
				if (DisplayFraction2)
				{
					// Shows the reduced second numerator on two-fraction scales, or the reduced
					// first numerator on one-fraction scales; a zero numerator leaves it blank.
					if (price.Scale.IsTwoFractions && price.Numerator2 > 0)
						return price.ReducedNumerator2.ToString();
					if (price.Scale.IsOneFraction && price.Numerator1 > 0)
						return price.ReducedNumerator1.ToString();
				}
				return "";
			}
		}
		public string Denominator2
		{
			get
			{
				if (DisplayFraction2)
				{
					if (price.Scale.IsTwoFractions && price.Numerator2 > 0)
						return price.ReducedDenominator2.ToString();
					if (price.Scale.IsOneFraction && price.Numerator1 > 0)
						return price.ReducedDenominator1.ToString();
				}
				return "";
			}
		}

		/// <summary>
		/// Decimal scales show the full DoubleString; fractional scales show only the integer
		/// Whole, with fractions in the fields above.
		/// </summary>
		public string Whole { get { return price.IsGap ? "" : price.Scale.IsDecimal ? price.DoubleString : price.Whole.ToString(); } }
		#endregion
	}
}
