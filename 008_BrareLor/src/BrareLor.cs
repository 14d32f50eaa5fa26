/*
 * Contract for commands and sessions; PutCommand may replace strData through ref.
 */
namespace BrareLor
{
    public interface BrareLor
    {
        int PutCommand(string strCommand, ref string strData);
        int CloseSession(string sessionID);
        bool ValidSessionID(string sessionID);
        void IsAlive();
    }
}
