/*
 * Requests the file named Filename, addressed by ID and integer Branch.
 */
namespace BrareLor
{
    public class ClientDataGetFileRequest:BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Filename;
   };
}
