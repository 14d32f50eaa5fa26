using System;
using System.Collections.Generic;
using BrareLor;
using ELNODOR.QuoteAdapter;

namespace mellaRex
{
    /// <summary>
    /// Quotes through the chart core's quote hub (ELNODOR AMQuoteHub) instead of the
    /// ServerHandler's own instruments, used when the page sets dk_actualshare.
    /// </summary>
    public static class AspenQuote
    {
        public static bool UseActualShare = false;

        /// <summary>Turns the page's quote message into a quote-hub request for the session.</summary>
        public static void ProcessQuoteRequest(ClientSession cs, BaseAspenMessage msg)
        {
            if (cs.AspenChartClient == null)
                return;
            AspenQuoteRequest rqst = new AspenQuoteRequest();
            if (msg is RegisterQuoteSymbol)
            {
                RegisterQuoteSymbol reg = (RegisterQuoteSymbol)msg;
                rqst.CmdType = QuoteCmd.ADD_WATCH_SYMBOL;
                rqst.Symbols = reg.symbol;
                rqst.Fields = ToFieldIds(cs, reg.FieldPositionIDPair);
                rqst.IsSnapshot = reg.IsSnapshot;
                rqst.FlexRealTime = !reg.DisableFlexRealTime;
            }
            else if (msg is UnRegisterSymbol)
            {
                UnRegisterSymbol unreg = (UnRegisterSymbol)msg;
                rqst.CmdType = QuoteCmd.REMOVE_WATCH_SYMBOL;
                rqst.Symbols = unreg.Symbol;
                rqst.Fields = ToFieldIds(cs, unreg.FieldPositionIDPair);
                rqst.IsSnapshot = unreg.IsSnapshot;
            }
            else if (msg is ClearAllRegisterQuoteSymbol)
            {
                rqst.CmdType = QuoteCmd.CLEAR_ALL_WATCH_SYMBOL;
            }
            else if (msg is GetSymbolRequest)
            {
                // A lookup is a snapshot watch of the one symbol; its state comes back as a
                // GetSymbolResponse.
                rqst.CmdType = QuoteCmd.ADD_WATCH_SYMBOL;
                rqst.Symbols = new List<string> { ((GetSymbolRequest)msg).Symbol };
                rqst.IsSnapshot = true;
            }
            else
                return;
            cs.AspenChartClient.QuoteHub.ProcessAspenQuoteRequest(rqst);
        }

        public static List<string> GetWatchedSymbol(ClientSession cs)
        {
            if (cs == null || cs.AspenChartClient == null)
                return new List<string>();
            return cs.AspenChartClient.QuoteHub.GetWatchedSymbols();
        }

        /// <summary>The page's DW suffixes: a JSON object of field name to suffix.</summary>
        public static void SetDwSuffix(string suffixes)
        {
            string strError = "";
            foreach (KeyValuePair<string, string> item in JSONTools.JSONToObjectNoType(suffixes, ref strError))
                ExtSymbolSuffix.Instance.SetSuffixExtension(item.Key, item.Value);
        }

        /// <summary>
        /// Quote-hub answers for the page: field updates join the quote table the page's poll
        /// drains (as NotifyQuoteSymbol, field ids "000"), symbol states become GetSymbolResponse.
        /// </summary>
        internal static void SendQuoteResponseToClient(object sender, BaseQuoteMessage resp)
        {
            ServerHandler sh = (ServerHandler)sender;
            if (resp is AspenQuoteDataResponse)
            {
                AspenQuoteDataResponse data = (AspenQuoteDataResponse)resp;
                foreach (KeyValuePair<int, string> field in data.UpdatedFieldValuePairs)
                    sh.AddFieldToQuoteTable(data.Symbol, field.Key.ToString("000"), field.Value);
            }
            else if (resp is AspenSymbolResponse)
            {
                AspenSymbolResponse state = (AspenSymbolResponse)resp;
                GetSymbolResponse rs = new GetSymbolResponse();
                rs.LookupSymbol = state.Symbol;
                rs.MsgType = state.MsgType;
                rs.ErrorMessage = state.ErrorMessage;
                rs.ErrorCode = state.State == SelreVel.Core.API.Instruments.InstState.NotFound.ToString() || state.State == "NOT_FOUND" ? 107 : 0;
                if (state.QMacroSymbolList != null)
                    rs.Symbols.AddRange(state.QMacroSymbolList);
                else
                    rs.Symbols.Add(state.Symbol);
                sh.SendDataJsonToNative(sh.ClientSession, rs);
            }
        }

        /// <summary>The page's field mask (FieldPositionIDPair) as field ids; null means the default fields.</summary>
        static IList<int> ToFieldIds(ClientSession cs, string fieldPositionIDPair)
        {
            if (fieldPositionIDPair == null)
                return null;
            List<int> ids = new List<int>();
            Dictionary<char, char> pairs = new Dictionary<char, char>();
            cs.Server.AddTempField(fieldPositionIDPair, ref pairs);
            cs.Server.ConvertAsciiToID(ref ids, ref pairs);
            return ids;
        }
    }
}
