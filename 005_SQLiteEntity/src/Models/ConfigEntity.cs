/*
 * Maps configuration name and value pairs to a SQLite table through sqlite-net attributes, one row
 * per unique name.
 */
using SQLite;

namespace SQLiteEntity.Models
{
    [Table("CFE")]
    public class ConfigEntity
    {
        [PrimaryKey]
        [Column("CFN")]
        public string ConfigName { get; set; }

        [Column("CFV")]
        public string Value { get; set; }
    }
}
