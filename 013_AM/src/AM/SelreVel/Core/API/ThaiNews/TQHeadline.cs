/*
 * Holds one news headline's fields. They are set only through the internal constructor and read
 * through get-only properties. ToString turns DisplayTime into a date through
 * TQNewsMessageBase.Timet2DateTime, then appends Source and Headline.
 */
namespace AM.SelreVel.Core.API.ThaiNews
{
    public sealed class TQHeadline
    {
        /// <summary>
        /// The constructor stores the caller's array reference and NewsID hands back that same
        /// reference, so changing its bytes changes this headline's ID.
        /// </summary>
        private byte[] newsID;
        private int flag;
        /// <summary>
        /// StoryTime and DisplayTime are kept as the raw ints given; only ToString converts
        /// DisplayTime.
        /// </summary>
        private int storyTime;
        private int displayTime;
        private string source;
        private string headline;
        private string symbol;
        private string categories;
        private string keywords;
        
        internal TQHeadline
        (
            byte[]  newsID,
            int     flag,
            int     storyTime,
            int     displayTime,
            string  source,
            string  headline,
            string  symbol,
            string  categories,
            string  keywords
        )
        {
            this.newsID = newsID;
            this.flag = flag;
            this.storyTime = storyTime;
            this.displayTime = displayTime;
            this.source = source;
            this.headline = headline;
            this.symbol = symbol;
            this.categories = categories;
            this.keywords = keywords;
        }

        public byte[] NewsID
        {
            get { return newsID; }
        }

        public int Flag
        {
            get {return flag; }
        }

        public int StoryTime
        {
            get {return storyTime; }
        }

        public int DisplayTime
        {
            get { return displayTime; }
        }

        public string Source
        {
            get {return source; }
        }

        public string Headline
        {
            get {return headline; }
        }

        public string Symbol
        {
            get {return symbol; }
        }

        public string Categories
        {
            get { return categories;}
        }

        public string Keywords
        {
            get {return keywords; }
        }

        /// <summary>
        /// DisplayTime is cast to uint before conversion, so a negative stored value is read as a
        /// large unsigned count. The result looks like "yyyy-MM-dd HH:mm:ss Source Headline", with
        /// a single space between the parts even when Source or Headline is empty.
        /// </summary>
        public override string ToString()
        {
            return
                TQNewsMessageBase.Timet2DateTime((uint)this.DisplayTime)
                .ToString("yyyy-MM-dd HH:mm:ss")
                + " " + this.Source
                + " " + this.Headline;
        }
    }
}
