namespace SelreVel.Core.API.BarCaches
{
	/// <summary>
	/// Summary description for BarCacheEventArgs.
	/// </summary>
	public class BarCacheEventArgs
	{
		/// <summary>
		/// Kinds of change a listener can receive. REPLACE tells the listener to reload the whole
		/// cache. REQUEST_SATISFIED tells it that a request completed and carries that request's
		/// ID.
		/// </summary>
		public enum ChangedVals { NEW_BAR_ADDED, CUR_BAR_CHANGED, REPLACE, REQUEST_SATISFIED };		

		/// <summary>
		/// Used as BarIndex when the event refers to no single bar, as with REPLACE and
		/// REQUEST_SATISFIED.
		/// </summary>
		public const int NO_INDEX = int.MinValue;

		int barIndex = int.MinValue;
		ChangedVals changedVal;
		IBarCache newBarCache = null;
		/// <summary>
		/// The requestID is used by the user during BarWindow and BarRequest operations.  
		/// It is returned as a parameter in the BarCache change event arguments and
		/// should be used to identify which changes are a result of which operations.
		/// </summary>
		int requestID = int.MinValue;

		public BarCacheEventArgs(int barIndex, ChangedVals changedVal, IBarCache newBarCache)
		{
			this.barIndex = barIndex;
			this.changedVal = changedVal;
			this.newBarCache = newBarCache;
		}

		/// <summary>
		/// Only this overload sets a request ID. Events built with the other overload keep
		/// int.MinValue.
		/// </summary>
		public BarCacheEventArgs(int barIndex, ChangedVals changedVal, IBarCache newBarCache, int requestID)
		{
			this.barIndex = barIndex;
			this.changedVal = changedVal;
			this.newBarCache = newBarCache;
			this.requestID = requestID;
		}

		public int BarIndex
		{
			get { return barIndex; }
		}

		public ChangedVals ChangedVal
		{
			get { return changedVal; }
		}
		
		public IBarCache NewBarCache
		{
			get { return newBarCache; }
		}

		public int RequestID
		{
			get { return requestID; }
		}
	}
}
