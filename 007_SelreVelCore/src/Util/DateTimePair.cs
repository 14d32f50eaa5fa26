using System;

namespace SelreVel.Core.Util
{
    using SelreVel.Logging;
    using System.Reflection;

    /**
	 * used by the ccl package to store the date
	 * values that represent the start and end date of 
	 * the tick objects being requested. This will make the code
	 * easier to understand when constructing the tick request
	 * command messages.
	 */

    internal class DateTimePair : IComparable
    {
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /**
		 * the format used to print the date values
		 * of this pair.
		 */
        internal const String TICK_COUNT_FORMAT = "MM/dd/yyyy HH:mm:ss";


        /**
		 * represents the start date of the value. This value 
		 * will always be older than the <code>endDate</code>.
		 */
        private DateTime startDate;

        /**
		 * represents the end date of the value. This value will
		 * always be newer than the <code>startDate</code>
		 */
        private DateTime endDate;

        /**
		 * we will need to recheck vocv if asked for one of these.
		 * one case where we will ask for a request is the ccl close
		 * graph. If this close graph is the first one to ask for vocv
		 * then we may get extended market hours for this date range if we have
         * 
		 * already asked for basic market hours price bars. If this is the case
		 * then we would get no close price back.
		 */
        private bool recheckVocv;

        /**
		 * constructs this <code>DateTimePair</code> using two <code>DateTime</code>
		 * objects. The <code>DateTime</code> object with the most recent date
		 * value will be assigned for the <code>endDate</code> and the older
		 * value will be assigned to the <code>startDate</code>.
		 * @param startDate the starting date for this <code>DateTimePair</code>.
		 * @param endDate the ending date for this <code>DateTimePair</code>.
		 */
        internal DateTimePair(DateTime startDate, DateTime endDate)
        {
            if (startDate < endDate)
            {
                this.StartDate = startDate;
                this.EndDate = endDate;
            }
            else
            {
                this.StartDate = endDate;
                this.EndDate = startDate;
            }

            this.recheckVocv = false;
        }

        /**
		 * constructs this <code>DateTimePair</code> using two <code>DateTime</code>
		 * objects. The <code>DateTime</code> object with the most recent date
		 * value will be assigned for the <code>endDate</code> and the older
		 * value will be assigned to the <code>startDate</code>.
		 * @param startDate the starting date for this <code>DateTimePair</code>.
		 * @param endDate the ending date for this <code>DateTimePair</code>.
		 */
        internal DateTimePair(DateTime startDate, DateTime endDate, bool needRecheckVocv)
        {
            if (startDate < endDate)
            {
                this.StartDate = startDate;
                this.EndDate = endDate;
            }
            else
            {
                this.StartDate = endDate;
                this.EndDate = startDate;
            }

            this.recheckVocv = needRecheckVocv;
        }

        /**
		 * gets or sets the <code>startDate</code> variable.
		 * @return a <code>DateTime</code> object representing the
		 * starting date for this <code>DateTimePair</code>.
		 */
        internal DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        /**
		 * @return a <code>DateTime</code> object representing the ending 
		 * date for this <code>DateTimePair</code>.
		 */
        internal DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
            }
        }

        /**
		 * @return <code>boolean</code> true if vocv recheck is required.
		 */
        internal bool RecheckVocv
        {
            get
            {
                return this.recheckVocv;
            }
            set
            {
                this.recheckVocv = value;
            }
        }

        /**
         * @return string with pretty print.
         */
        public override String ToString()
        {
            return "St:" + startDate.ToString(TICK_COUNT_FORMAT) + "- End:" + endDate.ToString(TICK_COUNT_FORMAT);
        }

        #region IComparable Members

        public int CompareTo(Object obj)
        {
            long i = this.StartDate.Ticks - ((DateTimePair)obj).StartDate.Ticks;
            if (i > 0)
            {
                return 1;
            }
            else if (i < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
