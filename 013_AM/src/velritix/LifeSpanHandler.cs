/*
 * Controls browser window lifetime. Popups whose URL mentions downloading or zip viewing are
 * allowed and get the application icon. Every other popup is suppressed, and closing keeps its
 * default behaviour.
 */
using CefSharp;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Timers;

namespace velritix
{
    class LifeSpanHandler : ILifeSpanHandler
    {
        const int STD_OUTPUT_HANDLE = -11;
        const int WM_SETICON = 0x0080;
        private static IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        private static bool gline = true;

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        [DllImport("Kernel32.dll")]
        public static extern IntPtr GetConsoleWindow();
        public bool DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // False lets the normal close proceed.
            return false;
        }

        public void OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {

            if (!browser.IsDisposed && browser.IsPopup)
            {
                var windowHandle = browser.GetHost().GetWindowHandle();
                Icon icon = Form1.GetAppIcon();

                // WM_SETICON with wParam 0 sets the popup window's small icon to the one from
                // Form1.GetAppIcon.
                SendMessage(windowHandle, WM_SETICON , (int)0, (int)icon.Handle);
            }
        }

        public void OnBeforeClose(IWebBrowser browser)
        {
 
        }
        public void OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            
        }

        public bool OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName, WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings, ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            String strUrl = targetUrl.ToLower();
            // Matches substrings in the lowercased URL, so the match ignores case; for example,
            // .../ViewDownload?id=1 matches viewdownload.
            if (strUrl.IndexOf("downloadfile") >=0 || strUrl.IndexOf("zipview") >= 0 || strUrl.IndexOf("viewdownload") >=0)
            {
                
                newBrowser = null;
                // Returning false lets CEF create the popup window itself, with newBrowser left
                // null.
                return false;
            }
            else
            {
                    newBrowser = null;
                    // Returning true cancels the popup, so all other targets are never opened.
                    return true;
            }
        }
    }
}
