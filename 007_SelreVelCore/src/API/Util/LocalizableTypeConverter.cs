using System;
using System.Resources;
using System.ComponentModel;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Converter to convert localized types.
	/// </summary>
	public class LocalizableTypeConverter : TypeConverter
	{
		/// <summary>
		/// This is taken from the first object passed in and then reused for every later object
		/// this converter handles.
		/// </summary>
		private Type resBase;  // base resource

		/// <summary>
		/// Constructor.
		/// </summary>
		public LocalizableTypeConverter()
		{
		}

		public override bool GetPropertiesSupported(
			ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(
			ITypeDescriptorContext context,
			object value, Attribute[] attributes)
		{
			// Read custom attributes from the object to be localized.
			EnsureAttrsRead(value);

			// Delegate obtaining the properties to the standard
			// Type Converter.
			PropertyDescriptorCollection pdc =
				TypeDescriptor.GetProperties(value, attributes, true);

			// Put the localized description into all
			// PropertyDescriptors.
			PropertyDescriptor[] newPdc =
				new PropertyDescriptor[pdc.Count];
			// Each property is wrapped so its display name can be localized, while reads and
			// writes still go to the real descriptor.
			for (int i = 0; i < pdc.Count; i++)
			{
				Attribute[] attrs = new Attribute[pdc[i].Attributes.Count];
				pdc[i].Attributes.CopyTo(attrs, 0);
				newPdc[i] = new LocalizablePropertyDescriptor(
					resBase, pdc[i], attrs);
			}
			return new PropertyDescriptorCollection(newPdc);
		}

		private void EnsureAttrsRead(object o)
		{
			// Resolved only once, so a converter shared across types keeps the first type's
			// resources.
			if (resBase == null)
			{
				object[] objectAttribs =
					o.GetType().GetCustomAttributes(
					typeof(LocalizationResourceTypeAttribute),true);
				// When the attribute is present, its ResBase is used. A null ResBase falls back to
				// the object's own type below.
				if(objectAttribs != null && objectAttribs.Length > 0)
				{
					resBase =
						((LocalizationResourceTypeAttribute)objectAttribs[0]).ResBase;
				}
				// Default to the type of the current object, if the attribute does not exist.
				if(resBase == null)
				{
					// Get the localization object type if not set.
					resBase =o.GetType();
				}
			}
		}

		// Every PropertyDescriptor has a localized description and name.
		class LocalizablePropertyDescriptor : SimplePropertyDescriptor
		{
			private PropertyDescriptor realProp;
			private string localizedName;
			private Type resBase;

			public LocalizablePropertyDescriptor(Type resBase,
				PropertyDescriptor prop,
				Attribute[] attributes)
				: base(prop.ComponentType, prop.Name, prop.PropertyType, attributes)
			{
				this.resBase = resBase;
				realProp = prop;
			}
			public override object GetValue(object component)
			{
				return realProp.GetValue(component);
			}
			public override void SetValue(object component,
				object value)
			{
				realProp.SetValue(component, value);
			}
			public override string DisplayName
			{
				get
				{
					// The translated name is cached after the first lookup. A missing resource
					// caches the untranslated DisplayName.
					if (localizedName == null)
					{
						// Retrieve the localized name.

						ResourceManager rm = new ResourceManager(resBase);
						string locName = rm.GetString(base.DisplayName);
						rm.ReleaseAllResources();
						if (locName != null)
						{
							localizedName = locName;
						}
						else
						{
							localizedName = base.DisplayName;
						}
					}
					return localizedName;
				}
			}
		}
		// end class LocalizablePropertyDescriptor
	}
}
