/*
 * Shared base that adds an integer ErrorCode to the FFLibrary search and tree messages.
 */
namespace BrareLor
{
    public class BasFFLibrary : BaseAspenMessage
    {
        public int ErrorCode;
    }
}
