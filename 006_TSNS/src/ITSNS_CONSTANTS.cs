namespace TSNS
{
    /* important all constants should be declared here only */
    public class ITSNS_CONSTANTS
    {
        /// <summary>
        /// Identifies this server's own service; INVALID_SERVICE_ID (-1) marks a message whose
        /// service was never set.
        /// </summary>
        public const int SERVICE_ID = 1;
        public const int INVALID_SERVICE_ID = -1;
        public const string SEND_ALL_GROUP = "*";
        public const string SEND_ALL_DEVICE_TOKEN_ID = "*";
        public const string SEND_ALL_OS = "*";
    }
}
