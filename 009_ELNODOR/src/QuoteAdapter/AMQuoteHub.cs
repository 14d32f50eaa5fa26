/*
 * Serves one client session for quote requests. It wraps each request in a QuoteWorkItem and runs
 * it either on the core main thread, through CoreMainGateway's queue, or on the client's work-item
 * group. There it is dispatched by command type to AMQuoteManager. Responses return through the
 * registered callback together with the caller object. Disposing the gateway stops further
 * enqueueing, and requests already queued are then skipped when their turn comes.
 */
using System;
using System.Collections.Generic;
using NORRORIX;
using ELNODOR.ChartAdapter;
using SelreVel.Core.ServerConnection;
using SelreVel.Core.API.Util;

namespace ELNODOR.QuoteAdapter
{
    /// <summary>
    /// Class to hold the QuoteManager for a given Session.
    /// </summary>
    public class AMQuoteHub
    {
        #region Members
        /// <summary>
        /// Source of ServMgr, Wig and CoreMain, which routing and cache commands depend on.
        /// </summary>
        protected readonly AMClient _client;

        /// <summary>
        /// Manager recording watching symbols and its handling of the server
        /// </summary>
        private AMQuoteManager _quoteMgr;

        /// <summary>
        /// Caller's object for data response callback
        /// </summary>
        private object _caller;

        private CoreMainGateway _coreGateway;
        /// <summary>
        /// callback for returning the quote response
        /// </summary>
        private QuoteResponseDelegate _quoteResponseCB;

        #endregion

        #region Constructor
        private AMQuoteHub() { }

        public AMQuoteHub(string sessID, Object caller, AMClient client)
        {
            this._client = client;
            this._caller = caller;
            // Both the gateway and the manager hold this hub, which is how they reach the client
            // and the response callback.
            _coreGateway = new CoreMainGateway(this);
            _quoteMgr = new AMQuoteManager(this);
        }

        /// <summary>
        /// The finalizer only disposes the gateway; the manager is left alone.
        /// </summary>
        ~AMQuoteHub()
        {
            Cleanup();
        }

        /// <summary>
        /// Performs cleanup of any pending work items.
        /// </summary>
        internal void Cleanup()
        {
            // Exceptions are swallowed so that Cleanup cannot throw, including when it runs from
            // the finalizer.
            try
            {
                if (_coreGateway != null)
                {
                    _coreGateway.Dispose();
                    // Once this is null, later requests fall through to the work-item path, if Wig
                    // is available.
                    _coreGateway = null;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Properties

        internal ExtConGateway ServMgr
        {
            get { return _client.ServMgr; }
        }

        internal AMClient Client
        {
            get { return _client; }
        }

        #endregion

        #region External Methods

        /// <summary>
        /// Replaces any earlier callback; only one is held at a time.
        /// </summary>
        public void RegisterQuoteResponse(QuoteResponseDelegate quoteCallback)
        {
            this._quoteResponseCB = quoteCallback;
        }

        public List<string> GetWatchedSymbols()
        {
            return _quoteMgr.GetWatchedSymbol();
        }

        public void ProcessAspenQuoteRequest(AspenQuoteRequest rqst)
        {
            
            QuoteWorkItem workItem = new QuoteWorkItem();
            workItem.RqstInfo = rqst;
            workItem.ExternalFlag = false;
            workItem.ServerMgr = ServMgr;

            // Requests go to the core thread only when the server manager asks for it and the
            // gateway is still there. With no gateway and no Wig, the request is dropped silently.
            if (ServMgr.UseCoreMainThread &&
                _coreGateway != null)
            {
                _coreGateway.ProcessAspenQuoteRequest(workItem);
            }
            else if (_client.Wig != null)
            {
                _client.Wig.QueueWorkItem(new NORRORIX.Threading.WorkItemCallback(ProcessAspenQuoteRequestCallback), workItem);
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Without a registered callback, messages are discarded.
        /// </summary>
        internal void SendDataResponseToClient(BaseQuoteMessage msg)
        {
            if (_quoteResponseCB != null)
            {
                _quoteResponseCB(_caller, msg);
            }
        }

        /// <summary>
        /// Always returns null, which the work-item callback signature requires. A workitem of
        /// another type throws on the direct cast, while a null workitem or one with no request is
        /// ignored.
        /// </summary>
        internal object ProcessAspenQuoteRequestCallback(object workitem)
        {
            QuoteWorkItem myWorkItem = (QuoteWorkItem)workitem;
            if (myWorkItem == null || myWorkItem.RqstInfo == null)
            {
                return null;
            }

            AspenQuoteRequest myRqstInfo = myWorkItem.RqstInfo;
            
            switch (myRqstInfo.CmdType)
            {
                case QuoteCmd.INIT_WATCH_SYMBOL:
                    this._quoteMgr.StartWatchingSymbols(
                        myRqstInfo.Symbols, 
                        myRqstInfo.Fields, 
                        myRqstInfo.IsSnapshot,
                        myRqstInfo.FlexRealTime);
                    break;
                case QuoteCmd.ADD_WATCH_SYMBOL:
                    this._quoteMgr.AddWatchingSymbols(
                        myRqstInfo.Symbols, 
                        myRqstInfo.Fields,
                        myRqstInfo.IsSnapshot,
                        myRqstInfo.FlexRealTime);
                    break;
                case QuoteCmd.REMOVE_WATCH_SYMBOL:
                    // Snapshot removals go to EndSnapshotSymbols, and real-time removals take the
                    // cache-command path.
                    if (myRqstInfo.IsSnapshot)
                    {
                        this._quoteMgr.EndSnapshotSymbols(
                            myRqstInfo.Symbols, 
                            myRqstInfo.Fields, 
                            true); // see details in callee's definition
                    }
                    else
                    {
                        if (myRqstInfo.ResetQueue)
                        {
                            // With ResetQueue set, the cache gets "StopUpdateAll" before the
                            // symbols are unwatched.
                            _client.CoreMain.CommandToCache("StopUpdateAll");
                        }

                        this._quoteMgr.EndWatchingSymbols(myRqstInfo.Symbols, myRqstInfo.Fields);
                        // Sent after EndWatchingSymbols returns, so the flush follows the
                        // manager's removal.
                        _client.CoreMain.CommandToCache("FlushStopUnwatchedSymbols");
                    }
                    break;
                // Ends every watch with no arguments, then sends the same flush; any other command
                // type does nothing.
                case QuoteCmd.CLEAR_ALL_WATCH_SYMBOL:
                    this._quoteMgr.EndWatchingSymbols();
                    _client.CoreMain.CommandToCache("FlushStopUnwatchedSymbols");
                        
                    break;
            }

            return null;
        }

        #endregion
    }

    class CoreMainGateway : IAspenDisposable, IDisposable
    {
        /// <summary>
        /// Built once and reused for every enqueue.
        /// </summary>
        DQDelegate coreQuoteRequestDelegate;

        AMQuoteHub _quoteHub;
        bool isDisposed;

        public CoreMainGateway(AMQuoteHub quoteHub)
        {
            this._quoteHub = quoteHub;
            coreQuoteRequestDelegate = new DQDelegate(ProcessQuoteRequestOnCoreThreadCallback);
        }

        public void ProcessAspenQuoteRequest(object rqst)
        {
            if (_quoteHub != null &&
                !isDisposed)
            {
                // Clearing drops every pending entry on the core queue, not only this gateway's
                // quote requests. Requests flagged FlexRealTime never clear it.
                if (!((QuoteWorkItem)rqst).RqstInfo.FlexRealTime &&
                    ((QuoteWorkItem)rqst).RqstInfo.ResetQueue) // enforce cleanup when getting a remove request
                {
                    _quoteHub.Client.CoreMain.CoreDQ.Clear();
                }

                // Passes itself as the sender, so the callback checks this gateway's disposed flag
                // when the item actually runs.
                _quoteHub.Client.CoreMain.CoreDQ.Enqueue(coreQuoteRequestDelegate, this, rqst);
            }
        }

        public void ProcessQuoteRequestOnCoreThreadCallback(IAspenDisposable sender, object workitem)
        {
            // Items queued before Dispose are skipped here rather than removed from the queue.
            if (_quoteHub != null &&
                !sender.IsDisposed)
            {
                _quoteHub.ProcessAspenQuoteRequestCallback(workitem);
            }
        }

        #region IAspenDisposable Members

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Dispose()
        {
            // Only sets the flag; nothing else is released.
            isDisposed = true;
        }

        #endregion
    }
}
