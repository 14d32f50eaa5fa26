/*
 * Request to edit the study at a layer, panel and study index, carrying new parameters and line
 * settings.
 */
using System.Collections.Generic;
using SelreVel.Charts.DataModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class EditStudyRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public int StudyIndex;
		public object Params;
		public List<StudyLineFullUpdate> Lines;

		public EditStudyRequest()
		{
			Command = "EditStudy";
		}
	}
}
