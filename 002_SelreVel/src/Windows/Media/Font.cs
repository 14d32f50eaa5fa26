/*
 * Describes a font as a data contract. The family name, the size, and the stretch, style and
 * weight as strings are what get serialized; the serializer ignores the WPF-typed properties over
 * the same fields. The string setters parse text with the type converter of the field's current
 * value, and Copy returns a clone with its own FontFamily.
 */
namespace SelreVel.Windows.Media
{
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Media;

    [DataContract]
    public class Font
    {
        private FontFamily fontFamily;
        private FontStretch fontStretch;
        private FontStyle fontStyle;
        private FontWeight fontWeight;
        /// <summary>
        /// A new Font is Arial at size 11 with normal stretch, style and weight.
        /// </summary>
        private double fontSize = 11;

        public Font()
        {
            fontFamily = new FontFamily("Arial");
            fontStretch = FontStretches.Normal;
            fontStyle = FontStyles.Normal;
            fontWeight = FontWeights.Normal;
        }

        [DataMember]
        public string Family
        {
            get
            {
                // Serialized by the family's Source string; setting it always builds a new
                // FontFamily from the text.
                return fontFamily.Source;
            }
            set
            {
                fontFamily = new FontFamily(value);
            }
        }

        [IgnoreDataMember]
        public FontFamily FontFamily
        {
            get
            {
                // Falls back to Arial when the field is null, which can happen after
                // deserialization, because the serializer does not run the constructor.
                if (fontFamily == null)
                {
                    fontFamily = new System.Windows.Media.FontFamily("Arial");
                }
                return fontFamily;
            }
            set
            {
                // Null and the family already held are ignored.
                if (fontFamily != value && value != null)
                {
                    fontFamily = value;
                }
            }
        }

        [DataMember(Name = "Size")]
        public double FontSize
        {
            get
            {
                return fontSize;
            }

            set
            {
                fontSize = value;
            }
        }

        [IgnoreDataMember]
        public FontStretch FontStretch
        {
            get
            {
                return fontStretch;
            }

            set
            {
                fontStretch = value;
            }
        }

        [IgnoreDataMember]
        public FontStyle FontStyle
        {
            get
            {
                return fontStyle;
            }

            set
            {
                fontStyle = value;
            }
        }

        [IgnoreDataMember]
        public FontWeight FontWeight
        {
            get
            {
                return fontWeight;
            }
            set
            {
                fontWeight = value;
            }
        }

        [DataMember]
        public string Stretch
        {
            get
            {
                return fontStretch.ToString();
            }
            set
            {
                // The current value only supplies the converter type; if conversion gives null,
                // Normal is stored instead.
                object so = ConvertFromString(fontStretch, value);
                fontStretch = (so != null) ? (FontStretch)so : FontStretches.Normal;
            }
        }


        [DataMember]
        public string Style
        {
            get
            {
                return fontStyle.ToString();
            }
            set
            {
                object so = ConvertFromString(fontStyle, value);
                fontStyle = (so != null) ? (FontStyle)so : FontStyles.Normal;
            }
        }

        [DataMember]
        public string Weight
        {
            get
            {
                return fontWeight.ToString();
            }
            set
            {
                object so = ConvertFromString(fontWeight, value);
                fontWeight = (so != null) ? (FontWeight)so : FontWeights.Normal;
            }
        }

        /// <summary>
        /// Finds the converter from the value's runtime type. It returns null when there is no
        /// converter or the converter cannot read strings, and the setters then store Normal.
        /// </summary>
        private object ConvertFromString(object value, string text)
        {
            if (value == null)
            {
                return null;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(value);
            if (converter != null && converter.CanConvertFrom(typeof(string)))
            {
                return converter.ConvertFromString(text);
            }
            return null;
        }

        private string ConvertToString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(value);
            if (converter != null && converter.CanConvertTo(typeof(string)))
            {
                return converter.ConvertToString(value);
            }
            return value.ToString();
        }

        public static Font Copy(Font font)
        {
            // MemberwiseClone copies the size and the struct-valued stretch, style and weight.
            // Reassigning Family then gives the copy a new FontFamily built from the same source
            // name instead of the shared instance.
            Font copy = (Font)font.MemberwiseClone();
            copy.Family = font.Family;
            return copy;
        }
    }
}
