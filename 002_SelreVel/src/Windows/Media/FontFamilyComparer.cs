/*
 * Compares font families by an ordinal, case-sensitive match of their Source strings; two nulls
 * are equal, and a null never equals a family.
 */
namespace SelreVel.Windows.Media
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;

    public class FontFamilyComparer : IEqualityComparer<FontFamily>
    {
        public bool Equals(FontFamily x, FontFamily y)
        {
            if (x == null || y == null)
            {
                return (x == y);
            }
            return x.Source.Equals(y.Source);
        }

        public int GetHashCode(FontFamily obj)
        {
            return obj.GetHashCode();
        }
    }
}
