/*
 * Comparison direction against a horizontal line; None is the default value.
 */
namespace SelreVel.Studies
{
    public enum HorizontalLineComparer
    {
        None,
        Above,
        Below,
    }
}
