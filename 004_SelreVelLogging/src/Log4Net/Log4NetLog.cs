/*
 * Adapts a log4net logger to ILog and can echo each entry as text through an event. Each method
 * first forwards to log4net, which applies its own level rules and appenders, then reads the
 * matching enabled flag. Only when that flag is true and there is a subscriber does it raise
 * AddConsoleMessageEvent with the entry's text. The manager subscribes on creation and relays the
 * event to its own static event. Message-only calls echo the message, exception-only calls echo
 * the exception's full ToString, and combined calls join both.
 */
using System;

namespace SelreVel.Logging.Log4Net
{
    internal class Log4NetLog : ILog
    {
        log4net.ILog log;

        internal Log4NetLog(log4net.ILog log)
        {
            // A null logger is rejected up front, so every member can use the field without
            // checks.
            if (log == null)
            {
                throw new ArgumentNullException();
            }
            this.log = log;
        }

		/// <summary>
		/// Raised synchronously on the logging thread after the log4net call; a subscriber that
		/// throws makes the logging call throw.
		/// </summary>
		internal event EventHandler<AddConsoleMessageEventArgs> AddConsoleMessageEvent;

        #region ILog Members

        public string Name
        {
            // Reports the log4net logger's name, which is the name or type full name the manager
            // asked log4net for.
            get { return log.Logger.Name; }
        }

        public bool IsDebugEnabled
        {
			// log4net decides this from the logger's effective level, which is inherited from its
			// nearest ancestor or the root when not set directly.
			get { return log.IsDebugEnabled; }
        }

        public bool IsInfoEnabled
        {
			get { return log.IsInfoEnabled; }
        }

        public bool IsWarnEnabled
        {
			get { return log.IsWarnEnabled; }
        }

        public bool IsErrorEnabled
        {
			get { return log.IsErrorEnabled; }
        }

        public bool IsFatalEnabled
        {
			get { return log.IsFatalEnabled; }
        }

        public void Debug(object message)
        {
            log.Debug(message);

			// The echo is sent only when the level is enabled, so the console shows the same
			// entries as the file. A null message is echoed as an empty string.
			if (log.IsDebugEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message)));
			}
        }

        public void Debug(Exception exception)
        {
			// exception.Message becomes the log4net message and the exception is attached; a null
			// exception throws here before anything is logged or echoed.
			log.Debug(exception.Message, exception);

			if (log.IsDebugEnabled && AddConsoleMessageEvent != null)
			{
				// The echo uses ToString, so it carries type, message and stack trace rather than
				// just Message.
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(exception.ToString()));
			}
        }

		public void Debug(object message, Exception exception)
		{
			log.Debug(message, exception);

			if (log.IsDebugEnabled && AddConsoleMessageEvent != null)
			{
				// Joins the two strings directly with no separator; a null one is treated as
				// empty.
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message) + Convert.ToString(exception)));
			}
		}

        public void Info(object message)
        {
			// Same pattern as Debug, with the Info level and IsInfoEnabled guarding the echo.
			log.Info(message);

			if (log.IsInfoEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message)));
			}
        }

		public void Info(Exception exception)
        {
			log.Info(exception.Message, exception);

			if (log.IsInfoEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(exception.ToString()));
			}
        }

		public void Info(object message, Exception exception)
		{
			log.Info(message, exception);

			if (log.IsInfoEnabled && AddConsoleMessageEvent != null)
			{
				// Example: message "save failed" with an IOException echoes "save
				// failedSystem.IO.IOException: ..." as one string.
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message) + Convert.ToString(exception)));
			}
		}

        public void Warn(object message)
        {
			log.Warn(message);

			if (log.IsWarnEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message)));
			}
        }

		public void Warn(Exception exception)
        {
			log.Warn(exception.Message, exception);

			if (log.IsWarnEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(exception.ToString()));
			}
        }

		public void Warn(object message, Exception exception)
		{
			log.Warn(message, exception);

			if (log.IsWarnEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message) + Convert.ToString(exception)));
			}
		}

        public void Error(object message)
        {
            // Error follows the same forward-then-echo order; the log4net write happens even when
            // no one listens.
            log.Error(message);

			if (log.IsErrorEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message)));
			}
        }

		public void Error(Exception exception)
        {
			log.Error(exception.Message, exception);

			if (log.IsErrorEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(exception.ToString()));
			}
        }

		public void Error(object message, Exception exception)
		{
			log.Error(message, exception);

			if (log.IsErrorEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message) + Convert.ToString(exception)));
			}
		}

        public void Fatal(object message)
        {
			log.Fatal(message);

			if (log.IsFatalEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message)));
			}
        }

        public void Fatal(Exception exception)
        {
			log.Fatal(exception.Message, exception);

			if (log.IsFatalEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(exception.ToString()));
			}
        }

		public void Fatal(object message, Exception exception)
		{
			log.Fatal(message, exception);

			if (log.IsFatalEnabled && AddConsoleMessageEvent != null)
			{
				AddConsoleMessageEvent(this, new AddConsoleMessageEventArgs(Convert.ToString(message) + Convert.ToString(exception)));
			}
		}

        #endregion
    }
}
