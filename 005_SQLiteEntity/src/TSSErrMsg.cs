/*
 * Maps each TSSErrCode to a fixed English message. Codes without a case, such as UNDEFINED, return
 * the initial empty string.
 */
using System.Linq;

namespace SQLiteEntity
{
    public class TSSErrMsg
    {
        /// <summary>
        /// A plain switch with no default case, so a new TSSErrCode member needs its own case here
        /// or it yields an empty message. The result is never null, since every path assigns a
        /// literal.
        /// </summary>
        public static string getError(TSSErrCode code)
        {
            string message = "";

            switch (code)
            {
                case TSSErrCode.SUCCESS:
                    message = "Success";
                    break;
                // This text treats the case as the database already holding everything available,
                // not as a failed query.
                case TSSErrCode.NOT_ENOUGH_DATA:
                    message = "Not enough data (covering all data in database)";
                    break;
                case TSSErrCode.OTHER_ERROR:
                    message = "Unknown type (Other Error)";
                    break;
                case TSSErrCode.DB_ERROR:
                    message = "Unable to gather historical data from database";
                    break;
                // Here the symbol lookup succeeds, but no bars are shown.
                case TSSErrCode.EMPTY_CHART:
                    message = "Allow to lookup symbol but not show chart data";
                    break;
                case TSSErrCode.INVALID_NUMBER_OF_BAR:
                    message = "Invalid number of bars";
                    break;
                case TSSErrCode.INVALID_REQUEST_PERIOD:
                    message = "Invalid start and end period";
                        break;
                case TSSErrCode.TOO_MUCH_BAR_REQUEST:
                    message = "Request too much data";
                    break;
                case TSSErrCode.TOO_LONG_PERIOD_REQUEST:
                    message = "Request too long period";
                    break;
                case TSSErrCode.NOT_SUPPORT_REQUEST:
                    message = "Not support requested bar condition";
                    break;
                case TSSErrCode.SYMBOL_ERROR:
                    message = "Invalid symbol due to missing exchange info";
                    break;
            }

            return message;
        }
    }
}
