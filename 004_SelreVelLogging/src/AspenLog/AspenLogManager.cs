/*
 * Hands out one log per name from a cache guarded by a lock, so concurrent first requests for a
 * name share one instance. A new log takes the current default level, and changing the default
 * later leaves existing logs alone. All logs write through one shared isolated-storage writer.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Logging.AspenLog
{
	internal class AspenLogManager : ILogManager
	{
		LogLevel logLevel = LogLevel.Warn;
		Dictionary<string, LogImp> logCache = new Dictionary<string, LogImp>();
		IsolatedStorageLogger logger = new IsolatedStorageLogger();

		internal AspenLogManager()
		{
		}

		#region ILogManager Members

		public ILog GetLog(string name)
		{
			return FindLog(name);
		}

		public ILog GetLog(Type type)
		{
			return FindLog(type.FullName);
		}

		public void SetDefaultLogLevel(LogLevel level)
		{
			logLevel = level;
		}

		public void SetLogLevel(string name, LogLevel level)
		{
			// Goes through FindLog, so setting a level for a name not yet requested creates that
			// log with that level.
			LogImp log = FindLog(name);
			
			if (log != null)
			{
				log.LogLevel = level;
			}
		}

		#endregion

		LogImp FindLog(string name)
		{
			LogImp tempLog;

			lock (logCache)
			{
				if (!logCache.TryGetValue(name, out tempLog))
				{
					tempLog = new LogImp(name, logger, logLevel);
					logCache.Add(name, tempLog);
				}
			}
			return tempLog;
		}
	}
}
