/*
 * Filters log lines by level and by component, stamps them with a time and tags, and passes them
 * to the buffering in MessageHandler through Send. SetMonitoredLevels and SetMonitoredComponents
 * parse delimiter-separated settings into four level flags and a component set. Each Write method
 * checks its level flag, then isFilteredOut, then builds the text with CreateLogMessage. All level
 * flags start false, so until levels are set only WriteLog with LogLevel.NONE produces output,
 * while components start in verbose mode and pass everything.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Messaging;


namespace NORRORIX.Logger
{
    public class LogHandler : MessageHandler
    {
        private bool _info_level;
        private bool _warning_level;
        private bool _error_level;
        private bool _debug_level;
        private string _defaultComponent;
        /// <summary>
        /// True lets every component through; any non-blank SetMonitoredComponents call other than
        /// VERBOSE clears it.
        /// </summary>
        private bool _component_verbose = true;
        /// <summary>
        /// The names are the keys and the values are unused. Matching is case-sensitive here,
        /// unlike levels, which are upper-cased.
        /// </summary>
        private Hashtable _components = new Hashtable();
        private string _datetimeFormat = "yyyyMMdd HH:mm:ss";

        /// <summary>
        /// The implicit base call runs MessageHandler(), which registers the console logger and
        /// starts the flush timers.
        /// </summary>
        public LogHandler()
        {
        }

        /// <summary>
        /// There is no base(log) call, so MessageHandler() still runs first and the handler ends
        /// with the console logger plus the given one.
        /// </summary>
        public LogHandler(ILogger log)
        {
            AddLogger(log);
        }

        ~LogHandler()
        {
            if (_components != null)
            {
                _components.Clear();
            }
        }

        public bool IsInfo
        {
            get { return _info_level; }
        }

        public bool IsWarn
        {
            get { return _warning_level; }
        }

        public bool IsErr
        {
            get { return _error_level; }
        }

        public bool IsDebug
        {
            get { return _debug_level; }
        }

        /// <summary>
        /// A null or blank list leaves the previous setting unchanged. Otherwise the old set is
        /// dropped, and VERBOSE in any case restores pass-all. With ",", "A, B" yields A and B,
        /// trimmed.
        /// </summary>
        public void SetMonitoredComponents(string components, string delimeter)
        {
            if (components == null || components.Trim() == "")
            {
                return;
            }
            _components.Clear();
            _component_verbose = false;
            if (components.Trim().ToUpper() == "VERBOSE")
            {
                _component_verbose = true;
                return;
            }
            // Each pass takes the text up to the next delimiter and then continues after it; the
            // loop ends after the part with no delimiter following.
            int index = components.IndexOf(delimeter);
            while (true)
            {
                string component;
                if (index <= 0)
                {
                    component = components.Substring(0).Trim();
                }
                else
                {
                    component = components.Substring(0, index).Trim();
                }
                if (component.Length > 0)
                {
                    // A name listed twice, such as "A,A", is kept once.
                    _components[component] = "";
                }
                if (index <= 0) break;
                components = components.Substring(index + 1);
                index = components.IndexOf(delimeter);
            }
        }

        /// <summary>
        /// A null or blank list keeps the current flags; anything else first clears all four. NONE
        /// leaves them cleared and VERBOSE sets all of them. Otherwise names are matched
        /// case-insensitively, so "info;Error" with ";" enables INFO and ERROR. Unknown names are
        /// ignored.
        /// </summary>
        public void SetMonitoredLevels(string levels, string delimeter)
        {
            if (levels == null || levels.Trim() == "")
            {
                return;
            }
            _info_level = _warning_level = _error_level = _debug_level = false;
            if (levels.Trim().ToUpper() == "NONE")
            {
                return;
            }
            if (levels.Trim().ToUpper() == "VERBOSE")
            {
                _info_level = _warning_level = _error_level = _debug_level = true;
                return;
            }
            int index = levels.IndexOf(delimeter);
            while (true)
            {
                string level;
                if (index <= 0)
                {
                    level = levels.Substring(0).Trim().ToUpper();
                }
                else
                {
                    level = levels.Substring(0, index).Trim().ToUpper();
                }
                if (level.Length > 0)
                {
                    switch (level)
                    {
                        case "INFO":
                            _info_level = true;
                            break;
                        case "WARNING":
                            _warning_level = true;
                            break;
                        case "ERROR":
                            _error_level = true;
                            break;
                        case "DEBUG":
                            _debug_level = true;
                            break;
                        default:
                            break;
                    }
                }
                if (index <= 0) break;
                levels = levels.Substring(index + 1);
                index = levels.IndexOf(delimeter);
            }
        }

        /// <summary>
        /// The default component is used for filtering when a call gives none, and it is prefixed
        /// to every header.
        /// </summary>
        public void SetComponentName(string name)
        {
            _defaultComponent = name;
        }

        /// <summary>
        /// A line is filtered only when the handler is not verbose, a name list is set, and the
        /// resolved name is not in that list. The filter checks the bare component, not the
        /// prefixed one: default "SRV" with component "DB" is looked up as "DB". An empty name with
        /// no default passes.
        /// </summary>
        private bool isFilteredOut(string component)
        {
            if (_component_verbose)
            {
                return false;
            }
            if (component == "" && _defaultComponent != null)
            {
                component = _defaultComponent;
            }
            if (_components.Count > 0 && component != "" && !_components.Contains(component))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: default "SRV", component "DB", WARNING and message "x" give "[time] [SRV-DB]
        /// [WARNING]  x", with two spaces before the message. An empty component with no default
        /// omits its bracket, and NONE omits the level bracket.
        /// </summary>
        public string CreateLogMessage(string message, string component = "", LogLevel level = LogLevel.NONE)
        {
            if (_defaultComponent != null)
            {
                if (component.Length > 0)
                {
                    component = _defaultComponent + "-" + component;
                }
                else
                {
                    component = _defaultComponent;
                }
            }
            string ret = "[" + DateTime.Now.ToString(_datetimeFormat) + "]";
            if (component != "")
            {
                ret = ret + " [" + component + "]";
            }
            if (level != LogLevel.NONE)
            {
                ret = ret + " [" + level.ToString() + "]";
            }
            ret = ret + "  " + message;
            return ret;
        }

        /// <summary>
        /// A call with exactly two strings binds to this overload rather than to the format
        /// overloads, so the second string is taken as the component.
        /// </summary>
        public virtual void WriteInfo(string message, string component = "")
        {
            if (!_info_level || isFilteredOut(component))
            {
                return;
            }
            string log = CreateLogMessage(message, component, LogLevel.INFO);
            Send(log);
        }

        /// <summary>
        /// Formats with string.Format and logs with no component; a malformed format throws
        /// FormatException.
        /// </summary>
        public virtual void WriteInfo(string strFormat, params object[] str)
        {
            this.WriteInfo(string.Format(strFormat, str), "");
        }

        public virtual void WriteInfo(string strFormat, string component, params object[] str)
        {
            this.WriteInfo(string.Format(strFormat, str), component);
        }

        public virtual void WriteWarning(string message, string component = "")
        {
            if (!_warning_level || isFilteredOut(component))
            {
                return;
            }
            string log = CreateLogMessage(message, component, LogLevel.WARNING);
            Send(log);
        }

        public virtual void WriteWarning(string strFormat, params object[] str)
        {
            this.WriteWarning(string.Format(strFormat, str), "");
        }

        public virtual void WriteWarning(string strFormat, string component, params object[] str)
        {
            this.WriteWarning(string.Format(strFormat, str), component);
        }

        public virtual void WriteError(string message, string component = "")
        {
            if (!_error_level || isFilteredOut(component))
            {
                return;
            }
            string log = CreateLogMessage(message, component, LogLevel.ERROR);
            Send(log);
            // Flush() with no timeout only triggers the one-shot flush and does not wait for it.
            Flush();
        }

        public virtual void WriteError(string strFormat, params object[] str)
        {
            this.WriteError(string.Format(strFormat, str), "");
        }

        public virtual void WriteError(string strFormat, string component, params object[] str)
        {
            this.WriteError(string.Format(strFormat, str), component);
        }

        public virtual void WriteDebug(string message, string component = "")
        {
            if (!_debug_level || isFilteredOut(component))
            {
                return;
            }
            string log = CreateLogMessage(message, component, LogLevel.DEBUG);
            Send(log);
        }

        public virtual void WriteDebug(string strFormat, params object[] str)
        {
            this.WriteDebug(string.Format(strFormat, str), "");
        }

        public virtual void WriteDebug(string strFormat, string component, params object[] str)
        {
            this.WriteDebug(string.Format(strFormat, str), component);
        }

        /// <summary>
        /// With LogLevel.NONE no level flag is checked, so the line passes whenever the component
        /// filter allows it, and the header carries no level tag.
        /// </summary>
        public virtual void WriteLog(string message, string component = "", LogLevel level = LogLevel.NONE)
        {
            if (level != LogLevel.NONE)
            {
                if (level == LogLevel.INFO && !_info_level)
                {
                    return;
                }
                else if (level == LogLevel.WARNING && !_warning_level)
                {
                    return;
                }
                else if (level == LogLevel.ERROR && !_error_level)
                {
                    return;
                }
                else if (level == LogLevel.DEBUG && !_debug_level)
                {
                    return;
                }
            }

            if (isFilteredOut(component))
            {
                return;
            }
            string log = CreateLogMessage(message, component, level);
            Send(log);
        }

        /// <summary>
        /// The pattern is applied at every write, so one that DateTime.ToString rejects makes each
        /// write throw.
        /// </summary>
        public void SetPrefixDateTimeFormat(string datetimeFormat)
        {
            _datetimeFormat = datetimeFormat;
        }

    } // End of LogHandler
}
