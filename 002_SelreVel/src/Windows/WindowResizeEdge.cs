namespace SelreVel.Windows
{
    /// <summary>
    /// Represents the edge or corner of a window that the user is dragging to resize with the mouse.
    /// </summary>
    public enum WindowResizeEdge
    {
        /// <summary>
        /// None is zero, so a default value means no edge is being dragged.
        /// </summary>
        None = 0,
        Left,
        Right,
        Top,
        TopLeft,
        TopRight,
        Bottom,
        BottomLeft,
        BottomRight
    }
}
