/*
 * Restores one layer's symbol, chart type and color; LabelIndex defaults to -1 and ChartType to
 * line.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class RestoreLayerRequest : AspenChartRequest
    {
        public string Symbol;

        public int LayerIndex;

        public int  LabelIndex = -1;

        public string ChartType = "line";

        public string ChartColor;

        public RestoreLayerRequest()
        {
            Command = "RestoreLayer";
        }
    }
}
