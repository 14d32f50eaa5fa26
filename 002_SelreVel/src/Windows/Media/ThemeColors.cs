using System;
using System.ComponentModel;
using System.Windows.Media;

namespace SelreVel.Windows.Media
{
    /// <summary>
    /// The colour palette of a theme, indexed by ThemeColor and ThemeElement value: entries 0 to 25
    /// are the named colours, the rest the theme elements (ColorCount entries in all). Theme makes
    /// one brush per entry.
    /// </summary>
    public class ThemeColors : INotifyPropertyChanged
    {
        /// <summary>
        /// Colours the studies name as ThemeColors constants.
        /// </summary>
        public const ThemeColor Transparent = ThemeColor.Transparent;
        public const ThemeColor Green = ThemeColor.Green;
        public const ThemeColor Red = ThemeColor.Red;
        public const ThemeColor LightGreen = ThemeColor.LightGreen;
        public const ThemeColor DimGray = ThemeColor.DarkGray;
        public const ThemeColor histogramUp3 = ThemeColor.Green;
        public const ThemeColor histogramDown3 = ThemeColor.Red;

        private Color[] colors = new Color[(int)ThemeElement.ColorCount];

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The default palette: the named colours in ThemeColor order, white backgrounds, black for
        /// the other elements, and the two pastel entries ThemeColor names.
        /// </summary>
        public ThemeColors()
        {
            Color[] named = { NamedColors.Black, NamedColors.DarkBlue, NamedColors.DarkCyan, NamedColors.DarkGray,
                NamedColors.DarkGreen, NamedColors.DarkRed, NamedColors.Indigo, NamedColors.DarkViolet, NamedColors.Olive,
                NamedColors.Blue, NamedColors.Cyan, NamedColors.Gray, NamedColors.Green, NamedColors.Red, NamedColors.Purple,
                NamedColors.Violet, NamedColors.Yellow, NamedColors.LightBlue, NamedColors.LightCyan, NamedColors.LightGrey,
                NamedColors.LightGreen, NamedColors.LightCoral, NamedColors.MediumPurple, NamedColors.Plum,
                NamedColors.LightYellow, NamedColors.White };
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = i < named.Length ? named[i]
                    : ((ThemeElement)i).ToString().StartsWith("Background") ? NamedColors.White : NamedColors.Black;
            }
            colors[(int)ThemeColor.LightPastelRed] = NamedColors.LightPink;
            colors[(int)ThemeColor.LightPastelGreen] = NamedColors.PaleGreen;
        }

        public Color[] Colors
        {
            get { return colors; }
        }

        /// <summary>
        /// A value outside the palette (Transparent, Undefined) reads as transparent.
        /// </summary>
        public Color this[ThemeColor color]
        {
            get
            {
                int index = (int)color;
                return index >= 0 && index < colors.Length ? colors[index] : System.Windows.Media.Colors.Transparent;
            }
        }

        /// <summary>
        /// The palette index of a colour or element property name, or -1 for an unknown name.
        /// </summary>
        public static int GetPropertyIndex(string propertyName)
        {
            ThemeColor color;
            ThemeElement element;
            if (Enum.TryParse(propertyName, out color) && (int)color >= 0 && color < ThemeColor.MaxValue)
                return (int)color;
            if (Enum.TryParse(propertyName, out element) && element < ThemeElement.ColorCount)
                return (int)element;
            return -1;
        }
    }
}
