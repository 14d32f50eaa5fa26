/*
 * Theme turns a ThemeColors set into WPF brushes and keeps those brushes in step with later color
 * changes. At construction it creates one SolidColorBrush per entry in colors.Colors, in array
 * order, so brush i always pairs with color i. It then listens for the colors' PropertyChanged
 * event, recolors the matching brushes in place and passes the same event on. Each public brush
 * property reads the shared ThemeBrushes list by casting a ThemeColor or ThemeElement value to an
 * int position. ThemeBrushes returns the Transparent brush instead of throwing when that position
 * is outside the list.
 */
using SelreVel.Windows.Data;

using System.Windows.Media;

namespace SelreVel.Windows.Media
{
    /// <summary>
    /// A set of colors and brushes used by the application to paint elements and components.
    /// </summary>
    public class Theme : BindableObject
    {
        /// <summary>
        /// The color source behind every brush. Set once in the constructor and never replaced, so
        /// the event subscription made in Initialize stays attached to this same object.
        /// </summary>
        private ThemeColors colors;

        /// <summary>
        /// Starts from a fresh ThemeColors and runs the same setup as the other constructor.
        /// </summary>
        public Theme() : this(new ThemeColors())
        {
        }

        /// <summary>
        /// This initializer runs before either constructor body, so the list exists but is empty
        /// when Initialize fills it.
        /// </summary>
        private ThemeBrushes brushes = new ThemeBrushes(208);

        /// <summary>
        /// Stores the colors first because Initialize reads them to build the brushes.
        /// </summary>
        public Theme(ThemeColors colors)
        {
            this.colors = colors;

            Initialize();
        }

        /// <summary>
        /// Returns the live list itself. Brushes read from it change color in place when the
        /// theme's colors change.
        /// </summary>
        public ThemeBrushes Brushes
        {
            get
            {
                return brushes;
            }
        }

        /// <summary>
        /// Returns the same ThemeColors object the theme listens to, so changing a color through it
        /// updates the matching brush.
        /// </summary>
        public ThemeColors Colors
        {
            get
            {
                return colors;
            }
        }

        /// <summary>
        /// These color properties look up the brush by the ThemeColor value's integer. If that
        /// integer falls outside the list, the lookup gives the Transparent brush instead of
        /// failing.
        /// </summary>
        public Brush Transparent
        {
            get
            {
                return brushes[ThemeColor.Transparent];
            }
        }

        public Brush Black
        {
            get
            {
                return brushes[ThemeColor.Black];
            }
        }

        public Brush Blue
        {
            get
            {
                return brushes[ThemeColor.Blue];
            }
        }

        public Brush Cyan
        {
            get
            {
                return brushes[ThemeColor.Cyan];
            }
        }

        public Brush Gray
        {
            get
            {
                return brushes[ThemeColor.Gray];
            }
        }

        public Brush Green
        {
            get
            {
                return brushes[ThemeColor.Green];
            }
        }

        public Brush Purple
        {
            get
            {
                return brushes[ThemeColor.Purple];
            }
        }

        public Brush Red
        {
            get
            {
                return brushes[ThemeColor.Red];
            }
        }

        public Brush Yellow
        {
            get
            {
                return brushes[ThemeColor.Yellow];
            }
        }

        public Brush DarkBlue
        {
            get
            {
                return brushes[ThemeColor.DarkBlue];
            }
        }

        public Brush DarkCyan
        {
            get
            {
                return brushes[ThemeColor.DarkCyan];
            }
        }

        public Brush DarkGray
        {
            get
            {
                return brushes[ThemeColor.DarkGray];
            }
        }

        public Brush DarkGreen
        {
            get
            {
                return brushes[ThemeColor.DarkGreen];
            }
        }

        public Brush DarkPurple
        {
            get
            {
                return brushes[ThemeColor.DarkPurple];
            }
        }

        public Brush DarkRed
        {
            get
            {
                return brushes[ThemeColor.DarkRed];
            }
        }

        public Brush DarkYellow
        {
            get
            {
                return brushes[ThemeColor.DarkYellow];
            }
        }

        public Brush LightBlue
        {
            get
            {
                return brushes[ThemeColor.LightBlue];
            }
        }

        public Brush LightCyan
        {
            get
            {
                return brushes[ThemeColor.LightCyan];
            }
        }

        public Brush LightGray
        {
            get
            {
                return brushes[ThemeColor.LightGray];
            }
        }

        public Brush LightGreen
        {
            get
            {
                return brushes[ThemeColor.LightGreen];
            }
        }

        public Brush LightPurple
        {
            get
            {
                return brushes[ThemeColor.LightPurple];
            }
        }

        public Brush LightRed
        {
            get
            {
                return brushes[ThemeColor.LightRed];
            }
        }

        public Brush LightYellow
        {
            get
            {
                return brushes[ThemeColor.LightYellow];
            }
        }

        public Brush White
        {
            get
            {
                return brushes[ThemeColor.White];
            }
        }

        /// <summary>
        /// The element properties from here on use ThemeElement values in the same positional list.
        /// Each one works only if its enum value equals the position of its color in colors.Colors.
        /// </summary>
        public Brush Background1
        {
            get
            {
                return brushes[ThemeElement.Background1];
            }
        }

        public Brush Background2
        {
            get
            {
                return brushes[ThemeElement.Background2];
            }
        }

        public Brush Border1
        {
            get
            {
                return brushes[ThemeElement.Border1];
            }
        }

        public Brush Border2
        {
            get
            {
                return brushes[ThemeElement.Border2];
            }
        }

        public Brush Heading1
        {
            get
            {
                return brushes[ThemeElement.Heading1];
            }
        }

        public Brush Heading2
        {
            get
            {
                return brushes[ThemeElement.Heading2];
            }
        }

        public Brush Highlight1
        {
            get
            {
                return brushes[ThemeElement.Highlight1];
            }
        }

        public Brush Highlight2
        {
            get
            {
                return brushes[ThemeElement.Highlight2];
            }
        }

        public Brush Text1
        {
            get
            {
                return brushes[ThemeElement.Text1];
            }
        }

        public Brush Text2
        {
            get
            {
                return brushes[ThemeElement.Text2];
            }
        }

        public Brush GridLines
        {
            get
            {
                return brushes[ThemeElement.GridLines];
            }
        }

        public Brush Cursor
        {
            get
            {
                return brushes[ThemeElement.Cursor];
            }
        }

        public Brush Hyperlink
        {
            get
            {
                return brushes[ThemeElement.Hyperlink];
            }
        }

        public Brush FollowedHyperlink
        {
            get
            {
                return brushes[ThemeElement.FollowedHyperlink];
            }
        }

        public Brush Heading3
        {
            get
            {
                return brushes[ThemeElement.Heading3];
            }
        }

        public Brush Highlight3
        {
            get
            {
                return brushes[ThemeElement.Highlight3];
            }
        }

        public Brush Text3
        {
            get
            {
                return brushes[ThemeElement.Text3];
            }
        }

        public Brush Text4
        {
            get
            {
                return brushes[ThemeElement.Text4];
            }
        }

        public Brush Text5
        {
            get
            {
                return brushes[ThemeElement.Text5];
            }
        }

        public Brush Text6
        {
            get
            {
                return brushes[ThemeElement.Text6];
            }
        }

        public Brush Text7
        {
            get
            {
                return brushes[ThemeElement.Text7];
            }
        }

        public Brush Text8
        {
            get
            {
                return brushes[ThemeElement.Text8];
            }
        }

        public Brush Background3
        {
            get
            {
                return brushes[ThemeElement.Background3];
            }
        }

        public Brush Background4
        {
            get
            {
                return brushes[ThemeElement.Background4];
            }
        }

        public Brush Text9
        {
            get
            {
                return brushes[ThemeElement.Text9];
            }
        }

        public Brush Background5
        {
            get
            {
                return brushes[ThemeElement.Background5];
            }
        }

        public Brush Background6
        {
            get
            {
                return brushes[ThemeElement.Background6];
            }
        }

        public Brush EquiVolumeLine
        {
            get
            {
                return brushes[ThemeElement.EquiVolumeLine];
            }
        }

        public Brush FiftyPercentLine
        {
            get
            {
                return brushes[ThemeElement.FiftyPercentLine];
            }
        }

        public Brush InitialBalanceRange
        {
            get
            {
                return brushes[ThemeElement.InitialBalanceRange];
            }
        }

        /// <summary>
        /// The property name ends in Brush, but it reads the ValueArea element slot.
        /// </summary>
        public Brush ValueAreaBrush
        {
            get
            {
                return brushes[ThemeElement.ValueArea];
            }
        }

        public Brush ValueAreaBarBrush
        {
            get
            {
                return brushes[ThemeElement.ValueAreaBar];
            }
        }

        public Brush OpenCloseArrows
        {
            get
            {
                return brushes[ThemeElement.OpenCloseArrows];
            }
        }

        public Brush PriceHighlight
        {
            get
            {
                return brushes[ThemeElement.PriceHighlight];
            }
        }

        /// <summary>
        /// Called once from the constructor. A second call would subscribe the handler again and
        /// add another full set of brushes after the first, which would leave positions and colors
        /// out of step.
        /// </summary>
        private void Initialize()
        {
            // The handler is attached before the list is filled. No event can arrive in between on
            // this single call path, so the order is harmless.
            colors.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnColorPropertyChanged);

            // Adds one brush per color in array order. Position i in the list holds the brush for
            // colors.Colors[i], which is what UpdateBrushes and every property depend on.
            foreach (var color in colors.Colors)
            {
                brushes.Add(new SolidColorBrush(color));
            }
        }

        /// <summary>
        /// Chooses which brushes to recolor from the changed property's name, then raises the
        /// theme's own change notification.
        /// </summary>
        private void OnColorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;

            // Reads the current array on every event, so updates see the latest values rather than
            // a copy saved at construction.
            Color[] colors = this.colors.Colors;

            // By default the range covers every color. An empty or null name, or a name that
            // GetPropertyIndex does not know (a negative result), falls through to a full refresh.
            int begin = 0;
            int end = colors.Length;

            if (!string.IsNullOrEmpty(propertyName))
            {
                int index = ThemeColors.GetPropertyIndex(propertyName);

                // A known name narrows the range to one slot. For example, an index of 5 gives
                // begin 5 and end 6, so only brushes[5] is recolored.
                if (index >= 0)
                {
                    begin = index;
                    end = begin + 1;
                }
            }

            // Brushes are updated before the notification goes out, so listeners that react to it
            // already see the new colors.
            UpdateBrushes(colors, begin, end);

            // Passes the original event args on unchanged. Bindings on the theme therefore receive
            // the same property name the colors raised.
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Recolors positions first up to, but not including, last. It changes each existing
        /// brush's Color rather than swapping in new brush objects, so brushes already handed out
        /// to elements pick up the change.
        /// </summary>
        private void UpdateBrushes(Color[] colors, int first, int last)
        {
            for (int i = first; i < last; i++)
            {
                // Goes through the ThemeBrushes indexer. Entries that are not SolidColorBrush are
                // skipped by the null check below.
                var brush = brushes[i] as SolidColorBrush;

                if (brush != null)
                {
                    brush.Color = colors[i];
                }
            }
        }
    }

    /// <summary>
    /// A set of <see cref="Brush" /> objects indexed by theme color or element.
    /// </summary>
    public class ThemeBrushes : System.Collections.Generic.List<Brush>
    {
        /// <summary>
        /// Creates an empty list. Every lookup on it returns Transparent until brushes are added.
        /// </summary>
        public ThemeBrushes()
            : base()
        {
        }

        /// <summary>
        /// Only reserves room for the given number of brushes. Count stays 0 until items are added.
        /// </summary>
        public ThemeBrushes(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Hides the List indexer with a read-only version that never throws. Negative positions
        /// and positions at or past Count give the shared Transparent brush. For example, with 10
        /// brushes, index 10 returns Transparent.
        /// </summary>
        public new Brush this[int index]
        {
            get
            {
                if (index >= 0 && index < Count)
                {
                    return base[index];
                }

                return System.Windows.Media.Brushes.Transparent;
            }
        }

        /// <summary>
        /// Turns the ThemeColor value into an int and uses the bounds-checked indexer. The enum's
        /// number is taken directly as the list position.
        /// </summary>
        public Brush this[ThemeColor index]
        {
            get
            {
                return this[(int)index];
            }
        }

        /// <summary>
        /// Does the same for ThemeElement values. Element and color values share one list, so their
        /// numbers must not point at each other's slots unless the two are meant to share a brush.
        /// </summary>
        public Brush this[ThemeElement index]
        {
            get
            {
                return this[(int)index];
            }
        }
    }
}
