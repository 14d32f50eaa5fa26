using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.TimeServices;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Core.BaseCache.TimeSeries.TimeManagers;
using SelreVel.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using ConState = SelreVel.Core.API.ServerConnection.ConnectionInfo.ConState;

namespace SelreVel.Core.BaseCache.TimeSeries
{
    internal class TSCZMinute : TSCBarTypeBase
    {
        internal ZMinuteTimeMgr timeMgr = null;
        private ZMinuteDataMgr dataMgr;
        internal int curRefBarIndex; // the bar window ref bar index adjusted to zero minute bar series

        private int zeroMinuteArraySizeLimit;

        internal List<int> outstandingRqstIds;
        private int priorBackCount;
        private int priorForwardCount;
        private int barsBackMultiplier;
        private int barsForwardMultiplier;

        private int barRequestCount = 0;
        private const int MAX_BAR_REQUEST_COUNT = 3;
        
        internal TSCZMinute(SelreVel.Core.API.TSC.TimeSeriesCache tscParent) : base(tscParent)
        {
            outstandingRqstIds = new List<int>();

            dataMgr = new ZMinuteDataMgr(this);

            TimeSeriesCache.TSCZMinuteCounter++;
        }

        internal override void BarWindowChanged()
        {
            RebuildAll();
        }
        internal override void DataRulesChanged()
        {
        }
        protected override void ClearTimeManager()
        {
            timeMgr = null;
        }
        protected override void RebuildAll()
        {
            priorBackCount = 0;
            priorForwardCount = 0;
            barsBackMultiplier = 1;
            barsForwardMultiplier = 1;
            barRequestCount = 0;
            RequestData();
            if (instToSeries.Count == 0)
            {
                SelreVel.Core.API.TSC.DataEventArgs evtArgs = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                tscParent.SendDataEventToStudiesAndParent(evtArgs);
                return;
            }
        }
        protected override void RebuildData()
        {
            RebuildData(true);
        }
        private void RebuildData(bool doCheckDataDepth)
        {
            try
            {
                if (log.IsDebugEnabled) log.Debug("RebuildData called");

                if (instToSeries.Count == 0)
                {
                    SelreVel.Core.API.TSC.DataEventArgs evtArgs = new DataEventArgs(null, null, 0, DataEventArgs.DataEventType.CLEAR);
                    tscParent.SendDataEventToStudiesAndParent(evtArgs);
                    return;
                }
                // if TimeMgr is null that means we don't have any permissable insts in series, so we can just exit
                if (timeMgr == null) return;

                int refBarIndex = timeMgr.RefBarIndex;
                int numBars = refBarIndex + timeMgr.BarsForward;
                if (numBars >= timeMgr.TimeArray.Count && instToSeries.Count > 0)
                {
                    //We can get in situation when requests are not satisfied and gap in time series appears.
                    // i.e. timeMgr array contains time data for requested time but tsc send into event requestId = 0 
                    // because it hasn't receive responce for the current request. 
                    // At this case we come into situation that ZeroMinuteCounter is not greater than HistoricalModificationCounter
                    // So we can assume that time aspen cache data are not loaded into TSCZMinute yet.
                    
                    if (timeMgr.TimeArray.Count == 0) return;
                    numBars = timeMgr.TimeArray.Count;
                }
                // create our new series for each instrument
                // we dont handle data change here, so let each fake series have a different snapID
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    List<TSCSeries> instSeries = instToSeries[inst];
                    for (int i = 0; i < instSeries.Count; i++)
                    {
                        instSeries[i] = new TSCSeries(instSeries[i].Descriptor);
                    }
                    if (inst.IsWatching)
                    {
                        dataMgr.BuildBarsFromInstrument(inst, numBars);
                        this.getBarTypeCounters(inst).ZeroMinuteCounter = inst.ZeroMinuteCache.HistoricalModificationCounter;
                    }
                }
                if (doCheckDataDepth) CheckDataDepth();

                SendDataReplaceUpdate(refBarIndex);
            }
            catch (Exception e)
            {
                log.Warn(e.StackTrace, e);
            }
        }
        protected override void SendDataReplaceUpdate()
        {
            SendDataReplaceUpdate(timeMgr.RefBarIndex);
        }
        private void SendDataReplaceUpdate(int refBarIndex)
        {
            if (timeMgr == null || instToSeries.Count == 0) return;
            // send off a data updated with what we have
            InstUpdateCollection insts = new InstUpdateCollection();
            foreach (BaseInst inst in instToSeries.Keys)
            {
                InstEntry[] instEntries = GetInstEntries(inst);
                InstUpdate instUpdate = new InstUpdate(inst, instEntries);
                foreach (TSCSeries series in instToSeries[inst])
                {
                    SeriesUpdate serUpd = new SeriesUpdate(inst, series, -1, true, instEntries);
                    instUpdate.Add(serUpd);
                }
                insts.Add(instUpdate);
            }
            if (insts.Count > 0)
            {
                DataEventArgs evtArgs = new DataEventArgs(timeMgr.TimeArray, insts, refBarIndex, DataEventArgs.DataEventType.REPLACE);
                tscParent.SendDataEventToStudiesAndParent(evtArgs);
            }
        }

        /// <summary>
        /// used to request data when the bar window is changed or when data-rules are changed (we don't just want
        ///		a fill-bars request).
        ///	Also used when the cache is cleared.  The clear drops the request Ids, so only a request can yield
        ///		new data.
        /// </summary>
        private void RequestData()
        {
            if (log.IsDebugEnabled) log.Debug("RequestData called");
            if (instToSeries.Count > 0)
            {
                // all prior responses will be ignored, so just clear this out
                outstandingRqstIds.Clear();
                zeroBarTypeCounters();

                foreach (BaseInst inst in instToSeries.Keys)
                {
                    inst.ClearPreviousBarRequests(this);
                }
                RequestCoreData(instToSeries.Keys);
            }
        }
        private void CheckDataDepth()
        {
            if (this.BarWidth.WidthType != SelreVel.Core.API.TSC.BarWidthVal.BarWidthType.EQUIVOL)
            {
                return;// not a time base bar-type
            }

            bool maxDepthRequested = false;
            if (barRequestCount > MAX_BAR_REQUEST_COUNT) maxDepthRequested = true;

            bool newRequest = false;

            int refTimeIndex = timeMgr.RefBarIndex + 1;
            if (this.BarWindow.BarsBack > 0 && refTimeIndex < this.BarWindow.BarsBack)
            {
                // if (this.BarWindow.BarsBack < this.priorBackCount) we've reached the max,
                // we can stop doubling
                if (this.BarWindow.BarsBack < this.priorBackCount || !maxDepthRequested)
                {
                    this.barsBackMultiplier *= 2;
                    newRequest = true;
                }
            }
            if (this.BarWindow.BarsForward > 0 && ((this.timeMgr.TimeArray.Count - refTimeIndex) < this.BarWindow.BarsForward))
            {
                // if (this.BarWindow.BarsBack < this.priorBackCount) we've reached the max,
                // we can stop doubling
                if (this.BarWindow.BarsForward < this.priorForwardCount || !maxDepthRequested)
                {
                    this.barsForwardMultiplier *= 2;
                    newRequest = true;
                }
            }
            if (newRequest) RequestData();
            priorForwardCount = this.BarWindow.BarsForward;
            priorBackCount = this.BarWindow.BarsBack;
        }

        private int BarWidthCount
        {
            get
            {
                // only equitick bartypes use the barWidth to determine the number of zero minute bars
                // to request.  This means that timezero bars will display larger than 1-minute.
                if (this.BarWidth.WidthType == SelreVel.Core.API.TSC.BarWidthVal.BarWidthType.EQUITICK)
                {
                    return this.BarWidth.BarWidth;
                }
                return 1;
            }
        }

        private void RequestCoreData(ICollection<BaseInst> insts)
        {
            barRequestCount++;
            // too many requests with SingleRequest program.
            // because program holds off sending back answers until it gets all of the requests, we send all requests at once
            foreach (BaseInst inst in insts)
            {
                if (this.BarWindow.BarsBack != 0)
                {
                    int barsNeeded = this.BarWindow.BarsBack * this.BarWidthCount * barsBackMultiplier;// have to assume a 1-1 ratio between items returned and 1-minute bars.
                    BarWindowState stateBack = new BarWindowState(this.BarWindow.RefBarTime, barsNeeded, 0);
                    int rqstID = inst.RequestBarWindow(this, stateBack, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                    if (rqstID != 0) outstandingRqstIds.Add(rqstID);

                }
                if (this.BarWindow.BarsForward != 0)
                {
                    int barsNeeded = this.BarWindow.BarsForward * this.BarWidthCount * barsForwardMultiplier;// have to assume a 1-1 ratio between items returned and 1-minute bars.
                    BarWindowState stateFront = new BarWindowState(this.BarWindow.RefBarTime, 0, barsNeeded);
                    int rqstID = inst.RequestBarWindow(this, stateFront, BaseInst.PrimitiveBarWidth.ZERO_MINUTE);
                    if (rqstID != 0) outstandingRqstIds.Add(rqstID);
                }
            }
        }
        private void RebuildTime()
        {
            try
            {
                if (log.IsDebugEnabled) log.Debug("RebuildTime called");

                timeMgr = null;
                if (instToSeries.Count == 0) return;

                List<BaseInst> insts = new List<BaseInst>();
                foreach (BaseInst inst in instToSeries.Keys)
                {
                    if (inst.IsWatching) insts.Add(inst);
                }
                if (insts.Count > 0)
                {
                    timeMgr = new ZMinuteTimeMgr(this.BarWindow, this.BarWidth, this.TimeKeeper, insts);
                    timeMgr.Initialize();
                    zeroMinuteArraySizeLimit = timeMgr.TimeArray.Count * 2;
                    if (log.IsDebugEnabled) log.Debug("Zero Minute array limit is " + zeroMinuteArraySizeLimit);
                }
            }
            catch (System.Exception e)
            {
                log.Error(e);
            }
        }
        private void HandleDataResponse(bool lastResponse)
        {
            if (log.IsDebugEnabled) log.Debug("HandleDataResponse called");
            RebuildTime();
            RebuildData(lastResponse);
        }
        protected override DataEventArgs CheckNewBar()
        {
            return null;
        }
        #region cache updates
        protected override bool RequiresZeroMinute
        {
            get
            {
                return false;// this bartype has the zero-minute cache as its native datasource
            }
        }
        protected override bool WaitRequestOutstanding
        {
            get { return false; }
        }
        protected override BaseInst.PrimitiveBarWidth PrimitiveBW
        {
            get
            {
                return BaseInst.PrimitiveBarWidth.ZERO_MINUTE;
                // we dont have to initialize barDateCalc like other duration primitive types do
            }
        }
        protected override void OnBarCacheChanged(IAspenDisposable sender, object parms)
        {
            try
            {
                if (isDisposed) return;
                BaseInst inst = sender as BaseInst;
                if (inst == null)
                {
                    log.Error("Sender isn't BaseInst: " + sender);
                    return;
                }
                BarCacheEventArgs args = (BarCacheEventArgs)parms;
                if (log.IsDebugEnabled) log.Debug("OnBarCacheChanged called");
                UpdateInstEntries(inst, args.InstList);
                switch (args.ChangedVal)
                {
                    case BarCacheEventArgs.ChangedVals.CUR_BAR_CHANGED:
                    case BarCacheEventArgs.ChangedVals.NEW_BAR_ADDED:
                        DataEventArgs evtArgs = null;
                        if (timeMgr == null)
                        {
                            // we're not watching any instruments, so skip this call
                            return;
                        }
                        else if (timeMgr != null && timeMgr.TimeArray.Count >= zeroMinuteArraySizeLimit)
                        {
                            // we don't want to try to track the whole series, so let's prune it when we gather a bunch
                            if (log.IsDebugEnabled) log.Debug("Pruning zero minute count=" + timeMgr.TimeArray.Count);

                            RebuildAll();// because we prune the front of the time array, our absolute time-indexes are changed
                        }
                        else
                        {
                            evtArgs = dataMgr.AddTick(inst, args);
                        }
                        if (evtArgs != null)
                            tscParent.SendDataEventToStudiesAndParent(evtArgs);
                        break;
                    case BarCacheEventArgs.ChangedVals.REPLACE:
                        if (args.RequestID == 0)
                        {
                            RebuildAll();
                        }
                        break;
                    case BarCacheEventArgs.ChangedVals.REQUEST_SATISFIED:
                        if (log.IsDebugEnabled) log.Debug("Got request satisfied: " + args);
                        if (outstandingRqstIds.Count != 0) outstandingRqstIds.Remove(args.RequestID);

                        BarTypeCounters btc = this.getBarTypeCounters(inst);
                        bool lastResponse = (outstandingRqstIds.Count == 0);
                        if (lastResponse ||
                            (inst.ZeroMinuteCache != null && inst.ZeroMinuteCache.HistoricalModificationCounter != btc.ZeroMinuteCounter))
                        {
                            HandleDataResponse(lastResponse);
                        }
                        else if (log.IsDebugEnabled)
                        {
                            log.Debug("Skipping rebuild:" + args + ", zeroCtr:" + btc.ZeroMinuteCounter + ", inst:" + inst + ", hc:" + this.GetHashCode());
                        }

                        break;
                    case BarCacheEventArgs.ChangedVals.VOCV_CHANGED:
                        if (InitBarDateCalculator(inst))
                        {
                            if (log.IsDebugEnabled) log.Debug("VOCV_CHANGED causing BarDateCalculator re-init: calling ReBuildAll()");
                            this.RebuildAll();// the barDateCalc is used to calc the virtual offset of the last bar timestamp, that's why we re-init it			
                        }
                        break;
                    default:
                        log.Error("Internal error: undefined changed val:" + args.ChangedVal);
                        break;
                }
            }
            catch (Exception e)
            {
                log.Warn("Sender:" + sender + ", parms:" + parms + ", exception:" + e, e);
            }
        }
        protected override void OnHolidayInfoChanged(IAspenDisposable sender, object parms)
        {
            // holiday IDs don't change, so ignore
        }
        protected override void OnTimeZoneInfoChanged(IAspenDisposable sender, object parms)
        {
            if (isDisposed) return;
            if (log.IsDebugEnabled) log.Debug("OnTimeZoneInfoChanged called");
            // there's really nothing to do here, because we always initiate a request.  where the TimeZone data
            // is retrieved from the caches that are most appropriate.
            if (timeMgr != null && instToSeries.Count > 0)
            {
                this.SendDataReplaceUpdate(timeMgr.RefBarIndex);
            }// else if instToSeries.Count == 0 we don't need to resend a 0
        }
        protected override void OnConnectionInfoChanged(IAspenDisposable sender, object parms)
        {
            if (isDisposed) return;
            if (log.IsDebugEnabled) log.Debug("OnConnectionChanged, connected = " + parms);
            if ((ConState)parms == ConnectionInfo.ConState.READY)
            {
                if (instToSeries != null && instToSeries.Count > 0)
                {
                    foreach (BaseInst inst in instToSeries.Keys)
                    {
                        inst.ClearPreviousBarRequests(this);
                    }
                }
                RequestData();
            }
        }
        #region IDisposable implementation
        public override void Dispose()
        {
            if (isDisposed) return;
            // we don't have to stop watching the timekeeper or holidayCollection instances because
            // those are singletons
            foreach (BaseInst inst in instToSeries.Keys)
            {
                inst.RemoveBarCacheWatcher(this);// stop listening to all instruments
            }
            instToSeries.Clear();
            outstandingRqstIds.Clear();
            timeMgr = null;
            dataMgr = null;

            TimeSeriesCache.TSCZMinuteCounter--;
            base.Dispose();//base Dispose will set flag = true
        }
        #endregion IDisposable implementation
        #endregion cache updates
    }
}
