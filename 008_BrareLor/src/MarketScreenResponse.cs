/*
 * Returns screen results as raw JSON arrays; Cols and Rows start empty, so they serialize as []
 * rather than null.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrareLor
{
	public class MarketScreenResponse : BaseAspenMessage
	{
		public string Type;
		public string RequestID;
		public DateTime LastGenerateTime;
		public string StudyCommand;
		public JArray Cols = new JArray();
		public JArray Rows = new JArray();
	}
}
