/*
 * Reports IsAliveResult as an integer, with LastGenerateTime and an error message.
 */
using System;

namespace BrareLor
{
	public class MarketScreenIsAliveResponse : BaseAspenMessage
	{
		public string RequestID;
		public int IsAliveResult;
		public string ErrorMessage;
		public DateTime LastGenerateTime;
	}
}
