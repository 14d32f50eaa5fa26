/*
 * Immutable event data holding a page number and a page type code, both set once by the internal
 * constructor and exposed read-only.
 */
namespace AM.SelreVel.Core.API.FFPage
{
    public class FFNoticeEventArgs
    {
        private int page;
        private int pageType;

        internal FFNoticeEventArgs(int page, int pageType)
        {
            this.page = page;
            this.pageType = pageType;
        }

        public int Page
        {
            get { return page; }
        }

        public int PageType
        {
            get { return pageType; }
        }

        public override string ToString()
        {
            return "FFNoticeEventArgs page " + page + ", pageType " + pageType;
        }
    }
}
