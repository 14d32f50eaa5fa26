/*
 * Creates and configures the global statistics handler and builds the event objects sent to it.
 * GetLogStatHandler reads Stat-prefixed settings through ReadAppLogConfig on first use, and
 * LoadStatParams attaches console, UDP and file loggers to a LogStatHandler and sets its event
 * filter, timer and message limit. The Create*Event helpers stamp each event with the current
 * time, its type as a short and the process ID; WriteStat lazily creates the handler and forwards
 * events when statistics are enabled. StartResourceMonitor schedules periodic CPU and memory
 * snapshots through AddResourceEvent, and CleanUp stops timers, flushes and resets the cached
 * process ID and counters.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.IO;
using NORRORIX.Logger;

namespace NORRORIX.Monitor
{
    /// <summary> Event factory object for application monitor </summary>
    public class StatFactory
    {
        /// <summary>
        /// Static state shared by every caller: the handler, the last applied parameters, the
        /// cached process ID (-1 until read) and the lazily created performance counters.
        /// </summary>
        static LogStatHandler _statHandler = null; //global logstat object
        static StatParams _statParams = new StatParams();
        static int _curPid = -1;
        static PerformanceCounter _theCPUCounter = null;
        static PerformanceCounter _theMemCounter = null;
        /// <summary>
        /// Timer driving AddResourceEvent; CleanUp disposes and clears it.
        /// </summary>
        static Timer _resourceMonitor = null;

        /// <summary> Retrieve statistics parameters in appsetting section </summary>
        public static StatParams Param
        {
            get { return _statParams; }
        }

        /// <summary> Validate whether statistic feature is enabled or not </summary>
        public static bool IsEnabled()
        {
           // The handler is read directly without being created, so this is reached after
           // GetLogStatHandler or WriteStat has built it.
           return _statHandler.IsEnabled();
        }

        /// <summary> Generate and collect a resource event for enquiry later </summary>
        public static void AddResourceEvent(object obj)
        {
            // Used as the timer callback, so obj is the service name given to StartResourceMonitor
            // and becomes the event's instance.
            if (obj == null) return;
            if (IsEnabled())
                WriteStat(CreateResourceEvent(EventType.APP_INFO, (string)obj));
        }

        /// <summary> Set a time interval to produce performance statistic periodically </summary>
        public static void StartResourceMonitor(string service)
        {
            // Only a positive interval starts the timer, which fires immediately and then every
            // interval seconds, e.g. 30 gives a period of 30000 ms.
            if (_statParams._statInterval > 0)
                _resourceMonitor = new Timer(new TimerCallback(AddResourceEvent),
                    service, 0, _statParams._statInterval*1000);
        }

        /// <summary> Send a stat event to stat handler </summary>
        public static void WriteStat(BaseEvent eventMsg)
        {
            if (_statHandler == null) GetLogStatHandler(); // very first time to ensure a log stat is created
            // The event's stored short type is cast back to EventType for the handler call.
            if (IsEnabled()) _statHandler.WriteStat((EventType)eventMsg.type, eventMsg);
        }

        /// <summary> Find event type's name </summary>
        public static string GetEventType(EventType type)
        {
            // Types without a case return an empty string.
            var str = "";
            switch (type)
            {
                case EventType.SESS_LOGIN:
                    str = "LOGIN";
                    break;
                case EventType.SESS_LOGOUT:
                    str = "LOGOUT";
                    break;
                case EventType.APP_START:
                    str = "APPSTART";
                    break;
                case EventType.APP_INFO:
                    str = "APPINFO";
                    break;
                case EventType.APP_STOP:
                    str = "APPSTOP";
                    break;
                case EventType.APP_USAGE:
                    str = "APPUSAGE";
                    break;
                case EventType.SERVER_INFO:
                    str = "SERVER_INFO";
                    break;
                case EventType.CLIENT_PERM_INFO:
                    str = "CLIENT_PERM_INFO";
                    break;
                case EventType.CONNECTION_UP:
                    str = "CONNECTION_UP";
                    break;
                case EventType.CONNECTION_DOWN:
                    str = "CONNECTION_DOWN";
                    break;
                case EventType.MSG_FROM_SERVER:
                    str = "SERVER_IN";
                    break;
                case EventType.MSG_TO_SERVER:
                    str = "SERVER_OUT";
                    break;
                case EventType.MSG_FROM_CLIENT:
                    str = "CLIENT_IN";
                    break;
                case EventType.MSG_TO_CLIENT:
                    str = "CLIENT_OUT";
                    break;
            }
            return str;
        }

        /// <summary> Find current process ID </summary>
        public static uint GetCurrentPid()
        {
            // The ID is read once and cached; a non-positive ID returns 0 without caching, so the
            // next call reads it again.
            if (_curPid < 0)
            {
                var thePrc = Process.GetCurrentProcess();
                if (thePrc.Id <= 0) return 0; // can't determine process ID
                _curPid = thePrc.Id;
            }
            return (uint)_curPid;
        }

        /// <summary> Helper to create new session event </summary>
        public static BaseEvent CreateSessionEvent(EventType type, string sessionId, string user, string appName,
                                                   string instance, string platform, string device, string connection)
        {
            // Every Create*Event helper stamps DateTime.Now and the process ID and stores the type
            // as a short, which WriteStat casts back.
            var newEvent = new SessionEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                instance = instance,
                appName = appName,
                sessionId = sessionId,
                user = user,
                platform = platform,
                device = device,
                connection = connection,
                processId = GetCurrentPid(),
            };

            return newEvent;
        }

        /// <summary> Helper to create new message event </summary>
        public static BaseEvent CreateDataEvent(EventType type, string msgType, string user, 
                                                string instance, string symbol, int size)
        {
            var newEvent = new DataEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                msgType = msgType,
                instance = instance,
                user = user,
                size = size,
                symbol = symbol,
                processId = GetCurrentPid(),
            };

            return newEvent;
        }

        /// <summary> Helper to create new custom event </summary>
        public static BaseEvent CreateCustomUsageEvent(EventType type, string jsonStat, string tableName = "AppUsage")
        {
            // Custom events carry an empty instance and a caller-supplied JSON string, with the
            // target table defaulting to AppUsage.
            var newEvent = new CustomUsageEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                instance = "",
                jsonStr = jsonStat,
                tableName = tableName,
                processId = GetCurrentPid(),
            };

            return newEvent;
        }

        public static BaseEvent CreateProcessEvent(EventType type, string instance, string ipstr, ushort port)
        {
            var newEvent = new ProcessEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                instance = instance,
                port = port,
                ip = ipstr,
                processId = GetCurrentPid(),
            };
            return newEvent;
        }

        /// <summary> Helper to create new resource monitor event </summary>
        public static BaseEvent CreateResourceEvent(EventType type, string instance)
        {
            var newEvent = new ResourceEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                instance = instance,
                processId = GetCurrentPid(),
            };
            // Counters are created on first use for the current process name and reused until
            // CleanUp clears them.
            if (_theCPUCounter == null || _theMemCounter == null)
            {
                _theCPUCounter = new PerformanceCounter("Process", "% Processor Time",
                                                        Process.GetCurrentProcess().ProcessName);
                _theMemCounter = new PerformanceCounter("Process", "Working Set",
                                                        Process.GetCurrentProcess().ProcessName);
            }
            // Working Set is read in bytes; the processor counter is a rate, so its first
            // NextValue after creation reads 0 and later readings cover the time since the
            // previous call.
            newEvent.memUsed = _theMemCounter.NextValue();
            newEvent.percentCpu = _theCPUCounter.NextValue();

            return newEvent;
        }

        /// <summary> Helper to create new connection event </summary>
        public static BaseEvent CreateConnectionEvent(EventType type, string user, 
            string instance, string serverName, string ipstr, ushort port)
        {
            var newEvent = new ConnectionEvent()
            {
                timestamp = DateTime.Now,
                type = (short)type,
                instance = instance,
                user = user,
                servName = serverName,
                port = port,
                ip = ipstr,
                processId = GetCurrentPid(),
            };

            return newEvent;
        }


        /// <summary> Read Application Statistics Configuration </summary>
        public static StatParams ReadAppLogConfig(string moduleName = null)
        {
            var prefix = "";
            // Unlike the log reader, any non-null name adds a prefix, even an empty one: Api gives
            // Api.StatMode, and an empty name gives .StatMode.
            if (moduleName != null) prefix = prefix + moduleName + ".";

            StatParams theParam = new StatParams();
            theParam._mode = AppConfigReader.GetAppSetting(prefix + "StatMode");
            theParam._monitorEvent = AppConfigReader.GetAppSetting(prefix + "StatEvent");
            // Numeric settings default to -1 when missing or not an integer.
            theParam._statInterval = -1;
            try
            {
                theParam._statInterval = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "StatIntervalInSecond"));
            }
            catch (Exception)
            {
            }
            theParam._statMsgLimit = -1;
            try
            {
                theParam._statMsgLimit = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "StatFlushNumMsg"));
            }
            catch (Exception)
            {
            }
            theParam._udpport = -1;
            try
            {
                theParam._udpport = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "StatPort"));
            }
            catch (Exception)
            {
            }
            theParam._udpMAddr = AppConfigReader.GetAppSetting(prefix + "StatMulticastAddr");
            // Path.GetFullPath resolves a relative folder against the current directory, which
            // GetLogStatHandler sets to the application base first. A missing folder falls back
            // to that directory.
            var statFolder = AppConfigReader.GetAppSetting(prefix + "StatFolder");
            theParam._folder = String.IsNullOrEmpty(statFolder) ? Directory.GetCurrentDirectory() : Path.GetFullPath(statFolder);
            theParam._fileName = AppConfigReader.GetAppSetting(prefix + "StatFileName");
            if (theParam._fileName == "") theParam._fileName = "AppStat";
            theParam._fileSuffixFormat = AppConfigReader.GetAppSetting(prefix + "StatFileSuffixFormat");
            theParam._statExpire = -1;
            try
            {
                theParam._statExpire = Int32.Parse(AppConfigReader.GetAppSetting(prefix + "StatExpireInDay"));
            }
            catch (Exception)
            {
            }

            return theParam;
        }

        /// <summary> Load Application Statistics Configuration </summary>
        public static void LoadStatParams(StatParams statParams)
        {
            if (statParams == null) return;

            // The handler is created on first load and reused; its loggers are cleared so
            // reloading rebuilds them without duplicates.
            if (_statHandler == null) _statHandler = new LogStatHandler(); // get as new stat handler
            _statHandler.ClearLogger();

            // Settings are compared with the static cache, which starts with zero and null values,
            // so an interval read as -1 differs and is applied, while an interval of exactly 0 on
            // first load leaves SetTimer uncalled.
            if (_statParams._monitorEvent != statParams._monitorEvent)
            {
                _statParams._monitorEvent = statParams._monitorEvent;
                _statHandler.SetMonitoredEvents(_statParams._monitorEvent, ":");
            }
            if (_statParams._statInterval != statParams._statInterval)
            {
                _statParams._statInterval = statParams._statInterval;
                _statHandler.SetTimer(_statParams._statInterval);
            }
            // A missing limit (-1) never reaches SetMsgLimit, so the handler keeps its previous or
            // default limit.
            if (_statParams._statMsgLimit != statParams._statMsgLimit && statParams._statMsgLimit > 0)
            {
                _statParams._statMsgLimit = statParams._statMsgLimit;
                _statHandler.SetMsgLimit(_statParams._statMsgLimit);
            }

            _statParams._mode = statParams._mode;
            // Modes are matched as case-sensitive substrings, and each load creates a new
            // ConsoleLogger instead of sharing one.
            if (statParams._mode.Contains("Console"))
            {
                var theCon = new ConsoleLogger();
                _statHandler.AddLogger(theCon);
            }
            if (statParams._mode.Contains("UDP"))
            {
                UDPLogger theUdplog = null;
                // A UDP logger is built whenever the port is positive. If the port is not positive
                // or construction fails, theUdplog stays null and null is added to the logger list.
                if (statParams._udpport > 0)
                {
                    _statParams._udpport = statParams._udpport;
                    _statParams._udpMAddr = statParams._udpMAddr;
                    try
                    {
                        theUdplog = new UDPLogger(_statParams._udpport, _statParams._udpMAddr);
                    }
                    catch (Exception)
                    {
                    }
                }
                _statHandler.AddLogger(theUdplog);
            }
            if (statParams._mode.Contains("File"))
            {
                _statParams._fileName = statParams._fileName;
                // ReadAppLogConfig already makes the folder absolute; GetFullPath here also covers
                // parameters that callers build themselves.
                _statParams._folder = Path.GetFullPath(statParams._folder);
                _statParams._fileSuffixFormat = statParams._fileSuffixFormat;
                try
                {
                    // Failure to create the folder is ignored, and the FileLogger is still
                    // constructed with that path.
                    Directory.CreateDirectory(_statParams._folder);
                }
                catch (Exception)
                {
                    
                }
                if (_statParams._fileName == "") _statParams._fileName = "AppStat";
                // Folder and name are joined with a backslash and opened in append mode;
                // FileLogger inserts a date stamp before the extension according to the suffix
                // format.
                var theFile = new FileLogger(_statParams._folder + "\\" + _statParams._fileName, true, _statParams._fileSuffixFormat);
                if (theFile != null)
                {
                    _statParams._statExpire = statParams._statExpire;
                    // Expiry is stored but not acted on here; FileLogger.BackupFile prunes old
                    // files when it rotates to a new day.
                    theFile.FileExpireInDay = _statParams._statExpire;
                    _statHandler.AddLogger(theFile);
                }
            }
        }

        /// <summary> return a log stat handler object from all available resources </summary>
        public static LogStatHandler GetLogStatHandler(string moduleName = null)
        {
            // Setting the current directory first makes relative StatFolder values resolve against
            // the application base directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // Only the first call loads settings; later calls return the same handler whatever
            // moduleName they pass.
            if (_statHandler == null)
                LoadStatParams(ReadAppLogConfig(moduleName));
            return _statHandler;
        }

        /// <summary> Flash and close all logfile </summary>
        public static void CleanUp()
        {
            if (_statHandler != null)
            {
                _statHandler.RemoveTimer();
                _statHandler.Flush();
            }
            // Disposing the resource timer stops further AddResourceEvent calls; a later
            // StartResourceMonitor can create a new one.
            if (_resourceMonitor != null)
            {
                _resourceMonitor.Dispose();
                _resourceMonitor = null;
            }
            _theCPUCounter = null; // allow GC reclaim it
            _theMemCounter = null;
            // Resetting to -1 makes GetCurrentPid read the process ID again, and the counters are
            // recreated on the next resource event.
            _curPid = -1;
        }
    }

    /// <summary> Parameters from configurations </summary>
    public class StatParams
    {
        /// <summary>
        /// Plain configuration holder filled by ReadAppLogConfig; integer fields hold -1 when the
        /// setting is missing or unparsable, and the static copy in StatFactory caches the last
        /// applied values.
        /// </summary>
        public string _monitorEvent;
        public int _statInterval;
        public int _statMsgLimit;
        public int _statExpire;
        public int _udpport;
        public string _fileSuffixFormat;
        public string _folder;
        public string _fileName;
        public string _mode;
        public string _udpMAddr;
    }
}
