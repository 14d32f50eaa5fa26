/*
 * Holds one connection context to a market data server. The constructor builds the config, time,
 * event and client-data helpers and picks a delegate queue thread. Init resolves the install and
 * per-user directories, may copy template files from the install Support directory into the user's
 * documents, and creates the message sender. Init is meant to run on the core queue, after which
 * the owner sets InitComplete; most connection calls check that flag before touching the sender.
 * Cache traffic goes through a CacheMsgHandler created on first use. Static members give assembly
 * version text, a cached abbreviated version and localized strings from the class's resources.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.IO;

using SelreVel.Core.API.Currencies;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.ClientData;
using SelreVel.Core.API.Config;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.Msg;
using SelreVel.Core.ServerConnection;

using Nap;
using SelreVel.IO;

namespace SelreVel.Core.API.Main
{
    using Logging;
    /**
     * The CoreMain module is the center of the API.
     * 
     * CoreMain object is initialized with a remote market data server address at startup. To create CoreMain object it is a must for the application to
     * provide the address of the remote market data server.CoreHandler is a singleton object and a single instance of the CoreHandler is created
     * when the application loads and it is attached to the application until the application quits.
     * */
    public sealed class CoreMain : IAspenDisposable
    {
        /// <summary>
        /// File extensions of the user formula files. FORMULA_FILE_EXTENSION builds the search
        /// pattern for the synthetic, indicator and color rule template copies, while the worksheet
        /// and control copies use matching literal patterns.
        /// </summary>
        public const string FORMULA_FILE_EXTENSION = ".agf";
        public const string CONTROL_FILE_EXTENSION = ".agc";
        public const string WORKSHEET_FILE_EXTENSION = ".ags";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /** Name of threads that talk to the server.
        */
        private const string CoreThreadName = "Core";

        // Constants for setting up common directories
        /** Directory within the user's My Documents that contains SelreVel formulas and preferences */
        private const string ASPEN_DOC_DIR = "Contoso Charts";
        /** Name of installation support data directory (used to distribute data to multiple users */
        private const string SUPPORT_DIR_NAME = "Support";
        /** Name of directory containing alarm wav files */
        private const string ALARM_SOUNDS_DIR = "AlarmSounds";
        /** Name of directory containing worksheet descriptions */
        private const string WORKSHEET_DIR = "Worksheets";
        /** Name of directory containing control formulas */
        private const string CONTROL_DIR = "Controls";
        /** Name of directory containing synthetic formulas */
        private const string SYNTHETIC_DIR = "Synthetics";
        /** Name of directory containing indicator formulas */
        private const string INDICATOR_DIR = "Indicators";
        /** Name of directory containing color rule formulas */
        private const string COLORRULE_DIR = "Color Rules";

        /// <summary>
        /// Unlike the other per-user directories, the import directory is created on every start in
        /// local storage mode, not only during a template install.
        /// </summary>
        private const string IMPORT_DIR = "Import";

        /** Name of installation state file that is checked when application starts up to 
         * check if new support data should be distributed to a user 
         */
        private const string INSTALL_FILENAME = "selrevel.InstallState";
        /** Name of help file */

        private static string helpFileFullName;

        /** Set true when startup initialization of CoreMain is completed */
        volatile private bool initializationComplete = false;

        /** Full path name of install support directory*/
        private string installSupportDir;
        /** Full path name of user's personal directory */
        private string userPersonalDir = "";

        /** Full path name of alarm sound directory in user's personal directory */
        private string alarmSoundsDir;
        /** Full path name of worksheet directory in user's personal directory */
        private string worksheetDir;
        /** Full path name of control directory in user's personal directory */
        private string controlDir;
        /** Full path name of synthetic directory in user's personal directory */
        private string syntheticDir;
        /** Full path name of indicator directory in user's personal directory */
        private string indicatorDir;
        /** Full path name of color rule directory in user's personal directory */
        private string colorruleDir;
        /// <summary>
        /// Like the other directory fields, this is set by SetupCommonDirectories: a bare relative
        /// name when server file storage is on, otherwise a full path under userPersonalDir.
        /// </summary>
        private string importDir;

        /** True if FLEX and server version indicates MTAB is supported **/
        private bool flexMtab;
        /** True if FLEX and server version indicates large time series conflation packet is supported **/
        private bool flexLargeVol;

        /** Handle to global configuration settings */
        private GlobalConfig globalConfig;

        /** Handle to time keeper for finding current time */
        private TimeKeeper timeKeeper;

        /** Handle to GlobalEvents for listening to global events */
        private GlobalEvents globalEvents;

        private IAspenFileSystem fileSystem;

        private ClientDataHandler clientDataHandler;

        /** IAspen delegate queue is passed in or created in the constructor,
         * and is attache to this CoreMain instance.
         */
        private DelegateQueue coreDQ = null;

        /// <summary>
        /// Created by Init or, if a connection plugin is attached first, by SetConnectionPlugin,
        /// and set back to null by Dispose. Most connection methods only use it once
        /// initializationComplete is set.
        /// </summary>
        private MsgSender msgSender = null;
        /// <summary>
        /// Callback shape for time series service replies: it receives the request data, the
        /// response data and a last flag.
        /// </summary>
        public delegate void TimeSeriesSvcDelegate(string rqstData, string respData, bool isLast);
        /// <summary>
        /// Holds a single receiver set by RegisterTimeSeriesDataResp; a later registration replaces
        /// the earlier one.
        /// </summary>
        internal TimeSeriesSvcDelegate TimeSeriesRespCB;

        /// <summary>
        /// Built by MyCacheMsgHandler under a lock on this instance. A few methods read the field
        /// directly and so depend on that property having run first.
        /// </summary>
        private CacheMsgHandler cacheMsgHandler = null;

        /// <summary>
        /// Built once in the constructor and reused each time Audit or DumpTables queues work on
        /// the core thread.
        /// </summary>
        private DQDelegate AuditDelegate;
        private DQDelegate DumpTablesDelegate;

        /// <summary>
        /// Created on first use of the ResourceManager property from the resources tied to
        /// CoreMain's type.
        /// </summary>
        private static ResourceManager resourceMgr = null;

        /// <summary>
        /// Cached result of AGCoreAbbreviatedVersion; null means it has not been computed yet.
        /// </summary>
        private static string _shortVersion;
        /// <summary>
        /// Cap used by AGCoreAbbreviatedVersion: the version part is cut to the room left after the
        /// APP=...,V= prefix.
        /// </summary>
        private const int __max_short_version_str = 18;

        /// <summary>
        /// Set by Dispose and only read through IsDisposed.
        /// </summary>
        private volatile bool isDisposed = false;

        /// <summary>
        /// Builds the helper objects in a set order. The core delegate queue is either the one
        /// passed in or a new AboveNormal-priority thread named CoreThreadName, which OnCoreThread
        /// relies on. Init is not called here.
        /// </summary>
        internal CoreMain(bool runningAnApplication, DelegateQueue DQ = null)
        {
            globalConfig = new GlobalConfig(this);
            timeKeeper = new TimeKeeper(this);
            globalEvents = new GlobalEvents(this);
            clientDataHandler = new ClientDataHandler(this);
            // Must come after the ClientDataHandler is created, since the server file system is
            // built from it.
            fileSystem = FileSystemManager.CreateServerFileSystem(clientDataHandler);

            // userDir is the user's documents folder, so userPersonalDir becomes that folder
            // followed by the documents directory name.
            string userDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // userPersonalDir is set here, before Init, because SetupCommonDirectories builds
            // every per-user path from it.
            userPersonalDir = userDir + System.IO.Path.DirectorySeparatorChar + ASPEN_DOC_DIR;

            if (DQ == null)
            {
                coreDQ = new DelegateQueue(CoreThreadName, ThreadPriority.AboveNormal);
            }
            else
            {
                coreDQ = DQ;
            }

            AuditDelegate = new DQDelegate(DoAudit);
            DumpTablesDelegate = new DQDelegate(DoDumpTables);
        }

        internal static void InitStatic()
        {

        }

        /// <summary>
        /// This is called at the end of constructor on the user thread.
        /// </summary>
        internal void Init()
        {
            // Returns early once InitComplete has been set, so a repeated Init after that leaves
            // the directories and sender untouched.
            if (initializationComplete)
            {
                return;
            }

            // Errors here are logged and swallowed, and the time keeper below is still
            // initialized.
            try
            {
                SetupCommonDirectories();

                msgSender = new MsgSender(this);
            }
            catch (Exception e1)
            {
                log.Error("Error in InitCore:" + e1, e1);
            }

            timeKeeper.Init();
        }

        public void ClearOnMsgSender()
        {
            // Not guarded by the init flag, so msgSender must already exist from Init or
            // SetConnectionPlugin.
            msgSender.clearSeqNumHandler();
        }

        static ResourceManager ResourceManager
        {
            get
            {
                // Created once on first access and then shared by every GetLocalizedString call.
                if (resourceMgr == null)
                {
                    resourceMgr = new ResourceManager(typeof(CoreMain));
                }
                return resourceMgr;
            }
        }

        /// <summary>
        /// Flag to indicate MTAB support
        /// </summary>
        public bool FlexMtab
        {
            get { return flexMtab; }
            set { flexMtab = value; }
        }

        /// <summary>
        /// Flag to indicate Large Init cache support
        /// </summary>
        public bool FlexLargeVol
        {
            get { return flexLargeVol; }
            set { flexLargeVol = value; }
        }

        public GlobalConfig GlobalConfig
        {
            get { return globalConfig; }
        }

        public TimeKeeper TimeKeeper
        {
            get { return timeKeeper; }
        }

        public GlobalEvents GlobalEvents
        {
            get { return globalEvents; }
        }

        public ClientDataHandler ClientDataHandler
        {
            get { return clientDataHandler; }
        }

        public IAspenFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        /// <summary>
        /// Until Init has run SetupCommonDirectories, all of these directory properties except
        /// UserPersonalDir return null.
        /// </summary>
        public String InstallSupportDir
        {
            get
            {
                return installSupportDir;
            }
        }

        public string UserPersonalDir
        {
            get { return userPersonalDir; }
        }

        public string AlarmSoundsDir
        {
            get { return alarmSoundsDir; }
        }

        public string WorksheetDir
        {
            get { return worksheetDir; }
        }

        public string ControlDir
        {
            get { return controlDir; }
        }

        public string SyntheticDir
        {
            get { return syntheticDir; }
        }

        public string IndicatorDir
        {
            get { return indicatorDir; }
        }

        public string ColorRuleDir
        {
            get { return colorruleDir; }
        }

        public string ImportDir
        {
            get { return importDir; }
        }

        /// <summary>
        /// Reads the volatile flag, so other threads see the value written on the core queue
        /// through InitComplete.
        /// </summary>
        public bool Initialized { get { return initializationComplete; } }

        /// <summary>
        /// Write-only; CoreManager sets it after Init finishes on the core queue.
        /// </summary>
        internal bool InitComplete { set { initializationComplete = value; } }


        public bool OnCoreThread()
        {
            // Matches by thread name: either the default CoreThreadName or the name of the
            // supplied queue's thread. Any other thread that carries the same name also counts.
            return (Thread.CurrentThread.Name == CoreThreadName || Thread.CurrentThread.Name == coreDQ.ThreadName);
        }

        public void SetConnectionPlugin(ExtConGateway extCon)
        {
            // Creates the sender on demand so a plugin can be attached before Init runs.
            if (msgSender == null)
            {
                msgSender = new MsgSender(this);
            }
            MsgSender.ConGateway = extCon;
        }

        /// <summary>
        /// Maps a text command to a cache handler action. The three recognised strings are matched
        /// exactly and case-sensitively, and any other string is ignored. Reading MyCacheMsgHandler
        /// here creates the handler if it does not exist yet.
        /// </summary>
        public void CommandToCache(string cmd)
        {
            if (MyCacheMsgHandler == null)
            {
                return;
            }

            if (cmd == "FlushStopUnwatchedSymbols")
            {
                MyCacheMsgHandler.FlushStopUnwatchedSymbols();
            }
            else if (cmd == "OnConnectionLost")
            {
                // On connection loss the state is marked TCP_FAIL before the handler resets its
                // instruments.
                ConInfo.SetConnectionState(ConnectionInfo.ConState.TCP_FAIL);
                MyCacheMsgHandler.ResetInsts();
            }
            else if (cmd == "StopUpdateAll")
            {
                MyCacheMsgHandler.SendStopUpdatesAll();
            }
        }

        /// <summary>
        /// Resolves the install directory from the CodeBase of Assembly.GetCallingAssembly and
        /// fills the per-user directory fields. When the install state stamp differs from the
        /// user's copy, it copies template files into the user's directories. Any exception is
        /// logged and ends the method, so the steps after the failing one are skipped.
        /// </summary>
        private void SetupCommonDirectories()
        {
            try
            {
                bool gotInstall = false;
                String name = Assembly.GetCallingAssembly().CodeBase;
                // CodeBase is a URI, so its separators are normally forward slashes; the platform
                // separator is tried first and '/' second.
                int pos = name.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (pos < 0)
                {
                    pos = name.LastIndexOf("/");
                }

                // Keeps only the directory part; a separator at position zero leaves the name
                // unchanged.
                if (pos > 0)
                {
                    name = name.Substring(0, pos);
                }

                // Keeps only the text after the last colon. With no colon, or a colon at position
                // zero, the name is kept whole.
                pos = name.LastIndexOf(":");
                if (pos > 0)
                {
                    name = name.Substring(pos + 1);    // Get rid of the file:
                }

                log.Info("InstallDir:" + name);

                installSupportDir = name + System.IO.Path.DirectorySeparatorChar + SUPPORT_DIR_NAME;
                // The first choice is Support beside the assembly. gotInstall is set only when
                // that directory exists, and template installation below depends on it.
                if (!Directory.Exists(installSupportDir))
                {
                    // Client must be running as an .exe application 
                    pos = name.ToUpper().IndexOf("ARC") + 3;
                    installSupportDir = name.Substring(0, pos) + System.IO.Path.DirectorySeparatorChar + SUPPORT_DIR_NAME;
                    if (!Directory.Exists(installSupportDir))
                    {
                        log.Warn("Can't find Support directory");
                        installSupportDir = ".";
                    }
                }
                else
                {
                    gotInstall = true;
                }

                // With server file storage the fields hold bare directory names with no user path,
                // and no local import directory is created.
                if (FileSystemManager.ServerFileStorage)
                {
                    // Use relative path names
                    alarmSoundsDir = ALARM_SOUNDS_DIR;
                    worksheetDir = WORKSHEET_DIR;
                    controlDir = CONTROL_DIR;
                    syntheticDir = SYNTHETIC_DIR;
                    indicatorDir = INDICATOR_DIR;
                    colorruleDir = COLORRULE_DIR;
                    importDir = IMPORT_DIR;
                }
                else
                {
                    alarmSoundsDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + ALARM_SOUNDS_DIR;
                    worksheetDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + WORKSHEET_DIR;
                    controlDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + CONTROL_DIR;
                    syntheticDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + SYNTHETIC_DIR;
                    indicatorDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + INDICATOR_DIR;
                    colorruleDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + COLORRULE_DIR;
                    importDir = userPersonalDir + System.IO.Path.DirectorySeparatorChar + IMPORT_DIR;

                    // Creating the import directory can fail; the failure is logged and does not
                    // stop the rest of the setup.
                    if (!Directory.Exists(importDir))
                    {
                        try
                        {
                            Directory.CreateDirectory(importDir);
                        }
                        catch (Exception e0)
                        {
                            log.Error("Cannot create <" + importDir + "> : " + e0);
                        }
                    }
                }

                // Template distribution only runs when Support was found beside the assembly, not
                // when it was found through the fallback.
                if (!gotInstall)
                {
                    return;
                }

                // Only do this if we are running as an application.

                String installFilePath = name + System.IO.Path.DirectorySeparatorChar + INSTALL_FILENAME; // primary install path
                // Without an install state file in the install directory there is nothing to
                // distribute.
                if (!File.Exists(installFilePath))
                {
                    log.Warn("InstallFilePath not found:" + installFilePath);
                    return;
                }
                // The creation time of this file acts as the template stamp that the user's copy
                // is compared against.
                DateTime installCreationTime = File.GetCreationTime(installFilePath);

                bool doInstall = false;

                // The user's copy of the state file lives in the project preferences root.
                IPreferencesNode pn = PreferencesFactory.GetProjectNode(null);
                string userInstallStateFile = pn.RootPath + System.IO.Path.DirectorySeparatorChar + INSTALL_FILENAME;
                if (!File.Exists(userInstallStateFile))
                {
                    // Nothing is installed yet.
                    doInstall = true;
                }
                else
                {
                    // Any difference in creation time, newer or older, triggers a reinstall.
                    if (File.GetCreationTime(userInstallStateFile) != installCreationTime)
                    {
                        // We have a new version tamplate files. Although, we allow
                        // version re-install anyway.
                        doInstall = true;
                    }
                }

                // The state file is copied first, recording the installed stamp. Every copy below
                // overwrites user files of the same name, so edits to shipped templates are
                // replaced.
                if (doInstall)
                {
                    // Copy this over:
                    File.Copy(installFilePath, userInstallStateFile, true);

                    // Setup.txt is optional and goes to the preferences root beside the state
                    // file.
                    string setupFileName = name + System.IO.Path.DirectorySeparatorChar + "Setup.txt";
                    if (File.Exists(setupFileName))
                    {
                        string userSetupFileName = pn.RootPath + System.IO.Path.DirectorySeparatorChar + "Setup.txt";
                        File.Copy(setupFileName, userSetupFileName, true);
                    }

                    // Wav files are copied from the top level of Support; each target directory is
                    // created only when missing.
                    if (!Directory.Exists(alarmSoundsDir))
                    {
                        Directory.CreateDirectory(alarmSoundsDir);
                    }

                    string[] fileList = Directory.GetFiles(installSupportDir, "*.wav");

                    foreach (string srcFilePath in fileList)
                    {
                        FileInfo fi = new FileInfo(srcFilePath);
                        string name1 = fi.Name;

                        string dstPath = alarmSoundsDir + System.IO.Path.DirectorySeparatorChar + name1;
                        File.Copy(srcFilePath, dstPath, true);
                    }

                    if (!Directory.Exists(worksheetDir))
                    {
                        Directory.CreateDirectory(worksheetDir);
                    }

                    // Worksheets (.ags) and controls (.agc) also come from the top level of
                    // Support, not from subfolders.
                    fileList = Directory.GetFiles(installSupportDir, "*.ags");

                    foreach (string srcFilePath in fileList)
                    {
                        FileInfo fi = new FileInfo(srcFilePath);
                        string name1 = fi.Name;

                        string dstPath = worksheetDir + System.IO.Path.DirectorySeparatorChar + name1;
                        File.Copy(srcFilePath, dstPath, true);
                    }

                    if (!Directory.Exists(controlDir))
                    {
                        Directory.CreateDirectory(controlDir);
                    }

                    fileList = Directory.GetFiles(installSupportDir, "*.agc");

                    foreach (string srcFilePath in fileList)
                    {
                        FileInfo fi = new FileInfo(srcFilePath);
                        string name1 = fi.Name;

                        string dstPath = controlDir + System.IO.Path.DirectorySeparatorChar + name1;
                        File.Copy(srcFilePath, dstPath, true);
                    }

                    // Synthetic, indicator and color rule templates come from same-named
                    // subfolders of Support. When such a subfolder is missing, that group is
                    // skipped entirely, including creating the user directory.
                    string syntheticTemplatePath = installSupportDir + System.IO.Path.DirectorySeparatorChar + SYNTHETIC_DIR;
                    if (Directory.Exists(syntheticTemplatePath))
                    {
                        if (!Directory.Exists(syntheticDir))
                        {
                            Directory.CreateDirectory(syntheticDir);
                        }
                        fileList = Directory.GetFiles(syntheticTemplatePath, "*" + FORMULA_FILE_EXTENSION);

                        foreach (string srcFilePath in fileList)
                        {
                            FileInfo fi = new FileInfo(srcFilePath);
                            string name1 = fi.Name;

                            string dstPath = syntheticDir + System.IO.Path.DirectorySeparatorChar + name1;
                            File.Copy(srcFilePath, dstPath, true);
                        }
                    }

                    string indicatorTemplatePath = installSupportDir + System.IO.Path.DirectorySeparatorChar + INDICATOR_DIR;
                    if (Directory.Exists(indicatorTemplatePath))
                    {
                        if (!Directory.Exists(indicatorDir))
                        {
                            Directory.CreateDirectory(indicatorDir);
                        }
                        fileList = Directory.GetFiles(indicatorTemplatePath, "*" + FORMULA_FILE_EXTENSION);

                        foreach (string srcFilePath in fileList)
                        {
                            FileInfo fi = new FileInfo(srcFilePath);
                            string name1 = fi.Name;

                            string dstPath = indicatorDir + System.IO.Path.DirectorySeparatorChar + name1;
                            File.Copy(srcFilePath, dstPath, true);
                        }
                    }

                    string colorruleTemplatePath = installSupportDir + System.IO.Path.DirectorySeparatorChar + COLORRULE_DIR;
                    if (Directory.Exists(colorruleTemplatePath))
                    {
                        if (!Directory.Exists(colorruleDir))
                        {
                            Directory.CreateDirectory(colorruleDir);
                        }
                        fileList = Directory.GetFiles(colorruleTemplatePath, "*" + FORMULA_FILE_EXTENSION);

                        foreach (string srcFilePath in fileList)
                        {
                            FileInfo fi = new FileInfo(srcFilePath);
                            string name1 = fi.Name;

                            string dstPath = colorruleDir + System.IO.Path.DirectorySeparatorChar + name1;
                            File.Copy(srcFilePath, dstPath, true);
                        }
                    }

                    // release notes etc
                    fileList = Directory.GetFiles(installSupportDir, "*.xls");
                    foreach (string srcFilePath in fileList)
                    {
                        FileInfo fi = new FileInfo(srcFilePath);
                        string name1 = fi.Name;

                        // Spreadsheet files are copied straight into userPersonalDir, not into a
                        // subfolder.
                        string dstPath = userPersonalDir + System.IO.Path.DirectorySeparatorChar + name1;
                        File.Copy(srcFilePath, dstPath, true);
                    }

                }
            }
            catch (Exception e)
            {
                log.Error("Error in SetupCommonDirectories:", e);
            }
        }

        /// <summary>
        /// S in conjunction with Thread.CurrentThread.Name == CoreThreadName
        /// </summary>
        public DelegateQueue CoreDQ
        {
            get { return coreDQ; }
        }

        public static string AGCoreVersion
        {
            get
            {
                // Returns the full assembly name of this core library, not of the application that
                // hosts it.
                return AGAssemblyVersion(Assembly.GetExecutingAssembly(), false);
            }
        }

        internal static string AGCoreAbbreviatedVersion
        {
            get
            {
                // Computed on the first call and then served from _shortVersion.
                if (_shortVersion == null)
                {
                    try
                    {
                        // Uses the application's entry assembly when there is one, otherwise this
                        // library.
                        Assembly aA = Assembly.GetEntryAssembly();

                        if (aA == null)
                            aA = Assembly.GetExecutingAssembly();

                        // FullName splits on commas into the name, then Version=..., Culture=...
                        // and so on; temp[1] supplies the version below.
                        string[] temp = aA.FullName.Split(',');

                        _shortVersion = "APP=";

                        // Names of five characters or fewer are kept whole, e.g. Alpha gives
                        // APP=Alpha.
                        if (temp[0].Length > 5)
                        {
                            // If the name does not start with A to Z, everything from the sixth
                            // character on is kept, e.g. xxxxxTool gives APP=Tool.
                            if (temp[0][0] < 'A' || temp[0][0] > 'Z')
                                _shortVersion += temp[0].Substring(5);
                            else
                            {
                                // Otherwise up to five uppercase letters are gathered, stopping
                                // once the string reaches 9 characters: MyApp.Client gives
                                // APP=MAC.
                                foreach (char c in temp[0])
                                {
                                    if (c >= 'A' && c <= 'Z')
                                    {
                                        _shortVersion += c;
                                        if (_shortVersion.Length == 9)
                                            break;
                                    }
                                }
                                // With only one capital found, e.g. Alphabet giving APP=A,
                                // characters 1 to 4 are appended, so the result is APP=Alpha.
                                if (_shortVersion.Length == 5)
                                    _shortVersion += temp[0].Substring(1, 4);
                            }
                        }
                        else
                            _shortVersion += temp[0];

                        _shortVersion += ",V=";

                        // Room left for the version; after APP=MAC,V= (10 characters) that is 18 -
                        // 10 = 8.
                        int maxlen = __max_short_version_str - _shortVersion.Length;

                        string verpart = temp[1].Split('=')[1];

                        if (verpart.Length > maxlen)
                        {
                            string subver = string.Empty;
                            foreach (char c in verpart)
                            {
                                if (c != '.')
                                    subver += c;
                            }
                            _shortVersion += (subver.Length <= maxlen ? subver : subver.Substring(subver.Length - maxlen, maxlen));
                        }
                        else
                            _shortVersion += verpart;

                    }
                    catch (Exception ex)
                    {
                        // On failure, whatever was built so far is kept, or an empty string if
                        // nothing was, so the computation is not retried.
                        log.Error(ex);

                        if (_shortVersion == null)
                            _shortVersion = string.Empty;
                    }
                }

                return _shortVersion;
            }
        }


        /// <summary>
        /// @return Properly language formatted string of them input key
        /// </summary>
        public static string GetLocalizedString(string key)
        {
            // Looks up the key in UberMgr's UI culture. A missing resource or any error returns
            // the key itself, so a non-null key never yields null.
            string rs = null;

            try
            {
                ResourceManager rm = ResourceManager;
                if (rm != null)
                {
                    // GetString calls on the shared manager are serialized by locking it.
                    lock (rm)
                    {
                        rs = rm.GetString(key, UberMgr.Instance.UICultureInfo);
                    }
                }
            }
            catch (Exception e1)
            {
                log.Warn("Error in GetLocalizedString for key:" + key, e1);
            }

            return rs == null ? key : rs;
        }

        // build up all the localized descriptors
        // so that they don't need to be constantly translated
        // and they are available for sorting
        internal static void BuildLocalizedStrings()
        {
            // The builders run in this order; if one throws, the rest are skipped and the error is
            // logged.
            try
            {
                TSCDescriptor.BuildLocalizedDescriptors();
                InstField.BuildLocalizedDescriptors();
                InstrumentType.BuildLocalizedDescriptors();
                Currency.BuildLocalizedDescriptors();
                AGError.BuildLocalizedDescriptors();
                BarWidthVal.BuildLocalizedDescriptors();
                InstEventArgs.BuildLocalizedDescriptors();
            }
            catch (Exception e)
            {
                log.Error("Can't build localized strings:" + e.Message, e);
            }
        }

        /** Returns a decription of the current applicaiton version */
        public static string AGAssemblyVersion(Assembly assembly, bool includeAssemblyName)
        {
            try
            {
                string ver = string.Empty;

                // A null assembly yields an empty string; otherwise the result is the full display
                // name with version, culture and public key token.
                if (assembly == null)
                {
                    return ver;
                }

                ver = assembly.FullName;

                return ver;
            }
            catch (Exception e)
            {
                log.Error(e);
                return "";
            }
        }

        public void DisplayTime(DateTime dt)
        {
            // Ignored until initialization completes.
            if (initializationComplete)
            {
                msgSender.ConInfo.SetServerTime(dt);
            }
        }


        /* Sets up the names of the general help files and local resources names. */
        internal static void SetupHelpFile()
        {
            try
            {

                // If the resource is missing, this stores the text HelpFileName itself, because
                // GetLocalizedString falls back to the key.
                helpFileFullName = GetLocalizedString("HelpFileName");
            }
            catch (Exception e1)
            {
                log.Error("Error finding help file: " + e1, e1);
            }
        }

        public static string HelpFileName
        {
            get { return helpFileFullName; }
        }

        internal CacheMsgHandler MyCacheMsgHandler
        {
            get
            {
                // The lock on this instance stops two threads from each creating a handler.
                lock (this)
                {
                    if (cacheMsgHandler == null)
                        cacheMsgHandler = new CacheMsgHandler(this);
                }
                return cacheMsgHandler;
            }
        }

        public void SetBarConflation(bool flag)
        {
            // Reads the field directly, so MyCacheMsgHandler must have created the handler first.
            cacheMsgHandler.BarMon.EnableConflate = flag;
        }


        internal MsgSender MsgSender
        {
            get { return msgSender; }
        }

        public bool Connected
        {
            get
            {
                // Short-circuits on the init flag, so msgSender is not read before Init.
                return initializationComplete && msgSender.Connected;
            }
        }

        public ConnectionInfo ConInfo
        {
            // ConInfo and ServerIntradayBarWidth read through msgSender with no guard, so they
            // need the sender to exist.
            get { return msgSender.ConInfo; }
        }

        public int ServerIntradayBarWidth
        {
            get { return msgSender.ConInfo.ConnectedServerInfo.IDayBarWidth; }
        }

        public void OpenConnection(String hostAddr, String login, String password, string newPassword, bool useWebServiceConnection)
        {
            try
            {
                int port = 0;
                //hack to allow appendiing a port number to host address
                string[] temp = hostAddr.Split(':');
                // A host:port string with a numeric port is split, e.g. feed:8080 gives feed and
                // port 8080. Inputs such as feed, a:b:c or feed:abc keep the whole string and port
                // 0.
                string addr = temp.Length == 2 && int.TryParse(temp[1], out port) ? temp[0] : hostAddr;

                log.Debug("Check open connection");

                // Before initialization the call does nothing.
                if (initializationComplete)
                {
                    log.Debug("Check open connection, init complete");

                    if (password == null)
                    {
                        password = string.Empty;
                    }

                    // Login details are saved on the connection info before the sender opens the
                    // connection; the new password is stored there but not passed to
                    // OpenConnection.
                    LoginInfo lInfo = ConInfo.MyLoginInfo;
                    lInfo.Login = login;
                    lInfo.Password = password;
                    lInfo.HostName = addr;
                    lInfo.NewPassword = newPassword;

                    msgSender.OpenConnection(login, password, addr, useWebServiceConnection, port);
                }
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
        }

        /// <summary>
        /// One poll step in web service mode. A connected sender gets a message call with null and
        /// 0; a disconnected one queues a reconnect only when ForceAttemptPoll is set. Otherwise
        /// nothing happens.
        /// </summary>
        internal void AspenWSPoll()
        {
            if (msgSender.UseAspenWebService)
            {
                if (msgSender.Connected)
                {
                    msgSender.AspenWSMessage(null, 0);
                }
                else if (msgSender.ForceAttemptPoll)
                {
                    msgSender.QueueReConnect();
                }
            }
        }

        public void closeConnection()
        {
            try
            {
                if (initializationComplete)
                {
                    msgSender.CloseConnection();
                }
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
        }

        public void Audit()
        {
            try
            {
                // Queued on the core queue of UberMgr.Instance.CoreMain, which may be a different
                // CoreMain, while the delegate itself is bound to this instance.
                UberMgr.Instance.CoreMain.CoreDQ.Enqueue(AuditDelegate, this);
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
        }

        /// <summary>
        /// This runs on the CoreThread.
        /// </summary>
        private void DoAudit(IAspenDisposable sender, object parms)
        {
            // The log level is raised to INFO so the result lines are written; the finally block
            // restores the previous level even if the audit throws.
            LogManager.SetLogLevel(this, LogLevel.INFO);

            try
            {
                if (MyCacheMsgHandler.doAudit())
                {
                    log.Info("AUDIT Successful");
                }
                else
                {
                    log.Error("AUDIT Complete with errors");
                }
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
            finally
            {
                LogManager.RestoreLogLevel(this);
            }
        }

        public void DumpTables()
        {
            try
            {
                UberMgr.Instance.CoreMain.CoreDQ.Enqueue(DumpTablesDelegate, this);
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
        }

        /// <summary>
        /// This runs on the CoreThread.
        /// </summary>
        private void DoDumpTables(IAspenDisposable sender, object parms)
        {
            try
            {
                MyCacheMsgHandler.dumpTables();
            }
            catch (Exception e1)
            {
                log.Error(e1);
            }
        }

        /**
         * This method is call by the Msg Owner and uses the SinkManagers global lock.
         */

        internal void CMQueueAndSendMsgToServer(BaseMelneRag msg)
        {
            // Both send methods drop the message silently until initialization is complete.
            if (initializationComplete)
            {
                msgSender.SendMsgToServer(msg);
            }
        }

        /**
         * This method is call by the Msg Owner and uses the SinkManagers global lock.
         */

        internal void CMSendMsgToServer(BaseMelneRag msg)
        {
            if (initializationComplete)
            {
                msgSender.SendMsgToServer(msg);
            }
        }

        public void CMSendTimeSeriesSvcRqst(object sender, String jsonData)
        {
            if (initializationComplete)
            {
                // Uses the cacheMsgHandler field directly, so the handler must already have been
                // created.
                cacheMsgHandler.SendTimeSeriesSvcRqst(jsonData);
            }
        }

        public void RegisterTimeSeriesDataResp(TimeSeriesSvcDelegate cb)
        {
            TimeSeriesRespCB = cb;
        }

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Dispose()
        {
            // The flag is set before the sender is released. Afterwards msgSender is null, so
            // members that read it without a guard cannot be used.
            isDisposed = true;

            if (msgSender != null)
            {
                msgSender.Dispose();
                msgSender = null;
            }
        }
    }
}
