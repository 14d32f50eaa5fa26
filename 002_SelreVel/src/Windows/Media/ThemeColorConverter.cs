/*
 * Maps an enum value to a brush of the current theme, using its integer value as an index. In the
 * other direction it maps a brush to the first index, counted from -1, whose theme brush equals
 * it.
 */
namespace SelreVel.Windows.Media
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Globalization;

    public class ThemeColorConverter : IValueConverter
    {
        #region Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int brush;

            if (value is Enum)
            {
                brush = (int)value;
            }
            else
            {
                // Non-enum input, including null, looks up index -1.
                brush = -1;
            }

            return ThemeManager.CurrentTheme.Brushes[brush];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Brush)
            {
                Brush brush = (Brush)value;
                ThemeBrushes themeBrushes = ThemeManager.CurrentTheme.Brushes;

                for (int i = -1; i < themeBrushes.Count; i++)
                {
                    if (brush.Equals(themeBrushes[i]))
                    {
                        return i;
                    }
                }
                // Returns -1 both when nothing matches and when the brush at -1 matches; values
                // that are not brushes pass through unchanged.
                return -1;
            }
            else
            {
                return value;
            }
        }
        #endregion
    }
}
