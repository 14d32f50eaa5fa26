/*
 * Boots the core library once per process through the static Instance. The constructor names the
 * thread, sets the culture, creates CoreMain, wires the file system and preferences to it, and
 * queues Init on CoreMain's CoreDQ. Init reads configuration and sets up logging, culture,
 * localized strings and news categories. It then creates optional managers from other assemblies
 * by name and calls each one's UberInit method, and sets CoreMain.InitComplete at the end even
 * after errors. The class also keeps a bounded buffer of console messages and forwards accessors
 * to CoreMain's services.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Reflection;

using SelreVel.Logging;
using SelreVel.ApplicationModel;
using SelreVel.Core.API.Config;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.News;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.ClientData;
using SelreVel.IO;
using Nap;

namespace SelreVel.Core.API.Main
{
    public class UberMgr : IAspenDisposable
    {
        public readonly static string ControlThreadName = "Control";

        /// <summary>
        /// Created by the type initializer, so the thread that first touches UberMgr runs the
        /// constructor, and that thread is the one checked for STA.
        /// </summary>
        public readonly static UberMgr Instance = new UberMgr();

        /// <summary>
        /// Name of the method that Init looks up on each manager created by reflection.
        /// </summary>
        public const string InitMethod = "UberInit";

        CultureInfo uiCultureInfo;
        CoreMain coreMain;

        ProductType productType;
        bool batsLookup;

        /// <summary>
        /// Filled by CreateObject, and Init walks it in creation order.
        /// </summary>
        List<object> initManagerList;			//  all managers which require UberInit calls.

        private object alarmManager;
        private object chartTextManager;
        private object formulaMgr;
        private object worksheetMgr;

        private UberMgr()
        {
            // Always true here, so Init is always queued.
            bool doStartup = true;
            // Only an STA thread is treated as the control thread and named; both branches take
            // the culture from the current thread.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == ApartmentState.STA
                && !InDesigner())
            {
                if (System.Threading.Thread.CurrentThread.Name == null)
                {
                    System.Threading.Thread.CurrentThread.Name = ControlThreadName;
                }
                SetCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            }
            else
            {
                SetCulture(System.Threading.Thread.CurrentThread.CurrentCulture.Name);
                log.Error("UberMgr not created on control thread.  CultureInfo may be wrong!");
            }
            SetupExceptionHandling();

            // The file-system and client-data wiring below reads from coreMain, so coreMain must
            // be created first.
            coreMain = new CoreMain(doStartup, null);
            FileSystemManager.Instance.ClientDataHandler = coreMain.ClientDataHandler;
            FileSystemManager.Instance.RemoteFileSystem = coreMain.FileSystem;
            Defaults.FileSystem = coreMain.FileSystem;
            PreferencesFactory.initBeltaLiaPreferencesNode(coreMain.ClientDataHandler);

            initManagerList = new List<object>();

            productType = ProductType.OfficeAddin;
            batsLookup = false;

            if (doStartup)
            {
                // Init is handed to the queue with this as sender and no parameters instead of
                // being called here.
                coreMain.CoreDQ.Enqueue(Init, this, null);
            }
        }

        // Create other managers, which are referenced lower in the class library.
        private void Init(IAspenDisposable sender, object parms)
        {
            try
            {
                InitCoreManagers();
                CreateManagersUsingReflection();
                // Each manager is initialized inside its own try, so a failing UberInit is logged
                // and the remaining managers still run.
                foreach (object obj in initManagerList)
                {
                    Type objType = null;
                    try
                    {
                        objType = obj.GetType();
                        // Matches a public or non-public instance method of that name and invokes
                        // it with no arguments; a manager without one is skipped silently.
                        MethodInfo mi = objType.GetMethod(InitMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                        if (mi != null)
                        {
                            mi.Invoke(obj, null);
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Can't init:" + objType.ToString(), e);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Can't init:", e);
            }
            finally
            {
                // Set in finally, so InitComplete becomes true even when setup threw.
                coreMain.InitComplete = true;
            }
        }

        void SetupLogging()
        {
            try
            {
                // The level comes from GlobalConfig, so this must run after configuration is read.
                LogManager.DefaultLogLevel = GlobalConfig.LogLevel;
                AddConsoleAppenders();
            }
            catch (Exception e)
            {
                // Logging may not be working at this point, so the error goes to the console.
                Console.WriteLine("Error setting up logging:" + e);
            }
        }

        void AddConsoleAppenders() {
        }
        public const int MAX_CONSOLE_LINES = 200;
        List<string> consoleMsgs = new List<string>();
        public string[] ConsoleMessages
        {
            get
            {
                // Returns a copy, so callers can't change the buffer through the array.
                var consoleMessagesCopy = new string[consoleMsgs.Count];
                consoleMsgs.CopyTo(consoleMessagesCopy, 0);
                return consoleMessagesCopy;
            }
        }
        internal void AddConsoleMessage(string s)
        {
            lock (consoleMsgs)
            {
                // Keeps at most MAX_CONSOLE_LINES entries: with 200 stored, the oldest is removed
                // before the new one is added, so the count stays at 200.
                if (consoleMsgs.Count >= MAX_CONSOLE_LINES)
                {
                    consoleMsgs.RemoveAt(0);
                }
                consoleMsgs.Add(s);

            }
            // Raised after the lock is released, so handlers don't run while consoleMsgs is
            // locked.
            GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONSOLE_MSG, new ConsoleMsgEventArgs(s));
        }

        void SetupExceptionHandling()
        {
        }

        void SystemExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            log.Error("Unhandled exception:", e);
        }

        public CultureInfo UICultureInfo
        {
            get { return uiCultureInfo; }
            set
            {
                // Only the name is used, so SetCulture rebuilds the culture and any custom
                // settings on the passed object are dropped.
                SetCulture(value.Name);
            }
        }
        
        public string UICultureName
        {
            get { return uiCultureInfo.Name; }
            set
            {
                SetCulture(value);
            }
        }

        void SetCulture(string cultureName)
        {
            try
            {
                // CreateSpecificCulture maps a neutral name to a specific culture, e.g. "en" to
                // en-US, and throws for an unknown name; the catch logs that as a warning and
                // keeps the previous culture.
                if (CultureInfo.CreateSpecificCulture(cultureName) == null)
                {
                    log.Warn("Can't set culture to: " + cultureName);
                    return;
                }
                // Clone gives a writable copy, so NumberFormat can be replaced with the price
                // format without changing the shared culture.
                uiCultureInfo = (CultureInfo.CreateSpecificCulture(cultureName).Clone() as CultureInfo);
                uiCultureInfo.NumberFormat = PriceNumberFormat();
                SetThreadCultureToCoreCulture();
            }
            catch (Exception e)
            {
                log.Warn("Error setting culture: " + e.Message);
            }
        }

        // A method of its own, so that where AspenPrice's type cannot load (no WPF under Mono) the
        // failure is caught above instead of stopping the UberMgr constructor.
        static NumberFormatInfo PriceNumberFormat()
        {
            return AspenPrice.AspenPriceNumberFormat;
        }

        public void SetThreadCultureToCoreCulture()
        {
            try
            {
                // Applies the core culture to the calling thread only; other threads keep their
                // own.
                Thread.CurrentThread.CurrentUICulture = uiCultureInfo;
                Thread.CurrentThread.CurrentCulture = uiCultureInfo;
            }
            catch (Exception e)
            {
                log.Warn("Error setting to core culture: " + e.Message);
            }
        }
        // Some classes expose function which can deadlock when called from the designer.
        public static bool InDesigner()
        {
            return false;
        }
        // Logging, culture, core services and news categories
        void InitCoreManagers()
        {
            // The local setup file is read only when file storage is not on the server.
            if (!FileSystemManager.ServerFileStorage)
            {
                GlobalConfig.readSetupFile();
            }

            SetupLogging();

            string cfg = GlobalConfig.CultureName;
            // An empty configured culture keeps the culture chosen in the constructor.
            if (cfg != "")
            {
                UICultureName = cfg;
            }

            // Forces INFO for this logger so the culture and version lines are written whatever
            // the configured level, then restores the previous level.
            LogManager.SetLogLevel(this, LogLevel.INFO);
            string displayStr = UICultureInfo.NativeName;
            if (!UICultureInfo.EnglishName.Equals(displayStr))
            {
                displayStr = displayStr + ", " + UICultureInfo.EnglishName;
            }

            log.Info("UICulture:" + displayStr);
            log.Info(CoreMain.AGCoreVersion + " " + CoreMain.GetLocalizedString("CoreMain.Description"));			// UICulture must be set before calling this!!
            LogManager.RestoreLogLevel(this);

            CoreMain.BuildLocalizedStrings();

            CoreMain.SetupHelpFile();
            coreMain.Init();

            NewsMessageHandler.InitNewsCategories();
        }

        // don't want to reference AGFormula or AGWorkstation...
        void CreateManagersUsingReflection()
        {
            try
            {
                // CreateObject logs and returns null when a type can't be resolved, so a missing
                // assembly leaves its field null and the rest continue. An exception from a
                // manager's constructor ends this sequence instead, leaving the later fields null.
                alarmManager = CreateObject("AGAlarmManager", "AGAlarmManager.AlarmManager");
                chartTextManager = CreateObject("AGChartText","AGChartText.ChartTextManager");
                formulaMgr = CreateObject("SelreVel.Formulas", "SelreVel.Formulas.FormulaManager");
                worksheetMgr = CreateObject("AGWorkstation", "Workstation.WorksheetManager");
            }
            catch (Exception e)
            {
                log.Error("Can't create all instances", e);
            }
        }

        object CreateObject(string assemblyName, string moduleName)
        {
            // Builds an assembly-qualified name such as "AGChartText.ChartTextManager,
            // AGChartText".
            string assemblyResolveName = moduleName + ", " + assemblyName;

            Type objType = null;
            try
            {
                // throwOnError is true, so an unresolvable name reaches the catch as an exception.
                objType = Type.GetType(assemblyResolveName, true);
            }
            catch (Exception e)
            {
                log.Error("Can't create type:" + assemblyResolveName + ", " + e.Message);
                return null;
            }
            if (objType == null)
            {
                log.Error("Can't create type:" + assemblyResolveName);
                return null;
            }

            // The true argument allows a non-public parameterless constructor to be used.
            object newObj = Activator.CreateInstance(objType, true);
            if (newObj == null)
            {
                log.Error("Can't create instance:" + assemblyResolveName);
                return null;
            }
            // Registered here so that Init later calls the manager's UberInit.
            initManagerList.Add(newObj);
            return newObj;
        }

        public CoreMain CoreMain
        {
            get { return coreMain; }
            internal set { coreMain = value; }
        }

        /// <summary>
        /// These accessors forward to coreMain and need it to be set.
        /// </summary>
        public GlobalConfig GlobalConfig { get { return coreMain.GlobalConfig; } }

        public TimeKeeper TimeKeeper { get { return coreMain.TimeKeeper; } }

        public GlobalEvents GlobalEvents { get { return coreMain.GlobalEvents; } }

        public ClientDataHandler ClientDataHandler { get { return coreMain.ClientDataHandler; } }

        public ProductType ProductType
        {
            get { return productType; }
            set { productType = value; }
        }

        public bool BATSLookup
        {
            get { return batsLookup; }
            set { batsLookup = value; }
        }

        /// <summary>
        /// An instance field initializer runs before the constructor body, so the constructor can
        /// already log.
        /// </summary>
        ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public object AlarmManager
        {
            get { return alarmManager; }
        }

        public object FormulaMgr
        {
            get { return formulaMgr; }
        }

        public object WorksheetMgr
        {
            get { return worksheetMgr; }
        }

        public object ChartTextManager
        {
            get { return chartTextManager; }
        }

        /// <summary>
        /// The singleton is never torn down: IsDisposed is always false and Dispose does nothing.
        /// </summary>
        public bool IsDisposed { get { return false; } } // don't dispose this..

        public void Dispose() { }
    }
}
