// Stand-in for the CefSharp browser engine (not served, Windows-only). It holds only the types and
// members that the program (013_AM velritix) calls or implements; no Chromium runs here.
using System;

namespace CefSharp
{
    public static class Cef
    {
        public static string ChromiumVersion { get { return "stand-in"; } }
        public static string CefVersion { get { return "stand-in"; } }
        public static string CefSharpVersion { get { return typeof(Cef).Assembly.GetName().Version.ToString(); } }

        public static void Shutdown()
        {
            Console.WriteLine("cef: shutdown");
        }
    }

    public interface IWebBrowser
    {
        IFrame GetMainFrame();
    }

    public interface IBrowserHost
    {
        IntPtr GetWindowHandle();
    }

    public interface IBrowser
    {
        bool IsDisposed { get; }
        bool IsPopup { get; }
        IBrowserHost GetHost();
    }

    public interface IFrame
    {
        bool IsMain { get; }
        void ExecuteJavaScriptAsync(string code);
    }

    [Flags]
    public enum TransitionType
    {
        LinkClicked = 0,
        ForwardBack = 0x01000000,
    }

    public interface IRequest
    {
        string Url { get; }
        TransitionType TransitionType { get; }
    }

    public interface IResponse
    {
        int StatusCode { get; }
    }

    public enum CefReturnValue { Cancel = 0, Continue = 1 }
    public enum UrlRequestStatus { Success = 1 }
    public enum CefErrorCode { }
    public enum CefTerminationStatus { }
    public enum WindowOpenDisposition { }

    public interface IAuthCallback
    {
        void Continue(string username, string password);
    }
    public interface IRequestCallback { }
    public interface ISslInfo { }
    public interface ISelectClientCertificateCallback { }
    public interface IPopupFeatures { }
    public interface IWindowInfo { }
    public interface IResponseFilter { }

    public interface IBrowserSettings
    {
        uint BackgroundColor { get; set; }
    }

    public interface IResourceRequestHandler
    {
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response);
        void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength);
    }

    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
    }

    public interface ILifeSpanHandler
    {
        void OnAfterCreated(IWebBrowser browserControl, IBrowser browser);
        void OnBeforeClose(IWebBrowser browserControl, IBrowser browser);
    }

    public class DownloadItem
    {
        public string Url { get; set; }
        public string SuggestedFileName { get; set; }
        public string FullPath { get; set; }
        public long ReceivedBytes { get; set; }
        public bool IsComplete { get; set; }
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }
    public interface IDownloadItemCallback { }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IContextMenuParams
    {
        int XCoord { get; }
        int YCoord { get; }
    }
    public interface IMenuModel { }
    public interface IRunContextMenuCallback
    {
        void Cancel();
    }

    public interface IContextMenuHandler
    {
        bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback);
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            HttpStatusCode = httpStatusCode;
        }
        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public string Url { get { return ((CefSharp.WinForms.ChromiumWebBrowser.PageFrame)Frame).Url; } }
        public int HttpStatusCode { get; private set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }

    public class BindingOptions { }

    public class JavascriptBindingSettings
    {
        public bool LegacyBindingEnabled { get; set; }
    }

    public interface IJavascriptObjectRepository
    {
        JavascriptBindingSettings Settings { get; }
        event EventHandler<CefSharp.Event.JavascriptBindingEventArgs> ResolveObject;
        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
    }
}

namespace CefSharp.Event
{
    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }
        public IJavascriptObjectRepository ObjectRepository { get; private set; }
        public string ObjectName { get; private set; }
    }
}

namespace CefSharp.Internals
{
    // ServerHandler.4.cs names this namespace in a using and takes nothing from it.
    internal static class NamespaceHolder { }
}

namespace CefSharp.ResponseFilter
{
    /// <summary>Keeps a response body; the stand-in loads no web resources, so it stays empty here.</summary>
    public class MemoryStreamResponseFilter : IResponseFilter
    {
        private readonly System.IO.MemoryStream _stream = new System.IO.MemoryStream();
        public byte[] Data { get { return _stream.ToArray(); } }
    }
}
