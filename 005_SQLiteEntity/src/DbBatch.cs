/*
 * Runs one SQLite file's writes on a dedicated worker thread. Callers queue DbBatchContext items
 * through EnqueueItem and signal an AutoResetEvent. The worker drains the queue in order and sends
 * each item by its State to an add/update, remove, delete or raw-command handler, then sleeps on
 * the event. The add/update, remove and command handlers each wrap their work in a transaction and
 * roll back on an exception, so a failing item leaves the file unchanged and the worker goes on.
 * Dispose stops the loop, and Delete also makes the worker remove the database file once the loop
 * ends.
 */
namespace SQLiteEntity
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using SelreVel.SQLiteEntity;
    using global::SQLiteEntity.Models;
    using SQLite;

    public class DbBatch
    {
        private SQLiteConnection _dbConnection;
        private string _dbSource;
        private ConcurrentQueue<DbBatchContext> _itemQueue;
        private Thread _batchThread;
        /// <summary>
        /// Set by EnqueueItem and Dispose; as an auto-reset event it stays signalled if set while
        /// the worker is still draining, so the next WaitOne returns at once and a just-enqueued
        /// item is not left waiting.
        /// </summary>
        private AutoResetEvent _batchEvent;
        private bool _runningBatch;
        /// <summary>
        /// Cleared when an Add is enqueued or an add/update starts, and set again when that
        /// add/update ends, committed or rolled back; it starts false, so IsComplete stays false
        /// until an add/update has run.
        /// </summary>
        private bool _done;
        /// <summary>
        /// Read by the worker after its loop ends: when true it closes the connection and deletes
        /// the file.
        /// </summary>
        private bool _delete;

        public SQLiteConnection DbConnection
        {
            get { return this._dbConnection; }
        }

        public bool IsComplete()
        {
            // Remove, Delete and Execute items never touch _done, so only queued and running
            // adds/updates decide this.
            return this._itemQueue.Count == 0 && this._done;
        }

        public DbBatch(string dbPath, int fileId)
        {
            this._dbSource = dbPath;
            // Checked before opening, because opening with the Create flag makes the file exist.
            bool newDb = !File.Exists(this._dbSource);
            this._dbConnection = new SQLiteConnection(this._dbSource,
                SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
            if (newDb)
            {
                this._dbConnection.CreateTables<BarEntity, DateEntity>();
            }
            else
            {
                SQLiteCommand cmd = new SQLiteCommand(this._dbConnection);
                cmd.CommandText = "select count(*) from pragma_table_info('BBB') where name='BM';";
                if (cmd.ExecuteScalar<int>() == 0)
                {
                    cmd.CommandText = "ALTER TABLE BBB ADD COLUMN BM INTEGER;";
                    cmd.ExecuteNonQuery();
                }
            }

            // The queue and event must exist before the thread starts, since the worker uses both
            // at once.
            this._itemQueue = new ConcurrentQueue<DbBatchContext>();
            this._runningBatch = true;
            this._batchEvent = new AutoResetEvent(false);
            this._batchThread = new Thread(this.ProcessBatchThread);
            this._batchThread.Name = "DbBatch_" + fileId;
            this._batchThread.Start();
        }

        public void EnqueueItem(int symbolId, List<BarEntity> barEntities, List<DateEntity> dateEntities,
            object closure, BatchState state = BatchState.Add)
        {
            var item = new DbBatchContext
            {
                SymbolID = symbolId,
                BarItems = barEntities,
                DateTimeItems = dateEntities,
                Closure = closure,
                State = state
            };
            // Only an Add clears _done here; an Update does not, though the worker clears it when
            // either starts.
            if (state == BatchState.Add)
            {
                this._done = false;
            }

            this._itemQueue.Enqueue(item);
            this._batchEvent.Set();
        }

        //// Thread
        private void ProcessBatchThread()
        {
            DbBatchContext dbCtx = null;
            while (this._runningBatch)
            {
                while (this._itemQueue.TryDequeue(out dbCtx) && this._runningBatch)
                {
                    if (dbCtx.State == BatchState.Add || dbCtx.State == BatchState.Update)
                    {
                        this.AddOrUpdateItem(dbCtx);
                    }
                    else if (dbCtx.State == BatchState.Remove)
                    {
                        this.RemoveItem(dbCtx);
                    }
                    else if (dbCtx.State == BatchState.Delete)
                    {
                        this.Delete();
                    }
                    else if (dbCtx.State == BatchState.Execute)
                    {
                        this.Execute(dbCtx);
                    }
                }

                this._batchEvent.WaitOne();
            }

            // Reached once Dispose has cleared _runningBatch. A Delete item makes Delete call
            // Dispose on this thread, which closes the connection and sets the event, so the loop
            // ends and the file is removed here.
            if (this._delete)
            {
                this._dbConnection.Close();
                File.Delete(this._dbSource);
                this._delete = false;
            }

            this._itemQueue = null;
        }

        private void AddOrUpdateItem(DbBatchContext dbCtx)
        {
            this._done = false;
            try
            {
                if (this._dbConnection != null)
                {
                    // The transaction makes each item all-or-nothing: a failure on any row,
                    // including a null BarItems or DateTimeItems list, jumps to the catch and
                    // rolls back every row of this item.
                    this._dbConnection.BeginTransaction();
                    foreach (var barItem in dbCtx.BarItems)
                    {
                        this._dbConnection.InsertOrReplace(barItem);
                    }

                    foreach (var dateItem in dbCtx.DateTimeItems)
                    {
                        this._dbConnection.InsertOrReplace(dateItem);
                    }

                    if (dbCtx.Closure != null && dbCtx.Closure is GetBarsResponseMessage)
                    {
                        (dbCtx.Closure as GetBarsResponseMessage).StampCompleteTime = DateTime.Now;
                    }

                    this._dbConnection.SaveTransactionPoint();
                    this._dbConnection.Commit();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DbBatch] ProcessBatch error:{0}", ex.Message);

                this._dbConnection.Rollback();
            }

            this._done = true;
        }

        private bool RemoveItem(DbBatchContext dbCtx)
        {
            bool status = true;
            try
            {
                if (this._dbConnection.IsInTransaction == false)
                {
                    this._dbConnection.BeginTransaction();
                }

                int symbolId = dbCtx.SymbolID;
                // With no Closure every bar and date row of the symbol is deleted. Otherwise
                // Closure must be a boxed ushort bar width type: with Closure (ushort)3 only that
                // symbol's rows with BarWidthType 3 go. A Closure of another boxed type fails the
                // unboxing cast, so the item rolls back and false is returned.
                if (dbCtx.Closure == null)
                {
                    this._dbConnection.Table<BarEntity>().Delete(barItem => barItem.SymbolId == symbolId);
                    this._dbConnection.Table<DateEntity>().Delete(dateItem => dateItem.SymbolId == symbolId);
                }
                else
                {
                    var dbBarWidthType = (ushort)dbCtx.Closure;
                    this._dbConnection.Table<BarEntity>().Delete(barItem =>
                        barItem.SymbolId == symbolId && barItem.BarWidthType == dbBarWidthType);
                    this._dbConnection.Table<DateEntity>().Delete(dateItem =>
                        dateItem.SymbolId == symbolId && dateItem.BarWidthType == dbBarWidthType);
                }

                this._dbConnection.SaveTransactionPoint();
                this._dbConnection.Commit();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DbBatch] RemoveItem error:{0}", ex.Message);
                this._dbConnection.Rollback();
                status = false;
            }

            return status;
        }

        public bool Delete()
        {
            bool status = true;
            try
            {
                this._delete = true;

                this.Dispose();
            }
            catch (Exception ex)
            {
                status = false;
                Console.WriteLine("[DbBatch] Delete error:{0}", ex.Message);
            }

            return status;
        }

        private bool Execute(DbBatchContext dbCtx)
        {
            bool status = true;
            try
            {
                if (dbCtx.Closure != null)
                {
                    // Closure must be a DbCommands; any other type makes the as-cast give null,
                    // the foreach then throws after BeginTransaction, and the catch rolls back.
                    // Each command runs through ExecuteScalar and its result is dropped.
                    var dbCommands = dbCtx.Closure as DbCommands;
                    this._dbConnection.BeginTransaction();
                    foreach (var command in dbCommands.Commands)
                    {
                        this._dbConnection.ExecuteScalar<int>(command);
                    }

                    this._dbConnection.SaveTransactionPoint();
                    this._dbConnection.Commit();

                    // The list is emptied and nulled after the commit, so queuing the same
                    // DbCommands again makes the next Execute throw and roll back.
                    dbCommands.Commands.Clear();
                    dbCommands.Commands = null;
                }
            }
            catch (Exception ex)
            {
                status = false;
                Console.WriteLine("[DbBatch] Execute error:{0}", ex.Message);
                this._dbConnection.Rollback();
            }

            return status;
        }

        public void Dispose()
        {
            // Clearing the flag and setting the event wakes a waiting worker so it leaves its
            // loop.
            this._runningBatch = false;
            this._batchEvent.Set();

            // Waits for the worker to leave its loop before the connection closes under it; when
            // called on the worker itself there is nothing to wait for.
            if (Thread.CurrentThread != this._batchThread)
            {
                this._batchThread.Join();
            }

            this._dbConnection.Close();
        }
    }
}
