using SelreVel.Core.ServerConnection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// Data structure for request sent to quote adapter.
    /// </summary>
    public abstract class BaseQuoteMessage
    {
        protected BaseQuoteMessage()
        { }
    }

    /// <summary>
    /// Data structure for request sent to quote adapter.
    /// </summary>
    public class AspenQuoteRequest : BaseQuoteMessage
    {
        public QuoteCmd CmdType;
        public IList<string> Symbols;
        public IList<int> Fields;
        public bool IsSnapshot;
        /// <summary>
        /// True for GetQRealTime/Excel-style requests. These skip the core-queue clearing in
        /// CoreMainGateway.
        /// </summary>
        public bool FlexRealTime;    // flag for distinguishing GetQRealTime/Excel vs. reg. realtime requests to same server
        /// <summary>
        /// Only used on REMOVE_WATCH_SYMBOL requests. It sends "StopUpdateAll" and may clear the
        /// core queue.
        /// </summary>
        public bool ResetQueue;      // flag for clearing the command queue
    }

    /// <summary>
    /// Data structure for response sent from quote adapter.
    /// </summary>
    public class AspenSymbolResponse : BaseQuoteMessage, IDisposable
    {
        public string Symbol;
        public string State;
        public string ErrorMessage;
        public List<string> QMacroSymbolList;
        public string MsgType;

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The list is cleared before it is released, so other holders of the same list also see it
        /// empty after Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.QMacroSymbolList != null)
                    {
                        this.QMacroSymbolList.Clear();
                    }
                }

                this.QMacroSymbolList = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }

    /// <summary>
    /// Data structure for response sent from quote adapter.
    /// </summary>
    public class AspenQuoteDataResponse : BaseQuoteMessage
    {
        public string Symbol;
        public Dictionary<int, string> UpdatedFieldValuePairs;

        #region Dispose Support
        private bool disposedValue = false;

        /// <summary>
        /// After Dispose, UpdatedFieldValuePairs is null. Readers must copy values before the
        /// message is disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this.UpdatedFieldValuePairs != null)
                    {
                        UpdatedFieldValuePairs.Clear();
                    }
                }

                this.UpdatedFieldValuePairs = null;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }

    /// <summary>
    /// Work item wrapping a quote request for queued processing.
    /// </summary>
    class QuoteWorkItem
    {
        public AspenQuoteRequest RqstInfo;
        /// <summary>
        /// Always set to false in ProcessAspenQuoteRequest.
        /// </summary>
        public bool ExternalFlag;
        public ExtConGateway ServerMgr;
    }
}
