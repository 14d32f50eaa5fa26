/*
 * An attribute carrying a single primitive flag, which BarStudy sets to true. Equality and hashing
 * go by the flag alone. An instance counts as the default attribute when its flag is false,
 * because Default is the No instance.
 */
using System;

namespace SelreVel.Studies {

	/// <summary>
    /// Marks whether the target is a primitive study.
    /// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class PrimitiveAttribute : Attribute {
		private bool isPrimitive;

		public static readonly PrimitiveAttribute No = new PrimitiveAttribute(false);
		public static readonly PrimitiveAttribute Yes = new PrimitiveAttribute(true);
		public static readonly PrimitiveAttribute Default = No;

		/// <summary>
		/// The argument becomes the primitive flag.
		/// </summary>
		public PrimitiveAttribute(bool isOverlay) {
			this.isPrimitive = isOverlay;
		}


		public override bool Equals(Object obj) {
		    if (obj == this) {
		        return true;
		    }

		    PrimitiveAttribute other = obj as PrimitiveAttribute;
            // Any other type, or null, compares unequal.
            return (other != null) && (other.IsPrimitive == isPrimitive);
		}


		public override int GetHashCode() {
			return isPrimitive.GetHashCode();
		}


		public override bool IsDefaultAttribute() {
            // This is true for every instance whose flag is false.
            return Equals(Default);
		}


		public bool IsPrimitive {
			get { return isPrimitive; }
		}
	}
}
