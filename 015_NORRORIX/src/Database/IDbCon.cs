/*
 * Database connection contract: open, close, query into a DataTable, run commands with name/value
 * parameter lists, and check the connection.
 */
using System.Collections.Generic;
using System.Data;

namespace NORRORIX.Database
{
	interface IDbCon
	{
		bool OpenDb();

		bool CloseDb();

		System.Data.DataTable Query(string command);

		bool Execute(string command);

		bool ExecuteParameter(string command, List<string> field, List<string> value);

		object ExecuteScalar(string command, List<string> field, List<string> value);

		bool IsConnected();
	}
}
