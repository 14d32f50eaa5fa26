/*
 * Log returned by DefaultLogManager that does nothing: it reports no name, says every level is off
 * and ignores every call, so code can log unconditionally without a configured backend.
 */
namespace SelreVel.Logging
{
	internal class Log : ILog
	{
		internal Log()
		{
		}

		#region ILog Members

		public string Name
		{
			// Returns null rather than a name, so callers that print or compare Name must handle
			// null.
			get { return null; }
		}

		public bool IsDebugEnabled
		{
			get { return false; }
		}

		public bool IsInfoEnabled
		{
			get { return false; }
		}

		public bool IsWarnEnabled
		{
			get { return false; }
		}

		public bool IsErrorEnabled
		{
			get { return false; }
		}

		public bool IsFatalEnabled
		{
			get { return false; }
		}

		/// <summary>
		/// Every logging method is empty, and arguments, including null ones, are never inspected.
		/// </summary>
		public void Debug(object message)
		{
		}

		public void Debug(System.Exception exception)
		{
		}

		public void Debug(object message, System.Exception exception)
		{
		}

		public void Info(object message)
		{
		}

		public void Info(System.Exception exception)
		{
		}

		public void Info(object message, System.Exception exception)
		{
		}

		public void Warn(object message)
		{
		}

		public void Warn(System.Exception exception)
		{
		}

		public void Warn(object message, System.Exception exception)
		{
		}

		public void Error(object message)
		{
		}

		public void Error(System.Exception exception)
		{
		}

		public void Error(object message, System.Exception exception)
		{
		}

		public void Fatal(object message)
		{
		}

		public void Fatal(System.Exception exception)
		{
		}

		public void Fatal(object message, System.Exception exception)
		{
		}

		#endregion
	}
}
