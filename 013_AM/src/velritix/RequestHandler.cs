/*
 * Sets the browser's request policy. Proxy and NTLM authentication challenges are answered with a
 * username and password read from the registry and decoded. Only URLs containing the GetWebConfig
 * API path or .aspx get a CustomResourceRequestHandler, whose navigation decisions and debug-key
 * responses are relayed to this class's event subscribers. Back/forward navigations are cancelled
 * outright, and external protocols other than mailto are launched through the operating system.
 */
using CefSharp;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using velritix;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.IO.Compression;
using velritix.Module.common;


namespace velritix
{
    class RequestHandler : IRequestHandler
    {
        public delegate Boolean _OnBeforeBrowse(IWebBrowser browser, IRequest request,bool isRedirect);
        public event _OnBeforeBrowse _eOnBeforeBrowse;

        public delegate void _OnDebugKeyResponse(String strDebugKey);
        public event _OnDebugKeyResponse _eOnDebugKeyResponse;

        private CustomResourceRequestHandler _cr = new CustomResourceRequestHandler();

        /// <summary>
        /// Computed once, when the type is initialised, from the version properties of the loaded
        /// CEF library.
        /// </summary>
        public static readonly string VersionNumberString = String.Format("Chromium: {0}, CEF: {1}, CefSharp: {2}",
                Cef.ChromiumVersion,
                Cef.CefVersion,
                Cef.CefSharpVersion);

        public RequestHandler()
        {
            _cr._eOnBeforeBrowse += Cr__eOnBeforeBrowse;
            _cr._eOnDebugKeyResponse += _cr__eOnDebugKeyResponse;
        }

        public bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, String originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            // Proxy challenges always get the stored credentials, whatever the scheme.
            if (isProxy == true)
            {
                string strUserName = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyUsername"));
                string strPassword = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyPassword"));
                callback.Continue(strUserName, strPassword);
                return true;
            }
            else
            {
                // Server challenges are answered only for NTLM, compared ignoring case; returning
                // false for any other scheme cancels the authentication request.
                if (!String.IsNullOrEmpty(scheme) && String.Compare(scheme, "ntlm", true) == 0)
                {
                    string strUserName = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyUsername"));
                    string strPassword = Utilities.DecodeParameter(Utilities.ReadRegistryKey("ProxyPassword"));
                    callback.Continue(strUserName, strPassword);
                    return true;
                }

            }

            return false;
        }

        public IResourceRequestHandler GetResourceRequestHandler(
IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame,
IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            // Returning null leaves CEF's default handling; the one shared _cr instance serves
            // every matching request.
            if (request.Url.IndexOf("api/AppSetting/GetWebConfig", StringComparison.OrdinalIgnoreCase) >-1
                || request.Url.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase)>-1)
                return _cr;
            else
                return null;
        }

        private bool Cr__eOnBeforeBrowse(IWebBrowser browser, IRequest request, bool isRedirect)
        {
            // The event is invoked without a null check, so a subscriber must be attached to
            // _eOnBeforeBrowse before _cr raises its event; the same holds for the debug-key relay
            // below.
            return _eOnBeforeBrowse(browser, request, isRedirect);
        }

        private void _cr__eOnDebugKeyResponse(String strDebugKey)
        {
            _eOnDebugKeyResponse(strDebugKey);
        }

        public bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // ForwardBack is a qualifier bit, so the mask catches any back/forward navigation, and
            // returning true cancels it. Otherwise subscribers decide, and with none the
            // navigation proceeds.
            if ((request.TransitionType & TransitionType.ForwardBack) == TransitionType.ForwardBack)
                return true;
            else if (_eOnBeforeBrowse != null)

                return _eOnBeforeBrowse(chromiumWebBrowser, request, isRedirect);
            else
                return false;
        }

        public bool OnCertificateError(IWebBrowser browserControl, IBrowser browser, CefErrorCode errorCode, string requestUrl, ISslInfo sslInfo, IRequestCallback callback)
        {
            // Returning false cancels the request on any certificate error.
            return false;
        }

        public bool OnOpenUrlFromTab(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, WindowOpenDisposition targetDisposition, bool userGesture)
        {
            return false;
        }
        public void OnPluginCrashed(IWebBrowser browserControl, IBrowser browser, string pluginPath)
        {
            
        }
        public bool OnProtocolExecution(IWebBrowser browserControl, IBrowser browser, string url)
        {
            // mailto: URLs return false without being launched; any other URL is passed to
            // Process.Start, which opens it with the handler registered in the system.
            if (!url.StartsWith("mailto:"))
            {
                Process.Start(url);
            }
            else
            {
                return false;
            }
            return true;

        }

        public bool OnQuotaRequest(IWebBrowser browserControl, IBrowser browser, string originUrl, long newSize, IRequestCallback callback)
        {
            return true;
        }

        public void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
        }
        public void OnRenderViewReady(IWebBrowser browserControl, IBrowser browser)
        {

        }


        public bool OnSelectClientCertificate(IWebBrowser browserControl, IBrowser browser, bool isProxy, string host, int port, X509Certificate2Collection certificates, ISelectClientCertificateCallback callback)
        {
            return true;
        }

        public void OnDocumentAvailableInMainFrame(IWebBrowser chromiumWebBrowser, IBrowser browser)
        {

        }
    }
}
