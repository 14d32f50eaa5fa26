using SelreVel.Core.API.News;

namespace SelreVel.Core.Msg.asapClientRqst {
	/// <summary>
	///	Base request that all News Request must subclass from.
	/// </summary>
	internal abstract class BaseNewsRqst : BaseClientSynchRqst {
		/// <summary>
		/// Copied from the handler when written; stays 0 for requests built from received bytes.
		/// </summary>
		private int handlerID;

		protected BaseNewsRqst(byte[] msg)
			: base(msg) {
		}

		protected BaseNewsRqst(int len, byte msgType, NewsMessageHandler newsMessageHandler)
			: base(len, msgType) {
			handlerID = newsMessageHandler.ID;
		}

		/// <summary>
		/// ID of the NewsMessageHandler
		/// </summary>
		internal int HandlerID {
			get { return handlerID; }
		}
	}
}
