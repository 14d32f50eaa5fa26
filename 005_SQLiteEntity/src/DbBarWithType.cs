/*
 * Codes 1 to 5 cover day through year, and DbUtilities adds a minute width to the 1000 or 2000
 * base.
 */
namespace SQLiteEntity
{
    public class DbBarWithType
    {
        public const ushort UNKNOWN = 99;
        public const ushort DAY = 1;
        public const ushort WEEK = 2;
        public const ushort MONTH = 3;
        public const ushort QUARTER = 4;
        public const ushort YEAR = 5;
        public const ushort MINUTE_INMK = 1000;
        public const ushort MINUTE_EXMK = 2000;
    }
}
