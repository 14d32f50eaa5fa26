/*
 * Wraps one SQL Server connection built from a DbParam and runs text commands on it. The
 * constructor stores the parameters and builds the SqlConnection but does not open it. Callers
 * open it with OpenDb, run Query, QueryParameter, Execute, ExecuteParameter or ExecuteScalar, and
 * close it with CloseDb. Every operation catches all exceptions and reports them only as false or
 * null, so callers get no error detail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace NORRORIX.Database
{
	public class MSSqlCon : IDbCon
	{
		protected DbParam _dbParam = null;
		protected SqlConnection _dbConnection = null;
		bool _isConnected = false;

        /// <summary>
        /// SetDbConnection must run before Initialize, because Initialize reads _dbParam to build
        /// the connection.
        /// </summary>
        public MSSqlCon(DbParam param)
        {
            SetDbConnection(param);
            Initialize();
        }

		~MSSqlCon()
		{
			CloseDb();
		}

		/// <summary>
		/// Only replaces the stored parameters; the SqlConnection the constructor already built
		/// keeps its old connection string.
		/// </summary>
		public void SetDbConnection(DbParam param)
		{
			_dbParam = param;
		}

		private void Initialize()
		{
			string conStr = "Data Source=" + _dbParam.DBSource + ";User ID=" + _dbParam.UID + ";Password=" + _dbParam.Password;
            conStr = conStr + ";Initial Catalog=" + _dbParam.DBName + ";Persist Security Info=True;";
            // A non-empty ConStr replaces the assembled string entirely, so DBSource, UID,
            // Password and DBName are then not used.
            if (_dbParam.ConStr != null && _dbParam.ConStr.Length > 0)
            {
                conStr = _dbParam.ConStr;
            }
            _dbConnection = new SqlConnection(conStr);
		}

		public bool IsConnected()
		{
			// Reads the connection's own State rather than the flag that OpenDb sets.
			if (_dbConnection.State == ConnectionState.Open)
			{
				return true;
			}
			return false;
		}

		public bool OpenDb()
		{
			try
			{
				_dbConnection.Open();
			}
			catch(Exception)
			{
				_isConnected = false;
				return false;
			}
			_isConnected = true;
			return true;
		}

		public bool CloseDb()
		{
			try
			{
				_dbConnection.Close();
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public System.Data.DataTable Query(string command)
		{
			try
			{
				SqlDataAdapter da = new SqlDataAdapter();  
				using (SqlCommand cmd = new SqlCommand(command, _dbConnection)) 
				{ 
					da.SelectCommand = cmd;
                    DataTable tbl = new DataTable();
					da.Fill(tbl);
					return tbl;
				}
			}
			catch(Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Not part of IDbCon; a null table means the command or the fill threw.
		/// </summary>
		public System.Data.DataTable QueryParameter(string command, List<string> field, List<string> value)
		{
			try
            {
				SqlDataAdapter da = new SqlDataAdapter();  
				using (SqlCommand cmd = new SqlCommand(command, _dbConnection)) 
				{
					// Parameters pair by index and stop at the shorter list: fields {"@a","@b"}
					// with values {"1"} add only @a. A null value is sent as DBNull.
					if (field != null && value != null)
					{
						for (int i=0; i<field.Count && i<value.Count; ++i)
						{
							cmd.Parameters.AddWithValue(field[i], value[i]==null?DBNull.Value:(object)value[i]);
						}
					}
					da.SelectCommand = cmd;
                    DataTable tbl = new DataTable();
					da.Fill(tbl);
					return tbl;
				}
			}
			catch(Exception)
			{
				return null;
			}
		}

		public bool Execute(string command)
		{
			try
			{
				using (SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = _dbConnection;
					cmd.CommandText = command;
					// The reader is closed at once and any returned rows are discarded, so this
					// suits commands run for their effect.
					SqlDataReader reader = cmd.ExecuteReader();
					reader.Close();
				}
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public bool ExecuteParameter(string command, List<string> field, List<string> value)
		{
			try
			{
				using (SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = _dbConnection;
					cmd.CommandText = command;
					if (field != null && value != null)
					{
						for (int i=0; i<field.Count && i<value.Count; ++i)
						{
							cmd.Parameters.AddWithValue(field[i], value[i]==null?DBNull.Value:(object)value[i]);
						}
					}
					SqlDataReader reader = cmd.ExecuteReader();
					reader.Close();
				}
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public object ExecuteScalar(string command, List<string> field, List<string> value)
		{
			try
			{
				using (SqlCommand cmd = new SqlCommand())
				{
					cmd.Connection = _dbConnection;
					cmd.CommandText = command;
					if (field != null && value != null)
					{
						for (int i=0; i<field.Count && i<value.Count; ++i)
						{
							cmd.Parameters.AddWithValue(field[i], value[i]==null?DBNull.Value:(object)value[i]);
						}
					}
					// Returns the first column of the first row; the method returns null when an
					// exception is caught.
					return cmd.ExecuteScalar();
				}
			}
			catch(Exception)
			{
			}
			return null;
		}
	}
}
