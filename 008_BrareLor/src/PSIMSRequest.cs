/*
 * Names a page and passes its parameters as a string array.
 */
namespace BrareLor
{
	public class PSIMSRequest : BaseAspenMessage
	{
		public string PageName;
		public string[] Params;
	}
}
