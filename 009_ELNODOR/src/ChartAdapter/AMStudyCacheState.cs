/*
 * Process-wide registry that pairs real-time (RT) request keys with database (DB) request keys and
 * tracks whether each side finished. AddRequest links an RT key to a DB key and stores a
 * DBRequestData holding the request message and a success flag. SetRTState and SetDBState update
 * the two sides, and IsDataComplete reads them together. A separate per-chart flag records whether
 * the local DB cache was marked cleared, and a callback table lets a waiting extra-symbol callback
 * be claimed once by request id. Each table is a ConcurrentDictionary, but updates that touch
 * several tables are not atomic as a group.
 */
using SelreVel.Charts.DataModels;
using SelreVel.Charts.ViewModels;
using SelreVel.Core.BaseCache;
using SelreVel.Quotes;
using SelreVel.Studies;
using SQLiteEntity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static SelreVel.Charts.ViewModels.ChartLayerViewModel;

namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// Singleton: the constructor is private and callers go through Instance.
    /// </summary>
    public class AMStudyCacheState:IDisposable
    {
        private static AMStudyCacheState _instance = null;
        private static readonly object _lockInstance = new object();
        /// <summary>
        /// RT key to DB key, one DB key per RT key.
        /// </summary>
        private ConcurrentDictionary<string, string> _mapRTDBReq;
        /// <summary>
        /// DB key to its request data; when an RT key is moved to a new DB key the old entry is
        /// removed, not edited.
        /// </summary>
        private ConcurrentDictionary<string, DBRequestData> _dbRequesState;
        /// <summary>
        /// RT key to its real-time success flag, kept with the same keys as _mapRTDBReq.
        /// </summary>
        private ConcurrentDictionary<string, bool> _rtRequestState;
        /// <summary>
        /// Chart id to whether Clear(true) has marked its local DB cache as cleared.
        /// </summary>
        private ConcurrentDictionary<string, bool> _didClearLocalDBCache;
        /// <summary>
        /// Extra-symbol callbacks waiting for a response, keyed by request id and removed when
        /// retrieved.
        /// </summary>
        private ConcurrentDictionary<string, StudyExtraSymbolResponseDelegate> _extraSymbolCBWaitTSW;

        public static AMStudyCacheState Instance
        {
            get
            {
                // Creation happens under the lock, so concurrent first calls still produce a
                // single instance.
                lock (_lockInstance)
                {
                    if (_instance == null)
                    {
                        _instance = new AMStudyCacheState();
                    }
                    return _instance;
                }
            }
        }

        private AMStudyCacheState()
        {
            _mapRTDBReq = new ConcurrentDictionary<string, string>();
            _dbRequesState = new ConcurrentDictionary<string, DBRequestData>();
            _rtRequestState = new ConcurrentDictionary<string, bool>();
            _didClearLocalDBCache = new ConcurrentDictionary<string, bool>();
            _extraSymbolCBWaitTSW = new ConcurrentDictionary<string, StudyExtraSymbolResponseDelegate>();
        }

        /// <summary>
        /// TryAdd keeps an existing entry, so adding a chart again does not reset its flag.
        /// </summary>
        public void AddChartId(string chartId)
        {
            _didClearLocalDBCache.TryAdd(chartId, false);
        }

        public void RemoveChartId(string chartId)
        {
            bool @out = false;
            _didClearLocalDBCache.TryRemove(chartId, out @out);
        }

        /// <summary>
        /// Unknown charts report false.
        /// </summary>
        public bool DidClearLocalDBCache(string chartId)
        {
            bool flag = false;
            _didClearLocalDBCache.TryGetValue(chartId, out flag);
            return flag;
        }

        /// <summary>
        /// Changes the flag only from true to false; an unknown chart is not added.
        /// </summary>
        public void ResetClearLocalDBCacheState(string chartId)
        {
            _didClearLocalDBCache.TryUpdate(chartId, false, true);
        }

        /// <summary>
        /// For a new RT key all three tables get an entry, with RT state false. For a known RT key
        /// the old DB entry is dropped and the mapping moved to the new DB key, while the RT state
        /// keeps its value. Example: AddRequest(r, d1, m1) then AddRequest(r, d2, m2) leaves r
        /// mapped to d2, with only d2's data stored.
        /// </summary>
        public void AddRequest(string rtKey, string dbKey, TSSRequestMessage tssReq)
        {
            string oldKey = "";
            if (!_mapRTDBReq.TryGetValue(rtKey, out oldKey))
            {
                _mapRTDBReq.TryAdd(rtKey, dbKey);
                _rtRequestState.TryAdd(rtKey, false);
                _dbRequesState.TryAdd(dbKey, new DBRequestData { TSSRequestMsg = tssReq });
            }
            else
            {
                DBRequestData data = null;
                _dbRequesState.TryRemove(oldKey, out data);
                _mapRTDBReq.TryUpdate(rtKey, dbKey, oldKey);
                _dbRequesState.TryAdd(dbKey, new DBRequestData { TSSRequestMsg = tssReq });
            }
        }

        /// <summary>
        /// Moves the DB mapping and RT state to the new key. If the old key is absent, the new key
        /// is added mapped to null with state false. If the new key already exists, TryAdd leaves
        /// its current values in place.
        /// </summary>
        public void ChangeRTKey(string oldRtKey, string newRtKey)
        {
            try
            {
                string dbKey = null;
                _mapRTDBReq.TryRemove(oldRtKey, out dbKey);
                _mapRTDBReq.TryAdd(newRtKey, dbKey);

                bool state = false;
                _rtRequestState.TryRemove(oldRtKey, out state);
                _rtRequestState.TryAdd(newRtKey, state);
            }
            catch(Exception ex)
            {
                AGChartUtils.LogConsole(nameof(AMStudyCacheState), $"Failed to update the RTKey from '{oldRtKey}' to '{newRtKey}', error:", ex.Message);
            }
            
        }

        /// <summary>
        /// Null when the RT key is unknown or its DB entry is missing.
        /// </summary>
        public DBRequestData GetDBRequestByRTKey(string rtKey)
        {
            var dbKey = GetDBKeyFromRTKey(rtKey);
            if (dbKey != null)
            {
                DBRequestData data = null;
                _dbRequesState.TryGetValue(dbKey, out data);
                return data;
            }

            return null;
        }

        /// <summary>
        /// When dbKey is omitted it is looked up before the mapping is removed, since the lookup
        /// would fail afterwards. Returns the removed request data, or null if there was none.
        /// </summary>
        public DBRequestData RemoveRequest(string rtKey, string dbKey = null)
        {
            DBRequestData res = null;
            
            if(dbKey == null)
            {
                dbKey = GetDBKeyFromRTKey(rtKey);
            }

            string temp;
            _mapRTDBReq.TryRemove(rtKey, out temp);

            bool state;
            _rtRequestState.TryRemove(rtKey, out state);

            if (dbKey != null)
            {
                _dbRequesState.TryRemove(dbKey, out res);
            }



            return res;
        }
        
        /// <summary>
        /// Edits the stored DBRequestData object in place; unknown DB keys are ignored.
        /// </summary>
        public void SetDBState(string dbKey, bool state)
        {
            DBRequestData dbRequest;
       
            if (_dbRequesState.TryGetValue(dbKey, out dbRequest))
            {
                dbRequest.Success = state;
            }
        }

        /// <summary>
        /// Updates only RT keys already registered through AddRequest or ChangeRTKey.
        /// </summary>
        public void SetRTState(string rtKey, bool state)
        {
            if(_rtRequestState.ContainsKey(rtKey))
            {
                _rtRequestState[rtKey] = state;
            }
        }

        /// <summary>
        /// False for unknown keys as well as for requests not marked successful.
        /// </summary>
        public bool GetDBState(string dbKey)
        {
            DBRequestData data;
            return _dbRequesState.TryGetValue(dbKey, out data) && data.Success;
        }

        public bool GetRTState(string rtKey)
        {
            bool state;
            
            if(!_rtRequestState.TryGetValue(rtKey, out state))
            {
                return false;
            }
            
            return state;
        }           

        public string GetDBKeyFromRTKey(string rtKey)
        {
            string dbKey;

            if (_mapRTDBReq.TryGetValue(rtKey, out dbKey))
            {
                return dbKey;
            }

            return null;
        }

        /// <summary>
        /// Linear scan over all mappings. If several RT keys share the DB key, which one comes
        /// first follows ConcurrentDictionary enumeration order, which is not defined. Null when
        /// none matches.
        /// </summary>
        public string GetRTKeyFromDBKey(string dbKey)
        {
            return _mapRTDBReq
                    .Where(item => item.Value == dbKey)
                    .Select(item => item.Key)
                    .FirstOrDefault();            
        }

        public TSSRequestMessage GetRequestMsgFromRTKey(string rtKey)
        {
            var dbKey = GetDBKeyFromRTKey(rtKey);
            DBRequestData data;
            if (dbKey != null && _dbRequesState.TryGetValue(dbKey, out data))
            {
                return data.TSSRequestMsg;
            }
            return null;
        }

        public bool IsDataComplete(string rtKey)
        {
            string dbKey;
            if(_mapRTDBReq.TryGetValue(rtKey, out dbKey))
            {
                return IsDataComplete(rtKey, dbKey);
            }

            return false;
        }

        /// <summary>
        /// Complete means the RT key is still registered and its DB request is marked successful;
        /// only the presence of the RT state is checked, not its bool value.
        /// </summary>
        private bool IsDataComplete(string rtKey, string dbKey)
        {
            return _rtRequestState.ContainsKey(rtKey) && _dbRequesState.ContainsKey(dbKey) && GetDBState(dbKey);
        }

        public void AddExtraSymbolWait(string requestId, StudyExtraSymbolResponseDelegate studyCallback)
        {
            _extraSymbolCBWaitTSW.TryAdd(requestId, studyCallback);
        }

        /// <summary>
        /// Null if nothing is waiting; a second call for the same id also gets null, so each
        /// callback is handed out at most once.
        /// </summary>
        public StudyExtraSymbolResponseDelegate GetAndRemoveExtraSymbolCallback(string requestId)
        {
            StudyExtraSymbolResponseDelegate del;
            _extraSymbolCBWaitTSW.TryRemove(requestId, out del);
            return del;
        }

        /// <summary>
        /// The request tables are always emptied. With clearCache false the chart registry is
        /// emptied too. With true each registered chart is kept and marked cleared, and
        /// DidClearLocalDBCache reports that until ResetClearLocalDBCacheState. Waiting
        /// extra-symbol callbacks are kept in both cases.
        /// </summary>
        public void Clear(bool clearCache = false)
        {
            _mapRTDBReq.Clear();
            _dbRequesState.Clear();
            _rtRequestState.Clear();
            if (!clearCache)
            {
                _didClearLocalDBCache.Clear();
            }
            else
            {
                foreach (var chartId in _didClearLocalDBCache.Keys)
                {
                    _didClearLocalDBCache.TryUpdate(chartId, true, false);
                }
            }

            
        }

        /// <summary>
        /// Calls Clear with clearCache false, so the chart registry is emptied too, then drops the
        /// three request tables.
        /// </summary>
        public void Dispose()
        {
            Clear();
            _mapRTDBReq = null;
            _dbRequesState = null;
            _rtRequestState = null;
        }

        /// <summary>
        /// Joins the parts with underscores, putting bar width before bar type although the
        /// parameters list type first; RTKey("C1", 0, "ABC", 2, 5) gives "C1_0_ABC_5_2".
        /// </summary>
        public string RTKey(string chartID, int layerIndex, string symbol, int barType, int barWidth)
        {
            return chartID + "_" + layerIndex.ToString() + "_" + symbol + "_" + barWidth.ToString() + "_" + barType.ToString();
        }
    }

    /// <summary>
    /// Mutable holder shared by reference through the DB table; Success stays false until
    /// SetDBState changes it.
    /// </summary>
    public class DBRequestData
    {
        public bool Success;
        public TSSRequestMessage TSSRequestMsg;

        public DBRequestData()
        {
            Success = false;
            // AddRequest's object initializer replaces this default with the caller's message,
            // because initializers run after the constructor.
            TSSRequestMsg = new TSSRequestMessage();
        }
    }
}
