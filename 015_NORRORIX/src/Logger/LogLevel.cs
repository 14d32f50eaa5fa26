/*
 * Level tags; NONE means untagged, and WriteLog then skips the level checks.
 */
namespace NORRORIX.Logger
{
    public enum LogLevel
    {
        INFO,
        WARNING,
        ERROR,
        DEBUG,
        NONE
    };
}
