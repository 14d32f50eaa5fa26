using System;
using System.Collections.Generic;
using BrareLor;
using ELNODOR.ChartAdapter;

namespace mellaRex
{
    /// <summary>
    /// One page session of the program: who is logged in, its ServerHandler (and through it the
    /// socket to the data server), its chart client, and the news state kept between requests.
    /// </summary>
    public class ClientSession
    {
        public delegate void OnLogErrorNative(string strFormat, params object[] args);
        public delegate void OnLogInfoNative(string strFormat, params object[] args);

        public event OnLogErrorNative _eLogErrorNative;
        public event OnLogInfoNative _eLogInfoNative;

        public string ClientID;
        public string LoginName;
        public string ServerName;
        public ServerHandler Server;
        public AMChartClient AspenChartClient;
        public List<StoryRequest> LstStoryReq = new List<StoryRequest>();
        public int NewsSEQNum = 1;
        public DateTime LastActive = DateTime.Now;

        /// <summary>This side of the link to the data server ("ip:port"), or "" when not connected.</summary>
        public string DeviceEndPoint()
        {
            return Server != null && Server.ServerSocket != null ? Server.ServerSocket.LocalEndPoint : "";
        }

        /// <summary>The data server's end of the link ("ip:port"), or "" when not connected.</summary>
        public string ServerEndPoint()
        {
            return Server != null && Server.ServerSocket != null ? Server.ServerSocket.RemoteEndPoint : "";
        }

        /// <summary>Stops the session's server handler, which closes its socket.</summary>
        public void Stop()
        {
            try
            {
                if (_eLogInfoNative != null)
                    _eLogInfoNative("Client[{0}] session {1} stopped", LoginName, ClientID);
                if (Server != null)
                    Server.Stop();
            }
            catch (Exception e)
            {
                if (_eLogErrorNative != null)
                    _eLogErrorNative("Client[{0}] stop: {1}", LoginName, e.Message);
            }
        }

        public override string ToString()
        {
            return ClientID;
        }
    }
}
