using System;
using System.ComponentModel;
using System.Resources;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Localizable description attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizableDescriptionAttribute : DescriptionAttribute
	{
		private Type resourceBase;
		/// <summary>
		/// The flag is set before the lookup, so a failed lookup is never retried and the key text
		/// stays as the description.
		/// </summary>
		private bool localized;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Name of the type implementing the localizable category.</param>
		/// <param name="resourceBase">Type to use for the resource base.</param>
		public LocalizableDescriptionAttribute(string name, Type resourceBase) : base(name)
		{
			this.resourceBase = resourceBase;
		}

		public override string Description
		{
			get
			{
				if (!localized)
				{
					localized = true;
					ResourceManager rm = new ResourceManager(resourceBase);					
					string s = rm.GetString(DescriptionValue);
					rm.ReleaseAllResources();
					// DescriptionValue starts as the resource key and is replaced by the
					// translation only once.
					if (s != null) DescriptionValue = s;
				}
				return base.Description;
			}
		}
	}
}
