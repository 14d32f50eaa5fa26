/*
 * Translates enum values to and from localized display text held in resources named after the enum
 * type. The constructor maps each standard value's name to its resource string, skipping names
 * with no entry. ConvertTo swaps the base converter's string for that text, and ConvertFrom turns
 * the text back into the name before the base parse.
 */
using System;
using System.Resources;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Localizable enum converter.
	/// </summary>
	public class LocalizableEnumConverter : EnumConverter
	{
		private Type type;
		private Dictionary<string, string> dictionary;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type.</param>
		public LocalizableEnumConverter(Type type) : base(type)
		{
			this.type = type;
			ResourceManager resourceManager = new ResourceManager(type);
			ICollection icollection = base.GetStandardValues();
			this.dictionary = new Dictionary<string, string>(icollection.Count);
			foreach (object enumValue in icollection)
			{
				string text = enumValue.ToString();
				string text2 = resourceManager.GetString(text);
				if (text2 != null)
				{
					// Two enum values can have the same ToString, such as aliased members,
					// so the entry is set rather than added.
					this.dictionary[text] = text2;
				}
			}
			resourceManager.ReleaseAllResources();
		}

		public override object ConvertTo(
			ITypeDescriptorContext context,
			CultureInfo culture,
			object value, Type destinationType)
		{

			object converted = base.ConvertTo(
				context, culture, value, destinationType);
			
			if (converted != null &&
			    converted is string &&
			    destinationType == typeof(string))
			{
				String convertedString = (string)converted;
				string val;
				// Only string output goes through the map; a name with no resource entry is
				// returned unchanged.
				if(this.dictionary.TryGetValue(convertedString, out val))
				{
					return(val);
				}
			}
			return converted;
		}

		public override object ConvertFrom(
			ITypeDescriptorContext context,
			CultureInfo culture, object value)
		{
			if(value is string)
			{
				String convertedString = (string)value;
				// If two names share one localized text, whichever entry the loop meets first
				// wins.
				if(this.dictionary.ContainsValue(convertedString))
				{
					foreach (KeyValuePair<string, string> entry in dictionary)
					{
						if (entry.Value == convertedString)
						{
							value = entry.Key;
							break;
						}
					}
				}
			}
			// Strings that match no localized text reach the base converter as given, so plain
			// names still parse.
			return base.ConvertFrom(context, culture, value);
		}
	}
}
