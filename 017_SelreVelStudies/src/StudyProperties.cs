/*
 * Holds study display settings: a default scale, an optional overriding scale and an auto-colour
 * flag that starts true. Scale returns the override when one is set and otherwise the default.
 * Setting Scale to null, or to a value equal to the default, clears the override. Clone returns a
 * shallow copy.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Price;
using Color=SelreVel.Windows.Media.ThemeColor;

namespace SelreVel.Studies {
	/// <summary>
    /// Base class for study propertirs
    /// </summary>
	[DataContract]
    [LocalizationResourceType(typeof(Study))]
    public class StudyProperties {

        private AspenScale defaultScale;
        private AspenScale scale;
        private bool autoColor = true;

        [Browsable(false)]
        [DataMember]
		public virtual AspenScale DefaultScale {
            get { return defaultScale; }
            set { defaultScale = value; }
        }

        /// <summary>
        /// Members with an Order are serialized after those without one, so DefaultScale is
        /// restored before this setter compares against it.
        /// </summary>
        [Browsable(true)]
        [DataMember(Order = 1)]
		public virtual AspenScale Scale {
            // For example, with no override set, changing DefaultScale also changes what Scale
            // returns.
            get { return scale ?? defaultScale; }
            set { 
				// Storing null keeps Scale tracking the default instead of pinning a copy of it.
				if (value == null || value.Equals(defaultScale)) {
					scale = null;
				} else {
                	scale = value; 
				}
			}
        }

		public virtual bool AutoColor {
			get { return autoColor; }
			set { autoColor = value; }
		}


        /// <summary>
        /// Returns a shallow copy of this <see cref="StudyProperties"/>
        /// </summary>
        public virtual StudyProperties Clone() {
            // MemberwiseClone copies references, so the original and the copy share the same scale
            // objects.
            return (StudyProperties)this.MemberwiseClone();
        }
    }

}
