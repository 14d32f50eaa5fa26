/*
 * Converts a Boolean to Visibility the inverse way for one-way bindings. True gives Collapsed and
 * false gives Visible, so an element is hidden while the bound flag is set. Converting back throws
 * NotSupportedException.
 */
namespace SelreVel.Ribbon {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    internal sealed class RibbonBooleanToVisibilityConverter : IValueConverter {
        public Object Convert( Object value, Type targetType, Object parameter, CultureInfo culture ) {
            return ( bool ) value ? Visibility.Collapsed : Visibility.Visible;
        }

        public Object ConvertBack( Object value, Type targetType, Object parameter, CultureInfo culture ) {
            throw new NotSupportedException( );
        }
    }
}
