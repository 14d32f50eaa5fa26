using System;
using System.Collections.Generic;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapServerResp;
using BrareLor;
using ELNODOR.ChartAdapter;
using ELNODOR.ChartAdapter.Message;

namespace mellaRex
{
    /// <summary>
    /// The bridge between a session's ServerHandler (and Form1) and the chart core of ELNODOR:
    /// the session's AMChartClient rides on the login socket (its own requests carry sequence
    /// numbers from MaxSeqNo up), its replies come back through HandleAspenChartMsgWSAndNative,
    /// and its chart messages go to the page wrapped in an AspenChartMessage.
    /// </summary>
    public static class AspenChart
    {
        /// <summary>
        /// Gets (or takes over) the session's chart client, registers the callbacks to the socket,
        /// the page and the time-series service, and hands it the login reply so that its core
        /// starts on this connection (its server info, version, time zone, holidays, exchanges).
        /// </summary>
        internal static void InitAspenChartInstance(ServerHandler sh, ValidateResponse sresp)
        {
            ClientSession cs = sh.ClientSession;
            AMChartClient client = AMClientManager.Instance.GetChartClient(cs.ClientID, sh, sh.ClientAppParams);
            client.RegisterChartServerRequest(new ChartRequestDelegate(SendChartRequestToServer));
            client.RegisterChartClientResponse(new ChartResponseDelegate(SendChartResponseToClient));
            client.RegisteServerConStatus(new CheckConStatusDelegate(() => cs.Server != null && cs.Server.ServerSocket != null && cs.Server.ServerSocket.Connected));
            client.RegisterTimeSeriesDataRequest(new ChartRequestTimeSeriesData(SendTimeSeriesRequestToServer));
            client.QuoteHub.RegisterQuoteResponse(new ELNODOR.QuoteAdapter.QuoteResponseDelegate(AspenQuote.SendQuoteResponseToClient));
            cs.AspenChartClient = client;
            // The session's core (and the shared one) finish starting before they take over the login.
            client.WaitForInitComplete();
            client.ValidateLoginCompleted(sresp.Bytes);
        }

        public static void PreProcessLocalDatabase(ClientSession cs)
        {
            if (cs.AspenChartClient != null)
                cs.AspenChartClient.PreProcessLocalDatabase();
        }

        /// <summary>Server replies and notices for the chart core go to its time-series cache.</summary>
        public static void HandleAspenChartMsgWSAndNative(ClientSession cs, MelneRag msg)
        {
            if (cs != null && cs.AspenChartClient != null)
                cs.AspenChartClient.SendToTimeSeriesCache(msg.Bytes, msg.Bytes.Length);
        }

        public static void ProcessAspenChartRequestForWSAndNative(ClientSession cs, BaseChartMessage msg)
        {
            if (cs.AspenChartClient == null)
                return;
            if (msg is AspenChartRequest)
                cs.AspenChartClient.ProcessAspenChartRequest((AspenChartRequest)msg);
            else if (msg is AspenMatrixRequest)
                cs.AspenChartClient.ProcessAspenMatrixRequest((AspenMatrixRequest)msg);
        }

        public static void ProcessConnectionDown(ClientSession cs)
        {
            if (cs != null && cs.AspenChartClient != null)
                cs.AspenChartClient.HandleConnectionLost();
        }

        /// <summary>The chart message as the page reads it: its fields and "$type":"AspenChart".</summary>
        public static string ConvertAspenObjectToJSON(BrareLor.AspenChartMessage msg)
        {
            string strError = null;
            return JSONTools.ObjectToJSON(msg, ref strError, false);
        }

        public static void SetWarrantOrDwExchange(string exchanges)
        {
            AGConfigUtil.setWarrantOrDWExchanges(ToIntList(exchanges));
        }

        public static void SetVolInLotExchange(string exchanges)
        {
            AGConfigUtil.setLotVolumeExchanges(ToIntList(exchanges));
        }

        public static void SetTSSApplicationDataPath(string appDataPath)
        {
            AGConfigUtil.SetTSSApplicationDataPath(appDataPath);
        }

        public static void SetTSSMaxSymbolsPerFile(string value)
        {
            AGConfigUtil.SetTSSSymbolsPerFile(int.Parse(value));
        }

        public static void SetTSSMaxSymbolsInCache(string value)
        {
            AGConfigUtil.SetTSSMaxSymbolsInCache(int.Parse(value));
        }

        public static void SetTSSBarsInCache(string value)
        {
            AGConfigUtil.SetTSSMaxBarsInCache(int.Parse(value));
        }

        /// <summary>"1,5,7" as exchange numbers.</summary>
        static IList<int> ToIntList(string list)
        {
            List<int> ret = new List<int>();
            foreach (string s in list.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                ret.Add(int.Parse(s.Trim()));
            return ret;
        }

        /// <summary>The chart core's own requests go out on the session's socket as they are.</summary>
        static void SendChartRequestToServer(object sender, byte[] msg)
        {
            ServerHandler sh = (ServerHandler)sender;
            if (sh.ServerSocket != null)
                sh.ServerSocket.SendMessage(msg);
        }

        static void SendChartResponseToClient(object sender, BaseChartMessage msg)
        {
            ServerHandler sh = (ServerHandler)sender;
            BrareLor.AspenChartMessage wrapped = new BrareLor.AspenChartMessage();
            wrapped.AspenChartMsg = msg;
            sh.SendDataJsonToNative(sh.ClientSession, wrapped);
        }

        /// <summary>Time-series cache requests (JSON) go to the server as a blackbox request.</summary>
        static void SendTimeSeriesRequestToServer(object sender, string jsonMsg)
        {
            ServerHandler sh = (ServerHandler)sender;
            BlackboxRequest request = new BlackboxRequest();
            request.IsLast = true;
            request.RequestID = Guid.NewGuid().ToString("N");
            request.IsCompress = false;
            request.TypeOfService = INumTypeOfBlackboxMessage.TimeSeriesServiceRequest;
            request.ClientSessionID = sh.ClientSession.ClientID;
            request.Data = jsonMsg;
            sh.ProcessBlackbox(request, false);
        }
    }
}
