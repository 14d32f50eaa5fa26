using System;
using System.Text;

using SelreVel.Logging;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.GlobalEvent
{
    /// <summary>
    ///  A class handling GlobalEventManager's AlertMsg event 
    /// </summary>
    public class AlertMsgEventArgs
    {
        /// <summary>
        /// A timeout of 0 maps to 30 s. Negative values or anything above 90 are clamped to 90,
        /// e.g. 120 becomes 90 and 45 stays 45.
        /// </summary>
        private const int CORE_TIMEOUT_SECS = 30;
        private const int MAX_TIMEOUT_SECS = 90;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private int handle;
        private AGError error;
        private string msgStr;
        private int timeout;
        private Boolean erase;
        private Boolean showOnStatusBar;
        /// <summary>
        /// -1 means no colour was given; only the colour constructor sets these.
        /// </summary>
        private int msgForeground = -1;
        private int msgBackground = -1;

        /// <summary>
        /// Instantiate AlertMsgEventArgs
        /// </summary>
        /// <param name="handle">A unique identifier for a certain msg</param>
        /// <param name="errorCode">An interested error code</param>
        /// <param name="text">Optional text</param>
        /// <param name="timeout">Seconds to leave msg on the screen.</param>
        /// <param name="erase">Erase is set to true to help in removal of late messages, and it ignores useful extra text like "Check Set-Up".</param>
        /// <param name="showOnStatusBar">Enable or disable this msg to show on the StatusBar</param>
        public AlertMsgEventArgs(int handle, AGError.AGErrorCode errorCode, string text, int timeout, Boolean erase, Boolean showOnStatusBar)
            : base()
        {
            this.handle = handle;
            error = AGError.GetErrorObj(errorCode);
            // Message is the localized error text, then ": " and the trimmed text, with the
            // separator only when both are present. For example, "Error" plus " x " gives "Error:
            // x".
            StringBuilder msg = new StringBuilder();
            if (error != null)
            {
                msg.Append(error.LocalizedString);
            }

            if (text != null)
            {
                if (msg.Length > 0)
                {
                    msg.Append(": ");
                }
                msg.Append(text.Trim());
            }
            msgStr = msg.ToString();
            if (timeout == 0)
            {
                this.timeout = CORE_TIMEOUT_SECS;
            }
            else if (timeout < 0 || timeout > MAX_TIMEOUT_SECS)
            {
                this.timeout = MAX_TIMEOUT_SECS;
            }
            else
            {
                this.timeout = timeout;
            }
            this.erase = erase;
            this.showOnStatusBar = showOnStatusBar;

            // skip logging the most frequent AlertMsg
            if (errorCode != AGError.AGErrorCode.SYM_NOT_FOUND)
            {
                // Raises the level just for this entry, so alerts are logged even when the level
                // is quieter, then restores it.
                LogManager.SetLogLevel(this, LogLevel.INFO);
                log.Info("AlertMsg: " + Message);
                LogManager.RestoreLogLevel(this);
            }
        }

        /// <summary>
        /// Instantiate AlertMsgEventArgs
        /// </summary>
        /// <param name="handle">A unique identifier for a certain msg</param>
        /// <param name="errorCode">An interested error code</param>
        /// <param name="text">Optional text</param>
        /// <param name="brushforeground">Part 1 of color integer</param>
        /// <param name="brushbackground">Part 2 of color integer</param>
        /// <param name="timeout">Seconds to leave msg on the screen.</param>
        /// <param name="erase">Erase is set to true to help in removal of late messages, and it ignores useful extra text like "Check Set-Up".</param>
        /// <param name="showOnStatusBar">Enable or disable this msg to show on the StatusBar</param>
        public AlertMsgEventArgs(int handle, AGError.AGErrorCode errorCode, string text, int brushforeground, int brushbackground, int timeout, Boolean erase, Boolean showOnStatusBar)
            : base()
        {
            this.handle = handle;
            error = AGError.GetErrorObj(errorCode);
            StringBuilder msg = new StringBuilder();
            if (error != null)
            {
                msg.Append(error.LocalizedString);
            }

            if (text != null)
            {
                if (msg.Length > 0)
                {
                    msg.Append(": ");
                }
                msg.Append(text.Trim());
            }
            msgStr = msg.ToString();
            msgForeground = brushforeground;
            msgBackground = brushbackground;
            if (timeout == 0)
            {
                this.timeout = CORE_TIMEOUT_SECS;
            }
            else if (timeout < 0 || timeout > MAX_TIMEOUT_SECS)
            {
                this.timeout = MAX_TIMEOUT_SECS;
            }
            else
            {
                this.timeout = timeout;
            }
            this.erase = erase;
            this.showOnStatusBar = showOnStatusBar;

            // skip logging the most frequent AlertMsg
            if (errorCode != AGError.AGErrorCode.SYM_NOT_FOUND)
            {
                LogManager.SetLogLevel(this, LogLevel.INFO);
                log.Info("AlertMsg: " + Message);
                LogManager.RestoreLogLevel(this);
            }
        }

        /// <summary>
        /// Instantiate AlertMsgEventArgs
        /// </summary>
        /// <param name="errCode">An interested error code</param>
        /// <param name="text">Optional text</param>
        /// <param name="showOnStatusBar">Enable or disable this msg to show on the StatusBar</param>
        public AlertMsgEventArgs(AGError.AGErrorCode errCode, string text, Boolean showOnStatusBar)
            : this(0, errCode, text, CORE_TIMEOUT_SECS, false, showOnStatusBar)
        {
        }

        /// <summary>
        /// Instantiate AlertMsgEventArgs
        /// </summary>
        /// <param name="errCode">An interested error code</param>
        /// <param name="text">Optional text</param>
        public AlertMsgEventArgs(AGError.AGErrorCode errCode, string text)
            : this(0, errCode, text, CORE_TIMEOUT_SECS, false, true)
        {
        }

        /// <summary>
        /// Instantiate AlertMsgEventArgs
        /// </summary>
        /// <param name="text">Optional text</param>
        /// <param name="timeout">Seconds to leave msg on the screen.</param>
        /// <param name="showOnStatusBar">Enable or disable this msg to show on the StatusBar</param>
        public AlertMsgEventArgs(String text, int timeout, Boolean showOnStatusBar)
            : this(0, AGError.AGErrorCode.NO_ERROR_CODE, text, timeout, false, showOnStatusBar)
        {
        }

        /// <summary>
        /// Get the full alert msg string along with default message for certain error code
        /// </summary>
        public string Message
        {
            get { return msgStr; }
        }

        /// <summary>
        /// Get the below color integer
        /// </summary>
        public int Foreground
        {
            get { return msgForeground; }
        }

        /// <summary>
        /// Get the below color integer
        /// </summary>
        public int Background
        {
            get { return msgBackground; }
        }

        /// <summary>
        /// Gets a unique identifier for a certain msg
        /// </summary>
        public int Handle
        {
            get { return handle; }
        }

        /// <summary>
        /// Gets seconds to leave msg on the screen.
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
        }

        /// <summary>
        /// Gets the erase flag. Erase is set to true to help in removal of late messages, and it ignores useful extra text like "Check Set-Up"
        /// </summary>
        public Boolean Erase
        {
            get { return erase; }
        }

        /// <summary>
        /// Gets the flag to decide if this msg should show on the status bar only
        /// </summary>
        public Boolean ShowOnStatusBar
        {
            get { return showOnStatusBar; }
        }

        /// <summary>
        /// Gets if this alert should show on the status bar only
        /// </summary>
        public Boolean StatusBarOnly
        {
            // Only handle-0 alerts are status-bar-only; alerts with a handle can be updated or
            // erased by that handle.
            get { return showOnStatusBar && (handle == 0); }
        }

        /// <summary>
        /// A handy func to print out content of this class
        /// </summary>
        /// <returns>A printable string</returns>
        public override string ToString()
        {
            return "AlertMsgEventArgs: " + error?.ToString() + ", msg:" + msgStr + ", TO: " + timeout
                + ", erase: " + erase.ToString() + ", OnStatusBar: " + showOnStatusBar.ToString();
        }
    }
}
