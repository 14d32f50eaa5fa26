using System;

namespace NORRORIX.Monitor
{
    /// <summary>
    /// Event Type
    /// </summary>
    public enum EventType
    {
        /// <summary>
        /// Application start event.
        /// </summary>
        APP_START,

        /// <summary>
        /// Application running information.
        /// </summary>
        APP_INFO,

        /// <summary>
        /// Application stop event.
        /// </summary>
        APP_STOP,

        /// <summary>
        /// Application track.
        /// </summary>
        APP_USAGE,

        /// <summary>
        /// Server information event.
        /// </summary>
        SERVER_INFO,

        /// <summary>
        /// Client permission information event.
        /// </summary>
        CLIENT_PERM_INFO,
        /// <summary>
        /// User connection up event.
        /// </summary>
        CONNECTION_UP,

        /// <summary>
        /// User connection down event.
        /// </summary>
        CONNECTION_DOWN,

        /// <summary>
        /// Subscribe success event.
        /// </summary>
        SUB_SUCCESS,

        /// <summary>
        /// Subscribe fail event.
        /// </summary>
        SUB_FAIL,

        /// <summary>
        /// Session login event.
        /// </summary>
        SESS_LOGIN,

        /// <summary>
        /// Session logout event.
        /// </summary>
        SESS_LOGOUT,

        /// <summary>
        /// Message from server.
        /// </summary>
        MSG_FROM_SERVER,

        /// <summary>
        /// Message to server.
        /// </summary>
        MSG_TO_SERVER,

        /// <summary>
        /// Message from client.
        /// </summary>
        MSG_FROM_CLIENT,

        /// <summary>
        /// Message to client.
        /// </summary>
        MSG_TO_CLIENT,

        /// <summary>
        /// Process start event.
        /// </summary>
        PROCESS_START,

        /// <summary>
        /// Process running information.
        /// </summary>
        PROCESS_INFO,

        /// <summary>
        /// Process stop event.
        /// </summary>
        PROCESS_STOP,

        /// <summary>
        /// Marks the absence of a monitoring event type.
        /// </summary>
        NONE
    }

}
