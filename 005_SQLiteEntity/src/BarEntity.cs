using System;
using SQLite;

namespace SQLiteEntity
{
    /// <summary>
    /// Short table and column names keep the file small. The unique index on (SymbolId,
    /// BarWidthType, BarDateTime) allows one row per bar time.
    /// </summary>
    [Table("BBB")]
    public class BarEntity
    {
        /// <summary>
        ///  Id for symbol
        /// </summary>
        [Column("BA"), Indexed(Name = "BarEntityID", Order = 1, Unique = true)]
        public ushort SymbolId { get; set; }

        /// <summary>
        /// Bar type that express time frame
        /// </summary>
        [Column("BB"), Indexed(Name = "BarEntityID", Order = 2, Unique = true)]
        public ushort BarWidthType { get; set; }

        /// <summary>
        /// Bar timestamp
        /// </summary>
        [Column("BC"), Indexed(Name = "BarEntityID", Order = 3, Unique = true)]
        public double BarDateTime { get; set; }

        /// <summary>
        /// Open price
        /// </summary>
        [Column("BD")]
        public Nullable<double> Open { get; set; }
        
        /// <summary>
        /// High price
        /// </summary>
        [Column("BE")]
        public Nullable<double> High { get; set; }

        /// <summary>
        /// Low price
        /// </summary>
        [Column("BF")]
        public Nullable<double> Low { get; set; }

        /// <summary>
        /// Close price
        /// </summary>
        [Column("BG")]
        public Nullable<double> Close { get; set; }

        /// <summary>
        /// Volume
        /// </summary>
        [Column("BH")]
        public Nullable<long> Volume { get; set; }

        /// <summary>
        /// Buying Volume of the day
        /// </summary>
        [Column("BI")]
        public Nullable<long> BuyVolume { get; set; }

        /// <summary>
        /// Selling Volume of the day
        /// </summary>
        [Column("BJ")]
        public Nullable<long> SellVolume { get; set; }

        /// <summary>
        /// Value = v->BaseValue(원단위) of day
        /// </summary>
        [Column("BK")]
        public Nullable<double> Value { get; set; }

        /// <summary>
        /// OpenInterest of day
        /// </summary>
        [Column("BL")]
        public Nullable<long> OpenInterest { get; set; }

        /// <summary>
        /// ATO Volume of day
        /// </summary>
        [Column("BM")]
        public Nullable<long> ATOVolume { get; set; }

        /// <summary>
        /// Buying Value of day
        /// </summary>
        [Column("BN")]
        public Nullable<double> BuyValue { get; set; }

        /// <summary>
        /// Selling Value of day
        /// </summary>
        [Column("BO")]
        public Nullable<double> SellValue { get; set; }

        /// <summary>
        /// ATO Value of day
        /// </summary>
        [Column("BP")]
        public Nullable<double> ATOValue { get; set; }
    }
    /// <summary>
    /// Stores only bar timestamps, using the same unique key as BarEntity.
    /// </summary>
    [Table("DDD")]
    public class DateEntity
    {
        /// <summary>
        /// Id for symbol
        /// </summary>
        [Column("DA"), Indexed(Name = "DateEntityID", Order = 1, Unique = true)]
        public ushort SymbolId { get; set; }

        /// <summary>
        /// Bar type that express time frame
        /// </summary>
        [Column("DB"), Indexed(Name = "DateEntityID", Order = 2, Unique = true)]
        public ushort BarWidthType { get; set; }

        /// <summary>
        /// Bar timestamp
        /// </summary>
        [Column("DC"), Indexed(Name = "DateEntityID", Order = 3, Unique = true)]
        public double BarDateTime { get; set; }
    }
}
