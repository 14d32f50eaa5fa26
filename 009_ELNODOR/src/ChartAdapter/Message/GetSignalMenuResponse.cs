using System.Collections.Generic;
using SelreVel.Charts;

namespace ELNODOR.ChartAdapter.Message
{
	/// <summary>
	/// Menu items go to the updatvelleMexMenu client callback.
	/// </summary>
	public class GetSignalMenuResponse: AspenChartResponse
	{
		public IEnumerable<MenuItem> Data;

		public GetSignalMenuResponse()
		{
			RespCallback = "updatvelleMexMenu";
		}
	}
}
