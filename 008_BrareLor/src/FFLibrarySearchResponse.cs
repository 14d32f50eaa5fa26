/*
 * Returns search results as one Data string, plus the inherited ErrorCode.
 */
namespace BrareLor
{
    public class FFLibrarySearchResponse : BasFFLibrary
    {
        public string Data;
    }
}
