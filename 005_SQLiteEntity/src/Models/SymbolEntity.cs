/*
 * Declares a SQLite-mapped row keyed by a byte file id that holds a byte count, plus a plain class
 * pairing a symbol string with a list of ushort values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using SQLite;
using SQLiteEntity;


namespace SQLiteEntity.Models
{
    [Table("FFF")]
    public class FileEntity
    {
        [PrimaryKey]
        [Column("FA")]
        public byte FileId { get; set; }

        /// <summary>
        /// Stored as a byte, so it holds only counts from 0 to 255.
        /// </summary>
        [Column("FB")]
        public byte SymbolCount { get; set; }
    }

    public class StatInfo
    {
        public string Symbol;
         
        public List<ushort> BarWidthType;
    }
}
