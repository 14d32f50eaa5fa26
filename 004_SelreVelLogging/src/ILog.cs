/*
 * Logging contract used by callers: a name, one enabled check per level, and for each level
 * overloads taking a message, an exception, or both. Callers can test the check first to skip
 * building costly messages.
 */
using System;

namespace SelreVel.Logging
{
	public interface ILog
	{
		string Name { get; }
		bool IsDebugEnabled { get; }
		bool IsInfoEnabled { get; }
		bool IsWarnEnabled { get; }
		bool IsErrorEnabled { get; }
		bool IsFatalEnabled { get; }

		void Debug(object message);
		void Debug(Exception exception);
		void Debug(object message, Exception exception);

		void Info(object message);
		void Info(Exception exception);
		void Info(object message, Exception exception);

		void Warn(object message);
		void Warn(Exception exception);
		void Warn(object message, Exception exception);

		void Error(object message);
		void Error(Exception exception);
		void Error(object message, Exception exception);

		void Fatal(object message);
		void Fatal(Exception exception);
		void Fatal(object message, Exception exception);
	}
}
