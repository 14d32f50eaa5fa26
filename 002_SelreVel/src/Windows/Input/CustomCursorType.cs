/*
 * Custom cursor shapes; None is zero and so the default value.
 */
namespace SelreVel.Windows.Input
{
    internal enum CustomCursorType
    {
        None,
        Cross,
        Drag,
        Move,
        MoveArrow,
        ArrowPlus
    }
}
