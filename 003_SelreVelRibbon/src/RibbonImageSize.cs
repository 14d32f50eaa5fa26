namespace SelreVel.Ribbon {
    /// <summary>
    /// Size of a ribbon control's image.
    /// </summary>
    public enum RibbonImageSize {
        Small,
        Large
    }
}
