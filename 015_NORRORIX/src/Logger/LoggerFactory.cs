/*
 * Builds and caches the process-wide log handler from application settings. GetLogHandler returns
 * the cached handler or, on first use, reads settings through ReadAppLogConfig and passes them to
 * LoadLogParams. LoadLogParams attaches console, UDP, file and stream loggers according to the
 * mode string, then applies level, component, timer, timestamp and buffer settings. When a
 * LogModules setting lists several modules, each gets its own LogHandler and they are combined in
 * a MultiLogHandler. Static fields hold the handler, the shared loggers and the last applied
 * parameters, so a setting is reapplied only when it changes.
 */
using System;
using System.IO;

namespace NORRORIX.Logger
{
    /// <summary> This factory object is used to create appropriate logger and log handler objects globally </summary>
    public class LoggerFactory
    {
        /// <summary>
        /// Console and UDP loggers are created once and reused by every later load and every module
        /// handler, while the file logger field is replaced on each load.
        /// </summary>
        private static ConsoleLogger _consoleLogger = null;
        private static FileLogger _fileLogger = null;
        private static UDPLogger _udpLogger = null;
        private static LogHandler _logHandler = null;
        /// <summary>
        /// Cache of the last applied settings, starting from LogParams defaults; LoadLogParams
        /// compares incoming values against it to skip unchanged settings.
        /// </summary>
        private static LogParams _logParams = new LogParams();

        /// <summary> create a new console logger object </summary>
        public static ILogger CreateConsoleLogger()
        {
            return new ConsoleLogger();
        }

        /// <summary> create a new logfile object with specific file name and optional suffix format</summary>
        public static ILogger CreateFileLogger(string fileName, bool append = false, string suffixFormat = "")
        {
            return new FileLogger(fileName, append, suffixFormat);
        }

        /// <summary> Retrieve logging parameters in appsetting section </summary>
        public static LogParams Param
        {
            get { return _logParams; }
        }

        ~LoggerFactory()
        {
            _logHandler.RemoveTimer();
            _logHandler.Flush(0);
        }

        /// <summary> read default log configurations </summary>
        public static LogParams ReadAppLogConfig(string moduleName = null)
        {
            // With module name Api, keys are read as Api.LogMode, Api.LogLevel and so on; a blank
            // name reads the plain keys.
            string prefix = string.IsNullOrWhiteSpace(moduleName) ? string.Empty : moduleName + ".";

            LogParams theParam = new LogParams();
            theParam._mode = AppConfigReader.GetAppSetting(prefix + "LogMode");
            theParam._monitorLevel = AppConfigReader.GetAppSetting(prefix + "LogLevel");
            theParam._monitorComponent = AppConfigReader.GetAppSetting(prefix + "LogComponent");
            theParam._timestampFormat = AppConfigReader.GetAppSetting(prefix + "LogTimestampFormat");
            // -1 marks an interval that is missing or not an integer; the numeric settings below
            // use the same default.
            theParam._logInterval = -1;
            try
            {
                theParam._logInterval = int.Parse(AppConfigReader.GetAppSetting(prefix + "LogIntervalInSecond"));
            }
            catch (Exception)
            {
            }

            theParam._logLimit = -1;
            try
            {
                theParam._logLimit = int.Parse(AppConfigReader.GetAppSetting(prefix + "LogFlushInByte"));
            }
            catch (Exception)
            {
            }

            theParam._udpMAddr = AppConfigReader.GetAppSetting(prefix + "LogMulticastAddr");
            try
            {
                theParam._folder = Path.GetFullPath(AppConfigReader.GetAppSetting(prefix + "LogFolder"));
            }
            catch (Exception)
            {
                // A missing or invalid folder falls back to the current directory.
                theParam._folder = Directory.GetCurrentDirectory();
            }
            
            theParam._fileName = AppConfigReader.GetAppSetting(prefix + "LogFileName");

            if (string.IsNullOrWhiteSpace(theParam._fileName))
            {
                theParam._fileName = "AppLog.txt";
            }

            theParam._fileSuffixFormat = AppConfigReader.GetAppSetting(prefix + "LogFileSuffixFormat");
            theParam._logExpire = -1;
            try
            {
                theParam._logExpire = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "LogExpireInDay"));
            }
            catch (Exception)
            {
            }
            theParam._udpPort = -1;
            try
            {
                theParam._udpPort = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "LogPort"));
            }
            catch (Exception)
            {
            }

            return theParam;
        }

        /// <summary> load logging parameters </summary>
        public static void LoadLogParams(LogParams logParams, LogHandler logHdl = null)
        {
            if (logParams == null) return;

            // Without an explicit handler the global one is used, created on the first call, so a
            // single-module setup always loads into _logHandler.
            if (logHdl == null)
            {
                var myHdl = (_logHandler != null ? _logHandler : new LogHandler());
                _logHandler = myHdl;
                logHdl = myHdl;
            }

            // Loggers are cleared before being re-added, so loading again does not duplicate
            // outputs; a null mode leaves the handler with none.
            logHdl.ClearLogger();
            if (logParams._mode == null) return;
            _logParams._mode = logParams._mode;
            
            // Modes are matched as case-sensitive substrings, so a mode such as Console,File
            // enables both outputs.
            if (logParams._mode.Contains("Console"))
            {
                if (_consoleLogger == null) _consoleLogger = new ConsoleLogger();
                logHdl.AddLogger(_consoleLogger);
            }
            if (logParams._mode.Contains("UDP"))
            {
                _logParams._udpPort = logParams._udpPort;
                _logParams._udpMAddr = logParams._udpMAddr;
                // Once created, the UDP logger keeps its first port and address even if a later
                // load supplies different ones, though the cache records the new values.
                if (_udpLogger == null)
                    _udpLogger = new UDPLogger(logParams._udpPort, logParams._udpMAddr);
                logHdl.AddLogger(_udpLogger);
            }

            if (logParams._mode.Contains("File"))
            {
                _logParams._fileName = logParams._fileName;
                // The folder is made absolute against the current directory, which GetLogHandler
                // sets to the application base directory.
                _logParams._folder = Path.GetFullPath(logParams._folder);
                _logParams._fileSuffixFormat = logParams._fileSuffixFormat;
                try
                {
                    Directory.CreateDirectory(_logParams._folder);
                }
                catch (Exception)
                {
                }

                if (_logParams._fileName == "") _logParams._fileName = "AppLog.txt";

                // Each load opens a new FileLogger in append mode on the folder and file name
                // joined with a backslash; the suffix format decides the date stamp inserted
                // before the extension.
                _fileLogger = new FileLogger(_logParams._folder + "\\" + _logParams._fileName, true,
                                             _logParams._fileSuffixFormat);
                if (_fileLogger != null)
                {
                    _logParams._logExpire = logParams._logExpire;
                    _fileLogger.FileExpireInDay = _logParams._logExpire;
                    // Expired rotated files are pruned as soon as the settings load, not only at
                    // the next daily rotation.
                    _fileLogger.DeleteFileExpireInDay();
                    logHdl.AddLogger(_fileLogger);
                }
            }

            if (logParams._mode.Contains("Stream"))
            {
                // A new StreamLogger is created on every load, unlike the shared console and UDP
                // loggers.
                var streamLogger = new StreamLogger();

                logHdl.AddLogger(streamLogger);
            }

            // Settings are applied after the loggers only when they differ from the static cache.
            // That cache is shared across modules, so a second module with identical values skips
            // the remaining calls on its own handler; levels are always set on a separate handler.
            if (_logParams._monitorLevel != logParams._monitorLevel || logHdl != _logHandler)
            {
                _logParams._monitorLevel = logParams._monitorLevel;
                logHdl.SetMonitoredLevels(_logParams._monitorLevel, ":");
            }
            if (_logParams._monitorComponent != logParams._monitorComponent)
            {
                _logParams._monitorComponent = logParams._monitorComponent;
                logHdl.SetMonitoredComponents(_logParams._monitorComponent, ":");
            }
            // A changed interval is passed to SetTimer even when non-positive, such as the -1
            // default for a missing setting.
            if (_logParams._logInterval != logParams._logInterval)
            {
                _logParams._logInterval = logParams._logInterval;
                logHdl.SetTimer(logParams._logInterval);
            }
            // An empty timestamp format, or a non-positive buffer limit below, is never applied
            // and the previous value stays in effect.
            if (_logParams._timestampFormat != logParams._timestampFormat && logParams._timestampFormat != "")
            {
                _logParams._timestampFormat = logParams._timestampFormat;
                logHdl.SetPrefixDateTimeFormat(_logParams._timestampFormat);
            }
            if (_logParams._logLimit != logParams._logLimit && logParams._logLimit > 0)
            {
                _logParams._logLimit = logParams._logLimit;
                logHdl.SetBufferLimit(logParams._logLimit);
            }
        }

        /// <summary>
        ///     Retrieve a global object handling a log  (by default there's only one)
        ///     besides the default one, a developer can modify this factory to return
        ///     more objects where they want
        /// </summary>
        public static LogHandler GetLogHandler(string moduleName = null)
        {
            string modules = null;
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // LogModules is consulted only when no module name is given; with a name, that
            // module's prefixed keys load into the single global handler.
            if (moduleName == null)
                modules = AppConfigReader.GetAppSetting("LogModules");

            // Once a handler exists it is returned regardless of moduleName, so the first call
            // decides the configuration.
            if (_logHandler != null)
                return _logHandler;

            if (string.IsNullOrWhiteSpace(modules))
            {
                LoadLogParams(ReadAppLogConfig(moduleName), null);
            }
            else
            {
                MultiLogHandler handlers = new MultiLogHandler();

                // Names are split on commas and trimmed; blank entries and names HasModule already
                // reports are skipped.
                foreach (string modname in modules.Split(','))
                {
                    if (!string.IsNullOrWhiteSpace(modname))
                    {
                        string m = modname.Trim();
                        if (!handlers.HasModule(m))
                        {
                            LogHandler hdl = new LogHandler();
                            // Passing the handler keeps LoadLogParams from storing it in
                            // _logHandler, but the static parameter cache and the shared console
                            // and UDP loggers are still common to all modules.
                            LoadLogParams(ReadAppLogConfig(m), hdl);

                            handlers.AddModule(m, hdl);
                        }
                    }
                }

                // With a single configured module, its own handler is used directly instead of the
                // wrapper.
                _logHandler = (handlers.Count > 1) ? handlers : handlers[0];
            }

            return _logHandler;
        }

        /// <summary> Flash and close all logfile </summary>
        public static void CleanUp()
        {
            // Before any handler has been created this does nothing.
            if (_logHandler != null)
            {
                _logHandler.RemoveTimer();
                _logHandler.Flush(0);
            }
        }
    }
}
