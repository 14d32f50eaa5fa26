/*
 * Names the news session to close by its integer SessionID.
 */
namespace BrareLor
{
    public class CloseNewsSessionRequest : BaseAspenMessage
    {
        public int SessionID;
    }
}
