/*
 * Window group names; None is explicitly zero, the default value.
 */
namespace SelreVel.Windows
{
    public enum WindowGroupName
    {
        None = 0,

        NoColor,
        Orange,
        Pink,
        Blue,
        Green
    }
}
