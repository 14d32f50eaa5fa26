namespace SelreVel.Core.API.XTicker {
    /// <summary>
    /// Arguments passed to the XTicker update handler
    /// </summary>
    public class XTickerEventArgs {
        private bool success;
        private XTickerData data;

        /// <summary>
        /// Success is true only through this constructor.
        /// </summary>
        internal XTickerEventArgs(XTickerData data) {
            this.data = data;
            this.success = true;
        }

        /// <summary>
        /// Leaves Success false and Data null; ToString then reports a failure.
        /// </summary>
        internal XTickerEventArgs() {
        }

        /// <summary>
        /// True when the arguments carry update data
        /// </summary>
        public bool Success {
            get { return success; }
        }

        /// <summary>
        /// The update data
        /// </summary>
        public XTickerData Data {
            get { return data; }
        }

        public override string ToString() {
            if (Success) {
                return "XTickerEventArgs info: " + Data;
            }
            return "XTickerEventArgs FAILURE";
        }
    }
}
