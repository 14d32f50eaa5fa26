namespace SelreVel.Windows.Media
{
    public enum ThemeColor
    {
        /// <summary>
        /// Transparent is -1 so the sequential colours start at zero, running from Black = 0 to
        /// White = 25.
        /// </summary>
        Transparent = -1,
        Black,
        DarkBlue,
        DarkCyan,
        DarkGray,
        DarkGreen,
        DarkRed,
        DarkPurple,
        DarkViolet,
        DarkYellow,
        Blue,
        Cyan,
        Gray,
        Green,
        Red,
        Purple,
        Violet,
        Yellow,
        LightBlue,
        LightCyan,
        LightGray,
        LightGreen,
        LightRed,
        LightPurple,
        LightViolet,
        LightYellow,
        White,

        /// <summary>
        /// These values are explicit, so reordering the list above does not move them.
        /// </summary>
        LightPastelRed = 182,
        LightPastelGreen = 194
    }
}
