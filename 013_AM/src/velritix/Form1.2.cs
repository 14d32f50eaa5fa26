/*
 * Dispatches commands sent from the embedded Chromium page to native desktop actions. The command
 * name is matched against a chain of substring tests, and the first test that matches handles the
 * call. Most handlers parse the parameter as a flat JSON object of string values, take the keys
 * they need, and return if a required key is missing. They reply by formatting the caller's
 * CallbackFn string with a JavaScript-escaped value and evaluating it in the browser. UI work is
 * posted to the form's thread with BeginInvoke, or run there synchronously with Invoke. The web
 * side shares a state file of named variables, a text log and the form list with the helpers
 * below. Those helpers rotate a debug log, detach SystemEvents handlers through reflection, start
 * a cross-window drag and format or check JSON.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using System.IO;

using mellaRex;

using BrareLor;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;
using System.Threading;

using System.Runtime.InteropServices;
using System.Drawing;
using System.Web.UI;

using Newtonsoft.Json;
using System.Data;
using velritix.AAA;

namespace velritix
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Receives a command name and a raw parameter string from the page. Each test is IndexOf
        /// on fn, so any name containing a keyword matches, and the order of the branches decides
        /// ties. For example, a name containing "GetDeviceInformation" is caught here before the
        /// later "GetDeviceInfo" test can see it. A name that matches no branch is ignored.
        /// </summary>
        private void ControlApplicationAPIFromWeb(string fn, string param)
        {
            // The application closes only when param is exactly the lowercase string "true"; any
            // other value leaves it running.
            if (fn.IndexOf("CloseApp") > -1)
            {
                // Bước 1 : Close các form của ứng dung
                // Bước 3 : Close application

                if (param == "true")
                {
                    // Queued on the UI thread so the secondary forms are closed before the main
                    // form is closed.
                    BeginInvoke(new MethodInvoker(() =>
                    {
                        CloseAllForm();

                        Close();
                    }));
                }
            }
            else if (fn.IndexOf("ClearQueue") > -1)
            {
                try
                {

                }
                catch
                {

                }
            }
            else if (fn.IndexOf("PingToCon") > -1)
            {
                // Counts pings from the page. The log console opens on exactly the 20th ping,
                // because the test is equality and later pings never equal 20 again.
                _CounterClickForInitlogConsole++;

                if (_CounterClickForInitlogConsole == 20)
                    OpenLogConsole();

                // Records the time of the first ping only; later pings leave it unchanged.
                if (_DTFirstClick == DateTime.MinValue)
                    _DTFirstClick = DateTime.Now;
            }
            else if (fn.IndexOf("GetDeviceInformation") > -1)
            {
                string strError = null;
                // Serializes the stored device information and pushes it through the JS handler's
                // native-event channel rather than through a per-call callback.
                string str = BrareLor.JSONTools.ObjectToJSON(_informationDevice, ref strError, true);

                _jsHandler.SendDataToWeb(Form1.FN_HANDLENATIVEEVENT, str);
            }
            else if (fn.IndexOf("GetNotification") > -1)
            {
                // Wraps one pending notification in a response of service type 25.
                BlackboxResponse objRS = new BlackboxResponse();
                objRS.TypeOfService = 25;

                // Takes one notification off the shared server queue per call. When the queue is
                // empty, the response carries an empty Data string, so the page can poll until it
                // gets an empty reply.
                if (mellaRex.ServerHandler._qOfNotification.Count > 0)
                {
                    objRS.Data = mellaRex.ServerHandler._qOfNotification.Dequeue();
                    Console.WriteLine(objRS.Data);
                }
                else
                {
                    objRS.Data = "";
                }

                string strError = null;
                string strObjNotification = JSONTools.ObjectToJSON(objRS, ref strError, true);

                JsonString(strObjNotification, objRS);
            }
            else if (fn.IndexOf("OpenURL") > -1 && fn.IndexOf("OpenURLScheme") == -1)
            {
                try
                { 
                    Uri uriToOpen;
                    // Opens only absolute http or https addresses, handing them to the shell's
                    // default handler. Relative strings, other schemes and unparsable input are
                    // dropped without a reply.
                    if (Uri.TryCreate(param, UriKind.Absolute, out uriToOpen)
                        && (uriToOpen.Scheme == Uri.UriSchemeHttp || uriToOpen.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(uriToOpen.AbsoluteUri);
                    }

                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("WebViewStopLoading") > -1)
            {
                // Runs synchronously on the UI thread: stops the current navigation, then loads
                // param as the new address.
                Invoke(new MethodInvoker(() =>
                {
                    if (_browser != null)
                    {
                        _browser.Stop();

                        _browser.Load(param);
                    }
                }));
            }
            else if (fn.IndexOf("CopyToClipboard") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                BeginInvoke(new MethodInvoker(() =>
                {
                    // Runs on the UI thread because the clipboard needs it. The copy flag is true,
                    // so the text stays available after the process exits, and the call is retried
                    // up to 5 times with no delay between attempts.
                    Clipboard.SetDataObject(lstParam["Text"], true, 5, 0);

                }));
            }
            else if (fn.IndexOf("ShowLoadingDialog") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                bool isShow = false;
                if (lstParam.ContainsKey("IsShow"))
                    if (lstParam["IsShow"].ToLower() == "true")
                        isShow = true;
                    else
                        isShow = false;
                else
                    isShow = true;

                BeginInvoke(new MethodInvoker(() =>
                {
                }));
            }
            else if (fn.IndexOf("ClearWebCache") > -1)
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                }));
            }
            else if (fn.IndexOf("SetScreenOrientations") > -1)
            {
                // Stores the raw parameter string as the orientation mode without checking its
                // value.
                _OrientationMode = param;
            }
            else if (fn.IndexOf("EncryptData") > -1)
            {
                // Text and CallbackFn are both required; if either is missing, the call returns
                // with no reply.
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strEncyptData;
                string strTextData = "";

                string strCallbackFn = "";

                if (lstParam.ContainsKey("Text"))
                {
                    strTextData = lstParam["Text"];
                }
                else
                    return;

                if (lstParam.ContainsKey("CallbackFn"))
                {
                    strCallbackFn = lstParam["CallbackFn"];
                }
                else
                    return;

                strEncyptData = EncryptionModule.Encryption.EncodeText(strTextData, "ENCRYPTION_KEY_PLACEHOLDER");
                // A null result from the encoder is sent as an empty string, so the page still
                // gets its callback on failure.
                if (strEncyptData == null)
                    strEncyptData = "";

                BeginInvoke(new MethodInvoker(() =>
                {
                    // CallbackFn is a format string whose {0} receives the quoted, escaped result.
                    // For example, "onEnc({0})" with a result of ab"c becomes onEnc("ab\"c"). The
                    // script is given a 30-second timeout.
                    _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strEncyptData) + "\""), new TimeSpan(0, 0, 30));
                }));
            }
            else if (fn.IndexOf("DecryptData") > -1)
            {
                // Mirrors EncryptData: Text and CallbackFn are required, and a null decode result
                // is replaced by an empty string before the callback.
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strEncyptData = "";

                string strDecyptData;

                string strCallbackFn = "";

                if (lstParam.ContainsKey("Text"))
                {
                    strEncyptData = lstParam["Text"];
                }
                else
                    return;

                if (lstParam.ContainsKey("CallbackFn"))
                {
                    strCallbackFn = lstParam["CallbackFn"];
                }
                else
                    return;

                strDecyptData = EncryptionModule.Encryption.DecodeText(strEncyptData, "ENCRYPTION_KEY_PLACEHOLDER");
                if (strDecyptData == null)
                    strDecyptData = "";

                BeginInvoke(new MethodInvoker(() =>
                {
                    _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strDecyptData) + "\""), new TimeSpan(0, 0, 30));
                }));
            }
            else if (fn.IndexOf("PutVar") > -1)
            {
                // Saving is delegated to SaveStateData; GetVar, RemoveVar and RemoveAllVar below
                // all work on the same state\appstate.xml file.
                SaveStateData(param);
            }
            else if (fn.IndexOf("GetVar") > -1)
            {
                try
                {
                    // The state folder is created on demand, so a first GetVar works before
                    // anything has been saved.
                    string strStatePath = Path.Combine(_strAppDataPath, "state");
                    if (!Directory.Exists(strStatePath))
                        Directory.CreateDirectory(strStatePath);

                    string strFilePath = Path.Combine(strStatePath, "appstate.xml");

                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                    string strKey = "";
                    string strGetData = null;

                    string strCallbackFn = "";

                    // Key is optional here. Without it the empty key is looked up, which normally
                    // yields an empty reply.
                    if (lstParam.ContainsKey("Key"))
                    {
                        strKey = lstParam["Key"];
                    }

                    // CallbackFn is required, because there is no other way to return the value.
                    if (lstParam.ContainsKey("CallbackFn"))
                    {
                        strCallbackFn = lstParam["CallbackFn"];
                    }
                    else
                        return;

                    KeyValuePairConfig.DictionarySerializer<String, String> dict = new KeyValuePairConfig.DictionarySerializer<String, String>();
                    Dictionary<string, string> lstVar;

                    // A missing state file is treated as an empty dictionary rather than an error.
                    if (File.Exists(strFilePath))
                        lstVar = dict.Deserialize(strFilePath);
                    else
                        lstVar = new Dictionary<string, string>();

                    if (lstVar.ContainsKey(strKey))
                        strGetData = lstVar[strKey];

                    // Stored values are passed through DecodeText with the app-state key before
                    // they are returned, so entries are expected to be held in encoded form. An
                    // absent key replies with an empty string.
                    if (strGetData != null)
                        strGetData = EncryptionModule.Encryption.DecodeText(strGetData, "APP_STATE_KEY_PLACEHOLDER");
                    else
                        strGetData = "";

                    BeginInvoke(new MethodInvoker(() =>
                    {
                        _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strGetData) + "\""), new TimeSpan(0, 0, 30));
                    }));
                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("RemoveAllVar") > -1)
            {
                // Overwrites the state file with an empty dictionary, creating the file if it
                // didn't exist.
                try
                {
                    string strStatePath = Path.Combine(_strAppDataPath, "state");
                    if (!Directory.Exists(strStatePath))
                        Directory.CreateDirectory(strStatePath);

                    string strFilePath = Path.Combine(strStatePath, "appstate.xml");

                    KeyValuePairConfig.DictionarySerializer<String, String> dict = new KeyValuePairConfig.DictionarySerializer<String, String>();

                    Dictionary<string, string> lstVar = new Dictionary<string, string>();

                    dict.Serialize(strFilePath, lstVar);
                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("RemoveVar") > -1)
            {
                try
                {
                    string strStatePath = Path.Combine(_strAppDataPath, "state");
                    if (!Directory.Exists(strStatePath))
                        Directory.CreateDirectory(strStatePath);

                    string strFilePath = Path.Combine(strStatePath, "appstate.xml");

                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                    string strKey = "";

                    // Key is required; without it nothing is loaded or written.
                    if (lstParam.ContainsKey("Key"))
                    {
                        strKey = lstParam["Key"];
                    }
                    else
                        return;

                    KeyValuePairConfig.DictionarySerializer<String, String> dict = new KeyValuePairConfig.DictionarySerializer<String, String>();
                    Dictionary<string, string> lstVar;

                    if (File.Exists(strFilePath))
                        lstVar = dict.Deserialize(strFilePath);
                    else
                        lstVar = new Dictionary<string, string>();

                    if (lstVar.ContainsKey(strKey))
                        lstVar.Remove(strKey);

                    // The file is rewritten even when the key was not present, so this call also
                    // creates an empty state file if none existed.
                    dict.Serialize(strFilePath, lstVar);
                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("BringToFront") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strScreenFormID = null;
                // FormID is optional; when it is absent, null is passed on to BrintToFrontForm.
                if (lstParam.ContainsKey("FormID"))
                {
                    strScreenFormID = lstParam["FormID"];
                }

                BrintToFrontForm(strScreenFormID);
            }
            else if (fn.IndexOf("PlaySound") > -1)
            {
                string fileNameToPlaySound = param;

                try
                {
                    // An empty or null name falls back to default.wav.
                    if (string.IsNullOrEmpty(fileNameToPlaySound))
                    {
                        fileNameToPlaySound = "default.wav";
                    }

                    // Sound names are resolved under bin\Sounds in the application data folder.
                    // For example, "alert.wav" resolves to <appdata>\bin\Sounds\alert.wav.
                    fileNameToPlaySound = Path.Combine(_strAppDataPath, string.Format("bin\\Sounds\\{0}", fileNameToPlaySound));
                    System.Media.SoundPlayer player = new System.Media.SoundPlayer(fileNameToPlaySound);
                    // Loaded here so a missing file fails in this try (Mono's Play loads on a pool thread, where it ends the process).
                    player.Load();
                    // Play returns immediately and the sound plays in the background. Load and
                    // playback errors raised here are swallowed by the catch.
                    player.Play();
                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("GetDeviceInfo") > -1)
            {
                string errorMessage = "";

                string strCallbackFn = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                // Replies with two values, the APPID and the machine name, so the CallbackFn
                // format string is expected to contain both {0} and {1}.
                string strDeviceID = APPID;
                string strDeviceName = System.Environment.MachineName;

                // CallbackFn is required; without it no reply is sent.
                if (lstParam.ContainsKey("CallbackFn"))
                {
                    strCallbackFn = lstParam["CallbackFn"];
                }
                else
                    return;


                BeginInvoke(new MethodInvoker(() =>
                {
                    _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strDeviceID) + "\"", "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strDeviceName) + "\""), new TimeSpan(0, 0, 30));
                }));
            }
            else if (fn.IndexOf("InjectAppParameters") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                // Every setting is optional and is applied only when its key is present.
                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("dk_actualshare"))
                    {
                        // This flag can only be switched on, case-insensitively on "true"; any
                        // other value leaves the current setting as it is rather than clearing it.
                        if (lstParam["dk_actualshare"].ToUpper() == "TRUE")
                            AspenQuote.UseActualShare = true;
                    }
                }

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("dk_exchWarrantDW"))
                    {
                        AspenChart.SetWarrantOrDwExchange(lstParam["dk_exchWarrantDW"]);
                    }
                }

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("dk_exchVolInLot"))
                    {
                        AspenChart.SetVolInLotExchange(lstParam["dk_exchVolInLot"]);
                    }
                }

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("dk_dwSuffix"))
                    {
                        AspenQuote.SetDwSuffix(lstParam["dk_dwSuffix"]);
                    }
                }

                // The chart data path is set on every call, even when the parameter did not parse.
                // It is set before the size limits that follow.
                AspenChart.SetTSSApplicationDataPath(_strAppDataPath);

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("TSSMaxSymbolsPerFile"))
                    {
                        AspenChart.SetTSSMaxSymbolsPerFile(lstParam["TSSMaxSymbolsPerFile"]);
                    }
                }

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("TSSMaxSymbolsInCache"))
                    {
                        AspenChart.SetTSSMaxSymbolsInCache(lstParam["TSSMaxSymbolsInCache"]);
                    }
                }

                if (lstParam != null)
                {
                    if (lstParam.ContainsKey("TSSMaxBarsInCache"))
                    {
                        AspenChart.SetTSSBarsInCache(lstParam["TSSMaxBarsInCache"]);
                    }
                }
            }
            else if (fn.IndexOf("UpdateSymbolCacheData") > -1)
            {
                // A null or empty parameter leaves the symbol cache untouched. Otherwise the JSON
                // is cleaned before it is stored.
                if (param != null && param.Length > 0)
                {
                    ELNODOR.ChartAdapter.AGConfigUtil.SetSILCache(ELNODOR.ChartAdapter.AGConfigUtil.CleanJson(param));
                }


            }
            else if (fn.IndexOf("MatrixTable") > -1)
            {
                string errorMessage = "";

                // The payload arrives as a quoted, backslash-escaped JSON string, so the
                // backslashes and the outer quotes are removed before parsing.
                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param.Replace("\\", "").Trim('"'), ref errorMessage);

                DataTable dt = new DataTable();

                dt.Columns.Add(new DataColumn("Symbol"));

                string strKey, strContKey;

                string[] strKeys;

                DataRow nrow;
                DataRow[] arrRow;

                string strFilter = "";
                // The optional filter comes from the log form's search box. When no log form
                // exists, every symbol is included.
                if (_logFrm != null)
                {
                    strFilter = _logFrm.txtMatrixSymbolSearch.Text.Trim();
                }

                SortedDictionary<string, bool> arrValType = new SortedDictionary<string, bool>();

                double fVal;

                // First pass: each key has the form "SYMBOL-FIELD", and only the first two
                // dash-separated parts are used. Keys without a dash are ignored. A field becomes
                // numeric only if every non-empty value for it parses as a double. For example,
                // {"AAA-price":"10.5","BBB-price":"x"} makes price a string field.
                foreach (KeyValuePair<string, string> pair in lstParam)
                {
                    strKeys = pair.Key.Split('-');

                    if (strKeys.Length > 1)
                    {
                        strContKey = strKeys[0];
                        strKey = strKeys[1];

                        if (!arrValType.ContainsKey(strKey))
                            arrValType.Add(strKey, true);

                        if (!string.IsNullOrEmpty(pair.Value))
                            if (!double.TryParse(pair.Value, out fVal))
                                arrValType[strKey] = false;
                    }
                }

                // Adds one column per field. The SortedDictionary puts the fields in alphabetical
                // order after the leading Symbol column.
                foreach (KeyValuePair<string, bool> pair in arrValType)
                {
                    if (!dt.Columns.Contains(pair.Key))
                    {
                        if (!pair.Value)
                            dt.Columns.Add(new DataColumn(pair.Key, Type.GetType("System.String")));
                        else
                            dt.Columns.Add(new DataColumn(pair.Key, Type.GetType("System.Double")));
                    }

                }

                int n = 0;
                // Second pass: fills one row per symbol, applying the filter as a case-insensitive
                // substring match on the symbol.
                foreach (KeyValuePair<string, string> pair in lstParam)
                {
                    strKeys = pair.Key.Split('-');
                    if (strKeys.Length > 1)
                    {
                        strContKey = strKeys[0];
                        strKey = strKeys[1];

                        if (string.IsNullOrEmpty(strFilter) || strContKey.IndexOf(strFilter, StringComparison.OrdinalIgnoreCase) > -1)
                        {
                            //Add strContKey to row
                            arrRow = dt.Select(string.Format("Symbol='{0}'", strContKey.Replace("'", "''")));
                            if (arrRow == null || arrRow.Length == 0)
                            {
                                nrow = dt.NewRow();

                                nrow["Symbol"] = strContKey;

                                // In numeric columns an empty value leaves the cell as DBNull;
                                // string columns take the value as given, including empty strings.
                                // For example, "AAA-price":"10.5" followed by "AAA-name":"x"
                                // creates one AAA row with price 10.5 and name x.
                                if (arrValType[strKey])
                                {
                                    if (!string.IsNullOrEmpty(pair.Value))
                                        nrow[strKey] = double.Parse(pair.Value);
                                }
                                else
                                    nrow[strKey] = pair.Value;

                                dt.Rows.Add(nrow);
                            }
                            else
                            {
                                if (arrValType[strKey])
                                {
                                    if (!string.IsNullOrEmpty(pair.Value))
                                        arrRow[0][strKey] = double.Parse(pair.Value);
                                }
                                else
                                    arrRow[0][strKey] = pair.Value;
                            }
                        }
                    }
                }

                DataView dv = new DataView(dt);

                // Rows are shown sorted by symbol, whatever order the keys arrived in.
                dv.Sort = "Symbol asc";

                BeginInvoke(new MethodInvoker(() =>
                {
                    try
                    {
                        if (_logFrm != null)
                        {
                            _logFrm.SetMatrixTable(dv);
                            // The column count includes the Symbol column, so two fields are
                            // reported as 3 columns.
                            _logFrm.lblMatrixTable.Text = string.Format("Total {0} rows,{1} columns", dt.Rows.Count, dt.Columns.Count);
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }));
            }
            else if (fn.IndexOf("AAAPermission") > -1)
            {
                // Invoke makes this run synchronously on the UI thread. The JSON is cleaned of
                // escapes and indented before it is shown. A string that fails to parse throws out
                // of Invoke back to this method's caller.
                Invoke(new MethodInvoker(() =>
                {
                    if (_aaaPermissionFrm != null && param != null)
                    {
                        string strTemp = FormatJson(param.Replace("\\", "").Trim('"'));
                        _aaaPermissionFrm.txtAAAPermission.Text = strTemp;
                    }
                }));
            }
            else if(fn.IndexOf("OverrideDebugKey")>-1)
            {
                string strDebugKey = param;
                Console.WriteLine(strDebugKey);
                // When the page reports a debug key that differs from the configured one, the
                // configured key is written into sessionStorage and then read back under the
                // OverrideDebugKey name. Once the values match, this branch does nothing.
                if (strDebugKey != _strDebugKeySetting)
                {
                    ExecuteJSFunction(string.Format("sessionStorage[\"ss_debugkey\"]=\"{0}\";", System.Web.HttpUtility.JavaScriptStringEncode(_strDebugKeySetting)));
                    ExecuteJSFunction(@"sessionStorage.getItem(""ss_debugkey"")", "OverrideDebugKey");
                }
            }
            else if (fn.IndexOf("WriteLog") > -1)
            {
                try
                {
                    // Page log lines go to bin\log\log.txt under the application data folder. This
                    // is separate from the Debug.txt file that LogTextToFile writes.
                    string strLogPath = Path.Combine(_strAppDataPath, @"bin\log\");
                    if (!Directory.Exists(strLogPath))
                        Directory.CreateDirectory(strLogPath);

                    string strFilePath = Path.Combine(strLogPath, "log.txt");

                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                    string strLogMessage = "";

                    // A missing "message" key ends the call without writing anything.
                    if (lstParam.ContainsKey("message"))
                    {
                        strLogMessage = lstParam["message"];
                    }
                    else
                        return;

                    StreamWriter sw = null;

                    try
                    {
                        // Opens the file in append mode. The finally block closes it whether or
                        // not the write succeeded.
                        sw = new StreamWriter(strFilePath, true);
                        sw.WriteLine(strLogMessage);
                    }
                    catch
                    {

                    }
                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                        }
                    }


                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("OpenNewScreen") > -1)
            {
                try
                {
                    string strTitle = Guid.NewGuid().ToString("N").ToUpper();
                    string strLoadURL = "";

                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                    string strScreenFormID = Guid.NewGuid().ToString("N").ToUpper();
                    string strScreenFormTitle = null;

                    string strWindowPosition = "";
                    bool isFullScreen = false;
                    bool isAlwaysTop = false;

                    Rectangle rectWindowState = new Rectangle(0, 0, 0, 0);
                    FormWindowState lastStateOfForm = FormWindowState.Maximized;

                    if (lstParam.ContainsKey("Title"))
                    {
                        strScreenFormTitle = lstParam["Title"];
                    }

                    // FormID and URL are required; without either, no window is created.
                    if (lstParam.ContainsKey("FormID"))
                    {
                        strScreenFormID = lstParam["FormID"];
                    }
                    else
                        return;

                    if (lstParam.ContainsKey("URL"))
                    {
                        strLoadURL = lstParam["URL"];
                    }
                    else
                    {
                        return;
                    }

                    if (lstParam.ContainsKey("WindowPosition"))
                    {
                        strWindowPosition = lstParam["WindowPosition"];

                        // Expects "x,y,width,height", for example "100,50,800,600" becomes
                        // Rectangle(100, 50, 800, 600). Without this key the rectangle stays all
                        // zeros.
                        string[] lst = strWindowPosition.Split(',');

                        rectWindowState = new Rectangle(int.Parse(lst[0]), int.Parse(lst[1]), int.Parse(lst[2]), int.Parse(lst[3]));
                    }

                    if (lstParam.ContainsKey("WindowState"))
                    {
                        strWindowPosition = lstParam["WindowState"];

                        string[] lst = strWindowPosition.Split(' ');

                        // The integer is cast to FormWindowState, where 0 is Normal, 1 is
                        // Minimized and 2 is Maximized. Maximized is used when the key is absent.
                        lastStateOfForm = (FormWindowState)int.Parse(strWindowPosition);
                    }

                    if (lstParam.ContainsKey("FullScreen"))
                    {
                        // Values that don't parse as booleans count as false.
                        if (!bool.TryParse(lstParam["FullScreen"], out isFullScreen))
                            isFullScreen = false;
                    }

                    if (lstParam.ContainsKey("AlwaysOnTop"))
                    {
                        if (!bool.TryParse(lstParam["AlwaysOnTop"], out isAlwaysTop))
                            isAlwaysTop = false;
                    }

                    if (lstParam.ContainsKey("URL"))
                    {
                        strLoadURL = lstParam["URL"];
                    }

                    CreateNewScreen(strScreenFormTitle, strScreenFormID, strLoadURL, rectWindowState, lastStateOfForm, isFullScreen, isAlwaysTop);
                }
                catch (Exception ex)
                {
                    // Any exception in the parsing above, such as a non-numeric position or fewer
                    // than four parts, falls back to opening a screen titled with the raw
                    // parameter string.
                    string strTitle = param;

                    OpenNewScreen(strTitle);
                }
            }
            else if (fn.IndexOf("SetTitle") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strScreenFormID = Guid.NewGuid().ToString("N").ToUpper();
                string strScreenFormTitle = "";

                // Title is optional and defaults to empty; FormID is required.
                if (lstParam.ContainsKey("Title"))
                {
                    strScreenFormTitle = lstParam["Title"];
                }

                if (lstParam.ContainsKey("FormID"))
                {
                    strScreenFormID = lstParam["FormID"];
                }
                else
                    return;

                SetFormTitle(strScreenFormID, strScreenFormTitle);
            }
            else if (fn.IndexOf("CloseFormByID") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strScreenFormID = Guid.NewGuid().ToString("N").ToUpper();

                // FormID is required; without it no form is closed.
                if (lstParam.ContainsKey("FormID"))
                {
                    strScreenFormID = lstParam["FormID"];
                }
                else
                    return;


                CloseFormByID(strScreenFormID);
            }
            else if (fn.IndexOf("CloseAllForm") > -1)
            {
                CloseAllForm();
            }

            else if (fn.IndexOf("SendSymbolToScreen") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strScreenFormID;
                string strSymbol = "";

                // Both FormID and Symbol must be present before the symbol is forwarded.
                if (lstParam.ContainsKey("FormID"))
                {
                    strScreenFormID = lstParam["FormID"];
                }
                else
                    return;

                if (lstParam.ContainsKey("Symbol"))
                {
                    strSymbol = lstParam["Symbol"];
                }
                else
                {
                    return;
                }

                SendSymbolToForm(strScreenFormID, strSymbol);
            }
            else if (fn.IndexOf("GetWorkspace") > -1)
            {
                try
                {
                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);
                    // Without a CallbackFn, the reply goes to GetWorkspaceResponse.
                    string strCallbackFn = "GetWorkspaceResponse({0})";

                    if (lstParam.ContainsKey("CallbackFn"))
                        strCallbackFn = lstParam["CallbackFn"];

                    // GetWorkspace and the reply run synchronously on the UI thread. Invoke
                    // rethrows exceptions from inside the delegate, so they reach the catch below
                    // and are logged.
                    Invoke(new MethodInvoker(() =>
                    {
                        string dataJson = GetWorkspace();
                        _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(dataJson) + "\""), new TimeSpan(0, 0, 30));
                    }));
                }
                catch (Exception exp)
                {
                    LogTextToFile("GetWorkspace(): " + exp.ToString());
                }
            }
            else if (fn.IndexOf("ShowBallonTip") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);
                bool isShow = false;
                // Defaults used when a key is absent: title "Aspen Desktop", display time 5000 ms
                // and mode "Always".
                string strTitle = "Aspen Desktop";
                string strBody = "";
                string strIconURL = "";
                string strState = "";
                int nTimeToShowInMS = 5000;

                string strMode = "Always";

                if (lstParam.ContainsKey("Title"))
                    strTitle = lstParam["Title"];
                if (lstParam.ContainsKey("Body"))
                    strBody = lstParam["Body"];
                if (lstParam.ContainsKey("State"))
                    strState = lstParam["State"];
                if (lstParam.ContainsKey("IconURL"))
                    strIconURL = lstParam["IconURL"];
                // TimeToShowInMS must be an integer string, because int.Parse throws on anything
                // else and no balloon is shown.
                if (lstParam.ContainsKey("TimeToShowInMS"))
                    nTimeToShowInMS = int.Parse(lstParam["TimeToShowInMS"]);
                if (lstParam.ContainsKey("Mode"))
                    strMode = lstParam["Mode"];

                BeginInvoke(new MethodInvoker(() =>
                {
                    showBalloon(strTitle, strBody, strIconURL, strMode, nTimeToShowInMS, strState);
                }));
            }
            else if (fn.IndexOf("ClearChartCachedData") > -1)
            {

                ELNODOR.ChartAdapter.AMChartClient aspenchartclient = _cs.Server.ClientSession.AspenChartClient;

                // The local chart cache is cleared only when a chart client exists, has TSE
                // enabled and has an SQLite manager. Otherwise the request is ignored.
                if (aspenchartclient != null && aspenchartclient.EnableTSE && aspenchartclient.SQLiteMgr != null)
                {
                    aspenchartclient.SQLiteMgr.ClearChartLocalCache(false);
                }
            }
            else if (fn.IndexOf("ApplicationStartDrag")>-1)
            {
                // Drag start requests are consumed here and do nothing. StartDragOnWindow is the
                // method that performs a drag.
                return;
            }
            else if (fn.IndexOf("GetAspenConnectionState") > -1)
            {
                try
                {
                    string errorMessage = "";

                    Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);
                    // Replies "Unknown" if any link in the connection chain cannot be read.
                    string strState = "Unknown";

                    string strCallbackFn = "";

                    if (lstParam.ContainsKey("CallbackFn"))
                    {
                        strCallbackFn = lstParam["CallbackFn"];
                    }
                    else
                        return;

                    try
                    {
                        strState = _cs.AspenChartClient.Client.CoreMain.ConInfo.ConnectionState.ToString();
                    }
                    catch (Exception ex)
                    {

                    }

                    BeginInvoke(new MethodInvoker(() =>
                    {
                        _browser.EvaluateScriptAsync(string.Format(strCallbackFn, "\"" + System.Web.HttpUtility.JavaScriptStringEncode(strState) + "\""), new TimeSpan(0, 0, 30));
                    }));
                }
                catch (Exception ex)
                {

                }
            }
            else if (fn.IndexOf("SendDebugLog") > -1)
            {
                string errorMessage = "";

                Dictionary<string, string> lstParam = JSONTools.JSONToObjectNoType(param, ref errorMessage);

                string strText;

                if (lstParam.ContainsKey("Text"))
                {
                    strText = lstParam["Text"];
                }
                else
                    return;

                // The text is written only when file logging is enabled, because LogTextToFile
                // checks that flag.
                LogTextToFile(strText);
            }

        }

        /// <summary>
        /// Appends a timestamped line to log\Debug.txt in the application data folder, but only
        /// when file logging is enabled. If the log folder cannot be created, the text is dropped.
        /// </summary>
        private void LogTextToFile(string strLogText)
        {
            if (_isLogFileEnable)
            {
                // The log path is resolved once and then kept in the field for later calls.
                if (_strLogPath == null)
                    _strLogPath = Path.Combine(_strAppDataPath, "log");
                if (!Directory.Exists(_strLogPath))
                {
                    try
                    {
                        Directory.CreateDirectory(_strLogPath);
                    }
                    catch (Exception ex)
                    {
                        return;
                    }
                }

                string strLogFile = Path.Combine(_strLogPath, "Debug.txt");

                if (File.Exists(strLogFile))
                {
                    var fi = new FileInfo(strLogFile);
                    long len = fi.Length;
                    // Rotates the log once it exceeds 100 MB (104,857,600 bytes). The current file
                    // replaces any previous Debug.txt.old, and the next write starts a new file.
                    if (fi.Length > 100 * 1024 * 1024)
                    {
                        File.Copy(strLogFile, strLogFile + ".old", true);
                        File.Delete(strLogFile);
                    }
                }

                // The prefix is formatted with the en-US culture as two-digit day, two-digit
                // month, four-digit year with no separators, then 24-hour time, followed by the
                // text and CRLF.
                File.AppendAllText(strLogFile, DateTime.Now.ToString("ddMMyyyy HH:mm:ss", _enUS) + " " + strLogText + "\r\n");
            }
        }

        /// <summary>
        /// Uses reflection on the private members of SystemEvents to detach UserPreferenceChanged
        /// handlers whose WinForms synchronization context targets a live thread other than managed
        /// thread 1. Any exception, including a subscriber with no sync context, stops the pass at
        /// that point and leaves the remaining subscribers attached. The error is printed to the
        /// console.
        /// </summary>
        public static void UnsubscribeSystemEvents()
        {
            try
            {
                // Obtain a reference to the HandlerList object used by SystemEvents.
                object handlerList = typeof(Microsoft.Win32.SystemEvents).GetField("_handlers", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

                // Enumerate all event invokers.
                object entryCollection = handlerList.GetType().GetProperty("Values").GetValue(handlerList);
                // Both collections are copied with ToArray first, because removing handlers
                // changes the lists while they are being walked.
                foreach (object entry in (entryCollection as System.Collections.IEnumerable).OfType<object>().ToArray())
                {
                    // Enumerate all subscribers to the entry's event invoker.
                    foreach (object subscriber in (entry as System.Collections.IEnumerable).OfType<object>().ToArray())
                    {
                        object syncContext = subscriber.GetType().GetField("_syncContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(subscriber);
                        if (syncContext == null)
                            throw new Exception("syncContext missing");
                        // Subscribers that don't marshal through a WinForms context are left
                        // alone.
                        if (!(syncContext is WindowsFormsSynchronizationContext))
                            continue;
                        WeakReference destinationThreadRef = (WeakReference)(syncContext.GetType().GetField("destinationThreadRef", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(syncContext));
                        // The context holds its target thread only weakly; if that thread has been
                        // collected, there is nothing to detach.
                        if (!destinationThreadRef.IsAlive)
                            continue;
                        System.Threading.Thread thread = (System.Threading.Thread)destinationThreadRef.Target;

                        // Ignore subscribers on the main UI thread; only subscribers on the finalizer thread will prevent the app from exiting.
                        if (thread.ManagedThreadId == 1)
                            continue;

                        // Unsubscribe the event handler.
                        Delegate sessionEndedInvoker = (Delegate)subscriber.GetType().GetField("_delegate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(subscriber);
                        // A UserPreferenceChangedEventHandler is rebuilt from the captured method
                        // and removed from UserPreferenceChanged, whichever event the entry
                        // belonged to.
                        UserPreferenceChangedEventHandler unsubTarget = (UserPreferenceChangedEventHandler)Delegate.CreateDelegate(typeof(UserPreferenceChangedEventHandler), sessionEndedInvoker.Method);
                        Microsoft.Win32.SystemEvents.UserPreferenceChanged -= unsubTarget;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Starts a drag of one screen form. Without a formId key, nothing happens. The x and y
        /// keys are parsed as integers, and parsing throws if they are missing or not numeric.
        /// </summary>
        private void StartDragOnWindow(Dictionary<string, string> data)
        {
            if (!data.ContainsKey("formId"))
                return;
            string formId = data["formId"];
            int windowX = int.Parse(data["x"]);
            int windowY = int.Parse(data["y"]);

            // On the UI thread, clears the drag flags on every open form and marks the form whose
            // FormID matches as the source. Each form's page is notified through
            // NotifyCommonEvent("onDragStart", ...).
            BeginInvoke(new MethodInvoker(() =>
            {
                if (!string.IsNullOrEmpty(formId))
                {
                    ScreenForm isDrag = null;
                    foreach (ScreenForm frm in _lstOfForm)
                    {
                        frm.isDragOver = false;
                        frm.isDragSource = false;

                        if (frm.WindowsState.FormID == formId)
                        {
                            frm.isDragSource = true;
                            isDrag = frm;
                        }

                        var command = @"NotifyCommonEvent(""onDragStart"",'{""formId"": """ + formId + @"""}')";
                        frm._browser.EvaluateScriptAsync(command);

                        // DoDragDrop starts a Copy drag with a text payload and blocks until the
                        // drop ends.
                        DoDragDrop("Test", DragDropEffects.Copy);

                    }
                    // The global dragging flag is set only when one of the open forms matched the
                    // id.
                    if (isDrag != null)
                    {
                        isDragging = true;
                    }
                }
            }));
        }

        /// <summary>
        /// Re-indents a JSON string. Invalid JSON throws from JToken.Parse.
        /// </summary>
        private static string FormatJson(string json)
        {
            return JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Returns true when the string parses as JSON. On failure it returns false with the full
        /// exception text in strError. The indented text is built only as a side effect of parsing
        /// and is discarded.
        /// </summary>
        public static bool ValidateJson(string json, ref string strError)
        {
            try
            {
                var obj = JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);

                return true;
            }
            catch(Exception ex)
            {
                strError = ex.ToString();
                return false;
            }
        }
    }
}
