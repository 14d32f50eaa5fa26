/*
 * A settable display colour and a switch for using it, plus a mapping from a given colour to the
 * one to draw.
 */
namespace SelreVel.Studies
{
    public interface IDisplayColor
    {
        Windows.Media.ThemeColor DisplayColor { get; set; }
        bool UseDisplayColor { get; set; }
        Windows.Media.ThemeColor GetColor(Windows.Media.ThemeColor color);
    }
}
