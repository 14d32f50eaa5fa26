/*
 * SetData stores the tables as JSON text; if serialization throws, the exception is swallowed and
 * Data stays unchanged.
 */
using Newtonsoft.Json;
using System;

namespace BrareLor
{
	public class PSIMSResponse : BaseAspenMessage
	{
		public int ErrorCode;
		public string Data;
		public void SetData(PSIMSDataTable[] table)
		{
			try
			{
				Data = JsonConvert.SerializeObject(table);
			}
			catch (Exception)
			{
			}
		}
	}
}
