/*
 * Converts between hex color strings, WPF Color values and ThemeColor positions in the current
 * theme's palette. HexToThemeColor parses the string with HexToColor and then finds the first
 * palette entry with an equal color by linear search. ToHexColor goes the other way through the
 * theme's indexer.
 */
using SelreVel.Windows.Media;
using System;
using System.Windows.Media;

namespace SelreVel.Utilities
{
    public class ColorConverter
    {
        
        public static ThemeColor HexToThemeColor(string hex)
        {
            Color hexColor = HexToColor(hex);
            int i = 0;
            foreach (Color color in ThemeManager.CurrentTheme.Colors.Colors)
            {
                if (color.Equals(hexColor))
                {
                    break;
                }
                else
                {
                    i++;
                }
            }

            // The palette position is used directly as the enum value; a position at or past
            // MaxValue gives Undefined.
            return i < (int)ThemeColor.MaxValue ? (ThemeColor)i : ThemeColor.Undefined;
        }

        public static Color HexToColor(String hex)
        {
            Color result = Colors.Transparent;
            if (!String.IsNullOrEmpty(hex))
            {
                if (hex[0] == '#')
                {
                    hex = hex.Substring(1);
                }
                // A parse failure, such as non-hex characters, is swallowed, so the result stays
                // Transparent.
                try
                {
                    int argb = Convert.ToInt32(hex, 16);
                    byte R, G, B;
                    // Each byte cast keeps only the low 8 bits, so alpha in an 8-digit value is
                    // dropped: FF336699 gives R=0x33, G=0x66, B=0x99.
                    R = (byte)(argb >> 16);
                    G = (byte)(argb >> 8);
                    B = (byte)(argb >> 0);
                    result = Color.FromRgb(R, G, B);
                }
                catch { }
            }
            return result;
        }

        public static string ToHexColor(ThemeColor color)
        {
            Color c = ThemeManager.CurrentTheme.Colors[color];
            return string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
        }

    }
}
