/*
 * Bridges C# and the page hosted in a Chromium browser control. JsHandler.SendDataToWeb sorts
 * outgoing events. Reload, page-jump and foreground/background events become javascript: calls to
 * ListenerJavaInterface; each is queued in a Runnable and run at once on the form's thread. Any
 * other event is wrapped as JSON text and queued for the page to fetch through
 * webGetMessageFromClient. That call drains the Runnable's queue and, when the queue is empty,
 * asks _evtGetMessage subscribers for a message. Options holds the SSO command-line value.
 */
using CefSharp;
using CefSharp.WinForms;
using CommandLine;
using CommandLine.Text;
using velritix.Module;
using velritix.Module.common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace velritix
{
    class Options
    {
        /// <summary>
        /// The CommandLine library parses this as the SSO option, and an absent option leaves an
        /// empty string.
        /// </summary>
        [Option("SSO", Default = "", Required = false, HelpText = "SSO parameters.")]
        public string SSO { get; set; }
    }

    public class JsHandler
    {
        /// <summary>
        /// Handlers fill strMsg by reference, and their value is returned to the page when nothing
        /// is queued.
        /// </summary>
        public delegate void GetMessage(ref String strMsg);
        public event GetMessage _evtGetMessage;

        private Form activity;
        private ChromiumWebBrowser webView;
        private Action<string, string> _callBack;
        private const string FN_HANDLE_RELOAD_STATE = "handleReloadState";
        private const string FN_HANDLE_GOTO_PAGE = "gotoPage";
        /// <summary>
        /// SendDataToWeb creates this on its first call, and both directions share it; until then
        /// it is null.
        /// </summary>
        private Runnable _run;
        /// <summary>
        /// Holds the last built javascript: URL; it is still null when passed to the Runnable
        /// constructor on the first call.
        /// </summary>
        private String webUrl;
        public JsHandler(Form _contxt, ChromiumWebBrowser _webView, Action<String, String> callback)
        {
            activity = _contxt;
            webView = _webView;
            _callBack = callback;
        }

        //c#call to js in html 
        public void sendMessageToClient(string key, string jsString)
        {
            // Hands the pair to the callback supplied by the owner; nothing is queued here.
            _callBack(key, jsString);
        }

        //js call to c#
        public String webGetMessageFromClient()
        {
            // Returns null until the first SendDataToWeb call has created the Runnable.
            if (_run != null)
            {
                return _run.Dequeue();
            }
            return null;
        }

        //c# call to js
        public void SendDataToWeb(string fnEvent, string jsString)
        {
            try
            {
                if (_run == null)
                {
                    _run = new Runnable(webUrl, webView);
                    _run._evtGetMessage += _run__evtGetMessage;
                }
                if (fnEvent == FN_HANDLE_RELOAD_STATE)
                {

                    // The reload event carries no payload, so the second argument is always empty.
                    webUrl = String.Format("javascript:ListenerJavaInterface('{0}','{1}');", fnEvent, "");
                    _run.AddToQSendToWeb(webUrl);
                    // Invoke blocks until run executes on the form's UI thread; run removes one
                    // entry, so each enqueue here is paired with one run call.
                    activity.Invoke(new Action(_run.run));
                }
                else if (fnEvent == FN_HANDLE_GOTO_PAGE)
                {
                    // jsString goes between single quotes without encoding, so it must contain no
                    // quote or line break for the script to stay valid.
                    webUrl = String.Format("javascript:ListenerJavaInterface('{0}','{1}');", fnEvent, jsString);
                    _run.AddToQSendToWeb(webUrl);
                    activity.Invoke(new Action(_run.run));
                }
                else if(jsString.ToLower()== "foreground" || jsString.ToLower() == "background")
                {
                    webUrl = String.Format("javascript:ListenerJavaInterface('{0}','{1}');", fnEvent, JavaScriptStringEncode(jsString));
                    _run.AddToQSendToWeb(webUrl);
                    activity.Invoke(new Action(_run.run));
                }
                else
                {

                    // jsString becomes the raw value of msg, so it must already be valid JSON. For
                    // example, fnEvent login with jsString {"a":1} gives { "key": "login", "msg":
                    // {"a":1} }. fnEvent is not escaped.
                    String info = "{ \"key\": \"" + fnEvent + "\", \"msg\": " + jsString + " }";
                    // Pull mode: the message waits in the concurrent queue until the page calls
                    // webGetMessageFromClient.
                    _run.AddToQ(info);

                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error encode = " + e.ToString());
            }


        }

        /// <summary>
        /// Relays the Runnable's request for a fallback message to JsHandler's own subscribers;
        /// strMsg is passed by reference so their value flows back.
        /// </summary>
        private void _run__evtGetMessage(ref string strMsg)
        {
            if (_evtGetMessage != null)
            {
                _evtGetMessage(ref strMsg);
            }
        }

        private String JavaScriptStringEncode(String value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            StringBuilder b = null;
            int startIndex = 0;
            int count = 0;
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];

                // Append the unhandled characters (that do not require special treament)
                // to the string builder when special characters are detected.
                if (c == '\r' || c == '\t' || c == '\"' || c == '\'' || c == '<' || c == '>' || c == '\\' || c == '\n' || c == '\b' || c == '\f' || c < ' ')
                {
                    if (b == null)
                    {
                        b = new StringBuilder(value.Length + 5);
                    }

                    if (count > 0)
                    {
                        b.Append(value, startIndex, count);
                    }

                    startIndex = (i + 1);
                    count = 0;
                }

                switch (c)
                {
                    case '\r':
                        {
                            b.Append("\\r");
                            break;
                        }
                    case '\t':
                        {
                            b.Append("\\t");
                            break;
                        }
                    case '"':
                        {
                            b.Append("\\\"");
                            break;
                        }
                    case '\'':
                        {
                            AppendCharAsUnicodeJavaScript(b, c);
                            break;
                        }
                    case '\\':
                        {
                            b.Append("\\\\");
                            break;
                        }
                    case '\n':
                        {
                            b.Append("\\n");
                            break;
                        }
                    case '\b':
                        {
                            b.Append("\\b");
                            break;
                        }
                    case '\f':
                        {
                            b.Append("\\f");
                            break;
                        }
                    case '<':
                        {
                            AppendCharAsUnicodeJavaScript(b, c);
                            break;
                        }
                    case '>':
                        {
                            AppendCharAsUnicodeJavaScript(b, c);
                            break;
                        }
                    default:
                        {
                            
                            if (c < ' ')
                            {
                                AppendCharAsUnicodeJavaScript(b, c);
                            }
                            else
                            {
                                count++;
                            }
                            break;
                        }
                }
            }

            if (b == null)
            {
                return value;
            }

            if (count > 0)
            {
                b.Append(value, startIndex, count);
            }

            return b.ToString();
        }

        private static void AppendCharAsUnicodeJavaScript(StringBuilder builder, char c)
        {
            builder.Append("\\u");
            builder.Append(((int)c).ToString("x4"));
        }
    }

    /// <summary>
    /// Holds two queues: _qMsg for messages the page pulls, and _qMsgToWebPushMode for scripts
    /// executed in the browser.
    /// </summary>
    public class Runnable
    {
        public delegate void GetMessage(ref String strMsg);
        public event GetMessage _evtGetMessage;

        public String _webURL;
        private ChromiumWebBrowser _webViewCon;
        /// <summary>
        /// A concurrent queue lets producers enqueue without locking; Dequeue still locks it around
        /// the count check and removal.
        /// </summary>
        public System.Collections.Concurrent.ConcurrentQueue<String> _qMsg = new System.Collections.Concurrent.ConcurrentQueue<string>();
        public Queue<String> _qMsgToWebPushMode = new Queue<string>();
        public Runnable(String webUrl, ChromiumWebBrowser webview)
        {
            _webURL = webUrl;
            _webViewCon = webview;
        }

        public void AddToQ(String strMsg)
        {
            _qMsg.Enqueue(strMsg);
        }

        public void AddToQSendToWeb(String strMsg)
        {
            _qMsgToWebPushMode.Enqueue(strMsg);
        }

        /// <summary>
        /// Returns the oldest pulled message. When the queue is empty, it raises _evtGetMessage and
        /// returns whatever the handler wrote, or null when there is no handler.
        /// </summary>
        public String Dequeue()
        {
            lock (_qMsg)
            {
                if (_qMsg.Count > 0)
                {
                    String str;
                    _qMsg.TryDequeue(out str);
                    return str;
                }

            }

            if (_evtGetMessage != null)
            {
                String strMessages = null;
                _evtGetMessage(ref strMessages);
                return strMessages;
            }
            return null;
        }

        public void run()
        {
            string webUrl;
            lock (_qMsgToWebPushMode)
            {
                // Queue.Dequeue throws InvalidOperationException when empty, so run must only
                // follow an AddToQSendToWeb.
                webUrl = _qMsgToWebPushMode.Dequeue();
            }
            // ExecuteJavaScriptAsync runs the script in the main frame and returns without waiting
            // for its result.
            _webViewCon.GetMainFrame().ExecuteJavaScriptAsync(webUrl);

        }
    }

}
