/*
 * Two bar update modes; NORMAL is zero and so is the enum's default value.
 */
namespace SQLiteEntity
{
    public enum GetBarsUpdateType
    {
        NORMAL = 0,

        REPLACE = 1
    }
}
