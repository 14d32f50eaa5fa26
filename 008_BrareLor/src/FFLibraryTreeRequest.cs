/*
 * Same shape as FFLibrarySearchRequest; only the type tells the two apart.
 */
namespace BrareLor
{
    public class FFLibraryTreeRequest : BasFFLibrary
    {
        public string Query;
    }
}
