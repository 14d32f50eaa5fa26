namespace NORRORIX.Monitor
{
   /// <summary> Declare global external object for this library </summary>
    public class BelroLio
    {
        /// <summary>
        /// Accessing this class triggers configuration loading and handler creation.
        /// </summary>
        public static LogStatHandler Instance = StatFactory.GetLogStatHandler();
    }
}
