/*
 * Holds a list of field values as one field. A null list is what marks the gap, so Gap and any
 * instance built from null both count as gaps. Ordering only separates gaps from non-gaps.
 */
using System.Collections.Generic;

namespace SelreVel.Core.API.Price
{
	public sealed class MultiPrice : BaseFieldUpdate
	{
		public static MultiPrice Gap = new MultiPrice();

		private List<BaseFieldUpdate> aspenPrices;

		private MultiPrice() : base(FieldType.MULTIPRICE)
		{
		}

		public MultiPrice(List<BaseFieldUpdate> aspenPrices) : base(FieldType.MULTIPRICE)
		{
			if (aspenPrices != null)
			{
				// Copies the caller's list, so later adds or removes on it do not affect this
				// instance; the elements themselves are shared.
				this.aspenPrices = new List<BaseFieldUpdate>(aspenPrices);
			}
		}

		/// <summary>
		/// Returns the stored list itself, which is null for a gap.
		/// </summary>
		public List<BaseFieldUpdate> Prices
		{
			get { return aspenPrices; }
		}

	  public override bool IsGap
	  {
	    get { return aspenPrices == null; }
	  }

		#region IComparable Members

		/// <summary>
		/// Any two non-gap instances compare as equal, whatever their contents.
		/// </summary>
		public override int CompareTo(object o)
		{
			MultiPrice p2 = o as MultiPrice;
			if (p2 == null) return base.CompareTo(o);
			if (IsGap && !p2.IsGap) return -1;
			else if (!IsGap && p2.IsGap) return 1;
			else return 0;
		}

		#endregion

		/// <summary>
		/// Always an empty string, so base text comparisons against other field types treat every
		/// MultiPrice alike.
		/// </summary>
		public override object ToPrimitiveObject()
		{
			return "";
		}

		public override string ToString()
		{
			// A three-element list prints as "Multiprice:3".
			return IsGap ? "Gap" : "Multiprice:" + (aspenPrices == null ? 0 : aspenPrices.Count);
		}
	}
}
