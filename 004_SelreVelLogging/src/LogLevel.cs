namespace SelreVel.Logging
{
    /// <summary>
    /// Order matters: loggers compare levels numerically, so All is the lowest and None disables
    /// everything.
    /// </summary>
    public enum LogLevel
    {
        All, Debug, Info, Warn, Error, Fatal, None,
        // The upper-case names that the core (007) asks for, on the same values.
        ALL = All, DEBUG = Debug, INFO = Info, WARN = Warn, ERROR = Error
    }
}
