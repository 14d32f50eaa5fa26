namespace SelreVel.Logging
{
    /// <summary>
    /// Order matters: loggers compare levels numerically, so All is the lowest and None disables
    /// everything.
    /// </summary>
    public enum LogLevel { All, Debug, Info, Warn, Error, Fatal, None }
}
