/*
 * Request to add a study to a layer and panel, with its parameters, line settings and options.
 * IsSetBarWindow and Permission default to true, and CustomProperties defaults to null.
 */
using System.Collections.Generic;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.ViewModels;

namespace ELNODOR.ChartAdapter.Message
{
	public class AddStudyRequest : AspenChartRequest
	{
		public int LayerIndex;
		public int PanelIndex;
		public string StudyID;
		public object Params;
		public List<StudyLineFullUpdate> Lines;
		public AddStudyOptions Options;
		public bool IsSetBarWindow = true;
        public bool Permission = true;
        public CustomProperties CustomProperties = null;
        public AddStudyRequest()
		{
			Command = "AddStudy";
		}
	}
}
