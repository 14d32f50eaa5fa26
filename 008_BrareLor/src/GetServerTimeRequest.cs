/*
 * Message with no fields of its own; its type alone distinguishes it.
 */
namespace BrareLor
{
    public class GetServerTimeRequest : BaseAspenMessage
    {
        //CSAMsgGetServerTime
    }
}
