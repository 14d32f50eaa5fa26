/*
 * Builds a header-only 17-byte request that turns news updates on or off through the QData byte.
 */
using SelreVel.Core.API.Main;

namespace SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
    ///   Used to subscribe/unsubscribe to news items.
    /// </summary>
    internal class SetNewsWatchRqst : BaseClientSynchRqst
	{

		internal SetNewsWatchRqst(byte[] msg) : base(msg)
		{
		}


		internal SetNewsWatchRqst(bool enable) : base(17, 20)
		{
			Enabled = enable;
		}


		internal bool Enabled {
			// The setter stores 1 or 0, while on received bytes any nonzero QData reads as
			// enabled.
			get { return QData != 0; }
			set { QData = (byte)(value ? 1 : 0); }
		}


		public override string ToDebugString()
		{
			return base.ToString() + " Enabled:" + Enabled;
		}
	}
}
