namespace SelreVel.Charts
{
	public class ChartConfig
	{
		/// <summary>
		/// Hiển thị chu kỳ ngày trên chu kỳ nhỏ hơn
		/// </summary>
		public static bool BuildBarDayFromMTAB
		{
			get;
			set;
		}
	}
}
