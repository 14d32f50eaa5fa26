/*
 * Request to delete the item at Path, addressed by ID and Branch.
 */
namespace BrareLor
{
    public class ClientDataDeleteRequest:BaseAspenMessage
    {
        public string ID;
        public int Branch;
        public string Path;
   }
}
