/*
 * Receives matrix requests, wraps each one in a MatrixWorkItem and dispatches it by request type
 * and command to AMMatrixManager, which starts or stops watching a matrix's symbols. AMMatrixHub
 * owns both the manager and a CoreMainGateway. The gateway can instead queue a request on the
 * client's core delegate queue, and that queue's callback runs the same dispatch method unless the
 * gateway has been marked disposed. Cleanup, which the finalizer also runs, marks the gateway
 * disposed and drops it.
 */
using System;
using SelreVel.Charts.DataModels;
using SelreVel.Core.API.TSC;
using SelreVel.Core.ServerConnection;
using Newtonsoft.Json;
using ELNODOR.ChartAdapter;
using ELNODOR.ChartAdapter.Message;

namespace ELNODOR.MatrixAdapter
{
	/// <summary>
	/// Bundles one request with the server gateway read from the client when the item is built.
	/// </summary>
	internal class MatrixWorkItem
	{
		public AspenMatrixRequest RqstInfo;
        public bool ExternalFlag;
		public ExtConGateway ServerMgr;
	}
	
	public class AMMatrixHub
	{
		protected readonly AMClient _client;
		private AMMatrixManager _matrixMgr;
		private object _caller;
        private CoreMainGateway _coreGateway = null;

		/// <summary>
		/// sessID is not stored. The gateway is created before the manager, and both keep a back
		/// reference to this hub.
		/// </summary>
		public AMMatrixHub(String sessID, Object caller, AMClient client, AMChartClient chartClient)
		{
			this._client = client;
			this._caller = caller;
			this._coreGateway = new CoreMainGateway(this);
			this._matrixMgr = new AMMatrixManager(this, chartClient);
		}

		~AMMatrixHub()
		{
			this.Cleanup();
		}

		/// <summary>
		/// Exceptions from Dispose are swallowed. The field is nulled, so a second call does
		/// nothing, for example when the finalizer runs after an explicit call.
		/// </summary>
		internal void Cleanup()
		{
			try
			{
				if (this._coreGateway != null)
				{
					_coreGateway.Dispose();
					_coreGateway = null;
				}
			}
			catch (Exception)
			{
			}
		}
        
		internal ExtConGateway ServMgr
		{
			get
			{
				return this._client.ServMgr;
			}
		}

		internal AMClient Client
		{
			get
			{
				return this._client;
			}
		}

		internal AMMatrixManager MatrixManager
		{
			get
			{
				return this._matrixMgr;
			}
		}

		/// <summary>
		/// Handles the request synchronously on the calling thread, not through the gateway's
		/// queue, and then blocks the caller for two seconds before returning.
		/// </summary>
		public void ProcessAspenMatrixRequest(AspenMatrixRequest rqst)
		{
            MatrixWorkItem workitem = new MatrixWorkItem();
			workitem.RqstInfo = rqst;
            workitem.ExternalFlag = false;
			workitem.ServerMgr = ServMgr;

            ProcessAspenMatrixRequestCallback(workitem);

            System.Threading.Thread.Sleep(2000);
		}

		/// <summary>
		/// Takes an Object so it can serve as a queued callback's work item, and a non-null object
		/// of another type makes the cast throw. Ghost requests and study-template requests both
		/// map INIT_SYMBOL_REQUEST to starting a watch and CLEAR_ALL_SYMBOL to ending it. Any other
		/// request type or command is ignored, and the result is always null.
		/// </summary>
		internal Object ProcessAspenMatrixRequestCallback(Object workitem)
		{
			MatrixWorkItem mwi = (MatrixWorkItem)workitem;
            if (mwi == null || mwi.RqstInfo == null)
            {
                return null;
            }

			if (mwi.RqstInfo is AspenMatrixGhostRequest)
			{
				AspenMatrixGhostRequest rqst = mwi.RqstInfo as AspenMatrixGhostRequest;
				switch (rqst.CmdType)
				{
					case MatrixCmd.INIT_SYMBOL_REQUEST:
						this._matrixMgr.StartWatchingSymbols(rqst);
						break;
					case MatrixCmd.CLEAR_ALL_SYMBOL:
						this._matrixMgr.EndWatchingSymbols(rqst);
						break;
				}
			}
			else if (mwi.RqstInfo is AspenMatrixStudyTemplateRequest)
			{
				AspenMatrixStudyTemplateRequest rqst = mwi.RqstInfo as AspenMatrixStudyTemplateRequest;
				switch (rqst.CmdType)
				{
					case MatrixCmd.INIT_SYMBOL_REQUEST:
						this._matrixMgr.StartWatchingSymbols(rqst);
						break;
					case MatrixCmd.CLEAR_ALL_SYMBOL:
						this._matrixMgr.EndWatchingSymbols(rqst);
						break;
				}
			}
                       
			return null;
		}
	}

    /// <summary>
    /// Posts work onto the client's core delegate queue and passes itself as the sender, so the
    /// callback can see whether it was disposed in the meantime.
    /// </summary>
    class CoreMainGateway : SelreVel.Core.API.Util.IAspenDisposable, IDisposable
    {
        private SelreVel.Core.API.Util.DQDelegate coreMatrixRequestDelegate;

        private AMMatrixHub _matrixHub;
        private Boolean isDisposed;

        public CoreMainGateway(AMMatrixHub matrixHub)
        {
            this._matrixHub = matrixHub;
            coreMatrixRequestDelegate = new SelreVel.Core.API.Util.DQDelegate(ProcessMatrixRequestOnCoreThreadCallback);
        }

        public void ProcessAspenMatrixRequest(Object rqst)
        {
            if (_matrixHub != null && !this.isDisposed)
            {
                // Nothing is queued after Dispose has run. The request object is handed through
                // unchanged as the callback's work item.
                _matrixHub.Client.CoreMain.CoreDQ.Enqueue(coreMatrixRequestDelegate, this, rqst);
            }
        }

        public void ProcessMatrixRequestOnCoreThreadCallback(SelreVel.Core.API.Util.IAspenDisposable sender, object workitem)
        {
            // Disposal is checked again when the item runs, because Dispose may have been called
            // after the item was queued.
            if (_matrixHub != null && !sender.IsDisposed)
            {
                _matrixHub.ProcessAspenMatrixRequestCallback(workitem);
            }
        }

        public Boolean IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }

        /// <summary>
        /// Only sets the flag and releases nothing. Items already queued are dropped when their
        /// callback runs.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;
        }
    }

    /// <summary>
    /// Dispose has an empty body. The manager wraps its response handling in a using block over an
    /// instance of this class.
    /// </summary>
    public class ResponseElementDispose : IDisposable {
        public void Dispose() {            
        }
    }
}
