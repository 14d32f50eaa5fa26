/*
 * Static entry point that routes every call to one ILogManager chosen in the static constructor,
 * here the isolated-storage backend with a default of Warn. Type-based lookups go through the
 * type's full name, so GetLog(typeof(X)) and GetLog("Namespace.X") return the same log.
 */
using System;
using SelreVel.Logging.AspenLog;

namespace SelreVel.Logging
{
    public sealed class LogManager
    {
        static LogManager()
        {
			defaultLogLevel = LogLevel.Warn;
			logManager = new AspenLogManager();
        }

        public static ILog GetLog(string name)
        {
            return logManager.GetLog(name);
        }

        public static ILog GetLog(Type type)
        {
            return GetLog(type.FullName);
        }

        /// <summary>
        /// Alias for GetLog(string name), kept for compatibility with NLog and Log4net
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ILog GetLogger(string name)
        {
            return GetLog(name);
        }

        /// <summary>
        /// Alias for GetLog(Type type), kept for compatibility with NLog and Log4net
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ILog GetLogger(Type type)
        {
            return GetLog(type.FullName);
        }

        public static LogLevel DefaultLogLevel
        {
            get { return defaultLogLevel; }
			set
			{
				// Only a real change is forwarded, and the Aspen backend applies a new default
				// only to logs it creates afterwards.
				if (defaultLogLevel != value)
				{
					defaultLogLevel = value;
					logManager.SetDefaultLogLevel(value);
				}
			}
        }

        public static void SetLogLevel(string name, LogLevel level)
        {
            logManager.SetLogLevel(name, level);
        }

        public static void SetLogLevel(object obj, LogLevel level)
        {
            // Uses the runtime type, so an instance of a derived class targets the derived class's
            // log, not the base class's.
            logManager.SetLogLevel(obj.GetType().FullName, level);
        }

        public static void RestoreLogLevel(string name)
        {
            // Resets to the default stored here, which is the value last assigned through
            // DefaultLogLevel.
            SetLogLevel(name, defaultLogLevel);
        }

        public static void RestoreLogLevel(object myClass)
        {
            SetLogLevel(myClass, defaultLogLevel);
        }

        static void SetupLogging()
        {
        }

		static LogLevel defaultLogLevel;
		static ILogManager logManager;
    }
}
