/*
 * SQLite mappings for two symbol tables. SymbolEntity is keyed by the encrypted symbol text and
 * carries a numeric SymbolId. SymbolInfoEntity is keyed by a single int, of the shape
 * GetSymbolInfoEntityKey packs from an id and a width code.
 */
using System;
using SQLite;

namespace SQLiteEntity
{
    [Table("SSS")]
    public class SymbolEntity
    {
        [PrimaryKey, Column("SA")]
        public String EncryptSymbol { get; set; }

        [Column("SB")]
        public ushort SymbolId { get; set; }

        [Column("SC")]
        public byte FileId { get; set; }

        [Column("SD")]
        public DateTime LastEdited { get; set; }

        public SymbolEntity()
        {
            // New rows start at the minimum date until a real edit time is written.
            LastEdited = DateTime.MinValue;
        }
    }

    [Table("SSS2")]
    public class SymbolInfoEntity
    {
        [PrimaryKey, Column("SA")]
        public int SymbolInfoKey { get; set; }

        [Column("SB")]
        public string EncryptSymbol { get; set; }

        [Column("SC")]
        public DateTime LastLookUped { get; set; }

        [Column("SD")]
        public DateTime LastInserted { get; set; }

        [Column("SE")]
        public int BarCount { get; set; } // including both forward and back bars

        [Column("SF")]
        public DateTime Created { get; set; }

        [Column("SG")]
        public DateTime LastTimeUpdate { get; set; }
    }
}
