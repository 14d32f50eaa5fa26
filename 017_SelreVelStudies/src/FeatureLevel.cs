using System;

namespace SelreVel.Studies
{
	///<summary> Feature levels define what features are available to user. </summary>
	[Flags]
	public enum FeatureLevel
	{
		/// <summary> Free entitlement. </summary>
		Basic = 0x1,

		/// <summary> Paid entitlement. </summary>
		Advanced   = 0x2,
	}

	/// <summary> FeatureLevelAttribute apply to <see cref="SelreVel.Studies.Study"/>. </summary>
	[AttributeUsageAttribute(AttributeTargets.All, Inherited = false, AllowMultiple = false)]
	public class FeatureLevelAttribute : Attribute
	{
		/// <summary> Feature level on the class.<see cref="SelreVel.Studies.Study"/>. </summary>
		public static readonly FeatureLevelAttribute Basic = new FeatureLevelAttribute(FeatureLevel.Basic);

		/// <summary> Feature level on the class.<see cref="SelreVel.Studies.Study"/>. </summary>
		public static readonly FeatureLevelAttribute Advanced = new FeatureLevelAttribute(FeatureLevel.Advanced);
		
		/// <summary> Default <see cref="FeatureLevelAttribute"/></summary>
		public static readonly FeatureLevelAttribute Default = Basic;
		
		private FeatureLevel _level;

		///<summary> Constructor. </summary>
		public FeatureLevelAttribute(FeatureLevel level)
		{
			_level = level;
		}

		///<summary> Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/> </summary>
		public override bool Equals(Object obj)
		{
			// A reference match returns true early; otherwise two attributes are equal when their
			// levels are equal. The hash code uses the same level, so it matches Equals.
			if (obj == this)
			{
				return true;
			}

			FeatureLevelAttribute attribute = obj as FeatureLevelAttribute;

			return (attribute != null) && (attribute.FeatureLevel == _level);
		}
	
		///<summary> Returns a hash code for this instance. </summary>
		public override int GetHashCode() 
		{
			return _level.GetHashCode();
		}
	
		///<summary> Returns true if this instance has default value. </summary>
		/// <remarks> This method does not look at the Match property. </remarks>
		/// <returns>true if this instance is the default attribute for the class; otherwise, false.</returns>
		public override bool IsDefaultAttribute()
		{
			return Equals(Default);
		}
	
		public FeatureLevel FeatureLevel
		{
			get {return _level;}
		}
	}
}
