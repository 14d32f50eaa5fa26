using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	/// <summary>
	/// MaxBackwardCount is 3 in both constructors unless a value is passed. UNLIMIT_BACKWARD is
	/// 999.
	/// </summary>
	public class FieldTemplate
	{
		public const int UNLIMIT_BACKWARD = 999;
		public string FieldName;
		// target index at restore request 
		public int PanelIndex;
		public int StudyIndex;
		// 0: averaged only(the primary or benchmark)
		// 1: averaged + basket symbols
		// -1: basket symbols only
		public int FieldType;
		// The field values need fetch from the target line(the query line)
		public string FromLineLabel;
		// 找前几的查询
		public int MaxBackwardCount = 3;

        public FieldTemplate()
        {}

        public FieldTemplate(string fieldName, int panelIndex, int studyIndex, int fieldType, string fromLineLabel, int maxBackwardCount = 3)
        {
            FieldName = fieldName;
            PanelIndex = panelIndex;
            StudyIndex = studyIndex;
            FieldType = fieldType;
            FromLineLabel = fromLineLabel;
            MaxBackwardCount = maxBackwardCount;
        }
    }

	/// <summary>
	/// Table requests clear the chart and use flex real-time unless the client sends false. AllData
	/// starts false.
	/// </summary>
	public class ChartTableRequest : AspenChartRequest
	{
		public List<string> Symbols;
		public SetBarWidthRequest BarWidth;
		public SetBarWindowRequest BarWindow;
		public List<AddStudyRequest> StudyList;
		public List<AddTrendlineRequest> TrendList;
		public List<FieldTemplate> Template;
		public bool AllData;
		public bool ClearChart = true;
		public bool IsFlexRealTime = true;

		public ChartTableRequest()
		{
			Command = "GetChartTable";
		}
	}
}
