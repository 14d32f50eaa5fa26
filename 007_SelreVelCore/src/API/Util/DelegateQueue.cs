using System;
using System.Collections.Generic;
using System.Threading;
using SelreVel.Logging;

namespace SelreVel.Core.API.Util
{
    /// <summary>Work queued on a DelegateQueue: called on the queue's thread with the sender and its parameters.</summary>
    public delegate void DQDelegate(IAspenDisposable sender, object parms);

    /// <summary>The older form of DQDelegate, whose sender is any object.</summary>
    public delegate void DQDelegateOld(object sender, object parms);

    /// <summary>
    /// A named worker thread that runs queued delegates one at a time, first in first out.
    /// The thread carries ThreadName, so callers can tell whether they run on it.
    /// </summary>
    public class DelegateQueue
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DelegateQueue));
        private readonly Queue<Action> queue = new Queue<Action>();
        private readonly Thread thread;
        private readonly string threadName;
        private volatile bool terminated;
        private volatile bool ready;

        public DelegateQueue(string threadName, ThreadPriority priority)
        {
            this.threadName = threadName;
            thread = new Thread(Run);
            thread.Name = threadName;
            thread.Priority = priority;
            thread.IsBackground = true;
            thread.Start();
        }

        public string ThreadName
        {
            get { return threadName; }
        }

        public bool Empty
        {
            get { lock (queue) { return queue.Count == 0; } }
        }

        /// <summary>True once the thread runs and until Terminate.</summary>
        public bool IsReady()
        {
            return ready && !terminated;
        }

        public void Enqueue(DQDelegate d, IAspenDisposable sender)
        {
            Enqueue(d, sender, null);
        }

        /// <summary>Queues d; it is skipped if the sender is disposed by the time it runs.</summary>
        public void Enqueue(DQDelegate d, IAspenDisposable sender, object parms)
        {
            Add(() => { if (sender == null || !sender.IsDisposed) d(sender, parms); });
        }

        public void EnqueueEvenIfDisposed(DQDelegate d, IAspenDisposable sender, object parms)
        {
            Add(() => d(sender, parms));
        }

        public void EnqueueOld(DQDelegateOld d, object sender, object parms)
        {
            Add(() => d(sender, parms));
        }

        public void Clear()
        {
            lock (queue) { queue.Clear(); }
        }

        /// <summary>Stops the thread after the delegate it runs now; queued work is dropped.</summary>
        public void Terminate()
        {
            lock (queue)
            {
                terminated = true;
                queue.Clear();
                Monitor.PulseAll(queue);
            }
        }

        private void Add(Action a)
        {
            if (a == null)
                return;
            lock (queue)
            {
                if (terminated)
                    return;
                queue.Enqueue(a);
                Monitor.Pulse(queue);
            }
        }

        private void Run()
        {
            ready = true;
            while (true)
            {
                Action a;
                lock (queue)
                {
                    while (queue.Count == 0 && !terminated)
                        Monitor.Wait(queue);
                    if (terminated)
                        return;
                    a = queue.Dequeue();
                }
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    log.Error(threadName + ": " + e);
                }
            }
        }
    }
}
