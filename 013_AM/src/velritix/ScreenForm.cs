/*
 * Hosts one Chromium browser in a window whose placement, full-screen and always-on-top settings
 * come from a WindowsState object, which must be set through SetWindowState before InitBrowser
 * reads its URL. A right-click menu, wired in through a MenuHandler, toggles full screen and
 * always on top and can move the window to another monitor. The toggles live in the menu items'
 * Checked flags, which FullScreenMode and the send-to handler read back. Closing is reported
 * through events keyed by FormID: an ordinary close is handed to a listener and cancelled, while
 * _isForceCloseForm lets it finish.
 */
using CefSharp.Event;
using CefSharp.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace velritix
{
    public class ScreenForm : Form
    {
        public ChromiumWebBrowser _browser = null;
        public WindowsState WindowsState;

        public bool isDragSource = false;
        public bool isDragOver = false;

        /// <summary>
        /// When true, Form_FormClosing returns at once, so the close neither raises _eOnClosingForm
        /// nor is cancelled.
        /// </summary>
        public bool _isForceCloseForm = false;

        private IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem devToolsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripMenuItem2;
        public ToolStripMenuItem fullScreenToolStripMenuItem;
        public ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem sendToToolStripMenuItem;

        public delegate void OnCloseForm(string strID);
        public event OnCloseForm _eOnCloseForm;

        public delegate void OnClosingForm(string strID);
        public event OnClosingForm _eOnClosingForm;

        public delegate void OnSymbolChange(WindowsState ws, string strSymbol);
        public event OnSymbolChange _eOnSymbolChange;

        public ScreenForm()
        {
            InitializeComponent();

            // The menu is cut down to full screen, always on top, a separator and send to; the dev
            // tools and properties items stay built but are no longer in the menu.
            contextMenuStrip1.Items.Clear();
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { fullScreenToolStripMenuItem, alwaysOnTopToolStripMenuItem, toolStripSeparator2, sendToToolStripMenuItem });
        }

        /// <summary>
        /// Requires WindowsState to be set already, since the starting address is read from it.
        /// </summary>
        public void InitBrowser(CefSharp.IRequestHandler browserReqHandler, CefSharp.IDownloadHandler downloadHandler, JsHandler jsHandler)
        {
            _browser = new ChromiumWebBrowser(this.WindowsState.URL);
            _browser.Dock = DockStyle.Fill;

            MenuHandler menuHandler = new MenuHandler();
            _browser.MenuHandler = menuHandler;
            // The handler shows this form's strip as the browser's context menu, so the browser
            // and the form share one menu.
            menuHandler.cmuMenu = contextMenuStrip1;
            menuHandler.owner = this;

            _browser.RequestHandler = browserReqHandler;
            _browser.LifeSpanHandler = new LifeSpanHandler();
            _browser.DownloadHandler = downloadHandler;

            // Opaque black, packed by ColorToUInt as 0xFF000000, matching the form's own black
            // BackColor.
            _browser.BrowserSettings.BackgroundColor = ColorToUInt(Color.FromArgb(255, 0, 0, 0));


            this.Controls.Add(_browser);

            //Replace 'Legacy' for a different name for javascript object registration
            _browser.JavascriptObjectRepository.Settings.LegacyBindingEnabled = true;

            // Only a request for the object named "Legacy" registers jsHandler, synchronously,
            // under the page-visible name callBackObj; other names are ignored.
            _browser.JavascriptObjectRepository.ResolveObject += (s, e) =>
            {
                //Replace 'Legacy' for a different name for javascript object registration
                if (e.ObjectName == "Legacy")
                {
                    //Replace "callBackObj" for a different name to access this object from the web page
                    e.ObjectRepository.Register("callBackObj", jsHandler, isAsync: false, options: null);
                }
            };
        }
        /// <summary>
        /// Packs ARGB into one value, e.g. A=255, R=0x12, G=0x34, B=0x56 gives 0xFF123456; the
        /// shift of A into the int sign bit is reinterpreted by the uint cast.
        /// </summary>
        public static uint ColorToUInt(Color color)
        {
            return (uint)((color.A << 24) | (color.R << 16) | (color.G << 8) | (color.B << 0));
        }
        private void devToolsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_browser != null)
                _browser.ShowDevTools();
        }

        public void SetWindowState(WindowsState ws)
        {
            this.WindowsState = ws;

            // The saved WindowState is applied only when the saved rectangle lies wholly inside
            // one screen; Size is skipped when maximized so the restore size is not overwritten.
            if ((ws.WindowPosition != System.Drawing.Rectangle.Empty) && (IsVisibleOnAnyScreen(ws.WindowPosition)))
            {
                Location = ws.WindowPosition.Location;
                if (ws.WindowState != FormWindowState.Maximized)
                    Size = ws.WindowPosition.Size;

                WindowState = ws.WindowState;
            }
            else
            {
                // Off-screen or spanning rectangles still get their position and size, but the
                // form keeps its current WindowState.
                if (ws.WindowPosition != System.Drawing.Rectangle.Empty)
                {
                    Location = ws.WindowPosition.Location;
                    Size = ws.WindowPosition.Size;
                }
            }
            // Full screen runs after placement so it fills whichever screen the window has just
            // landed on.
            fullScreenToolStripMenuItem.Checked = ws.FullScreen;
            FullScreenMode();

            TopMost = ws.AlwaysOnTop;
            alwaysOnTopToolStripMenuItem.Checked = ws.AlwaysOnTop;
        }

        /// <summary>
        /// Contains needs the whole rectangle inside a single screen, so a window straddling two
        /// monitors counts as not visible.
        /// </summary>
        private bool IsVisibleOnAnyScreen(System.Drawing.Rectangle rect)
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if ((screen.Bounds.Contains(rect)))
                {
                    return true;
                }
            }

            return false;
        }

        public void UpdateSymbol(string strSymbol)
        {

        }

        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            PropertiesForm dlg = new PropertiesForm();
            dlg.Tag = this;
            dlg.txtResult.Clear();

            sb.AppendLine("FormID=" + this.WindowsState.FormID);
            sb.AppendLine("URL=" + this.WindowsState.URL);
            dlg.DesktopBounds = this.DesktopBounds;

            dlg.txtResult.AppendText(sb.ToString());

            dlg.ShowDialog();
        }

        /// <summary>
        /// Reports the close only when a listener exists and FormID is non-empty.
        /// </summary>
        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            if ((_eOnCloseForm != null) && (!string.IsNullOrEmpty(this.WindowsState.FormID)))
                _eOnCloseForm(this.WindowsState.FormID);
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_isForceCloseForm)
                return;

            // With a listener and a FormID, the close is cancelled and the listener decides what
            // happens; otherwise the form closes normally.
            if ((_eOnClosingForm != null) && (!string.IsNullOrEmpty(this.WindowsState.FormID)))
            {
                _eOnClosingForm(this.WindowsState.FormID);

                e.Cancel = true;
            }
        }

        private void fullScreenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            fullScreenToolStripMenuItem.Checked = !(fullScreenToolStripMenuItem.Checked);

            this.FullScreenMode();
        }

        /// <summary>
        /// Driven by the menu item's Checked flag, not by WindowsState.FullScreen, so callers set
        /// the flag first.
        /// </summary>
        public void FullScreenMode()
        {
            if (fullScreenToolStripMenuItem.Checked)
            {
                // Normal is set before Bounds so the borderless window takes the exact screen
                // bounds instead of staying maximized.
                WindowState = FormWindowState.Normal;
                FormBorderStyle = FormBorderStyle.None;

                Bounds = Screen.FromControl(this).Bounds;
            }
            else
            {
                // Leaving full screen restores the saved WindowState and a sizable border, but not
                // the earlier size or position.
                WindowState = this.WindowsState.WindowState;
                FormBorderStyle = FormBorderStyle.Sizable;
            }

            Activate();
        }

        private void alwaysOnTopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            alwaysOnTopToolStripMenuItem.Checked = !(alwaysOnTopToolStripMenuItem.Checked);

            // Queues the TopMost change on the message loop so it runs after the click handler
            // returns.
            this.BeginInvoke(new MethodInvoker(() => { TopMost = alwaysOnTopToolStripMenuItem.Checked; }));
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The submenu is rebuilt on every opening and disabled with one monitor; entries are
            // numbered from 1 in Screen.AllScreens order, each tagged with its Screen.
            sendToToolStripMenuItem.Enabled = (Screen.AllScreens.Length > 1);

            if (Screen.AllScreens.Length > 1)
            {
                sendToToolStripMenuItem.DropDownItems.Clear();

                int nIndex = 1;
                foreach (Screen screen in Screen.AllScreens)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem();

                    item.Text = string.Format("Screen {0}", nIndex++);
                    item.Click += new EventHandler(sendToScreen_Click);
                    item.Tag = screen;

                    sendToToolStripMenuItem.DropDownItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Moves the window's top-left to the chosen screen's origin.
        /// </summary>
        private void sendToScreen_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            Screen screen = (Screen)item.Tag;
            this.Location = new Point(screen.Bounds.Left, screen.Bounds.Top);

            if (WindowState == FormWindowState.Maximized)
            {
                // A maximized window is briefly restored, moved and maximized again so that it
                // maximizes on the new monitor.
                WindowState = FormWindowState.Normal;
                this.Location = new Point(screen.Bounds.Left, screen.Bounds.Top);
                WindowState = FormWindowState.Maximized;
            }
            if (fullScreenToolStripMenuItem.Checked)
            {
                // Reapplies full screen so the bounds become those of the new screen.
                FullScreenMode();
            }
        }

        private void sendToToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the browser is disposed as a child
            // control by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.devToolsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.propertiesToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.fullScreenToolStripMenuItem = new ToolStripMenuItem();
            this.alwaysOnTopToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.sendToToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();

            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
                this.toolStripMenuItem1,
                this.devToolsToolStripMenuItem,
                this.toolStripSeparator1,
                this.propertiesToolStripMenuItem,
                this.toolStripMenuItem2,
                this.fullScreenToolStripMenuItem,
                this.alwaysOnTopToolStripMenuItem,
                this.toolStripSeparator2,
                this.sendToToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new Size(181, 160);
            this.contextMenuStrip1.Opening += new CancelEventHandler(this.contextMenuStrip1_Opening);

            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(177, 6);

            this.devToolsToolStripMenuItem.Name = "devToolsToolStripMenuItem";
            this.devToolsToolStripMenuItem.Size = new Size(180, 22);
            this.devToolsToolStripMenuItem.Text = "Dev Tools";
            this.devToolsToolStripMenuItem.Click += new EventHandler(this.devToolsToolStripMenuItem_Click);

            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(177, 6);

            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new Size(180, 22);
            this.propertiesToolStripMenuItem.Text = "Properties";
            this.propertiesToolStripMenuItem.Click += new EventHandler(this.propertiesToolStripMenuItem_Click);

            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(177, 6);

            this.fullScreenToolStripMenuItem.Name = "fullScreenToolStripMenuItem";
            this.fullScreenToolStripMenuItem.Size = new Size(180, 22);
            this.fullScreenToolStripMenuItem.Text = "Full Screen";
            this.fullScreenToolStripMenuItem.Click += new EventHandler(this.fullScreenToolStripMenuItem_Click);

            this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
            this.alwaysOnTopToolStripMenuItem.Size = new Size(180, 22);
            this.alwaysOnTopToolStripMenuItem.Text = "Always on Top";
            this.alwaysOnTopToolStripMenuItem.Click += new EventHandler(this.alwaysOnTopToolStripMenuItem_Click);

            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(177, 6);

            this.sendToToolStripMenuItem.Name = "sendToToolStripMenuItem";
            this.sendToToolStripMenuItem.Size = new Size(180, 22);
            this.sendToToolStripMenuItem.Text = "Send to";
            this.sendToToolStripMenuItem.Click += new EventHandler(this.sendToToolStripMenuItem_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(800, 450);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Name = "ScreenForm";
            this.Text = "ScreenForm";
            this.FormClosing += new FormClosingEventHandler(this.Form_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.Form_FormClosed);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
