namespace SelreVel.Core.API.BarCaches
{
	/// <summary>
	/// The rest of BarCacheEventArgs (BarCacheEventArgs.2.cs holds its fields, constructors and ChangedVals).
	/// </summary>
	public partial class BarCacheEventArgs
	{
		/// <summary>
		/// Used as BarIndex when the event refers to no single bar, as with REPLACE and
		/// REQUEST_SATISFIED.
		/// </summary>
		public const int NO_INDEX = int.MinValue;

		public int BarIndex
		{
			get { return curBar; }
		}

		public IBarCache NewBarCache
		{
			get { return barCache; }
		}
	}
}
