/*
 * Sink that receives one entry: its level, an optional message and an optional exception.
 */
using System;

namespace SelreVel.Logging.AspenLog
{
    public interface ILogger
    {
        void Log(LogLevel level, object message, Exception exception);
    }
}
