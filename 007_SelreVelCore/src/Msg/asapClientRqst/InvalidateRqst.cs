using SelreVel.Core.API.Main;

namespace SelreVel.Core.Msg.asapClientRqst
{
	/// <summary>
	///   When a 'closes' without explicitly logging out, this message is sent
	///   from within the ASAP Client DLL to the server to invalidate this client's
	///   profile.
	/// </summary>
	internal class InvalidateRqst : BaseClientSynchRqst
	{
		private const byte MY_QDATA = 0;

		internal InvalidateRqst(byte[] msg) : base(msg)
		{
		}

		/// <summary>
		/// The message is body-less: its length is 17, the same as the body start offset used by
		/// the other requests. Only the sequence number and a zero qdata byte are carried.
		/// </summary>
		internal InvalidateRqst(int seqNum) : base(
				   17, 2, MY_QDATA, seqNum)
		{
		}
	}
}
