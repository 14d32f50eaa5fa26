using Newtonsoft.Json;
using SelreVel.Logging;
using SQLite;
using SQLiteEntity;

namespace SQLiteEntity
{
    /// <summary>
    /// The closure is passed through untouched so the caller can match the response to its request.
    /// </summary>
    public delegate void TSSDataResponseDelegate(TSSRequestMessage request, object closure);

    public delegate void TSSDataResponseLayerDelegate(object request, object response);

    // Enumeration for response package status codes.
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
    public enum TSSErrCode
    {
        // Defined errors
        UNDEFINED = -1,

        // Success.
        SUCCESS = 0,

        // Ask for more bar than data available.
        NOT_ENOUGH_DATA = 1,

        // Whole time period that requested is empty
        EMPTY_CHART = 2,

        // Invalid number of bar request
        INVALID_NUMBER_OF_BAR = -10001,

        /// <summary>
        /// Positive codes still carry data; negative codes mean the request failed.
        /// </summary>
        INVALID_REQUEST_PERIOD = -10002,

        // Requested too much bar
        TOO_MUCH_BAR_REQUEST = -10003,

        // The required time period is too long
        TOO_LONG_PERIOD_REQUEST = -10004,

        // Not support request
        NOT_SUPPORT_REQUEST = -10005,

        // Invalid symbol
        SYMBOL_ERROR = -10006,

        // DB error
        DB_ERROR = -90001,

        // Any other error
        OTHER_ERROR = -99999
    }
}
