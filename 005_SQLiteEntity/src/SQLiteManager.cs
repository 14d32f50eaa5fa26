/*
 * Keeps a local SQLite cache of chart bars and bar dates for each symbol and bar width, spread
 * over numbered .db files in one folder under the application data path. LookupLocalDB and
 * QueryLocalDBStudyCache read cached bars through the per-file batches and connections held by
 * DbMapBatch. When local data is short or stale, they rewrite the GetBarsRequestMessage so the
 * caller fetches only the missing or replaced bars, and a null result tells the caller a remote
 * fetch is needed. Responses arrive in chunks through HandleTSSResponse, which joins them per
 * request id, stores bars with StoreDB and reports through the registered delegate and the watcher
 * added for that request. Writes are queued as DbBatch items, and size trimming runs after each
 * last-edit validation response. Responses are handled only after Initialize succeeds and sets
 * _running, and ClearChartLocalCache tears the state down and builds it again.
 */
using SelreVel.Logging;
using SelreVel.SQLiteEntity.Message;
using Newtonsoft.Json;
using SQLite;
using SQLiteEntity.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SQLiteEntity
{
    public class SQLiteManager : IDisposable
    {
        #region ==== Declaration ====
        /// <summary>
        /// These limits are static, so every manager instance shares them. The file and cache
        /// symbol limits are read only in Initialize, so a new value reaches only managers
        /// initialized after the setter is called.
        /// </summary>
        private static int MAX_SYMBOLS_IN_FILE = 20;
        /// <summary>
        /// Upper count of symbols that DbMapBatch is told to hold in its cache; it is passed on in
        /// Initialize.
        /// </summary>
        private static int MAX_SYMBOLS_IN_CACHE = 1000;      
        /// <summary>
        /// The bar ceiling used when trimming, stored as twice the configured bar count, which
        /// gives 3000 by default. Unlike the two limits above, it is read on every trim call, so a
        /// new value takes effect at once.
        /// </summary>
        private static int MAX_BARS_IN_CACHE = DEFAULT_MAX_BARS_IN_CACHE * 2;
        /// <summary>
        /// Root folder for the cache, under the per-user local application data directory unless
        /// SetApplicationDataPath replaces it before Initialize runs.
        /// </summary>
        private static string APP_DATA_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AspenDesktop");

        // constant
        private const string DATABASE_FOLDER = "AspenDBSQLitePCL";
        /// <summary>
        /// The default bar count before doubling; MAX_BARS_IN_CACHE is derived from it.
        /// </summary>
        private const int DEFAULT_MAX_BARS_IN_CACHE = 1500;
        /// <summary>
        /// Threshold on ActualNumBack in LookupLocalDB: below it the full count is requested again,
        /// and at or above it only the missing older part is requested.
        /// </summary>
        private const int MIN_BARS_ON_PHONE = 600;
        /// <summary>
        /// Each data file is named by its FileId plus this extension, for example 3.db inside
        /// _dbFolder.
        /// </summary>
        internal const string DATABASE_EXTENSION = ".db";
        /// <summary>
        /// Forward bar count for requests. The value 20 also sets the NumFwd limit checked at the
        /// end of LookupLocalDB.
        /// </summary>
        private const int TSE_REQ_BAR_FWD = 20;
        /// <summary>
        /// Alternative forward bar count of 60. AdjustDateTime also uses this value as the widest
        /// minute bar that is aligned within the hour.
        /// </summary>
        private const int TSE_REQ_BAR_FWD_DELAY = 60;

        // private data
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Table and column names for each entity type, keyed by the CLR type name, for example
        /// "BarEntity". Every SQL string in this class is built from these aliases, so none of the
        /// table or column names is hard-coded.
        /// </summary>
        private IDictionary<string, DbAliasName> _dbAlias;
        /// <summary>
        /// Direct references to the four aliases, taken from _dbAlias so queries avoid a dictionary
        /// lookup.
        /// </summary>
        private DbAliasName _aliasDateEntity;
        private DbAliasName _aliasBarEntity;
        private DbAliasName _aliasSymbolMapEntity;
        private DbAliasName _aliasFileEntity;
        /// <summary>
        /// Partial response text per request id, appended to until the chunk marked last arrives.
        /// </summary>
        private IDictionary<string, string> _tssResponse;
        /// <summary>
        /// Pending watchers per request id, added by AddWatcher and removed once the final GetBars
        /// response has been reported.
        /// </summary>
        private IDictionary<string, WatcherDbInfo> _watcher;
        /// <summary>
        /// Symbols currently watched, mapped to the local time they were last marked. The
        /// dictionary is handed to DbMapBatch when a new symbol is added.
        /// </summary>
        private ConcurrentDictionary<string, DateTime> _watchingSymbols;
        /// <summary>
        /// Callback used both to send follow-up requests and to report completed ones. It must be
        /// registered before responses arrive or the cache is cleared, because it is invoked
        /// without a null check.
        /// </summary>
        private TSSDataResponseDelegate _responseDelegate;
        /// <summary>
        /// Owns the symbol map and the per-file batch queues and connections that every read and
        /// write here goes through.
        /// </summary>
        private DbMapBatch _dbMapBatch;
        /// <summary>
        /// True only after Initialize has finished without error; Dispose clears it, and
        /// HandleTSSResponse ignores input while it is false.
        /// </summary>
        private bool _running = false;
        private string _dbFolder = "";

        #endregion

        #region ==== Configuration ====

        /// <summary>
        /// Takes effect only for managers initialized afterwards, because _dbFolder is built from
        /// this path in Initialize.
        /// </summary>
        public static void SetApplicationDataPath(string appDataPath)
        {
            APP_DATA_PATH = appDataPath;
        }

        public static void SetMaxSymbolsInFile(int maxSymbolsInFile)
        {
            MAX_SYMBOLS_IN_FILE = maxSymbolsInFile;
        }

        public static void SetMaxSymbolsInCache(int maxSymbolsInCache)
        {
            MAX_SYMBOLS_IN_CACHE = maxSymbolsInCache;
        }

        /// <summary>
        /// Example: passing 1500 gives a trim ceiling of 3000 bars.
        /// </summary>
        public static void SetMaxBarsInCache(int maxBarsInCache)
        {
            // double the bars to keep the the updated and maximum bars
            MAX_BARS_IN_CACHE = maxBarsInCache * 2;
        }

        #endregion

        #region ==== Initialization ====

        /// <summary>
        /// The provider is set and SQLite is put in multi-thread mode before any connection is
        /// opened. This order matters because SQLite accepts configuration only before it
        /// initializes; the return code of the config call is not checked.
        /// </summary>
        public SQLiteManager()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
            SQLitePCL.raw.sqlite3_config(SQLitePCL.raw.SQLITE_CONFIG_MULTITHREAD);

            Initialize();
        }

        /// <summary>
        /// Builds the folder, the batch manager, the dictionaries and the table aliases. Any
        /// exception is printed and leaves _running false, so later responses are ignored.
        /// </summary>
        private void Initialize()
        {
            try
            {
                //Get Path of Database 
                _dbFolder = Path.Combine(APP_DATA_PATH, DATABASE_FOLDER);
                // The folder is created on first use and also after ClearChartLocalCache has
                // emptied it.
                if (!Directory.Exists(_dbFolder))
                {
                    Directory.CreateDirectory(_dbFolder);
                }

                // init db batch script processing
                _dbMapBatch = new DbMapBatch(_dbFolder, MAX_SYMBOLS_IN_FILE, MAX_SYMBOLS_IN_CACHE);

                // init the response dict
                _tssResponse = new ConcurrentDictionary<string, string>();

                // init the watcher dict
                _watcher = new ConcurrentDictionary<string, WatcherDbInfo>();

                // init the watching symbols dictionary
                _watchingSymbols = new ConcurrentDictionary<string, DateTime>();

                // init tables' alias
                using (var conn = new SQLiteConnection("", storeDateTimeAsTicks: true)) { 
                    // A short-lived connection used only to read the ORM table mappings of the
                    // four entity types. Their table and column names are cached as aliases, and
                    // the connection is closed again by the using block.
                    _dbAlias = new Dictionary<string, DbAliasName>();
                    List<TableMapping> tableMappingList = new List<TableMapping>()
                    {
                        conn.GetMapping(typeof(BarEntity)),
                        conn.GetMapping(typeof(DateEntity)),
                        conn.GetMapping(typeof(SymbolEntity)),
                        conn.GetMapping(typeof(FileEntity))
                    };
                    // Adding a second mapping with the same type name would throw; each of the
                    // four types here appears once.
                    foreach (var map in tableMappingList) {
                        DbAliasName alias = new DbAliasName(map);
                        _dbAlias.Add(map.MappedType.Name, alias);
                    }

                    // These keys must match the entity class names above, otherwise the indexer
                    // throws and initialization stops before _running is set.
                    _aliasDateEntity = _dbAlias["DateEntity"];
                    _aliasBarEntity = _dbAlias["BarEntity"];
                    _aliasSymbolMapEntity = _dbAlias["SymbolEntity"];
                    _aliasFileEntity = _dbAlias["FileEntity"];
                }

                // started
                _running = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] fail to initial sqlite, error:{0}", ex.Message);
            }
        }


        /// <summary>
        /// Disposes the batch manager and empties and nulls the dictionaries, leaving the manager
        /// stopped. Initialize can rebuild it, as ClearChartLocalCache does. After this, methods
        /// that use the nulled fields will throw until Initialize runs again.
        /// </summary>
        public void Dispose()
        {
            if (_dbMapBatch != null)
                _dbMapBatch.Dispose();
            
            if (_dbAlias != null)
            {
                _dbAlias.Clear();
                _dbAlias = null;
            }

            if (_tssResponse != null)
            {
                _tssResponse.Clear();
                _tssResponse = null;
            }

            if (_watcher != null)
            {
                _watcher.Clear();
                _watcher = null;
            }

            if (_watchingSymbols != null)
            {
                _watchingSymbols.Clear();
                _watchingSymbols = null;
            }

            // stopped
            _running = false;
        }
        #endregion

        #region ==== Lookup ====

        /// <summary>
        /// Decides whether the local cache can answer a bar request. It returns the cache when it
        /// can. When it cannot, it returns null and rewrites getBarsReq (NumBack, NumFwd, RefDate,
        /// UpdateType and LastEditTime) so the remote request fetches only what is missing or
        /// outdated. The caller must therefore send the modified request when the result is null.
        /// </summary>
        public DbStudyCache LookupLocalDB(GetBarsRequestMessage getBarsReq)
        {
            // The delayed-request flag together with a bar width under thirty minutes selects
            // between the two forward counts, 20 and 60.
            bool useSmallBarFwd = getBarsReq.Delay && DbUtilities.IsLessThanThirtyMinute(getBarsReq.BarType, getBarsReq.BarWidth);

            // Query local DB
            DbStudyCache dbStudyCache = QueryLocalDBStudyCache(getBarsReq, true, false);
            // Kept outside the branch so the final step can stamp LastLookUped on a cache hit.
            SymbolInfoEntity symbolInfoEntity = null;
            if (dbStudyCache != null && dbStudyCache.CloseSeries.Count > 0)
            {
                // Check if need to replace the last bar
                SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntity(getBarsReq.Symbol);
                if (symbolEntity != null)
                {
                    // check is there any outdated bar (LastEdited > LastInserted)
                    ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReq.BarType, getBarsReq.BarWidth,
                        getBarsReq.IncludeOutsideMkt);
                    symbolInfoEntity = _dbMapBatch.GetSymbolInfoEntity(symbolEntity.SymbolId, barWidthTypeByte);
                    if (symbolInfoEntity != null)
                    {
                        // check how many bars we have locally
                        if (dbStudyCache.OpenSeries.Count < getBarsReq.ActualNumBack)
                        {
                            // need to fetch minimum 600 backward bars for phone
                            bool needHandleLookupCache = true;
                            // Example: ActualNumBack 300 is below 600, so NumBack becomes 300 and
                            // the whole range is requested again instead of being pieced together.
                            if (getBarsReq.ActualNumBack < MIN_BARS_ON_PHONE)
                            {
                                getBarsReq.NumBack = getBarsReq.ActualNumBack;
                                getBarsReq.NumFwd = (useSmallBarFwd) ? TSE_REQ_BAR_FWD : TSE_REQ_BAR_FWD_DELAY;
                            }
                            else
                            {
                                // fetch the bars from local and then get only the remain
                                // ignore the query NumBack to get the symbol's last the near datetime bars
                                // only for GetXtraSymbol cached returned not enough data since it always take ignore the symbol
                                if (getBarsReq.RequestId.StartsWith("XtraSymb_") && (getBarsReq.ResponseTSSErrCode == TSSErrCode.NOT_ENOUGH_DATA || getBarsReq.ResponseTSSErrCode == TSSErrCode.EMPTY_CHART))
                                {
                                    needHandleLookupCache = false;
                                }
                                else
                                {
                                    // Example: 1000 bars wanted and 400 held locally give NumBack
                                    // 601, counted back from RefDate, which is set to the oldest
                                    // local bar time in UTC. NumFwd 0 asks for no bars after it.
                                    getBarsReq.NumBack = getBarsReq.ActualNumBack - dbStudyCache.OpenSeries.Count + 1;
                                    getBarsReq.RefDate = dbStudyCache.TimeSeries.First().ToUniversalTime();
                                    getBarsReq.NumFwd = 0;
                                }
                            }

                            // null means we use the local cache
                            // not null means that we request the data at the reference date
                            if (needHandleLookupCache)
                            {
                                // Discarding the cache makes the caller issue the rewritten
                                // request.
                                dbStudyCache = null;
                            }
                        }
                        else
                        {
                            // check need replacing bars or not
                            DbBarType barType = (DbBarType)getBarsReq.BarType;
                            // Enough bars are held locally, so any re-fetch from here on replaces
                            // existing bars rather than adding new ones.
                            getBarsReq.UpdateType = GetBarsUpdateType.REPLACE;
                            // Both times are aligned to bar starts with AdjustDateTime so they
                            // compare directly against the bar times in TimeSeries.
                            DateTime refDt = AdjustDateTime(barType, getBarsReq.BarWidth, getBarsReq.ActualRefDate);
                            DateTime lastInserted = AdjustDateTime(barType, getBarsReq.BarWidth, symbolInfoEntity.LastInserted);
                            getBarsReq.LastEditTime = DateTime.SpecifyKind(symbolEntity.LastEdited, DateTimeKind.Utc);
                            // The time at the last OpenSeries position, which is the newest bar
                            // with price data.
                            DateTime lastDT = dbStudyCache.TimeSeries[dbStudyCache.OpenSeries.Count - 1];

                            // replaceBars counts how many recent bars to fetch again. It stays 0
                            // when the cache can be returned as it is.
                            int replaceBars = 0; // 0, no apply request-n-replace
                            int barsAfterRefDate = dbStudyCache.TimeSeries.Where(item => item >= refDt).Count();
                            // No local bar lies at or after the current reference bar.
                            if (barsAfterRefDate <= 0)
                            {
                                // case: the response is <= refDt (EE response always fixed to each Bar end of time)
                                int lastInsertBarsAfterRefDate = dbStudyCache.TimeSeries.Where(item => item >= lastInserted && item <= refDt).Count();
                                // There are local bars between the last insert and the reference
                                // bar. The stored rows for this symbol and bar width are queued
                                // for removal, and the full ActualNumBack is requested again.
                                if (lastInsertBarsAfterRefDate > 0)
                                {
                                    // need to get rid of the data at the lastInsert and update the lastInsert
                                    DbBatch dbBatch = _dbMapBatch.GetDbBatch(Path.Combine(_dbFolder, symbolEntity.FileId.ToString() + DATABASE_EXTENSION), symbolEntity.FileId);
                                    // The removal is queued for this bar width only and is not
                                    // waited for.
                                    dbBatch.EnqueueItem(symbolEntity.SymbolId, null, null, barWidthTypeByte, BatchState.Remove);

                                    // directly request the remain
                                    replaceBars = getBarsReq.ActualNumBack;
                                }
                            }
                            else
                            {
                                // check if this kind of missing bar caused by last check for updating (X-mins ago, lastInserted will == refDt)
                                bool lastDTChanged = lastInserted < refDt;
                                bool refDtFound = dbStudyCache.TimeSeries.Contains(refDt);
                                if (lastDTChanged)
                                {
                                    // Example: bars at 10:00, 10:05 and 10:10 with lastDT 10:05
                                    // and refDt 10:10 give replaceBars 2, re-fetching 10:05 and
                                    // 10:10.
                                    if (refDtFound)
                                    {
                                        // all the data has been changed after lastDT will replace by new
                                        replaceBars = dbStudyCache.TimeSeries.Where(item => item >= lastDT && item <= refDt).Count();
                                    }
                                    else
                                    {
                                        // the partial unchanged data will not be replaced
                                        if (dbStudyCache.TimeSeries.Contains(lastInserted))
                                        {
                                            // the last updated bar (lastInserted) remained
                                            replaceBars = dbStudyCache.TimeSeries.Where(item => item >= lastDT && item <= refDt).Count();
                                        }
                                        else
                                        {
                                            // only the section from the last updated bar (lastInserted) will be replaced
                                            replaceBars = dbStudyCache.TimeSeries.Where(item => item >= lastInserted && item <= refDt).Count();
                                        }
                                    }
                                }

                                // check if apply request and replace (X-mins ago, lastInserted will != refDt)
                                if (Math.Round((DateTime.UtcNow - symbolInfoEntity.LastInserted).TotalMinutes, 0) > 15)
                                {
                                    if (refDtFound && !getBarsReq.ChartId.StartsWith("MATRIX_") && replaceBars == 0) {
                                        replaceBars = 1;
                                    }
                                }
                                
                            }

                            // The cache is discarded so the caller fetches replaceBars bars back
                            // from the request's reference date. UpdateType is already set to
                            // REPLACE.
                            if (replaceBars > 0)
                            {
                                getBarsReq.NumBack = replaceBars;
                                dbStudyCache = null;
                            }
                        }
                    }
                }

                // Without both map entries the staleness checks cannot run, so the cache is not
                // trusted and a fetch is forced.
                if(symbolEntity == null || symbolInfoEntity == null)
                    dbStudyCache = null;
            }

            // A returned cache counts as a lookup hit. LastLookUped is stamped for it when its map
            // entry is known.
            if (dbStudyCache != null)
            {
                // The stamp is written back through DbMapBatch. QueryLocalDBStudyCache was called
                // without stampLastLookup, so this is the single stamp for this lookup.
                if (symbolInfoEntity != null)
                {
                    symbolInfoEntity.LastLookUped = DateTime.UtcNow;
                    _dbMapBatch.UpdateSymbolInfoEntity(symbolInfoEntity);
                }
            }
            else
            {
                // NumFwd == 0 or NumFwd > TSE_REQ_BAR_FWD
                if (getBarsReq.NumFwd == 0 || getBarsReq.NumFwd > TSE_REQ_BAR_FWD)
                    getBarsReq.NumFwd = (useSmallBarFwd) ? TSE_REQ_BAR_FWD_DELAY : TSE_REQ_BAR_FWD;
            }

            return dbStudyCache;
        }
        /// <summary>
        /// Aligns a time to the start of the bar that contains it, so local bar times and reference
        /// times can be compared. DateTime.MinValue is passed through unchanged, and unknown bar
        /// types return the input. The month, quarter and year cases build new DateTime values of
        /// unspecified kind.
        /// </summary>
        public DateTime AdjustDateTime(DbBarType barType, int barWidth, DateTime refDateTime)
        {
            if (refDateTime == DateTime.MinValue)
                return refDateTime;

            switch (barType)
            {
                case DbBarType.MINUTE:
                    if (barWidth == 1)
                    {
                        // 600000000 ticks is one minute, so this removes seconds and fractions:
                        // 10:37:25 becomes 10:37:00.
                        return refDateTime.AddTicks(-(refDateTime.Ticks % 600000000));
                    }
                    if (barWidth <= TSE_REQ_BAR_FWD_DELAY)
                    {
                        // Example with width 5 at 10:37:25: minuteLeft is 37 % 5 = 2, giving
                        // 10:35:25. Removing the seconds taken from the original time then gives
                        // 10:35:00.
                        int minuteLeft = (refDateTime.Minute % barWidth);
                        DateTime truncDatetime = refDateTime.AddMinutes(-minuteLeft);
                        return truncDatetime.AddTicks(-(refDateTime.Ticks % 600000000));
                    }
                    else
                    {
                        // Bars wider than 60 minutes are counted from 10 hours before midnight of
                        // the reference day, stepping by barWidth until the next step would pass
                        // the reference time.
                        DateTime truncDate = refDateTime.Date;
                        DateTime candidate = truncDate.AddHours(-10);
                        DateTime fakeBase = candidate;
                        // Example with width 120 at 09:30: steps run 14:00 and 16:00 of the
                        // previous day through 08:00, then 10:00 passes 09:30, so 08:00 is
                        // returned.
                        while (fakeBase <= refDateTime)
                        {
                            candidate = fakeBase;
                            fakeBase = candidate.AddMinutes(barWidth);
                        }

                        return candidate;
                    }
                case DbBarType.DAILY:
                    return refDateTime.Date;

                case DbBarType.WEEKLY:
                    // Sunday, which is 0 in DayOfWeek, is moved to 7 so the week starts on Monday.
                    // Example: Sunday steps back 6 days and Wednesday steps back 2 days, both
                    // landing on Monday.
                    int dayOfWeek = (int)refDateTime.DayOfWeek == 0 ? 7 : (int)refDateTime.DayOfWeek;
                    DateTime weekFirstDay = refDateTime.AddDays(-(dayOfWeek - (int)DayOfWeek.Monday));
                    return weekFirstDay.Date;
                case DbBarType.MONTHLY:
                    return new DateTime(refDateTime.Year, refDateTime.Month,1);

                case DbBarType.QUARTERLY:
                    // Example: month 8 gives quarter 3, whose first month is 7, so the result is
                    // the first of July.
                    int quarterNum = ((refDateTime.Month - 1) / 3) + 1;
                    return new DateTime(refDateTime.Year, ((quarterNum - 1) * 3) + 1, 1);

                case DbBarType.YEARLY:
                    return new DateTime(refDateTime.Year, 1, 1);

                default:
                    return refDateTime;
            }
        }
        /// <summary>
        /// Finds the symbol and its bar-width entry in the map and, if both exist, reads the bars
        /// from that symbol's file through Query. On a miss it registers the missing entry and
        /// returns null, because StoreDB writes only when both entries exist, so a lookup has to
        /// precede the first store. countAll asks for a full row count, and stampLastLookup records
        /// the lookup time.
        /// </summary>
        public DbStudyCache QueryLocalDBStudyCache(GetBarsRequestMessage getBarsReq, bool queryFwd, bool countAll, bool stampLastLookup = false)
        {
            DbStudyCache dbStudyCache = null;
            // Bar type, width and the outside-market flag are packed into one key, and that key
            // selects the rows for this time frame within the symbol.
            ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReq.BarType, getBarsReq.BarWidth, getBarsReq.IncludeOutsideMkt);
            SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntity(getBarsReq.Symbol);
            try
            {
                if (symbolEntity != null)
                {
                    // symbol found
                    SymbolInfoEntity symbolInfoEntity = _dbMapBatch.GetSymbolInfoEntity(symbolEntity.SymbolId, barWidthTypeByte);
                    if (symbolInfoEntity != null)
                    {
                        // symbol and barWidthTypeByte found
                        string db_filename = symbolEntity.FileId + DATABASE_EXTENSION;
                        string dbPath = Path.Combine(_dbFolder, db_filename);
                        dbStudyCache = Query(dbPath, getBarsReq, symbolEntity, queryFwd, countAll);

                        if (dbStudyCache != null)
                        {
                            // Map updates happen only when the cache is complete or the last
                            // response reported success or not enough data. Any other error code
                            // leaves BarCount and LastLookUped untouched.
                            if (dbStudyCache.TimeSeries.Count >= getBarsReq.ActualNumBack
                                || getBarsReq.ResponseTSSErrCode == 0
                                || getBarsReq.ResponseTSSErrCode == TSSErrCode.NOT_ENOUGH_DATA)
                            {
                                bool needUpdateSymbolInfoEntity = false;
                                // BarCount is refreshed only when a full count was taken; without
                                // countAll, DbBarCount is 0 and would overwrite the stored count.
                                if (countAll && symbolInfoEntity.BarCount != dbStudyCache.DbBarCount)
                                {
                                    symbolInfoEntity.BarCount = dbStudyCache.DbBarCount;
                                    needUpdateSymbolInfoEntity = true;
                                }

                                if (stampLastLookup)
                                {
                                    symbolInfoEntity.LastLookUped = DateTime.UtcNow;
                                    needUpdateSymbolInfoEntity = true;
                                }

                                if (needUpdateSymbolInfoEntity)
                                {
                                    _dbMapBatch.UpdateSymbolInfoEntity(symbolInfoEntity);
                                }
                            }

                            // Copied even when the map was not updated, so the caller always sees
                            // the stored last update time for this time frame.
                            dbStudyCache.LastTimeUpdate = symbolInfoEntity.LastTimeUpdate;
                        }
                    }
                    else
                    {
                        // add symbol info entity
                        _dbMapBatch.AddSymbolInfoEntity(symbolEntity, barWidthTypeByte);
                    }
                }
                else
                {
                    // add symbol entity
                    _dbMapBatch.AddSymbolEntity(getBarsReq.Symbol, barWidthTypeByte, _watchingSymbols);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                   "[SQLiteManager] QueryLocalDBStudyCache {0}/{1}, error:{2}",
                   getBarsReq.Symbol, barWidthTypeByte, ex.Message);

                // Any failure turns into a cache miss, so the caller falls back to a remote fetch.
                dbStudyCache = null;
            }

            return dbStudyCache;
        }

        /// <summary>
        /// Reads up to actualNumFwd stored bar dates at or after refDateTime for the request's
        /// symbol and bar width. It returns an empty list when the symbol is unknown or nothing
        /// matches. The query has no ORDER BY, so the order is whatever SQLite returns.
        /// </summary>
        private List<DateTime> QueryLocalDBForwardDateTime(int actualNumFwd, DateTime refDateTime, GetBarsRequestMessage getBarsReq)
        {
            List<DateTime> dateSeries = new List<DateTime>();
            SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntity(getBarsReq.Symbol);
            if (symbolEntity != null) {
                // symbol found
                string db_filename = symbolEntity.FileId + DATABASE_EXTENSION;
                string dbPath = Path.Combine(_dbFolder, db_filename);
                ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReq.BarType, getBarsReq.BarWidth, getBarsReq.IncludeOutsideMkt);
                // Stored times are minutes since 1900 in UTC, so the reference time is converted
                // to UTC before being converted to that number.
                double barDateTime = DbUtilities.TotalMinutesFrom1900(refDateTime.ToUniversalTime());

                var dbBatch = _dbMapBatch.GetDbBatch(dbPath, symbolEntity.FileId);
                List<DateEntity> objects = dbBatch.DbConnection.Query<DateEntity>(
                    string.Format("select * from {0} where {1} = ? and {2} = ? and {3} >= ? limit ?;",
                    _aliasDateEntity.Table,
                    _aliasDateEntity.Columns[nameof(DateEntity.SymbolId)],
                    _aliasDateEntity.Columns[nameof(DateEntity.BarWidthType)],
                    _aliasDateEntity.Columns[nameof(DateEntity.BarDateTime)]),
                    symbolEntity.SymbolId,
                    barWidthTypeByte,
                    barDateTime,
                    actualNumFwd);
                if (objects != null && objects.Count > 0)
                {
                    dateSeries = objects.Select(item => DbUtilities.ToDateTime(item.BarDateTime)).ToList();
                }
            }

            return dateSeries;
        }

        #endregion

        #region ==== Utilities ====
        /// <summary>
        /// A later call replaces the earlier callback; only one callback is held.
        /// </summary>
        public void RegisterResponseCallback(TSSDataResponseDelegate responseDelegate)
        {
            _responseDelegate = responseDelegate;
        }
        /// <summary>
        /// If a watcher with the same request id already exists, the first one is kept and the new
        /// one is silently ignored. Errors are printed rather than thrown.
        /// </summary>
        public void AddWatcher(WatcherDbInfo watcher)
        {
            try
            {
                if (!_watcher.ContainsKey(watcher.Request.RequestId))
                    _watcher.Add(watcher.Request.RequestId, watcher);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] RegisterWatching error:{0}", ex.Message);
            }
        }
        public void AddWatchingSymbol(string symbol)
        {   
            // A symbol that is already present gets its time refreshed. The update compares
            // against the current value, so a concurrent change makes it do nothing.
            if(!_watchingSymbols.TryAdd(symbol, DateTime.Now))
                _watchingSymbols.TryUpdate(symbol, DateTime.Now, _watchingSymbols[symbol]);
        }
        public void RemoveWatchingSymbol(string symbol)
        {
            DateTime refDateTime;
            _watchingSymbols.TryRemove(symbol, out refDateTime);
        }
        /// <summary>
        /// Turns a GetBars response into bar and date rows and queues them on the symbol's file
        /// batch, then updates the symbol's map timestamps. It returns the file path, or an empty
        /// string when the symbol or its bar-width entry is not in the map. In that case nothing is
        /// written, and HandleTSSResponse relies on the empty result.
        /// </summary>
        public string StoreDB(GetBarsRequestMessage getBarsReq, GetBarsResponseMessage getBarsResp)
        {
            string symbol = getBarsReq.Symbol;
            ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReq.BarType, getBarsReq.BarWidth, getBarsReq.IncludeOutsideMkt);
            SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntity(symbol);
            SymbolInfoEntity symbolInfoEntity = null;
            if (symbolEntity != null)
            {
                // symbol found
                symbolInfoEntity = _dbMapBatch.GetSymbolInfoEntity(symbolEntity.SymbolId, barWidthTypeByte);
            }

            string dbPath = "";
            if (symbolEntity != null && symbolInfoEntity != null)
            {
                int symbolId = symbolEntity.SymbolId;
                int fileId = symbolEntity.FileId;
                dbPath = Path.Combine(_dbFolder, fileId + DATABASE_EXTENSION);
                List<BarEntity> barEntities = new List<BarEntity>();
                List<DateEntity> dateEntities = new List<DateEntity>();
                if (getBarsResp.Bars != null)
                {
                    for (int i = 0; i < getBarsResp.Bars.Count; i++)
                    {
                        // Each response bar becomes one row keyed by symbol, bar-width key and bar
                        // start in minutes since 1900 UTC. Prices and volumes are copied field for
                        // field.
                        TSSBarResponse bar = getBarsResp.Bars[i];
                        BarEntity barEntity = new BarEntity()
                        {
                            SymbolId = symbolEntity.SymbolId,
                            BarWidthType = barWidthTypeByte,
                            BarDateTime = DbUtilities.TotalMinutesFrom1900(bar.D.ToUniversalTime()),
                            Open = bar.O,
                            High = bar.H,
                            Low = bar.L,
                            Close = bar.C,
                            Volume = bar.V,
                            BuyVolume = bar.B,
                            SellVolume = bar.S,
                            ATOVolume = bar.A,
                            Value = bar.VA,
                            OpenInterest = bar.OI,
                            BuyValue = bar.BVA,
                            SellValue = bar.SVA,
                            ATOValue = bar.AVA
                        };
                        barEntities.Add(barEntity);
                    }
                }

                if (getBarsResp.TimeGap != null)
                {
                    // Time gap strings are parsed into dates and stored as date rows, without
                    // prices. Query later uses these rows for the empty or forward slots of the
                    // series.
                    for (int i = 0; i < getBarsResp.TimeGap.Count; i++)
                    {
                        DateEntity dateEntity = new DateEntity()
                        {
                            SymbolId = symbolEntity.SymbolId,
                            BarWidthType = barWidthTypeByte,
                            BarDateTime = DbUtilities.TotalMinutesFrom1900(DateTime.Parse(getBarsResp.TimeGap[i]).ToUniversalTime())
                        };
                        dateEntities.Add(dateEntity);
                    }
                }

                DbBatch dbBatch = _dbMapBatch.GetDbBatch(dbPath, fileId);
                bool waitForComplete = true;
                // RefDate differs from ActualRefDate only when LookupLocalDB moved the anchor back
                // to fetch older bars. Last-edit handling applies only to requests that are still
                // anchored at the real reference time.
                bool isRequestBackFwd = getBarsReq.RefDate == getBarsReq.ActualRefDate;
                if (symbolEntity.LastEdited != getBarsResp.LastEditTime && isRequestBackFwd)
                {
                    // when lastEditTime changed, need to check all the data since the lastEditTime
                    // if the data's time are less than lastEditTime, need to be clean.
                    // by checking the refDateTime and actualRefDateTime
                    bool oldLastEditTimeIsZero = (symbolEntity.LastEdited == DateTime.MinValue); // first time fetching, we don't replace the existing one
                    symbolEntity.LastEdited = DateTime.SpecifyKind(getBarsResp.LastEditTime, DateTimeKind.Utc);
                    _dbMapBatch.UpdateSymbolEntity(symbolEntity);
                    // The first fetch, with no previous edit time, only records the new time.
                    // Later changes either drop the stored rows or clear the symbol's other time
                    // frames.
                    if (!oldLastEditTimeIsZero)
                    {
                        if (getBarsResp.UpdateType == GetBarsUpdateType.REPLACE)
                            dbBatch.EnqueueItem(symbolId, null, null, null, BatchState.Remove);
                        else
                        {
                            // The wait at the end is skipped on this path; the other time frames
                            // of the symbol are cleared through DbMapBatch instead.
                            waitForComplete = false;
                            // request is covered by response
                            _dbMapBatch.ClearSymbolsOtherTimeFrame(
                                symbolEntity.EncryptSymbol,
                                symbolInfoEntity.SymbolInfoKey,
                                symbolId,
                                fileId);
                        }
                    }
                }

                // increasing LastInserted is main criteria of whether data added (and then the data can be considered as manageable and potential candidates for deletion)
                if (symbolInfoEntity.LastInserted == DateTime.MinValue) {
                    // The first store sets LastInserted, which LookupLocalDB later compares with
                    // the reference bar to decide whether to replace bars.
                    symbolInfoEntity.LastInserted = DateTime.UtcNow;
                }
                else {
                    // if response last bar < defined update times, it indicates that they update some recent missing bar
                    // so that can be ignored to avoid replacing the timeSeries latest LastInsert, which will mislead the timeSeries outdated check and then the replace logic
                    TSSBarResponse lastBar = getBarsResp.Bars?.LastOrDefault();
                    if (lastBar != null)
                    {
                        // LastInserted moves forward only when the response reaches past it or the
                        // request was a replacement. A response that only fills older gaps leaves
                        // it as it is, so the staleness check is not reset.
                        if (lastBar.D > symbolInfoEntity.LastInserted || getBarsReq.UpdateType == GetBarsUpdateType.REPLACE)
                            symbolInfoEntity.LastInserted = DateTime.UtcNow;
                    }
                    else if (getBarsReq.ResponseTSSErrCode == TSSErrCode.NOT_ENOUGH_DATA || getBarsReq.ResponseTSSErrCode == TSSErrCode.EMPTY_CHART)
                        symbolInfoEntity.LastInserted = DateTime.UtcNow;
                }

                // The server's last update time is saved when it changed; QueryLocalDBStudyCache
                // copies it onto returned caches.
                bool lastTimeChanged = getBarsResp.LastTimeUpdate != symbolInfoEntity.LastTimeUpdate;
                if (lastTimeChanged)
                {
                    symbolInfoEntity.LastTimeUpdate = getBarsResp.LastTimeUpdate;
                }
                _dbMapBatch.UpdateSymbolInfoEntity(symbolInfoEntity);
                // The new rows are queued after any removal queued above for the same file, and
                // the response is passed along with them.
                dbBatch.EnqueueItem(symbolId, barEntities, dateEntities, getBarsResp, BatchState.Add);

                // Spins until the file's batch reports completion, so an immediate read of this
                // symbol sees the new rows.
                if (waitForComplete)
                    while (!dbBatch.IsComplete()) ; // wait for batch done to avoid the error of reading null
            }

            return dbPath;
        }
        /// <summary>
        /// Reads one symbol and bar-width slice from a data file into a DbStudyCache. BackFwd
        /// requests read up to ActualNumBack bars ending at ActualRefDate, and StartEnd requests
        /// read a date range. Missing slots are topped up with stored dates, and forward dates can
        /// be added. It returns null when the file does not exist, nothing is found, or a query
        /// throws.
        /// </summary>
        private DbStudyCache Query(string dbPath, GetBarsRequestMessage getBarsReq, SymbolEntity symbolEntity, bool queryForward, bool countAll)
        {
            DbStudyCache dbStudyCache = null;
            try
            {
                if (File.Exists(dbPath))
                {
                    var dbBatch = _dbMapBatch.GetDbBatch(dbPath, symbolEntity.FileId);
                    SQLiteConnection dbConn = dbBatch.DbConnection;

                    ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReq.BarType, getBarsReq.BarWidth, getBarsReq.IncludeOutsideMkt);
                    List<BarEntity> barList = new List<BarEntity>();
                    List<DateEntity> dateBackList = new List<DateEntity>();
                    List<DateEntity> dateFwdList = new List<DateEntity>();
                    // Without fill-gap, only bars that have a Close are read, newest first, up to
                    // ActualNumBack, and then reversed into ascending order.
                    if (getBarsReq.RequestType == RequestTypeEnum.BackFwd)
                    {
                        double refBarDateTime = DbUtilities.TotalMinutesFrom1900(getBarsReq.ActualRefDate.ToUniversalTime());
                        if (!getBarsReq.DataFillGap)
                        {
                            barList = dbConn.Query<BarEntity>(
                                string.Format("select * from {0} where {1} = ? and {2} = ? and {3} <= ? and {4} order by {3} desc limit ?;",
                                _aliasBarEntity.Table,
                                _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)],
                                _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)],
                                _aliasBarEntity.Columns[nameof(BarEntity.BarDateTime)],
                                _aliasBarEntity.Columns[nameof(BarEntity.Close)] + " is NOT null"),
                                symbolEntity.SymbolId, barWidthTypeByte, refBarDateTime, getBarsReq.ActualNumBack
                            );

                            barList.Reverse();
                        }
                        else
                        {
                            // query back section datetime
                            List<DateEntity> dateList = dbConn.Query<DateEntity>(
                                string.Format("select * from {0} where {1} = ? and {2} = ? and {3} <= ? order by {3} desc limit ?;",
                                _aliasDateEntity.Table,
                                _aliasDateEntity.Columns[nameof(DateEntity.SymbolId)],
                                _aliasDateEntity.Columns[nameof(DateEntity.BarWidthType)],
                                _aliasDateEntity.Columns[nameof(DateEntity.BarDateTime)]),
                                symbolEntity.SymbolId, barWidthTypeByte, refBarDateTime, getBarsReq.ActualNumBack
                            );

                            // Bars are read only when the full number of dates exists. With fewer
                            // dates, barList stays empty and the result is null.
                            if (dateList.Count == getBarsReq.ActualNumBack)
                            {
                                // get these section bars
                                barList = dbConn.Query<BarEntity>(
                                    string.Format("select * from {0} where {1} = ? and {2} = ? and {3} >= ? and {3} <= ? and {4} order by {3} desc;",
                                    _aliasBarEntity.Table,
                                    _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)],
                                    _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)],
                                    _aliasBarEntity.Columns[nameof(BarEntity.BarDateTime)],
                                    _aliasBarEntity.Columns[nameof(BarEntity.Close)] + " is NOT null"),
                                    symbolEntity.SymbolId, barWidthTypeByte, dateList.Last().BarDateTime, dateList.First().BarDateTime
                                );

                                // check if there is any empty bar in the section
                                if (barList.Count < getBarsReq.ActualNumBack)
                                {
                                    // Dates in the range without a bar are padded with bars that
                                    // have no prices. Example: 5 dates but only 4 bars add one
                                    // empty bar at the missing date.
                                    List<double> emptyDates = new List<double>();
                                    for (int i = 0; i < dateList.Count; i++)
                                    {
                                        DateEntity dateEntity = dateList[i];
                                        if (!barList.Select(item => item.BarDateTime).Contains(dateEntity.BarDateTime))
                                        {
                                            emptyDates.Add(dateEntity.BarDateTime);
                                        }
                                    }

                                    foreach (var emptyDate in emptyDates)
                                    {
                                        BarEntity barEntity = new BarEntity()
                                        {
                                            BarDateTime = emptyDate,
                                            SymbolId = symbolEntity.SymbolId,
                                            BarWidthType = barWidthTypeByte
                                        };
                                        barList.Add(barEntity);
                                    }
                                }

                                // The padded bars are appended at the end, so the list is sorted
                                // again to put every bar in time order.
                                barList = barList.OrderBy(item => item.BarDateTime).ToList();

                                if (!countAll && getBarsReq.ActualNumBack > 1)
                                {
                                    // When the second-to-last bar of the requested count has no
                                    // Close, the whole result is dropped. countAll callers, and
                                    // requests for a single bar, skip this check.
                                    if(barList[getBarsReq.ActualNumBack - 2].Close == null)
                                    {
                                        barList.Clear();
                                    }
                                }
                            }
                        }
                    }
                    else if (getBarsReq.RequestType == RequestTypeEnum.StartEnd)
                    {
                        // A StartEnd request reads every bar in the range without the Close
                        // filter. No ORDER BY is given.
                        double startBarDateTime = DbUtilities.TotalMinutesFrom1900(getBarsReq.StartDate.ToUniversalTime());
                        double endBarDateTime = DbUtilities.TotalMinutesFrom1900(getBarsReq.EndDate.ToUniversalTime());
                        barList = dbConn.Query<BarEntity>(
                            string.Format("select * from {0} where {1} = ? and {2} = ? and {3} >= ? and {3} <= ?;",
                            _aliasBarEntity.Table,
                            _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)],
                            _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)],
                            _aliasBarEntity.Columns[nameof(BarEntity.BarDateTime)]),
                            symbolEntity.SymbolId, barWidthTypeByte, startBarDateTime, endBarDateTime
                        );
                    }

                    // ActualNumBack is not available in data fill gap, otherwise it will make the study cache missing check failed
                    if (!getBarsReq.DataFillGap && barList.Count < getBarsReq.ActualNumBack)
                    {
                        // when tick count (without the data in fill gap) is not enough so we query the local time series from local DB
                        // and the ref date is always utcnow 
                        double refDatetime = (barList.Count > 0) ? barList.First().BarDateTime : DbUtilities.TotalMinutesFrom1900(DateTime.UtcNow);
                        // Example: 100 wanted and 70 bars found queries 30 stored dates strictly
                        // older than the oldest bar, or older than now if no bar was found. They
                        // are read newest first and reversed to ascending.
                        int countDiff = getBarsReq.ActualNumBack - barList.Count;
                        dateBackList = dbConn.Query<DateEntity>(
                            string.Format("select * from {0} where {1} = ? and {2} = ? and {3} < ? order by {3} desc limit ?;",
                            _aliasDateEntity.Table,
                            _aliasDateEntity.Columns[nameof(DateEntity.SymbolId)],
                            _aliasDateEntity.Columns[nameof(DateEntity.BarWidthType)],
                            _aliasDateEntity.Columns[nameof(DateEntity.BarDateTime)]),
                            symbolEntity.SymbolId, barWidthTypeByte, refDatetime, countDiff
                        );

                        dateBackList.Reverse();
                    }

                    if (barList.Count > 0 || dateBackList.Count > 0)
                    {
                        // has content found
                        if (queryForward && getBarsReq.ActualNumFwd > 0)
                        {
                            // Forward dates start strictly after the newest bar. Without bars they
                            // start after RefDate aligned to a bar start, and they are limited to
                            // ActualNumFwd entries.
                            double refBarDateTime = 0;
                            if (barList != null && barList.Count > 0)
                            {
                                refBarDateTime = barList.Last().BarDateTime;
                            }
                            else
                            {
                                refBarDateTime = DbUtilities.TotalMinutesFrom1900(
                                    AdjustDateTime((DbBarType)getBarsReq.BarType, getBarsReq.BarWidth,
                                    getBarsReq.RefDate
                                    ));
                            }
                            dateFwdList = dbConn.Query<DateEntity>(
                                string.Format("select * from {0} where {1} = ? and {2} = ? and {3} > ? limit ?;",
                                _aliasDateEntity.Table,
                                _aliasDateEntity.Columns[nameof(DateEntity.SymbolId)],
                                _aliasDateEntity.Columns[nameof(DateEntity.BarWidthType)],
                                _aliasDateEntity.Columns[nameof(DateEntity.BarDateTime)]),
                                symbolEntity.SymbolId, barWidthTypeByte, refBarDateTime, getBarsReq.ActualNumFwd
                            );
                        }

                        int localDbBarCount = 0;
                        // The full row count for this symbol and width is taken only when countAll
                        // is set and some bars were found; otherwise DbBarCount stays 0.
                        if (barList.Count > 0 && countAll)
                        {
                            localDbBarCount = dbConn.ExecuteScalar<int>(
                                string.Format("select count(*) from {0} where {1} = ? and {2} = ?;",
                                _aliasBarEntity.Table,
                                _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)],
                                _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)]),
                                symbolEntity.SymbolId, barWidthTypeByte
                            );
                        }

                        dbStudyCache = new DbStudyCache(barList, dateBackList, dateFwdList, getBarsReq.ActualNumBack, 
                            localDbBarCount, getBarsReq.Delay, getBarsReq.Snapshot);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] Query {0} ({1}_{2}) error:{3}",
                    getBarsReq.Symbol, getBarsReq.BarType, getBarsReq.BarWidth, ex.Message);
            }

            return dbStudyCache;
        }

        /// <summary>
        /// Deletes every file directly inside the cache folder, but not subfolders. It stops at the
        /// first failure, logs it and returns false.
        /// </summary>
        private bool DeleteCacheFile()
        {
            bool isSuccess = true;
            try
            {
                // Delete all the cached files in the folder
                foreach (string file in Directory.GetFiles(_dbFolder))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                isSuccess = false;
                string errMsg = "Error to delete chart cache files at:" + _dbFolder + ", error:" + ex.Message;
                log.Error(errMsg);
            }

            return isSuccess;
        }
        #endregion

        #region ==== TSS Handle ====

        /// <summary>
        /// Collects response chunks per request id and, on the chunk marked last, processes the
        /// joined text according to the API the request named. Input is ignored while the manager
        /// is stopped. A request string that cannot be deserialized throws to the caller, because
        /// that call sits outside the try. Other errors are logged with the request id and the
        /// chunk.
        /// </summary>
        public void HandleTSSResponse(string rqstData, string respData, bool isLast)
        {
            if (_running == true)
            {
                TSSRequestMessage tssReqMsg = Newtonsoft.Json.JsonConvert.DeserializeObject<TSSRequestMessage>(rqstData);

                try
                {
                    // Chunks are appended in arrival order, so they must arrive in sequence for
                    // the joined JSON to parse.
                    if (_tssResponse.ContainsKey(tssReqMsg.RequestId))
                        _tssResponse[tssReqMsg.RequestId] += respData;
                    else
                        _tssResponse.Add(tssReqMsg.RequestId, respData);

                    if (isLast)
                    {
                        // collect all the response message from multiple process into single string
                        string allRespStr = _tssResponse[tssReqMsg.RequestId];
                        // The entry is removed before processing, so a failure below does not
                        // leave partial text behind for this id.
                        _tssResponse.Remove(tssReqMsg.RequestId);

                        if (tssReqMsg.APIUrl == "TimeSeries/GetBars")
                        {
                            GetBarsRequestMessage getBarsReq = Newtonsoft.Json.JsonConvert.DeserializeObject<GetBarsRequestMessage>(rqstData);
                            GetBarsResponseMessage getBarsResp = Newtonsoft.Json.JsonConvert.DeserializeObject<GetBarsResponseMessage>(allRespStr);
                            // The server error code is copied onto the request before the request
                            // is stored, because StoreDB and later lookups read it there.
                            TSSErrCode tErrCode = (TSSErrCode)(getBarsReq.ResponseTSSErrCode = (TSSErrCode)getBarsResp.ErrCode);
                            bool responseSuccess = tErrCode == TSSErrCode.SUCCESS;
                            switch (tErrCode)
                            {
                                case TSSErrCode.SUCCESS:
                                case TSSErrCode.NOT_ENOUGH_DATA:
                                case TSSErrCode.EMPTY_CHART:
                                    {
                                        // request the chart's seesion last time fetched
                                        LastTimeUpdateMessage tseReq = new LastTimeUpdateMessage(getBarsReq.RequestId);
                                        tseReq.SetTSEExtendBar(getBarsReq, getBarsResp);
                                        WatcherDbInfo watcherReq = new WatcherDbInfo();
                                        watcherReq.Clone(_watcher[tssReqMsg.RequestId]);
                                        watcherReq.Request = tseReq;
                                        _responseDelegate(tseReq, watcherReq);

                                        // A successful store also counts not-enough-data and
                                        // empty-chart responses as a success for the watcher.
                                        if (!string.IsNullOrEmpty(StoreDB(getBarsReq, getBarsResp)))
                                            responseSuccess = true;
                                    }
                                    break;

                                default:
                                    break;
                            }

                            // The original watcher is told the outcome and error code, reported
                            // through the callback, and then dropped, so each request id is
                            // reported once.
                            if (_watcher.ContainsKey(tssReqMsg.RequestId)) {
                                _watcher[tssReqMsg.RequestId].Success = responseSuccess;
                                (_watcher[tssReqMsg.RequestId].Request as GetBarsRequestMessage).ResponseTSSErrCode = getBarsReq.ResponseTSSErrCode;
                                _responseDelegate(tssReqMsg, _watcher[tssReqMsg.RequestId]);

                                // remove the watch since then
                                _watcher.Remove(tssReqMsg.RequestId);
                            }
                        }
                        else if(tssReqMsg.APIUrl == "TimeSeries/ValidateLastEdit")
                        {
                            ValidateLastEditResponseMessage validateLastEditTimeResp = JsonConvert.DeserializeObject<ValidateLastEditResponseMessage>(allRespStr);
                            // Symbols the server marks as edited are deduplicated, encrypted the
                            // way the map stores them, and removed from the cache so they are
                            // fetched again.
                            if(validateLastEditTimeResp.ClearSymbols.Count > 0)
                            {
                                List<string> encryptedSymbol = new List<string>();
                                validateLastEditTimeResp.ClearSymbols = (validateLastEditTimeResp.ClearSymbols).Distinct().ToList();
                                foreach(var symbol in validateLastEditTimeResp.ClearSymbols)
                                {
                                    encryptedSymbol.Add(DbUtilities.EncryptSymbol(symbol));
                                }
                                _dbMapBatch.ClearSymbolsFromCache(encryptedSymbol);
                            }

                            // here, we clear up those oversize bars (bigger than maxBar)
                            ClearDBIfExceedMaxBars();
                        }
                    }
                }
                catch (Exception ex)
                {
                    StringBuilder errMesg = new StringBuilder();
                    errMesg.AppendFormat("[SQLiteManager][HandleTSSResponse][{0}] reqID:{1} error:{2} (response:{3})",
                        DateTime.Now.ToString("HH:mm:ss.fff"), tssReqMsg.RequestId, ex.Message, respData);
                    log.Warn(errMesg.ToString());
                }
            }
        }

        /// <summary>
        /// Builds the request text for checking the stored last-edit times with the server. It
        /// returns an empty string when there is nothing to check or an error occurs, so the caller
        /// can skip sending.
        /// </summary>
        public string PreValidateLastEditTime(bool snapshot)
        {
            string finalData = "";
            try
            {
                var dataToValidateLastEditTime = _dbMapBatch.GetDataToValidateLastEditTime();
                if (dataToValidateLastEditTime.Count > 0)
                {
                    ValidateLastEditRequestMessage validateLastEditTimeReq = new ValidateLastEditRequestMessage()
                    {
                        LastEditOfSymbols = dataToValidateLastEditTime,
                        Snapshot = snapshot
                    };

                    finalData = validateLastEditTimeReq.GetData();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] PreValidateLastEditTime error:{0}", ex.Message);
            }

            return finalData;
        }

        public string GetStatInfo(string tsePackage)
        {
            return _dbMapBatch.GetStatInfo(tsePackage);
        }

        /// <summary>
        /// Trims every symbol and bar-width slice whose recorded BarCount exceeds the ceiling,
        /// keeping the newest MAX_BARS_IN_CACHE bars. BarCount is checked again per entry before
        /// any rows are touched.
        /// </summary>
        public void ClearDBIfExceedMaxBars()
        {
            try
            {
                List< SymbolInfoEntity > list = _dbMapBatch.GetSymbolInfoEntitiesExceedMaxBar(MAX_BARS_IN_CACHE);
                foreach(var symbolInfoEntity in list)
                {
                    if (symbolInfoEntity.BarCount > MAX_BARS_IN_CACHE)
                    {
                        SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntityByEncryptSymbol(symbolInfoEntity.EncryptSymbol);
                        if (symbolEntity != null)
                        {
                            string db_filename = symbolEntity.FileId + DATABASE_EXTENSION;
                            string dbPath = Path.Combine(_dbFolder, db_filename);
                            var dbBatch = _dbMapBatch.GetDbBatch(dbPath, symbolEntity.FileId);
                            // The bar-width key is recovered from the entry key, because this path
                            // starts from the map rather than from a request.
                            ushort barWidthTypeByte = DbUtilities.GetDbBarWidthTypeFromSymbolInfoEntityKey(symbolInfoEntity.SymbolInfoKey);
                            ClearExceedMaxBars(dbBatch, symbolEntity, barWidthTypeByte, symbolInfoEntity, MAX_BARS_IN_CACHE);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] ClearDBIfExceedMaxBars error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Trims a single request's slice when its BarCount exceeds the ceiling, keeping at least
        /// as many bars as the request asked for. Example: ActualNumBack 5000 with a 3000 ceiling
        /// keeps 5000. A message that is not a GetBarsRequestMessage ends in a logged error.
        /// </summary>
        public void ClearDBIfExceedMaxBars(TSSRequestMessage tssRequestMsg)
        {
            try
            {
                GetBarsRequestMessage getBarsReqMsg = tssRequestMsg as GetBarsRequestMessage;
                ushort barWidthTypeByte = DbUtilities.GetBarWidthType(getBarsReqMsg.BarType, getBarsReqMsg.BarWidth, getBarsReqMsg.IncludeOutsideMkt);
                SymbolEntity symbolEntity = _dbMapBatch.GetSymbolEntity(getBarsReqMsg.Symbol);
                if (symbolEntity != null)
                {
                    // symbol found
                    SymbolInfoEntity symbolInfoEntity = _dbMapBatch.GetSymbolInfoEntity(symbolEntity.SymbolId, barWidthTypeByte);
                    if (symbolInfoEntity != null && symbolInfoEntity.BarCount > MAX_BARS_IN_CACHE)
                    {
                        int clearMaxNumBack = getBarsReqMsg.ActualNumBack < MAX_BARS_IN_CACHE ? MAX_BARS_IN_CACHE : getBarsReqMsg.ActualNumBack;
                        string db_filename = symbolEntity.FileId + DATABASE_EXTENSION;
                        string dbPath = Path.Combine(_dbFolder, db_filename);
                        var dbBatch = _dbMapBatch.GetDbBatch(dbPath, symbolEntity.FileId);
                        ClearExceedMaxBars(dbBatch, symbolEntity, barWidthTypeByte, symbolInfoEntity, clearMaxNumBack);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[SQLiteManager] ClearDBIfExceedMaxBars by GetBarRequestMessage error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Reads the times of the newest maxCacheBars bars. If that many exist, it queues deletes
        /// of all bar and date rows older than the oldest of them and sets BarCount to the limit.
        /// Example: 3500 bars with a limit of 3000 keep 3000 and queue the 500 older ones for
        /// deletion. With fewer bars than the limit, nothing changes and true is returned.
        /// </summary>
        public bool ClearExceedMaxBars(DbBatch dbBatch, SymbolEntity symbolEntity, ushort barWidthTypeByte,
            SymbolInfoEntity symbolInfoEntity, int maxCacheBars)
        {
            bool clearSuccess = true;
            try
            {
                List<BarEntity> objects = dbBatch.DbConnection.Query<BarEntity>(
                        string.Format("select {0} from {1} where {2} = ? and {3} = ? order by {0} desc limit ?;",
                        _aliasBarEntity.Columns[nameof(BarEntity.BarDateTime)],
                        _aliasBarEntity.Table,
                        _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)],
                        _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)]),
                        symbolEntity.SymbolId, barWidthTypeByte, maxCacheBars);

                if (objects != null && objects.Count == maxCacheBars)
                {
                    // The values are written into the SQL text with the invariant culture, so the
                    // minutes-since-1900 number keeps a '.' decimal separator whatever the system
                    // locale.
                    DbCommands dbCommands = new DbCommands();
                    dbCommands.Commands.Add(
                        string.Format(CultureInfo.InvariantCulture, "delete from {0} where {1} = {2} and {3} = {4} and {5} < {6};",
                        _aliasBarEntity.Table,
                        _aliasBarEntity.Columns[nameof(BarEntity.SymbolId)], symbolEntity.SymbolId,
                        _aliasBarEntity.Columns[nameof(BarEntity.BarWidthType)], barWidthTypeByte,
                        _aliasBarEntity.Columns[nameof(BarEntity.BarDateTime)], objects.Last().BarDateTime)
                    );

                    dbCommands.Commands.Add(
                        string.Format(CultureInfo.InvariantCulture, "delete from {0} where {1} = {2} and {3} = {4} and {5} < {6};",
                        _aliasDateEntity.Table,
                        _aliasDateEntity.Columns[nameof(DateEntity.SymbolId)], symbolEntity.SymbolId,
                        _aliasDateEntity.Columns[nameof(DateEntity.BarWidthType)], barWidthTypeByte,
                        _aliasDateEntity.Columns[nameof(DateEntity.BarDateTime)], objects.Last().BarDateTime)
                    );

                    // The deletes run later on the file's batch and are not waited for. BarCount
                    // is set right away, ahead of the actual deletion.
                    dbBatch.EnqueueItem(symbolEntity.SymbolId, null, null, dbCommands, BatchState.Execute);
                    symbolInfoEntity.BarCount = maxCacheBars;
                    _dbMapBatch.UpdateSymbolInfoEntity(symbolInfoEntity);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(
                    "[SQLiteManager] Clear local database symbolId:{0}, barWidth:{1}, error:{2}",
                    symbolEntity.SymbolId, barWidthTypeByte, ex.Message);

                clearSuccess = false;
            }

            return clearSuccess;
        }

        /// <summary>
        /// The callback is told that the cache is being cleared, with no watcher, before the
        /// manager is disposed and the folder emptied. Initialize runs again only when the deletion
        /// succeeded and clear_then_exit is false. Otherwise the manager stays stopped and its
        /// dictionaries stay null.
        /// </summary>
        public bool ClearChartLocalCache(bool clear_then_exit = false)
        {
            bool isCleared = true;
            try
            {
                _responseDelegate(new TSSClearChartCacheRequestMessage(), null);
                Dispose();
                if (DeleteCacheFile() && clear_then_exit==false)
                {
                    // Initialize the batch process
                    Initialize();
                }
            }
            catch (Exception ex)
            {
                isCleared = false;
                string errMsg = "Error to clear chart cache: " + ex.Message;
                log.Error(errMsg);
            }

            return isCleared;
        }
        #endregion
    }
}
