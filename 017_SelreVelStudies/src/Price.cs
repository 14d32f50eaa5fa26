namespace SelreVel.Studies
{
    using SelreVel.Windows.Media;

    /// <summary>
    /// Default colours of price moves for the studies that colour by direction (up, down,
    /// unchanged), kept as the ThemeColor numbers the callers cast back.
    /// </summary>
    internal static class Price
    {
        public const int UP_COLOR = (int)ThemeColor.Up;
        public const int DOWN_COLOR = (int)ThemeColor.Down;
        public const int FLAT_COLOR = (int)ThemeColor.Yellow;
    }
}
