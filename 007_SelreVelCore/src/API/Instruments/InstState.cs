namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// Lookup and watch state of an instrument. The core sets the first eight; the other names are
    /// the ones the chart, quote and adapter parts read: those with a core meaning share its value,
    /// the rest the core never sets.
    /// </summary>
    public enum InstState
    {
        NOT_SET,
        PENDING,
        FOUND,
        NOT_FOUND,
        WATCHING,
        REAL_TIME_WATCH,
        PRIVATE_WATCH,
        STALE_DATA,

        UNKNOWN = NOT_SET,
        UNINITIALIZED = NOT_SET,
        InitialState = NOT_SET,
        Pending = PENDING,
        LOADING = PENDING,
        NotFound = NOT_FOUND,
        INVALID = NOT_FOUND,
        VALID = WATCHING,
        OK = WATCHING,
        Ready = WATCHING,
        OLD = STALE_DATA,
        NEW = 100,
        UPDATED,
        OVER,
        ON,
        Error,
        Closed,
        None
    }
}
