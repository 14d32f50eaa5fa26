/*
 * Request to move a study, found by its index in a source layer and panel, to another layer index,
 * sent as ChangeSymbolOfStudy.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class ChangeSymbolOfStudyRequest : AspenChartRequest
    {
        public int FromLayerIndex;
        public int FromPanelIndex;
        public int StudyIndex;
        public int ToLayerIndex;
        
        public ChangeSymbolOfStudyRequest()
        {
            Command = "ChangeSymbolOfStudy";
        }
    }
}
