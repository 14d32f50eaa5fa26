/*
 * Copies a sqlite-net TableMapping into plain strings: the table name, plus a dictionary from each
 * property name to its column name, such as SymbolId to BA for BarEntity.
 */
using System.Collections.Generic;

namespace SQLiteEntity
{
    public class DbAliasName
    {
        public string Table;
        public IDictionary<string, string> Columns;
             
        public DbAliasName(SQLite.TableMapping alias)
        {
            Table = alias.TableName;
            Columns = new Dictionary<string, string>();
            
            for (int i = 0; i < alias.Columns.Length; ++i)
            {
                SQLite.TableMapping.Column col = alias.Columns[i];
                Columns.Add(col.PropertyName, col.Name);
            }
        }
    }
}
