/*
 * Saves web-page state and app settings, and handles the main window's menus, closing and monitor
 * placement. Key/value state sent from the page is encrypted and stored in an XML dictionary under
 * the app-data "state" folder. Settings such as URL, phone mode, caption and monitor index go
 * through WriteConfig into a per-user copy of the exe config under app-data "bin"; several menu
 * actions then restart the app so the new values take effect. Closing is refused while _lstOfForm
 * has entries; otherwise the server, sender thread and CEF are shut down and the process is
 * killed. Context-menu and tool-form handlers rebuild submenus when the menu opens and forward
 * tool commands toward the server through a JSON queue or blackbox requests.
 */
using CefSharp;
using ELNODOR.ChartAdapter;
using CommandLine;
using BrareLor;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace velritix
{
   public partial class Form1 : Form
   {
      #region "Save State Data: once user status data means "App State" to file"
      /// <summary>
      /// Takes a JSON string with "Key" and "Value" members, encrypts the value and inserts or
      /// replaces it in the state file. If either member is missing, it returns without touching
      /// the file. Any exception, from parsing, file I/O or serialization, is caught and dropped,
      /// so the caller gets no sign that the save failed.
      /// </summary>
      void SaveStateData(string param)
      {
         try
         {
            string strJSON = null;
            // The state folder is created on the first save so that the later Serialize call has a
            // directory to write into.
            string strStateDir = Path.Combine(_strAppDataPath, "state");
            if (!Directory.Exists(strStateDir))
               Directory.CreateDirectory(strStateDir);
            string strStateFilename = Path.Combine(strStateDir, "appstate.xml");

            // The parameter is parsed into a flat string dictionary, so nested JSON values are not
            // expected here.
            Dictionary<string, string> jsFuncParam = BrareLor.JSONTools.JSONToObjectNoType(param, ref strJSON);

            string key = "";
            string value = "";
            string encValue = "";

            if (jsFuncParam.ContainsKey("Key"))
            {
               key = jsFuncParam["Key"];
            }
            else
               return;

            if (jsFuncParam.ContainsKey("Value"))
            {
               value = jsFuncParam["Value"];
            }
            else
               return;

            // Only the value is encoded; the key is stored as plain text, so the dictionary stays
            // keyed by the readable key.
            encValue = EncryptionModule.Encryption.EncodeText(value, "APP_STATE_KEY_PLACEHOLDER");


            KeyValuePairConfig.DictionarySerializer<string, string> serializer = new KeyValuePairConfig.DictionarySerializer<string, string>();

            // Existing entries are loaded first so that writing one key keeps all the others. The
            // first save starts from an empty dictionary.
            Dictionary<string, string> settings = null;
            if (File.Exists(strStateFilename))
               settings = serializer.Deserialize(strStateFilename);
            else
               settings = new Dictionary<string, string>();

            // An existing key is overwritten, so saving the same key repeatedly still leaves a
            // single entry.
            if (settings.ContainsKey(key))
               settings[key] = encValue;
            else
               settings.Add(key, encValue);

            serializer.Serialize(strStateFilename, settings);
         }
         catch (System.Exception)
         {
         }
      }
      #endregion

      #region "Notification"

      /// <summary>
      /// Kills the current process outright once the window has closed, so threads that are still
      /// running cannot keep the app alive.
      /// </summary>
      private void Form1_FormClosed(object sender, FormClosedEventArgs e)
      {
         try
         {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
         }
         catch (System.Exception)
         {
         }
      }

      private void logToolStripMenuItem_Click_1(object sender, EventArgs e)
      {
         OpenLogConsole();
      }

      /// <summary>
      /// Takes one of two paths. While _lstOfForm holds any entry, the close is cancelled and
      /// OnClosingForm is called with an empty string. Once the list is null or empty, the full
      /// shutdown below runs and ends by killing the process.
      /// </summary>
      private void Form1_FormClosing(object sender, FormClosingEventArgs e)
      {
         if (_lstOfForm != null && _lstOfForm.Count > 0)
         {
            OnClosingForm(String.Empty);
            // Cancel keeps the main window open; a later close attempt repeats this check.
            e.Cancel = true;
         }
         else
         {
            try
            {
               OnFormClosed();
               // The flag is set before the server and the sender thread are stopped, so code that
               // reads it during shutdown sees the app as terminating.
               isAppTerminated = true;
               if (_cs != null && _cs.Server != null)
               {
                  _cs.Server.Stop();
               }
               if (_tSendMessageToWSA != null)
               {
                  try
                  {
                     // Thread.Abort can throw, for example PlatformNotSupportedException on .NET
                     // Core. The inner catch lets the rest of the shutdown continue.
                     _tSendMessageToWSA.Abort();
                  }
                  catch (System.Exception)
                  {
                  }
               }

               SetFormText("Closing application ...");
               // The window is hidden before DevTools and the browser engine are shut down.
               this.Visible = false;
               try
               {
                  _browser.CloseDevTools();
               }
               catch (System.Exception)
               {
               }

               // Runs through Invoke so Cef.Shutdown executes on the UI thread; CefSharp expects
               // Shutdown on the same thread that initialized it.
               this.Invoke((MethodInvoker)delegate
               {
                  CefSharp.Cef.Shutdown();
               });
               // The monitor index is saved only if every earlier step in this try block
               // succeeded; an exception above skips it.
               SaveMainScreen();
            }
            catch (System.Exception)
            {
            }
            try
            {
               // The kill sits in its own try block so it still runs when a shutdown step above
               // threw.
               Process.GetCurrentProcess().Kill();
            }
            catch (System.Exception)
            {
            }
         }
      }
      #endregion
      /// <summary>
      /// Moves the window to the monitor it was on when it last closed. A missing or non-numeric
      /// "MainScreen" value becomes 0. A parsed "-1" passes the range check, but AllScreens[-1]
      /// then throws; the catch leaves the window where it was.
      /// </summary>
      void ReadMainScreen()
      {
         int screenIndex;
         Screen loadedScreen;
         String strScreenIndex = "";
         try
         {
            ReadConfig("MainScreen", ref strScreenIndex);
            if (!int.TryParse(strScreenIndex, out screenIndex))
               screenIndex = 0;
            // A count below index+1 means the saved monitor is gone. For example, index 1 with one
            // monitor gives 1 < 2, so the first screen is used.
            if (Screen.AllScreens.Length < (screenIndex + 1))
            {
               loadedScreen = Screen.AllScreens[0];
            }
            else
            {
               loadedScreen = Screen.AllScreens[screenIndex];
            }

            // StartPosition must be Manual; otherwise Windows Forms ignores Location when it first
            // shows the form.
            StartPosition = FormStartPosition.Manual;
            Location = loadedScreen.Bounds.Location;
         }
         catch
         {
         }
      }

      /// <summary>
      /// Finds the position in Screen.AllScreens of the monitor holding most of the window
      /// (Screen.FromControl) by comparing device names, and stores that index as "MainScreen".
      /// Restore uses only the index, so it reaches the same monitor only if AllScreens keeps its
      /// order between runs.
      /// </summary>
      void SaveMainScreen()
      {
         try
         {
            for (int i = 0; i <= Screen.AllScreens.Length - 1; i++)
            {
               if (Screen.AllScreens[i].DeviceName.ToString() == Screen.FromControl(this).DeviceName.ToString())
               {
                  WriteConfig("MainScreen", i.ToString());
                  break;
               }
            }
         }
         catch
         {
         }
      }

      /// <summary>
      /// Shows a non-modal, topmost status window whose caption is the state object cast to string.
      /// A non-string state throws InvalidCastException; null gives an empty caption.
      /// </summary>
      private void ShowStatusForm(object state)
      {
         StatusTextForm _tf = new StatusTextForm();
         _tf.StartPosition = FormStartPosition.CenterParent;
         _tf.Text = (string)state;
         _tf.TopMost = true;
         _tf.Refresh();
         _tf.Show();
      }

      private void logToolStripMenuItem1_Click(object sender, EventArgs e)
      {
         OpenLogConsole();
      }

      private void devToolsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (_browser != null)
            _browser.ShowDevTools();
      }

      private void proxySettingsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         ShowProxySetting();
      }

      private void ShowProxySetting()
      {
         // The whole dialog runs through Invoke, so it is built and shown on the UI thread even
         // when ShowServerSetting is called from another thread.
         this.Invoke((MethodInvoker)delegate
            {
               ProxySettingsForm _psf = new ProxySettingsForm();
               Int32 nPort;

               String strNoProxy = Utilities.ReadRegistryKey("NoProxyServer");
               String strAutoDetect = Utilities.ReadRegistryKey("AutoDetectProxy");

               // Server, username and password are stored encoded in the registry and decoded
               // here; the save path below encodes them again.
               String strProxyServer = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyServer"));
               String strProxyPort = Utilities.ReadRegistryKey("ProxyPort");
               String strProxyUsername = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyUsername"));
               String strProxyPassword = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyPassword"));

               // A missing or non-numeric port becomes 8080.
               if(!Int32.TryParse(strProxyPort, out nPort))
                  nPort = 8080;

               // When both flags are empty, for example when nothing was saved yet, auto-detect is
               // assumed.
               if(String.IsNullOrWhiteSpace(strAutoDetect) && String.IsNullOrWhiteSpace(strNoProxy))
               {
                  strAutoDetect = "1";
                  strNoProxy = "0";
               }

               // No-proxy takes priority over auto-detect, and anything else means manual. So "1"
               // in both flags shows No proxy.
               if(strNoProxy == "1")
               {
                  _psf.rbtnNoProxy.Checked = true;
               }
               else if(strAutoDetect == "1")
               {
                  _psf.rbtnAutoDetectProxy.Checked = true;
               }
               else
                  _psf.rbtnManualProxy.Checked = true;

               _psf.txtProxyServer.Text = strProxyServer;
               // NumericUpDown.Value throws ArgumentOutOfRangeException for a port outside the
               // control's Minimum and Maximum. Through Invoke, that exception reaches the caller.
               _psf.numProxyPort.Value = nPort;
               _psf.txtProxyUsername.Text = strProxyUsername;
               _psf.txtProxyPassword.Text = strProxyPassword;
               Activate();
               // Abort is used as a switch to the server dialog, and ShowServerForm uses Abort to
               // switch back. The user can move between the two dialogs repeatedly.
               DialogResult result = _psf.ShowDialog();
               if(result == DialogResult.OK)
               {
                  // Flags are written as "1" or "0" so the next read makes the same string
                  // comparisons. Text fields are trimmed before encoding.
                  Utilities.WriteRegistry("NoProxyServer", _psf.rbtnNoProxy.Checked ? "1" : "0");
                  Utilities.WriteRegistry("AutoDetectProxy", _psf.rbtnAutoDetectProxy.Checked ? "1" : "0");
                  Utilities.WriteRegistry("ProxyPort", _psf.numProxyPort.Value.ToString());
                  Utilities.WriteRegistry("ProxyServer", Utilities.EncodeParameter(_psf.txtProxyServer.Text.Trim()));
                  Utilities.WriteRegistry("ProxyPort", _psf.numProxyPort.Value.ToString());
                  Utilities.WriteRegistry("ProxyUsername", Utilities.EncodeParameter(_psf.txtProxyUsername.Text.Trim()));
                  Utilities.WriteRegistry("ProxyPassword", Utilities.EncodeParameter(_psf.txtProxyPassword.Text.Trim()));
               }
               else if(result == DialogResult.Abort)
               {
                  ShowServerSetting();
               }
            });
      }

      private void reloadToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (_browser != null)
            _browser.Reload(true);
      }

      #region "ServerSetting"

      private void serverSettingsToolStripMenuItem_Click(object sender, EventArgs e)
      {
         ShowServerSetting();
      }

      private void ShowServerSetting()
      {
         // The lock serializes callers. Monitor locks are reentrant, so an Abort hop back into
         // ShowServerSetting on the same thread does not deadlock. IsBackDoor picks which dialog
         // opens.
         lock (_LOCK_SHOW_SERVER_SETTING)
         {
            if (IsBackDoor())
            {
               ShowServerForm();
            }
            else
            {
               ShowProxySetting();
            }
         }
      }

      private void ShowServerForm()
      {
         // The dialog starts with the current _DefaultURL in lblServerURL. On OK, the URL, WSA and
         // JACC values are copied into fields and saved to config, then a restart is offered.
         this.Invoke((MethodInvoker)delegate
            {
               ServerSettingsForm _sssf = new ServerSettingsForm();

               _sssf.lblServerURL.Text = _DefaultURL;

               Activate();
               DialogResult result = _sssf.ShowDialog();
               if(result == DialogResult.OK)
               {
                  _DefaultURL = _sssf.lblServerURL.Text;
                  _WSAServer = _sssf.txtWSAServer.Text;
                  _JACCServer = _sssf.txtJACCServer.Text;

                  WriteConfig("URL", _DefaultURL);
                  WriteConfig("WSAServer", _WSAServer);
                  WriteConfig("JACCServer", _JACCServer);
                  // This sleep runs on the UI thread inside Invoke, so the window does not respond
                  // for 1.5 seconds before the restart prompt.
                  Thread.Sleep(1500);
                  RestartApp();
               }
               else if(result == DialogResult.Abort)
               {
                  ShowProxySetting();
               }
            });
      }
      #endregion

      /// <summary>
      /// Writes one appSettings key into a per-user copy of the app's config file under
      /// _strAppDataPath\bin. Only ConfigurationErrorsException is caught and shown in a message
      /// box; other errors, such as File.Copy failing when the shipped config is absent, reach the
      /// caller.
      /// </summary>
      private void WriteConfig(string strKey, string strValue)
      {
         // The copy keeps the running config's file name and changes only its folder. For example,
         // the installed "X.exe.config" maps to _strAppDataPath\bin\X.exe.config.
         ExeConfigurationFileMap _configMap = new ExeConfigurationFileMap() { ExeConfigFilename = Path.Combine(Path.Combine(_strAppDataPath, "bin"), Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)) };

         try
         {
            if (!File.Exists(_configMap.ExeConfigFilename))
            {
               if (!Directory.Exists(Path.Combine(new string[] {Path.Combine(_strAppDataPath, "bin")})))
               {
                  try
                  {
                     Directory.CreateDirectory(Path.Combine(new string[] {Path.Combine(_strAppDataPath, "bin")}));
                  }
                  catch (System.Exception)
                  {
                  }
               }
               // The shipped config beside the executable is copied only when no copy exists yet.
               // Later writes build up in the copy and leave the installed file untouched.
               File.Copy(
                  Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                     Path.GetFileName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)), _configMap.ExeConfigFilename);
            }

            System.Configuration.Configuration _config = ConfigurationManager.OpenMappedExeConfiguration(_configMap,
               ConfigurationUserLevel.None);

            // Adds the key when absent and updates it otherwise. Save with Modified then writes
            // only changed settings, and RefreshSection makes ConfigurationManager re-read
            // appSettings.
            if (_config.AppSettings.Settings[strKey] == null)
            {
               _config.AppSettings.Settings.Add(strKey, strValue);
            }
            else
            {
               _config.AppSettings.Settings[strKey].Value = strValue;
            }
            _config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
         }
         catch (ConfigurationErrorsException _ex)
         {
            MessageBox.Show(String.Format("Write Config: Error: {0}",_ex.ToString()));
            if (_ex.BareMessage == "Root element is missing.")
            {
               return;
            }
         }
      }

      /// <summary>
      /// Toggles phone mode, saves it as "true" or "false", and offers a restart, because the
      /// layout is chosen only at startup.
      /// </summary>
      private void phoneModeToolStripMenuItem_Click(object sender, EventArgs e)
      {
         phoneModeToolStripMenuItem.Checked = !phoneModeToolStripMenuItem.Checked;
         WriteConfig("PhoneMode", phoneModeToolStripMenuItem.Checked ? "true" : "false");
         RestartApp();
      }

      /// <summary>
      /// Starts a new instance first and then exits this one. With isForceRestart the prompt is
      /// skipped. If the user answers No, the saved settings stay but the current session is
      /// unchanged. Application.Exit raises FormClosing, which runs the shutdown path in
      /// Form1_FormClosing.
      /// </summary>
      private void RestartApp(bool isForceRestart = false)
      {
         if (isForceRestart || MessageBox.Show("Setting will take affect after restart application.\r\nDo you want to restart application?(Yes = Restart,No = Later)", "Confirm", MessageBoxButtons.YesNo,
            MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
         {
            Process.Start(Application.ExecutablePath);
            _isAppExit = true;
            Application.Exit();
         }
      }

      private void rotateScreenToolStripMenuItem_Click(object sender, EventArgs e)
      {
         HandleRotateScreenEvent();
      }

      private void HandleRotateScreenEvent()
      {
         // Queued with BeginInvoke, so the caller does not wait. Nothing changes outside phone
         // mode.
         this.BeginInvoke((MethodInvoker)delegate
            {
               if (_isPhoneMode)
               {
                  // With orientation "all" or "portrait", width and height are swapped, so 400x800
                  // becomes 800x400. Any other mode resets to the default phone size. The browser
                  // is then reloaded so the page lays itself out again.
                  if (_OrientationMode == "all" || _OrientationMode == "portrait")
                  {
                     int _h = this.Height;
                     int _w = this.Width;
                     this.Size = new Size(_h, _w);
                  }
                  else
                  {
                     this.Size = new Size(_defaultPhoneWidth, _defaultPhoneHeight);
                  }
                  Activate();
                  _browser.Reload(true);
               }
            });
      }

      private void showCaptionToolStripMenuItem_Click(object sender, EventArgs e)
      {
         showCaptionToolStripMenuItem.Checked = !showCaptionToolStripMenuItem.Checked;
         WriteConfig("ShowCaption", showCaptionToolStripMenuItem.Checked ? "true" : "false");
         ShowHideFormCaption();
      }

      /// <summary>
      /// Sizable shows the title bar and border; None removes both. The change is queued with
      /// BeginInvoke.
      /// </summary>
      private void ShowHideFormCaption()
      {
         this.BeginInvoke((MethodInvoker)delegate
          {
             if (showCaptionToolStripMenuItem.Checked)
             {
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
             }
             else
             {
                FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
             }
             Activate();
          });
      }

      private void Form1_KeyDown(object sender, KeyEventArgs e)
      {
         // The form's KeyDown fires while a child control has focus only when KeyPreview is on.
         if (e.Control && e.KeyCode == Keys.N)
         {
            OpenLogConsole();
         }
      }

      private void Form1_Activated(object sender, EventArgs e)
      {
         // Tells the page the window moved to the foreground; the background case is below.
         // Nothing is sent while _jsHandler is null.
         if (_jsHandler != null)
            _jsHandler.SendDataToWeb(FN_HANDLENATIVEEVENT, "foreground");
      }

      private void Form1_Deactivate(object sender, EventArgs e)
      {
         if (_jsHandler != null)
            _jsHandler.SendDataToWeb(FN_HANDLENATIVEEVENT, "background");
      }

      private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.Invoke((MethodInvoker)delegate
         {
            AboutBox _alb = new AboutBox();
            _alb.ShowDialog();
         });
      }

      private void SysInfoToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.Invoke((MethodInvoker)delegate
         {
            SystemInfo_Form _sif = new SystemInfo_Form();
            _sif.ShowDialog();
         });
      }

      private void timer1_Tick(object sender, EventArgs e)
      {
         // Every tick calls showDataSource, which does nothing unless its menu item is checked.
         showDataSource();
      }

      private void debugKeyToolStripMenuItem_Click(object sender, EventArgs e)
      {
         DebugKey.DebugKeyForm _dks = new DebugKey.DebugKeyForm();
         try
         {
            _dks.ShowDialog(this);
         }
         catch (System.Exception ex)
         {
         }
      }

      private void showDataSourceToolStripMenuItem_Click(object sender, EventArgs e)
      {
         showDataSourceToolStripMenuItem.Checked = !showDataSourceToolStripMenuItem.Checked;
         //try showDataSource on menu is clicked
         showDataSource();
      }

      /// <summary>
      /// Posts showSource() to the page when the menu item is checked. The script task is not
      /// awaited, so script errors are not seen here.
      /// </summary>
      private void showDataSource()
      {
         if (showDataSourceToolStripMenuItem.Checked)
            this.BeginInvoke((MethodInvoker)delegate
            {
               _browser.EvaluateScriptAsync("showSource()");
            });
      }

      /// <summary>
      /// Rebuilds the submenus each time the context menu opens. Each server becomes one item in
      /// the phone submenu and one in the tablet submenu. If LoadServerSettings fails, the old
      /// items remain. If ServerSetting is null, the early return also skips the screen and
      /// auto-update parts below.
      /// </summary>
      private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
      {
         ServerSettings.ServerSettings _sss = null;
         if (ServerSettingsForm.LoadServerSettings(ref _sss))
         {
            phoneToolStripMenuItem.DropDownItems.Clear();
            tabletToolStripMenuItem.DropDownItems.Clear();
            if (_sss.ServerSetting == null)
               return;
            foreach (ServerSettings.ServerSetting _ss in _sss.ServerSetting)
            {
               // Each submenu item gets its own ServerOption because Mode differs. Sharing one
               // object would leave both items carrying the last mode set.
               ServerSettings.ServerOption _so = new ServerSettings.ServerOption();
               _so.Setting = _ss;
               phoneToolStripMenuItem.DropDownItems.Add(_ss.ServerName);
               _so.Mode = ServerSettings.DisplayMode.Phone;
               phoneToolStripMenuItem.DropDownItems[phoneToolStripMenuItem.DropDownItems.Count - 1].Tag = _so;
               phoneToolStripMenuItem.DropDownItems[phoneToolStripMenuItem.DropDownItems.Count - 1].Click += new EventHandler(SwitchServer_Click);
               _so = new ServerSettings.ServerOption();
               _so.Setting = _ss;
               tabletToolStripMenuItem.DropDownItems.Add(_ss.ServerName);
               _so.Mode = ServerSettings.DisplayMode.Tablet;
               tabletToolStripMenuItem.DropDownItems[tabletToolStripMenuItem.DropDownItems.Count - 1].Tag = _so;
               tabletToolStripMenuItem.DropDownItems[tabletToolStripMenuItem.DropDownItems.Count - 1].Click += new EventHandler(SwitchServer_Click);
            }
         }

         // The send-to submenu is enabled only with more than one monitor. Items are numbered from
         // 1 in AllScreens order, and each Tag holds its Screen.
         sendToToolStripMenuItem.Enabled = Screen.AllScreens.Length > 1;
         if (Screen.AllScreens.Length > 1)
         {
            sendToToolStripMenuItem.DropDownItems.Clear();
            int nScreenNum = 1;
            foreach (Screen _screen in Screen.AllScreens)
            {
               ToolStripMenuItem _mitem = new ToolStripMenuItem();
               _mitem.Text = string.Format("Screen {0}", nScreenNum++);
               _mitem.Click += new EventHandler(sendToScreen_Click);
               _mitem.Tag = _screen;
               sendToToolStripMenuItem.DropDownItems.Add(_mitem);
            }
         }

         String strAutoUpdate = Utilities.ReadRegistryKey("AutoUpdate");
         // The auto-update item shows as off only when the registry value is exactly "0"; a
         // missing value or any other value shows it on.
         if(!String.IsNullOrEmpty(strAutoUpdate) && strAutoUpdate=="0")
         {
            AutomaticUpdateToolStripMenuItem.Checked = false;
         }
         else
            AutomaticUpdateToolStripMenuItem.Checked = true;
      }

      private void sendToScreen_Click(object sender, EventArgs e)
      {
         ToolStripMenuItem _item = (ToolStripMenuItem)sender;
         Screen _screen = (Screen)_item.Tag;
         // Moves the window's top-left corner to the chosen screen.
         Location = new Point(_screen.Bounds.Left, _screen.Bounds.Top);
         // A maximized window is first restored, then moved, then maximized again, so it fills the
         // new monitor instead of staying sized for the old one.
         if (WindowState == FormWindowState.Maximized)
         {
            WindowState = FormWindowState.Normal;
            Location = new Point(_screen.Bounds.Left, _screen.Bounds.Top);
            WindowState = FormWindowState.Maximized;
         }
         // If full screen:
         if (fullScreenToolStripMenuItem.Checked)
         {
            FullScreenMode();
         }
      }
      /// <summary>
      /// Saves the chosen server's URL and the item's display mode, then restarts without asking.
      /// </summary>
      private void SwitchServer_Click(object sender, EventArgs e)
      {
         ServerSettings.ServerOption _so = (ServerSettings.ServerOption)((ToolStripItem)sender).Tag;
         _DefaultURL = _so.Setting.URL;
         WriteConfig("URL", _DefaultURL);
         WriteConfig("PhoneMode", _so.Mode == ServerSettings.DisplayMode.Phone ? "true" : "false");
         Thread.Sleep(1500);
         RestartApp(true);
      }

      private void HelpToolStripMenuItem_Click(object sender, EventArgs e)
      {
         this.BeginInvoke((MethodInvoker)delegate
         {
            try
            {
               if (_browser != null)
                  _browser.EvaluateScriptAsync("openHelpURL()");
            }
            catch (System.Exception _ex)
            {
            }
         });
      }

      private void generateURLSchemeToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            // Trailing slashes and backslashes are trimmed, so a base ending in "/" gives exactly
            // one slash before "#". A null _DefaultURL throws, and the catch ignores it.
            string strURL = String.Format("{0}/#/genurlscheme/", _DefaultURL.TrimEnd(new char[] { '/', '\\' }));
            Process.Start(strURL);
         }
         catch (Exception ex)
         {

         }
      }

      private void decryptURLSchemeToolStripMenuItem_Click(object sender, EventArgs e)
      {
         try
         {
            string strURL = String.Format("{0}/#/converturlscheme/", _DefaultURL.TrimEnd(new char[] { '/', '\\' }));
            Process.Start(strURL);
         }
         catch (Exception ex)
         {

         }
      }

      private void Form1_Click(object sender, EventArgs e)
      {

      }

      private void contextMenuStrip1_Closing(object sender, ToolStripDropDownClosingEventArgs e)
      {
      }

      /// <summary>
      /// Opens only for a logged-in session and only when no file manager is already open.
      /// ShowDialog blocks until close; then the handler is detached, the form is disposed and the
      /// field is cleared so the next click can open it again.
      /// </summary>
      private void fileManagerToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
            return;

         if (_fileMngFrm != null)
            return;

         _fileMngFrm = new FileManagerForm();
         _fileMngFrm.OnSendCommand += new FileManagerForm.SendCommandDelete(FileMngFrm_OnSendCommand);
         _fileMngFrm.ShowDialog();
         _fileMngFrm.OnSendCommand -= new FileManagerForm.SendCommandDelete(FileMngFrm_OnSendCommand);
         _fileMngFrm.Dispose();
         _fileMngFrm = null;
      }

      /// <summary>
      /// File-manager commands are serialized to JSON and put on _qOfJSONMsg; nothing is sent
      /// directly from here.
      /// </summary>
      void FileMngFrm_OnSendCommand(BrareLor.BaseAspenMessage msg)
      {
         String strJSON = null;
         _qOfJSONMsg.Enqueue(
               BrareLor.JSONTools.ObjectToJSON(msg, ref strJSON, true)
         );
      }

      /// <summary>
      /// Sends numMsg test notifications built from the MsgForm fields. Each one targets the typed
      /// username, or the logged-in user when none is typed. The broadcast permission check runs
      /// before every send, so a refused broadcast sends nothing.
      /// </summary>
      private void notificationToolStripMenuItem_Click(object sender, EventArgs e)
      {
         String strMsg = "";
         TSNS.PushNotifcationMessage p;
         MsgForm _frm = new MsgForm();

         if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
            return;
         _frm.txtMessage.Text = "Test message";
         if (_frm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            return;

         for (int i = 0; i < _frm.numMsg.Value; i++)
         {
            p = new TSNS.PushNotifcationMessage();
            if (!string.IsNullOrWhiteSpace(_frm.txtUsername.Text))
               p.ListOfLoginName.Add(_frm.txtUsername.Text.Trim());
            else p.ListOfLoginName.Add(_cs.LoginName);

            // The "N" format gives 32 hex digits without hyphens, a fresh ID for each message.
            p.MessageID = Guid.NewGuid().ToString("N");
            p.Sound = "default";
            strMsg = _frm.txtMessage.Text;
            if (_frm.chkboxIncludeTime.Checked)
            {
               // Formatting with _enUS keeps the timestamp as day/month/year and 24-hour time
               // whatever the user's culture.
               p.Content = String.Format("{0} - {1}", strMsg, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", _enUS));
            }
            else
            {
               p.Content = String.Format("{0}", strMsg);
            }

            p.CustomData.Add("MatchedTime", GetMatchedTime());

            if (_frm.rbtnSpecifiedMessageType.Checked && !string.IsNullOrEmpty(_frm.cboxSpecifiedMessageType.Text))
            {
               // A chosen type is upper-cased before it is stored. A typed custom type below is
               // stored as typed and upper-cased only for the broadcast check.
               p.CustomData.Add("Type", _frm.cboxSpecifiedMessageType.Text.ToUpper());
               if (_frm.cboxSpecifiedMessageType.Text.ToUpper() == "BROADCAST" && !IsAdmin())
               {
                  MessageBox.Show("Don't have permission send broadcast message", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  return;
               }
            }
            if (_frm.rbtnCustomMessageType.Checked && !string.IsNullOrEmpty(_frm.txtCustomMessageType.Text.ToUpper()))
            {
               p.CustomData.Add("Type", _frm.txtCustomMessageType.Text);
               if (_frm.txtCustomMessageType.Text.ToUpper() == "BROADCAST" && !IsAdmin())
               {
                  MessageBox.Show("Don't have permission send broadcast message", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  return;
               }
            }
            if (_frm.rbtnSpecifiedMessageSubType.Checked && !string.IsNullOrEmpty(_frm.cboxSpecifiedMessageSubType.Text))
               p.CustomData.Add("SubType", _frm.cboxSpecifiedMessageSubType.Text.ToUpper());
            if (_frm.rbtnCustomMessageSubType.Checked && !string.IsNullOrEmpty(_frm.txtCustomMessageSubType.Text))
               p.CustomData.Add("SubType", _frm.txtCustomMessageSubType.Text.ToUpper());
            if (_frm.rbtnSpecifiedMessageExtendSubType.Checked && !string.IsNullOrEmpty(_frm.cboxSpecifiedMessageExtendSubType.Text))
               p.CustomData.Add("ExtendSubType", _frm.cboxSpecifiedMessageExtendSubType.Text.ToUpper());
            if (_frm.rbtnCustomMessageExtendSubType.Checked && !string.IsNullOrEmpty(_frm.txtCustomMessageExtendSubType.Text))
               p.CustomData.Add("ExtendSubType", _frm.txtCustomMessageExtendSubType.Text.ToUpper());
            if (!string.IsNullOrEmpty(_frm.cboxPackage.Text))
               p.CustomData.Add("PackageName", _frm.cboxPackage.Text.Trim());
            if (!string.IsNullOrEmpty(_frm.txtImageURL.Text))
               p.CustomData.Add("ImageURL", _frm.txtImageURL.Text.Trim());
            if (!string.IsNullOrEmpty(_frm.txtTitle.Text.Trim()))
               p.CustomData.Add("Title", _frm.txtTitle.Text.Trim());
            // When the prefix box is unchecked, a "NOPREFIX" entry with an empty value is added;
            // only its presence matters.
            if (!_frm.chkboxPrefix.Checked)
            p.CustomData.Add("NOPREFIX", "");
            SendMessageToTSNS(null, p);
               
         }
      }

      /// <summary>
      /// Same modal pattern as the file manager. Log requests are forwarded as Notification-service
      /// blackbox messages.
      /// </summary>
      private void notifcationLogToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
            return;

         _notificationLogFrm = new NotificationLogForm();
         _notificationLogFrm.LoginName = _cs.LoginName;
         _notificationLogFrm.OnSendCommand += new NotificationLogForm.SendCommandDelete(_notificationLogFrm_OnSendCommand);
         _notificationLogFrm.ShowDialog();
         _notificationLogFrm.OnSendCommand -= new NotificationLogForm.SendCommandDelete(_notificationLogFrm_OnSendCommand);
         _notificationLogFrm.Dispose();
         _notificationLogFrm = null;
      }

      private void _notificationLogFrm_OnSendCommand(string strReqID, string strReqMsg)
      {
         SendBlackBoxMessageToWSA(strReqID, strReqMsg, (int)eTypeOfService.Notification);
      }

      /// <summary>
      /// Wraps one notification in a single uncompressed blackbox request with IsLast set. A new
      /// 32-hex request ID is used when none is given. A null JSON result stops the send, and _cs
      /// must be non-null because its ClientID is read.
      /// </summary>
      private void SendMessageToTSNS(string strRequestID, TSNS.BaseNotificationMessage msg)
      {
         String strJSON = null;
         String strSendMessage = TSNS.JSONTools.ObjectToJSON(msg, ref strJSON);
         if (strSendMessage == null)
            return;
         BlackboxRequest _bbReq = new BlackboxRequest();
         _bbReq.IsLast = true;
         if (string.IsNullOrEmpty(strRequestID))
            _bbReq.RequestID = Guid.NewGuid().ToString("N");
         else
            _bbReq.RequestID = strRequestID;
         _bbReq.IsCompress = false;
         _bbReq.TypeOfService = (int)eTypeOfService.Notification;
         _bbReq.ClientSessionID = _cs.ClientID;
         _bbReq.Data = strSendMessage;
         ProcessBlackboxRequest(_cs, _bbReq);
      }

      private async void silToolStripMenuItem_Click(object sender, EventArgs e)
      {
         var retvalue = await EvaluateJavaXScriptSync();
      }

      /// <summary>
      /// Loads the page's symbol cache as CSV through its Angular service, fills the grid from a
      /// temp file, then reads localStorage.cacheSymbolsInfo for the update-date and catalog
      /// labels. The form is shown non-modally and an empty string is returned. Await continuations
      /// resume on the UI thread, so the control updates run there.
      /// </summary>
      public async Task<string> EvaluateJavaXScriptSync()
      {

         _silFrm = new SILForm();
         var jsResp = await _browser.EvaluateScriptAsync("angular.element(document.body).injector().get('symbolInfoLookupDataService').getCacheDataCSVFormat();");
         // The CSV is read through Jet, which only Windows has (Mono's OleDb throws, and again when
         // finalized): elsewhere the grid stays empty.
         if (jsResp.Success && Environment.OSVersion.Platform == PlatformID.Win32NT)
         {
            String result = (string)jsResp.Result;
            // GetTempFileName creates an empty file. The CSV is written into it, read back through
            // Jet and then deleted.
            string strTempFile = Path.Combine(new string[] {Path.GetTempFileName()});
            System.IO.StreamWriter tmpfile = new System.IO.StreamWriter(strTempFile);
            tmpfile.Write(result);
            tmpfile.Close();
            DataTable dt = GetDataTableFromCsv(strTempFile, true);
            File.Delete(strTempFile);

            _silFrm.dataGridSIL.DataSource = dt;
            _silFrm.dataGridSIL.Refresh();
            // "#,##0" groups thousands, so 12345 rows shows as "12,345 Symbol(s)" under an
            // en-US-like current culture.
            _silFrm.lblTotalSymbol.Text = dt.Rows.Count.ToString("#,##0") + " Symbol(s)";
         }

         jsResp = await _browser.EvaluateScriptAsync("localStorage.cacheSymbolsInfo;");
         if (jsResp.Success)
         {
            String result = (string)jsResp.Result;
            try
            {
               // A missing value, non-JSON text or a non-object value throws, and the catch leaves
               // both labels unchanged.
               JObject jObj = (JObject)JsonConvert.DeserializeObject(result);
               if (jObj["updateDate"] != null)
                  _silFrm.lblLastUpdate.Text = "Last update: " + ((DateTime)jObj["updateDate"]).ToString("dd MMM yyyy HH:mm:ss", _enUS);
               if (jObj["catalogId"] != null)
                  _silFrm.lblCatalogId.Text = "Catalog ID: " + jObj["catalogId"].ToString();
            }
            catch (System.Exception)
            {
            }
         }

         _silFrm.Show();

         return string.Empty;
      }

      /// <summary>
      /// Reads a CSV through the Jet text provider. Data Source is the folder and the table name is
      /// the file name. HDR=Yes turns the first row into column names, and with "No" the columns
      /// get generic names.
      /// </summary>
      private DataTable GetDataTableFromCsv(string path, bool isFirstRowHeader)
      {
         string header = isFirstRowHeader ? "Yes" : "No";

         string pathOnly = Path.GetDirectoryName(path);
         string fileName = Path.GetFileName(path);

         string sql = @"SELECT * FROM [" + fileName + "]";

         using (OleDbConnection connection = new OleDbConnection(
                   @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + pathOnly +
                   ";Extended Properties=\"Text;HDR=" + header + "\""))
         using (OleDbCommand command = new OleDbCommand(sql, connection))
         using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
         {
            DataTable dataTable = new DataTable();
            dataTable.Locale = CultureInfo.CurrentCulture;
            adapter.Fill(dataTable);
            return dataTable;
         }
      }

      /// <summary>
      /// Returns the current UTC time serialized by Json.NET in its ISO 8601 form ending in "Z",
      /// with the surrounding JSON quotes removed.
      /// </summary>
      string GetMatchedTime()
      {
         string strMatchedTime = "";
         JsonSerializerSettings setting = new JsonSerializerSettings();
         setting.DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Utc;
         strMatchedTime = JsonConvert.SerializeObject(DateTime.Now.ToUniversalTime(), setting).Replace("\"", "");
         return strMatchedTime;
      }

      /// <summary>
      /// Same modal open, detach and dispose pattern as the file manager. The VAP client's commands
      /// are forwarded as VolumeAtPrice-service blackbox messages.
      /// </summary>
      private void volumeAtPriceToolStripMenuItem_Click(object sender, EventArgs e)
      {
         if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
            return;

         _vapClientFrm = new FormVAPClient();
         _vapClientFrm.OnSendCommand += new FormVAPClient.SendCommandDelete(VapClientFrm_OnSendCommand);
         _vapClientFrm.ShowDialog();
         _vapClientFrm.OnSendCommand -= new FormVAPClient.SendCommandDelete(VapClientFrm_OnSendCommand);
         _vapClientFrm.Dispose();
         _vapClientFrm = null;
      }

      void VapClientFrm_OnSendCommand(string strReqID, string strReqMsg)
      {
         SendBlackBoxMessageToWSA(strReqID, strReqMsg, (int)eTypeOfService.VolumeAtPrice);
      }
   }
}
