using SelreVel.Core.API.FFPage;

namespace SelreVel.Core.Msg.asapClientRqst {
	/// <summary>
	///	Base request that all FFPage Request must subclass from.
	/// </summary>
	internal abstract class BaseFFRqst : BaseClientSynchRqst {
		/// <summary>
		/// Copied from the handler when written; stays 0 for requests built from received bytes.
		/// </summary>
		private int handlerID;

		protected BaseFFRqst(byte[] msg)
			: base(msg) {
		}

		protected BaseFFRqst(int len, byte msgType, FFHandler ffHandler)
			: base(len, msgType) {
			handlerID = ffHandler.ID;
		}

		/// <summary>
		/// ID of the FFHandler
		/// </summary>
		internal int HandlerID {
			get { return handlerID; }
		}
	}
}
