/*
 * Flattens an ADO.NET table into plain string arrays that can be serialized as JSON. SetCols
 * copies the column names, and SetRows copies every cell through ToString and sets RowCount. Fill
 * a table by calling both methods; each one leaves its fields untouched when given null.
 */
using Microsoft.SqlServer.Server;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BrareLor
{
	public class PSIMSDataTable
	{
		public string TableName;
		public int RowCount;
		public string[] Columns;
		public string[][] Rows;
		public void SetCols(DataColumnCollection cols)
		{
			List<string> lc = new List<string>();
			if (cols != null)
			{
				foreach (DataColumn dc in cols)
				{
					lc.Add(dc.ColumnName);
				}
				Columns = lc.ToArray();
			}
		}
		public void SetRows(DataRowCollection rows)
		{
			List<string> lc = new List<string>();
			int i = 0;
			if (rows != null)
			{
				Rows = new string[rows.Count][];
				RowCount = rows.Count;
				foreach (DataRow dr in rows)
				{
					lc.Clear();
					foreach (object o in dr.ItemArray)
					{
						// A DBNull cell becomes an empty string, because DBNull.ToString returns
						// String.Empty.
						lc.Add(o.ToString());
					}
					Rows[i] = lc.ToArray();
					i++;
				}
			}
		}
	}
}
