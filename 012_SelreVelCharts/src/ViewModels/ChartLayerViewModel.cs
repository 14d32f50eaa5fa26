/*
 * Holds one layer of a chart: it parses a symbol string into symbols, resolves them to instruments
 * through an InstrumentHandler, and keeps one ChartExpression per instrument, tied to every panel
 * through StudyGroups. Bar data from a TimeSeriesCache and trade data from a TimeAndSalesHandler
 * both arrive through HandleDataChanged. That method updates the expressions, sets the bar-index
 * fields and calls UpdateHandler. Bar width, bar window and data rules are first stored as pending
 * values and pushed to the cache; a data event carrying a matching value confirms them. The host
 * hooks the Action properties to hear about layer, panel, price, title, alert and instrument
 * changes. OnDispose unhooks the theme and formula events and ends all watching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using System.ComponentModel;
using System.Text;

using SelreVel.ApplicationModel;
using SelreVel.Charts.Models;
using SelreVel.Core;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeAndSales;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
using SelreVel.Logging;
using SelreVel.Quotes;
using SelreVel.Studies;
using SelreVel.Windows.Media;

namespace SelreVel.Charts.ViewModels
{
    /// <summary>
    /// Owns the time-series cache, the time-and-sales handler and the instrument handler that
    /// Initialize creates, and releases them in OnDispose.
    /// </summary>
    public class ChartLayerViewModel : ViewModel, IDisposable
    {
        /// <summary>
        /// One logger shared by all instances and keyed on the declaring type; HandleDataChanged
        /// and Initialize write the exceptions they catch to it.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region TI data

        /// <summary>
        /// Bar indexes that the two OnDataChanged overloads set before UpdateHandler runs: ChgBar
        /// is the first bar to redraw, CurBar is the latest bar not after the current time, and
        /// RefBar is the reference bar reported by the data source.
        /// </summary>
        public int ChgBar { get; set; }
        public int CurBar { get; set; }
        public int RefBar { get; set; }
        public int ChgBarNoNaN { get; set; }
        public int CurBarNoNaN { get; set; }
        public int RefBarNoNaN { get; set; }
        /// <summary>
        /// On the bar path this holds a DataEventArgs.DataEventType cast to int. On the
        /// time-and-sales path it holds the 0, 1 or 2 code set there, so its meaning depends on
        /// which path ran last.
        /// </summary>
        public int EventType { get; private set; }

        #endregion

        /// <summary>
        /// CanAddPanel and AddPanel() stop at 255 panels; RemovePanel never takes the count below
        /// MinPanels, so a layer keeps at least one panel.
        /// </summary>
        private const int MaxPanels = 255;
        private const int MinPanels = 1;
        /// <summary>
        /// With TSE enabled and a width other than zero-minute, the BarWindow setter asks the cache
        /// and the time-and-sales handler for this many bars back, whatever the caller requested.
        /// </summary>
        private const int TSE_BARBACKS = 1;
        /// <summary>
        /// Used as the bars-back value instead of TSE_BARBACKS when TSEDelay is set and the pending
        /// width is a minute width of 30 or less; IsThirtyMinute and IsLessThanThirtyMinute also
        /// compare against it.
        /// </summary>
        private const int TSE_BARBACKS_DELAY = 30;
        // Ticks per time-and-sales line (LineWindowState.MaxTicksPerLine): every trade is its own line.
        private const int ALL_TRADES = 1;
        private TimeAxisDataModel timeAxis;
        private ChartPanelViewModel activePanel;
        /// <summary>
        /// Passed as the first argument to every host callback, so the host can tell which layer
        /// raised it.
        /// </summary>
        private int layerIndex;
        /// <summary>
        /// Index of activePanel in panels, kept in step by the ActivePanel setter and by
        /// MovePanelDown and MovePanelUp.
        /// </summary>
        private int panelIndex;
        private int labelIndex;
        private bool isNewLayer;
        private bool enableTSE;
        private bool tseDelay;
        private bool tseSnapshot;
        private CoreMain coreMain;
        private Chart chart;
        private TimeSeriesCache tsc;
        private TimeAndSalesHandler tns;
        private InstrumentHandler instHandler;
        /// <summary>
        /// The symbol set now being evaluated. ProcessSymbols commits it once it is no longer
        /// pending and then takes the next entry from symbolQueue.
        /// </summary>
        private SymbolCollection pendingSymbols;
        /// <summary>
        /// Bar times from the last bar data event; OnDataChanged scans it to find CurBar.
        /// </summary>
        private IList<DateTime> timeArray;
        private IList<DateTime> timeArrayNoNaN;
        /// <summary>
        /// Width requested through BarWidth but not yet confirmed by a data event; null while
        /// nothing is pending. The two OnDataChanged overloads drop events until it is confirmed.
        /// </summary>
        private BarWidthVal pendingBarWidth;
        /// <summary>
        /// Window requested through BarWindow; it is cleared when a bar data event reports an equal
        /// window.
        /// </summary>
        private BarWindowState pendingBarWindow;
        /// <summary>
        /// Rules requested through DataRules; they are cleared when a bar data event reports equal
        /// rules.
        /// </summary>
        private DataRules pendingDataRules;
        /// <summary>
        /// Both intraday dates stay at DateTime.MaxValue until a new tick or line arrives on the
        /// time-and-sales path.
        /// </summary>
        private DateTime intradayTradingDate;
        private DateTime intradayNextOpeningTime;

        /// <summary>
        /// Fields watched in the cache while the bar width is time based. This is also the starting
        /// set in descriptors.
        /// </summary>
        private static TSCDescriptor[] BarDescriptors =
            {
                TSCDescriptor.HIGH,
                TSCDescriptor.LOW,
                TSCDescriptor.OPEN,
                TSCDescriptor.LAST,
                TSCDescriptor.VOLUME,
                TSCDescriptor.OPEN_INT,
                TSCDescriptor.BUY_VOLUME,
                TSCDescriptor.SELL_VOLUME,
                TSCDescriptor.ATO_VOLUME,
                TSCDescriptor.VALUE,
                TSCDescriptor.BUY_VALUE,
                TSCDescriptor.SELL_VALUE,
                TSCDescriptor.ATO_VALUE
            };

        /// <summary>
        /// Fields watched in the cache while the bar width is not time based, as the BarWidth
        /// setter chooses.
        /// </summary>
        private static TSCDescriptor[] PFDescriptors =
            {
                TSCDescriptor.HIGH,
                TSCDescriptor.LOW,
                TSCDescriptor.OPEN,
                TSCDescriptor.LAST,
                TSCDescriptor.PF_DIRECTION
            };

        /// <summary>
        /// Fields watched in the cache while IsTic is true.
        /// </summary>
        private static TSCDescriptor[] TicDescriptors =
            {
                TSCDescriptor.HIGH,
                TSCDescriptor.LOW,
                TSCDescriptor.OPEN,
                TSCDescriptor.LAST,
                TSCDescriptor.DOT_TICK
            };

        /// <summary>
        /// Quote fields requested for each instrument; OnInstChanged copies the SYMBOL,
        /// INST_DESCRIPTION and SCALE updates onto the matching expression.
        /// </summary>
        private static InstField[] InstFields =
            {
                InstField.SYMBOL,
                InstField.INST_DESCRIPTION,
                InstField.SCALE
            };

        /// <summary>
        /// Taken from the last bar data event and exposed through BarDateCalc.
        /// </summary>
        private IBarDateCalculator barDateCalc;
        private bool isTic;
        /// <summary>
        /// List order is display order; a panel's position here is the panel index passed to
        /// PanelUpdateHandler and PriceUpdateHandler.
        /// </summary>
        private List<ChartPanelViewModel> panels = new List<ChartPanelViewModel>();
        /// <summary>
        /// One expression per instrument. The first one decides Foreground, Symbol and
        /// FirstInstrument.
        /// </summary>
        private ChartExpressionCollection expressions = new ChartExpressionCollection();
        /// <summary>
        /// Expressions parked for reuse. CreateExpression, AddInstrument and AddInstruments pop
        /// from here before building a new expression, and RemoveExpressions disposes their study
        /// groups.
        /// </summary>
        private Stack<ChartExpression> expressionStack = new Stack<ChartExpression>();
        /// <summary>
        /// Kept as a field so that RemoveExpression detaches the same delegate instance that
        /// AddExpression attached.
        /// </summary>
        private EventHandler titleChanged;
        /// <summary>
        /// Kept as fields so that OnDispose removes the same delegate instances that Initialize
        /// attached.
        /// </summary>
        private EventHandler themeChangedHandler;
        private EventHandler formulasChangedHandler;
        /// <summary>
        /// The last UPDATE bar event, replayed by HandleFormulasChanged.
        /// </summary>
        private DataEventArgs lastDataEvent;
        private List<int> removeTimeSeriesIndexes = new List<int>();
        private List<DateTime> addTimeSeriesValues = new List<DateTime>();
        /// <summary>
        /// The descriptor set currently registered with the cache. RemoveWatching is called with
        /// this array before it is replaced, so it must match what AddWatching was last given.
        /// </summary>
        private TSCDescriptor[] descriptors = BarDescriptors;
        /// <summary>
        /// SetSymbols requests waiting their turn; ProcessSymbols evaluates them one at a time.
        /// </summary>
        private Queue<SymbolCollection> symbolQueue = new Queue<SymbolCollection>();
        /// <summary>
        /// Symbols already committed to the layer. AddSymbols compares by text against these to
        /// skip repeats.
        /// </summary>
        private SymbolCollection symbols = new SymbolCollection();
        /// <summary>
        /// Instruments that have an expression; AddInstrument and AddInstruments use it to skip
        /// duplicates.
        /// </summary>
        private List<IInstrument> instruments = new List<IInstrument>();
        /// <summary>
        /// Instruments currently being watched. The Instruments property returns a copy of it, and
        /// RemoveInstruments ends watching for each entry.
        /// </summary>
        private List<IInstrument> watchList = new List<IInstrument>();
        /// <summary>
        /// Confirmed width, replaced only when a data event matches pendingBarWidth.
        /// </summary>
        private BarWidthVal barWidth = new BarWidthVal();
        /// <summary>
        /// Window reported by the last data event, or rebuilt from the handler's line window on the
        /// time-and-sales path.
        /// </summary>
        private BarWindowState barWindow = new BarWindowState();
        /// <summary>
        /// With TSE enabled, the window the caller actually asked for, before the bars back are cut
        /// down to TSE_BARBACKS or TSE_BARBACKS_DELAY. For special chart types it only grows.
        /// </summary>
        private BarWindowState actualBarWindow = new BarWindowState();
        private DataRules dataRules = new DataRules();
        private bool showBarWidth;
        private bool showDates;
        private bool showStudy;
        private bool showSymbol = true;
        /// <summary>
        /// First expression's instrument as last seen by OnExpressionsChanged, used to detect when
        /// it changes.
        /// </summary>
        private IInstrument firstInstrument;

        #region Data TI

        /// <summary>
        /// Callbacks set by the host. The wrapper methods below test each one for null and add the
        /// layer index before calling.
        /// </summary>
        public Action<int> UpdateHandler { get; set; }
        public Action<ChartPanelViewModel, int, int> PanelUpdateHandler { get; set; }

        public Action<ChartExpression, int, int> PriceUpdateHandler { get; set; }
        public Action<EventArgs, int> TitleUpdateHandler { get; set; }

        public Action<int> InstrumentChangedHandler { get; set; }
        
        public Action<EventArgs, int> SendAlertMessageBoxHandler { get; set; }

        /// <summary>
        /// Called from the bar path for each updated expression when TSE is enabled, with the layer
        /// index, the symbol, the width type as int and the bar width.
        /// </summary>
        public Action<int, String, int, int> OnRTDataResponse { get; set; }

        /// <summary>
        /// Used by StartWatchingTSSExtraSymbol and by OnInstChanged. The arguments are the layer
        /// index, symbol, width type, width, bars back, bars forward and a response callback, which
        /// is null from OnInstChanged.
        /// </summary>
        public Action<int, string, int, int, int, int, StudyExtraSymbolResponseDelegate> OnTSSExtraSymbolRequest { get; set; }
        
        // Layer is updated
        internal void Update()
        {
            // Both OnDataChanged overloads set ChgBar, CurBar, RefBar and EventType just before
            // calling here. The handler gets only the layer index and can read those values back
            // from the layer.
            if (UpdateHandler != null)
                UpdateHandler(layerIndex);
        }

        internal void UpdatePanel(ChartPanelViewModel panel)
        {
            if (PanelUpdateHandler != null)
            {
                // A panel that does not belong to this layer gives -1 here and is not reported.
                int index = panels.IndexOf(panel);
                if (index >= 0)
                    PanelUpdateHandler(panel, layerIndex, index);
            }
        }

        internal void UpdatePrice(ChartPanelViewModel panel, ChartExpression expr)
        {
            if (PriceUpdateHandler != null)
            {
                // As in UpdatePanel, a price change for a panel outside this layer is dropped.
                int index = panels.IndexOf(panel);
                if (index >= 0)
                    PriceUpdateHandler(expr, layerIndex, index);
            }
        }

        internal void UpdateTitle(EventArgs e)
        {
            if (TitleUpdateHandler != null)
                TitleUpdateHandler(e, layerIndex);
        }

        internal void InstrumentChanged()
        {
            if (InstrumentChangedHandler != null)
                InstrumentChangedHandler(layerIndex);
        }

        internal void ShowAlertMsg(String msg, int timeout)
        {
            // Shows a transient alert through the application-wide event bus rather than through
            // the host callbacks; the third argument is always false here.
            this.coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.ALERT_MSG, new AlertMsgEventArgs(msg, timeout, false));
        }
        
        internal void AlertMessageBoxHandler(EventArgs e)
        {
            // Receives the AlertMessageBoxArgs built by OnAlertMessageBox.
            if (SendAlertMessageBoxHandler != null)
                SendAlertMessageBoxHandler(e, layerIndex);
        }

        private void HandleFormulasChanged(object sender, EventArgs e)
        {
            // Recalculates expressions after a formula change by replaying the last UPDATE event.
            // Nothing happens until the first UPDATE has arrived.
            if (lastDataEvent != null)
                OnDataChanged(sender, lastDataEvent);
        }

        private void HandleDataChanged(object sender, object e)
        {
            // Single callback given to both the cache and the time-and-sales handler. It
            // dispatches on the exact runtime type, so a subclass of either argument type matches
            // neither branch. Exceptions, including the one GetType raises on a null argument, are
            // logged and not rethrown.
            try
            {
                Type type = e.GetType();
                if (type == typeof(DataEventArgs))
                {
                    DataEventArgs ae = e as DataEventArgs;
                    // Only UPDATE events are kept for replay. CLEAR and REPLACE events are still
                    // processed but not stored.
                    if (ae != null && ae.EventType == DataEventArgs.DataEventType.UPDATE)
                        lastDataEvent = ae;
                    OnDataChanged(sender, ae);
                }
                else if (type == typeof(TimeAndSalesEventArgs))
                {
                    TimeAndSalesEventArgs ae = e as TimeAndSalesEventArgs;
                    OnDataChanged(sender, ae);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        private void OnDataChanged(object sender, DataEventArgs e)
        {
            // Nothing is done before the cache exists or after OnDispose has cleared it.
            if (e == null || tsc == null)
                return;
            
            // Update bar window info.
            this.timeArray = e.TimeArray;
            this.barWindow = e.BarWindow;
            this.dataRules = e.DataRules;
            this.barDateCalc = e.BarDateCalc;

            // While a bar width change is pending, events for the old width are dropped. Only a
            // matching width, or a REPLACE event, gets through. A matching width becomes the
            // confirmed barWidth.
            if (pendingBarWidth != null)
            {
                // Example: pending width 5-minute, confirmed Daily. A Daily UPDATE event is
                // dropped. A REPLACE event passes through but leaves the 5-minute width pending.
                // An event carrying 5-minute confirms it.
                if (pendingBarWidth.Equals(e.BarWidthVal))
                {
                    barWidth = e.BarWidthVal;
                    pendingBarWidth = null;
                }
                else if (e.EventType != DataEventArgs.DataEventType.REPLACE)
                    return;
            }

            // barWindow was just set from the event, so this clears the pending window only when
            // the event reports the requested window.
            if (pendingBarWindow != null && pendingBarWindow.Equals(this.barWindow))
                pendingBarWindow = null;

            if (pendingDataRules != null && pendingDataRules.Equals(this.dataRules))
                pendingDataRules = null;

            int index, minIndex = int.MaxValue;
            // Only instruments that have an expression are updated. Each expression marks itself
            // as needing a recalculation.
            foreach (InstUpdate instUpdate in e.InstUpdates.Values)
            {
                IInstrument inst = instUpdate.Instrument;
                if (expressions.Contains(inst))
                {
                    ChartExpression expr = expressions[inst];
                    index = expr.Update(instUpdate, e);
                    // With TSE enabled, every UPDATE tells the host which symbol received
                    // real-time data, using the confirmed width.
                    if (this.EnableTSE && e.EventType == DataEventArgs.DataEventType.UPDATE)
                    {
                        if (index != int.MaxValue || e.InstUpdates.Contains(expr.Instrument))
                            OnRTDataResponse(layerIndex, expr.Instrument.Symbol, (int)barWidth.WidthType, barWidth.BarWidth);
                    }
                        
                    if (index < minIndex)
                        minIndex = index;

                    expr.NeedCalculate = true;
                }
            }

            this.RefBar = e.RefBar;
            // A RefBarTime of DateTime.MaxValue makes CurBar equal RefBar. Otherwise the times are
            // scanned backwards for the last bar at or before DateTime.UtcNow. Example: 09:00,
            // 09:05, 09:10 with the time now 09:07 gives CurBar 1. An empty array, or one with
            // only future times, gives -1.
            if (barWindow.RefBarTime == DateTime.MaxValue)
                this.CurBar = this.RefBar;
            else
            {
                DateTime utcnow = DateTime.UtcNow;
                int i = timeArray.Count - 1;
                for (; i >= 0; i--)
                {
                    if (timeArray[i] <= utcnow)
                        break;
                }
                this.CurBar = i;
            }
            this.EventType = (int)e.EventType;
            // CLEAR marks everything from RefBar as changed. Any other event marks from bar 0.
            if (e.EventType == DataEventArgs.DataEventType.CLEAR)
                this.ChgBar = this.RefBar;
            else
                this.ChgBar = 0;

            Update();
        }

        private void OnDataChanged(object sender, TimeAndSalesEventArgs e)
        {
            // Nothing is done before the time-and-sales handler exists or after OnDispose has
            // cleared it.
            if (e == null || tns == null)
                return;
            
            // Same pending-width rule as the bar path: events are dropped until the time-and-sales
            // width is confirmed, except SEARCH_COMPLETE.
            if (pendingBarWidth != null)
            {
                // Only the time-and-sales width confirms here. While another width is pending,
                // only SEARCH_COMPLETE passes through.
                if (pendingBarWidth.Equals(BarWidthVal.TimeAndSalesBarWidth))
                {
                    barWidth = BarWidthVal.TimeAndSalesBarWidth;
                    pendingBarWidth = null;
                }
                else if (e.ChangedVal != TimeAndSalesEventArgs.ChangedVals.SEARCH_COMPLETE)
                    return;
            }

            int index, minIndex = int.MaxValue;
            // Unlike the bar path, every expression is updated, whatever instrument it holds.
            foreach (ChartExpression expr in expressions)
            {
                index = expr.Update(e);
                if (index < minIndex)
                    minIndex = index;
            }

            // RefBar and CurBar both take the smallest index any expression returned; with no
            // expressions they stay at int.MaxValue.
            this.RefBar = minIndex;
            this.CurBar = minIndex;

            // EventType is set to 0 for CLEAR or REPLACE, 1 for a new tick or line and 2 for SEARCH_COMPLETE.
            // Other changes leave EventType as it was.
            if (e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.CLEAR) || e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.REPLACE))
            {
                this.EventType = 0;
                this.ChgBar = minIndex;
            }
            else if (e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.NEW_TICK_ADDED) || e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.NEW_LINE_ADDED))
            {
                this.EventType = 1;
                this.ChgBar = 0;

                // On a new tick or line the bar window follows the handler's line window, and the intraday
                // dates are refreshed.
                barWindow = new BarWindowState(tns.LineWindow.RefBarTime, tns.LineWindow.LinesBack, tns.LineWindow.LinesForward);
                this.intradayTradingDate = tns.IntradayTradingDate;
                this.intradayNextOpeningTime = tns.IntradayNextOpeningTime;
            }
            else if (e.ChangedVal.Equals(TimeAndSalesEventArgs.ChangedVals.SEARCH_COMPLETE))
            {
                this.EventType = 2;
                this.ChgBar = 0;
            }else
                this.ChgBar = 0;

            Update();
        }

        #endregion

        /// <summary>
        /// EnableTSE is copied from the chart before Initialize runs, because the TimeSeriesCache
        /// constructor takes it as an argument.
        /// </summary>
        public ChartLayerViewModel(CoreMain coreMain, Chart chart, int layerIndex = 0)
        {
            this.coreMain = coreMain;
            this.chart = chart;
            this.timeAxis = new TimeAxisDataModel();
            this.layerIndex = layerIndex;
            this.isNewLayer = true;
            this.EnableTSE = this.chart.EnableTSE;
            this.TSEDelay = false;
            this.TSESnapshot = false;
            Initialize();
        }

        private void Initialize()
        {
            // The delegate is created once so that AddExpression and RemoveExpression attach and
            // detach the same instance.
            this.titleChanged = new EventHandler(OnTitleChanged);

            this.themeChangedHandler = new EventHandler(OnThemeChanged);
            ThemeManager.CurrentThemeChanged += themeChangedHandler;

            // 012 does not reference 018, so the formula manager's event is joined by reflection.
            this.formulasChangedHandler = new EventHandler(HandleFormulasChanged);
            UberMgr.Instance.FormulaMgr.GetType().GetEvent("FormulasChanged").AddEventHandler(UberMgr.Instance.FormulaMgr, formulasChangedHandler);

            // If a constructor here throws, the error is logged and the handlers after it stay
            // null. The data paths then return early, and AddToWatchList does nothing.
            try
            {
                // All three handlers receive the Dispatcher property, which returns null.
                this.tsc = new TimeSeriesCache(coreMain, HandleDataChanged, Dispatcher, chart.BarQueue, this.EnableTSE);
                this.tns = new TimeAndSalesHandler(coreMain, HandleDataChanged, null, Dispatcher);

                this.instHandler = new InstrumentHandler(coreMain, OnInstChanged, OnQMacroChanged, chart.BarQueue, Dispatcher);

                if (pendingBarWidth != null)
                    this.BarWidth = pendingBarWidth;
                if (pendingBarWindow != null)
                    this.BarWindow = pendingBarWindow;
                if (pendingDataRules != null)
                    this.DataRules = pendingDataRules;

                // DateTime.MaxValue means no intraday trading date or opening time is known yet.
                intradayTradingDate = DateTime.MaxValue;
                intradayNextOpeningTime = DateTime.MaxValue;
            }
            catch (Exception e)
            {
                log.Error(e, e);
            }
        }

        protected override void OnDispose()
        {
            // Shared events are detached first, using the delegate instances stored by Initialize.
            ThemeManager.CurrentThemeChanged -= themeChangedHandler;
            UberMgr.Instance.FormulaMgr.GetType().GetEvent("FormulasChanged").RemoveEventHandler(UberMgr.Instance.FormulaMgr, formulasChangedHandler);

            // Symbols and expressions are removed while the cache and the time-and-sales handler
            // still exist, so that RemoveInstruments can send them its EndWatching calls.
            if (symbols != null)
                RemoveSymbols();
            if (expressions != null)
                RemoveExpressions();

            if (tsc != null)
            {
                tsc.Dispose();
                tsc = null;
            }
            if (tns != null)
            {
                tns.Dispose();
                tns = null;
            }

            // By this point RemoveSymbols has already emptied watchList, and the handlers are
            // null, so this call only clears the lists.
            if (watchList != null)
                RemoveInstruments();
            if (instHandler != null)
            {
                instHandler.Dispose();
                instHandler = null;
            }

            if (timeArray != null) timeArray.Clear();
            if (timeArrayNoNaN != null) timeArrayNoNaN.Clear();
            if (removeTimeSeriesIndexes != null) removeTimeSeriesIndexes.Clear();
            if (addTimeSeriesValues != null) addTimeSeriesValues.Clear();
            
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Builds a new snapshot on each get. Panels are listed in display order with the width,
        /// window, rules, symbols and time axis.
        /// </summary>
        public ChartLayerDataModel DataModel
        {
            get
            {
                ChartLayerDataModel model = new ChartLayerDataModel();
                foreach (ChartPanelViewModel panel in panels)
                    model.Panels.Add(panel.DataModel);
                model.BarWidth = this.BarWidth;
                model.BarWindow = this.BarWindow;
                model.DataRules = this.DataRules;
                model.Symbols = this.Symbols;
                model.TimeAxis = this.timeAxis;
                return model;
            }
            set
            {
                // Existing panels are reused by position and extra models get new panels. Example:
                // three panels and a one-panel model: panel 0 is reused, then j counts down over 2
                // and 1, removing panels[2] and panels[1].
                ChartPanelDataModelCollection models = value.Panels;
                int i = 0;
                for (; i < models.Count; i++)
                {
                    ChartPanelViewModel panel;
                    if (i < panels.Count)
                        panel = panels[i];
                    else
                    {
                        panel = new ChartPanelViewModel();
                        AddPanel(panel);
                    }
                    panel.DataModel = models[i];
                }
                for (int j = panels.Count; j-- > i; )
                    RemovePanel(panels[j]);
                // Even an empty model leaves one panel, and the first panel becomes active without
                // changing panelIndex.
                if (panels.Count == 0)
                    AddPanel(new ChartPanelViewModel());

                activePanel = panels[0];

                this.BarWidth = value.BarWidth;
                this.BarWindow = value.BarWindow;
                this.DataRules = value.DataRules;
                this.timeAxis = value.TimeAxis;
                // Symbols are set after width, window and rules, so AddToWatchList watches the new
                // instruments with the new width and descriptors.
                this.Symbols = value.Symbols;

                if (DataLoaded != null)
                    DataLoaded(this, EventArgs.Empty);
            }
        }
        public event EventHandler DataLoaded;

        public Dispatcher Dispatcher
        {
            // Always null; this is the value Initialize passes to the cache, the time-and-sales
            // handler and the instrument handler.
            get { return null; }
        }

        #region TimeAxis

        public TimeAxisDataModel TimeAxis
        {
            get { return this.timeAxis; }
            set
            {
                timeAxis = value;
            }
        }

        public IList<DateTime> TimeArray
        {
            get { return timeArray; }
            set
            {
                timeArray = value;
            }
        }

        public IList<DateTime> TimeArrayNoNaN
        {
            get { return timeArrayNoNaN; }
            set
            {
                timeArrayNoNaN = value;
            }
        }

        public InstrumentHandler InstHandler { get { return instHandler; } }

        public bool IsLinear
        {
            get 
            {
                // Uses the confirmed rules and width. The axis is linear only when NoGap is off
                // and the width is neither zero-minute nor price based.
                return !dataRules.NoGap && !barWidth.IsZeroMinute && !barWidth.IsPriceBased;
            }
        }

        public TimeSpan BarTimeSpan
        {
            get
            {
                // Reads the width last handed to the cache, which may still be pending. For
                // MONTHLY, DateTime.MinValue.AddMonths(1) - DateTime.MinValue is 31 days, the
                // length of January. Every other width type gives TimeSpan.Zero.
                TimeSpan ts = TimeSpan.Zero;
                switch (tsc.BarWidth.WidthType)
                {
                    case BarWidthVal.BarWidthType.DAILY:
                        ts = TimeSpan.FromDays(tsc.BarWidth.BarWidth);
                        break;
                    case BarWidthVal.BarWidthType.MINUTE:
                        ts = TimeSpan.FromMinutes(tsc.BarWidth.BarWidth);
                        break;
                    case BarWidthVal.BarWidthType.MONTHLY:
                        ts = DateTime.MinValue.AddMonths(tsc.BarWidth.BarWidth) - DateTime.MinValue;
                        break;
                }
                return ts;
            }
        }

        public bool IsTic
        {
            get { return isTic; }
            set
            {
                // Every watched instrument is unregistered with the old descriptor set before it
                // is registered with the new one, so the cache never holds both sets for the same
                // instrument.
                if (isTic != value)
                {
                    isTic = value;
                    tsc.RemoveWatching(Instruments, descriptors);
                    if (isTic)
                        descriptors = TicDescriptors;
                    else
                        descriptors = BarDescriptors;
                    tsc.AddWatching(Instruments, descriptors);
                }
            }
        }

        public IBarDateCalculator BarDateCalc
        {
            get { return barDateCalc; }
        }

        #endregion

        #region BarWidth

        public BarWidthVal BarWidth
        {
            get { return barWidth; }
            set
            {
                // A null value is ignored.
                if (value == null)
                    return;

                // Goes ahead when the value differs from the confirmed width, or when a different
                // width is pending. Re-requesting the confirmed width therefore cancels an
                // outstanding request for another width.
                if (barWidth == null || !barWidth.Equals(value) || (pendingBarWidth != null && !pendingBarWidth.Equals(value)))
                {
                    pendingBarWidth = value;

                    // Bar widths go to the cache; the time-and-sales width only starts the
                    // time-and-sales handler.
                    if (!pendingBarWidth.Equals(BarWidthVal.TimeAndSalesBarWidth))
                    {
                        if (tsc != null)
                        {
                            tsc.BarWidth = value;
                            // Descriptors are swapped only when the width moves between time based
                            // and not time based. Example: Daily to 5-minute keeps BarDescriptors;
                            // Daily to point-and-figure switches to PFDescriptors.
                            if (barWidth == null || barWidth.IsTimeBased != pendingBarWidth.IsTimeBased)
                            {
                                // Descriptors change when TimeBased changes.
                                tsc.RemoveWatching(Instruments, descriptors);
                                if (pendingBarWidth.IsTimeBased)
                                {
                                    descriptors = BarDescriptors;
                                    // Reset special chart type studies to pure bar studies
                                    foreach (ChartPanelViewModel panel in panels)
                                    {

                                        // Returning to a time-based width turns any panel showing
                                        // point-and-figure, Renko, Kagi or line-break back into a
                                        // plain BarStudy.
                                        if (panel.IsPointAndFigure || panel.IsRenko || panel.IsKagi || panel.IsLineBreak)
                                        {
                                            panel.ChangeChartType(new BarStudy());
                                        }
                                    }
                                }
                                else
                                    descriptors = PFDescriptors;

                                tsc.AddWatching(Instruments, descriptors);
                            }
                        }
                    }
                    else
                    {
                        if (tns != null)
                        {
                            // Only the first watched instrument is started on the time-and-sales
                            // handler.
                            if (watchList != null && watchList.Count > 0)
                                this.tns.StartWatching(watchList[0]);
                        }
                    }
                }
            }
        }

        public BarWidthVal PendingBarWidth
        {
            // The requested width if one is pending, otherwise the confirmed one. Most of the
            // checks below read this, so they follow the latest request.
            get { return pendingBarWidth != null ? pendingBarWidth : barWidth; }
        }

        public bool IsPendingBarWidth
        {
            get { return pendingBarWidth != null; }
        }

        /// <summary>
        /// Reads the confirmed width, not the pending one, as do the Is... flags below.
        /// </summary>
        public BarWidthVal.BarWidthType BarWidthType { get { return barWidth.WidthType; } }

        public bool IsZeroMinute { get { return IsMinute(0); } }
        public bool IsOneMinute { get { return IsMinute(1); } }
        public bool IsFiveMinute { get { return IsMinute(5); } }
        public bool IsTenMinute { get { return IsMinute(10); } }
        public bool IsFifteenMinute { get { return IsMinute(15); } }
        public bool IsTwentyMinute { get { return IsMinute(20); } }
        /// <summary>
        /// TSE_BARBACKS_DELAY is 30, so this is the 30-minute check.
        /// </summary>
        public bool IsThirtyMinute { get { return IsMinute(TSE_BARBACKS_DELAY); } }
        public bool IsSixtyMinute { get { return IsMinute(60); } }
        private bool IsMinute(int minutes)
        {
            return barWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && barWidth.BarWidth == minutes;
        }
        public bool IsDaily { get { return barWidth.WidthType == BarWidthVal.BarWidthType.DAILY; } }
        public bool IsWeekly { get { return barWidth.WidthType == BarWidthVal.BarWidthType.WEEKLY; } }
        public bool IsMonthly { get { return barWidth.WidthType == BarWidthVal.BarWidthType.MONTHLY; } }
        public bool IsQuarterly { get { return barWidth.WidthType == BarWidthVal.BarWidthType.QUARTERLY; } }
        public bool IsYearly { get { return barWidth.WidthType == BarWidthVal.BarWidthType.YEARLY; } }

        public bool IsLessThanThirtyMinute
        {
            // Inclusive and based on the pending width: 30-minute gives true, 60-minute gives
            // false, and any non-minute width gives false.
            get { return PendingBarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && PendingBarWidth.BarWidth <= TSE_BARBACKS_DELAY; }
        }

        public DateTime IntradayTradingDate
        {
            get
            {
                return intradayTradingDate;
            }
        }

        public DateTime IntradayNextOpeningTime
        {
            get
            {
                return intradayNextOpeningTime;
            }
        }

        public event EventHandler BarWidthChanged;

        private void OnBarWidthChanged(EventArgs e)
        {
            if (BarWidthChanged != null)
                BarWidthChanged(this, EventArgs.Empty);

            RaisePropertyChanged("BarWidth");
            RaisePropertyChanged("Dates");
            RaisePropertyChanged("IsZeroMinute");
            RaisePropertyChanged("IsOneMinute");
            RaisePropertyChanged("IsFiveMinute");
            RaisePropertyChanged("IsTenMinute");
            RaisePropertyChanged("IsFifteenMinute");
            RaisePropertyChanged("IsTwentyMinute");
            RaisePropertyChanged("IsThirtyMinute");
            RaisePropertyChanged("IsSixtyMinute");
            RaisePropertyChanged("IsDaily");
            RaisePropertyChanged("IsWeekly");
            RaisePropertyChanged("IsMonthly");
            RaisePropertyChanged("IsQuarterly");
            RaisePropertyChanged("IsYearly");
        }

        #endregion

        #region BarWindow

        public BarWindowState PendingBarWindow
        {
            // The requested window if one is pending, otherwise the window from the last data
            // event.
            get { return pendingBarWindow != null ? pendingBarWindow : barWindow; }
        }

        public BarWindowState BarWindow
        {
            get { return barWindow; }
            set
            {
                // A null value is ignored.
                if (value == null)
                    return;

                // Forces the window to be re-sent after leaving zero-minute bars under TSE, even
                // when the window itself is unchanged.
                bool force = ForceResetBarsBackFromTicks();

                if (barWindow == null || !barWindow.Equals(value) || (pendingBarWindow != null && !pendingBarWindow.Equals(value)) || force)
                {
                    pendingBarWindow = value;
                    // Without TSE, the requested window goes unchanged to the cache, and to the
                    // time-and-sales handler as a line window of single trades.
                    if (!EnableTSE)
                    {
                        if (tsc != null)
                            tsc.SetBarWindow(value.RefBarTime, value.BarsBack, value.BarsForward);
                        if (tns != null)
                            tns.SetLineWindow(new LineWindowState(value.RefBarTime, value.BarsBack, value.BarsForward, ALL_TRADES));
                    }
                    else
                    {
                        // Example with TSE on and special chart types off: actualBarWindow takes
                        // any new window. With a special chart type it takes a window only when
                        // that window asks for more bars back than the current one.
                        if (!this.IsSpecialChartType || value.BarsBack > actualBarWindow.BarsBack)
                            actualBarWindow = value;
                        if (tsc != null)
                        {
                            // Zero-minute bars get the full bars back. Other widths get 30 when
                            // TSEDelay is on and the pending width is a minute width of 30 or
                            // less, otherwise 1. Example: 5-minute, TSEDelay on, 500 requested, so
                            // the cache gets 30.
                            if(PendingBarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && PendingBarWidth.BarWidth == 0)
                                tsc.SetBarWindow(value.RefBarTime, value.BarsBack, value.BarsForward);
                            else
                                tsc.SetBarWindow(value.RefBarTime, tseDelay && IsLessThanThirtyMinute ? TSE_BARBACKS_DELAY : TSE_BARBACKS, value.BarsForward);
                        }
                        if (tns != null)
                        {
                            // Widths whose enum value is below MINUTE, and zero-minute bars, get
                            // the full bars back; every other width gets TSE_BARBACKS lines.
                            if ((int)PendingBarWidth.WidthType < (int)BarWidthVal.BarWidthType.MINUTE || (PendingBarWidth.WidthType == BarWidthVal.BarWidthType.MINUTE && PendingBarWidth.BarWidth == 0))
                            {
                                tns.SetLineWindow(new LineWindowState(value.RefBarTime, value.BarsBack, value.BarsForward, ALL_TRADES));
                            }
                            else
                            {
                                tns.SetLineWindow(new LineWindowState(value.RefBarTime, TSE_BARBACKS, value.BarsForward, ALL_TRADES));
                            }
                        }
                    }
                }
            }
        }

        public BarWindowState ActualBarWindow
        {
            get { return actualBarWindow; }
            set
            {
                actualBarWindow = value;
            }
        }

        public bool IsPendingBarWindow
        {
            get { return pendingBarWindow != null; }
        }

        /// <summary>
        /// Both read the window from the last data event, not a pending one.
        /// </summary>
        public int BarsBack { get { return barWindow.BarsBack; } }

        public int BarsForward { get { return barWindow.BarsForward; } }

        private bool ForceResetBarsBackFromTicks()
        {
            bool force = false;
            // True only under TSE while the confirmed width is zero-minute and a different,
            // non-zero-minute width is pending.
            if (this.EnableTSE)
                force = pendingBarWidth != null && barWidth.IsZeroMinute && !pendingBarWidth.IsZeroMinute;
            return force;
        }

        public bool IsSpecialChartType
        {
            get
            {
                // Checks the pending width type and the first study of the first panel. With no
                // panels, FirstStudy is null, and the three type tests give false.
                return PendingBarWidth.WidthType == BarWidthVal.BarWidthType.POINT_AND_FIGURE
                    || PendingBarWidth.WidthType == BarWidthVal.BarWidthType.RENKO
                    || PendingBarWidth.WidthType == BarWidthVal.BarWidthType.LINEBREAK
                    || this.FirstStudy as RenkoStudy != null
                    || this.FirstStudy as KagiStudy != null
                    || this.FirstStudy as LineBreakStudy != null;
            }
        }

        public void SetBarWindow(DateTime refBarTime, int barsBack, int barsForward)
        {
            bool force = ForceResetBarsBackFromTicks();
            // A new window is built only when something differs from the current window or a reset
            // is forced, so repeated calls with the same values do not reach the cache.
            if (barsBack != BarsBack || barsForward != BarsForward || refBarTime != BarWindow.RefBarTime || force)
                BarWindow = new BarWindowState(refBarTime, barsBack, barsForward);
        }

        public void GetMaxBarWindow(ref int barsBack, ref int barsForward)
        {
            // Adds the largest lookback of any panel's master study group to the caller's values.
            // If a panel needs bars back and the caller passed 0, the count starts from 1.
            // Example: caller 0 and 0, panels needing 20 and 50 back and 5 forward, gives 51 back
            // and 5 forward.
            int bb = 0, bf = 0;
            foreach (ChartPanelViewModel panel in this.panels)
            {
                int pbb = panel.MasterStudyGroup.BarsBack;
                int pbf = panel.MasterStudyGroup.BarsForward;
                if (pbb > bb)
                    bb = pbb;
                if (pbf > bf)
                    bf = pbf;
            }
            if (bb > 0 && barsBack == 0)
                barsBack = 1;
            barsBack += bb;
            barsForward += bf;

            // A positive CacheBar replaces the computed bars back, and pending rules win over
            // confirmed ones. Example: CacheBar 300 turns the 51 above into 300.
            if (this.IsPendingDataRules && this.PendingDataRules.CacheBar > 0)
                barsBack = this.PendingDataRules.CacheBar;
            else if (this.dataRules.CacheBar > 0)
                barsBack = this.dataRules.CacheBar;
        }

        public void UpdateBarWindow()
        {

        }

        public event EventHandler BarWindowChanged;

        private void OnBarWindowChanged(EventArgs e)
        {
            if (BarWindowChanged != null)
                BarWindowChanged(this, EventArgs.Empty);

            RaisePropertyChanged("BarWindow");
            RaisePropertyChanged("Dates");
        }

        #endregion

        #region DataRules

        public DataRules PendingDataRules
        {
            // The requested rules if any are pending, otherwise the rules from the last data
            // event.
            get { return pendingDataRules != null ? pendingDataRules : dataRules; }
        }

        public DataRules DataRules
        {
            get { return dataRules; }
            set
            {
                // Same pending scheme as BarWidth: null is ignored, and the value is stored as
                // pending whenever it differs from the confirmed or the pending rules.
                if (value == null)
                    return;

                if (dataRules == null || !dataRules.Equals(value) || (pendingDataRules != null && !pendingDataRules.Equals(value)))
                {
                    pendingDataRules = value;
                    if (tsc != null)
                   {
                        // Under TSE the cache receives a copy with CacheBar set to 0, while
                        // pendingDataRules keeps the caller's CacheBar for GetMaxBarWindow.
                        tsc.TSCDataRules = !EnableTSE ? value :
                            new DataRules(value.GapFill, value.NoGap, value.AllData, value.AllTimes, value.IncludedSessions, value.UserSession, 0);
                   }

                   // Rules with a positive CacheBar also pass the current window back through
                   // SetBarWindow.
                   if (value.CacheBar > 0)
                        SetBarWindow(this.barWindow.RefBarTime, this.barWindow.BarsBack, this.barWindow.BarsForward);
                }
            }
        }

        public bool IsPendingDataRules
        {
            get { return pendingDataRules != null; }
        }

        public bool GapFill
        {
            // still fire set value when value equals
            get { return dataRules.GapFill; }
            set
            {
                // Comparing against the pending rules as well lets a caller undo a change that has
                // not yet been confirmed. The new rules are built from the confirmed rules with
                // only this field replaced.
                if (dataRules.GapFill != value || (pendingDataRules != null && pendingDataRules.GapFill != value))
                {
                    DataRules = new DataRules(value, dataRules.NoGap, dataRules.AllData, dataRules.AllTimes, dataRules.IncludedSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public bool NoGaps
        {
            get { return dataRules.NoGap; }
            set
            {
                if (dataRules.NoGap != value || (pendingDataRules != null && pendingDataRules.NoGap != value))
                {
                    DataRules = new DataRules(dataRules.GapFill, value, dataRules.AllData, dataRules.AllTimes, dataRules.IncludedSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public bool AllData
        {
            get { return dataRules.AllData; }
            set
            {
                if (dataRules.AllData != value || (pendingDataRules != null && pendingDataRules.AllData != value))
                {
                    // Unlike the neighbouring setters, this one starts from the pending rules when
                    // there are any, so other field changes that are not yet confirmed carry over
                    // into the new rules.
                    if (pendingDataRules != null)
                        DataRules = new DataRules(pendingDataRules.GapFill, pendingDataRules.NoGap, value, pendingDataRules.AllTimes, pendingDataRules.IncludedSessions, pendingDataRules.UserSession, pendingDataRules.CacheBar);
                    else
                        DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, value, dataRules.AllTimes, dataRules.IncludedSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public bool AllTimes
        {
            get { return dataRules.AllTimes; }
            set
            {
                if (dataRules.AllTimes != value || (pendingDataRules != null && pendingDataRules.AllTimes != value))
                {
                    DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, dataRules.AllData, value, dataRules.IncludedSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public DataRules.SessionFlags IncludedSessions
        {
            get { return dataRules.IncludedSessions; }
            set
            {
                if (dataRules.IncludedSessions != value || (pendingDataRules != null && pendingDataRules.IncludedSessions != value))
                {
                    DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, dataRules.AllData, dataRules.AllTimes, value, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public OpenCloseTime UserSession
        {
            // Reads the rules last handed to the cache, not the confirmed dataRules that the
            // setter compares against.
            get { return tsc.TSCDataRules.UserSession; }
            set
            {
                if (dataRules.UserSession != value || (pendingDataRules != null && pendingDataRules.UserSession != value))
                {
                    DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, dataRules.AllData, dataRules.AllTimes, dataRules.IncludedSessions, value, dataRules.CacheBar);
                }
            }
        }

        public bool DaySession
        {
            get { return dataRules.DaySession; }
            set
            {
                if (dataRules.DaySession != value || (pendingDataRules != null && pendingDataRules.DaySession != value))
                {
                    // Only the DAY_SESSION bit changes. Example: DAY_SESSION alone, switched off,
                    // leaves no session flags.
                    DataRules.SessionFlags newSessions = dataRules.IncludedSessions;
                    if (value)
                        newSessions |= DataRules.SessionFlags.DAY_SESSION;
                    else
                        newSessions &= ~DataRules.SessionFlags.DAY_SESSION;

                    DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, dataRules.AllData, dataRules.AllTimes, newSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        /// <summary>
        /// Turning night on adds sessions 2 to 4. Turning it off clears the NIGHT_SESSION flags.
        /// </summary>
        public bool NightSession
        {
            get { return dataRules.NightSession; }
            set
            {
                if (dataRules.NightSession != value || (pendingDataRules != null && pendingDataRules.NightSession != value))
                {
                    DataRules.SessionFlags newSessions = dataRules.IncludedSessions;
                    if (value)
                        newSessions |= DataRules.SessionFlags.SESSION2 | DataRules.SessionFlags.SESSION3 | DataRules.SessionFlags.SESSION4;
                    else
                        newSessions &= ~DataRules.SessionFlags.NIGHT_SESSION;

                    DataRules = new DataRules(dataRules.GapFill, dataRules.NoGap, dataRules.AllData, dataRules.AllTimes, newSessions, dataRules.UserSession, dataRules.CacheBar);
                }
            }
        }

        public void SetDataRules(bool gapFill, bool noGaps, bool allData, bool allTimes, DataRules.SessionFlags includedSessions, OpenCloseTime userSession, int cacheBar=0)
        {
            // Replaces all the rule fields at once, through the same pending logic as the
            // DataRules setter; cacheBar defaults to 0.
            DataRules = new DataRules(gapFill, noGaps, allData, allTimes, includedSessions, userSession, cacheBar);
        }

        #endregion

        #region Panels

        public List<ChartPanelViewModel> Panels { get { return panels; } }
        public ChartPanelViewModel this[int index] 
        { 
            get 
            {
                // An index out of range gives null instead of throwing.
                if (index >= 0 && index < panels.Count)
                    return panels[index];
                return null;
            }
        }

        public ChartPanelViewModel ActivePanel
        {
            get { return activePanel; }
            set
            {
                int index;
                // A panel not in this layer, or the panel already active, is ignored, so
                // panelIndex always points at activePanel after a change.
                if (activePanel != value && (index = panels.IndexOf(value)) > -1)
                {
                    this.activePanel = value;
                    this.panelIndex = index;
                    RaisePropertyChanged("ActivePanel");
                }
            }
        }

        public int LayerIndex
        {
            get { return layerIndex; }
            // The callbacks read this field each time, so a new value applies to later
            // notifications.
            set { this.layerIndex = value; }
        }

        public int PanelIndex { get { return panelIndex; } }

        public int LabelIndex
        {
            get { return this.labelIndex; }
            set { this.labelIndex = value; }
        }

        public bool IsNewLayer
        {
            get { return this.isNewLayer; }
            set { this.isNewLayer = value; }
        }

        public bool EnableTSE
        {
            get { return this.enableTSE; }
            set { this.enableTSE = value; }
        }

        public bool TSEDelay
        {
            get { return this.tseDelay; }
            set { this.tseDelay = value; }
        }

        public bool TSESnapshot
        {
            get
            {
                return this.tseSnapshot;
            }
            set
            {
                this.tseSnapshot = value;
            }
        }

        public bool IsTickOrTNS
        {
            get
            {
                // Based on the pending width, so it reflects a switch that is still waiting for
                // data. Zero-minute, time-and-sales, point-and-figure, Renko and line-break count;
                // Kagi is not among these width types.
                BarWidthVal bw = pendingBarWidth != null ? pendingBarWidth : barWidth;
                return (bw.WidthType == BarWidthVal.BarWidthType.MINUTE && bw.BarWidth == 0) ||
                    bw.WidthType == BarWidthVal.BarWidthType.TIME_AND_SALES ||
                    bw.WidthType == BarWidthVal.BarWidthType.POINT_AND_FIGURE ||
                    bw.WidthType == BarWidthVal.BarWidthType.RENKO ||
                    bw.WidthType == BarWidthVal.BarWidthType.LINEBREAK;
            }
        }

        public List<int> RemoveTimeSeriesIndexes
        {
            get { return this.removeTimeSeriesIndexes; }
            set { this.removeTimeSeriesIndexes = value; }
        }

        public List<DateTime> AddTimeSeriesValues
        {
            get { return this.addTimeSeriesValues; }
            set{ this.addTimeSeriesValues = value; }
        }

        public bool CanAddPanel
        {
            get { return panels.Count < MaxPanels; } 
        }

        public bool CanRemovePanel
        {
            get { return panels.Count > MinPanels; }
        }

        public bool CanMovePanelDown
        {
            // Both checks use the active panel's index, not any other panel's.
            get { return panelIndex < panels.Count - 1; }
        }

        public bool CanMovePanelUp
        {
            get { return panelIndex > 0; }
        }

        public void AddPanel()
        {
            if (panels.Count < MaxPanels)
            {
                ChartPanelViewModel panel = new ChartPanelViewModel();
                // Created with a height of 4 and made the active panel.
                panel.Height = 4;
                AddPanel(panel);
                this.ActivePanel = panel;
            }
        }

        public void AddPanel(ChartPanelViewModel panel)
        {
            // Adding a panel twice does nothing. A new panel gets one StudyGroup per existing
            // expression, recorded on both the panel and the expression so either side can find
            // it.
            if (!panels.Contains(panel))
            {
                panel.LayerViewModel = this;
                panels.Add(panel);

                // Update study groups
                StudyGroupCollection studyGroups = panel.StudyGroups;
                foreach (ChartExpression expr in expressions)
                {
                    StudyGroup sg = new StudyGroup(panel, expr);
                    panel.StudyGroups.Add(sg);
                    expr.StudyGroups.Add(sg);
                }

                // A change of the panel's first study raises the layer's Study property.
                panel.FirstStudyChanged += panel_FirstStudyChanged;
            }
        }

        public void RemovePanel(Int32 index)
        {
            int count = panels.Count;
            // Refused when the index is out of range or only MinPanels panels remain.
            if (index >= 0 && index < count && count > MinPanels)
            {
                ChartPanelViewModel panel = panels[index];
                RemovePanel(panel);
                count--;
            }
        }

        public void RemovePanel(ChartPanelViewModel panel)
        {
            if (panels.Contains(panel) && panels.Count > MinPanels)
            {
                // The index is taken before removal, so the chart removes the group key for the
                // panel's old position.
                int index = panels.IndexOf(panel);
                panels.Remove(panel);
                chart.RemoveKeyFromGroup(layerIndex, index);

                // Each of the panel's study groups is detached from its expression before it is
                // disposed, so expressions keep no groups for a removed panel.
                foreach (StudyGroup sg in panel.StudyGroups)
                {
                    sg.Expression.StudyGroups.Remove(sg);
                    sg.Dispose();
                }

                panel.FirstStudyChanged -= panel_FirstStudyChanged;
            }
        }

        public void MovePanelDown(Int32 index)
        {
            // Swaps with the next panel. panelIndex moves only when the moved panel was the active
            // one. Both panels are then reported with their new indexes.
            if (index >= 0 && index < panels.Count - 1)
            {
                ChartPanelViewModel panel = panels[index];
                ChartPanelViewModel nextPanel = panels[index + 1];
                panels[index] = nextPanel;
                panels[index + 1] = panel;
                if (index == panelIndex)
                    panelIndex++;
                UpdatePanel(nextPanel);
                UpdatePanel(panel);
            }
        }

        public void MovePanelUp(Int32 index)
        {
            // Mirror of MovePanelDown: swaps with the previous panel and reports both.
            if (index > 0 && index < panels.Count)
            {
                ChartPanelViewModel panel = panels[index];
                ChartPanelViewModel prevPanel = panels[index - 1];
                panels[index] = prevPanel;
                panels[index - 1] = panel;
                if (index == panelIndex)
                    panelIndex--;
                UpdatePanel(panel);
                UpdatePanel(prevPanel);
            }
        }

        public void HandleCacheInsideStudyChange(Study study)
        {
            // Set on each expression's StudyCache by SetCallbackChartExpression. The study is
            // recalculated once in each panel that holds it in any of its groups.
            for (int i = 0; i < panels.Count; i++)
            {
                ChartPanelViewModel panel = panels[i];
                foreach (StudyGroup sg in panel.StudyGroups)
                {
                    if (sg.Studies.Contains(study))
                    {
                        panel.CalculateStudy(study);
                        break;
                    }
                }
            }
        }

        public void StartWatchingTSSExtraSymbol(StudyMultipleTSC study, string extraSymbol, StudyCache cache)
        {
            // Forwards the request to the host with the study cache's width and actual bars back,
            // 0 bars forward, and the study's response callback.
            this.OnTSSExtraSymbolRequest(layerIndex, extraSymbol, (int)(cache.BarWidth.WidthType), cache.BarWidth.BarWidth
                , cache.ActualBarBacks, 0, study.HandleTSEDBResponse);
        }

        #endregion

        public ThemeColor Foreground
        {
            get
            {
                // The first expression's colour when it uses one, otherwise the theme text colour.
                if (expressions.Count > 0)
                {
                    ChartExpression expr = expressions[0];
                    if (expr.UseColor)
                        return expr.Color;
                }
                return ThemeColor.Text;
            }
        }

        public Study FirstStudy
        {
            get { return panels.Count > 0 ? panels[0].FirstStudy : null; }
        }

        public IInstrument FirstInstrument
        {
            get { return expressions.Count > 0 ? expressions[0].Instrument : null; }
        }

        public String Study
        {
            // Reads the first study of the first panel; with no panels the result is empty.
            get { return panels.Count > 0 ? panels[0].FirstStudy.ToString() : String.Empty; }
        }

        public String Symbol
        {
            get { return expressions.Count > 0 ? expressions[0].Symbol : String.Empty; }
        }

        public bool ShowBarWidth
        {
            get { return showBarWidth; }
            set
            {
                // Each of these flags raises PropertyChanged only on a real change.
                if (showBarWidth != value)
                {
                    showBarWidth = value;
                    RaisePropertyChanged("ShowBarWidth");
                }
            }
        }

        public bool ShowDates
        {
            get { return showDates; }
            set
            {
                if (showDates != value)
                {
                    showDates = value;
                    RaisePropertyChanged("ShowDates");
                }
            }
        }

        public bool ShowStudy
        {
            get { return showStudy; }
            set
            {
                if (showStudy != value)
                {
                    showStudy = value;
                    RaisePropertyChanged("ShowStudy");
                }
            }
        }

        public bool ShowSymbol
        {
            get { return showSymbol; }
            set
            {
                if (showSymbol != value)
                {
                    showSymbol = value;
                    RaisePropertyChanged("ShowSymbol");
                }
            }
        }

        private void panel_FirstStudyChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("Study");
        }

        #region Symbols

        public String Symbols
        {
            get 
            {
                // Joins the committed symbols' text with ", "; symbols still being evaluated do
                // not appear.
                StringBuilder builder = new StringBuilder();
                foreach (Symbol symbol in symbols)
                {
                    if (builder.Length > 0)
                        builder.Append(", ");
                    builder.Append(symbol.Text);
                }
                return builder.ToString();
            }
            set
            {
                // * in front of symbol means it IS NOT flex real time data
                bool isFlexRealTime = string.IsNullOrWhiteSpace(value) || (value[0] != '*');
                if (isFlexRealTime)
                    SetSymbols(value, isFlexRealTime);
                else
                    SetSymbols(value.Substring(1), isFlexRealTime);
            }
        }

        /// <summary>
        /// While the first set is still resolving, the pending count is reported instead of 0.
        /// </summary>
        public int SymbolCount { get { return symbols.Count > 0 ? symbols.Count : (pendingSymbols != null ? pendingSymbols.Count : 0); } }

        public String ExpandedSymbols
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                // One entry per expression, that is per resolved instrument. A symbol that expands
                // to several instruments therefore lists each of them.
                foreach (ChartExpression expr in expressions)
                {
                    if (builder.Length > 0)
                        builder.Append(", ");
                    if (expr.Symbol != null)
                        builder.Append(expr.Symbol);
                }
                return builder.ToString();
            }
        }

        private void SetSymbols(String buf, bool isFlexRealTime)
        {
            // Null or empty input is ignored.
            if (buf == null || buf.Length == 0)
                return;

            List<String> list = new List<string>();
            int openParenth = 0;
            int basePos = 0;
            // A leading comma marks the request as an addition to the current symbols rather than
            // a replacement.
            bool isAddition = (buf[0] == ',');
            if (isAddition)
                buf = buf.Substring(1);
            int length = buf.Length;
            // Splits on commas outside brackets. Example: "A,F(B,C),D" gives "A", "F(B,C)" and
            // "D". Empty pieces between adjacent commas are skipped.
            for (int i = 0; i < length; i++)
            {
                char c = buf[i];
                if (c == '(' || c == '[')
                    openParenth++;
                else if (c == ')' || c == ']')
                    openParenth--;
                else if (c == ',' && openParenth == 0)
                {
                    if (i > basePos)
                        list.Add(buf.Substring(basePos, i - basePos));
                    basePos = i + 1;
                }
            }
            if (basePos < length)
                list.Add(buf.Substring(basePos));

            // With unbalanced brackets nothing is queued and the call has no effect.
            if (openParenth == 0)
            {
                SymbolCollection newSymbols = new SymbolCollection();
                newSymbols.IsAdditive = isAddition;
                newSymbols.IsFlexRealTime = isFlexRealTime;
                foreach (String str in list)
                {
                    // Repeated strings in one request produce a single symbol.
                    if (!newSymbols.Contains(str))
                        newSymbols.Add(new Symbol(str, this.instHandler));
                }

                // A replacement discards queued requests and the set being evaluated, so only the
                // newest replacement is committed; additions wait their turn.
                if (!isAddition)
                {
                    symbolQueue.Clear();
                    this.pendingSymbols = null;
                }
                symbolQueue.Enqueue(newSymbols);
                ProcessSymbols();
            }
        }

        private void AddSymbols(SymbolCollection newSymbols)
        {
            // A batch of symbols is collected first, so the cache gets one StartWatching call for
            // all of them; a single symbol takes the per-instrument path below.
            if (newSymbols.Count > 1)
            {
                List<IInstrument> pendingInstruments = new List<IInstrument>();
                List<IInstrument> watchInstruments = new List<IInstrument>();
                // Avoid adding the same symbol twice
                for (int i = 0; i < newSymbols.Count; i++)
                {
                    // Removes, from the caller's collection, every symbol already committed under
                    // the same text; i-- keeps the loop on the element that shifted into the freed
                    // slot.
                    if (symbols.Contains(newSymbols[i].Text))
                        newSymbols.RemoveAt(i--);
                }

                if (newSymbols.Count > 0)
                {
                    foreach (Symbol symbol in newSymbols)
                    {
                        symbols.Add(symbol);

                        // A QMacro symbol contributes every instrument in its list instead of a
                        // single instrument.
                        if (symbol.IsQMacro)
                        {
                            pendingInstruments.AddRange(symbol.InstrumentList);
                            watchInstruments.AddRange(symbol.InstrumentList);
                        }
                        else
                        {
                            pendingInstruments.Add(symbol.Instrument);
                            watchInstruments.Add(symbol.Instrument);
                        }
                    }

                    AddInstruments(pendingInstruments);
                    AddToWatchList(watchInstruments);
                }
            }
            else
            {
                foreach (Symbol symbol in newSymbols)
                {
                    if (!symbols.Contains(symbol.Text))
                    {
                        symbols.Add(symbol);

                        if (symbol.IsQMacro)
                        {
                            foreach (IInstrument inst in symbol.InstrumentList)
                            {
                                AddInstrument(inst);
                                AddToWatchList(inst);
                            }
                        }
                        else
                        {
                            AddInstrument(symbol.Instrument);
                            AddToWatchList(symbol.Instrument);
                        }
                    }
                }
            }
        }

        public void RemoveSymbols()
        {
            // Disposes and forgets every committed symbol, then removes all expressions, recycled
            // ones included, and stops watching every instrument.
            foreach (Symbol symbol in symbols)
                symbol.Dispose();
            symbols.Clear();
            RemoveExpressions();
            RemoveInstruments();
        }

        private void ProcessSymbols()
        {
            // Runs after SetSymbols and after every state change of an instrument or QMacro. It
            // does nothing while the current set is still being evaluated, so symbols are
            // committed in request order.
            if (pendingSymbols == null || !pendingSymbols.IsPending)
            {
                // Update any found symbols
                if (pendingSymbols != null)
                {
                    // Symbols that were not found are dropped. If none remain, the set is
                    // discarded and the current symbols stay as they were.
                    if (pendingSymbols.HasNotFound)
                    {
                        // Remove any symbols that cannot be found
                        SymbolCollection found = new SymbolCollection();
                        found.IsAdditive = pendingSymbols.IsAdditive;
                        foreach (Symbol symbol in pendingSymbols)
                        {
                            if (symbol.IsFound)
                                found.Add(symbol);
                        }
                        pendingSymbols = (found.Count > 0 ? found : null);
                    }

                    if (pendingSymbols != null)
                    {
                        // A replacement set first removes everything the layer shows; an additive
                        // set is merged in.
                        if (!pendingSymbols.IsAdditive)
                            RemoveSymbols();
                        AddSymbols(pendingSymbols);
                    }
                }
                if (symbolQueue.Count > 0)
                {
                    // The next request is evaluated, and each symbol that already has an
                    // instrument is watched for its instrument fields. The FOUND or NOT_FOUND
                    // events that follow come back through OnInstChanged and call this method
                    // again.
                    pendingSymbols = symbolQueue.Dequeue();
                    pendingSymbols.Evaluate();
                    foreach (Symbol symbol in pendingSymbols)
                    {
                        if (symbol.Instrument != null)
                            instHandler.StartWatching(symbol.Instrument, InstFields);
                    }
                }
                else
                    pendingSymbols = null;
            }
        }

        #endregion

        #region Expressions

        public ChartExpressionCollection Expressions { get { return expressions; } }

        public void CreateExpression(IInstrument inst)
        {
            // A parked expression is reused with isNew false, so AddExpression builds no study
            // groups and attaches no title handler for it.
            if (expressionStack.Count > 0)
            {
                ChartExpression expr = expressionStack.Pop();
                expr.Instrument = inst;
                AddExpression(expr, false);
            }
            else
                AddExpression(new ChartExpression(inst), true);
        }

        public void AddExpression(ChartExpression expr, bool isNew)
        {
            // Adding an expression twice does nothing.
            if (!expressions.Contains(expr))
            {
                this.expressions.Add(expr);

                // A new expression gets one StudyGroup per panel, added to both the panel and the
                // expression, the mirror of AddPanel.
                if (isNew)
                {
                    StudyGroupCollection studyGroups = expr.StudyGroups;
                    foreach (ChartPanelViewModel panel in panels)
                    {
                        StudyGroup sg = new StudyGroup(panel, expr);
                        panel.StudyGroups.Add(sg);
                        studyGroups.Add(sg);
                    }

                    expr.TitleChanged += titleChanged;
                }
                OnExpressionsChanged();
                // The title is refreshed after the panels have been told about the change.
                OnTitleChanged(this, EventArgs.Empty);
            }
        }

        public void RemoveExpression(ChartExpression expr)
        {
            if (expressions.Contains(expr))
            {
                // Each of the expression's groups is removed from its panel and disposed, and the
                // title handler is detached.
                expressions.Remove(expr);
                foreach (StudyGroup sg in expr.StudyGroups)
                {
                    sg.Panel.StudyGroups.Remove(sg);
                    sg.Dispose();
                }
                expr.TitleChanged -= titleChanged;
                OnExpressionsChanged();
            }
        }

        public void PassDataToSaveExternalLastTSEBar(TSEExtendBar tseBar)
        {
            this.tsc.PassDataToSaveExternalLastTSEBar(tseBar);
        }

        private void ClearExpressions()
        {
            // Walks backwards, pushing each expression onto the reuse stack with its instrument
            // cleared.
            for (int i = expressions.Count; i-- > 0; )
            {
                ChartExpression expr = expressions[i];
                expressionStack.Push(expr);
                expr.Instrument = null;
            }
            expressions.Clear();
        }

        private void RemoveExpressions()
        {
            // Parked and live expressions are torn down alike: each study group is removed from
            // its panel and disposed, then both collections are emptied.
            foreach (ChartExpression expr in expressionStack)
            {
                foreach (StudyGroup sg in expr.StudyGroups)
                {
                    sg.Panel.StudyGroups.Remove(sg);
                    sg.Dispose();
                }
            }
            expressionStack.Clear();

            foreach (ChartExpression expr in expressions)
            {
                foreach (StudyGroup sg in expr.StudyGroups)
                {
                    sg.Panel.StudyGroups.Remove(sg);
                    sg.Dispose();
                }
            }
            expressions.Clear();
        }

        private void OnExpressionsChanged()
        {
            // InstrumentChanged fires only when the first expression's instrument changes from an
            // earlier non-null one. Example: adding A, then B, records A and raises nothing;
            // replacing A with C raises it once.
            if (expressions.Count > 0 && firstInstrument != expressions[0].Instrument)
            {
                if (firstInstrument != null)
                    InstrumentChanged();
                firstInstrument = expressions[0].Instrument;
            }

            foreach (ChartPanelViewModel panel in panels)
                panel.OnExpressionsChanged(this, EventArgs.Empty);
        }

        private void SetCallbackChartExpression(IInstrument inst)
        {
            // Each callback and reference is filled only while it is null, so repeated FOUND or
            // WATCHING events keep the values set first. BarQueue is set together with CoreMain
            // from the cache's own queue, and EnableTSE is refreshed every time.
            if (this.expressions.Contains(inst))
            {
                ChartExpression expression = this.expressions[inst];
                if (expression.StudyCache.OnCacheInsideStudyChg == null)
                    expression.StudyCache.OnCacheInsideStudyChg = this.HandleCacheInsideStudyChange;
                if (expression.StudyCache.StartWatchingTSSExtraSymbol == null)
                    expression.StudyCache.StartWatchingTSSExtraSymbol = this.StartWatchingTSSExtraSymbol;
                if (expression.StudyCache.CoreMain == null)
                {
                    expression.StudyCache.CoreMain = this.coreMain;
                    expression.StudyCache.BarQueue = this.tsc.OwnQueue;
                }
                if (expression.StudyCache.InstHandler == null)
                    expression.StudyCache.InstHandler = this.instHandler;
                expression.StudyCache.EnableTSE = this.EnableTSE;
            }
        }

        #endregion

        #region Instruments

        /// <summary>
        /// A copy, so that callers passing it to the cache are not affected by later changes to
        /// watchList.
        /// </summary>
        public IInstrument[] Instruments { get { return watchList.ToArray(); } }

        private void AddInstrument(IInstrument inst)
        {
            // Duplicates are ignored; otherwise a parked expression is reused before a new one is
            // built, as in CreateExpression.
            if (!instruments.Contains(inst))
            {
                instruments.Add(inst);

                if (expressionStack.Count > 0)
                {
                    ChartExpression expr = expressionStack.Pop();
                    expr.Instrument = inst;
                    AddExpression(expr, false);
                }
                else
                    AddExpression(new ChartExpression(inst), true);
            }
        }

        private void AddInstruments(List<IInstrument> insts)
        {
            // Instruments already known are removed from the caller's list in place, so only the
            // new ones get expressions.
            for (int i = 0; i < insts.Count; i++)
            {
                if (instruments.Contains(insts[i]))
                    insts.RemoveAt(i--);
            }
            if (insts.Count > 0)
            {
                this.instruments.AddRange(insts);
                foreach (IInstrument inst in insts)
                {
                    if (expressionStack.Count > 0)
                    {
                        ChartExpression expr = expressionStack.Pop();
                        expr.Instrument = inst;
                        AddExpression(expr, false);
                    }
                    else
                        AddExpression(new ChartExpression(inst), true);
                }
            }
        }

        private void AddToWatchList(IInstrument inst)
        {
            // With any handler missing, nothing is watched and the instrument is not recorded in
            // watchList either.
            if (instHandler == null || tsc == null || tns == null)
                return;
            if (!watchList.Contains(inst))
            {
                watchList.Add(inst);

                // The pending width wins if there is one. Under the time-and-sales width only the
                // time-and-sales handler watches; otherwise the instrument handler watches the
                // InstFields and the cache watches the current descriptors.
                if ((pendingBarWidth != null && pendingBarWidth.Equals(BarWidthVal.TimeAndSalesBarWidth)) ||
                    (pendingBarWidth == null && barWidth.Equals(BarWidthVal.TimeAndSalesBarWidth)))
                {
                    tns.StartWatching(inst);
                }
                else
                {
                    instHandler.StartWatching(inst, InstFields);
                    tsc.StartWatching(new IInstrument[] { inst }, descriptors);
                }
            }
        }

        private void AddToWatchList(List<IInstrument> insts)
        {
            if (instHandler == null || tsc == null || tns == null)
                return;
            // Instruments already watched are removed from the caller's list in place.
            for (int i = 0; i < insts.Count; i++)
            {
                if (watchList.Contains(insts[i]))
                    insts.RemoveAt(i--);
            }

            if (insts.Count > 0)
            {
                if ((pendingBarWidth != null && pendingBarWidth.Equals(BarWidthVal.TimeAndSalesBarWidth)) ||
                    (pendingBarWidth == null && barWidth.Equals(BarWidthVal.TimeAndSalesBarWidth)))
                {
                    // Under the time-and-sales width only the first new instrument is recorded and
                    // watched.
                    watchList.Add(insts[0]);
                    tns.StartWatching(insts[0]);
                }
                else
                {
                    watchList.AddRange(insts);
                    foreach (IInstrument inst in insts)
                        instHandler.StartWatching(inst, InstFields);
                    tsc.StartWatching(insts.ToArray(), descriptors);
                }
            }
        }

        private void RemoveInstruments()
        {
            if (instHandler != null && tsc != null && tns != null)
            {
                // The instrument handler gets a copy of watchList. The lists are cleared even when
                // the handlers are gone.
                instHandler.EndWatching(new List<IInstrument>(watchList));
                tsc.EndWatching(watchList);
                tns.EndWatching();
            }
            watchList.Clear();
            instruments.Clear();
        }

        private void OnInstChanged(object sender, InstEventArgs e)
        {
            IInstrument inst = e.BaseInst;

            switch (e.WhatChanged)
            {
                case InstEventArgs.ChangedVals.STATE_CHANGED:
                {
                    // An unauthorised chart that is some study's extra symbol resets that study
                    // and opens a message box; otherwise the message goes to the title callback.
                    if (e.Message == "CHART_UNAUTHORIZED")
                    {            
                        SymbolEventArgs eventArgs = new SymbolEventArgs();
                        eventArgs.Message = e.Message;
                        eventArgs.State = e.State;
                        eventArgs.Symbol = e.BaseInst.LookupSymbol;

                        if(this.ResetExtraSymbol(e.BaseInst.LookupSymbol))
                            OnAlertMessageBox(GetSymbolAlertMessageBox(eventArgs));
                        else
                            OnTitleChanged(this, eventArgs);
                    }
                    else
                    {
                        if (this.expressions.Contains(e.BaseInst))
                        {
                            // The expression mirrors the instrument's state before the
                            // state-specific steps below run.
                            ChartExpression expression = this.expressions[e.BaseInst];
                            expression.State = e.State;
                            // The not-found reason is kept only for NOT_FOUND. Other states clear
                            // it.
                            expression.NotFoundReason = e.State == InstState.NOT_FOUND ? inst.NotFoundReason : "";
                        }
                        switch (e.State)
                        {
                            case InstState.PENDING:
                                break;
                            case InstState.FOUND:
                                // On FOUND: refresh the title, let ProcessSymbols commit the set
                                // if it is complete, wire the study cache, and recalculate studies
                                // that use this symbol as their extra symbol.
                                OnTitleChanged(this, EventArgs.Empty);
                                ProcessSymbols();
                                SetCallbackChartExpression(e.BaseInst);
                                ProcessExtraSymbols(e.BaseInst.LookupSymbol);
                                break;
                            case InstState.WATCHING:
                            case InstState.STALE_DATA:
                                ProcessSymbols();
                                SetCallbackChartExpression(e.BaseInst);
                                //EnableTSE && Watching or Stale => SetSymbol to call TSSDB
                                if (EnableTSE && inst.Symbol != inst.LookupSymbol)
                                {
                                    OnTSSExtraSymbolRequest(layerIndex, inst.Symbol, (int)this.PendingBarWidth.WidthType, PendingBarWidth.BarWidth
                                        , ActualBarWindow.BarsBack, ActualBarWindow.BarsForward, null);
                                }
                                break;
                            case InstState.NOT_FOUND:
                                
                                SymbolEventArgs eventArgs = new SymbolEventArgs();
                                eventArgs.Message = inst.NotFoundReason;
                                eventArgs.State = e.State;
                                eventArgs.Symbol = e.BaseInst.LookupSymbol;

                                // Same alert choice as for an unauthorised chart. The global alert
                                // below is raised in either case, with a timeout of 0.
                                if (this.ResetExtraSymbol(e.BaseInst.LookupSymbol))
                                    OnAlertMessageBox(GetSymbolAlertMessageBox(eventArgs));
                                else
                                    OnTitleChanged(this, eventArgs);
                
                                ProcessSymbols();
                                ShowAlertMsg(inst.NotFoundReason, 0);
                                break;
                        }
                    }
                    break;
                }
                case InstEventArgs.ChangedVals.DATA_CHANGED:
                    bool hasTypeChanged = false;
                    if (this.expressions.Contains(e.BaseInst))
                    {
                        ChartExpression expr = this.expressions[e.BaseInst];
                        // Each field update is copied onto the expression that holds this
                        // instrument; updates for instruments without an expression are ignored.
                        foreach (InstFieldUpdate fieldUpdate in e.WhatDataChanged)
                        {
                            IQuoteField field = fieldUpdate.InstrumentField;
                            if (field == InstField.TRADE)
                                expr.Price = fieldUpdate.FieldUpdate as AspenPrice;
                            else if (field == InstField.SYMBOL)
                            {
                                StringField str = fieldUpdate.FieldUpdate as StringField;
                                if (str != null)
                                    expr.Symbol = str.StringValue;
                            }
                            else if (field == InstField.INST_DESCRIPTION)
                            {
                                StringField str = fieldUpdate.FieldUpdate as StringField;
                                if (str != null)
                                    expr.Description = str.StringValue;
                            }
                            else if (field == InstField.SCALE)
                                expr.Scale = fieldUpdate.FieldUpdate as AspenScale;
                            else if(field == InstField.INST_TYPE)
                            {
                                hasTypeChanged = true;
                            }

                        }

                        // A type change reaches the time-and-sales handler only once the
                        // instrument reports a known type.
                        if (hasTypeChanged)
                        {
                            if (inst != null)
                            {
                                if (inst.InstData != null)
                                {
                                    // Update time and sales info if inst type changed
                                    if (inst.InstData.InstType != InstrumentType.UNKNOWN)
                                    {
                                        this.tns.OnInstChange();
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns an empty text for any state other than NOT_FOUND or an unauthorized message.
        /// </summary>
        private string GetSymbolAlertMessageBox(SymbolEventArgs symbolEvent)
        {
            // Example: a NOT_FOUND state for symbol XYZ gives "XYZ not found". NOT_FOUND is tested
            // first, so the message text is read only for other states.
            string message = "";
            if (symbolEvent.State == InstState.NOT_FOUND)
                message = symbolEvent.Symbol + " not found";
            else
                if (symbolEvent.Message.Equals("CHART_UNAUTHORIZED"))
                    message = symbolEvent.Symbol + " is unauthorized due to Exchange policy";

            return message;
        }

        private void OnAlertMessageBox(string message)
        {
            // Wraps the text so that AlertMessageBoxHandler can pass it, with the layer index, to
            // SendAlertMessageBoxHandler.
            AlertMessageBoxArgs param = new AlertMessageBoxArgs();
            param.Message = message;

            AlertMessageBoxHandler(param);
        }

        /// <summary>
        /// Remove the extra symbol if it equal to lookup symbol
        /// return true if it removed an extrasymbol
        /// </summary>
        /// <param name="lookupSymbol"></param>
        /// <returns></returns>
        private bool ResetExtraSymbol(string lookupSymbol)
        {
            bool extraSymbolRemoved = false;
            // The matching studies are collected into a list before any reset runs. Every study
            // whose extra symbol matches is reset, not just the first.
            foreach (var study in  panels.SelectMany(panel => panel.StudyGroups) //StudyGoup
                .SelectMany(studyGroup => studyGroup.Studies) //Study
                .Where(study => study is StudyMultipleTSC)
                .Select(study => study as StudyMultipleTSC).ToList()) //StudyMultipleTSC
                {
                if(((study.Parameters as StudyMultipleTSCParameters).ExtraSymbol).Equals(lookupSymbol))
                {
                    study.ResetExtraSymbol();
                    extraSymbolRemoved = true;
                }
            }

            return extraSymbolRemoved;
        }

        private void ProcessExtraSymbols(string lookupSymbol)
        {
            foreach(ChartPanelViewModel panel in panels)
            {
                // Within each panel, every multi-series study whose extra symbol equals the found
                // lookup symbol is recalculated with that panel.
                var studyGroups = panel.StudyGroups.SelectMany(studyGroup => studyGroup.Studies)
                    .Where(study => study is StudyMultipleTSC).Select(study => study as StudyMultipleTSC);

                foreach (StudyMultipleTSC study in studyGroups.ToList())
                {
                    if ((study.Parameters as StudyMultipleTSCParameters).ExtraSymbol.Equals(lookupSymbol))
                    {
                        panel.CalculateStudy(study);
                    }
                }
            }
            
        }

        private void UpdateExpression(ChartExpression expr, InstFieldUpdate[] updates)
        {
            foreach (InstFieldUpdate fieldUpdate in updates)
            {
                IQuoteField field = fieldUpdate.InstrumentField;
                if (field == InstField.TRADE)
                    expr.Price = fieldUpdate.FieldUpdate as AspenPrice;
                else if (field == InstField.SYMBOL)
                {
                    StringField str = fieldUpdate.FieldUpdate as StringField;
                    if (str != null)
                        expr.Symbol = str.StringValue;
                }
                else if (field == InstField.INST_DESCRIPTION)
                {
                    StringField str = fieldUpdate.FieldUpdate as StringField;
                    if (str != null)
                        expr.Description = str.StringValue;
                }
                else if (field == InstField.SCALE)
                    expr.Scale = fieldUpdate.FieldUpdate as AspenScale;
            }
        }

		#endregion

        #region QMacros

        public Boolean IsQMacro(String str)
        {
            // Defers to the instrument handler's static check on the text.
            return InstrumentHandler.IsQMacroSymbol(str);
        }

        private void OnQMacroChanged(object sender, QMacroEventArgs e)
        {
            QMacro qmacro = e.MyQMacro;
            switch (e.WhatChanged)
            {
                case QMacroEventArgs.ChangedVals.STATE_CHANGED:
                {
                    if (e.State == QMacro.QMacroState.FOUND)
                    {
                        // Only a QMacro that belongs to the set now being evaluated is used. Its
                        // sorted instruments are copied, in order, into the symbol's
                        // InstrumentList, and ProcessSymbols may then commit the set.
                        if (pendingSymbols != null && pendingSymbols.Contains(qmacro.Symbol))
                        {
                            Symbol symbol = pendingSymbols[qmacro.Symbol];
                            List<IInstrument> qinsts = new List<IInstrument>(e.SortedInstruments.Count);
                            foreach (IInstrument inst in e.SortedInstruments)
                                qinsts.Add(inst);
                            symbol.InstrumentList = qinsts;

                            ProcessSymbols();
                        }
                    }
                    else if (e.State == QMacro.QMacroState.NOT_FOUND)
                    {
                        // A QMacro that cannot be found still advances ProcessSymbols, so the
                        // queue does not stall, and raises a global alert.
                        ProcessSymbols();
                        ShowAlertMsg(e.Message, 0);
                    }
                    break;
                }
            }
        }
        #endregion

        // Theme properties
        public ChartTheme Theme
        {
            get { return theme; }
            set { theme = value; }
        }

        private ChartTheme theme = new ChartTheme();

        private void OnThemeChanged(object sender, EventArgs e)
        {
        }

        private delegate void DataChangedDelegate(object sender, DataEventArgs e);

        #region Events

        private void OnTitleChanged(object sender, EventArgs e)
        {
            // Expression title changes, instrument state messages and new expressions all reach
            // the host here as TitleUpdateHandler calls.
            UpdateTitle(e);
        }

        public void ChangeChartType(int i, Study study, bool editStudy = false)
        {
            // The bar width is adjusted to suit the study first, then IsTic, and only then does
            // the panel change its chart type; an index out of range does nothing.
            if (i >= 0 && i < panels.Count)
            {
                if (study is PointAndFigureStudy)
                {
                    // A point-and-figure width is built from the study's method, box size and
                    // reversal, or from the defaults when it has no such parameters; a width that
                    // is already point-and-figure is kept.
                    if (!barWidth.IsPointAndFigure)
                    {
                        PointAndFigureParameters p = study.Parameters as PointAndFigureParameters;
                        if (p != null)
                            BarWidth = new BarWidthVal(p.Method, p.BoxSize, p.Reversal);
                        else
                            BarWidth = new BarWidthVal(BarWidthVal.DefaultPFMethod, BarWidthVal.DefaultBoxSize, BarWidthVal.DefaultReversal);
                    }
                }
                else if (study is TimeAndSales)
                {
                    TimeAndSalesParameters p = study.Parameters as TimeAndSalesParameters;
                    if (p == null)
                        p = new TimeAndSalesParameters();

                    if (this.tns != null)
                    {
                       // Each flag is set when its bit is present in the filter. Example: a filter
                       // holding only INCLUDE_TRADE gives false, false, true, false for bid, ask,
                       // trade and settle.
                       FilterState f = new FilterState((int)(p.Filter & AspenBate.BateFilter.INCLUDE_BID) == (int)AspenBate.BateFilter.INCLUDE_BID,
                                                       (int)(p.Filter & AspenBate.BateFilter.INCLUDE_ASK) == (int)AspenBate.BateFilter.INCLUDE_ASK,
                                                       (int)(p.Filter & AspenBate.BateFilter.INCLUDE_TRADE) == (int)AspenBate.BateFilter.INCLUDE_TRADE,
                                                       (int)(p.Filter & AspenBate.BateFilter.INCLUDE_SETTLE) == (int)AspenBate.BateFilter.INCLUDE_SETTLE,
                                                       false,
                                                       0,
                                                       int.MaxValue);

                        tns.SetFilters(f);
                    }  

                    BarWidth = BarWidthVal.TimeAndSalesBarWidth;
                }
                else
                {
                    // Any other study on a width that is not time based moves the layer to daily
                    // bars.
                    if (!barWidth.IsTimeBased)
                        BarWidth = BarWidthVal.DailyBarWidth;
                }

                if (study is TicStudy)
                {
                    // Tic charts need an intraday width. Only a non-intraday width is moved to 15
                    // minutes with IsTic switched on; on an intraday width IsTic is left
                    // unchanged.
                    if (!barWidth.IsIntraDay)
                    {
                        BarWidth = BarWidthVal.FifteenMinuteBarWidth;
                        IsTic = true;
                    }
                }
                else
                    IsTic = false;
                
                panels[i].ChangeChartType(study);
             }
        }

        public void AddStudy(int i, Study study, AddStudyOptions options, CustomProperties customProperties = null)
        {
            if (i >= 0 && i < panels.Count)
            {
                // An explicitly added sub-study replaces the entry with the same name in its
                // parent's sub-study list and takes over that entry's flags and children. When
                // several entries share the name, the parameters' text must also match.
                if (options != null && options.IsSubStudy && !options.AutoAddSubStudy)
                {
                    if (options.ParentPanelIndex < this.Panels.Count)
                    {
                        StudyCollection collection = this.Panels[options.ParentPanelIndex].MasterStudyGroup.Studies;
                        if (options.ParentStudyIndex < collection.Count)
                        {
                            Study parentStudy = collection[options.ParentStudyIndex];
                            foreach (Study sub in parentStudy.ListSubStudy)
                            {
                                if (sub.Name == study.Name)
                                {
                                    if (parentStudy.ListSubStudy.Where(item => item.Name == sub.Name).Count() > 1 && ((object)sub.Parameters).ToString() != ((object)study.Parameters).ToString())
                                        continue;

                                    int index = parentStudy.ListSubStudy.IndexOf(sub);
                                    if (index != -1)
                                    {
                                        study.IsSubPanel = sub.IsSubPanel;
                                        study.IsSubStudy = sub.IsSubStudy;
                                        study.ParentStudy = parentStudy;
                                        study.ListSubStudy = sub.ListSubStudy;
                                        parentStudy.ListSubStudy[index] = study;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Panel defaults are used only when custom properties ask for them.
                bool useDefaults = customProperties != null ? customProperties.UserDefault : false;
                panels[i].AddStudy(study, useDefaults);

                if (study.ListSubStudy != null)
                {
                    if (options == null || options.AutoAddSubStudy)
                    {
                        // Sub-studies are added recursively with null options, so their own
                        // children are added too. A sub-panel study gets a new panel at the end,
                        // registered with the chart's group; other sub-studies go into the same
                        // panel. Example: a parent with a sub-panel study and an overlay study
                        // adds one panel and one overlay.
                        foreach (Study sub in study.ListSubStudy)
                        {
                            if (sub.IsSubPanel)
                            {
                                AddPanel();
                                int subPanelIndex = panels.Count - 1;
                                chart.AddGroupIndex(layerIndex, subPanelIndex);
                                AddStudy(subPanelIndex, sub, null, null);
                            }
                            else
                            {
                                AddStudy(i, sub, null, null);
                            }
                        }
                    }
                }
            }
        }

        public void ReplaceStudy(int i, Study study)
        {
            // An index out of range is ignored, as in the other per-panel study methods below.
            if (i >= 0 && i < panels.Count)
                panels[i].ReplaceStudy(study);
        }

        public void RemoveStudy(int i, Study study)
        {
            if (i >= 0 && i < panels.Count)
            {
                ChartPanelViewModel panel = panels[i];
                panel.RemoveStudy(study);
                // A panel left with no master studies is removed, unless it is the last one.
                if (CanRemovePanel && panel.MasterStudyGroup.Studies.Count == 0)
                    RemovePanel(panel);
            }
        }

        public void RemoveStudy(int i, int studyIndex)
        {
            if (i >= 0 && i < panels.Count)
            {
                ChartPanelViewModel panel = panels[i];
                panel.RemoveStudy(studyIndex);
                if (CanRemovePanel && panel.MasterStudyGroup.Studies.Count == 0)
                    RemovePanel(panel);
            }
        }

        public void RemoveStudies(int i)
        {
            // These forward to the panel only when the index is in range.
            if (i >= 0 && i < panels.Count)
                panels[i].RemoveStudies();
        }

        public void RemoveStudies(int i, bool overlay)
        {
            if (i >= 0 && i < panels.Count)
                panels[i].RemoveStudies(overlay);
        }

        public void RemoveAllStudies(int i)
        {
            if (i >= 0 && i < panels.Count)
                panels[i].RemoveAllStudies();
        }

        #endregion

        public void RefreshData()
        {
            // Does nothing before the cache exists or after disposal.
            if (tsc != null) tsc.RefreshData();
        }

        /// <summary>
        /// Type of the last argument of OnTSSExtraSymbolRequest; StartWatchingTSSExtraSymbol passes
        /// the study's HandleTSEDBResponse as one.
        /// </summary>
        public delegate void StudyExtraSymbolResponseDelegate(StudyCacheDynamic studyCacheDynamic);
    }
}
