/*
 * Extends AspenScaleConverter with a localized Default choice placed first. The constructor builds
 * that list once from the base class's standard values. GetStandardValues returns that same list,
 * and ConvertTo turns a null value into the Default text when converting to string. The
 * IValueConverter methods forward to the base class's Convert and ConvertBack.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SelreVel.Core.API.Price;
using System.Windows.Data;

namespace SelreVel.Studies
{
	public class StudyScaleConverter : AspenScaleConverter, IValueConverter
	{
		private static string Default = Properties.Resources.Default;
		private string[] list;

		public StudyScaleConverter()
		{
			// The base values are read once, with a null context, and then shifted one slot to
			// make room for Default at index 0.
			StandardValuesCollection scale = base.GetStandardValues(null);
			list = new string[scale.Count + 1];
			list[0] = Default;
			scale.CopyTo(list, 1);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType == typeof(string) && value == null)
			{
				return Default;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The base result is discarded; the list built in the constructor is returned whatever
			// the context.
			base.GetStandardValues(context);
			return new StandardValuesCollection(list);
		}

		#region IValueConverter Members

		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return base.Convert(value, targetType, parameter, culture);
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return base.ConvertBack(value, targetType, parameter, culture);
		}

		#endregion
	}
}
