/*
 * Connects one UI consumer to the news traffic of a CoreMain. The constructor registers with the
 * cache message handler, waits for the core to finish initializing and subscribes to connection
 * events, which open or close the news service. Outgoing byte requests are queued on the core
 * queue and sent only once a client ID has been set. Incoming notices and responses are handed to
 * the consumer's callbacks on its Dispatcher. Dispose stops further callbacks and deregisters from
 * the cache message handler.
 */
using System;
using System.Windows.Threading;

using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Msg.asapNotice;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Summary description for ThaiNewsHandler.
    /// </summary>
    public sealed class ThaiNewsHandler : IAspenDisposable
    {
        private static readonly Logging.ILog log = Logging.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Interlocked.Increment returns the value after incrementing, so the first handler gets ID
        /// 2.
        /// </summary>
        private static int NextNewsHandlerId = 1;

        /// <summary>
        /// These public fields are read each time a message is dispatched, so replacing one changes
        /// where later messages go.
        /// </summary>
        public ThaiNewsNoticeEventHandler    noticeHandler;
        public ThaiNewsResponseEventHandler  responseHandler;

        private      DQDelegate RequestDelegate;
        private      DQDelegate OnNewsNoticeDelegate;
        private      DQDelegate OnNewsResponseDelegate;

        private CoreMain coreMain;
        private int      id;
        private bool     isDisposed;
        /// <summary>
        /// Incremented before each send, so the first request goes out with sequence number 2.
        /// </summary>
        private int      seqNum;
        /// <summary>
        /// Stays -1 until TQClientID is set; DoRequest drops every request while it is negative.
        /// </summary>
        private int      tqClientID;
        private DispatcherObject objectToNotify;

        public ThaiNewsHandler(DispatcherObject         objectToNotify,
                               ThaiNewsNoticeEventHandler noticeHandler,
                               ThaiNewsResponseEventHandler responseHandler)
            : this(UberMgr.Instance.CoreMain, objectToNotify, noticeHandler, responseHandler)
        {

        }

        public ThaiNewsHandler(CoreMain coreMain,
                               DispatcherObject         objectToNotify,
                               ThaiNewsNoticeEventHandler noticeHandler,
                               ThaiNewsResponseEventHandler responseHandler)
        {
            this.coreMain = coreMain;

            // Init the delegates:
            this.initMessageDelegates(new DQDelegate(this.OnNewsNotice),
                                      new DQDelegate(this.OnNewsResponse));

            this.RequestDelegate = new DQDelegate(this.DoRequest);

            this.noticeHandler      = noticeHandler;
            this.responseHandler    = responseHandler;
            this.objectToNotify     = objectToNotify;

            this.id             = System.Threading.Interlocked.Increment(ref ThaiNewsHandler.NextNewsHandlerId);
            this.tqClientID     = -1;
            this.seqNum         = 1;

            // Registration happens before the connection events are hooked up, so the cache
            // message handler already knows this handler when the first connection event arrives.
            this.coreMain.MyCacheMsgHandler.RegisterThaiNewsHandler(this);
            this.InitializeConnectionInfo();
        }

        private void initMessageDelegates(DQDelegate OnNewsNoticeDelegate,
                                          DQDelegate OnNewsResponseDelegate)
        {
            this.OnNewsNoticeDelegate = OnNewsNoticeDelegate;
            this.OnNewsResponseDelegate = OnNewsResponseDelegate;
        }

        private void InitializeConnectionInfo()
        {
            // Polls every 10 ms with no timeout, so a constructor called before the core is
            // initialized blocks its thread until it is.
            while (!this.coreMain.Initialized)
            {
                System.Threading.Thread.Sleep(10);
            }

            DQDelegate connChangedDelegate = new DQDelegate(this.OnConnectionChanged);
            // One callback serves both events, so a connection change or new connection info each
            // re-evaluate whether the service is open.
            this.coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.CONNECTION, connChangedDelegate);
            this.coreMain.GlobalEvents.Register(this, GlobalEvents.EventVals.CONNECTION_INFO, connChangedDelegate);
        }

        private void OnConnectionChanged(System.Object sender, System.Object parms)
        {
            // Validated connection info opens the service and a lost connection closes it; a
            // connection that is up but not yet validated does nothing.
            if (this.coreMain.ConInfo.Validated)
            {
                this.coreMain.MyCacheMsgHandler.DoTQOpenService(this);
            }
            else if (!this.coreMain.Connected)
            {
                this.coreMain.MyCacheMsgHandler.DoTQCloseService(this);
            }
        }

        private void InvokeControlDelegate(Delegate theDelegate, System.Object[] parms)
        {
            // BeginInvoke runs the callback asynchronously on objectToNotify's Dispatcher at
            // Normal priority, passing this handler and the payload as arguments.
            objectToNotify.Dispatcher.BeginInvoke(theDelegate, DispatcherPriority.Normal, parms);
        }

        private void OnNewsNotice(IAspenDisposable sender, System.Object parms)
        {
            // A message queued before Dispose but delivered after it is dropped here.
            if (isDisposed)
            {
                return;
            }

            ThaiNewsNotice theData =
                parms as ThaiNewsNotice;

            if (log.IsDebugEnabled)
                log.Debug("Got news notice: " + theData.ToDebugString());

            InvokeControlDelegate(this.noticeHandler, new object[] { this, theData.getNoticeData() });

            return;
        }

        private void OnNewsResponse(IAspenDisposable sender, System.Object parms)
        {
            if (isDisposed)
            {
                return;
            }

            ThaiNewsResp theData =
                parms as ThaiNewsResp;

            if (log.IsDebugEnabled)
                log.Debug("Got news response: " + theData.ToDebugString());

            InvokeControlDelegate(this.responseHandler, new object[] {this, theData.getResponseData()});

            return;
        }

        public int TQClientID
        {
            get { return tqClientID; }
            set { tqClientID = value; }
        }

        public void SendRequest(byte[] msg)
        {
            if (log.IsDebugEnabled)
                log.Debug("RequestStoryID called with msg " + msg.Length.ToString());

            // Queues the raw bytes for DoRequest instead of sending them here, with this handler
            // as the sender.
            coreMain.CoreDQ.Enqueue(this.RequestDelegate, this, msg);
        }

        private void DoRequest(IAspenDisposable sender, System.Object parms)
        {
            try
            {
                if (isDisposed)
                {
                    return;
                }

                // A request made while TQClientID is negative is discarded, not kept for later.
                if (this.TQClientID < 0)
                {
                    // Do nothing.
                    return;
                }

                // Unpack and send the request:
                byte[] theRequest = (byte[])parms;

                ThaiNewsRqst theThaiNewsRequest =
                    new ThaiNewsRqst(theRequest, ++this.seqNum, this);

                this.coreMain.CMSendMsgToServer(theThaiNewsRequest);
            }
            catch (Exception ex)
            {
                // Any failure while building or sending is logged and swallowed; SendRequest has
                // already returned by then.
                log.Error(ex, ex);
            }

            return;
        }

        internal DQDelegate NewsNoticeDelegate
        {
            get { return this.OnNewsNoticeDelegate; }
        }

        internal DQDelegate NewsResponseDelegate
        {
            get { return this.OnNewsResponseDelegate; }
        }

        internal int ID
        {
            get { return this.id; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            // The flag is set before deregistering, so callbacks already queued return early; a
            // second call does nothing.
            isDisposed = true;

            coreMain.MyCacheMsgHandler.DeregisterThaiNewsHandler(this);
        }

        #endregion

        #region IAspenDisposable Members

        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        #endregion
    }
}
