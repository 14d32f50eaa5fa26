/*
 * Declares request kinds, numbered from one, and package types whose zero value is UNDEFINED.
 */
namespace SQLiteEntity
{
    public enum RequestTypeEnum
    {
        BackFwd = 1,
        StartEnd = 2
    }

    public enum TSEPackageType
    {
        UNDEFINED = 0,
        PRO = 1,
        LITE = 2,
        DELAY = 3
    }


}
