/*
 * Holds the bar data a chart's studies read: time, open/high/low/close, volume and value
 * breakdowns, tick, direction and time-and-sales series, plus the bar settings taken from data
 * events. Each Calculate overload first wipes the previous state through ClearData and then takes
 * the caller's lists by reference, while the copy constructor and CloneAllSeries build new lists
 * from a source. Average, midpoint, true range and on-balance volume series are built on first
 * read from whatever data is stored at that moment, and stay cached until ClearData or Release
 * drops them. GetDataSeries is the lookup that turns a DataSeries descriptor into a stored or
 * derived list. When the global FlexLargeVol setting is off, volumes quoted in lots are scaled to
 * units on the way in.
 */
using System;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.TimeAndSales;
using SelreVel.Core.API.TSC;
using System.Collections.Generic;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Util;
using SelreVel.Core.API;

namespace SelreVel.Studies
{
    /// <summary>
    /// The base class stores series and only exposes them read-only; its Set... methods do nothing,
    /// so replacing a single series needs a subclass such as StudyCacheDynamic.
    /// </summary>
    public class StudyCache
    {
        private IInstrument                 inst               = null;
        private IBarDateCalculator          barDateCalc        = null;
        private BarWidthVal                 barWidth           = null;
        private BarWindowState              barWindow          = null;
        private DataRules                   dataRules          = null;

        /// <summary>
        /// These flags mirror the last data event and tell consumers which bar settings changed;
        /// ClearData and Release reset all four to false.
        /// </summary>
        private bool                        barDateCalcChanged = false;
        private bool                        barWidthChanged    = false;
        private bool                        barWindowChanged   = false;
        private bool                        dataRulesChanged   = false;

        /// <summary>
        /// After a bar Calculate this is int.MaxValue; after a time-and-sales Calculate it is the
        /// index of the last stored tick.
        /// </summary>
        private int                         _curBar            = 0;
        /// <summary>
        /// Backing field for UpdatedBar; the private setter keeps it at zero or above.
        /// </summary>
        private int                         changedBar         = 0;
        /// <summary>
        /// Copied from the data event's RefBar and from a master cache; it is not reset when data
        /// is cleared.
        /// </summary>
        private int                         refBar             = 0;

        /// <summary>
        /// The series fields are protected so StudyCacheDynamic's setters can swap them by
        /// reference.
        /// </summary>
        protected IList<DateTime>           timeSeries         = null;

        protected IList<double>             highSeries         = null;
        protected IList<double>             lowSeries          = null;
        protected IList<double>             openSeries         = null;
        protected IList<double>             closeSeries        = null;
        protected IList<double>             volumeSeries       = null;
        protected IList<double>             openInterestSeries = null;
        protected IList<double>             valueSeries        = null;
        protected IList<double>             buyVolumeSeries    = null;
        protected IList<double>             sellVolumeSeries   = null;
        protected IList<double>             atoVolumeSeries    = null;
        protected IList<double>             buyValueSeries     = null;
        protected IList<double>             sellValueSeries    = null;
        protected IList<double>             atoValueSeries     = null;

        /// <summary>
        /// Only the copy constructor and CloneAllSeries assign this; the Calculate overloads leave
        /// it as it was.
        /// </summary>
        protected DateTime                  lastTimeUpdate;
        protected IList<MultiPrice>         ticSeries          = null;
        private IList<DirectionField>       directionSeries    = null;
        private IList<ScaledTSTick>         tnsSeries          = null;
        /// <summary>
        /// These four derived studies start null and are created and calculated against this cache
        /// the first time their series property is read.
        /// </summary>
        protected Average                   averageStudy       = null;
        protected MidPoint                  midPointStudy      = null;
        protected TrueRange                 trueRangeStudy     = null;
        protected OnBalanceVolume           onBalanceVolumeStudy = null;

        /// <summary>
        /// When set, FirstStudySeries and GetDataSeries return this study's Output instead of the
        /// close series.
        /// </summary>
        private Study                       firstStudy         = null;
        private CoreMain                    coreMain           = null;               
        private InstrumentHandler           instHandler        = null;            
        private DelegateQueue               barQueue           = null;
        
        // Events
        public DelegateOnCacheInsideStudyChange OnCacheInsideStudyChg = null;
        public DelegateTSSExtraSymbol           StartWatchingTSSExtraSymbol;

        // Members
        public StudyCache MasterCache = null;
        /// <summary>
        /// Decides whether the copy constructor also copies the value, buy value, sell value and
        /// ATO value series.
        /// </summary>
        public bool EnableTSE;

        // Constructor
        public StudyCache()
        {
            coreMain                 = null;
            instHandler              = null;             
            OnCacheInsideStudyChg    = null;
            MasterCache              = null;
        }

        /// <summary>
        /// The master's settings and references are taken as they are, while each series the master
        /// holds is copied into a new List, so later in-place clearing of the master's lists does
        /// not empty this copy. barWidthChanged is not copied and stays false. firstStudy and the
        /// derived studies are not copied either; their series are rebuilt from the copied data
        /// when first read.
        /// </summary>
        public StudyCache(StudyCache masterCache)
        {
            MasterCache        = masterCache;
            inst               = masterCache.Instrument;
            barDateCalc        = masterCache.BarDateCalculator;
            barDateCalcChanged = masterCache.BarDateCalculatorChanged;
            barWidth           = masterCache.BarWidth;
            barWindow          = masterCache.barWindow;
            barWindowChanged   = masterCache.BarWindowChanged;
            dataRules          = masterCache.DataRules;
            dataRulesChanged   = masterCache.DataRulesChanged;
            CurBar             = masterCache.CurBar;
            // EnableTSE is taken before the value series below because it decides whether they are
            // copied.
            EnableTSE          = masterCache.EnableTSE;

            if (masterCache.TimeSeries != null)
                timeSeries = new List<DateTime>(masterCache.TimeSeries);

            if (masterCache.HighSeries != null)
                highSeries = new List<double>(masterCache.HighSeries);

            if (masterCache.LowSeries != null)
                lowSeries = new List<double>(masterCache.LowSeries);

            if (masterCache.OpenSeries != null)
                openSeries = new List<double>(masterCache.OpenSeries);

            if (masterCache.CloseSeries != null)
                closeSeries = new List<double>(masterCache.CloseSeries);

            if (masterCache.VolumeSeries != null)
                volumeSeries = new List<double>(masterCache.VolumeSeries);

            if (masterCache.OpenInterestSeries != null)
                openInterestSeries = new List<double>(masterCache.OpenInterestSeries);

            // The buy, sell and ATO volume series are read from the master's fields directly,
            // since the copy works on the same class.
            if (masterCache.buyVolumeSeries != null)
                buyVolumeSeries = new List<double>(masterCache.buyVolumeSeries);

            if (masterCache.sellVolumeSeries != null)
                sellVolumeSeries = new List<double>(masterCache.sellVolumeSeries);

            if (masterCache.atoVolumeSeries != null)
                atoVolumeSeries = new List<double>(masterCache.atoVolumeSeries);

            // Building from Ticks gives the same instant, but the new value's DateTimeKind is
            // Unspecified.
            lastTimeUpdate = new DateTime(masterCache.lastTimeUpdate.Ticks);

            // With EnableTSE false the four value series stay null here even when the master has
            // them.
            if (EnableTSE)
            {
                if (masterCache.valueSeries != null)
                    valueSeries = new List<double>(masterCache.valueSeries);

                if (masterCache.buyValueSeries != null)
                    buyValueSeries = new List<double>(masterCache.buyValueSeries);

                if (masterCache.sellValueSeries != null)
                    sellValueSeries = new List<double>(masterCache.sellValueSeries);

                if (masterCache.atoValueSeries != null)
                    atoValueSeries = new List<double>(masterCache.atoValueSeries);
            }

            if (masterCache.TicSeries != null)
                ticSeries = new List<MultiPrice>(masterCache.TicSeries);

            if (masterCache.DirectionSeries != null)
                directionSeries = new List<DirectionField>(masterCache.DirectionSeries);

            if (masterCache.TnsSeries != null)
                tnsSeries = new List<ScaledTSTick>(masterCache.TnsSeries);

            // From here on the master's objects are shared rather than copied: core, queue,
            // instrument handler and both delegates point to the same instances.
            refBar = masterCache.RefBar;
            coreMain = masterCache.CoreMain;
            BarQueue = masterCache.BarQueue;
            instHandler = masterCache.InstHandler;
            OnCacheInsideStudyChg = masterCache.OnCacheInsideStudyChg;
            StartWatchingTSSExtraSymbol = masterCache.StartWatchingTSSExtraSymbol;
        }

        /// <summary>
        /// Runs on the finalizer thread once the object is collected; it only drops list references
        /// and does not call Clear on them.
        /// </summary>
        ~StudyCache()
        {
            timeSeries = null;

            highSeries = null;
            lowSeries = null;
            openSeries = null;
            closeSeries = null;
            volumeSeries = null;
            openInterestSeries = null;

            buyVolumeSeries = null;
            sellVolumeSeries = null;
            atoVolumeSeries = null;

            valueSeries = null;
            buyValueSeries = null;
            sellValueSeries = null;
            atoValueSeries = null;

            ticSeries = null;
            directionSeries = null;
            tnsSeries = null;
        }
        
        public IInstrument Instrument { get { return inst; } }          
        
        public IBarDateCalculator       BarDateCalculator        
        { 
            get { return barDateCalc; } 
        }

        public bool BarDateCalculatorChanged     
        { 
            get { return barDateCalcChanged; }
        }
      
        public BarWidthVal BarWidth             
        { 
            get { return barWidth; } 
        }
        
        public bool BarWidthChanged              
        { 
            get { return barWidthChanged; } 
        }
        
        public BarWindowState BarWindow           
        { 
            get { return barWindow; } 
        }
        
        public bool BarWindowChanged             
        { 
            get { return barWindowChanged; }
            set { barWindowChanged = value; }
        }
        
        public DataRules DataRules               
        { 
            get { return dataRules; } 
        }

        public bool DataRulesChanged             
        { 
            get { return dataRulesChanged; }
            set { dataRulesChanged = value; }
        }

        public int RefBar                        
        { 
            get { return refBar; } 
        }

        /// <summary>
        /// Reads BarWidth directly, so a bar width must have arrived from a data event or a master
        /// cache first. A 30-minute bar gives true, since the test is &lt;= 30, while 60-minute or
        /// any non-minute width gives false.
        /// </summary>
        public bool IsLessThanThirtyMinute
        {
            get
            {
                return (BarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && BarWidth.BarWidth <= 30);
            }
        }

        public int CurBar
        {
            get { return _curBar; }
            set { _curBar = value; }
        }

        /*The actual barBacks*/
        public int ActualBarBacks { get; set; }

        /// <summary>
        /// Set from the instrument update's CurBar; a value of -1, for example, is stored as 0.
        /// </summary>
        public int UpdatedBar
        {
            get { return changedBar; }
            private set
            {
                if (value < 0)
                    value = 0;
                changedBar = value;
            }
        }

        public Study FirstStudy
        {
            get { return firstStudy; }
            set { firstStudy = value; }
        }

        public CoreMain CoreMain
        {
            get { return coreMain; }
            set { coreMain = value; }
        }

        public DelegateQueue BarQueue
        {
            get { return barQueue; }
            set { barQueue = value; }
        }          

        public InstrumentHandler InstHandler
        {
            get { return instHandler; }
            set { instHandler = value; }
        }

        public IList<DateTime> TimeSeries 
        {
            get { return timeSeries; }
        }

        /// <summary>
        /// No-op in the base class; StudyCacheDynamic overrides this and the other Set... methods
        /// to replace the series.
        /// </summary>
        public virtual void SetTimeSeries(IList<DateTime> timeSeries)
        {
        }

        /// <summary>
        /// Falls back to the close series when no first study is assigned.
        /// </summary>
        public IList<double> FirstStudySeries
        {
            get
            {
                if (firstStudy != null)
                    return firstStudy.Output;
                else
                    return closeSeries;
            }
        }

        // Price
        public IList<double> HighSeries           
        { 
            get { return highSeries; } 
        }

        public virtual void SetHighSeries(IList<double> series)
        {
        }      

        public IList<double> LowSeries            
        { 
            get { return lowSeries; } 
        }
            
        public virtual void SetLowSeries(IList<double> series)
        {
        }      
        
        public IList<double> OpenSeries           
        { 
            get { return openSeries; }
        }
        
        public virtual void SetOpenSeries(IList<double> series)
        {
        }      

        public IList<double> CloseSeries          
        { 
            get { return closeSeries; }
        }

        public virtual void SetCloseSeries(IList<double> series)
        {
        }      
        
        public IList<double> VolumeSeries         
        { 
            get { return volumeSeries; } 
        }

        public virtual void SetVolumeSeries(IList<double> series)
        {
        }      
        
        public IList<double> OpenInterestSeries  
        { 
            get { return openInterestSeries; }
        }

        public virtual void SetOpenInterestSeries(IList<double> series)
		{
		}      

        public IList<double> BuyVolumeSeries
        {
            get { return buyVolumeSeries;  }
        }

        public IList<double> SellVolumeSeries
        {
            get { return sellVolumeSeries;  }
        }

        public IList<double> ATOVolumeSeries
        {
            get { return atoVolumeSeries;  }
        }
        
        public IList<double> BuyValueSeries
        {
            get { return buyValueSeries; }
        }

        public IList<double> SellValueSeries
        {
            get { return sellValueSeries; }
        }

        public IList<double> ATOValueSeries
        {
            get { return atoValueSeries; }
        }
        
        /// <summary>
        /// DateTime is a value type, so callers get their own copy of the stored time.
        /// </summary>
        public DateTime LastTimeUpdate
        {
            get
            {
                DateTime dt = lastTimeUpdate;

                return dt;
            }
        }

        public IList<double> ValueSeries
        {
            get
            {
                return valueSeries;
            }
        }

        public virtual void SetValueSeries(IList<double> series)
        {
        }

        public IList<MultiPrice> TicSeries
        {
            get
            {
                return ticSeries;
            }
        }      

        public IList<DirectionField> DirectionSeries
        {
            get 
            { 
                return directionSeries; }
        }

        public IList<ScaledTSTick> TnsSeries
        {
            get 
            {
                return tnsSeries; 
            }
        }

        /// <summary>
        /// Calculated once against the data present at the first read; later changes to the series
        /// do not recompute it until the cached study is cleared.
        /// </summary>
        public IList<double> AverageSeries
        { 
            get
            { 
                if (averageStudy == null)
                {
                    averageStudy = new Average();
                    averageStudy.Calculate(this);
                }

                return averageStudy.Output; 
            } 
        }

        public IList<double> MidPointSeries
        {
            get 
            { 
                if (midPointStudy == null)
                {
                    midPointStudy = new MidPoint();
                    midPointStudy.Calculate(this);
                }

                return midPointStudy.Output; 
            } 
        }

        /// <summary>
        /// True high, true low and true range all come from the one TrueRange instance built by
        /// CalculateTrueRange, so reading any of them computes all three.
        /// </summary>
        public IList<double> TrueHighSeries 
        {             
            get 
            { 
                CalculateTrueRange();
                return trueRangeStudy.TrueHigh.DataArray; 
            } 
        }

        public IList<double> TrueLowSeries  
        {                         
            get 
            { 
                CalculateTrueRange();
                return trueRangeStudy.TrueLow.DataArray;
            } 
        }

        public IList<double> TrueRangeSeries
        { 
            get 
            { 
                CalculateTrueRange();
                return trueRangeStudy.Output;
            } 
        }

        public IList<double> OnBalanceVolumeSeries 
        { 
            get
            { 
                if (onBalanceVolumeStudy == null)
                {
                    onBalanceVolumeStudy = new OnBalanceVolume();
                    onBalanceVolumeStudy.Calculate(this);
                }

                return onBalanceVolumeStudy.Output; 
            } 
        }

        /// <summary>
        /// Either argument may be null: a null update leaves every bar series null and UpdatedBar
        /// at 0, and a null event leaves the time series and bar settings cleared. ClearData runs
        /// first, so the previous update's lists are emptied in place before the new references are
        /// taken.
        /// </summary>
        public void Calculate(InstUpdate update, DataEventArgs e)
        {
            ClearData();

            // Instrument update
            if (update != null)
            {
                // Record the changed bar before the series so UpdatedBar matches the data being
                // stored.
                UpdatedBar = update.CurBar;
                                
                // The series below are the update's own lists, not copies; a later ClearData will
                // empty them for the update object as well.
                inst = update.Instrument;
                highSeries = update.HighSeries;
                lowSeries = update.LowSeries;
                openSeries = update.OpenSeries;
                closeSeries = update.CloseSeries;
                buyVolumeSeries = update.BuyVolumeSeries;
                sellVolumeSeries = update.SellVolumeSeries;
                atoVolumeSeries = update.ATOVolumeSeries;
                valueSeries = update.ValueSeries;
                buyValueSeries = update.BuyValueSeries;
                sellValueSeries = update.SellValueSeries;
                atoValueSeries = update.ATOValueSeries;
                volumeSeries = update.VolumeSeries;
                // Lot scaling applies only when FlexLargeVol is off, the update has volumes and
                // the instrument says its volume is in lots; any other case keeps the update's
                // list as is.
                if (!UberMgr.Instance.CoreMain.FlexLargeVol && update.VolumeSeries != null && inst != null && inst.InstData != null && inst.InstData.IsVolumeInLot)
                {
                    InstrumentType type = inst.InstData.InstType;
                    if (type == InstrumentType.STOCK || type == InstrumentType.IX)
                    {
                        // A new list is built so the update's own volume list keeps its lot
                        // values. A stock volume of 12 lots becomes 1200 and an IX volume of 12
                        // becomes 12000, while NaN gaps stay NaN so bar positions stay aligned.
                        var normalVolumeSeris = new List<double>();
                        foreach (var v in update.VolumeSeries)
                        {
                            if (double.IsNaN(v))
                                normalVolumeSeris.Add(double.NaN);
                            else if (type == InstrumentType.STOCK)
                                normalVolumeSeris.Add(v * 100);
                            else if (type == InstrumentType.IX)
                                normalVolumeSeris.Add(v * 1000);
                        }
                        volumeSeries = normalVolumeSeris;
                    }
                }
                openInterestSeries = update.OpenInterestSeries;
                ticSeries = update.TicSeries;
                directionSeries = update.DirectionSeries;
            }
            else
            {
                UpdatedBar = 0;
            }
    
            // Data event
            if (e != null)
            {
                // The time series and bar settings come only from the data event, never from the
                // instrument update.
                timeSeries = e.TimeArray;

                barDateCalc = e.BarDateCalc;
                barWidth = e.BarWidthVal;
                barWindow = e.BarWindow;
                dataRules = e.DataRules;
                refBar = e.RefBar;

                barDateCalcChanged = e.BarDateCalcChanged;
                barWidthChanged = e.BarWidthValChanged;
                barWindowChanged = e.BarWindowChanged;
                dataRulesChanged = e.DataRulesChanged;
            }

            // Bar calculations end with CurBar at int.MaxValue rather than at a bar index.
            CurBar = int.MaxValue;
        }

        /// <summary>
        /// e is used without a null check, so it must not be null. The inst argument is used only
        /// for the lot check and is not stored; the inst field stays null after ClearData. A
        /// ChangedVal other than a new line or new tick changes no data and only recomputes CurBar.
        /// </summary>
        public void Calculate(IInstrument inst, TimeAndSalesEventArgs e)
        {
            // A new line rebuilds the whole time-and-sales list from every line, clearing all bar
            // data first.
            if (e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.NEW_LINE_ADDED))
            {
                ClearData();

                // The list is created even when LinesList is null, so the result is an empty list
                // rather than null.
                tnsSeries = new List<ScaledTSTick>();

                if (e.LinesList != null)
                {
                    for (int lineIndex = 0; lineIndex < e.LineCount; lineIndex++)
                    {
                        // Each line is read up to MaxTicksPerLine and stops at the first missing
                        // tick, so later slots on that line are never looked at.
                        for (int tickIndex = 0; tickIndex < e.LinesList.LineWindow.MaxTicksPerLine; tickIndex++)
                        {
                            ScaledTSTick tmpTick = (ScaledTSTick)e.LinesList.GetTick(lineIndex, tickIndex);
                            if (tmpTick == null)
                                break;
                            // normal volume
                            if (!UberMgr.Instance.CoreMain.FlexLargeVol)
                            {
                                if (inst != null && inst.InstData != null && inst.InstData.InstType == InstrumentType.STOCK)
                                {
                                    if (inst.InstData.IsVolumeInLot)
                                    {
                                        // For a stock quoted in lots the tick is copied before
                                        // scaling, so the source tick in LinesList keeps its lot
                                        // size. A size of 3 becomes 300, and when flag bit 2048 of
                                        // MyBateExtension is set 50 is taken off, giving 250.
                                        ScaledTSTick normaltmpTick = new ScaledTSTick(tmpTick);
                                        normaltmpTick.Size = normaltmpTick.Size * 100;
                                        if (((int)tmpTick.Bate.MyBateExtension & 2048) == 2048) normaltmpTick.Size = normaltmpTick.Size - 50;
                                        tnsSeries.Add(normaltmpTick);

                                        // Skip the raw add below so the scaled copy is the only
                                        // entry for this tick.
                                        continue;
                                    }
                                }
                            }
                            tnsSeries.Add(tmpTick);
                        }
                    }
                }
            }
            else if (e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.NEW_TICK_ADDED))
            {
                // A new tick is appended to the existing list without clearing anything, so bar
                // series and derived studies are kept.
                if (e.LinesList != null)
                {
                    ScaledTSTick tmpTick = (ScaledTSTick)e.LinesList.GetTick(e.LineIndex, e.TickIndex);

                    if (tmpTick != null)
                    {
                        // Covers a tick that arrives before any new-line event or after the list
                        // was cleared.
                        if (tnsSeries == null)
                        {
                            tnsSeries = new List<ScaledTSTick>();
                        }
                        // normal volume
                        if (!UberMgr.Instance.CoreMain.FlexLargeVol && inst != null && inst.InstData != null &&
                            inst.InstData.InstType == InstrumentType.STOCK && inst.InstData.IsVolumeInLot)
                        {
                            ScaledTSTick normaltmpTick = new ScaledTSTick(tmpTick);
                            normaltmpTick.Size = normaltmpTick.Size * 100;
                            if (((int)tmpTick.Bate.MyBateExtension & 2048) == 2048) normaltmpTick.Size = normaltmpTick.Size - 50;
                            tnsSeries.Add(normaltmpTick);
                        }
                        else
                        {
                            tnsSeries.Add(tmpTick);
                        }
                    }
                }
            }

            // CurBar points at the last tick, so five stored ticks give 4; an empty or null list
            // gives int.MaxValue.
            if (tnsSeries != null && tnsSeries.Count > 0)
            {
                CurBar = tnsSeries.Count - 1;
            }
            else
            {
                CurBar = int.MaxValue;
            }
        }

        /// <summary>
        /// Shared lazy builder for the three true range properties; the study is calculated once
        /// and reused until cleared.
        /// </summary>
        private void CalculateTrueRange()
        {
            if (trueRangeStudy == null)
            {
                trueRangeStudy = new TrueRange();
                trueRangeStudy.Calculate(this);
            }
        }

        /// <summary>
        /// Takes the six lists by reference after ClearData, so the time series, the buy/sell/ATO
        /// and value series and all bar settings end up null or false. UpdatedBar and CurBar are
        /// left unchanged.
        /// </summary>
        public void Calculate(IList<double> dHighSeries,
                              IList<double> dLowSeries,
                              IList<double> dOpenSeries,
                              IList<double> dCloseSeries,
                              IList<double> dVolumeSeries,
                              IList<double> dOpenInterestSeries)
        {
            ClearData();

            highSeries = dHighSeries;
            lowSeries = dLowSeries;
            openSeries = dOpenSeries;
            closeSeries = dCloseSeries;
            volumeSeries = dVolumeSeries;
            openInterestSeries = dOpenInterestSeries;
        }

        /// <summary>
        /// Every argument is copied into a new List, so a null list throws ArgumentNullException.
        /// Nothing is cleared first: tick, direction and time-and-sales series, bar settings and
        /// any cached derived studies stay as they were.
        /// </summary>
        public void CloneAllSeries(List<DateTime> dtTimeSeries, 
                                   List<double> dHighSeries, 
                                   List<double> dLowSeries, 
                                   List<double> dOpenSeries,
                                   List<double> dCloseSeries, 
                                   List<double> dVolumeSeries,
                                   List<double> dValueSeries,
                                   List<double> dOpenInterestSeries,
                                   List<double> dBuyVolumeSeries,
                                   List<double> dSellVolumeSeries,
                                   List<double> dATOVolumeSeries,
                                   List<double> dBuyValueSeries,
                                   List<double> dSellValueSeries,
                                   List<double> dATOValueSeries,
                                   DateTime     dLastTimeUpdate)
        {
            highSeries         = new List<double>(dHighSeries);
            lowSeries          = new List<double>(dLowSeries);
            openSeries         = new List<double>(dOpenSeries);
            closeSeries        = new List<double>(dCloseSeries);
            volumeSeries       = new List<double>(dVolumeSeries);
            timeSeries         = new List<DateTime>(dtTimeSeries);
            valueSeries        = new List<double>(dValueSeries);
            openInterestSeries = new List<double>(dOpenInterestSeries);

            buyVolumeSeries    = new List<double>(dBuyVolumeSeries);
            sellVolumeSeries   = new List<double>(dSellVolumeSeries);
            atoVolumeSeries    = new List<double>(dATOVolumeSeries);

            buyValueSeries     = new List<double>(dBuyValueSeries);
            sellValueSeries    = new List<double>(dSellValueSeries);
            atoValueSeries     = new List<double>(dATOValueSeries);

            // Rebuilt from Ticks, so the stored value has the same instant with DateTimeKind
            // Unspecified.
            lastTimeUpdate     = new DateTime(dLastTimeUpdate.Ticks);
        }

        /// <summary>
        /// Unlike the Calculate overloads, this leaves the cache empty with UpdatedBar back at 0.
        /// </summary>
        public void Clear()
        {
            ClearData();
            UpdatedBar = 0;
        }

        /// <summary>
        /// Drops references without calling Clear, so whoever else holds these lists keeps their
        /// contents. The buy value, sell value and ATO value series are not touched here, and
        /// neither is CurBar or RefBar.
        /// </summary>
        public void Release()
        {
            timeSeries          = null;
            highSeries          = null;
            lowSeries           = null;
            openSeries          = null;
            closeSeries         = null;
            volumeSeries        = null;
            openInterestSeries  = null;
            buyVolumeSeries     = null;
            sellVolumeSeries    = null;
            atoVolumeSeries     = null;
            valueSeries         = null;
            ticSeries           = null;
            directionSeries     = null;
            tnsSeries           = null;

            firstStudy          = null;
            averageStudy        = null;
            midPointStudy       = null;
            trueRangeStudy      = null;
            onBalanceVolumeStudy= null;
            inst                = null;

            barDateCalcChanged  = false;
            barWidthChanged     = false;
            barWindowChanged    = false;
            dataRulesChanged    = false;
            MasterCache         = null;
        }

        /// <summary>
        /// Used at the start of every Calculate overload except CloneAllSeries. Bar series are
        /// emptied in place and then dropped, so any other holder of the same list sees it empty.
        /// The time series is dropped without Clear. Derived studies are dropped so their next read
        /// recalculates, and MasterCache is detached.
        /// </summary>
        private void ClearData()
        {
            if (timeSeries != null)
            {
                timeSeries = null;
            }

            if (highSeries != null)
            {
                highSeries.Clear();
                highSeries = null;
            }

            if (lowSeries != null)
            {
                lowSeries.Clear();
                lowSeries = null;
            }

            if (openSeries != null)
            {
                openSeries.Clear();
                openSeries = null;
            }

            if (closeSeries != null)
            {
                closeSeries.Clear();
                closeSeries = null;
            }

            if (volumeSeries != null)
            {
                volumeSeries.Clear();
                volumeSeries = null;
            }

            if (openInterestSeries != null)
            {
                openInterestSeries.Clear();
                openInterestSeries = null;
            }

            if (buyVolumeSeries != null)
            {
                buyVolumeSeries.Clear();
                buyVolumeSeries = null;
            }

            if (sellVolumeSeries != null)
            {
                sellVolumeSeries.Clear();
                sellVolumeSeries = null;
            }

            if (atoVolumeSeries != null)
            {
                atoVolumeSeries.Clear();
                atoVolumeSeries = null;
            }

            if (valueSeries != null)
            {
                valueSeries.Clear();
                valueSeries = null;
            }

            if (buyValueSeries != null)
            {
                buyValueSeries.Clear();
                buyValueSeries = null;
            }

            if (sellValueSeries != null)
            {
                sellValueSeries.Clear();
                sellValueSeries = null;
            }

            if (atoValueSeries != null)
            {
                atoValueSeries.Clear();
                atoValueSeries = null;
            }

            // The tick, direction and time-and-sales lists are only dropped, not emptied in place.
            ticSeries           = null;
            directionSeries     = null;
            tnsSeries           = null;

            firstStudy          = null;
            averageStudy        = null;
            midPointStudy       = null;
            trueRangeStudy      = null;
            onBalanceVolumeStudy= null;
            inst                = null;

            barDateCalcChanged  = false;
            barWidthChanged     = false;
            barWindowChanged    = false;
            dataRulesChanged    = false;
            
            MasterCache = null;
        }

        /// <summary>
        /// Clears the same series in place as ClearData and also empties the time series in place.
        /// It leaves the tick, direction and time-and-sales lists, derived studies, first study,
        /// instrument, flags and MasterCache untouched.
        /// </summary>
        public void ClearDataSeries()
        {
            if (highSeries != null)
            {
                highSeries.Clear();
                highSeries = null;
            }

            if (lowSeries != null)
            {
                lowSeries.Clear();
                lowSeries = null;
            }

            if (openSeries != null)
            {
                openSeries.Clear();
                openSeries = null;
            }

            if (closeSeries != null)
            {
                closeSeries.Clear();
                closeSeries = null;
            }

            if (volumeSeries != null)
            {
                volumeSeries.Clear();
                volumeSeries = null;
            }

            if (openInterestSeries != null)
            {
                openInterestSeries.Clear();
                openInterestSeries = null;
            }

            if (buyVolumeSeries != null)
            {
                buyVolumeSeries.Clear();
                buyVolumeSeries = null;
            }

            if (sellVolumeSeries != null)
            {
                sellVolumeSeries.Clear();
                sellVolumeSeries = null;
            }

            if (atoVolumeSeries != null)
            {
                atoVolumeSeries.Clear();
                atoVolumeSeries = null;
            }

            if (valueSeries != null)
            {
                valueSeries.Clear();
                valueSeries = null;
            }

            if (buyValueSeries != null)
            {
                buyValueSeries.Clear();
                buyValueSeries = null;
            }

            if (sellValueSeries != null)
            {
                sellValueSeries.Clear();
                sellValueSeries = null;
            }

            if (atoValueSeries != null)
            {
                atoValueSeries.Clear();
                atoValueSeries = null;
            }

            if (timeSeries != null)
            {
                timeSeries.Clear();
                timeSeries = null;
            }
        }

        /// <summary>
        /// Raw series are returned as stored and may be null. The derived ones are built on demand
        /// through their properties. The study argument matters only for FirstStudy.
        /// </summary>
        public IList<double> GetDataSeries(Study study, DataSeries descriptor)
        {
            switch (descriptor)
            {
                case DataSeries.Open:
                    return openSeries;
                case DataSeries.High:
                    return highSeries;
                case DataSeries.Low:
                    return lowSeries;
                case DataSeries.Close:
                    return closeSeries;
                case DataSeries.Volume:
                    return volumeSeries;
                case DataSeries.OpenInterest:
                    return openInterestSeries;
                case DataSeries.BuyVolume:
                    return buyVolumeSeries;
                case DataSeries.SellVolume:
                    return sellVolumeSeries;
                case DataSeries.ATOVolume:
                    return atoVolumeSeries;
                case DataSeries.Value:
                    return valueSeries;
                case DataSeries.BuyValue:
                    return buyValueSeries;
                case DataSeries.SellValue:
                    return sellValueSeries;
                case DataSeries.ATOValue:
                    return atoValueSeries;
                // These descriptors have no list in this cache and give null.
                case DataSeries.PointAndFigureDirection:
                case DataSeries.DotTick:
                case DataSeries.AverageTick:
                    return null;
                case DataSeries.MidPoint:
                    return MidPointSeries;
                case DataSeries.Average:
                    return AverageSeries;
                case DataSeries.TrueHigh:
                    return TrueHighSeries;
                case DataSeries.TrueLow:
                    return TrueLowSeries;
                case DataSeries.TrueRange:
                    return TrueRangeSeries;
                case DataSeries.FirstStudy:
                    // First study is a special case; it will return closeSeries if chart
                    // is calculating its own first study.
                    if (study == firstStudy)
                        return closeSeries;
                    else
                        return FirstStudySeries;
                case DataSeries.OnBalanceVolume:
                    return OnBalanceVolumeSeries;
            }
            // Any descriptor not listed above also gives null.
            return null;
        }


    }

}
