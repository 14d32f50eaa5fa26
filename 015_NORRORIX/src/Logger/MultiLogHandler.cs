/*
 * Routes log calls to a set of named LogHandler children. AddModule pairs a module name with a
 * handler in two parallel lists whose indexes match. Each Write override forwards the call
 * unchanged to every child, which then applies its own level and component filters and buffering.
 * Levels or components set on this handler itself do not affect forwarded calls, since the
 * overrides never check them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORRORIX.Monitor;

namespace NORRORIX.Logger
{
    public class MultiLogHandler : LogHandler
    {
        /// <summary>
        /// Parallel to _logHandlers, so _logModules[i] names _logHandlers[i]; AddModule is the only
        /// method that adds to either list.
        /// </summary>
        List<string> _logModules;
        List<LogHandler> _logHandlers;


        /// <summary>
        /// The implicit base chain still runs MessageHandler(), so this handler has its own console
        /// logger and timers, which the forwarding overrides bypass.
        /// </summary>
        public MultiLogHandler()
        {
            _logModules = new List<string>();
            _logHandlers = new List<LogHandler>();
        }

        public bool HasModule(string module)
        {
            return _logModules.Contains(module);
        }

        /// <summary>
        /// Names are compared case-sensitively. A duplicate returns false and its handler is not
        /// stored, so the first one stays in place.
        /// </summary>
        public bool AddModule(string module, LogHandler logHandler)
        {
            if (HasModule(module))
            {
                return false;
            }

            _logModules.Add(module);
            _logHandlers.Add(logHandler);

            return true;
        }

        public int Count { get { return _logModules.Count; } }

        /// <summary>
        /// An out-of-range index returns null instead of throwing.
        /// </summary>
        public LogHandler this[int index]
        {
            get
            {
                if (index < 0 || index >= _logHandlers.Count)
                {
                    return null;
                }
                return _logHandlers[index];
            }
        }

        /// <summary>
        /// An unknown name gives null, using the same case-sensitive match as AddModule.
        /// </summary>
        public LogHandler this[string name]
        {
            get
            {
                int idx = _logModules.IndexOf(name);
                if (idx == -1)
                {
                    return null;
                }
                return _logHandlers[idx];
            }
        }

        // get the Stream logger of the named module.
        public override StreamLogger GetStreamLogger(string moduleName=null)
        {
            // Blank or unknown module names give null; otherwise the child's first StreamLogger is
            // returned.
            if(string.IsNullOrWhiteSpace(moduleName))
            {
                return null;
            }
            int idx = _logModules.IndexOf(moduleName);
            if(idx == -1)
            {
                return null;
            }
            return _logHandlers[idx].GetStreamLogger();
        }

        public override void WriteInfo(string message, string component = "")
        {
            // Children are called in AddModule order, and an exception from one stops the
            // remaining children.
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteInfo(message, component);
            }
        }

        /// <summary>
        /// Passes the format and arguments through so that each child formats the text itself.
        /// </summary>
        public override void WriteInfo(string strFormat, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteInfo(strFormat, str);
            }
        }

        public override void WriteInfo(string strFormat, string component, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteInfo(strFormat, component, str);
            }
        }

        public override void WriteWarning(string message, string component = "")
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteWarning(message, component);
            }
        }

        public override void WriteWarning(string strFormat, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteWarning(strFormat, str);
            }
        }

        public override void WriteWarning(string strFormat, string component, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteWarning(strFormat, component, str);
            }
        }

        public override void WriteError(string message, string component = "")
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteError(message, component);
            }
        }

        public override void WriteError(string strFormat, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteError(strFormat, str);
            }
        }

        public override void WriteError(string strFormat, string component, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteError(strFormat, component, str);
            }
        }

        public override void WriteDebug(string message, string component = "")
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteDebug(message, component);
            }
        }

        public override void WriteDebug(string strFormat, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteDebug(strFormat, str);
            }
        }

        public override void WriteDebug(string strFormat, string component, params object[] str)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteDebug(strFormat, component, str);
            }
        }

        public override void WriteLog(string message, string component = "", LogLevel level = LogLevel.NONE)
        {
            foreach (LogHandler logHandler in _logHandlers)
            {
                logHandler.WriteLog(message, component, level);
            }
        }

        public override bool Flush(int timeoutMS = 0)
        {
            // Child flushes run in parallel through PLINQ, each waiting up to timeoutMS, so their
            // waits can overlap. Only the children are drained, not this handler's own buffer.
            bool[] b = _logHandlers.AsParallel().Select(lh =>
            {
                return lh.Flush(timeoutMS);
            }).ToArray<bool>();
            // For example, children returning true and false give false. With timeoutMS 0 every
            // child returns false, so the result is false unless there are no children, in which
            // case it is true.
            foreach(bool s in b)
            {
                if(!s)
                {
                    return false;
                }
            }
            return true; 
        }
    } // end of MultiLogHandler
}
