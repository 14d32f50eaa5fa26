/*
 * One shared ushort constant, DEFAULT_BARFWD, equal to 200.
 */
namespace SQLiteEntity
{
    public class DbBarWindow
    {
        public const ushort DEFAULT_BARFWD = 200;
    }
}
