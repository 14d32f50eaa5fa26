/*
 * Count reply; Type is set to the class name and is serialized along with Count.
 */
using System;

namespace BrareLor
{
	public class MarketScreenGetCountResponse : BaseAspenMessage
	{
		public int ErrorCode;
		public string RequestID;
		public int[] Count;
		public string Type = "MarketScreenGetCountResponse";
		
	}
}
