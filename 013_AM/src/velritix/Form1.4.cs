/*
 * Menu and tray handlers of the main form that open tool dialogs, send their commands to the
 * server as blackbox requests, and drive the embedded Chromium page by evaluating script. Each
 * modal tool dialog is created on click, given its event handlers, shown with ShowDialog, then
 * unhooked, disposed and its field reset to null; for most dialogs, a non-null field stops a
 * second open. Dialog commands all go through SendBlackBoxMessageToWSA, and each dialog uses its
 * own service type number. Script runs on the UI thread through BeginInvoke or Invoke. The
 * settings menus save each choice with WriteConfig, SaveConfig or the registry, and the TSE
 * choices restart the application.
 */
using CefSharp;
using CefSharp.WinForms;
using velritix.AAA;
using mellaRex;
using BrareLor;

using Newtonsoft.Json;

using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Windows.Forms;

namespace velritix
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Builds a single, uncompressed request marked as the last one, carrying the caller's
        /// request id, service type and raw JSON. It is passed to ProcessBlackboxRequest only when
        /// a session with a server exists; otherwise nothing is sent and the caller is not told.
        /// </summary>
        void SendBlackBoxMessageToWSA(string strReqID, string jsonDataReq, int nBlackBoxMessageType)
        {
            string strMsg = null;

            var message = new BrareLor.BlackboxRequest();
            message.IsLast = true;
            message.RequestID = strReqID;
            message.IsCompress = false;
            message.TypeOfService = nBlackBoxMessageType;

            // ClientSessionID is filled only when the session has a non-empty ClientID; otherwise
            // it keeps the request's default.
            if (_cs != null && !string.IsNullOrEmpty(_cs.ClientID))
                message.ClientSessionID = _cs.ClientID;
            message.Data = jsonDataReq;

            if (_cs != null && _cs.Server != null)
                ProcessBlackboxRequest(_cs, message);
        }

        private void MarketScreenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only a logged-in session (non-empty LoginName) may open the dialog.
            if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
                return;

            // The field is non-null only while the dialog is open, so this blocks a second
            // instance.
            if (_marketScreenForm != null)
                return;

            _marketScreenForm = new MarketScreenServiceForm();
            _marketScreenForm.OnSendCommand += _marketScreenForm_OnSendCommand;
            // ShowDialog blocks here; while it runs, the dialog's commands reach the server as
            // service type 9 through the subscribed handler.
            _marketScreenForm.ShowDialog();
            _marketScreenForm.OnSendCommand -= _marketScreenForm_OnSendCommand;
            _marketScreenForm.Dispose();
            _marketScreenForm = null;
        }

        void _ffLibraryForm_OnSendCommand(string strReqID, string strReqMsg)
        {
            // Library dialog commands go out as service type 45.
            SendBlackBoxMessageToWSA(strReqID, strReqMsg, 45);
        }

        void _ffLibraryForm_OnSendAspenMessage(BrareLor.BaseAspenMessage msg)
        {
            string strMsg = null;
            // Aspen messages are serialized to JSON and queued on _qOfJSONMsg rather than sent
            // through SendBlackBoxMessageToWSA.
            _qOfJSONMsg.Enqueue(BrareLor.JSONTools.ObjectToJSON(msg, ref strMsg, true)); 
        }

        void _marketScreenForm_OnSendCommand(string strReqID, string strReqMsg)
        {
            SendBlackBoxMessageToWSA(strReqID, strReqMsg, 9);
        }

        private void pSIMSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
                return;
            // Unlike the market screen handler, _psimsForm is not checked before a new dialog is
            // created.
            _psimsForm = new PSIMSForm();
            _psimsForm.OnSendCommand += _psimsForm_OnSendCommand;
            _psimsForm.ShowDialog();
            _psimsForm.OnSendCommand -= _psimsForm_OnSendCommand;
            _psimsForm.Dispose();
            _psimsForm = null;
        }

        void _psimsForm_OnSendCommand(string strReqID, string strReqMsg)
        {
            // PSIMS commands go out as service type 28.
            SendBlackBoxMessageToWSA(strReqID, strReqMsg, 28);
        }



        private void aAAPermissionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
                return;

            if (_aaaPermissionFrm != null)
                return;

            
            // Asks the page to read ss_PermissionData under the result field name AAAPermission.
            // The script is only posted with BeginInvoke, so it runs once the modal loop of
            // ShowDialog below starts pumping messages, and by then the dialog already exists.
            ExecuteJSFunction(@"sessionStorage.getItem(""ss_PermissionData"")", "AAAPermission");

            _aaaPermissionFrm = new AAAPermissionForm();
            _aaaPermissionFrm.OnGetAAAPermission += AaaPermissionFrm_OnGetAAAPermission;
            _aaaPermissionFrm.OnSaveAAAPermission += AaaPermissionFrm_OnSaveAAAPermission;
            _aaaPermissionFrm.ShowDialog();
            _aaaPermissionFrm.OnGetAAAPermission -=AaaPermissionFrm_OnGetAAAPermission;
            _aaaPermissionFrm.OnSaveAAAPermission-=AaaPermissionFrm_OnSaveAAAPermission;
            _aaaPermissionFrm.Dispose();
            _aaaPermissionFrm = null;
        }

        /// <summary>
        /// Writes the dialog's value back into session storage. The value is
        /// JavaScript-string-encoded, so quotes or backslashes in it cannot end the string literal
        /// early. Calls that arrive after the dialog has closed are ignored.
        /// </summary>
        void AaaPermissionFrm_OnSaveAAAPermission(string strAAAPermission)
        {
            if (_aaaPermissionFrm == null)
                return;
            ExecuteJSFunction(string.Format("sessionStorage[\"ss_PermissionData\"]=\"{0}\";", System.Web.HttpUtility.JavaScriptStringEncode(strAAAPermission)));
        }

        void AaaPermissionFrm_OnGetAAAPermission()
        {
            if (_aaaPermissionFrm == null)
                return;
            ExecuteJSFunction(@"sessionStorage.getItem(""ss_PermissionData"")", "AAAPermission");
        }

        /// <summary>
        /// Wraps the code and result field name as string arguments to the page function
        /// executeByApp, encoding both. For example, the code
        /// sessionStorage.getItem("ss_PermissionData") with field name AAAPermission becomes
        /// executeByApp("sessionStorage.getItem(\"ss_PermissionData\")","AAAPermission").
        /// </summary>
        void ExecuteJSFunction(string strCode, string strResultFieldName)
        {
            try
            {
                // The script is posted, not awaited, and its result task is discarded. The catch
                // covers only a failure of BeginInvoke itself, not errors inside the lambda or the
                // script.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    _browser.EvaluateScriptAsync(
                        string.Format("executeByApp(\"{0}\",\"{1}\")",
                        System.Web.HttpUtility.JavaScriptStringEncode(strCode),
                        System.Web.HttpUtility.JavaScriptStringEncode(strResultFieldName)));
                }));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Evaluates the code exactly as given, so any values inside it must already be escaped by
        /// the caller.
        /// </summary>
        void ExecuteJSFunction(string strCode)
        {
            try
            {
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    _browser.EvaluateScriptAsync(strCode);
                }));
            }
            catch (Exception)
            {

            }
        }

        private void datafileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The form is modeless and no reference to it is kept, so each click opens another
            // one.
            WebDataFileForm form = new WebDataFileForm();
            form.Show();
        }
        
        private void newScreenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each screen menu item carries its URL in Tag; items with no Tag do nothing, and a
            // Tag that is not a string makes the cast throw.
            ToolStripMenuItem sen = (ToolStripMenuItem)sender;
            if (sen.Tag == null)
                return;

            string strURL = (string)sen.Tag;

            // Invoke runs the lambda on the UI thread and waits until it finishes.
            this.Invoke((MethodInvoker)(() =>
            {
                if (_browser != null)
                    _browser.EvaluateScriptAsync(@"window.newScreenURL(""" + System.Web.HttpUtility.JavaScriptStringEncode(strURL) + @""", null);");
            }));
        }

        private void OpenNewScreen(string strURL)
        {
            this.Invoke((MethodInvoker)(() =>
            {
                // A fresh GUID in "N" format, uppercased, gives a 32-hex-digit id with no hyphens.
                // strURL is passed twice, with an empty rectangle and the window maximized.
                CreateNewScreen(strURL, Guid.NewGuid().ToString("N").ToUpper(), strURL, new Rectangle(0, 0, 0, 0), FormWindowState.Maximized, false, false);
            }));
        }

        private void controlAPIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ControlApplicationAPIForm form = new ControlApplicationAPIForm();
            if (form.ShowDialog() == DialogResult.OK)
            {
                // The optional three-second delay blocks the UI thread before the call is queued.
                if(form.cboxDelaySendMsg.Checked )
                    Thread.Sleep(3000);
                // The call runs on a thread-pool thread and reads the dialog's static
                // last-selected function name and value.
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunControlAppSeparatedThread));
            }
        }

        /// <summary>
        /// Exceptions are swallowed here because an unhandled exception on a thread-pool thread
        /// would end the process.
        /// </summary>
        void RunControlAppSeparatedThread(object state)
        {
            try
            {
                ControlApplicationAPIFromWeb(
                    ControlApplicationAPIForm._strLastFuncNameSelected,
                    ControlApplicationAPIForm._strLastValueSend);
            }
            catch (Exception )
            {

            }
        }

        void notifyCtrl_Click(object sender, EventArgs e)
        {
            // Raising the window must happen on the UI thread, so the call is marshalled when this
            // runs from another thread.
            if (InvokeRequired)
            {
                this.Invoke((Action)BringToFrontApp);
            }
            else
            {
                BringToFrontApp();
            }
            try
            {
                // The notify icon's Tag holds the balloon text; when present, the text is pushed
                // into the page as an encoded string argument.
                string strText = (string)((NotifyIcon)sender).Tag;
                if (!string.IsNullOrEmpty(strText))
                    this.BeginInvoke((MethodInvoker)(() =>
                {
                    _browser.EvaluateScriptAsync(
                        string.Format("push_ballonTipMessage(\"{0}\")", HttpUtility.JavaScriptStringEncode(strText)));
                }));
            }
            catch (Exception) {
                
            }

            // The icon is disposed after each click, so each notification icon handles only one
            // click.
            try
            {
                ((NotifyIcon)sender).Dispose();
            }
            catch (Exception) 
            {
                throw;
            }
        }

        void BringToFrontApp()
        {
            // TopMost is turned on only for the foreground call and off again, so the window comes
            // forward without staying on top.
            TopMost = true;
            SetForegroundWindow(this.Handle.ToInt32());
            // ShowWindow is called only when the window is minimized.
            if( WindowState == FormWindowState.Minimized )
            { 
                ShowWindow( this.Handle, 9 );
            }
            TopMost = false;
        }

        private void loadNewScreenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LoadDataWorkspaceFromServer();
        }

        private void exitApplicationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The item does not toggle itself, so Checked is flipped here before it is saved and
            // applied.
            alwaysOnTopToolStripMenuItem.Checked = !alwaysOnTopToolStripMenuItem.Checked;
            this.WriteConfig("AlwaysOnTop", alwaysOnTopToolStripMenuItem.Checked ? "true" : "false");
            
            this.BeginInvoke((MethodInvoker)(() =>
            {
                // TopMost is applied on a later message-loop pass through BeginInvoke.
                TopMost = alwaysOnTopToolStripMenuItem.Checked;
            }));
        }

        private void fullScreenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fullScreenToolStripMenuItem.Checked = !fullScreenToolStripMenuItem.Checked;
            this.WriteConfig("FullScreen", fullScreenToolStripMenuItem.Checked ? "true" : "false");
            FullScreenMode();
        }

        /// <summary>
        /// Public, and driven entirely by the full-screen item's Checked state, so a caller must
        /// set that item before calling this.
        /// </summary>
        public void FullScreenMode()
        {
            this.BeginInvoke((MethodInvoker)(() =>
            {
                if (fullScreenToolStripMenuItem.Checked)
                {
                    // The window leaves the maximized state first, then goes borderless and covers
                    // the whole screen it is on, taskbar area included, because Screen.Bounds is
                    // used rather than WorkingArea.
                    WindowState = FormWindowState.Normal;
                    FormBorderStyle = FormBorderStyle.None;
                    Bounds = Screen.FromControl(this).Bounds;
                }
                else
                {
                    // Leaving full screen always maximizes the window, rather than restoring its
                    // earlier size.
                    WindowState = FormWindowState.Maximized;
                    FormBorderStyle = FormBorderStyle.Sizable;
                }
                Activate();
            }));
        }

        /// <summary>
        /// The four TSE items work as a radio group. Each handler checks its own item, clears the
        /// other three, saves TSESetting and restarts the application.
        /// </summary>
        private void tseLiteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tseliteToolStripMenuItem.Checked = true;
            tseDelayToolStripMenuItem.Checked = false;
            notOvrrideTSEToolStripMenuItem.Checked = false;
            disabledTSEToolStripMenuItem.Checked = false;

            SaveConfig("TSESetting", "lite");

            RestartApp(false);
        }

        private void tseDelayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tseliteToolStripMenuItem.Checked = false;
            tseDelayToolStripMenuItem.Checked = true;
            notOvrrideTSEToolStripMenuItem.Checked = false;
            disabledTSEToolStripMenuItem.Checked = false;

            
            SaveConfig("TSESetting", "delay");

            RestartApp(false);
        }

        private void notOvrrideTSEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tseliteToolStripMenuItem.Checked = false;
            tseDelayToolStripMenuItem.Checked = false;
            notOvrrideTSEToolStripMenuItem.Checked = true;
            disabledTSEToolStripMenuItem.Checked = false;

            // The empty string is the TSESetting value saved for the not-override choice.
            SaveConfig("TSESetting", "");
            
            RestartApp(false);
        }

        private void disabledTSEToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tseliteToolStripMenuItem.Checked = false;
            tseDelayToolStripMenuItem.Checked = false;
            notOvrrideTSEToolStripMenuItem.Checked = false;
            disabledTSEToolStripMenuItem.Checked = true;

            SaveConfig("TSESetting", "disabled");
            RestartApp(false);
        }


        private void logfileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike always-on-top, Checked is read as the item has already set it, with no toggle
            // here.
            _isLogFileEnable = logfileToolStripMenuItem.Checked;
            SaveConfig("LogFileEnable", _isLogFileEnable ? "true" : "false");
        }



        private void ffLibraryToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The menu item's display text is used as the permission string for the library
            // dialog.
            string strPermission = ((ToolStripMenuItem)sender).Text;

            if (_cs == null || string.IsNullOrEmpty(_cs.LoginName))
                return;

            if (_ffLibraryForm != null)
                return;

            _ffLibraryForm = new FFLibraryForm();
            // The dialog receives the login name and the permission, both as fields and shown in
            // its permission text box.
            _ffLibraryForm._strUsername = _cs.LoginName;
            _ffLibraryForm._strPermission = strPermission;
            _ffLibraryForm.txtPermission.Text = strPermission;
            _ffLibraryForm.OnSendCommand += _ffLibraryForm_OnSendCommand;
            _ffLibraryForm.OnSendAspenMessage += _ffLibraryForm_OnSendAspenMessage;
            _ffLibraryForm.ShowDialog();
            _ffLibraryForm.OnSendCommand -= _ffLibraryForm_OnSendCommand;
            _ffLibraryForm.OnSendAspenMessage -= _ffLibraryForm_OnSendAspenMessage;
            _ffLibraryForm.Dispose();
            _ffLibraryForm = null;
        }

        private void AutomaticUpdateToolStripMenuItem_CheckedChanged(object sender, EventArgs e)
        {
            // Saves the choice under the AutoUpdate registry value, as "1" when checked and "0"
            // otherwise.
            bool isChecked = AutomaticUpdateToolStripMenuItem.Checked;
            if (isChecked)
            {
                Utilities.WriteRegistry("AutoUpdate", "1");

            }
            else
            {
                Utilities.WriteRegistry("AutoUpdate", "0");
            }
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
