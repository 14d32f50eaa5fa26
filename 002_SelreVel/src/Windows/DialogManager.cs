/*
 * Gives one interface over two kinds of dialog: the in-page Dialog when the application is hosted
 * in a browser, and a normal Window otherwise. The constructors create the right kind. Initialize
 * keeps a typed reference to it and forwards its Closing and Closed events. Content, Title and
 * ShowDialog then dispatch to whichever reference is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SelreVel.Windows
{
    public class DialogManager
    {
        public DialogManager()
        {
            _dialog = CreateDialog();
            Initialize();
        }

        public DialogManager(object content, string title)
        {
            _dialog = CreateDialog(content, title);
            Initialize();
        }

        private void Initialize()
        {
            // For dialogs made by CreateDialog exactly one of these casts succeeds; the events are
            // raised again with the manager, not the dialog, as sender.
            _popup = _dialog as Dialog;
            _window = _dialog as Window;
            if (_popup != null)
            {
                _popup.Closing += HandleClosing;
                _popup.Closed += HandleClosed;
            }
            else
                if (_window != null)
                {
                    _window.Closing += HandleClosing;
                    _window.Closed += HandleClosed;
                }
        }

        public ContentControl Dialog
        {
            get
            {
                return _dialog;
            }
        }

        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Kept in the manager's own field; it neither reads nor writes the result held by the
        /// wrapped Dialog or Window.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(DialogResultConverter))]
        public bool? DialogResult
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
            }
        }

        #region Properties
        public object Content
        {
            get
            {
                if (_popup != null)
                {
                    return _popup.Content;
                }
                else
                    if (_window != null)
                    {
                        return _window.Content;
                    }
                return null;
            }
            set
            {
                if (_popup != null)
                {
                    _popup.Content = value;
                }
                else
                    if (_window != null)
                    {
                        _window.Content = value;
                    }
            }
        }

        public object Title
        {
            get
            {
                if (_popup != null)
                {
                    return _popup.Title;
                }
                else
                    if (_window != null)
                    {
                        return _window.Title;
                    }
                return null;
            }
            set
            {
                if (_popup != null)
                {
                    _popup.Title = value;
                }
                else
                    if (_window != null)
                    {
                        // Window titles are strings, so the value is turned into text with
                        // ToString, while the Dialog takes the object as is.
                        _window.Title = value.ToString();
                    }
            }
        }
        #endregion

        /// <summary>
        /// For the Dialog this returns as soon as the popup opens; for a Window it blocks until the
        /// window closes, as Window.ShowDialog does.
        /// </summary>
        public void ShowDialog()
        {
            if (_popup != null)
            {
                _popup.Show();
            }
            else
                if (_window != null)
                {
                    _window.ShowDialog();
                }
        }

        #region Events
        public event System.ComponentModel.CancelEventHandler Closing;

        protected virtual void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (Closing != null)
            {
                Closing(this, e);
            }
        }

        /// <summary>
        /// Passes the same CancelEventArgs on, so a handler of the manager's Closing that sets
        /// Cancel stops the wrapped dialog from closing.
        /// </summary>
        private void HandleClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnClosing(e);
        }

        public event EventHandler Closed;

        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
            {
                Closed(this, e);
            }
        }

        private void HandleClosed(object sender, EventArgs e)
        {
            OnClosed(e);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Browser hosting is checked on every call; this form leaves content and title unset.
        /// </summary>
        public static ContentControl CreateDialog()
        {
            if (BrowserInteropHelper.IsBrowserHosted)
            {
                return new Dialog();
            }
            else
            {
                return new Window();
            }
        }

        /// <summary>
        /// Both kinds accept the string title: the Dialog's Title is an object property and the
        /// Window's is a string.
        /// </summary>
        public static ContentControl CreateDialog(object content, string title)
        {
            if (BrowserInteropHelper.IsBrowserHosted)
            {
                return new Dialog()
                {
                    Content = content,
                    Title = title
                };
            }
            else
            {
                return new Window()
                {
                    Content = content,
                    Title = title
                };
            }
        }
        #endregion

        private ContentControl _dialog;
        private Dialog _popup;
        private Window _window;
        private object _tag;
        private System.Nullable<bool> result;
    }
}
