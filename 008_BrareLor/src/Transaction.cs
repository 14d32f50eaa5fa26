/*
 * Change kinds numbered 0 to 3; default(Transaction) is ADD.
 */
namespace BrareLor
{
    public enum Transaction
    {
        ADD = 0,
        MODIFY = 1,
        UPDATE = 2,
        DELETE = 3
    }
}
