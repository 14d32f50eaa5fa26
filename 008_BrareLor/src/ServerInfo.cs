/*
 * Carries only the server's name as a string.
 */
namespace BrareLor
{
    public class ServerInfo : BaseAspenMessage
    {
        public string ServerName;
    }
}
