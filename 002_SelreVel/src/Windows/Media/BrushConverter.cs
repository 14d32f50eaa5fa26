/*
 * Turns Color values into SolidColorBrush objects for data binding and hands back one cached brush
 * per distinct color. A static dictionary, seeded in the static constructor with seven common
 * colors, is shared by every converter instance. It grows by one entry for each new color it sees.
 */
namespace SelreVel.Windows.Media
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Collections.Generic;
    using System.Globalization;

    public class BrushConverter : IValueConverter
    {
        private static Dictionary<Color, SolidColorBrush> _brushes;
        private static SolidColorBrush[] defaultBrushes = new SolidColorBrush[]
        {
            new SolidColorBrush(Colors.Transparent),
            new SolidColorBrush(Colors.Black),
            new SolidColorBrush(Colors.White),
            new SolidColorBrush(Colors.Cyan),
            new SolidColorBrush(NamedColors.Lime),
            new SolidColorBrush(Colors.Red),
            new SolidColorBrush(Colors.Yellow)
        };

        static BrushConverter()
        {
            _brushes = new Dictionary<Color, SolidColorBrush>(50);

            foreach (var brush in defaultBrushes)
            {
                _brushes.Add(brush.Color, brush);
            }
        }

        #region Methods
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush brush;
            Color color;
            if (value is Color)
            {
                color = (Color)value;
            }
            else
            {
                // Any non-Color input, including null, is treated as transparent and gets the
                // cached transparent brush.
                color = Colors.Transparent;
            }

            // Returned brushes are shared by all bindings that convert the same color, so changing
            // one brush changes it for all of them.
            if (!_brushes.TryGetValue(color, out brush))
            {
                brush = new SolidColorBrush(color);
                _brushes.Add(color, brush);
            }
            return brush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
