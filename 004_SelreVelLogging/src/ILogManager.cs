/*
 * Source of named logs, plus control of the default and per-name levels.
 */
using System;

namespace SelreVel.Logging
{
    public interface ILogManager
    {
        ILog GetLog(string name);
        ILog GetLog(Type type);

        void SetDefaultLogLevel(LogLevel level);
        void SetLogLevel(string name, LogLevel level);
    }
}
