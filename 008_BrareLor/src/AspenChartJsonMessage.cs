/*
 * Carries chart content as a plain string rather than a typed object.
 */
namespace BrareLor
{
    public class AspenChartJsonMessage : BaseAspenMessage
    {
        public string AspenChartMsg;
    }
}
