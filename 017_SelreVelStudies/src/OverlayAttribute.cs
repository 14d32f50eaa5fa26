/*
 * An attribute carrying a single overlay flag. Equality and hashing go by the flag alone, so any
 * two instances with the same value compare equal. An instance counts as the default attribute
 * when its flag is false.
 */
using System;

namespace SelreVel.Studies {

	/// <summary>
    /// Marks whether the target is an overlay.
    /// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class OverlayAttribute : Attribute {
        private bool isOverlay;

		public static readonly OverlayAttribute No = new OverlayAttribute(false);
		public static readonly OverlayAttribute Yes = new OverlayAttribute(true);
		/// <summary>
		/// Default is the same instance as No.
		/// </summary>
		public static readonly OverlayAttribute Default = No;
		

		public OverlayAttribute(bool isOverlay) {
			this.isOverlay = isOverlay;
		}


		public override bool Equals(Object obj) {
		    if (obj == this) {
		        return true;
		    }

		    OverlayAttribute other = obj as OverlayAttribute;
            // Any other type, or null, compares unequal.
            return (other != null) && (other.IsOverlay == isOverlay);
		}
		

		public override int GetHashCode() {
			return isOverlay.GetHashCode();
		}
		

		/// <summary>
		/// This is true for every instance whose flag is false, not only the No instance.
		/// </summary>
		public override bool IsDefaultAttribute() {
            return Equals(Default);
		}
		

		public bool IsOverlay {
			get { return isOverlay; }
		}
	}
}
