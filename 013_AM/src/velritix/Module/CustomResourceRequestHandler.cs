// Watches the page's .aspx navigations and its GetWebConfig answer, from which it takes the debug key.
using System;
using System.Collections.Generic;
using System.Text;
using CefSharp;
using CefSharp.ResponseFilter;
using Newtonsoft.Json.Linq;

namespace velritix.Module.common
{
    public class CustomResourceRequestHandler : IResourceRequestHandler
    {
        public delegate bool _OnBeforeBrowse(IWebBrowser browser, IRequest request, bool isRedirect);
        public event _OnBeforeBrowse _eOnBeforeBrowse;

        public delegate void _OnDebugKeyResponse(String strDebugKey);
        public event _OnDebugKeyResponse _eOnDebugKeyResponse;

        private readonly Dictionary<string, MemoryStreamResponseFilter> _filters = new Dictionary<string, MemoryStreamResponseFilter>();

        public CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            if (request.Url.IndexOf(".aspx", StringComparison.OrdinalIgnoreCase) > -1 && _eOnBeforeBrowse != null && _eOnBeforeBrowse(chromiumWebBrowser, request, false))
                return CefReturnValue.Cancel;
            return CefReturnValue.Continue;
        }

        public IResponseFilter GetResourceResponseFilter(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response)
        {
            if (request.Url.IndexOf("api/AppSetting/GetWebConfig", StringComparison.OrdinalIgnoreCase) == -1)
                return null;
            MemoryStreamResponseFilter filter = new MemoryStreamResponseFilter();
            lock (_filters)
                _filters[request.Url] = filter;
            return filter;
        }

        public void OnResourceLoadComplete(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, UrlRequestStatus status, long receivedContentLength)
        {
            MemoryStreamResponseFilter filter;
            lock (_filters)
            {
                if (!_filters.TryGetValue(request.Url, out filter))
                    return;
                _filters.Remove(request.Url);
            }
            if (status != UrlRequestStatus.Success || _eOnDebugKeyResponse == null)
                return;
            try
            {
                JToken debugKey = JObject.Parse(Encoding.UTF8.GetString(filter.Data))["DebugKey"];
                if (debugKey != null)
                    _eOnDebugKeyResponse((string)debugKey);
            }
            catch (Newtonsoft.Json.JsonException)
            {
            }
        }
    }
}
