/*
 * Process-wide registry, created on first use of Instance, that holds per-session clients and
 * chart clients. Its constructor sizes the shared delegate queue pools from the processor count.
 * GetClient creates AMClient objects on demand, and GetChartClient creates or reuses AMChartClient
 * objects by session ID. Destroy cleans up the chart clients. AMClient reads InitSeqNum from here
 * when it builds its gateway.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using SelreVel.Core.API.Main;
using SelreVel.WebServer;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;

namespace ELNODOR.ChartAdapter
{
    public class AMClientManager
    {
        private static AMClientManager _instance;
        public static AMClientManager Instance {
            get
            {
                if (_instance == null) {
                    _instance = new AMClientManager ();
                }
                return _instance;
            }
        }

        private ConnectionMapping<string> _connections = new ConnectionMapping<string> ();
        /// <summary>
        /// Client map keyed by id: lookups take no lock, and creation is serialized by locking this
        /// object.
        /// </summary>
        private IDictionary<string, AMClient> _clients = new ConcurrentDictionary<string, AMClient> ();
        private ObjectMapping<AMChartClient> _charts = new ObjectMapping<AMChartClient>();
        public int InitSeqNum = 1;

        private AMClientManager ()
        {
            try {
                UberMgr.Instance.ProductType = ProductType.OfficeAddin;
                Console.WriteLine ("Init Queue Pool Count=" + System.Environment.ProcessorCount.ToString ());

                DelegateQueuePool.Instance.InitCoreQueuePool (System.Environment.ProcessorCount, ThreadPriority.AboveNormal);

                int cpucnt = System.Environment.ProcessorCount;
                int poolcnt = cpucnt;
                // For example, 2 CPUs give 30 s conflation, 2 core queues and 1 bar queue; 8 CPUs
                // give 8 core queues and 7 bar queues; 1 CPU gives one of each.
                if (cpucnt < 3) {
                    SelreVel.Core.BaseCache.BarCacheHandler.BarConflationAdmin.ConflateRateInSec = 30;
                }
                if(cpucnt > 1) {
                    poolcnt = cpucnt - 1;
                }

                DelegateQueuePool.Instance.InitBarQueuePool (poolcnt, ThreadPriority.AboveNormal);
            } catch (Exception ex) {
                System.Console.WriteLine ("error: " + ex.Message + " stack: " + ex.StackTrace.ToString ());
            } 
        }

        public IEnumerable<AMClient> Clients {
            // Returns a snapshot array, so callers can enumerate it while clients change.
            get { return _clients.Values.ToArray(); }
        }
        
        public AMClient GetClient (String id)
        {
            AMClient client;
            // Check, lock, check again: callers that miss at the same moment build only one
            // client, and Add never meets a duplicate key.
            if (!_clients.TryGetValue (id, out client)) {
                lock (_clients) {
                    if (!_clients.TryGetValue (id, out client)) {
                        client = new AMClient (id);
                        _clients.Add (id, client);
                    }
                }
            }
            return client;
        }

        public void RemoveClient (String id)
        {
            // Only drops the map entry; it does not call AMClient.Destroy.
            _clients.Remove (id);
        }

        public AMChartClient GetChartClient(string sessID, object caller, object clientAppParams) {
            // An existing chart keeps its original clientAppParams; only its caller is replaced.
            lock(_charts) {
                var chart = _charts.GetObject(sessID);
                if(chart == null) {
                    chart = new AMChartClient(sessID, caller, clientAppParams);
                    _charts.Add(sessID, chart);
                } else {
                    chart.ResetCaller(caller);
                }
                return chart;
            }
        }

        public void RemoveChartClient(string sessID) {
            _charts.Remove(sessID);
        }

        public IEnumerable<string> GetConnections (string id)
        {
            return _connections.GetConnections (id);
        }

        public void Destroy(bool needDestroyQueuePool = false) {
            if (needDestroyQueuePool)
                DelegateQueuePool.Instance.DestroyQueuePool ();

            // Charts are looked up by client id, so a chart gets Cleanup only if a client with the
            // same session ID exists. Clear then drops every chart, and _clients is left as is.
            foreach(var items in _clients) {
                string sessID = items.Key;
                AMChartClient mainClient = _charts.GetObject(sessID);
                if(mainClient != null) {
                    mainClient.Cleanup();
                }
            }
            _charts.Clear();
        }
    }
}
