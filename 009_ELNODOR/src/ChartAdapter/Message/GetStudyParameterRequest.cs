/*
 * Asks for the parameters of one study ID, sent as GetStudyParameter.
 */
namespace ELNODOR.ChartAdapter.Message
{
    public class GetStudyParameterRequest : AspenChartRequest
    {
        public string StudyID;

        public GetStudyParameterRequest()
        {
            Command = "GetStudyParameter";
        }
    }
}
