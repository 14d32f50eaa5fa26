/*
 * Keeps an in-memory map of encrypted symbols, their per-bar-width info records and the numbered
 * cache files that hold them, and persists that map to a SQLite file in the database folder.
 * Callers change the concurrent dictionaries, mostly under one shared lock, and then queue a
 * context through EnqueueDb. A single background thread drains the queue and writes each context
 * to the map database in its own transaction. At startup the map is loaded back, or rebuilt from
 * scratch when the stored size limits differ from the constructor's, and stat info is collected
 * for records created since the last run. Eviction and cleanup also pass remove or delete requests
 * to per-file DbBatch objects, and Dispose stops the thread before it closes the connection.
 */
using SelreVel.Logging;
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
using System.Threading;

namespace SQLiteEntity
{
    /// <summary>
    /// Owns one map connection and one writer thread. Public methods may run on other threads, and
    /// those threads only touch the dictionaries and the queue.
    /// </summary>
    public class DbMapBatch
    {
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Folder that holds the map file and the per-file "&lt;id&gt;.db" caches. Reinitialize
        /// deletes every file in it.
        /// </summary>
        private string _dbFolder;
        private string _dataSrc;
		/// <summary>
		/// Opened with NoMutex, so SQLite does not serialize access to it. Once the writer thread
		/// has started, only that thread and Dispose use it.
		/// </summary>
		private SQLiteConnection _dbMapConnection;
		/// <summary>
		/// Pending writes for the map database. EnqueueDb fills it from any thread, only
		/// ProcessDbBatchThread drains it, and that thread sets it to null when it exits.
		/// </summary>
		private ConcurrentQueue<DbMapBatchContext> _mapQueue;

		/// <summary>
		/// Symbol rows keyed by encrypted symbol. AddSymbolEntity compares the Count of this
		/// dictionary against MAX_SYMBOLS_IN_CACHE.
		/// </summary>
		private ConcurrentDictionary<string, SymbolEntity> _symbolEntities;
		/// <summary>
		/// Info rows keyed by the value DbUtilities.GetSymbolInfoEntityKey builds from a symbol id
		/// and a bar width type, so one symbol can have one entry per bar width.
		/// </summary>
		private ConcurrentDictionary<int, SymbolInfoEntity> _symbolInfoEntites;
		/// <summary>
		/// Per-file batch writers keyed by file id. They are created at load time or lazily by
		/// GetDbBatch, and Dispose disposes them.
		/// </summary>
		private ConcurrentDictionary<int, DbBatch> _fileBatch;
	    /// <summary>
	    /// Number of symbols each file id holds. AddSymbolEntity fills a file up to
	    /// MAX_SYMBOLS_IN_FILE, and ClearSymbolsFromCache decrements the count and drops entries
	    /// that reach zero.
	    /// </summary>
	    private ConcurrentDictionary<byte, FileEntity> _fileSymbolCounter;
        /// <summary>
        /// Config rows as loaded from the file or as written by InitialConfiguration.
        /// StampLastLogin looks up the last-login row here.
        /// </summary>
        private List<ConfigEntity> _configEntities;

        /// <summary>
        /// Symbols and bar width types gathered during Initialize and served by GetStatInfo.
        /// </summary>
        private StatInfoMessage _statInfoMsg;

		/// <summary>
		/// False while a map write is in progress and after a failed one, true after a commit. A
		/// new instance starts at false, so IsComplete reports false until the first write
		/// succeeds.
		/// </summary>
		private bool _done;
        private Thread _batchThread;
        /// <summary>
        /// Auto-reset event: a Set that arrives while the thread is draining makes the next WaitOne
        /// return at once, so an item queued just after a drain does not wait for a later signal.
        /// </summary>
        private AutoResetEvent _batchEvent;
		/// <summary>
		/// Dispose clears this flag to end the writer loop after one last drain.
		/// </summary>
		private bool _runningBatch;

        internal const string DATABASE_MAPPER = ".items.db";
        private const string CFG_MAX_SYMBOLS_IN_FILE = "MAX_SYMBOLS_IN_FILE";
        private const string CFG_MAX_SYMBOLS_IN_CACHE = "MAX_SYMBOLS_IN_CACHE";     	
        private const string CFG_LAST_LOGIN = "LAST_LOGIN";

		public string DataSrc
		{
			get { return _dataSrc; }
		}
                      
        public bool IsComplete()
        {
            return _mapQueue.Count == 0 && _done;
        }

        #region LOCK_ENTITY
        /// <summary>
        /// Guards changes that span several dictionaries, such as an eviction that touches symbol,
        /// info and file entries together.
        /// </summary>
        private object _lock_entity = new Object();

        /// <summary>
        /// Defaults that the constructor always overwrites. ValidateConfig compares the stored
        /// values against these fields.
        /// </summary>
        private int MAX_SYMBOLS_IN_FILE = 20;
        private int MAX_SYMBOLS_IN_CACHE = 1000;
        /// <summary>
        /// Date of the previous run, read from config, or MinValue when no row is stored.
        /// Initialize reports info records created from this date up to yesterday.
        /// </summary>
        private DateTime LAST_LOGIN = DateTime.MinValue;

        public DbMapBatch(string dbFolder, int maxSymbolsInFile, int maxSymbolsInCache)
        {
            _dbFolder = dbFolder;
            _dataSrc = System.IO.Path.Combine(dbFolder, DATABASE_MAPPER);
            _symbolEntities = new ConcurrentDictionary<string, SymbolEntity>();
            _symbolInfoEntites = new ConcurrentDictionary<int, SymbolInfoEntity>();
            _fileBatch = new ConcurrentDictionary<int, DbBatch>();
            _configEntities = new List<ConfigEntity>();
            _fileSymbolCounter = new ConcurrentDictionary<byte, FileEntity>();

            MAX_SYMBOLS_IN_FILE = maxSymbolsInFile;
            MAX_SYMBOLS_IN_CACHE = maxSymbolsInCache;

            // Initialize runs before the queue and the event exist because it works on the
            // connection directly and never calls EnqueueDb.
            Initialize();

            _mapQueue = new ConcurrentQueue<DbMapBatchContext>();
            _runningBatch = true;
            _batchEvent = new AutoResetEvent(false);
            _batchThread = new Thread(ProcessDbBatchThread);
            _batchThread.Name = "DbMapBatch";
            _batchThread.Start();

            // Runs after the thread starts because it queues removals through EnqueueDb, which
            // needs both the queue and the event.
            ClearOutOfDateCache();
        }

        /// <summary>
        /// Selects, under the lock, every info record whose BarCount is strictly above maxBars. The
        /// result is empty when none qualify.
        /// </summary>
        public List<SymbolInfoEntity> GetSymbolInfoEntitiesExceedMaxBar(int maxBars)
        {
            List<SymbolInfoEntity> symbolInfoEntities = null;
            lock (_lock_entity)
            {
                symbolInfoEntities = _symbolInfoEntites
                                        .Select(item => item.Value)
                                        .Where(value => value.BarCount > maxBars)
                                        .ToList();
            }

            return symbolInfoEntities;
        }

        private void Initialize()
        {
            // True when the map file does not exist yet, which selects the create path. It must be
            // computed before the connection is opened, because opening with Create makes the
            // file.
            bool isTableExists = !File.Exists(_dataSrc);
            // ReadWrite combined with Create opens an existing file or creates a new one. The
            // final true makes sqlite-net store DateTime values as ticks.
            _dbMapConnection = new SQLiteConnection(_dataSrc, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.NoMutex, true);
            _statInfoMsg = new StatInfoMessage();

            try
            {
                if (isTableExists)
                {
                    // A new file gets all four tables and a fresh config, with today's date as the
                    // last login.
                    _dbMapConnection.CreateTables<SymbolEntity, SymbolInfoEntity, FileEntity, ConfigEntity>();
                    InitialConfiguration();
                }
                else
                {
                    // Reset so that a file without a stored last-login row reports every dated
                    // record created before today.
                    LAST_LOGIN = DateTime.MinValue;
                    // Only a file whose stored size limits match the constructor arguments is
                    // loaded. Otherwise everything in the folder is discarded and rebuilt.
                    if (ValidateConfig())
                    {
                        var cmd = new SQLiteCommand(_dbMapConnection);

                        cmd.CommandText = "select count(*) from pragma_table_info('SSS2') where name='SF';";
                        if (cmd.ExecuteScalar<int>() == 0)
                        {
                            cmd.CommandText = "ALTER TABLE SSS2 ADD COLUMN SF DateTime;";
                            cmd.ExecuteNonQuery();
                        }

                        cmd.CommandText = "select count(*) from pragma_table_info('SSS2') where name='SG';";
                        if (cmd.ExecuteScalar<int>() == 0)
                        {
                            cmd.CommandText = "ALTER TABLE SSS2 ADD COLUMN SG DateTime;";
                            cmd.ExecuteNonQuery();
                        }

                        var symbolEntites = _dbMapConnection.Table<SymbolEntity>();
                        var symbolInfoEntites = _dbMapConnection.Table<SymbolInfoEntity>();
                        var fileEntities = _dbMapConnection.Table<FileEntity>();
                        foreach (var itemData in symbolEntites)
                        {
                            _symbolEntities.TryAdd(itemData.EncryptSymbol, itemData);
                        }

                        // set stat info only bar at yesterday

                        DateTime todayDate = DateTime.UtcNow.Date;
                        DateTime yesterdayDate = todayDate.AddDays(-1); // seting for check next time

                        foreach (var itemData in symbolInfoEntites)
                        {
                            bool needToWrite = false;
                            var decryptSymbol = DbUtilities.DecryptSymbol(itemData.EncryptSymbol);
                            // Records with no creation date are backfilled with yesterday and
                            // written straight to the file. The flag then forces them into the
                            // stat info whatever LAST_LOGIN is.
                            if (itemData.Created == DateTime.MinValue)
                            {
                                needToWrite = true;
                                itemData.Created = yesterdayDate;
                                _dbMapConnection.InsertOrReplace(itemData);
                            }
                            _symbolInfoEntites.TryAdd(itemData.SymbolInfoKey, itemData);

                            // Example: with LAST_LOGIN on the 10th and today the 12th, records
                            // created on the 10th or 11th are reported and a record created today
                            // is not.
                            if (needToWrite || (itemData.Created >= LAST_LOGIN && itemData.Created < todayDate))
                            {
                                // Each matching record adds its bar width type under the decrypted
                                // symbol, so all widths of one symbol share a single list.
                                ushort dbBarWidthType = DbUtilities.GetDbBarWidthTypeFromSymbolInfoEntityKey(itemData.SymbolInfoKey);
                                if (_statInfoMsg.StatInfoList.ContainsKey(decryptSymbol))
                                {
                                    _statInfoMsg.StatInfoList[decryptSymbol].Add(dbBarWidthType);
                                }
                                else
                                {
                                    _statInfoMsg.StatInfoList.Add(decryptSymbol, new List<ushort>() { dbBarWidthType });
                                }
                            }
                        }

                        // Every stored file id gets its counter entry and a DbBatch over "<id>.db"
                        // in the folder.
                        foreach (var itemData in fileEntities)
                        {
                            _fileSymbolCounter.TryAdd(itemData.FileId, itemData);
                            var cacheDbPath = System.IO.Path.Combine(_dbFolder, itemData.FileId.ToString() + ".db");
                            _fileBatch.TryAdd(itemData.FileId, new DbBatch(cacheDbPath, itemData.FileId));
                        }

                        // Records today as the last login, so the next start reports only records
                        // created from today on.
                        StampLastLogin(todayDate);
                    }
                    else
                    {
                        Reinitialize();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only printed. The instance keeps whatever was loaded before the
                // exception, and the constructor still starts the writer thread.
                Console.WriteLine("[DbMapBatch] Initialize failed, error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Writes the date as ddMMyyyy into the last-login row, reusing the cached config object
        /// when there is one. Nothing is written if a transaction is already open on the
        /// connection.
        /// </summary>
        private void StampLastLogin(DateTime dateTimeNow)
        {
            var config = _configEntities
                            .Where(item => item.ConfigName == CFG_LAST_LOGIN)
                            .FirstOrDefault();
            if (config != null)
            {
                config.Value = dateTimeNow.ToString("ddMMyyyy");
            }
            else
            {
                config = new ConfigEntity()
                {
                    ConfigName = CFG_LAST_LOGIN,
                    Value = dateTimeNow.ToString("ddMMyyyy"),
                };
            }
            if (!_dbMapConnection.IsInTransaction)
            {
                _dbMapConnection.BeginTransaction();
                _dbMapConnection.InsertOrReplace(config);
                _dbMapConnection.SaveTransactionPoint();
                _dbMapConnection.Commit();
            }
        }

        private void ClearOutOfDateCache()
        {
			try 
			{
				// Removes every symbol that has at least one info record not looked up in the last
				// three months. Records never looked up carry DateTime.MinValue and so fall into
				// this set. Distinct stops a symbol with several stale records from being removed
				// twice.
				DateTime oldestLookup = DateTime.UtcNow.AddMonths(-3);
				List<string> removeEncryptSymbols = _symbolInfoEntites
														.Where(item => item.Value.LastLookUped < oldestLookup)
														.Select(item => item.Value.EncryptSymbol).Distinct().ToList();
				ClearSymbolsFromCache(removeEncryptSymbols);
			} 
			catch (Exception ex) 
			{
				Console.WriteLine("[DbMapBatch] ClearOutOfDateCache error:{0}", ex.Message);
			}
        }

        /// <summary>
        /// Closes the connection before deleting every file in the folder, which covers the map
        /// file and all per-file caches, then recreates the tables and the config. _fileBatch and
        /// the counters stay empty because nothing is loaded afterwards.
        /// </summary>
        private void Reinitialize()
        {
            try
            {
                _dbMapConnection.Close();
                DirectoryInfo dirInfo = new DirectoryInfo(_dbFolder);
                foreach (var fileItem in dirInfo.GetFiles())
                {
                    fileItem.Delete();
                }

                _dbMapConnection = new SQLiteConnection(_dataSrc, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.NoMutex, true);
                _dbMapConnection.CreateTables<SymbolEntity, SymbolInfoEntity, FileEntity, ConfigEntity>();
                InitialConfiguration();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DbMapBatch] Reinitialize error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Loads config rows into _configEntities and stops at the first stored limit that differs.
        /// A parse error counts as a mismatch. Example: a stored file limit of 20 with a
        /// constructor value of 25 returns false, and Initialize then calls Reinitialize.
        /// </summary>
        private bool ValidateConfig()
        {
            bool isValid = true;

            try
            {
                foreach (var itemData in _dbMapConnection.Table<ConfigEntity>())
                {
                    _configEntities.Add(itemData);
                    switch (itemData.ConfigName)
                    {
                        case CFG_MAX_SYMBOLS_IN_FILE:
                            isValid = (MAX_SYMBOLS_IN_FILE == Int32.Parse(itemData.Value));
                            break;
                        case CFG_MAX_SYMBOLS_IN_CACHE:
                            isValid = (MAX_SYMBOLS_IN_CACHE == Int32.Parse(itemData.Value));
                            break;
                        case CFG_LAST_LOGIN:
                            // Parsed with the same ddMMyyyy pattern that StampLastLogin writes. A
                            // value in any other format throws and invalidates the file.
                            LAST_LOGIN = DateTime.ParseExact(itemData.Value, "ddMMyyyy", CultureInfo.InvariantCulture);
                            break;
                    }
                    if (isValid == false)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                Console.WriteLine("[DbMapBatch] ValidateConfig error:{0}", ex.Message);
            }

            if (isValid == false)
            {
                // Clears the partly filled list so that InitialConfiguration, which appends,
                // starts from empty.
                _configEntities.Clear();
            }

            return isValid;
        }

        /// <summary>
        /// Seeds the three config rows from the current limits and today's date and writes them in
        /// one transaction. Rows are appended, so the list is expected to be empty on entry: a new
        /// file starts with it empty, and ValidateConfig clears it on failure.
        /// </summary>
        private void InitialConfiguration()
        {
            try
            {
                LAST_LOGIN = DateTime.UtcNow.Date;
                _configEntities.Add(new ConfigEntity() { ConfigName = CFG_MAX_SYMBOLS_IN_FILE, Value = MAX_SYMBOLS_IN_FILE.ToString() });
                _configEntities.Add(new ConfigEntity() { ConfigName = CFG_MAX_SYMBOLS_IN_CACHE, Value = MAX_SYMBOLS_IN_CACHE.ToString() });
                _configEntities.Add(new ConfigEntity() { ConfigName = CFG_LAST_LOGIN, Value = LAST_LOGIN.ToString("ddMMyyyy") });

                if (!_dbMapConnection.IsInTransaction)
                {
                    _dbMapConnection.BeginTransaction();
                }
                foreach (var itemData in _configEntities)
                {
                    _dbMapConnection.InsertOrReplace(itemData);
                }
                _dbMapConnection.SaveTransactionPoint();
                _dbMapConnection.Commit();
            }
            catch (Exception ex)
            {
                Console.WriteLine("DbMapBatch] InitialConfiguration error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Sole consumer of _mapQueue. Add and Update contexts go to ProcessDbInsertOrUpdate and
        /// Remove contexts go to ProcessDbRemove; any other state is dequeued and dropped.
        /// </summary>
        private void ProcessDbBatchThread()
        {
            bool running = true;
            while (running)
            {
                // The flag is read before the drain, so items queued before Dispose are still
                // written on the last pass.
                running = _runningBatch;
                DbMapBatchContext dbCtx = null;
                while (_mapQueue.TryDequeue(out dbCtx))
                {
                    if (dbCtx.State == BatchState.Add || dbCtx.State == BatchState.Update)
                    {
                        ProcessDbInsertOrUpdate(dbCtx);
                    }
                    else if (dbCtx.State == BatchState.Remove)
                    {
                        ProcessDbRemove(dbCtx);
                    }
                }

                // The wait is skipped on the pass that saw the stop flag, so the loop ends right
                // after that final drain.
                if (running)
                {
                    _batchEvent.WaitOne();
                }
            }

            _mapQueue = null;
        }

        private void ProcessBatchAdd(DbMapBatchContext dbCtx)
        {
            if (_dbMapConnection != null)
            {
                try
                {
                    _done = false;
                    if (!_dbMapConnection.IsInTransaction)
                    {
                        _dbMapConnection.BeginTransaction();
                    }
                    _dbMapConnection.InsertOrReplace(dbCtx.SymbolMapItem);
                    _dbMapConnection.InsertOrReplace(dbCtx.SymbolInfoItem);
                    _dbMapConnection.InsertOrReplace(dbCtx.FileItem);
                    _dbMapConnection.SaveTransactionPoint();
                    _dbMapConnection.Commit();
                    _done = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[DbMapBatch] ProcessBatchAdd error:{0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Writes whichever of the three items the context carries with InsertOrReplace, all in one
        /// transaction; a null item leaves its row untouched. On an exception, _done stays false
        /// and only the message is printed.
        /// </summary>
        private void ProcessDbInsertOrUpdate(DbMapBatchContext dbCtx)
        {
            if (_dbMapConnection != null)
            {
                try
                {
                    _done = false;
                    if (!_dbMapConnection.IsInTransaction)
                    {
                        _dbMapConnection.BeginTransaction();
                    }
                    if (dbCtx.SymbolMapItem != null)
                    {
                        _dbMapConnection.InsertOrReplace(dbCtx.SymbolMapItem);
                    }
                    if (dbCtx.SymbolInfoItem != null)
                    {
                        _dbMapConnection.InsertOrReplace(dbCtx.SymbolInfoItem);
                    }
                    if (dbCtx.FileItem != null)
                    {
                        _dbMapConnection.InsertOrReplace(dbCtx.FileItem);
                    }
                    _dbMapConnection.SaveTransactionPoint();
                    _dbMapConnection.Commit();
                    _done = true;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[DbMapBatch] ProcessDbInsertOrUpdate error:{0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// A symbol item deletes the symbol row and every info row with the same encrypted symbol.
        /// An info item deletes the row with its key. A file item also takes its DbBatch out of
        /// _fileBatch and asks it to delete. The return value reflects only the last delete's row
        /// count.
        /// </summary>
        private bool ProcessDbRemove(DbMapBatchContext dbCtx)
        {
            int rowAffected = 0;
            try
            {
                if (!_dbMapConnection.IsInTransaction)
                {
                    _dbMapConnection.BeginTransaction();
                }
                if (dbCtx.SymbolMapItem != null)
                {
                    string encryptionSymbol = dbCtx.SymbolMapItem.EncryptSymbol;
                    rowAffected = _dbMapConnection.Table<SymbolEntity>().Delete(symbolEnItem => symbolEnItem.EncryptSymbol == encryptionSymbol);
                    rowAffected = _dbMapConnection.Table<SymbolInfoEntity>().Delete(symbolInfoItem => symbolInfoItem.EncryptSymbol == encryptionSymbol);
                }
                if (dbCtx.SymbolInfoItem != null)
                {
                    rowAffected = _dbMapConnection.Table<SymbolInfoEntity>().Delete(symbolInfoItem => symbolInfoItem.SymbolInfoKey == dbCtx.SymbolInfoItem.SymbolInfoKey);
                }
                if (dbCtx.FileItem != null)
                {
                    DbBatch dbBatch = null;
                    _fileBatch.TryRemove(dbCtx.FileItem.FileId, out dbBatch);
                    if (dbBatch != null)
                    {
                        // The delete request goes through the batch's own queue, with no symbol id
                        // or bar width.
                        dbBatch.EnqueueItem(0, null, null, null, BatchState.Delete);
                    }
                    rowAffected = _dbMapConnection.Table<FileEntity>().Delete(fileItem => fileItem.FileId == dbCtx.FileItem.FileId);
                }
                _dbMapConnection.SaveTransactionPoint();
                _dbMapConnection.Commit();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DbMapBatch] RemoveItem {0} error:{1}", dbCtx.SymbolMapItem != null ? DbUtilities.DecryptSymbol(dbCtx.SymbolMapItem.EncryptSymbol) : "", ex.Message);
            }
            return rowAffected > 0;
        }

        /// <summary>
        /// Encrypts the plain symbol first, because the map is keyed by encrypted symbols.
        /// </summary>
        public SymbolEntity GetSymbolEntity(string symbol)
        {
            string encryptSymbol = DbUtilities.EncryptSymbol(symbol);
            return GetSymbolEntityByEncryptSymbol(encryptSymbol);
        }

        public SymbolEntity GetSymbolEntityByEncryptSymbol(string encryptSymbol)
        {
            SymbolEntity symbolEntity = null;
            lock (_lock_entity)
            {
                _symbolEntities.TryGetValue(encryptSymbol, out symbolEntity);
            }
            return symbolEntity;
        }

        /// <summary>
        /// Builds the same combined key that AddSymbolEntity uses, so a record is found only for a
        /// symbol id and bar width type that were added before.
        /// </summary>
        public SymbolInfoEntity GetSymbolInfoEntity(int symbolId, ushort barWidthTypeByte)
        {
            int symbolInfoEntityKey = DbUtilities.GetSymbolInfoEntityKey(symbolId, barWidthTypeByte);
            SymbolInfoEntity symbolInfoEntity = null;
            lock (_lock_entity)
            {
                _symbolInfoEntites.TryGetValue(symbolInfoEntityKey, out symbolInfoEntity);
            }
            return symbolInfoEntity;
        }

        /// <summary>
        /// Returns the keys of every bar width record cached for the symbol, or an empty list when
        /// there are none.
        /// </summary>
        public List<int> GetAllSymbolInfoEntityKeyByEncryptSymbol(string encryptSymbol)
        {
            return _symbolInfoEntites
                    .Where(item => item.Value.EncryptSymbol == encryptSymbol)
                    .Select(item => item.Value.SymbolInfoKey).ToList();
        }

        /// <summary>
        /// Maps each decrypted symbol to its LastEdited value, marked as UTC without any
        /// conversion.
        /// </summary>
        public Dictionary<string, DateTime> GetDataToValidateLastEditTime()
        {
            Dictionary<string, DateTime> results = new Dictionary<string, DateTime>();

            lock (_lock_entity)
            {
                foreach (var item in _symbolEntities)
                {
                    string decryptSymbol = DbUtilities.DecryptSymbol(item.Key);
                    results.Add(decryptSymbol, DateTime.SpecifyKind(item.Value.LastEdited, DateTimeKind.Utc));
                }
            }

            return results;
        }

        /// <summary>
        /// Stores the package on the message, then returns its data only when Initialize found at
        /// least one record to report; otherwise it returns an empty string.
        /// </summary>
        public string GetStatInfo(string tsePackage)
        {
            _statInfoMsg.SetTSEPackage(tsePackage);
            if (_statInfoMsg != null && _statInfoMsg.StatInfoList.Count > 0)
            {
                return _statInfoMsg.GetData();
            }
            return "";
        }

        /// <summary>
        /// Registers a symbol and one bar width under the lock. The first symbol ever gets id 0 in
        /// file 0. A new symbol that arrives when the cache is full takes over an evicted symbol's
        /// ids. Any other symbol gets the next id in the first file with room. _watchingSymbols is
        /// keyed by plain symbol, and its time values order the fallback eviction.
        /// </summary>
        public void AddSymbolEntity(string symbol, ushort dbBarWidthType, IDictionary<string, DateTime> _watchingSymbols)
        {
            lock (_lock_entity)
            {
                string encryptSymbol = DbUtilities.EncryptSymbol(symbol);

                // 255 and UInt16.MaxValue mean "not chosen yet"; the file search below tests
                // fileId against 255.
                byte fileId = 255;
                int symbolId = UInt16.MaxValue;
                int symbolCounter = 1;

                if (_symbolEntities.Count() == 0)
                {
                    symbolId = 0;
                    fileId = (byte)symbolId;
                    symbolCounter = 1;
                }
                else if (_symbolEntities.Count() >= MAX_SYMBOLS_IN_CACHE && !_symbolEntities.ContainsKey(encryptSymbol))
                {
                    // The eviction candidate is the info record looked up least recently whose
                    // symbol is not being watched.
                    SymbolInfoEntity removeSymbolInfo = _symbolInfoEntites
                                                        .Select(item => item.Value)
                                                        .Where(itemData => !_watchingSymbols.Keys.Contains(DbUtilities.DecryptSymbol(itemData.EncryptSymbol)))
                                                        .OrderBy(item => item.LastLookUped)
                                                        .FirstOrDefault();
                    if (removeSymbolInfo == null)
                    {
						// remove oldest
                        string encryptOldest = _watchingSymbols.OrderBy(item => item.Value).FirstOrDefault().Key;
                        // When every cached symbol is watched, the watched symbol with the
                        // earliest time is removed from the caller's dictionary, and its first
                        // info record is evicted instead.
                        _watchingSymbols.Remove(encryptOldest);

                        // The watched keys are plain symbols, so the key is encrypted before it is
                        // matched against info records.
                        encryptOldest = DbUtilities.EncryptSymbol(encryptOldest);

                        removeSymbolInfo = _symbolInfoEntites
                                            .Select(item => item.Value)
                                            .Where(itemData => itemData.EncryptSymbol == encryptOldest)
                                            .FirstOrDefault();
                    }

                    if (removeSymbolInfo != null)
                    {
                        SymbolEntity removeSymbolEntity = null;
                        _symbolEntities.TryRemove(removeSymbolInfo.EncryptSymbol, out removeSymbolEntity);
                        // The newcomer reuses the evicted symbol's id and file, so the file's
                        // count does not change: one symbol leaves and one arrives.
                        symbolId = removeSymbolEntity.SymbolId;
                        fileId = removeSymbolEntity.FileId;

						FileEntity fileEntity;
						_fileSymbolCounter.TryGetValue(fileId, out fileEntity);
						// Example: a file holding 20 symbols keeps the count 20, and the
						// AddOrUpdate below writes that same value back.
						symbolCounter = fileEntity.SymbolCount;

                        // Queues deletion of the evicted symbol's map row and all its info rows,
                        // and asks its file's batch to remove the data stored under its symbol id.
                        EnqueueDb(removeSymbolEntity, null, null, BatchState.Remove);
						DbBatch dbBatch;
			            _fileBatch.TryGetValue(removeSymbolEntity.FileId, out dbBatch);
			            if (dbBatch != null)
			            {
							dbBatch.EnqueueItem(removeSymbolEntity.SymbolId, null, null, null, BatchState.Remove);
				        }

                        // Every bar width record of the evicted symbol leaves the cache, and each
                        // is also queued as a remove by key after the symbol-wide delete.
                        var symbolInfoEntityRemoves = _symbolInfoEntites
                                                        .Where(item => item.Value.EncryptSymbol == removeSymbolInfo.EncryptSymbol)
                                                        .Select(item => item.Key).ToList();
                        foreach (var itemData in symbolInfoEntityRemoves)
                        {
                            SymbolInfoEntity dummyOutValue;
                            _symbolInfoEntites.TryRemove(itemData, out dummyOutValue);
                            EnqueueDb(null, null, dummyOutValue, BatchState.Remove);
                        }
                    }
                }
                else
                {
                    // The next id is one above the largest id in use, so ids freed by
                    // ClearSymbolsFromCache are not reused on this path. Example: ids {0, 1, 4}
                    // give 5.
                    var uniquedSymbolIds = (from item in _symbolEntities
                                            select item.Value.SymbolId).Distinct().ToList();
                    ushort maxId = uniquedSymbolIds.Max();
                    symbolId = maxId + 1;

                    // Takes the first file, in dictionary enumeration order, whose count is below
                    // MAX_SYMBOLS_IN_FILE. With a limit of 20 and files {0:20, 1:7}, the symbol
                    // goes to file 1 as its eighth symbol.
                    foreach (var item in _fileSymbolCounter)
                    {
                        var numSymbols = item.Value.SymbolCount;
                        if (numSymbols < MAX_SYMBOLS_IN_FILE)
                        {
                            fileId = item.Key;
                            symbolCounter = numSymbols + 1;
                            break;
                        }
                    }
                    // No file has room, so a new file id one above the largest is used. Example:
                    // {0:20, 1:20} gives file 2 with a count of 1.
                    if (fileId == 255)
                    {
                        fileId = (byte)(_fileSymbolCounter.Keys.Max() + 1);
                        symbolCounter = 1;
                    }
                }

                SymbolEntity newSymbolEntity = new SymbolEntity() { EncryptSymbol = encryptSymbol, SymbolId = (ushort)symbolId, FileId = fileId };

                int symbolInfoEntityKey = DbUtilities.GetSymbolInfoEntityKey(symbolId, dbBarWidthType);
                SymbolInfoEntity newSymbolInfo = new SymbolInfoEntity()
                {
                    SymbolInfoKey = symbolInfoEntityKey,
                    EncryptSymbol = encryptSymbol,
                    Created = DateTime.UtcNow.Date,
                    LastLookUped = DateTime.MinValue,
                    LastInserted = DateTime.MinValue,
					LastTimeUpdate = DateTime.MinValue,
                    BarCount = 0
                };

                // TryAdd fails when the symbol is already mapped; the ids computed above then go
                // unused.
                var newSymbol = _symbolEntities.TryAdd(encryptSymbol, newSymbolEntity);

                // A new symbol adds its info record, sets its file's count and queues all three
                // rows as a single Add.
                if (newSymbol)
                {
                    _symbolInfoEntites.TryAdd(symbolInfoEntityKey, newSymbolInfo);
                    FileEntity addFileEntity = new FileEntity() { FileId = fileId, SymbolCount = (byte)symbolCounter };
                    _fileSymbolCounter.AddOrUpdate(fileId, addFileEntity, (key, oldValue) => addFileEntity);

                    EnqueueDb(newSymbolEntity, addFileEntity, newSymbolInfo, BatchState.Add);
                }
                else
                {
                    // An existing symbol keeps its own id. Only the new bar width record is keyed
                    // with that id, cached if the key is free, and queued for InsertOrReplace.
                    SymbolEntity dummySymbolEntity;
                    _symbolEntities.TryGetValue(encryptSymbol, out dummySymbolEntity);
                    symbolId = dummySymbolEntity.SymbolId;
                    newSymbolInfo.SymbolInfoKey = symbolInfoEntityKey = DbUtilities.GetSymbolInfoEntityKey(symbolId, dbBarWidthType);
                    _symbolInfoEntites.TryAdd(symbolInfoEntityKey, newSymbolInfo);

                    EnqueueDb(null, null, newSymbolInfo, BatchState.Add);
                }
            }
        }

        /// <summary>
        /// Adds a record for another bar width of a symbol that is already mapped. The record is
        /// keyed by the symbol's id and the width, with fresh dates and zero bars.
        /// </summary>
        public void AddSymbolInfoEntity(SymbolEntity symbolEntity, ushort dbBarWidthType)
        {
            int symbolInfoEntityKey = DbUtilities.GetSymbolInfoEntityKey(symbolEntity.SymbolId, dbBarWidthType);
            lock (_lock_entity)
            {
                SymbolInfoEntity newSymbolInfo = new SymbolInfoEntity()
                {
                    SymbolInfoKey = symbolInfoEntityKey,
                    EncryptSymbol = symbolEntity.EncryptSymbol,
                    Created = DateTime.UtcNow.Date,
                    LastLookUped = DateTime.MinValue,
                    LastInserted = DateTime.MinValue,
					LastTimeUpdate = DateTime.MinValue,
                    BarCount = 0
                };
                _symbolInfoEntites.TryAdd(symbolInfoEntityKey, newSymbolInfo);
                EnqueueDb(null, null, newSymbolInfo, BatchState.Add);
            }
        }

        /// <summary>
        /// Replaces the cached entry only if it still equals the value the indexer read, and the
        /// indexer throws when the symbol is not cached. The update is queued after the lock is
        /// released.
        /// </summary>
        public void UpdateSymbolEntity(SymbolEntity symbolEntity)
        {
            string encryptSymbol = symbolEntity.EncryptSymbol;
            lock (_lock_entity)
            {
                _symbolEntities.TryUpdate(encryptSymbol, symbolEntity, _symbolEntities[encryptSymbol]);
            }
            EnqueueDb(symbolEntity, null, null, BatchState.Update);
        }

        /// <summary>
        /// Same compare-and-replace as UpdateSymbolEntity, keyed by SymbolInfoKey, but the update
        /// is queued while the lock is still held.
        /// </summary>
        public void UpdateSymbolInfoEntity(SymbolInfoEntity symbolInfoEntity)
        {
            int symbolInfoKey = symbolInfoEntity.SymbolInfoKey;
            lock (_lock_entity)
            {
                _symbolInfoEntites.TryUpdate(symbolInfoKey, symbolInfoEntity, _symbolInfoEntites[symbolInfoKey]);
                EnqueueDb(null, null, symbolInfoEntity, BatchState.Update);
            }
        }

        /// <summary>
        /// Wraps the three items and the state into one context, queues it and wakes the writer
        /// thread. Any item may be null; the writer skips null items.
        /// </summary>
        public void EnqueueDb(SymbolEntity symbolMapItem, FileEntity fileItem, SymbolInfoEntity symbolInfoItem, BatchState state)
        {
            DbMapBatchContext dbCtx = new DbMapBatchContext()
            {
                SymbolMapItem = symbolMapItem,
                FileItem = fileItem,
                SymbolInfoItem = symbolInfoItem,
                State = state
            };
            _mapQueue.Enqueue(dbCtx);
            _batchEvent.Set();
        }

        /// <summary>
        /// Returns the batch for fileId and creates one at dbPath on first use. The lock stops two
        /// callers from each building their own batch for the same id.
        /// </summary>
        internal DbBatch GetDbBatch(string dbPath, int fileId)
        {
            DbBatch dbBatch = null;
            lock (_lock_entity)
            {
                _fileBatch.TryGetValue(fileId, out dbBatch);
                if (dbBatch == null)
                {
                    dbBatch = new DbBatch(dbPath, fileId);
                    _fileBatch.TryAdd(fileId, dbBatch);
                }
            }
            return dbBatch;
        }

        /// <summary>
        /// Drops every bar width record of the symbol except inusedKey. Each one leaves the cache,
        /// is queued for deletion from the map file, and has its bars for that width removed from
        /// the file's batch by symbol id. Example: with records for three widths, two are removed.
        /// </summary>
        internal void ClearSymbolsOtherTimeFrame(string encryptSymbol, int inusedKey, int symbolId, int fileId)
        {
            try
            {
                List<int> clearSymbolInfoKeys = _symbolInfoEntites
                                                .Where(item => item.Value.EncryptSymbol == encryptSymbol && item.Value.SymbolInfoKey != inusedKey)
                                                .Select(item => item.Value.SymbolInfoKey)
                                                .ToList();

                // clear cache first
                if (clearSymbolInfoKeys != null && clearSymbolInfoKeys.Count > 0)
                {
                    lock (_lock_entity)
                    {
                        foreach (var symbolInfoKey in clearSymbolInfoKeys)
                        {
                            SymbolInfoEntity removeSymbolInfo;
                            _symbolInfoEntites.TryRemove(symbolInfoKey, out removeSymbolInfo);
                            if (removeSymbolInfo != null)
                            {
                                EnqueueDb(null, null, removeSymbolInfo, BatchState.Remove);
                                ushort dbBarWidthType = DbUtilities.GetDbBarWidthTypeFromSymbolInfoEntityKey(symbolInfoKey);

                                // clear persistance
                                DbBatch dbBatch = null;
                                _fileBatch.TryGetValue(fileId, out dbBatch);
                                dbBatch.EnqueueItem(symbolId, null, null, dbBarWidthType, BatchState.Remove);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DbMapBatch] ClearSymbolsOtherTimeFrame error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Clear TSE symbols from cache which are out of date.
        /// </summary>
        /// <param name="removeEncryptSymbols"></param>
        internal void ClearSymbolsFromCache(List<string> removeEncryptSymbols)
        {
            // For each symbol, this removes the map entry, queues a remove for its map and info
            // rows, asks its file's batch to drop its symbol id, clears its info records from
            // memory and decrements its file's count. Each touched file is then handled once: a
            // file that still has symbols gets its new count written, and an empty file is
            // removed, which in ProcessDbRemove also deletes its DbBatch.
            lock (_lock_entity)
            {
                if (removeEncryptSymbols != null && removeEncryptSymbols.Count > 0)
                {
                    List<byte> fileIds = new List<byte>();
                    byte fileId;
                    foreach (var encryptSymbol in removeEncryptSymbols)
                    {
                        SymbolEntity removeSymbolEntity;
                        _symbolEntities.TryRemove(encryptSymbol, out removeSymbolEntity);
                        EnqueueDb(removeSymbolEntity, null, null, BatchState.Remove);

						DbBatch dbBatch;
			            _fileBatch.TryGetValue(removeSymbolEntity.FileId, out dbBatch);
			            if (dbBatch != null)
			            {
							dbBatch.EnqueueItem(removeSymbolEntity.SymbolId, null, null, null, BatchState.Remove);
				        }
                        
                        List<int> removeSymbolInfoKeys = _symbolInfoEntites
                                                            .Where(item => item.Value.EncryptSymbol == encryptSymbol)
                                                            .Select(item => item.Key)
                                                            .ToList();
                        foreach (int symbolInfoKey in removeSymbolInfoKeys)
                        {
                            SymbolInfoEntity dummyOutValue;
                            _symbolInfoEntites.TryRemove(symbolInfoKey, out dummyOutValue);
                        }

                        fileId = removeSymbolEntity.FileId;
                        // Example: removing two symbols from a file that held 5 leaves a count of
                        // 3, and the file appears only once in fileIds.
                        _fileSymbolCounter[fileId].SymbolCount -= 1;
                        if (!fileIds.Contains(fileId))
                        {
                            fileIds.Add(fileId);
                        }
                    }
                    foreach (byte itemId in fileIds)
                    {
                        FileEntity fileEntity = _fileSymbolCounter[itemId];
                        if (fileEntity.SymbolCount > 0)
                        {
                            EnqueueDb(null, fileEntity, null, BatchState.Update);
                        }
                        else
                        {
                            _fileSymbolCounter.TryRemove(itemId, out fileEntity);
                            EnqueueDb(null, fileEntity, null, BatchState.Remove);
                        }
                    }
                    fileIds.Clear();
                }
            }
        }

        /// <summary>
        /// Stops the writer thread and disposes every per-file batch. It waits for the thread to
        /// write what is queued and leave its loop before the connection it uses is closed.
        /// </summary>
        public void Dispose()
        {
            _runningBatch = false;
            // Setting the event matters when the thread is parked in WaitOne; without it, Join
            // would block until another item was queued.
            _batchEvent.Set();
            _batchThread.Join();

            if (_fileBatch != null)
            {
                // Per-file batches are disposed only after the writer has stopped, because
                // ProcessDbRemove can still hand them delete requests while it drains.
                foreach (var item in _fileBatch)
                {
                    item.Value.Dispose();
                }
                _fileBatch.Clear();
            }

            Thread.Sleep(50);
            _dbMapConnection.Close();
        }
        #endregion //LOCK_ENTITY
    }
}
