/*
 * Hands out two shared boxed booleans, so callers get the same object for each value instead of
 * boxing a new one.
 */
namespace SelreVel
{
    public static class BooleanBoxes
    {
        static BooleanBoxes()
        {
            TrueBox = true;
            FalseBox = false;
        }

        public static object Box(bool value)
        {
            if (value)
            {
                return TrueBox;
            }
            else
            {
                return FalseBox;
            }
        }

        public static object FalseBox;

        public static object TrueBox;

    }
}
