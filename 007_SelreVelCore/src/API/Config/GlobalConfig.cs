/*
 * Keeps program-wide settings, each with a built-in default, and loads and saves them as "key =
 * value" lines in Setup.txt under the user's personal directory. The internal constructor applies
 * the defaults. readSetupFile then parses the file on a new thread, and each line goes through
 * setValue, which picks a parser from the current value's type. Commit writes the file back on
 * another thread: first the comment lines captured during the read, then only the settings that
 * differ from their defaults. Both directions use the IAspenFileSystem when
 * FileSystemManager.ServerFileStorage is set and the local disk otherwise. Most completion paths
 * raise the GLOBAL_VARIABLES event.
 */
using System;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using SelreVel.IO;    
using SelreVel.Logging;
using SelreVel.Core.API;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.GlobalEvent;

namespace SelreVel.Core.API.Config
{
    /// <summary>
    /// Values read from the file arrive only after the background read has run, and no lock is
    /// taken around the fields. The GLOBAL_VARIABLES event raised at the end of the read is the
    /// completion signal visible in this class.
    /// </summary>
    [TypeConverter(typeof(LocalizableTypeConverter))]
    public sealed class GlobalConfig
    {
        /// <summary>
        /// One logger named after the declaring type, shared by every instance. It reports unknown
        /// keys, parse failures and file errors, which are logged rather than thrown to callers.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Supplies UserPersonalDir for the setup file path and GlobalEvents for the completion
        /// event. Both file threads dereference it, so it must be set before readSetupFile or
        /// Commit runs.
        /// </summary>
        private CoreMain coreMain = null;
        /// <summary>
        /// Used only when FileSystemManager.ServerFileStorage is true. The internal constructor
        /// takes it from the FileSystemManager singleton.
        /// </summary>
        private IAspenFileSystem fileSystem = null;


        public const String SETUP_FILE_NAME = "Setup.txt";
        /// <summary>
        /// Holds up to 200 comment lines (those starting with "!" or "#") captured while parsing,
        /// so doWrite can put them back at the top of the rewritten file. Comment lines beyond 200
        /// are dropped.
        /// </summary>
        private String[] configFileHeader = new String[200];
        /// <summary>
        /// Number of valid entries in configFileHeader. It is reassigned at the end of every parse,
        /// so a second read replaces the stored header instead of appending to it.
        /// </summary>
        private int numHeaderLines = 0;


        /// <summary>
        /// These key strings are compared case-sensitively against the trimmed text before the
        /// first "=". doWrite writes the same strings back, so renaming one changes the file format
        /// in both directions.
        /// </summary>
        private const String SERVER_REQUEST_TIMEOUT_MILLIS = "ServerRequestTimeoutMillis";
        private const String TIME_UNTIL_STOP_UPDATE_MINS = "TimeUntilStopUpdateMins";
        private const String TIME_UNTIL_STOP_UPDATE_SECS = "TimeUntilStopUpdateSecs";
        private const String TIME_UNTIL_COMPLAIN = "TimeUntilComplain";
        private const String SECONDARY_SERVER = "SecondaryServer";
        private const String MAX_CONNECTION_ATTEMPTS_PER_SERVER = "ConnectionAttemptsPerServer";
        private const String MAX_CONNECTION_ATTEMPTS = "MaxConnectionAttempts";
        private const String ALL_DATA = "AllData";
        private const String ALL_TIMES = "AllTimes";
        private const String NO_GAP = "NoGap";
        private const String GAP_FILL = "GapFill";
        private const String GAP_SPAN = "GapSpan";
        private const String LIVE_CALC = "LiveCalc";
        private const String CONTINUATION_DATE_START = "ContinuationDateStart";
        /// <summary>
        /// The file key for the TimeZone property is the short form "TZ", not the property name.
        /// </summary>
        private const String TIMEZONE = "TZ";
        private const String CULTURE = "Culture";
        private const String LOG_LEVEL = "LogLevel";
        private const String MAX_NEWS_STORIES_PER_WINDOW = "MaxNewsStoriesPerWindow";
        private const String NOT_FOUND_LOOKUP_INTERVAL_MINUTES = "NotFoundLookupIntervalMinutes";
        private const String PSEUDO_LOOKUP_INTERVAL_MINUTES = "PseudoLookupIntervalMinutes";
        private const String QMACRO_LOOKUP_INTERVAL_MINUTES = "QMacroLookupIntervalMinutes";
        private const String PSEUDO_OPT_LOOKUP_INTERVAL_MINUTES = "PseudoOptLookupIntervalMinutes";
        private const String QMACRO_OPT_LOOKUP_INTERVAL_MINUTES = "QMacroOptLookupIntervalMinutes";
        private const String XSTATS_LOOKUP_INTERVAL_MINUTES = "XStatsLookupIntervalMinutes";
        private const String MULTI_FIND_INTERVAL_MILLIS = "MultiFindIntervalMillis";
        private const String BEQ_DEFAULT_PREFIX = "BEQDefaultPrefix";
        private const String BEQ_DEFAULT_OPTION_PREFIX = "BEQDefaultOptionPrefix";
        private const String BEQ_MINIMUM_BOND_NUMBER = "BEQMinimumBondNumber";

        #region Private member variables

        /// <summary>
        /// Each setting has a backing field and a matching _default value. initDefaults copies the
        /// defaults into the fields, and doWrite compares against them to decide which lines to
        /// save. The zero initial values here are overwritten when the internal constructor calls
        /// initDefaults.
        /// </summary>
        private long serverRequestTimeoutMillis = 0;
        /// <summary>
        /// 20000 milliseconds, that is 20 seconds.
        /// </summary>
        private const long serverRequestTimeoutMillis_default = 20000;
        private int timeUntilComplain = 0;
        private const int timeUntilComplain_default = 1;
        private int timeUntilStopUpdateMins = 0;
        private const int timeUntilStopUpdateMins_default = 0;
        private int timeUntilStopUpdateSecs = 0;
        private const int timeUntilStopUpdateSecs_default = 5;
        private String secondaryServer;
        private const String secondaryServer_default = "";
        private int maxConnectionAttemptsPerServer = 0;
        private const int maxConnectionAttemptsPerServer_default = 3;
        private int maxConnectionAttempts = 0;
        private const int maxConnectionAttempts_default = 20;
        private bool allData = false;
        private const bool allData_default = false;
        private bool allTimes = false;
        private const bool allTimes_default = false;
        private bool noGap = false;
        private const bool noGap_default = false;
        private bool gapFill = false;
        private const bool gapFill_default = false;
        private bool gapSpan = false;
        private const bool gapSpan_default = false;
        private bool liveCalc = false;
        private const bool liveCalc_default = false;
        private DateTime continuationStartDate;
        /// <summary>
        /// Midnight on the first day of 1960, with DateTime.Kind left Unspecified. doWrite omits
        /// ContinuationDateStart while the setting still equals this value.
        /// </summary>
        private DateTime continuationStartDate_default = new DateTime(1960, 1, 1);
        private int timeZone = 0;
        /// <summary>
        /// -1 lies outside the 0..40 range the TimeZone setter accepts. It is also the value the
        /// setter falls back to when it rejects an input.
        /// </summary>
        private const int timeZone_default = -1;
        private string cultureName;
        internal const string culture_default = "";
        private LogLevel logLevel;
        /// <summary>
        /// While LogLevel equals WARN, doWrite leaves it out of the file, and a read then falls
        /// back to WARN.
        /// </summary>
        private LogLevel logLevel_default = LogLevel.WARN;
        private int maxNewsStoriesPerWindow = 0;
        private int maxNewsStoriesPerWindow_default = 10000;
        private int notFoundLookupIntervalMinutes = 0;
        /// <summary>
        /// 420 minutes, that is 7 hours.
        /// </summary>
        private const int notFoundLookupIntervalMinutes_default = 420;
        private int pseudoLookupIntervalMinutes = 0;
        /// <summary>
        /// 90 minutes, that is an hour and a half.
        /// </summary>
        private const int pseudoLookupIntervalMinutes_default = 90;
        private int qmacroLookupIntervalMinutes = 0;
        private const int qmacroLookupIntervalMinutes_default = 90;
        private int pseudoOptLookupIntervalMinutes = 0;
        private const int pseudoOptLookupIntervalMinutes_default = 5;
        private int qmacroOptLookupIntervalMinutes = 0;
        private const int qmacroOptLookupIntervalMinutes_default = 5;
        private int xstatsLookupIntervalMinutes = 0;
        private const int xstatsLookupIntervalMinutes_default = 1;
        private int multiFindIntervalMillis = 0;
        private const int multiFindIntervalMillis_default = 100;
        private String beqDefaultPrefix = null;
        /// <summary>
        /// Verbatim string, so the backslash is literal: the value is the two letters U and S
        /// followed by one backslash. The option prefix default below has the same value.
        /// </summary>
        private const String beqDefaultPrefix_default = @"US\";
        private String beqDefaultOptionPrefix = null;
        private const String beqDefaultOptionPrefix_default = @"US\";
        private int beqMinimumBondNumber = 0;
        private const int beqMinimumBondNumber_default = 120;

        #endregion

        #region Constructors and defaults initialization

        /// <summary>
        /// Binds the instance to CoreMain and the shared file system, then applies defaults. The
        /// file is not read here; readSetupFile must be called afterwards to load Setup.txt.
        /// </summary>
        internal GlobalConfig(CoreMain coreMain)
        {
            this.coreMain = coreMain;
            this.fileSystem = FileSystemManager.Instance.AspenFileSystem;

            initDefaults();
        }

        /// <summary>
        /// The copy shares the source's CoreMain, so it resolves the same Setup.txt path.
        /// Committing the copy therefore rewrites the same file.
        /// </summary>
        public GlobalConfig(GlobalConfig that)
        {
            SetFromGlobalConfig(that);
        }

        /// <summary>
        /// Copies through the public properties, so the TimeZone range check runs again on the
        /// copied value. The coreMain reference is shared, not cloned. Captured header lines stay
        /// with the source and are not copied.
        /// </summary>
        public void SetFromGlobalConfig(GlobalConfig that)
        {
            this.coreMain = that.coreMain;
            this.ServerRequestTimeoutMillis = that.ServerRequestTimeoutMillis;
            this.TimeUntilComplain = that.TimeUntilComplain;
            this.TimeUntilStopUpdateMins = that.TimeUntilStopUpdateMins;
            this.TimeUntilStopUpdateSecs = that.TimeUntilStopUpdateSecs;
            this.SecondaryServer = that.SecondaryServer;
            this.MaxConnectionAttemptsPerServer = that.MaxConnectionAttemptsPerServer;
            this.MaxConnectionAttempts = that.MaxConnectionAttempts;
            this.AllData = that.AllData;
            this.AllTimes = that.AllTimes;
            this.NoGap = that.NoGap;
            this.GapFill = that.GapFill;
            this.GapSpan = that.GapSpan;
            this.LiveCalc = that.LiveCalc;
            this.ContinuationStartDate = that.ContinuationStartDate;
            this.TimeZone = that.TimeZone;
            this.CultureName = that.CultureName;
            this.LogLevel = that.LogLevel;
            this.MaxNewsStoriesPerWindow = that.MaxNewsStoriesPerWindow;
            this.NotFoundLookupIntervalMinutes = that.NotFoundLookupIntervalMinutes;
            this.PseudoLookupIntervalMinutes = that.PseudoLookupIntervalMinutes;
            //QMACRO key is depricated
            this.QmacroOptLookupIntervalMinutes = that.QmacroOptLookupIntervalMinutes;
            this.PseudoOptLookupIntervalMinutes = that.PseudoOptLookupIntervalMinutes;
            this.QmacroOptLookupIntervalMinutes = that.QmacroOptLookupIntervalMinutes;
            this.XstatsLookupIntervalMinutes = that.XstatsLookupIntervalMinutes;
            this.MultiFindIntervalMillis = that.MultiFindIntervalMillis;
            this.BEQDefaultPrefix = that.BEQDefaultPrefix;
            this.BEQDefaultOptionPrefix = that.BEQDefaultOptionPrefix;
            this.BEQMinimumBondNumber = that.BEQMinimumBondNumber;
        }
        
        /// <summary>
        /// Writes the _default constants through the properties. It is public, so callers can reset
        /// an instance at any time, but the change reaches disk only when Commit is called. Header
        /// lines captured from the file are left as they are.
        /// </summary>
        public void initDefaults()
        {
            this.ServerRequestTimeoutMillis = serverRequestTimeoutMillis_default;
            this.TimeUntilComplain = timeUntilComplain_default;
            this.TimeUntilStopUpdateMins = timeUntilStopUpdateMins_default;
            this.TimeUntilStopUpdateSecs = timeUntilStopUpdateSecs_default;
            this.SecondaryServer = secondaryServer_default;
            this.MaxConnectionAttemptsPerServer = maxConnectionAttemptsPerServer_default;
            this.MaxConnectionAttempts = maxConnectionAttempts_default;
            this.AllData = allData_default;
            this.AllTimes = allTimes_default;
            this.NoGap = noGap_default;
            this.GapFill = gapFill_default;
            this.GapSpan = gapSpan_default;
            this.LiveCalc = liveCalc_default;
            this.ContinuationStartDate = this.continuationStartDate_default;
            this.CultureName = culture_default;
            // The setter rejects -1 because it is below 0 and stores timeZone_default in its
            // place, so the result is still -1.
            this.TimeZone = timeZone_default;
            this.LogLevel = logLevel_default;
            this.MaxNewsStoriesPerWindow = maxNewsStoriesPerWindow_default;
            this.NotFoundLookupIntervalMinutes = notFoundLookupIntervalMinutes_default;
            this.PseudoLookupIntervalMinutes = pseudoLookupIntervalMinutes_default;
            this.QmacroOptLookupIntervalMinutes = pseudoOptLookupIntervalMinutes_default;
            this.PseudoOptLookupIntervalMinutes = pseudoOptLookupIntervalMinutes_default;
            this.QmacroOptLookupIntervalMinutes = qmacroOptLookupIntervalMinutes_default;
            this.XstatsLookupIntervalMinutes = xstatsLookupIntervalMinutes_default;
            this.MultiFindIntervalMillis = multiFindIntervalMillis_default;
            this.BEQDefaultPrefix = beqDefaultPrefix_default;
            this.BEQDefaultOptionPrefix = beqDefaultOptionPrefix_default;
            this.BEQMinimumBondNumber = beqMinimumBondNumber_default;
        }

        #endregion

        #region SetupFile

        /**
          * @return Config file full path name
          */
        private String FullPathSetupFileName
        {
            get
            {
                // The directory and the file name are joined with the platform separator. For
                // example, a personal directory of D:\data gives D:\data\Setup.txt on Windows.
                return coreMain.UserPersonalDir + Path.DirectorySeparatorChar + SETUP_FILE_NAME;
            }
        }

        /*
         *  LogLevel
         *  Int32
         *  Int64
         *  Boolean
         *  DateTime
         *  String
         */
        private Object typeParse(Type type, String valueString)
        {
            // Converts text into a boxed value of the requested type. It returns null, with a
            // warning, for a type outside the six handled here or for a log level that matches
            // none of the prefixes. The numeric and date parsers use the current culture and throw
            // on bad text: for example, Int32.Parse("abc") throws FormatException, which setValue
            // catches.
            Object rtn = null;
            if (type == typeof(String))
            {
                rtn = valueString;
            }
            else if (type == typeof(Int32))
            {
                rtn = Int32.Parse(valueString);
            }
            else if (type == typeof(Int64))
            {
                rtn = Int64.Parse(valueString);
            }
            else if (type == typeof(Boolean))
            {
                rtn = Boolean.Parse(valueString);
            }
            else if (type == typeof(DateTime))
            {
                rtn = DateTime.Parse(valueString);
            }
            else if (type == typeof(LogLevel))
            {
                // Log levels are matched on the upper-cased prefix, so "warning", "Warn" and
                // "WARN" all give WARN, and "errors" gives ERROR. doWrite writes the enum name,
                // and that name reads back the same way.
                String valueLog = valueString.ToUpper();
                if (valueLog.StartsWith("ERR"))
                {
                    rtn = LogLevel.ERROR;
                }
                else if (valueLog.StartsWith("WARN"))
                {
                    rtn = LogLevel.WARN;
                }
                else if (valueLog.StartsWith("INFO"))
                {
                    rtn = LogLevel.INFO;
                }
                else if (valueLog.StartsWith("DEBUG"))
                {
                    rtn = LogLevel.DEBUG;
                }
            }
            // Reached for an unhandled type or an unmatched log level. The caller's cast of this
            // null into a value type then throws, and setValue's catch handles that.
            if (rtn == null)
            {
                log.Warn("Unrecognized type " + type + "  value " + valueString);
            }
            return rtn;
        }

        private void setValue(String key, String valueString)
        {

            // Dispatches on the key to the matching property and casts the boxed result of
            // typeParse to that property's type. Any exception, such as a malformed number or an
            // unboxed null, is caught and logged. The setting keeps its previous value, and
            // parsing carries on with the next line. If a key appears twice, the later line wins
            // because it simply overwrites.
            try
            {
                if (SERVER_REQUEST_TIMEOUT_MILLIS.Equals(key))
                {
                    // The parser is chosen from the runtime type of the current value, here Int64.
                    // So "ServerRequestTimeoutMillis = 30000" yields a boxed long 30000, which the
                    // cast unboxes.
                    ServerRequestTimeoutMillis = (long)typeParse(this.ServerRequestTimeoutMillis.GetType(), valueString);
                }
                else if (TIME_UNTIL_STOP_UPDATE_MINS.Equals(key))
                {
                    this.TimeUntilStopUpdateMins = (int)typeParse(this.TimeUntilStopUpdateMins.GetType(), valueString);
                }
                else if (TIME_UNTIL_STOP_UPDATE_SECS.Equals(key))
                {
                    this.TimeUntilStopUpdateSecs = (int)typeParse(this.TimeUntilStopUpdateSecs.GetType(), valueString);
                }
                else if (TIME_UNTIL_COMPLAIN.Equals(key))
                {
                    this.TimeUntilComplain = (int)typeParse(this.TimeUntilComplain.GetType(), valueString);
                }
                else if (SECONDARY_SERVER.Equals(key))
                {
                    // For string settings, GetType is called on the current value, so that value
                    // must be non-null. initDefaults assigns non-null constants to these before
                    // any read.
                    this.SecondaryServer = (String)typeParse(this.SecondaryServer.GetType(), valueString);
                }
                else if (MAX_CONNECTION_ATTEMPTS_PER_SERVER.Equals(key))
                {
                    this.MaxConnectionAttemptsPerServer = (int)typeParse(this.MaxConnectionAttemptsPerServer.GetType(), valueString);
                }
                else if (MAX_CONNECTION_ATTEMPTS.Equals(key))
                {
                    this.MaxConnectionAttempts = (int)typeParse(this.MaxConnectionAttempts.GetType(), valueString);
                }
                else if (ALL_DATA.Equals(key))
                {
                    this.AllData = (bool)typeParse(this.AllData.GetType(), valueString);
                }
                else if (ALL_TIMES.Equals(key))
                {
                    this.AllTimes = (bool)typeParse(this.AllTimes.GetType(), valueString);
                }
                else if (NO_GAP.Equals(key))
                {
                    this.NoGap = (bool)typeParse(this.NoGap.GetType(), valueString);
                }
                else if (GAP_FILL.Equals(key))
                {
                    this.GapFill =  (bool)typeParse(this.GapFill.GetType(), valueString);
                }
                else if (GAP_SPAN.Equals(key))
                {
                    this.GapSpan = (bool)typeParse(this.GapSpan.GetType(), valueString);
                }
                else if (LIVE_CALC.Equals(key))
                {
                    this.LiveCalc =  (bool)typeParse(this.liveCalc.GetType(), valueString);
                }
                else if (CONTINUATION_DATE_START.Equals(key))
                {
                    this.ContinuationStartDate = (DateTime)typeParse(this.ContinuationStartDate.GetType(), valueString);
                }
                else if (TIMEZONE.Equals(key))
                {
                    // The value goes through the TimeZone setter, so "TZ = 55" stores -1 instead
                    // of 55, while "TZ = 12" stores 12.
                    this.TimeZone = (int)typeParse(this.TimeZone.GetType(), valueString);
                }
                else if (CULTURE.Equals(key))
                {
                    this.CultureName = (String)typeParse(this.CultureName.GetType(), valueString);
                }
                else if (LOG_LEVEL.Equals(key))
                {
                    this.LogLevel = (LogLevel)typeParse(this.LogLevel.GetType(), valueString);
                }
                else if (MAX_NEWS_STORIES_PER_WINDOW.Equals(key))
                {
                    this.MaxNewsStoriesPerWindow = (int)typeParse(this.MaxNewsStoriesPerWindow.GetType(), valueString);
                }
                else if (NOT_FOUND_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.NotFoundLookupIntervalMinutes = (int)typeParse(this.NotFoundLookupIntervalMinutes.GetType(), valueString);
                }
                else if (PSEUDO_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.PseudoLookupIntervalMinutes = (int)typeParse(this.PseudoLookupIntervalMinutes.GetType(), valueString);
                }
                else if (QMACRO_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.QmacroLookupIntervalMinutes = (int)typeParse(this.QmacroLookupIntervalMinutes.GetType(), valueString);
                }
                else if (PSEUDO_OPT_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.PseudoOptLookupIntervalMinutes = (int)typeParse(this.PseudoOptLookupIntervalMinutes.GetType(), valueString);
                }
                else if (QMACRO_OPT_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.QmacroOptLookupIntervalMinutes = (int)typeParse(this.QmacroOptLookupIntervalMinutes.GetType(), valueString);
                }
                else if (XSTATS_LOOKUP_INTERVAL_MINUTES.Equals(key))
                {
                    this.XstatsLookupIntervalMinutes = (int)typeParse(this.XstatsLookupIntervalMinutes.GetType(), valueString);
                }
                else if (MULTI_FIND_INTERVAL_MILLIS.Equals(key))
                {
                    this.MultiFindIntervalMillis = (int)typeParse(this.MultiFindIntervalMillis.GetType(), valueString);
                }
                else if (BEQ_DEFAULT_PREFIX.Equals(key))
                {
                    this.BEQDefaultPrefix = (string)typeParse(this.BEQDefaultPrefix.GetType(), valueString);
                }
                else if (BEQ_DEFAULT_OPTION_PREFIX.Equals(key))
                {
                    this.BEQDefaultOptionPrefix = (string)typeParse(this.BEQDefaultOptionPrefix.GetType(), valueString);
                }
                else if (BEQ_MINIMUM_BOND_NUMBER.Equals(key))
                {
                    this.BEQMinimumBondNumber = (int)typeParse(this.BEQMinimumBondNumber.GetType(), valueString);
                }
                else
                {
                    // Unknown keys are only logged and are not kept anywhere. A later Commit
                    // writes only the known settings, so such lines disappear from the rewritten
                    // file.
                    log.Warn("Unexpected key " + key + ", value " + valueString);
                }

            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// Starts a new foreground thread and returns at once, so settings are not yet loaded when
        /// this method returns. A foreground thread keeps the process alive until the read
        /// finishes.
        /// </summary>
        internal void readSetupFile()
        {
            Thread t = new Thread(threadedReadSetupFile);
            t.Start();
        }
        private void threadedReadSetupFile()
        {
            // The server-storage branch and the local branch both parse through parseSetupStream.
            // Only the end of the method raises the completion event.
            String cfgFile = FullPathSetupFileName;
            if (FileSystemManager.ServerFileStorage)
            {
                String response = null;
                // A non-null response from CreateFile means failure, and the read stops with the
                // defaults still in place. This return, and the two that follow, leave before the
                // GLOBAL_VARIABLES event at the end of the method.
                IAspenFile aspenFile = fileSystem.CreateFile(cfgFile, out response);
                if (response != null)
                {
                    log.Error("Failed to create <" + cfgFile + "> : " + response);
                    return;
                }

                if (!fileSystem.FileExists(cfgFile))
                {
                    log.Info("Setup file <" + cfgFile + "> doesn't exist, using default setup parameters");
                    return;
                }

                // The whole file is read into memory and then parsed from a MemoryStream. A null
                // buffer is treated as an empty file, and the defaults remain.
                byte[] bfr = aspenFile.ReadBytes();
                if (bfr == null)
                {
                    log.Info("Setup file <" + cfgFile + "> is empty, using default setup parameters");
                    return;
                }

                try
                {
                    // StreamReader detects the encoding from a byte-order mark and otherwise
                    // assumes UTF-8.
                    using (StreamReader setupInputStream = new StreamReader(new MemoryStream(bfr)))
                    {
                        parseSetupStream(setupInputStream);
                    }
                    log.Info("Using setup file: " + cfgFile);
                }
                catch (Exception e)
                {
                    // Bad values are already caught key by key inside setValue, so this catch
                    // mostly sees failures of the reader itself. Values parsed before such a
                    // failure remain applied.
                    log.Error("Cannot open config file <" + cfgFile + "> : " + e.Message);
                }
            }
            else if (File.Exists(cfgFile))
            {
                try
                {
                    using (StreamReader setupInputStream = File.OpenText(cfgFile))
                    {
                        parseSetupStream(setupInputStream);
                    }
                    log.Info("Using setup file: " + cfgFile);
                }
                catch (Exception e)
                {
                    log.Error("Cannot open config file <" + cfgFile + "> : " + e.Message);
                }
            }
            else
            {
                log.Info("Setup file <" + cfgFile + "> doesn't exist, using default setup parameters");
            }
            // Raised after the local branch in every case, and after the server branch whenever it
            // reaches the parse.
            this.coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.GLOBAL_VARIABLES, null);
        }

        /// <summary>
        /// Splits each line at its first "=" and trims both sides. For example,
        /// "MaxConnectionAttempts = 25" gives key "MaxConnectionAttempts" and value "25", while
        /// "SecondaryServer = a=b" gives value "a=b". Empty lines and lines without "=" are skipped
        /// and are not preserved. A comment marker counts only as the very first character, so " #
        /// x" is not kept as a header.
        /// </summary>
        private void parseSetupStream(StreamReader inputStream)
        {
            String line;
            int ii = 0;
            while ((line = inputStream.ReadLine()) != null)
            {
                if (line.Length > 0 && !line.StartsWith("!") && !line.StartsWith("#"))
                {
                    int equalPos = line.IndexOf('=');
                    if (equalPos < 0)
                    {
                        continue;
                    }
                    String key = line.Substring(0, equalPos).Trim();
                    String valueString = line.Substring(equalPos + 1, line.Length - equalPos - 1).Trim();
                    setValue(key, valueString);
                }
                else if (line.StartsWith("!") || line.StartsWith("#"))
                {
                    // Only the first 200 comment lines are stored. Further comment lines are still
                    // read but are discarded.
                    if (ii < configFileHeader.Length)
                    {
                        configFileHeader[ii++] = line;
                    }
                }
            }
            // Set even when the file has no comment lines, so an old header is cleared to zero
            // entries.
            numHeaderLines = ii;
        }

        /// <summary>
        /// Writes the header lines first, in their original order, then one "Key = value" line for
        /// each setting that differs from its default. Values are formatted with the current
        /// culture. For example, MaxConnectionAttempts at 25 produces "MaxConnectionAttempts = 25".
        /// At 20 the line is omitted, and the next read falls back to the default of 20.
        /// </summary>
        private void doWrite(StreamWriter setupOutputStream)
        {
            for (int ii = 0; ii < numHeaderLines; ii++)
            {
                setupOutputStream.WriteLine(configFileHeader[ii]);
            }
            // writeAll is false, so "|| writeAll" never forces a line. The output holds only the
            // non-default settings.
            bool writeAll = false;
            if (!serverRequestTimeoutMillis.Equals(serverRequestTimeoutMillis_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", SERVER_REQUEST_TIMEOUT_MILLIS, this.ServerRequestTimeoutMillis);
            }
 
            if (!timeUntilComplain.Equals(timeUntilComplain_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", TIME_UNTIL_COMPLAIN, this.TimeUntilComplain);
            }
            if (!timeUntilStopUpdateMins.Equals(timeUntilStopUpdateMins_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", TIME_UNTIL_STOP_UPDATE_MINS, this.TimeUntilStopUpdateMins);
            }
            if (!timeUntilStopUpdateSecs.Equals(timeUntilStopUpdateSecs_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", TIME_UNTIL_STOP_UPDATE_SECS, this.TimeUntilStopUpdateSecs);
            }
            // String.Compare orders null before "", so a null SecondaryServer is treated as
            // different and written as "SecondaryServer = " with an empty value. That line reads
            // back as "".
            if (String.Compare(this.SecondaryServer, secondaryServer_default) != 0 || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", SECONDARY_SERVER, this.SecondaryServer);
            }
            if (!maxConnectionAttemptsPerServer.Equals(maxConnectionAttemptsPerServer_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", MAX_CONNECTION_ATTEMPTS_PER_SERVER, this.MaxConnectionAttemptsPerServer);
            }
            if (!maxConnectionAttempts.Equals(maxConnectionAttempts_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", MAX_CONNECTION_ATTEMPTS, this.MaxConnectionAttempts);
            }
            if (!this.AllData.Equals(allData_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", ALL_DATA, this.AllData);
            }
            if (!this.AllTimes.Equals(allTimes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", ALL_TIMES, this.AllTimes);
            }
            if (!this.NoGap.Equals(noGap_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", NO_GAP, this.NoGap);
            }
            if (!this.GapFill.Equals(gapFill_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", GAP_FILL, this.GapFill);
            }
            if (!this.GapSpan.Equals(gapSpan_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", GAP_SPAN, this.GapSpan);
            }
            if (!this.LiveCalc.Equals(liveCalc_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", LIVE_CALC, this.LiveCalc);
            }
            // The date is formatted with the current culture's general date-and-time pattern and
            // read back by DateTime.Parse. The round trip therefore relies on the same culture
            // settings at read time.
            if (!this.ContinuationStartDate.Equals(this.continuationStartDate_default))
            {
                setupOutputStream.WriteLine("{0} = {1}", CONTINUATION_DATE_START, this.ContinuationStartDate);
            }
            // The setter only ever stores 0..40 or -1, so only a value in 0..40 reaches the file.
            if (!this.TimeZone.Equals(timeZone_default))
            {
                setupOutputStream.WriteLine("{0} = {1}", TIMEZONE, this.TimeZone);
            }
            if (String.Compare(this.CultureName, culture_default) != 0)
            {
                setupOutputStream.WriteLine("{0} = {1}", CULTURE, this.CultureName);
            }
            // Written as the enum name, such as ERROR or DEBUG, which typeParse's prefix matching
            // accepts on the next read.
            if (!this.LogLevel.Equals(logLevel_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", LOG_LEVEL, this.LogLevel);
            }
            if (!this.maxNewsStoriesPerWindow.Equals(maxNewsStoriesPerWindow_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", MAX_NEWS_STORIES_PER_WINDOW, this.maxNewsStoriesPerWindow);
            }
            if (!this.notFoundLookupIntervalMinutes.Equals(notFoundLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", NOT_FOUND_LOOKUP_INTERVAL_MINUTES, this.NotFoundLookupIntervalMinutes);
            }
            if (!this.pseudoLookupIntervalMinutes.Equals(pseudoLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", PSEUDO_LOOKUP_INTERVAL_MINUTES, this.PseudoLookupIntervalMinutes);
            }
            if (!this.qmacroOptLookupIntervalMinutes.Equals(qmacroOptLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", QMACRO_LOOKUP_INTERVAL_MINUTES, this.QmacroOptLookupIntervalMinutes);
            }
            if (!this.pseudoOptLookupIntervalMinutes.Equals(pseudoOptLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", PSEUDO_OPT_LOOKUP_INTERVAL_MINUTES, this.PseudoOptLookupIntervalMinutes);
            }
            if (!this.qmacroOptLookupIntervalMinutes.Equals(qmacroOptLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", QMACRO_OPT_LOOKUP_INTERVAL_MINUTES, this.QmacroOptLookupIntervalMinutes);
            }
            if (!this.xstatsLookupIntervalMinutes.Equals(xstatsLookupIntervalMinutes_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", XSTATS_LOOKUP_INTERVAL_MINUTES, this.XstatsLookupIntervalMinutes);
            }
            if (!this.multiFindIntervalMillis.Equals(multiFindIntervalMillis_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", MULTI_FIND_INTERVAL_MILLIS, this.MultiFindIntervalMillis);
            }
            if (String.Compare(this.BEQDefaultPrefix, beqDefaultPrefix_default) != 0 || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", BEQ_DEFAULT_PREFIX, this.BEQDefaultPrefix);
            }
            if (String.Compare(this.BEQDefaultOptionPrefix, beqDefaultOptionPrefix_default) != 0 || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", BEQ_DEFAULT_OPTION_PREFIX, this.BEQDefaultOptionPrefix);
            }
            if (!this.BEQMinimumBondNumber.Equals(beqMinimumBondNumber_default) || writeAll)
            {
                setupOutputStream.WriteLine("{0} = {1}", BEQ_MINIMUM_BOND_NUMBER, this.BEQMinimumBondNumber);
            }

        }

        /// <summary>
        /// Each call starts its own foreground thread and returns immediately.
        /// </summary>
        private void writeSetupFile()
        {
            Thread t = new Thread(threadedWriteSetupFile);
            t.Start();
        }

        /// <summary>
        /// Builds the whole text in memory for server storage, or streams it straight to the local
        /// file otherwise. Failures are logged, not thrown.
        /// </summary>
        private void threadedWriteSetupFile() 
        {
            String cfgFile = FullPathSetupFileName;
            if (FileSystemManager.ServerFileStorage)
            {
                try
                {
                    // The MemoryStream wraps a fixed 20 KB array and cannot grow. Output past that
                    // size throws NotSupportedException, which the catch below logs, and then no
                    // file is written.
                    byte[] bfr = new byte[20 * 1024];
                    MemoryStream memory = new MemoryStream(bfr, 0, bfr.Length, true, true);
                    using (StreamWriter setupOutputStream = new StreamWriter(memory))
                    {
                        doWrite(setupOutputStream);
                        // Flushing moves the writer's buffered text into the MemoryStream, so
                        // Position counts every byte before the empty check and the copy.
                        setupOutputStream.Flush();
                        // A position of 0 means there were no header lines and every setting was
                        // at its default. The method then returns without creating or writing the
                        // file and without raising the event.
                        if (memory.Position == 0)
                        {
                            return;
                        }
                        String response = null;
                        IAspenFile aspenFile = fileSystem.CreateFile(cfgFile, out response);
                        if (response != null)
                        {
                            log.Error("Failed to create <" + cfgFile + "> : " + response);
                            return;
                        }

                        // Copies only the bytes actually written. For example, 350 bytes of output
                        // produce a 350-byte array instead of the full 20 KB buffer.
                        byte[] newBfr = new byte[memory.Position];
                        Array.Copy(bfr, newBfr, newBfr.Length);
                        if (!aspenFile.WriteBytes(newBfr, out response))
                        {
                            log.Error("Failed to write <" + cfgFile + "> : " + response);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("Error writing config file <" + cfgFile + "> : " + e.Message, e);
                }
            }
            else
            {
                try
                {
                    // StreamWriter(path) creates or truncates the file and writes UTF-8. Unlike
                    // the server branch, this replaces the file even when doWrite writes nothing,
                    // which leaves an empty file.
                    using (StreamWriter setupOutputStream = new StreamWriter(cfgFile))
                    {
                        doWrite(setupOutputStream);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Error writing config file <" + cfgFile + "> : " + e.Message, e);
                }
            }
            // Raised after the local write whether or not it succeeded, and after server writes
            // that were not cut short by an early return.
            this.coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.GLOBAL_VARIABLES, null);
        }


        /// <summary>
        /// Public entry point for saving. It hands the work to the background write and returns
        /// immediately; any error appears only in the log.
        /// </summary>
        public void Commit()
        {
            writeSetupFile();
        }

        /// <summary>
        /// Accessors without validation: any long, including zero or negative, is stored as given.
        /// The other properties follow the same pattern, except TimeZone.
        /// </summary>
        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("ServerRequestTimeoutMillis.Description", typeof(GlobalConfig))]
        public long ServerRequestTimeoutMillis
        {
            get { return this.serverRequestTimeoutMillis; }
            set { this.serverRequestTimeoutMillis = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("TimeUntilComplain.Description", typeof(GlobalConfig))]
        public int TimeUntilComplain
        {
            get { return this.timeUntilComplain; }
            set { this.timeUntilComplain = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("TimeUntilStopUpdateMins.Description", typeof(GlobalConfig))]
        public int TimeUntilStopUpdateMins
        {
            get { return this.timeUntilStopUpdateMins; }
            set { this.timeUntilStopUpdateMins = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("TimeUntilStopUpdateSecs.Description", typeof(GlobalConfig))]
        public int TimeUntilStopUpdateSecs
        {
            get { return this.timeUntilStopUpdateSecs; }
            set { this.timeUntilStopUpdateSecs = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("SecondaryServer.Description", typeof(GlobalConfig))]
        public String SecondaryServer
        {
            get { return this.secondaryServer; }
            set { this.secondaryServer = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("MaxConnectionAttemptsPerServer.Description", typeof(GlobalConfig))]
        public int MaxConnectionAttemptsPerServer
        {
            get { return this.maxConnectionAttemptsPerServer; }
            set { this.maxConnectionAttemptsPerServer = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("MaxConnectionAttempts.Description", typeof(GlobalConfig))]
        public int MaxConnectionAttempts
        {
            get { return this.maxConnectionAttempts; }
            set { this.maxConnectionAttempts = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("AllData.Description", typeof(GlobalConfig))]
        public bool AllData
        {
            get { return this.allData; }
            set { this.allData = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("AllTimes.Description", typeof(GlobalConfig))]
        public bool AllTimes
        {
            get { return this.allTimes; }
            set { this.allTimes = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("NoGap.Description", typeof(GlobalConfig))]
        public bool NoGap
        {
            get { return this.noGap; }
            set { this.noGap = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("GapFill.Description", typeof(GlobalConfig))]
        public bool GapFill
        {
            get { return this.gapFill; }
            set { this.gapFill = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("GapSpan.Description", typeof(GlobalConfig))]
        public bool GapSpan
        {
            get { return this.gapSpan; }
            set { this.gapSpan = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("LiveCalc.Description", typeof(GlobalConfig))]
        public bool LiveCalc
        {
            get { return this.liveCalc; }
            set { this.liveCalc = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("ContinuationStartDate.Description", typeof(GlobalConfig))]
        public DateTime ContinuationStartDate
        {
            get { return this.continuationStartDate; }
            set { this.continuationStartDate = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("TimeZone.Description", typeof(GlobalConfig))]
        public int TimeZone
        {
            get { return this.timeZone; }
            // Accepts 0 through 40 inclusive. Anything else, for example 41 or -5, is replaced by
            // -1 instead of raising an error.
            set
            {
                if (value >= 0 && value <= 40)
                {
                    this.timeZone = value;
                }
                else
                {
                    this.timeZone = timeZone_default;
                }
            }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("CultureName.Description", typeof(GlobalConfig))]
        public string CultureName
        {
            get { return this.cultureName; }
            set { this.cultureName = value; }
        }

        /// <summary>
        /// Browsable(false) hides this property from property grids, while it is still read from
        /// and written to the setup file.
        /// </summary>
        [Browsable(false)]
        public LogLevel LogLevel
        {
            get { return this.logLevel; }
            set { this.logLevel = value; }
        }

        [LocalizableCategory("General", typeof(GlobalConfig)),
        LocalizableDescription("MaxNewsStoriesPerWindow.Description", typeof(GlobalConfig))]
        public int MaxNewsStoriesPerWindow
        {
            get { return this.maxNewsStoriesPerWindow; }
            set { this.maxNewsStoriesPerWindow = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("NotFoundLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int NotFoundLookupIntervalMinutes
        {
            get { return this.notFoundLookupIntervalMinutes; }
            set { this.notFoundLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("PseudoLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int PseudoLookupIntervalMinutes
        {
            get { return this.pseudoLookupIntervalMinutes; }
            set { this.pseudoLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("QmacroLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int QmacroLookupIntervalMinutes
        {
            get { return this.qmacroLookupIntervalMinutes; }
            set { this.qmacroLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("PseudoOptLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int PseudoOptLookupIntervalMinutes
        {
            get { return this.pseudoOptLookupIntervalMinutes; }
            set { this.pseudoOptLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("QmacroOptLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int QmacroOptLookupIntervalMinutes
        {
            get { return this.qmacroOptLookupIntervalMinutes; }
            set { this.qmacroOptLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("Server contract lookup", typeof(GlobalConfig)),
        LocalizableDescription("XstatsLookupIntervalMinutes.Description", typeof(GlobalConfig))]
        public int XstatsLookupIntervalMinutes
        {
            get { return this.xstatsLookupIntervalMinutes; }
            set { this.xstatsLookupIntervalMinutes = value; }
        }

        [LocalizableCategory("MultiFind Interval", typeof(GlobalConfig)),
        LocalizableDescription("MultiFindIntervalMillis.Description", typeof(GlobalConfig))]
        public int MultiFindIntervalMillis
        {
            get { return this.multiFindIntervalMillis; }
            set { this.multiFindIntervalMillis = value; }
        }

        [LocalizableCategory("Bridge feed configuration", typeof(GlobalConfig)),
        LocalizableDescription("BEQDefaultPrefix.Description", typeof(GlobalConfig))]
        public String BEQDefaultPrefix
        {
            get { return this.beqDefaultPrefix; }
            set { this.beqDefaultPrefix = value; }
        }

        [LocalizableCategory("Bridge feed configuration", typeof(GlobalConfig)),
        LocalizableDescription("BEQDefaultOptionPrefix.Description", typeof(GlobalConfig))]
        public String BEQDefaultOptionPrefix
        {
            get { return this.beqDefaultOptionPrefix; }
            set { this.beqDefaultOptionPrefix = value; }
        }

        [LocalizableCategory("Bridge feed configuration", typeof(GlobalConfig)),
        LocalizableDescription("BEQMinimumBondNumber.Description", typeof(GlobalConfig))]
        public int BEQMinimumBondNumber
        {
            get { return this.beqMinimumBondNumber; }
            set { this.beqMinimumBondNumber = value; }
        }

        /// <summary>
        /// Returns false for null or for objects of another type. Otherwise it compares the
        /// settings one by one and stops at the first difference. coreMain and the captured header
        /// lines do not take part in the comparison.
        /// </summary>
        public override bool Equals(Object obj)
        {
            GlobalConfig that = obj as GlobalConfig;
            if (that == null)
            {
                return false;
            }
            if (ServerRequestTimeoutMillis.Equals(that.ServerRequestTimeoutMillis)
                && TimeUntilComplain.Equals(that.TimeUntilComplain)
                && TimeUntilStopUpdateMins.Equals(that.TimeUntilStopUpdateMins)
                && TimeUntilStopUpdateSecs.Equals(that.TimeUntilStopUpdateSecs)
                && SecondaryServer.Equals(that.SecondaryServer)
                && MaxConnectionAttemptsPerServer.Equals(that.MaxConnectionAttemptsPerServer)
                && MaxConnectionAttempts.Equals(that.MaxConnectionAttempts)
                && AllData.Equals(that.AllData)
                && AllTimes.Equals(that.AllTimes)
                && NoGap.Equals(that.NoGap)
                && GapFill.Equals(that.GapFill)
                && GapSpan.Equals(that.GapSpan)
                && LiveCalc.Equals(that.LiveCalc)
                && ContinuationStartDate.Equals(that.ContinuationStartDate)
                && TimeZone.Equals(that.TimeZone)
                && CultureName.Equals(that.CultureName)
                && LogLevel.Equals(that.LogLevel)
                && maxNewsStoriesPerWindow.Equals(that.maxNewsStoriesPerWindow)
                && NotFoundLookupIntervalMinutes.Equals(that.NotFoundLookupIntervalMinutes)
                && PseudoLookupIntervalMinutes.Equals(that.PseudoLookupIntervalMinutes)
                && QmacroOptLookupIntervalMinutes.Equals(that.QmacroOptLookupIntervalMinutes)
                && PseudoOptLookupIntervalMinutes.Equals(that.PseudoOptLookupIntervalMinutes)
                && QmacroOptLookupIntervalMinutes.Equals(that.QmacroOptLookupIntervalMinutes)
                && XstatsLookupIntervalMinutes.Equals(that.XstatsLookupIntervalMinutes)
                && MultiFindIntervalMillis.Equals(that.MultiFindIntervalMillis)
                && BEQDefaultPrefix.Equals(that.BEQDefaultPrefix)
                && BEQDefaultOptionPrefix.Equals(that.BEQDefaultOptionPrefix)
                && BEQMinimumBondNumber.Equals(that.BEQMinimumBondNumber))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion
    }
}
