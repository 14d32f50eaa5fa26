// Shows the window's own context menu over the web page instead of the browser's.
using System.Windows.Forms;
using CefSharp;

namespace velritix
{
    public class MenuHandler : IContextMenuHandler
    {
        public ContextMenuStrip cmuMenu;
        public Form owner;

        public bool RunContextMenu(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            if (callback != null)
                callback.Cancel();
            if (cmuMenu == null || owner == null)
                return false;
            owner.BeginInvoke((MethodInvoker)(() => cmuMenu.Show(Cursor.Position)));
            return true;
        }
    }
}
