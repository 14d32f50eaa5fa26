/*
 * Copies the bytes after offset 17 on the first call and caches them. A message with no payload
 * returns null, and because the field stays null, the size check is repeated on each later call.
 */
namespace SelreVel.Core.Msg.asapServerResp
{
	internal class ThaiNewsResp : BaseServerSynchResp
	{
		byte[] responseData;
		private const int DATA_OFFSET = 17;

        internal ThaiNewsResp(byte[] msg) : base(msg){}

		internal byte[] getResponseData()
		{
			if (responseData == null)
			{
				int size = Bytes.Length - DATA_OFFSET;
				if (size > 0)
				{
					responseData = new byte[size];
					for (int i = 0; i < size; i++)
					{
						responseData[i] = Bytes[DATA_OFFSET + i];
					}
				}
			}
			return responseData;
		}
	}
}
