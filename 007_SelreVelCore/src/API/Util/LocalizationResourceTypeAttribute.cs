using System;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Custom attribute for Type Converter.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizationResourceTypeAttribute : Attribute
	{
		/// <summary>
		/// This is the type whose resources are used to translate property names.
		/// </summary>
		private Type t;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="resBase">Type.</param>
		public LocalizationResourceTypeAttribute(Type resBase)
		{
			t = resBase;
		}

		public Type ResBase
		{
			get
			{
				return t;
			}
		}
	}
}
