/*
 * Buffers text lines and fans them out to a list of ILogger sinks. Send appends each line to a
 * shared StringBuilder, and a periodic timer drains it every _flushSecondInterval seconds through
 * Flush(object), writing the whole buffer as one message to every logger. Flush(int) requests an
 * immediate drain by firing a one-shot timer and can wait for it on a ManualResetEvent. Before
 * buffering, Send lets any FileLogger that needs a backup rotate its file after a flush.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Text;

namespace NORRORIX.Logger
{
    /// <summary>
    /// Timer state telling Flush(object) whether to signal a caller waiting in Flush(int).
    /// </summary>
    class FlushProperties
    {
        public bool fromUser;
    }

    public class MessageHandler
    {
        private Timer _flushTimer;
        private Timer _flushOnce;
        private List<ILogger> _loggers = new List<ILogger>();
        private StringBuilder _strBuffer = new StringBuilder();
        /// <summary>
        /// Counted in characters; Send drains first when the buffer plus the new message would
        /// exceed it.
        /// </summary>
        private int _bufferLimit = 500000;
        private object _bufferLock = new object();
        private object _loggerLock = new object();
        private object _timerLock = new object();
        /// <summary>
        /// Set by the one-shot drain; Flush(int) waits on it.
        /// </summary>
        private ManualResetEvent _flushed = new ManualResetEvent(false);
        private int _flushSecondInterval = 1;

        public MessageHandler()
        {
            _loggers.Add(LoggerFactory.CreateConsoleLogger());
            StartTimers();
        }

        /// <summary>
        /// Only the given logger is registered, and flushing starts on a 1-second period.
        /// _flushOnce stays idle until Flush(int) triggers it.
        /// </summary>
        public MessageHandler(ILogger log)
        {
            AddLogger(log);
            StartTimers();
        }

        /// <summary>
        /// Starts the periodic flush and creates the idle one-shot flush of both constructors.
        /// </summary>
        private void StartTimers()
        {
            // SetTimer runs before _flushOnce exists, so it must take the timer branch here. A
            // default interval of zero or less would reach Flush(int) while _flushOnce is still
            // null.
            SetTimer(_flushSecondInterval);
            FlushProperties fp = new FlushProperties();
            fp.fromUser = true;
            _flushOnce = new Timer(Flush, fp, Timeout.Infinite, Timeout.Infinite);
        }

        ~MessageHandler()
        {
            RemoveTimer();
            Flush(null);
        }

        /// <summary>
        /// Removes every sink, including the console logger that the default constructor adds.
        /// </summary>
        public void ClearLogger()
        {
            _loggers.Clear();
        }

        public void AddLogger(ILogger log)
        {
            _loggers.Add(log);
        }

        /// <summary>
        /// Returns the first registered StreamLogger, or null if there is none; moduleName is
        /// ignored here.
        /// </summary>
        public virtual StreamLogger GetStreamLogger(string moduleName=null)
        {
            foreach (ILogger log in _loggers)
            {
                if (log is StreamLogger)
                {
                    StreamLogger sLog = (StreamLogger)log;
                    return sLog;
                }
            }
            return null;
        }

        public void RemoveTimer()
        {
            lock (_timerLock)
            {
                if (_flushTimer != null)
                {
                    _flushTimer.Dispose();
                }
                _flushTimer = null;
            }
        }

        /// <summary>
        /// An interval of zero or less flushes once and leaves the periodic timer stopped. It is
        /// stored in _flushSecondInterval, so Send then writes lines directly.
        /// </summary>
        public void SetTimer(int secInterval)
        {
            RemoveTimer();
            if (secInterval <= 0)
            {
                _flushSecondInterval = secInterval;
                Flush();
                return;
            }
            lock (_timerLock)
            {
                _flushSecondInterval = secInterval;
                FlushProperties fp = new FlushProperties();
                fp.fromUser = false;
                // The first drain fires at once and then repeats every secInterval * 1000 ms, so
                // an interval of 5 gives 5000 ms.
                _flushTimer = new Timer(Flush, fp, 0, _flushSecondInterval * 1000);
            }
        }

        public void SetBufferLimit(int bufferLimit)
        {
            _bufferLimit = bufferLimit;
        }

        public void Write(string message)
        {
            lock (_loggerLock)
            {
                foreach (ILogger log in _loggers)
                {
                    log.WriteMessage(message);
                }
            }
        }

        public void WriteLine(string message)
        {
            lock (_loggerLock)
            {
                foreach (ILogger log in _loggers)
                {
                    log.WriteMessage(message + "\r\n");
                }
            }
        }

        public void Send(string message)
        {
            // Look for File logger first
            foreach (ILogger log in _loggers)
            {
                // Flush(100) waits up to 100 ms so that buffered lines reach the old file before
                // BackupFile runs under the logger lock.
                if ((log is FileLogger) && ((FileLogger)log).NeedBackup())
                {
                    Flush(100);
                    lock (_loggerLock)
                    {
                        ((FileLogger)log).BackupFile();
                    }
                }
            }
            // Then buffer if required
            if (_flushSecondInterval > 0)
            {
                int size = 0;
                lock (_bufferLock)
                {
                    size = _strBuffer.Length + message.Length;
                }
                // With the default limit, 499990 buffered characters plus a 20-character message
                // give 500010, which exceeds 500000, so the buffer is drained first. A single
                // message over the limit is still appended.
                if (size > _bufferLimit)
                {
                    Flush(100);
                }
                lock (_bufferLock)
                {
                    _strBuffer.AppendLine(message);
                }
            }
            else
            {
                // In unbuffered mode each line goes straight to every logger with \r\n appended.
                WriteLine(message);
            }
        }

        public virtual bool Flush(int timeoutMS = 0)
        {
            // Returns true only if the drain signalled within timeoutMS; with 0 it returns false
            // at once, which does not mean failure.
            lock (this)
            {
                _flushed.Reset();
                _flushOnce.Change(0, Timeout.Infinite);
                if (timeoutMS > 0)
                {
                    return _flushed.WaitOne(timeoutMS);
                }
                return false;
            }
        }

        public void Flush(Object stateObj)
        {
            FlushProperties fp = stateObj as FlushProperties;
            // The lock order is _bufferLock, then _loggerLock, and other code taking both must use
            // the same order. Loggers are written while the buffer lock is held, so Send blocks
            // meanwhile.
            lock (_bufferLock)
            {
                lock (_loggerLock)
                {
                    if (_strBuffer.Length > 0)
                    {
                        string buffer = _strBuffer.ToString();
                        _strBuffer.Remove(0, _strBuffer.Length);
                        foreach (ILogger log in _loggers)
                        {
                            log.WriteMessage(buffer);
                        }
                    }
                }
            }
            // Periodic and finalizer drains pass fromUser false or null, so they do not set the
            // event.
            if (fp != null && fp.fromUser)
            {
                _flushed.Set();
            }
        }
    } // MessageHandler
}
