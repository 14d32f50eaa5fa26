/*
 * Declares shared types for the namespace: bar period kinds and an older bar width scheme running
 * from tick to year, both with explicit integer values, a callback delegate that takes a response
 * context and returns an int, and constant controller names, route paths and HTTP method names.
 */
using SQLite;
using SQLiteEntity;
using SQLiteEntity.Models;


namespace SQLiteEntity
{
    #region Enumerations

    /// <summary>
    /// Values start at 3, so casting 0, 1 or 2 gives no named member.
    /// </summary>
    public enum DbBarType : int
    {
        MINUTE = 3,
        DAILY = 4,
        WEEKLY = 5,
        MONTHLY = 6,
        QUARTERLY = 7,
        YEARLY = 8
    }

    /// <summary>
    /// UNKNOWN is zero, so an unset value of this type reads as UNKNOWN.
    /// </summary>
    public enum DbBarWithTypeOld : int
    {
        UNKNOWN = 0,
        TICK = 1,       // Tick
        MINUTE_1 = 2,   // 1m
        MINUTE_5 = 3,   // 5m
        MINUTE_15 = 4,  // 15m
        MINUTE_30 = 5,  // 30m
        HOUR_1 = 6,     // 60m
        HOUR_2 = 7,     // 120m
        HOUR_4 = 8,     // 240m
        DAY = 9,        // daily
        WEEK = 10,      // weekly
        MONTH = 11,     // monthly
        QUARTER = 12,   // quarterly
        YEAR = 13       // yearly     
    }


    #endregion

    #region Delegates/Events

    public delegate int EnqueueDbResponseCallback(DbResponseContext dbResponseCtx);

    public static class TSSConst
    {
        public const string API_CONTROLLER_BARS = "TimeSeries";
        public const string API_CONTROLLER_STAT = "Stats";
        /// <summary>
        /// Each route is its controller name, a slash and the action, such as TimeSeries plus
        /// GetBars.
        /// </summary>
        public const string API_GET_BARS = "TimeSeries/GetBars";
        public const string API_VALIDATE_LAST_EDIT = "TimeSeries/ValidateLastEdit";
        public const string API_PUMP_STAT = "Stats/Pump";
        public const string METHOD_POST = "POST";
        public const string METHOD_GET = "GET";

    }

    #endregion
}
