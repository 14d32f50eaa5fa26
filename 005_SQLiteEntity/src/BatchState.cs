/*
 * Lists the kinds of batch operation, numbered from one, so zero matches no member.
 */
namespace SQLiteEntity
{
    public enum BatchState
    {
        Add = 1,
        Update = 2,
        Remove = 3,
        Delete = 4,
        Execute = 5
    }
}
