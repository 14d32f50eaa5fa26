using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using SelreVel.Logging;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.asapServerResp;

namespace SelreVel.Core.API.XTicker {
    /// <summary>
    /// Provides an interface to manage the status of a specific XTicker
    /// </summary>
    public class XTickerHandler : IAspenDisposable, IDisposable {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public delegate void XTickerUpdateEventHandler(object sender, XTickerEventArgs e);
        public delegate void PredefXTickerEventHandler(object sender, ICollection<String> result);

        private XTickerUpdateEventHandler xtickerUpdateEventHandler;
        private PredefXTickerEventHandler predefXTickerHandler;
        private DQDelegate RequestFieldsDelegate = null;
        private DQDelegate RequestPredefsDelegate = null;
        private DQDelegate OnXTickerNoticeDelegate = null;
        private DQDelegate OnXTickerResponseDelegate = null;
        private DQDelegate OnPredefXTickerResponseDelegate = null;
        private int handlerID = 0;
        /// <summary>
        /// The counter is shared by all handlers. Interlocked.Increment keeps ids unique across
        /// threads. The first handler gets 2 because the counter starts at 1.
        /// </summary>
        static private int NextXTickerId = 1;
        private CoreMain coreMain = null;
        private DispatcherObject objectToNotify = null;
        private int xtickerID;
        private bool isDisposed = false;


        /// <summary>
        /// "Public" version.  Calls the "private" constructor with the default coreMain instance.
        /// <seealso cref="Main.CoreMain"/>
        /// </summary>
        /// <param name="xtickerUpdateEventHandler">Update handler, will be invoked when xticker updates are received</param>
        /// <param name="predefXTickerHandler">Predefined set handler, will be invoked when xticker performs to
        /// predefined set of xtikcerIDs is received</param>
        public XTickerHandler(XTickerUpdateEventHandler xtickerUpdateEventHandler, PredefXTickerEventHandler predefXTickerHandler, DispatcherObject objectToNotify)
            : this(UberMgr.Instance.CoreMain, xtickerUpdateEventHandler, predefXTickerHandler, objectToNotify) {
        }

        /// <summary>
        /// "Private" version.  For now we must call it with coreMain as parameter.  eventaully, we
        /// should keep a static reference to the most recently created coreMain, so we don't have to pass it.
        /// </summary>
        /// <param name="coreMain">Core library instance containing this handler, also used
        /// to add the newly created XTickerHandler object to the list of handlers.</param>
        /// <param name="xtickerUpdateEventHandler">Update handler, will be invoked when xticker updates are received</param>
        /// <param name="predefXTickerHandler">Predefined set handler, will be invoked when xticker performs to
        /// predefined set of xtikcerIDs is received</param>
        public XTickerHandler(CoreMain coreMain, XTickerUpdateEventHandler xtickerUpdateEventHandler, PredefXTickerEventHandler predefXTickerHandler, DispatcherObject objectToNotify) {
            this.coreMain = coreMain;
            this.objectToNotify = objectToNotify;
            this.xtickerUpdateEventHandler = xtickerUpdateEventHandler;
            this.predefXTickerHandler = predefXTickerHandler;
            // Runs directly, not through CoreDQ, so the handler is registered before the
            // constructor returns.
            this.DoInitialize(this, null);
        }

        /// <summary>
        /// Assigns this handler a unique identification number, and registers it
        /// with the given CoreMain
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">Unused</param>
        private void DoInitialize(object sender, object parms) {
            // Any exception is only logged, so a handler can finish construction without its
            // delegates or its registration.
            try {
                handlerID = Interlocked.Increment(ref NextXTickerId);
                // Each delegate is created once, so the same instance is both enqueued and handed
                // out by the properties below.
                this.RequestFieldsDelegate = new DQDelegate(this.DoRequestFields);
                this.RequestPredefsDelegate = new DQDelegate(this.DoRequestPredefs);
                this.OnXTickerNoticeDelegate = new DQDelegate(this.OnXTickerNotice);
                this.OnXTickerResponseDelegate = new DQDelegate(this.OnXTickerResponse);
                this.OnPredefXTickerResponseDelegate = new DQDelegate(this.OnPredefXTickerResponse);
                coreMain.MyCacheMsgHandler.RegisterXTickerHandler(this);
            } catch (Exception e) {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Submits a subscription request for the given XTicker data.  Will invoke the XTickerEventHandler
        /// that was supplied in the constructor.
        /// </summary>
        /// <param name="fields">The XTickerFields the caller is interested in</param>
        public void RequestFields(XTickerFields fields) {
            if (log.IsDebugEnabled) {
                log.Debug("RequestFields called with fields " + fields);
            }
            // Returns at once. The request is sent later from the CoreDQ queue, and the
            // subscription id only arrives with OnXTickerResponse.
            coreMain.CoreDQ.Enqueue(this.RequestFieldsDelegate, this, fields);
        }

        /// <summary>
        /// Enqueued method that actually makes the request
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">XTickerFields object to be requested</param>
        private void DoRequestFields(IAspenDisposable sender, object parms) {
            try {
                // Dispose can run between enqueueing and this call; the check keeps a disposed
                // handler from sending.
                if (this.isDisposed) return;
                XTickerFields fields = (XTickerFields)parms;
                // The request comes back as resp.Rqst in OnXTickerResponse, which reads its flags
                // to spot a cancel.
                GetXTickerRqst rqst = new GetXTickerRqst(fields.XTickerID, (int)fields.Flags, fields.CTimer, fields.ITimer, fields.RTimer, fields.Type, fields.Inlist, this);
                coreMain.CMSendMsgToServer(rqst);
            } catch (Exception e) {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Makes a request for the predefined XTickerID set.  Will return all currently defined XTickerIDs on
        /// the given asap gateway with the predefined flag set.  Invokes the supplied PredefXTickerEventHandler.
        /// </summary>
        public void RequestPredefs() {
            if (log.IsDebugEnabled) {
                log.Debug("RequestPredefs called");
            }
            // Returns at once; the result reaches predefXTickerHandler only through
            // OnPredefXTickerResponse.
            coreMain.CoreDQ.Enqueue(this.RequestPredefsDelegate, this, null);
        }

        /// <summary>
        /// Enqueued method that actually makes the request
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">Unused</param>
        private void DoRequestPredefs(IAspenDisposable sender, object parms) {
            try {                
                if (this.isDisposed) return;
                GetPredefXTicker rqst = new GetPredefXTicker(this);
                coreMain.CMSendMsgToServer(rqst);
            } catch (Exception e) {
                log.Error(e, e);
            }
        }

        /// <summary>
        /// Used to invoke one of the object's delegates in the user's UI thread.
        /// </summary>
        /// <param name="theDelegate">The delegate to be invoked</param>
        /// <param name="parms">Arguments to the delegate</param>
        private void InvokeControlDelegate(Delegate theDelegate, object[] parms) {            
            // BeginInvoke does not wait. The user callback runs later on the dispatcher thread of
            // objectToNotify, which must have been supplied. Calls already queued still run after
            // Dispose.
            objectToNotify.Dispatcher.BeginInvoke(theDelegate, DispatcherPriority.Normal, parms);           
        }

        /// <summary>
        /// Enqueued method that builds and validate an XTicker Update notice from the server.  If the notice is applicable to this handler,
        /// invokes the XTickerEventHandler with the newly created XTickerEventArgs
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">XTickerNotice object describing the XTicker updates</param>
        private void OnXTickerNotice(IAspenDisposable sender, Object parms) {
            if (this.isDisposed) return;
            XTickerNotice notice = (XTickerNotice)parms;
            foreach (XTickerNotice.TickerPacket xtickerPkt in notice.getData()) {
                // Only packets for the id stored by OnXTickerResponse are delivered. Each matching
                // packet raises its own event with a fresh XTickerData.
                if (xtickerPkt.xtickerID == this.xtickerID) {
                    XTickerData xtickerData = new XTickerData(xtickerPkt.inum);
					foreach (XTickerNotice.TickerData tickerDataElement in xtickerPkt.tickerDataCollection) {
						xtickerData.addNotice(tickerDataElement);
					}
					
					XTickerEventArgs xtickerEventArgs = new XTickerEventArgs(xtickerData);
                    this.InvokeControlDelegate(xtickerUpdateEventHandler, new object[] { this, xtickerEventArgs });
                }

            }
        }

        /// <summary>
        /// Enqueued method that processes response to a subscription request made with RequestFields method above.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">Raw response to a xticker subscription request</param>
        private void OnXTickerResponse(IAspenDisposable sender, Object parms) {
            if (this.isDisposed) return;
            GetXTickerResp resp = (GetXTickerResp)parms;
            // A failed response leaves the stored id unchanged.
            if (!resp.wasSuccessful()) {
                return;
            }

            // The response to a cancel resets the id to 0. Later notices then no longer match, and
            // Dispose sends no second cancel.
            if ((((GetXTickerRqst)resp.Rqst).Flags & (int)XTickerFields.xtickerFlags.GT_DELETE) != 0) {
                this.xtickerID = 0;
                return;
            }

            // From here on, notices are filtered against this id. A later successful subscription
            // replaces it.
            this.xtickerID = resp.XTickerID;
        }

        /// <summary>
        /// Enqueued method that processes response to predefined XTicker set request made with RequestPredefs method above.
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="parms">Raw response to a xticker subscription request</param>
        private void OnPredefXTickerResponse(IAspenDisposable sender, Object parms) {
            if (this.isDisposed) return;
            GetPredefXTickerResp resp = (GetPredefXTickerResp)parms;
            if (!resp.wasSuccessful()) {
                return;
            }

            // The predefined set is handed to the user callback on the dispatcher thread, not on
            // the queue thread.
            this.InvokeControlDelegate(this.predefXTickerHandler, new object[] { this, resp.getPredefinedSet() });
        }

        /// <summary>
        /// Called by communication mechanism of this library, allowing an xticker notice
        /// to be enqueued properly.
        /// </summary>
        internal DQDelegate XTickerNoticeDelegate {
            // The same instance is returned every time. It is null until DoInitialize has set it.
            get { return this.OnXTickerNoticeDelegate; }
        }

        /// <summary>
        /// Called by communication mechanism of this library, allowing an xticker subscription
        /// response to be enqueued properly.
        /// </summary>
        internal DQDelegate XTickerResponseDelegate {
            get { return this.OnXTickerResponseDelegate; }
        }

        /// <summary>
        /// Called by communication mechanism of this library, allowing an predef xticker set response
        /// to be enqueued properly.
        /// </summary>
        internal DQDelegate PredefXTickerResponseDelegate {
            get { return this.OnPredefXTickerResponseDelegate; }
        }

        /// <summary>
        /// The unique ID of this xticker handler
        /// </summary>
        internal int ID {
            get { return this.handlerID; }
        }

        /// <summary>
        /// Unregisters this XTickerHandler from the coreMain list of handlers, sending a message to the
        /// server to drop any existing subscriptions.
        /// </summary>
        public void Dispose() {            
            // The flag is set first, so repeat calls and already-queued work return early.
            if (this.isDisposed) return;            
            this.isDisposed = true;
            //must send a cancel to the server
            if (this.xtickerID > 0) {
                GetXTickerRqst rqst = new GetXTickerRqst(this.xtickerID, (int)XTickerFields.xtickerFlags.GT_DELETE, 0, 0, 0, 0, null, this);
                coreMain.CMSendMsgToServer(rqst);
            }
            this.coreMain.MyCacheMsgHandler.DeregisterXTickerHandler(this);
        }

        public bool IsDisposed
        {
            get
            {
                return this.isDisposed;
            }
        }
    }
}
