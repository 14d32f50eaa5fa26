/*
 * Exposes the brushes of the current theme as flat read-only properties for data binding, and
 * keeps bindings current through two kinds of change. When ThemeManager swaps the current theme,
 * OnThemeChanged moves the property-change subscription to the new theme and signals that every
 * property changed. When the active theme raises PropertyChanged itself, the event is forwarded
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using SelreVel.Windows.Data;

namespace SelreVel.Windows.Media
{
    public class ThemeDataContext : BindableObject
    {
        /// <summary>
        /// These are kept in fields because ThemeManager holds subscribers only through weak
        /// references to the delegate. Without this field, the delegate could be collected and
        /// theme-switch notifications silently dropped.
        /// </summary>
        EventHandler themeChangedHandler;
        PropertyChangedEventHandler themePropertyChangedHandler;
        /// <summary>
        /// Starts as whatever theme is current when this object is created, and is replaced only in
        /// OnThemeChanged.
        /// </summary>
        Theme theme = ThemeManager.CurrentTheme;

        public ThemeDataContext()
            : base()
        {
            themeChangedHandler = new EventHandler(OnThemeChanged);
            themePropertyChangedHandler = new PropertyChangedEventHandler(OnThemePropertyChanged);
            ThemeManager.CurrentThemeChanged += themeChangedHandler;
            theme.PropertyChanged += themePropertyChangedHandler;
        }

        /// <summary>
        /// Each getter reads through the theme field at call time, so values always come from the
        /// theme last swapped in.
        /// </summary>
        public Brush Black { get { return theme.Black; } }
        public Brush Blue { get { return theme.Blue; } }
        public Brush Cyan { get { return theme.Cyan; } }
        public Brush Gray { get { return theme.Gray; } }
        public Brush Green { get { return theme.Green; } }
        public Brush Purple { get { return theme.Purple; } }
        public Brush Red { get { return theme.Red; } }
        public Brush Yellow { get { return theme.Yellow; } }
        public Brush DarkBlue { get { return theme.DarkBlue; } }
        public Brush DarkCyan { get { return theme.DarkCyan; } }
        public Brush DarkGray { get { return theme.DarkGray; } }
        public Brush DarkGreen { get { return theme.DarkGreen; } }
        public Brush DarkPurple { get { return theme.DarkPurple; } }
        public Brush DarkRed { get { return theme.DarkRed; } }
        public Brush DarkYellow { get { return theme.DarkYellow; } }
        public Brush LightBlue { get { return theme.LightBlue; } }
        public Brush LightCyan { get { return theme.LightCyan; } }
        public Brush LightGray { get { return theme.LightGray; } }
        public Brush LightGreen { get { return theme.LightGreen; } }
        public Brush LightPurple { get { return theme.LightPurple; } }
        public Brush LightRed { get { return theme.LightRed; } }
        public Brush LightYellow { get { return theme.LightYellow; } }
        public Brush White { get { return theme.White; } }

        public Brush Background1 { get { return theme.Background1; } }
        public Brush Background2 { get { return theme.Background2; } }
        public Brush Border1 { get { return theme.Border1; } }
        public Brush Border2 { get { return theme.Border2; } }
        public Brush Heading1 { get { return theme.Heading1; } }
        public Brush Heading2 { get { return theme.Heading2; } }
        public Brush Highlight1 { get { return theme.Highlight1; } }
        public Brush Highlight2 { get { return theme.Highlight2; } }
        public Brush Text1 { get { return theme.Text1; } }
        public Brush Text2 { get { return theme.Text2; } }
        public Brush GridLines { get { return theme.GridLines; } }
        public Brush Hyperlink { get { return theme.Hyperlink; } }
        public Brush FollowedHyperlink { get { return theme.FollowedHyperlink; } }

        void OnThemeChanged(object sender, EventArgs e)
        {
            // Detach from the outgoing theme first. Otherwise its later changes would still be
            // forwarded here, and that theme would keep this object referenced.
            theme.PropertyChanged -= themePropertyChangedHandler;
            theme = ThemeManager.CurrentTheme;
            theme.PropertyChanged += themePropertyChangedHandler;
            // A null name is the INotifyPropertyChanged convention for all properties, so every
            // brush binding re-reads from the new theme.
            NotifyPropertyChanged(null);
        }

        void OnThemePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same event args are passed on, so a binding refreshes only when the name Theme
            // raises matches one of the same-named properties here.
            OnPropertyChanged(e);
        }
    }
}
