/*
 * Requests a page by integer Page and PageType, with a BtMode value.
 */
namespace BrareLor
{
    public class GetFFRequest : BaseAspenMessage
    {
        public string RequestID;
        public int Page;
        public int PageType;
        public int BtMode;
    }
}
