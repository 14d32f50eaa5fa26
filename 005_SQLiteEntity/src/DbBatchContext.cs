/*
 * Hold the data one queued database operation carries: DbBatchContext for DbBatch's worker,
 * DbCommands for raw SQL statements, and DbMapBatchContext for symbol, file and symbol-info
 * entities with a State.
 */
namespace SQLiteEntity
{
    using System.Collections.Generic;
    using global::SQLiteEntity.Models;

    public class DbBatchContext
    {
        public int SymbolID;
        public List<BarEntity> BarItems;
        public List<DateEntity> DateTimeItems;
        /// <summary>
        /// Its expected type depends on State, as DbBatch reads it.
        /// </summary>
        public object Closure;
        public BatchState State;

        public DbBatchContext()
        {
            this.State = BatchState.Add;
        }
    }

    public class DbCommands
    {
        public List<string> Commands;

        public DbCommands()
        {
            this.Commands = new List<string>();
        }
    }

    public class DbMapBatchContext
    {
        public SymbolEntity SymbolMapItem;
        public FileEntity FileItem;
        public SymbolInfoEntity SymbolInfoItem;
        public BatchState State;

        public DbMapBatchContext()
        {
            this.SymbolMapItem = null;
            this.FileItem = null;
            this.SymbolInfoItem = null;
            this.State = BatchState.Add;
        }
    }
}
