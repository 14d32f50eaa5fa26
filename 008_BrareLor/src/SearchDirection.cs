/*
 * Paging direction: 0 for the first page, 1 for next, -1 for previous.
 */
namespace BrareLor
{
    public enum SearchDirection : int
    {
        FirstQuery = 0x0,
        NextPageQuery = 0x1,
        PreviousQuery = -0x1
    }
}
