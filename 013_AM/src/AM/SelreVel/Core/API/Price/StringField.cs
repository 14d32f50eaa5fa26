/*
 * Holds a string as a field value, with a reference-identity Gap marker and a shared Empty
 * instance that holds an empty string and is not a gap.
 */
using System;


namespace SelreVel.Core.API.Price
{
	public class StringField : BaseFieldUpdate
	{
		public static StringField Gap = new StringField();
		public static StringField Empty = new StringField(String.Empty);

		private String stringValue;

		public override bool IsGap
		{
			get
			{
				return (this == Gap);
			}
		}

		/// <summary>
		/// Gap's stored string stays null.
		/// </summary>
		private StringField() : base(FieldType.STRING)
		{
		}

		public StringField(string field) : base(FieldType.STRING)
		{
			stringValue = field;
		}

		public String StringValue
		{
			get { return stringValue; }
		}

		#region IComparable Members

		/// <summary>
		/// Gap sorts first. Other pairs use culture-sensitive String.Compare, where a null string
		/// sorts before any non-null one.
		/// </summary>
		public override int CompareTo(object o)
		{
			StringField p2 = o as StringField;
			if (p2 == null) return base.CompareTo(o);
			else if (IsGap && !p2.IsGap) return -1;
			else if (!IsGap && p2.IsGap) return 1;
			else return String.Compare(StringValue, p2.StringValue);
		}

		#endregion

		public override object ToPrimitiveObject()
		{
			// A non-gap built with null returns null from both this and ToString.
			return IsGap ? "" : stringValue;
		}

		public override string ToString()
		{
			return IsGap ? "Gap" : stringValue;
		}
	}
}
