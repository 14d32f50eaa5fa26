/*
 * Has the same fields and ChangeChartType command as its base; only the type differs.
 */
namespace ELNODOR.ChartAdapter.Message
{
	public class ChangeStudyRequest: ChangeChartTypeRequest
	{
		public ChangeStudyRequest()
			: base()
		{}
	}
}
