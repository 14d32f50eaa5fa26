/*
 * Implements ILogManager over log4net. Construction configures log4net for the whole process: a
 * console appender from BasicConfigurator, a root level of Warn and a size-rolling file named
 * after the process. GetLog wraps the log4net logger in a new Log4NetLog and, when console echo is
 * on, wires the wrapper's event to this class's static AddConsoleMessageEvent, so one subscription
 * here receives echoes from every log. Levels are set directly on log4net loggers.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace SelreVel.Logging.Log4Net
{
	public class Log4NetManager : ILogManager
	{
		public static event EventHandler<AddConsoleMessageEventArgs> AddConsoleMessageEvent;

		static bool _addConsoleMsg = true;

		public Log4NetManager()
		{
			this.SetDefaultLogging();
		}

		#region ILogManager Members

		public ILog GetLog(string name)
		{
			Log4NetLog newLog =  new Log4NetLog(log4net.LogManager.GetLogger(name));

			if (_addConsoleMsg)
			{
				newLog.AddConsoleMessageEvent += new EventHandler<AddConsoleMessageEventArgs>(tmpLog_AddConsoleMessageEvent);
			}

			return newLog;
		}


		public ILog GetLog(Type type)
		{
			Log4NetLog newLog = new Log4NetLog(log4net.LogManager.GetLogger(type));

			if (_addConsoleMsg)
			{
				newLog.AddConsoleMessageEvent += new EventHandler<AddConsoleMessageEventArgs>(tmpLog_AddConsoleMessageEvent);
			}

			return newLog;
		}

		/// <summary>
		/// Setting the root level changes every logger that has no level of its own, including ones
		/// already handed out.
		/// </summary>
		public void SetDefaultLogLevel(LogLevel level)
		{
			((Logger)((Hierarchy)log4net.LogManager.GetRepository()).Root).Level = GetLog4NetLevel(level);
		}

		public void SetLogLevel(string name, LogLevel level)
		{
			((Logger)((Hierarchy)log4net.LogManager.GetRepository()).GetLogger(name)).Level = GetLog4NetLevel(level);
		}

		#endregion

		/// <summary>
		/// All maps to All; None and any other value fall through to Off.
		/// </summary>
		static Level GetLog4NetLevel(LogLevel level)
		{
			switch (level)
			{
				case LogLevel.All:
					return Level.All;
				case LogLevel.Debug:
					return Level.Debug;
				case LogLevel.Info:
					return Level.Info;
				case LogLevel.Warn:
					return Level.Warn;
				case LogLevel.Error:
					return Level.Error;
				case LogLevel.Fatal:
					return Level.Fatal;
			}

			return Level.Off;
		}

		private void SetDefaultLogging()
		{
			BasicConfigurator.Configure();
			Logger root = (Logger)((Hierarchy)log4net.LogManager.GetRepository()).Root;

			root.Level = Level.Warn;

			RollingFileAppender roller = new RollingFileAppender();
			roller.RollingStyle = RollingFileAppender.RollingMode.Size;
			// For a main module "App.exe" this gives "App", so the log file is "App.log".
			string processName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcess().MainModule.ModuleName);
			roller.File = processName + ".log";
			roller.AppendToFile = true;
			roller.ImmediateFlush = true;
			// In size mode the file rolls at 10*1024*1024 = 10,485,760 bytes, and at most 3 older
			// copies are kept.
			roller.MaxFileSize = 10*1024*1024;
			roller.MaxSizeRollBackups = 3;

			roller.Layout = new PatternLayout("%d %5p [%t] %m%n");
			roller.ActivateOptions();
			root.AddAppender(roller);
		}

		void tmpLog_AddConsoleMessageEvent(object sender, AddConsoleMessageEventArgs e)
		{
			if (AddConsoleMessageEvent != null)
			{
				// Passes on the original sender, so handlers see which Log4NetLog produced the
				// text.
				AddConsoleMessageEvent(sender, e);
			}
		}
	}
}
