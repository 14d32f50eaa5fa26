using System;
using System.ComponentModel;
using System.Resources;

namespace SelreVel.Core.API.Util
{
	/// <summary>
	/// Localizable category attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class LocalizableCategoryAttribute : CategoryAttribute
	{
		private Type resourceBase;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">Name of the type implementing the localizable category.</param>
		/// <param name="resourceBase">Type to use for the resource base.</param>
		public LocalizableCategoryAttribute(string name,
			Type resourceBase) : base(name)
		{
			this.resourceBase = resourceBase;
		}

		protected override string GetLocalizedString(string val)
		{
			// A new ResourceManager is created on every lookup and released straight away, so
			// nothing is cached here.
			ResourceManager rm = new ResourceManager(resourceBase);
			string s = rm.GetString(val);
			rm.ReleaseAllResources();
			// If the resource has no string for this key, the key text itself is used as the
			// category.
			if (s == null)
				return base.GetLocalizedString(val);
			else
				return s;
		}
	}
}
