using System;

using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.GlobalEvent
{
    /// <summary>
    ///  A class handling GlobalEventManager's ConnectionInfoChanged event 
    /// </summary>
    public class ConnectionInfoEventArgs : System.EventArgs
    {
        /// <summary>
        /// Stored as given; may be null if the caller passes null.
        /// </summary>
        private ConnectionInfo conInfo;
        /// <summary>
        /// Instantiate ConnectionInfoEventArgs
        /// </summary>
        /// <param name="conInfo">ConnectionInfo</param>
        public ConnectionInfoEventArgs(ConnectionInfo conInfo) : base()
	    {
            this.conInfo = conInfo;
	    }

        /// <summary>
        /// Gets connection information
        /// </summary>
        public ConnectionInfo ConnectionInfo
        {
            get { return conInfo ; }
        }
    }
}
