using CefSharp;
using CefSharp.WinForms;
using CommandLine;
using mellaRex;
using BrareLor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace velritix
{
    /// <summary>
    /// Form1's main part: its fields, the start (Form1_Load with the browser set-up), the config,
    /// the gates and the screen methods that the other Form1 parts call.
    /// </summary>
    public partial class Form1 : Form
    {
        public const string FN_HANDLENATIVEEVENT = "handleNativeEvent";
        // The real keys are not in the tree; these stand where they were.
        private const string ENCODE_KEY = "ENCODE_KEY_PLACEHOLDER";
        private const string ASPEN_KEY = "ASPEN_KEY_PLACEHOLDER";
        private static readonly char[] _char = "CHAR_SET_PLACEHOLDER".ToCharArray();
        private const string WORKSPACE_FILE = "workspace.json";

        // Minutes in the background before a dropped connection counts as a session time-out;
        // the page sets it with AutoSessionTimeout.
        private static double SESSION_TIME_OUT_LIMIT = 30;

        private System.ComponentModel.IContainer components = null;
        private NotifyIcon notifyCtrl;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem newScreenToolStripMenuItem, controlAPIToolStripMenuItem, reloadToolStripMenuItem, showCaptionToolStripMenuItem,
            fullScreenToolStripMenuItem, alwaysOnTopToolStripMenuItem, sendToToolStripMenuItem, logToolStripMenuItem, logfileToolStripMenuItem,
            debugKeyToolStripMenuItem, overrideConfigToolStripMenuItem, tSEToolStripMenuItem, notOvrrideTSEToolStripMenuItem, tseDelayToolStripMenuItem,
            tseliteToolStripMenuItem, disabledTSEToolStripMenuItem, showDataSourceToolStripMenuItem, devToolsToolStripMenuItem, mainURLSchemeToolStripMenuItem,
            generateURLSchemeToolStripMenuItem, decryptURLSchemeToolStripMenuItem, proxySettingsToolStripMenuItem, switchServertoolStripMenuItem,
            phoneToolStripMenuItem, tabletToolStripMenuItem, serverSettingsToolStripMenuItem, ServerManamentToolStripMenuItem, aAAPermissionToolStripMenuItem,
            ffLibraryToolStripMenuItem, liteFFPermisionToolStripMenuItem, plusFFPermissionToolStripMenuItem, proFFPermissionToolStripMenuItem,
            fileManagerToolStripMenuItem, notifcationLogToolStripMenuItem, marketScreenToolStripMenuItem, volumeAtPriceToolStripMenuItem,
            pSIMSToolStripMenuItem, notificationToolStripMenuItem, silToolStripMenuItem, datafileToolStripMenuItem, phoneModeToolStripMenuItem,
            rotateScreenToolStripMenuItem, SysInfoToolStripMenuItem, AutomaticUpdateToolStripMenuItem, helpToolStripMenuItem, aboutToolStripMenuItem,
            exitApplicationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1, toolStripSeparator2, toolStripSeparator3, toolStripSeparator4, toolStripSeparator5,
            toolStripSeparator6, toolStripMenuItem1, servermanagementToolStripMenuItem, phoneoolStripMenuItem;
        private System.Windows.Forms.Timer timer1;

        private ChromiumWebBrowser _browser;
        private JsHandler _jsHandler;
        private RequestHandler _reqHandler;
        private DownloadHandler _downloadHandler;
        private ClientSession _cs;
        private InformationDevice _informationDevice = new InformationDevice();
        private LogFrm _logFrm;
        private AAAPermissionForm _aaaPermissionFrm;
        private FFLibraryForm _ffLibraryForm;
        private SILForm _silFrm;
        private NotificationLogForm _notificationLogFrm;
        private MarketScreenServiceForm _marketScreenForm;
        private PSIMSForm _psimsForm;
        private FormVAPClient _vapClientFrm;
        private FileManagerForm _fileMngFrm;
        private List<ScreenForm> _lstOfForm = new List<ScreenForm>();
        private Dictionary<string, FileServiceRequest> _lstOfFileServiceCommand = new Dictionary<string, FileServiceRequest>();

        private Queue<string> _qOfJSONMsg = new Queue<string>();
        private Queue<string> _qChartMsg = new Queue<string>();
        private AutoResetEvent _signalSendMsgToWSA = new AutoResetEvent(false);
        private AutoResetEvent _waitSaveScreenSignal = new AutoResetEvent(false);
        private Thread _tSendMessageToWSA;
        private readonly object _LOCK_SHOW_SERVER_SETTING = new object();
        private Random random = new Random();
        private CultureInfo _enUS = new CultureInfo("en-US");

        private string _currentURL = "", _prevURL = "", _strLogPath, _strLogForWebAdmin, _OrientationMode = "all";
        private string _wrMessage, _wsMessage, _jrMessage, _jsMessage;
        private int _JRPacketCounter, _JRLengthCounter, _JSPacketCounter, _JSLengthCounter;
        internal static int _WRPacketCounter, _WRLengthCounter, _WSPacketCounter, _WSLengthCounter;
        private int _nCountTimeFailedToGetWebReqQueue, _nMaxCountTimeFailedToGetWebReqQueue = 16, _CounterClickForInitlogConsole;
        private DateTime _DTFirstClick = DateTime.MinValue, _timeSinceBackground = DateTime.MinValue;
        private bool _isFirstLogin = true, _isConnected, _IsAppLogging = true, _AutoSessionTimeout, _checkInterNetFirstTimeForRetry = true;
        private bool _isAppExit, isAppTerminated, isDragging, _isLogFileEnable;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(int hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            string strValue = null;
            if (ReadConfig("URL", ref strValue) && !string.IsNullOrEmpty(strValue))
                _DefaultURL = strValue;
            ReadConfig("WSAServer", ref _WSAServer);
            ReadConfig("JACCServer", ref _JACCServer);
            Parser.Default.ParseArguments<Options>(Environment.GetCommandLineArgs().Skip(1)).WithParsed(o =>
            {
                if (!string.IsNullOrEmpty(o.SSO))
                    _DefaultURL += (_DefaultURL.Contains("?") ? "&" : "?") + "SSO=" + Uri.EscapeDataString(o.SSO);
            });

            _isPhoneMode = ReadConfigBool("PhoneMode");
            phoneModeToolStripMenuItem.Checked = _isPhoneMode;
            rotateScreenToolStripMenuItem.Enabled = _isPhoneMode;
            if (_isPhoneMode)
            {
                MinimumSize = new Size(0, 0);
                WindowState = FormWindowState.Normal;
                Size = new Size(_defaultPhoneWidth, _defaultPhoneHeight);
            }
            showCaptionToolStripMenuItem.Checked = !ReadConfig("ShowCaption", ref strValue) || ReadConfigBool("ShowCaption");
            ShowHideFormCaption();
            alwaysOnTopToolStripMenuItem.Checked = TopMost = ReadConfigBool("AlwaysOnTop");
            fullScreenToolStripMenuItem.Checked = ReadConfigBool("FullScreen");
            if (fullScreenToolStripMenuItem.Checked)
                FullScreenMode();
            strValue = "";
            ReadConfig("TSESetting", ref strValue);
            tseliteToolStripMenuItem.Checked = strValue == "lite";
            tseDelayToolStripMenuItem.Checked = strValue == "delay";
            disabledTSEToolStripMenuItem.Checked = strValue == "disabled";
            notOvrrideTSEToolStripMenuItem.Checked = !(tseliteToolStripMenuItem.Checked || tseDelayToolStripMenuItem.Checked || disabledTSEToolStripMenuItem.Checked);
            _isLogFileEnable = logfileToolStripMenuItem.Checked = ReadConfigBool("LogFileEnable");
            ReadMainScreen();

            initLogConsole();
            SetDefaultConsoleTable();

            _informationDevice.VersionOS = Environment.OSVersion.VersionString;
            _informationDevice.DeviceName = Environment.MachineName;
            _informationDevice.TypeDevice = _isPhoneMode ? "Phone" : "Desktop";
            _informationDevice.TypeConnection = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? "Online" : "Offline";
            _informationDevice.AppVersion = Application.ProductVersion;
            _informationDevice.BuildVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(Application.StartupPath));
                _informationDevice.FreeSpace = drive.AvailableFreeSpace.ToString();
                _informationDevice.TotalSpace = drive.TotalSize.ToString();
            }
            catch (Exception)
            {
            }

            _reqHandler = new RequestHandler();
            _reqHandler._eOnBeforeBrowse += (browser, request, isRedirect) => { LogForApp("Browse: " + request.Url); return false; };
            _reqHandler._eOnDebugKeyResponse += strDebugKey => ControlApplicationAPIFromWeb("OverrideDebugKey", strDebugKey);
            _downloadHandler = new DownloadHandler();
            _downloadHandler._evtDownloadFileComplete += item => LogForApp("Download complete: " + item.FullPath);

            _browser = new ChromiumWebBrowser(_DefaultURL);
            _browser.Dock = DockStyle.Fill;
            MenuHandler menuHandler = new MenuHandler();
            menuHandler.cmuMenu = contextMenuStrip1;
            menuHandler.owner = this;
            _browser.MenuHandler = menuHandler;
            _browser.RequestHandler = _reqHandler;
            _browser.LifeSpanHandler = new LifeSpanHandler();
            _browser.DownloadHandler = _downloadHandler;
            _browser.BrowserSettings.BackgroundColor = ScreenForm.ColorToUInt(Color.Black);
            _browser.FrameLoadEnd += _browser_FrameLoadEnd;
            _jsHandler = new JsHandler(this, _browser, RecieveMsgFromWeb);
            _jsHandler._evtGetMessage += GetNotifyQuoteMessage;
            _browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;
            _browser.JavascriptObjectRepository.ResolveObject += (s, ev) =>
            {
                if (ev.ObjectName == "Legacy")
                    ev.ObjectRepository.Register("callBackObj", _jsHandler, isAsync: false, options: null);
            };
            Controls.Add(_browser);

            _tSendMessageToWSA = new Thread(jsonToObjectFromWeb) { IsBackground = true, Name = "jsonToObjectFromWeb" };
            _tSendMessageToWSA.Start();
        }

        /// <summary>
        /// Answers the page's poll when its message queue is empty: one pending symbol of the session's
        /// quote table as a NotifyQuoteSymbol, nothing once the table is empty.
        /// </summary>
        private void GetNotifyQuoteMessage(ref string strMsg)
        {
            if (_cs == null || _cs.Server == null || _cs.Server._quoteNotifyTable.Count() == 0)
                return;
            NotifyQuoteSymbol notify = null;
            _cs.Server._quoteNotifyTable.GetNotifyQuoteMessage(ref notify);
            notify.ClientSessionID = _cs.Server._quoteNotifyTable._ClientID;
            string strError = null;
            strMsg = "{ \"key\": \"" + FN_HANDLENATIVEEVENT + "\", \"msg\": " + JSONTools.ObjectToJSON(notify, ref strError, true) + " }";
        }

        private void Form1_LocationChanged(object sender, EventArgs e)
        {
            if (fullScreenToolStripMenuItem.Checked && WindowState != FormWindowState.Minimized && Bounds != Screen.FromControl(this).Bounds)
                FullScreenMode();
        }

        private void OnFormClosed()
        {
            UnsubscribeSystemEvents();
        }

        /// <summary>
        /// Reads an appSettings key, from the per-user copy that WriteConfig writes when there is one,
        /// else from the exe's config. The value is left as it is when the key is absent.
        /// </summary>
        private bool ReadConfig(string strKey, ref string strValue)
        {
            try
            {
                string strUserConfig = Path.Combine(Path.Combine(_strAppDataPath, "bin"), Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
                KeyValueConfigurationElement element = null;
                if (File.Exists(strUserConfig))
                    element = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = strUserConfig }, ConfigurationUserLevel.None).AppSettings.Settings[strKey];
                string value = element != null ? element.Value : ConfigurationManager.AppSettings[strKey];
                if (value == null)
                    return false;
                strValue = value;
                return true;
            }
            catch (ConfigurationErrorsException)
            {
                return false;
            }
        }

        private bool ReadConfigBool(string strKey)
        {
            string strValue = null;
            bool bValue;
            ReadConfig(strKey, ref strValue);
            return bool.TryParse(strValue, out bValue) && bValue;
        }

        private void SaveConfig(string strKey, string strValue)
        {
            WriteConfig(strKey, strValue);
        }

        /// <summary>Developer mode: a debug key has been set.</summary>
        private bool IsBackDoor()
        {
            return !string.IsNullOrEmpty(_strDebugKeySetting);
        }

        public static bool IsAdmin()
        {
            try
            {
                return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Icon GetAppIcon()
        {
            return Properties.Resources.ProductionIcon;
        }

        /// <summary>This device's ID, made once and kept in the registry.</summary>
        public static string APPID
        {
            get
            {
                string strID = Utilities.ReadRegistryKey("APPID");
                if (string.IsNullOrEmpty(strID))
                {
                    strID = Guid.NewGuid().ToString("N").ToUpper();
                    Utilities.WriteRegistry("APPID", strID);
                }
                return strID;
            }
        }

        private void SetFormText(string strText)
        {
            Text = strText;
        }

        private void setThreadSessionTimeout(AutoSessionTimeout asapNotice)
        {
            _AutoSessionTimeout = asapNotice.isExpire;
            _timeSinceBackground = DateTime.Now.ToUniversalTime();
            if (asapNotice.Timeout > 0)
                SESSION_TIME_OUT_LIMIT = asapNotice.Timeout;
        }

        private void showBalloon(string strTitle, string strBody, string strIconURL, string strMode, int nTimeToShowInMS, string strState)
        {
            if (strMode != "Always" && ContainsFocus)
                return;
            NotifyIcon notify = new NotifyIcon();
            notify.Icon = GetAppIcon();
            notify.Tag = strState;
            notify.BalloonTipTitle = strTitle;
            notify.BalloonTipText = string.IsNullOrEmpty(strBody) ? " " : strBody;
            notify.BalloonTipClicked += notifyCtrl_Click;
            notify.Visible = true;
            notify.ShowBalloonTip(nTimeToShowInMS);
        }

        /// <summary>Hands a reply to the open dialog that sent its request; true when one took it.</summary>
        private bool ProcessDialogResponse(BaseAspenMessage msg)
        {
            BlackboxResponse bbResp = msg as BlackboxResponse;
            if (bbResp != null)
                return (_ffLibraryForm != null && _ffLibraryForm.ProcessResponse(bbResp)) || (_vapClientFrm != null && _vapClientFrm.ProcessResponse(bbResp))
                    || (_notificationLogFrm != null && _notificationLogFrm.ProcessResponse(bbResp)) || (_marketScreenForm != null && _marketScreenForm.ProcessResponse(bbResp))
                    || (_psimsForm != null && _psimsForm.ProcessResponse(bbResp));
            FileServiceResponse fsResp = msg as FileServiceResponse;
            return fsResp != null && _fileMngFrm != null && _fileMngFrm.ProcessFileServiceResponse(fsResp);
        }

        #region Screens
        private ScreenForm FindForm(string strFormID)
        {
            return _lstOfForm.FirstOrDefault(f => f.WindowsState.FormID == strFormID);
        }

        private void CreateNewScreen(string strTitle, string strFormID, string strURL, Rectangle rect, FormWindowState state, bool isFullScreen, bool isAlwaysOnTop)
        {
            Invoke((MethodInvoker)(() =>
            {
                ScreenForm frm = FindForm(strFormID);
                if (frm == null)
                {
                    frm = new ScreenForm();
                    frm.Text = strTitle;
                    frm.Icon = GetAppIcon();
                    frm.SetWindowState(new WindowsState { FormID = strFormID, URL = strURL, WindowPosition = rect, WindowState = state, FullScreen = isFullScreen, AlwaysOnTop = isAlwaysOnTop });
                    frm.InitBrowser(_reqHandler, _downloadHandler, _jsHandler);
                    frm._eOnCloseForm += OnCloseForm;
                    frm._eOnClosingForm += OnClosingForm;
                    _lstOfForm.Add(frm);
                }
                frm.Show();
                frm.Activate();
            }));
        }

        private void OnCloseForm(string strFormID)
        {
            _lstOfForm.RemoveAll(f => f.WindowsState.FormID == strFormID);
            NotifyCommonEvent("onCloseForm", strFormID);
        }

        /// <summary>The page is asked; it closes the screen (or all, for an empty ID) through the control API.</summary>
        private void OnClosingForm(string strFormID)
        {
            NotifyCommonEvent("onClosingForm", strFormID);
        }

        private void NotifyCommonEvent(string strEvent, string strFormID)
        {
            ExecuteJSFunction(@"NotifyCommonEvent(""" + strEvent + @""",'{""formId"": """ + System.Web.HttpUtility.JavaScriptStringEncode(strFormID) + @"""}')");
        }

        private void CloseFormByID(string strFormID)
        {
            Invoke((MethodInvoker)(() =>
            {
                ScreenForm frm = FindForm(strFormID);
                if (frm == null)
                    return;
                frm._isForceCloseForm = true;
                frm.Close();
            }));
        }

        private void CloseAllForm()
        {
            Invoke((MethodInvoker)(() =>
            {
                foreach (ScreenForm frm in _lstOfForm.ToArray())
                {
                    frm._isForceCloseForm = true;
                    frm.Close();
                }
            }));
        }

        private void SetFormTitle(string strFormID, string strTitle)
        {
            BeginInvoke((MethodInvoker)(() =>
            {
                ScreenForm frm = FindForm(strFormID);
                if (frm != null)
                    frm.Text = strTitle;
            }));
        }

        private void SendSymbolToForm(string strFormID, string strSymbol)
        {
            BeginInvoke((MethodInvoker)(() =>
            {
                ScreenForm frm = FindForm(strFormID);
                if (frm != null)
                    frm.UpdateSymbol(strSymbol);
            }));
        }

        private void BrintToFrontForm(string strFormID)
        {
            BeginInvoke((MethodInvoker)(() =>
            {
                ScreenForm frm = FindForm(strFormID);
                if (frm == null)
                    return;
                if (frm.WindowState == FormWindowState.Minimized)
                    frm.WindowState = frm.WindowsState.WindowState;
                frm.BringToFront();
                frm.Activate();
            }));
        }

        /// <summary>The open screens with their current place and state, as JSON.</summary>
        private string GetWorkspace()
        {
            WindowsStates states = new WindowsStates();
            foreach (ScreenForm frm in _lstOfForm)
            {
                WindowsState ws = frm.WindowsState;
                ws.WindowState = frm.WindowState;
                ws.WindowPosition = frm.WindowState == FormWindowState.Normal ? frm.DesktopBounds : frm.RestoreBounds;
                ws.FullScreen = frm.fullScreenToolStripMenuItem.Checked;
                ws.AlwaysOnTop = frm.alwaysOnTopToolStripMenuItem.Checked;
                states.AddWindow(ws);
            }
            return JsonConvert.SerializeObject(states);
        }

        /// <summary>Asks the server for the saved workspace; ProcessDownloadFile opens its screens.</summary>
        private void LoadDataWorkspaceFromServer()
        {
            if (_cs == null || _cs.Server == null)
                return;
            ClientDataGetFileRequest req = new ClientDataGetFileRequest();
            req.ID = Guid.NewGuid().ToString("N");
            req.ClientSessionID = _cs.ClientID;
            req.Branch = 0;
            req.Filename = WORKSPACE_FILE;
            _lstOfFileServiceCommand.Add(req.ID, new FileServiceRequest { FileOperation = FileServiceOperation.DownloadFile });
            string strError = null;
            _qOfJSONMsg.Enqueue(JSONTools.ObjectToJSON(req, ref strError, true));
            _signalSendMsgToWSA.Set();
        }

        private void ProcessDownloadFile(FileServiceResponse msg, FileServiceRequest fsReq)
        {
            if (!msg.Success || string.IsNullOrEmpty(msg.Data))
                return;
            WindowsStates states = JsonConvert.DeserializeObject<WindowsStates>(msg.Data);
            if (states == null || states.WindowsState == null)
                return;
            foreach (WindowsState ws in states.WindowsState)
                CreateNewScreen(ws.FormID, ws.FormID, ws.URL, ws.WindowPosition, ws.WindowState, ws.FullScreen, ws.AlwaysOnTop);
        }
        #endregion
    }
}
