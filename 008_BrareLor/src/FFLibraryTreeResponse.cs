/*
 * Returns the tree as one Data string; same shape as the search response.
 */
namespace BrareLor
{
    public class FFLibraryTreeResponse : BasFFLibrary
    {
        public string Data;
    }
}
