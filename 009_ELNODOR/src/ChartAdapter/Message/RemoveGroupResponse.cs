/*
 * Reports to the removeGroup callback which group indexes were removed and which layer and panel
 * pairs went with them.
 */
using System.Collections.Generic;

namespace ELNODOR.ChartAdapter.Message
{
	public class RemoveGroupResponse : AspenChartResponse
	{
        public List<int> RemoveGroupIndexes;

        public List<RemoveLayerPanels> RemoveLayerPanels;
        
		/// <summary>
		/// On a newly built response both lists start empty rather than null, so senders can add to
		/// them straight away.
		/// </summary>
		public RemoveGroupResponse()
		{
            RemoveGroupIndexes = new List<int>();

            RemoveLayerPanels = new List<RemoveLayerPanels>();

            RespCallback = "removeGroup";
		}
	}

    public class RemoveLayerPanels
    {
        public int LayerIndex;

        public int PanelIndex;

        public RemoveLayerPanels()
        {}

        public RemoveLayerPanels(int layer, int panel)
        {
            LayerIndex = layer;

            PanelIndex = panel;
        }
    }
}
