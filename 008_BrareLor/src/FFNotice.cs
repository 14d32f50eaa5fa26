/*
 * Names a page by its integer PageID and its string PageType.
 */
namespace BrareLor
{
    public class FFNotice : BaseAspenMessage
    {
        public int PageID;
        public string PageType;
    }
}
