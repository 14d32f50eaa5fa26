using System;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using NORRORIX.Logger;

namespace NORRORIX.Monitor
{
    /// <summary> All output are channeled to the respective writer </summary>
    public class StatWriter
    {
        /// <summary>
        /// _flushTimer fires periodically; _flushOnce is a one-shot timer that Flush() re-arms to
        /// flush on a pool thread.
        /// </summary>
        private Timer _flushTimer, _flushOnce;
        private List<ILogger> _loggers = new List<ILogger>();
        private SerializeHandler _serialHandler = new SerializeHandler();
        private EventMsgs _statEvents = new EventMsgs();
        /// <summary>
        /// The queue is flushed once it holds more than this many events.
        /// </summary>
        private int _msgLimit = 500; //default number of stat msgs per writing
        private Object _msgLock = new object();
        private Object _loggerLock = new object();
        private Object _timerLock = new object();
        private int _flushSecondInterval = 5; //default notifying writer per 5 seconds
        private bool _writeOnlyCustomUsageToFile = true;

        public bool WriteOnlyCustomUsageToFile
        {
            get { return _writeOnlyCustomUsageToFile; }
            set { _writeOnlyCustomUsageToFile = value; }
        }
        
        /// <summary> Constructor </summary>
        public StatWriter()
        {
            SetTimer(_flushSecondInterval);
            // Only the parameterless constructor creates _flushOnce. The logger constructor
            // chains to this one, so every writer has both timers.
            _flushOnce = new Timer(new TimerCallback(Flush), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary> Parameterized constructor </summary>
        public StatWriter(ILogger log) : this()
        {
            AddLogger(log);
        }

        /// <summary> Terminator </summary>
        ~StatWriter()
        {
            RemoveTimer();
            Flush(null); // flash out last gasp
        }

        /// <summary> Remove a current logger (all output loggers) </summary>
        public void ClearLogger()
        {
            _loggers.Clear();
        }

        /// <summary> Add a logger to the write chain </summary>
        public void AddLogger(ILogger log)
        {
            _loggers.Add(log);
        }

        /// <summary> remove an exsiting timer and its usage </summary>
        public void RemoveTimer()
        {
            lock (_timerLock)
            {
                if (_flushTimer != null) _flushTimer.Dispose(); // removed any existing timer thread
                _flushTimer = null;
            }
        }

        /// <summary> reset timer service defined in seconds </summary>
        public void SetTimer(int secInterval)
        {
            RemoveTimer();
            // A non-positive interval disables periodic flushing. Send then flushes on every
            // event, because _flushSecondInterval then holds the non-positive interval.
            if (secInterval <= 0)
            {
                _flushSecondInterval = secInterval;
                Flush();
                return;
            }
            
            lock (_timerLock)
            {
                _flushSecondInterval = secInterval;
                // The due time is 0, so a flush runs immediately and then every secInterval
                // seconds; for example, 5 gives 5000 ms.
                _flushTimer = new Timer(new TimerCallback(Flush), null, 0, _flushSecondInterval * 1000);
            }
        }

        /// <summary> reset message queue's size </summary>
        public void SetMsgLimit(int msgLimit)
        {
            _msgLimit = msgLimit;
        }

        /// <summary> send packed data to wire/file at the same time only one thread allowed to write to loggers </summary>
        public void Write(byte[] bmsg)
        {
            lock (_loggerLock)
            {
                foreach (var t in _loggers)
                {
                    // When the option is set, file loggers receive only the JSON of custom usage
                    // events from the pending queue instead of the packed binary batch. This
                    // relies on Flush holding _msgLock so the queue does not change meanwhile.
                    if (t is FileLogger && _writeOnlyCustomUsageToFile)
                    {
                        foreach (var msg in _statEvents)
                        {
                            if (msg is CustomUsageEvent)
                            {
                                CustomUsageEvent cEvent = (CustomUsageEvent) msg;
                                t.WriteMessage(cEvent.jsonStr);
                            }
                        }
                        continue;
                    }
                    t.WriteMessage(bmsg);
                }
            }
        }

        /// <summary> send packed data to wire/file at the same time only one thread allowed to write to loggers </summary>
        public void Write(string smsg)
        {
            lock (_loggerLock)
                foreach (var t in _loggers)
                    t.WriteMessage(smsg);
        }

        /// <summary> stack a new event to main queue before sending outside </summary>
        public void Send(BaseEvent eventMsg)
        {
            // Rollover is checked before queuing. The pending events are flushed to the old file,
            // then the file is rotated under the logger lock so no write interleaves.
            foreach (var t in _loggers)
            {
                if (t is FileLogger)
                    if (((FileLogger) t).NeedBackup())
                    {
                        Flush();
                        Thread.Sleep(100); //allow enough time to clear queue and buffer stream
                        lock (_loggerLock) ((FileLogger) t).BackupFile();
                    }
            }

            lock (_msgLock)
            {
                _statEvents.Add(eventMsg);
                // Send holds _msgLock while calling Flush(), but Flush() only re-arms the one-shot
                // timer. The actual flush runs later on a pool thread and does not deadlock on the
                // lock.
                if (_statEvents.Count > _msgLimit || _flushSecondInterval <= 0)
                {
                    Flush();
                }
            }
        }

        /// <summary> Flush out data in object container to wire </summary>
        public void Flush()
        {
            _flushOnce.Change(0, Timeout.Infinite); // set timer only one shot    
        }

        /// <summary> Prepend message length for entire chunk </summary>
        private byte[] PackMsg(byte[] msgser)
        {
            if (msgser != null)
            {
                // Each batch is framed with a 4-byte big-endian length prefix. For example, a
                // 300-byte payload gets 00 00 01 2C in front of it.
                var mlenInNetOrder = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(msgser.Length));
                var newSerial = new byte[mlenInNetOrder.Length + msgser.Length];
                Buffer.BlockCopy(mlenInNetOrder, 0, newSerial, 0, mlenInNetOrder.Length);
                Buffer.BlockCopy(msgser, 0, newSerial, mlenInNetOrder.Length, (int) msgser.Length);
                return newSerial;
            }
            return null;
        }

        /// <summary> Flush out data in object container to wire </summary>
        public void Flush(Object stateObj)
        {
            // use serializer to pack all objects before sending out
            byte[] bmsg = null;
            // Locks are always taken in the order _msgLock, then _loggerLock. Write locks
            // _loggerLock again, which is allowed because Monitor locks are re-entrant on the same
            // thread.
            lock (_msgLock)
            lock (_loggerLock)
            {
                if (_statEvents.Count > 0)
                {
                    try
                    {
                        bmsg = _serialHandler.Serialize(_statEvents, null);
                        if (bmsg != null)
                        {
                            var newMsg = PackMsg(bmsg);
                            Write(newMsg);
                        }
                        // The queue is cleared only if serialization and write succeed. On an
                        // exception the events stay queued and are retried on the next flush.
                        _statEvents.Clear();
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
    }
}
