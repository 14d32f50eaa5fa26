// Stand-in for CefSharp.WinForms.ChromiumWebBrowser (not served, Windows-only). A plain Windows Forms
// control with the members the program calls. No web page runs in it: when the address it loads is a
// local page script (one JSON line per page call, {"fn":"promptUser","param":"<message JSON>"},
// optional "waitMs" to pause after the call; lines starting with # are comments), it plays the page: it makes each call through the bound
// callBackObj (sendMessageToClient(fn, param)), polls webGetMessageFromClient() as the page does, and
// writes every message the program hands to the page and every script the program runs to standard output.
// A line {"script":"<script>","result":<value>} gives the page's answer when the program evaluates that script.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using CefSharp.Event;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private static readonly object _outLock = new object();
        private readonly PageFrame _frame;
        private readonly PageBrowser _pageBrowser = new PageBrowser();
        private readonly ObjectRepository _repository = new ObjectRepository();
        private readonly Dictionary<string, object> _answers = new Dictionary<string, object>();
        private Thread _player;
        private volatile int _generation;

        public ChromiumWebBrowser(string address)
        {
            _frame = new PageFrame(this);
            Address = address;
            BrowserSettings = new PageSettings();
            BackColor = Color.Black;
        }

        public string Address { get; private set; }
        public IRequestHandler RequestHandler { get; set; }
        public ILifeSpanHandler LifeSpanHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IContextMenuHandler MenuHandler { get; set; }
        public IBrowserSettings BrowserSettings { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get { return _repository; } }

        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public IFrame GetMainFrame() { return _frame; }

        public void Load(string url)
        {
            Address = url;
            if (IsHandleCreated)
                Navigate();
        }

        public void Reload(bool ignoreCache)
        {
            Load(Address);
        }

        public void Stop()
        {
            _generation++;
        }

        public void ShowDevTools() { Write("devtools", "show"); }
        public void CloseDevTools() { Write("devtools", "close"); }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null)
        {
            Write("script", script);
            object result;
            lock (_answers)
                if (_answers.TryGetValue(script, out result))
                    return Task.FromResult(new JavascriptResponse { Success = true, Result = result });
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "no page engine in the stand-in" });
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (LifeSpanHandler != null)
                LifeSpanHandler.OnAfterCreated(this, _pageBrowser);
            // The browser starts after the current UI call, as CEF creates its browser asynchronously.
            BeginInvoke(new MethodInvoker(Navigate));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right && MenuHandler != null)
                MenuHandler.RunContextMenu(this, _pageBrowser, _frame, new MenuParams { XCoord = e.X, YCoord = e.Y }, null, null);
        }

        protected override void Dispose(bool disposing)
        {
            _generation++;
            if (disposing && LifeSpanHandler != null)
                LifeSpanHandler.OnBeforeClose(this, _pageBrowser);
            base.Dispose(disposing);
        }

        private void Navigate()
        {
            int generation = ++_generation;
            if (_player != null)
                _player.Join(2000);
            string url = Address;
            Write("load", url);
            if (RequestHandler != null && RequestHandler.OnBeforeBrowse(this, _pageBrowser, _frame, new PageRequest { Url = url }, false, false))
                return;
            _frame.Url = url;
            if (_repository.Settings.LegacyBindingEnabled)
                _repository.Resolve("Legacy");
            _player = new Thread(() => Play(url, generation)) { IsBackground = true, Name = "page" };
            _player.Start();
        }

        private static string ScriptPath(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            Uri uri;
            string path = Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile ? uri.LocalPath : url;
            if (!File.Exists(path) && !Path.IsPathRooted(path))
                path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            return File.Exists(path) ? path : null;
        }

        // The page: frame loaded, then each scripted call, while a poller drains the program's queue.
        private void Play(string url, int generation)
        {
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(_pageBrowser, _frame, 200));
            string path = ScriptPath(url);
            if (path == null)
                return;
            object callBackObj = _repository.Find("callBackObj");
            if (callBackObj == null)
            {
                Write("page", "callBackObj is not bound");
                return;
            }
            MethodInfo send = callBackObj.GetType().GetMethod("sendMessageToClient");
            MethodInfo poll = callBackObj.GetType().GetMethod("webGetMessageFromClient");
            Thread poller = new Thread(() =>
            {
                while (generation == _generation)
                {
                    string msg = Call(poll, callBackObj, null) as string;
                    if (msg != null)
                        Write("to page", msg);
                    else
                        Thread.Sleep(100);
                }
            }) { IsBackground = true, Name = "page poll" };
            poller.Start();

            JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
            foreach (string line in File.ReadAllLines(path))
            {
                if (generation != _generation)
                    break;
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                    continue;
                Dictionary<string, object> call = json.Deserialize<Dictionary<string, object>>(line);
                if (call.ContainsKey("script"))
                {
                    lock (_answers)
                        _answers[(string)call["script"]] = call["result"];
                    continue;
                }
                object param;
                call.TryGetValue("param", out param);
                string strParam = param as string ?? (param == null ? null : json.Serialize(param));
                string fn = (string)call["fn"];
                Write("page call", fn + " " + strParam);
                Call(send, callBackObj, new object[] { fn, strParam });
                object wait;
                Thread.Sleep(call.TryGetValue("waitMs", out wait) ? Convert.ToInt32(wait) : 500);
            }
            Write("page", "end of script");
        }

        // A call that throws fails in the page, as in a browser, and the page goes on.
        private static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                Write("page error", method.Name + ": " + ex.InnerException);
                return null;
            }
        }

        private static void Write(string what, string text)
        {
            lock (_outLock)
            {
                Console.Out.WriteLine("[" + what + "] " + text);
                Console.Out.Flush();
            }
        }

        public class PageFrame : IFrame
        {
            private readonly ChromiumWebBrowser _owner;
            public PageFrame(ChromiumWebBrowser owner) { _owner = owner; }
            public string Url { get; set; }
            public bool IsMain { get { return true; } }
            public void ExecuteJavaScriptAsync(string code) { Write("script", code); }
        }

        private class PageBrowser : IBrowser, IBrowserHost
        {
            public bool IsDisposed { get { return false; } }
            public bool IsPopup { get { return false; } }
            public IBrowserHost GetHost() { return this; }
            public IntPtr GetWindowHandle() { return IntPtr.Zero; }
        }

        private class PageRequest : IRequest
        {
            public string Url { get; set; }
            public TransitionType TransitionType { get { return TransitionType.LinkClicked; } }
        }

        private class PageSettings : IBrowserSettings
        {
            public uint BackgroundColor { get; set; }
        }

        private class MenuParams : IContextMenuParams
        {
            public int XCoord { get; set; }
            public int YCoord { get; set; }
        }

        private class ObjectRepository : IJavascriptObjectRepository
        {
            private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
            public JavascriptBindingSettings Settings { get; } = new JavascriptBindingSettings();
            public event EventHandler<JavascriptBindingEventArgs> ResolveObject;

            public void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null)
            {
                lock (_objects)
                    _objects[name] = objectToBind;
            }

            public void Resolve(string name)
            {
                ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
            }

            public object Find(string name)
            {
                object obj;
                lock (_objects)
                    return _objects.TryGetValue(name, out obj) ? obj : null;
            }
        }
    }
}
