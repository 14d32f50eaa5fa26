/*
 * Has no fields; only its type and the inherited session fields are sent.
 */
namespace BrareLor
{
    public class OpenNewsServiceRequest : BaseAspenMessage
    {
    }
}
