/*
 * Handles browser downloads. Every download is allowed and saved under its suggested name, each
 * progress update is logged to the console, and an event is raised on any update that reports the
 * item complete.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CefSharp;

namespace velritix
{
    public class DownloadHandler : IDownloadHandler
    {
        public delegate void DownloadFileCompleted(DownloadItem downloadItem);
        public event DownloadFileCompleted _evtDownloadFileComplete;
        public void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback)
        {
            // SpecialFolder.Personal resolves to the user's Documents folder, and the suggested
            // file name is joined onto it unchanged.
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = Path.Combine(desktop, downloadItem.SuggestedFileName);
            if (callback.IsDisposed == false)
            {
                // The using block disposes the callback after Continue, which is why IsDisposed is
                // checked first.
                using (callback)
                {
                    // The second argument true asks CEF to show the save dialog, pre-filled with
                    // this path.
                    callback.Continue(path, true);
                }
            }
        }

        public void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback)
        {
            
            // The event can fire more than once, since it is raised on every update where
            // IsComplete is true.
            if (_evtDownloadFileComplete != null && downloadItem.IsComplete == true)
                _evtDownloadFileComplete(downloadItem);

            Console.WriteLine(String.Format("{1}:{0},{2}", downloadItem.ReceivedBytes, downloadItem.FullPath,downloadItem.IsComplete.ToString()));


        }
        public bool CanDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, String url, String requestMethod)
        {

            // Returning true allows every URL and request method.
            return true;
        }
    }
}
