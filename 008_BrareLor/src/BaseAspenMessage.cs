namespace BrareLor
{
	public abstract class BaseAspenMessage
	{
		//set when first created, identifies this client moving foraward
		public string ClientSessionID;

		//option unique id provided by client for request, return on related response
		public string DataBridgeRequestID;
	}
}
