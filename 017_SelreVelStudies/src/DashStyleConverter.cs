namespace SelreVel.ComponentModel
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Media;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Converts a line DashStyle to and from the name of the matching built-in style (Solid, Dash,
    /// Dot, DashDot, DashDotDot).
    /// </summary>
    public class DashStyleConverter : TypeConverter
    {
        private static readonly string[] names = { "Solid", "Dash", "Dot", "DashDot", "DashDotDot" };

        private static DashStyle FromName(string name)
        {
            switch (name)
            {
                case "Dash": return DashStyles.Dash;
                case "Dot": return DashStyles.Dot;
                case "DashDot": return DashStyles.DashDot;
                case "DashDotDot": return DashStyles.DashDotDot;
                default: return DashStyles.Solid;
            }
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string name = value as string;
            if (name == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            return FromName(name.Trim());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            DashStyle dashStyle = value as DashStyle;
            if (destinationType == typeof(string) && dashStyle != null)
            {
                DashStyleComparer comparer = new DashStyleComparer();
                foreach (string name in names)
                {
                    if (comparer.Equals(dashStyle, FromName(name)))
                    {
                        return name;
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
