using Newtonsoft.Json;
using ELNODOR.ChartAdapter.Message;

namespace BrareLor
{
	public class AspenChartMessage : BaseAspenMessage
	{
		public BaseChartMessage AspenChartMsg;
		[JsonProperty(PropertyName = "$type")]
		public string _type = "AspenChart"; //for TypeNameHandling used to determine class name when serialized
	}
}
