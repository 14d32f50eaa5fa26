namespace SelreVel.Core.API.GlobalEvent
{
    /// <summary>
    ///  A class handling GlobalEventManager's ConsoleMessage event 
    /// </summary>
    public class ConsoleMsgEventArgs
    {
        private string msg;
        /// <summary>
        /// Instantiate ConsoleMsgEventArgs
        /// </summary>
        /// <param name="str">A string</param>
        public ConsoleMsgEventArgs(string str) : base()
	    {
            // Stored as given, without trimming or a null check.
            msg = str ;
	    }
        /// <summary>
        /// Gets the console message
        /// </summary>
        public string Message
        {
            get { return msg ; }
        }
    }
}
