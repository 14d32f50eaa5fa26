/*
 * Carries the outcome of an XTicker request: the constructor that takes data marks success, while
 * the empty constructor leaves Success false and Data null.
 */
namespace AM.SelreVel.Core.API.XTicker
{
    public class XTickerEventArgs
    {
        private bool success;
        private XTickerData data;
        /// <summary>
        /// The code raising the event sets this directly; neither constructor assigns it, so
        /// otherwise it stays 0.
        /// </summary>
        public int XTickerID;

        public bool Success
        {
            get
            {
                return this.success;
            }
        }

        public XTickerData Data
        {
            get
            {
                return this.data;
            }
        }

        internal XTickerEventArgs(XTickerData data)
        {
            this.data = data;
            this.success = true;
        }

        internal XTickerEventArgs()
        {
        }

        public override string ToString()
        {
            if (this.Success)
                return "XTickerEventArgs info: " + this.Data?.ToString();
            return "XTickerEventArgs FAILURE";
        }
    }
}
