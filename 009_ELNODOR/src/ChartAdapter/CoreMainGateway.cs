using System;

using SelreVel.Core.API.Util;
using SQLiteEntity;

namespace ELNODOR.ChartAdapter
{
    /// <summary>
    /// This simple class has delegates for items posted to core delegate queue
    /// </summary>
    internal class CoreMainGateway : IAspenDisposable, IDisposable
    {

        DQDelegate coreChartRequestDelegate;     // Method that is called when there is a chart worker request
        DQDelegate coreValidateCompleteDelegate; // Method that is called when there is a ValidateLoginCompleted request
        DQDelegate coreChartInitDelegate;        // Method that is called when chart calls Init.. (for first data)
        private DQDelegate coreDbResponseDelegate; // Method that is called when there is a database result to send



        private AMChartClient _chartClient;
        /// <summary>
        /// CTOR
        /// </summary>
        public CoreMainGateway(AMChartClient chartClient)
        {
            _chartClient = chartClient;
            // The delegates are created once so every enqueue reuses the same instance.
            coreChartRequestDelegate = ProcessAspenChartRequestOnCoreThreadCallback;
            coreValidateCompleteDelegate = ValidateLoginCompletedOnCoreThreadCallback;
            coreChartInitDelegate = ChartInitOnCoreThreadCallback;
            coreDbResponseDelegate = ProcessDbResponseThreadCallback;
        }

        /// <summary>
        /// Processes a work request for a chart.  This is used
        /// to schedule commands in the chartQueue.  As new chart requests are received, 
        /// the request is placed in the queue.
        /// </summary>
        /// <param name="rqst"></param>
        /// <param name="chartQueue"></param>
        public void ProcessAspenChartRequest(object rqst, DelegateQueue chartQueue)
        {
            if (_chartClient != null && !isDisposed)
            {
                // Only the delegate is queued; the callback re-checks disposal on the queue
                // thread, so work queued before Dispose is still dropped if Dispose happens first.
                chartQueue.Enqueue(coreChartRequestDelegate, this, rqst);
            }
        }

        /// <summary>
        /// Called when the database responds with results of a query.  
        /// </summary>
        /// <param name="request"></param>
        /// <param name="closure"></param>
        public void ProcessDbResponseCallback(TSSRequestMessage request, object closure)
        {
            // Ignore if we have been disposed
            if (_chartClient != null && !isDisposed)
            {
                // Handle the dbserver requesting a cache clear
                if (request is TSSClearChartCacheRequestMessage)
                {
                    // A clear-chart-cache request clears the study cache, not a chart cache, and
                    // is handled inline rather than queued to any chart.
                    AMStudyCacheState.Instance.Clear(true);
                }
                else
                {
                    // Get the chart which makes that request and call it's thread method
                    WatcherDbInfo user = closure as WatcherDbInfo;
                    // The closure must be a WatcherDbInfo; any other type leaves user null and
                    // throws here. If the chart is no longer known, the result is dropped.
                    AMChartManager mgr = _chartClient.GetChart(user.ChartID);
                    if (mgr != null)
                    {
                        // Results run on the owning chart's bar queue, so each chart processes its
                        // own database results in order with its other bar work.
                        mgr.Chart.BarQueue.Enqueue(coreDbResponseDelegate, this, closure);
                    }
                }
            }
        }

        /// <summary>
        /// Called when login response (queued on the core thread)
        /// </summary>
        /// <param name="item"></param>
        public void ValidateLoginCompleted(Object item)
        {
            if (_chartClient != null && !isDisposed)
            {
                // Login completion always runs on the core delegate queue, whatever thread
                // reported it.
                _chartClient.Client.CoreMain.CoreDQ.Enqueue(coreValidateCompleteDelegate, this, item);
            }
        }

        public void ProcessChartInit(object item, DelegateQueue chartQueue)
        {
            if (_chartClient != null && !isDisposed)
            {
                chartQueue.Enqueue(coreChartInitDelegate, this, item);
            }
        }

        public void ValidateLoginCompletedOnCoreThreadCallback(IAspenDisposable sender, Object bmsg)
        {
            // The gateway passes itself as sender, so this tests whether the gateway has been
            // disposed since the item was queued.
            if (_chartClient != null && !sender.IsDisposed)
            {
                _chartClient.ValidateLoginCompletedCallback(bmsg);
            }
        }

        public void ProcessAspenChartRequestOnCoreThreadCallback(IAspenDisposable sender, Object workitem)
        {
            if (_chartClient != null && !sender.IsDisposed)
            {
                _chartClient.ProcessAspenChartRequestCallback(workitem);
            }
        }

        /// <summary>
        /// Unlike the other callbacks, this does not check disposal; a queued init runs even after
        /// Dispose. The item must be an AMChartManager or the cast throws.
        /// </summary>
        public void ChartInitOnCoreThreadCallback(IAspenDisposable sender, Object workitem)
        {
            ((AMChartManager)workitem).Init();
        }

        public void ProcessDbResponseThreadCallback(IAspenDisposable sender, Object workitem)
        {
            if (_chartClient != null && !sender.IsDisposed)
            {
                _chartClient.ProcessDbResponseCallback(workitem);
            }
        }

        //------------------------------------------------------
        //  IDisposable implementation
        //------------------------------------------------------
        bool isDisposed;
        public bool IsDisposed
        {
            get { return isDisposed; }
        }

        public void Dispose()
        {
            // Dispose only sets the flag; new work is ignored and queued callbacks return early,
            // but nothing is released.
            isDisposed = true;
        }
    }
}
