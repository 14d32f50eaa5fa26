/*
 * Keeps one shared set of worker queues for chart work, split into three pools: main bar, extra
 * bar and a core pool that counts how many callers hold each queue. The bar pools hand out queues
 * in turn, and the core pool hands out the ready queue with the lowest count. Callers should run
 * InitBarQueuePool and InitCoreQueuePool first, because an empty core pool only returns null. A
 * getter that finds no ready queue rebuilds its whole pool with the last stored size and priority.
 * Each pool is guarded by a lock on its own collection.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;

namespace ELNODOR.ChartAdapter
{
    public class DelegateQueuePool
    {
        /// <summary>
        /// The extra limit also serves as the retry count when waiting for a new queue to become
        /// ready, in all three pools.
        /// </summary>
        const int MAIN_BAR_QUEUE_MAX = 6;
        const int EXTRA_BAR_QUEUE_MAX = 10;
        /// <summary>
        /// These indices are static, so every pool instance shares the round-robin position. Each
        /// init resets its index to 0.
        /// </summary>
        static int nextMainBarQueueIdx = 0;
        static int nextExtraBarQueueIdx = 0;

        int numCoreQueue;
        int numMainBarQueue;
        int numExtraBarQueue;

        /// <summary>
        /// Maps each core queue to the number of callers that currently hold it. GetMinLoadQueue
        /// raises the count, and ReleaseQueue lowers it.
        /// </summary>
        Dictionary<DelegateQueue, int> m_coreQueue = new Dictionary<DelegateQueue, int>();
        List<DelegateQueue> m_mainBarQueue = new List<DelegateQueue>();
        List<DelegateQueue> m_extraBarQueue = new List<DelegateQueue>();

        ThreadPriority thPriorityCore = ThreadPriority.AboveNormal;
        ThreadPriority thPriorityBar = ThreadPriority.AboveNormal;

        #region Singleton
        DelegateQueuePool()
        {
        }

        static DelegateQueuePool _instance = null;
        /// <summary>
        /// The instance is made on first access. The getter takes no lock.
        /// </summary>
        public static DelegateQueuePool Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DelegateQueuePool();
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Terminates the old queues before building new ones. Each new queue is polled up to 10
        /// times at 50 ms, so it waits about 500 ms at most. A queue that is still not ready is
        /// left out, so the list can be shorter than numMainBarQueue. Callers must hold the lock on
        /// m_mainBarQueue.
        /// </summary>
        void internalInitMainBarQueuePool(int numQueue, ThreadPriority priority)
        {
            foreach (DelegateQueue DQ in m_mainBarQueue)
                DQ.Terminate();
            m_mainBarQueue.Clear();

            // The size is clamped to 1..6, and the clamped value is what numMainBarQueue stores
            // for later rebuilds.
            if (numQueue < 1)
                numQueue = 1;
            else if (numQueue > MAIN_BAR_QUEUE_MAX)
                numQueue = MAIN_BAR_QUEUE_MAX;

            for (int i = 1; i <= numQueue; i++)
            {
                DelegateQueue DQ = new DelegateQueue("MainBarChart#" + i.ToString(), priority);
                int nError = 0;
                while (nError < EXTRA_BAR_QUEUE_MAX)
                {
                    if (DQ.IsReady() == true)
                    {
                        m_mainBarQueue.Add(DQ);
                        break;
                    }
                    else
                        Thread.Sleep(50);
                    nError++;
                }
            }
            numMainBarQueue = numQueue;
            nextMainBarQueueIdx = 0;
        }

        /// <summary>
        /// Works like the main-bar init, with a range of 1..10. It also stores the priority in
        /// thPriorityBar, which both bar getters use when they rebuild.
        /// </summary>
        void internalInitExtraBarQueuePool(int numQueue, ThreadPriority priority)
        {
            foreach (DelegateQueue DQ in m_extraBarQueue)
                DQ.Terminate();
            m_extraBarQueue.Clear();

            if (numQueue < 1)
                numQueue = 1;
            else if (numQueue > EXTRA_BAR_QUEUE_MAX)
                numQueue = EXTRA_BAR_QUEUE_MAX;

            for (int i = 1; i <= numQueue; i++)
            {
                DelegateQueue DQ = new DelegateQueue("BarChart#" + i.ToString(), priority);
                int nError = 0;
                while (nError < EXTRA_BAR_QUEUE_MAX)
                {
                    if (DQ.IsReady() == true)
                    {
                        m_extraBarQueue.Add(DQ);
                        break;
                    }
                    else
                        Thread.Sleep(50);
                    nError++;
                }
            }
            numExtraBarQueue = numQueue;
            thPriorityBar = priority;
            nextExtraBarQueueIdx = 0;
        }

        /// <summary>
        /// The main pool gets about half the extra count. For example, 8 gives 5 main and 8 extra
        /// queues, while 12 gives 7, clamped to 6, and 12, clamped to 10.
        /// </summary>
        public void InitBarQueuePool(int numQueue, ThreadPriority priority)
        {
            lock (m_mainBarQueue)
                internalInitMainBarQueuePool(numQueue / 2 + 1, priority);
            lock (m_extraBarQueue)
                internalInitExtraBarQueuePool(numQueue, priority);
        }

        /// <summary>
        /// Clears pending work in each bar queue but keeps the queues and their threads.
        /// </summary>
        public void EmptyBarQueues()
        {
            lock (m_mainBarQueue)
            {
                for (int i = 0; i < m_mainBarQueue.Count; i++)
                    m_mainBarQueue[i].Clear();
            }
            lock (m_extraBarQueue)
            {
                for (int i = 0; i < m_extraBarQueue.Count; i++)
                    m_extraBarQueue[i].Clear();
            }
        }

        /// <summary>
        /// Round robin. Starting at the shared index, it checks at most Count entries, wraps past
        /// the end and skips queues that are not ready. With 3 queues, index 1 and queue 1 not
        /// ready, it returns queue 2 and leaves the index at 3, which the next call wraps to 0.
        /// </summary>
        public DelegateQueue GetMainBarQueue()
        {
            lock (m_mainBarQueue)
            {
                for (int n = 0; n < m_mainBarQueue.Count; n++)
                {
                    if (nextMainBarQueueIdx >= m_mainBarQueue.Count)
                        nextMainBarQueueIdx = 0;
                    if (m_mainBarQueue[nextMainBarQueueIdx].IsReady() == true)
                        return m_mainBarQueue[nextMainBarQueueIdx++];
                    nextMainBarQueueIdx++;
                }
                // Only reached when no queue in the list is ready. The pool is rebuilt with the last
                // size and the bar priority.
                internalInitMainBarQueuePool(numMainBarQueue, thPriorityBar);
                if (m_mainBarQueue.Count == 0)
                    return null;
                // After a rebuild the index is 0, so this returns the first new queue and moves
                // the index to 1.
                return m_mainBarQueue[nextMainBarQueueIdx++];
            }
        }

        /// <summary>
        /// Same round-robin and rebuild steps as GetMainBarQueue, on the extra pool.
        /// </summary>
        public DelegateQueue GetExtraBarQueue()
        {
            lock (m_extraBarQueue)
            {
                for (int n = 0; n < m_extraBarQueue.Count; n++)
                {
                    if (nextExtraBarQueueIdx >= m_extraBarQueue.Count)
                        nextExtraBarQueueIdx = 0;
                    if (m_extraBarQueue[nextExtraBarQueueIdx].IsReady() == true)
                        return m_extraBarQueue[nextExtraBarQueueIdx++];
                    nextExtraBarQueueIdx++;
                }
                internalInitExtraBarQueuePool(numExtraBarQueue, thPriorityBar);
                if (m_extraBarQueue.Count == 0)
                    return null;
                return m_extraBarQueue[nextExtraBarQueueIdx++];
            }
        }

        /// <summary>
        /// Unlike the bar pools, there is no upper limit here, only a minimum of 1. Every new queue
        /// starts with a load of 0. Callers must hold the lock on m_coreQueue.
        /// </summary>
        void internalInitCoreQueuePool(int maxQueue, ThreadPriority priority)
        {
            foreach (DelegateQueue DQ in m_coreQueue.Keys)
                DQ.Terminate();
            m_coreQueue.Clear();

            if (maxQueue < 1)
                maxQueue = 1;

            for (int i = 1; i <= maxQueue; i++)
            {
                DelegateQueue DQ = new DelegateQueue("AspenChart#" + i.ToString(), priority);
                int nError = 0;
                while (nError < EXTRA_BAR_QUEUE_MAX)
                {
                    if (DQ.IsReady() == true)
                    {
                        m_coreQueue.Add(DQ, 0);
                        break;
                    }
                    else
                        Thread.Sleep(50);
                    nError++;
                }
            }
            numCoreQueue = maxQueue;
            thPriorityCore = priority;
        }

        public void InitCoreQueuePool(int maxQueue, ThreadPriority priority)
        {
            lock (m_coreQueue)
            {
                internalInitCoreQueuePool(maxQueue, priority);
            }
        }

        /// <summary>
        /// Returns null without rebuilding when the pool was never built.
        /// </summary>
        public DelegateQueue GetMinLoadQueue()
        {
            lock (m_coreQueue)
            {
                if (m_coreQueue.Count == 0)
                    return null;

                // A queue whose load is already 32767 or more is never picked by the scan.
                int minLoad = 32767;
                DelegateQueue DQ = null;
                foreach (DelegateQueue q in m_coreQueue.Keys)
                {
                    int v = m_coreQueue[q];
                    // The strict comparison means that on a tie, the first queue in enumeration
                    // order wins.
                    if (q.IsReady() == true && v < minLoad)
                    {
                        minLoad = v;
                        DQ = q;
                    }
                }
                // The chosen queue's load rises by 1. If no queue was ready, the pool is rebuilt
                // and its first entry is handed out with a load of 1. If the rebuild yields no
                // ready queue, DQ stays null and null is returned.
                if (DQ != null && m_coreQueue.TryGetValue(DQ, out minLoad) == true)
                    m_coreQueue[DQ] = minLoad + 1;
                else
                {
                    internalInitCoreQueuePool(numCoreQueue, thPriorityCore);
                    if (m_coreQueue.Count > 0)
                    {
                        var item = m_coreQueue.FirstOrDefault();
                        m_coreQueue[DQ = item.Key] = item.Value + 1;
                    }
                }
                return DQ;
            }
        }

        /// <summary>
        /// Lowers the load but never below 0. A queue that is not in the dictionary, such as one
        /// replaced by a rebuild, is ignored.
        /// </summary>
        public void ReleaseQueue(DelegateQueue DQ)
        {
            lock (m_coreQueue)
            {
                int load;
                if (m_coreQueue.TryGetValue(DQ, out load) == true)
                    m_coreQueue[DQ] = (load < 2) ? 0 : load - 1; 
            }
        }

        /// <summary>
        /// Terminates every pooled queue and leaves all three collections empty. The core
        /// DelegateQueue held by UberMgr is terminated too, under the core lock. Afterwards
        /// GetMinLoadQueue returns null until InitCoreQueuePool runs again. The bar getters rebuild
        /// their pools on the next call.
        /// </summary>
        public void DestroyQueuePool()
        {
            lock (m_coreQueue)
            {
                if (m_coreQueue.Count > 0)
                {
                    foreach (DelegateQueue DQ in m_coreQueue.Keys) 
                        DQ.Terminate();
                    m_coreQueue.Clear();
                }
                if (UberMgr.Instance.CoreMain != null && UberMgr.Instance.CoreMain.CoreDQ != null)
                    UberMgr.Instance.CoreMain.CoreDQ.Terminate();
            }

            lock (m_mainBarQueue)
            {
                if (m_mainBarQueue.Count > 0)
                {
                    foreach (DelegateQueue DQ in m_mainBarQueue) 
                        DQ.Terminate();
                    m_mainBarQueue.Clear();
                }
            }
            lock (m_extraBarQueue)
            {
                if (m_extraBarQueue.Count > 0)
                {
                    foreach (DelegateQueue DQ in m_extraBarQueue) 
                        DQ.Terminate();
                    m_extraBarQueue.Clear();
                }
            }
        }
    }
}
