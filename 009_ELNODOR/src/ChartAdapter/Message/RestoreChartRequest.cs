/*
 * Rebuilds a chart in one request: a symbol, batches of layers or studies, group settings, trend
 * lines and drawing objects, plus chart-wide bar width and window settings.
 */
using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	public class RestoreChartRequest : AspenChartRequest
	{
		public string Symbol;

        // For Restore Complex Chart
        public List<RestoreLayerRequest> BatchRestoreLayerRequest;

        // For Restore Simple Chart
        public List<AddStudyRequest> BatchRequests;

		public List<GroupSettingRequest> BatchGroupSettingRequests;

		public List<AddTrendlineRequest> BatchTrendlines;

        public List<AddDrawObjectRequest> BatchDrawObjects;

		public SetBarWidthAllRequest BarWidthRequest;

		public SetBarWindowAllRequest BarWindowRequest;

		/// <summary>
		/// Defaults to the first layer.
		/// </summary>
		public int PrimaryLayerIndex = 0;

        /// <summary>
        /// This flag and RemainTrendlineAndDrawing both default to false.
        /// </summary>
        public bool RemainFirstStudy;

        public bool RemainTrendlineAndDrawing;

        public RestoreChartRequest()
        {
            Command = "RestoreChart";
        }
	}
}
