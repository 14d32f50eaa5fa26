/*
 * Filters calls by level and passes the ones that qualify to an ILogger. Each level method makes
 * one call to the private Log, with the level fixed and the missing argument null. The threshold
 * comes from the constructor and can be changed later through the internal LogLevel property,
 * which the owning manager uses.
 */
using System;

namespace SelreVel.Logging.AspenLog
{
	internal class LogImp : ILog
	{
		string name;
		ILogger logger;
		/// <summary>
		/// The initializer is always overwritten by the constructor.
		/// </summary>
		LogLevel logLevel = LogLevel.Warn;

		internal LogImp(string name, ILogger logger, LogLevel logLevel)
		{
			this.name = name;
			this.logger = logger;
			this.logLevel = logLevel;
		}

		#region Members

		internal LogLevel LogLevel
		{
			get { return logLevel; }
			set { logLevel = value; }
		}

		#endregion

		#region ILog Members

		public string Name
		{
			get { return name; }
		}

		public bool IsDebugEnabled
		{
			// Same test as Log, where the enum order All < Debug < Info < Warn < Error < Fatal <
			// None decides; with threshold None every check is false.
			get { return logLevel <= LogLevel.Debug; }
		}

		public bool IsInfoEnabled
		{
			get { return logLevel <= LogLevel.Info; }
		}

		public bool IsWarnEnabled
		{
			get { return logLevel <= LogLevel.Warn; }
		}

		public bool IsErrorEnabled
		{
			get { return logLevel <= LogLevel.Error; }
		}

		public bool IsFatalEnabled
		{
			get { return logLevel <= LogLevel.Fatal; }
		}

		public void Debug(object message)
		{
			Log(LogLevel.Debug, message, null);
		}

		public void Debug(Exception exception)
		{
			Log(LogLevel.Debug, null, exception);
		}

		public void Debug(object message, Exception exception)
		{
			Log(LogLevel.Debug, message, exception);
		}

		public void Info(object message)
		{
			Log(LogLevel.Info, message, null);
		}

		public void Info(Exception exception)
		{
			Log(LogLevel.Info, null, exception);
		}

		public void Info(object message, Exception exception)
		{
			Log(LogLevel.Info, message, exception);
		}

		public void Warn(object message)
		{
			Log(LogLevel.Warn, message, null);
		}

		public void Warn(Exception exception)
		{
			Log(LogLevel.Warn, null, exception);
		}

		public void Warn(object message, Exception exception)
		{
			Log(LogLevel.Warn, message, exception);
		}

		public void Error(object message)
		{
			Log(LogLevel.Error, message, null);
		}

		public void Error(Exception exception)
		{
			Log(LogLevel.Error, null, exception);
		}

		public void Error(object message, Exception exception)
		{
			Log(LogLevel.Error, message, exception);
		}

		public void Fatal(object message)
		{
			Log(LogLevel.Fatal, message, null);
		}

		public void Fatal(Exception exception)
		{
			Log(LogLevel.Fatal, null, exception);
		}

		public void Fatal(object message, Exception exception)
		{
			Log(LogLevel.Fatal, message, exception);
		}

		#endregion

		void Log(LogLevel level, object message, Exception exception)
		{
			// Example: threshold Warn lets Error through (4 ≥ 3) and drops Info (2 < 3); All
			// passes everything and None blocks everything.
			if (level >= logLevel)
			{
				logger.Log(level, message, exception);
			}
		}
	}
}
