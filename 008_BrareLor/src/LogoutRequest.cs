namespace BrareLor
{
    public class LogoutRequest : BaseAspenMessage
    {
        // reason for logout
        public string LogoutCode;
        // f reason is "other" provide a log message that reasisw this
        public string LogoutMessage;
    }
}
