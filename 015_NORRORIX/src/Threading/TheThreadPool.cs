using System;
using System.Collections.Generic;
using System.Threading;

namespace NORRORIX.Threading
{
    /// <summary>
    /// The process-wide thread pool. Each client is assigned its own serial queue: its work
    /// items run on pool threads, in the order queued and one at a time.
    /// </summary>
    public static class TheThreadPool
    {
        /// <summary> Returns a new work items group with a concurrency of one </summary>
        public static IWorkItemsGroup GetAssignedQueue()
        {
            return new SerialWorkItemsGroup();
        }
    }

    /// <summary>
    /// Runs its queued items one after another on the .NET thread pool. At most one pool
    /// thread drains the queue at a time, so items never overlap and keep their order.
    /// </summary>
    internal class SerialWorkItemsGroup : IWorkItemsGroup
    {
        private readonly Queue<WorkItemResult> _items = new Queue<WorkItemResult>();
        private bool _running;

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state)
        {
            var wir = new WorkItemResult(callback, state);
            lock (_items)
            {
                _items.Enqueue(wir);
                if (_running) return wir;
                _running = true;
            }
            ThreadPool.QueueUserWorkItem(RunQueue);
            return wir;
        }

        private void RunQueue(object unused)
        {
            while (true)
            {
                WorkItemResult wir;
                lock (_items)
                {
                    if (_items.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    wir = _items.Dequeue();
                }
                wir.Execute();
            }
        }
    }

    /// <summary> The state and the result of one queued work item </summary>
    internal class WorkItemResult : IWorkItemResult
    {
        private readonly WorkItemCallback _callback;
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private object _result;
        private Exception _exception;
        private Thread _thread;
        private bool _started, _completed, _canceled;

        public WorkItemResult(WorkItemCallback callback, object state)
        {
            _callback = callback;
            State = state;
        }

        public void Execute()
        {
            lock (this)
            {
                if (_canceled) return;
                _started = true;
                _thread = Thread.CurrentThread;
            }
            try
            {
                _result = _callback(State);
            }
            catch (ThreadAbortException e)
            {
                _exception = e;
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                _exception = e;
            }
            lock (this)
            {
                _thread = null;
                _completed = true;
            }
            _done.Set();
        }

        public IWorkItemResult GetWorkItemResult() { return this; }
        public IWorkItemResult<TResult> GetWorkItemResultT<TResult>() { return (IWorkItemResult<TResult>)this; }

        public object GetResult() { return GetResult(Timeout.Infinite, true, null); }
        public object GetResult(int millisecondsTimeout, bool exitContext) { return GetResult(millisecondsTimeout, exitContext, null); }
        public object GetResult(TimeSpan timeout, bool exitContext) { return GetResult((int)timeout.TotalMilliseconds, exitContext, null); }
        public object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle) { return GetResult((int)timeout.TotalMilliseconds, exitContext, cancelWaitHandle); }
        public object GetResult(out Exception e) { return GetResult(Timeout.Infinite, true, null, out e); }
        public object GetResult(int millisecondsTimeout, bool exitContext, out Exception e) { return GetResult(millisecondsTimeout, exitContext, null, out e); }
        public object GetResult(TimeSpan timeout, bool exitContext, out Exception e) { return GetResult((int)timeout.TotalMilliseconds, exitContext, null, out e); }
        public object GetResult(TimeSpan timeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e) { return GetResult((int)timeout.TotalMilliseconds, exitContext, cancelWaitHandle, out e); }

        /// <summary> Throws the work item's own exception wrapped in a WorkItemResultException </summary>
        public object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle)
        {
            Exception e;
            object result = GetResult(millisecondsTimeout, exitContext, cancelWaitHandle, out e);
            if (e != null) throw new WorkItemResultException("The work item caused an exception, see the inner exception for details", e);
            return result;
        }

        public object GetResult(int millisecondsTimeout, bool exitContext, WaitHandle cancelWaitHandle, out Exception e)
        {
            bool done = (cancelWaitHandle == null) ? _done.WaitOne(millisecondsTimeout, exitContext)
                : WaitHandle.WaitAny(new WaitHandle[] { _done, cancelWaitHandle }, millisecondsTimeout, exitContext) == 0;
            if (!done) throw new WorkItemTimeoutException("Work item timeout");
            if (_canceled) throw new WorkItemCancelException("Work item canceled");
            e = _exception;
            return _result;
        }

        public bool IsCompleted { get { return _completed || _canceled; } }
        public bool IsCanceled { get { return _canceled; } }
        public object State { get; private set; }
        public WorkItemPriority WorkItemPriority { get { return WorkItemPriority.Normal; } }
        public object Result { get { return GetResult(); } }
        public object Exception { get { return _exception; } }

        public bool Cancel() { return Cancel(false); }

        public bool Cancel(bool abortExecution)
        {
            Thread running;
            lock (this)
            {
                if (_completed || _canceled) return false;
                if (_started && !abortExecution) return false;
                _canceled = true;
                running = _thread;
            }
            if (running != null) running.Abort();
            else _done.Set();
            return true;
        }
    }
}
