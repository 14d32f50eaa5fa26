/*
 * Carries a Query string for a library search, plus the inherited ErrorCode.
 */
namespace BrareLor
{
    public class FFLibrarySearchRequest : BasFFLibrary
    {
        public string Query;
    }
}
