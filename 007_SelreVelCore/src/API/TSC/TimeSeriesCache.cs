/*
 * Builds and delivers bars for one caller, such as a chart, by keeping a map from watched
 * instruments to their bar descriptors and a bar-type handler (daily, intraday, zero-minute,
 * point-and-figure, renko, kagi or line break) that does the bar work. Public setters and watch
 * methods check their input, wrap it and enqueue a private Do handler on OwnQueue, so all state
 * changes run on that queue's thread; StartWatching and EndWatching run at once when already on
 * it. Each Do handler compares with the current state, stores the new value, raises a changed flag
 * and notifies the bar-type handler. Events passed to SendDataEventToStudiesAndParent are stamped
 * with the current state and flags, the flags are cleared, and the event goes to the caller's
 * Dispatcher, the caller's DelegateQueue, or straight to the callback.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;

using SelreVel.Logging;
using SelreVel.Core.BaseCache.TimeSeries;
using SelreVel.Core.BaseCache.TimeSeries.BarDateCalc;
using SelreVel.Core.Util;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.TimeSeries.DataManagers;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// Manages the creation, and loading of new bars for time series instruments.
	/// Every Chart control instantiates one of these.
	/// This class is called by the instruments from a thread other than the main
	/// thread, it then goes off and gets the bars, and calls a callback when finished.  
	/// </summary>
	public class TimeSeriesCache : IAspenDisposable
	{
		/// <summary>
		/// Keyed by the declaring type's full name, which dumpCounters uses to change and restore
		/// this logger's level.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Shared by every cache instance and read only by dumpCounters in this class; TSCCounter
		/// goes up in the constructor and down in Dispose.
		/// </summary>
		internal static int TSCCounter;
		internal static int TSCDailyCounter;
		internal static int TSCIntradayCounter;
		internal static int TSCPFCounter;
		internal static int TSCZMinuteCounter;
		internal static int TSCRenkoCounter;
		internal static int TSCKagiCounter;
		internal static int TSCLineBreakCounter;

		/// <summary>
		/// Raises this class's log level to Info so the dump is written even when the level is
		/// higher, and the finally block restores it even if logging throws.
		/// </summary>
		public static void dumpCounters()
		{
			try
			{
				LogManager.SetLogLevel(typeof(TimeSeriesCache).FullName, LogLevel.Info);
				log.Info("DUMP BEGIN TSC COUNTERS");
				log.Info("DUMP TSC COUNT " + TSCCounter);
				log.Info("DUMP TSC DAILY COUNT " + TSCDailyCounter);
				log.Info("DUMP TSC INTRADAY COUNT " + TSCIntradayCounter);
				log.Info("DUMP TSC P&F COUNT " + TSCPFCounter);
				log.Info("DUMP TSC ZMINUTE COUNT " + TSCZMinuteCounter);
				log.Info("DUMP TSC RENKO COUNT " + TSCRenkoCounter);
				log.Info("DUMP TSC KAGI COUNT " + TSCKagiCounter);
				log.Info("DUMP TSC LINE BREAK COUNT " + TSCLineBreakCounter);
				log.Info("DUMP END TSC COUNTERS");
			}
			catch (Exception e)
			{
				log.Error("Error in DumpTables", e);
			}
			finally
			{
				LogManager.RestoreLogLevel(typeof(TimeSeriesCache).FullName);
			}
		}

		/// <summary>
		/// Set from the caller when it is a Dispatcher or a DispatcherObject; when non-null it
		/// takes priority for delivering data events.
		/// </summary>
		private Dispatcher dispatcher;

		/// <summary>
		/// delegateQueue is the caller's own queue, used for delivery only when there is no
		/// dispatcher; ownQueue is where all state changes of this cache are run.
		/// </summary>
		private DelegateQueue delegateQueue;
		private DelegateQueue ownQueue;

		/// <summary>
		/// Receives this cache and each DataEventArgs.
		/// </summary>
		private	DQDelegateOld	dataHandler;

		/// <summary>
		/// Time array of the last event sent, whose first and last entries give the date range for
		/// DoRefresh.
		/// </summary>
		private	List<DateTime> times;

		private CoreMain coreMain;
		/// <summary>
		/// Replaced as a whole by DoBarWidth whenever the bar width changes kind.
		/// </summary>
		private TSCBarTypeBase tscBarType;

		public DelegateQueue OwnQueue
		{
			get
			{
				return ownQueue;
			}
		}

		/// <summary>
		/// Read only when a daily or intraday handler is created, so a change takes effect at the
		/// next handler replacement in DoBarWidth.
		/// </summary>
		private bool _enableTSE = false;
		public bool EnableTSE
		{
			set
			{
				_enableTSE = value;
			}
			get
			{
				return _enableTSE;
			}
		}

		/// <summary>
		/// Each state value has a changed flag that is raised when the value changes and cleared
		/// after the next data event has carried it.
		/// </summary>
		private BaseBDC barDateCalc;
		private bool barDateCalcChanged = false;

		private BarWidthVal barWidth;
		private bool barWidthChanged = false;

		private DataRules dataRules;
		private bool dataRulesChanged = false;

		private BarWindowState barWindowState;
		private bool barWindowStateChanged = false;

		/// <summary>
		/// Filled through ReplaceInstrumentDescriptors and DoAddWatching, which keep each list free
		/// of duplicates; the whole map is handed to each new bar-type handler.
		/// </summary>
		internal IDictionary<BaseInst, List<TSCDescriptor>> instToTSCDescriptors;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param dataHandler>callback delegate to pass the new number of bars
		/// to the chart</param> 
		/// <param caller>the object that called us (usually the ChartControl)
		/// </param>
		public TimeSeriesCache(DQDelegateOld dataHandler,
							   object caller, DelegateQueue barQueue) : 
			this(UberMgr.Instance.CoreMain, dataHandler, caller, barQueue, false)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param dataHandler>callback delegate to pass the new number of bars
		/// to the chart</param> 
		/// <param caller>the object that called us (usually the ChartControl)
		/// </param>
		public TimeSeriesCache(CoreMain coreMain,
							   DQDelegateOld dataHandler,
							   object caller,
							   DelegateQueue barQueue,
							   bool enableTSE)
		{
			// Exceptions are logged as warnings rather than thrown, so a failure leaves a partly
			// set up object.
			try
			{
				this.coreMain = coreMain;

				this.dataHandler = dataHandler;

				// A Dispatcher caller is used directly, a DispatcherObject caller gives its own
				// Dispatcher, and a DelegateQueue caller leaves dispatcher null.
				dispatcher = caller as Dispatcher;
				if (dispatcher == null && caller is DispatcherObject)
				{
					dispatcher = ((DispatcherObject)caller).Dispatcher;
				}
				delegateQueue = caller as DelegateQueue;

				// With no bar queue given, the core's shared queue is used.
				if (barQueue == null)
					ownQueue = coreMain.CoreDQ;
				else
					ownQueue = barQueue;

				// Created once so every Enqueue call reuses the same delegate instances.
				BarWidthDelegate = new DQDelegate(DoBarWidth);
				DataRulesDelegate = new DQDelegate(DoTSCDataRules);
				StartWatchingDelegate = new DQDelegate(DoStartWatching);
				AddWatchingDelegate = new DQDelegate(DoAddWatching);
				RemoveWatchingDelegate = new DQDelegate(DoRemoveWatching);
				EndWatchingDelegate = new DQDelegate(DoEndWatching);
				DisposeDelegate = new DQDelegate(DoDispose);
				SetBarWindowDelegate = new DQDelegate(DoSetBarWindow);
				RefreshDelegate = new DQDelegate(DoRefresh);
				SaveExternalLastTSEBarDelegate = new DQDelegate(DoSaveExternalLastTSEBar);

				instToTSCDescriptors = new Dictionary<BaseInst, List<TSCDescriptor>>();

				barWindowState = new BarWindowState();

				barWidth = new BarWidthVal();

				this._enableTSE = enableTSE;
				// A daily handler is used until a different bar width is applied.
				tscBarType = new TSCDaily(this, _enableTSE);

				dataRules = new DataRules();

				TSCCounter++;
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}


		public CoreMain CoreMain
		{
			get
			{
				return coreMain;
			}
		}

		public BarWidthVal BarWidth
		{
			get
			{
				return barWidth;
			}
			set
			{
				// Null and time-and-sales widths are refused before queuing; the getter returns
				// only the applied width, so it still shows the old value until the queued
				// DoBarWidth has run.
				if (log.IsDebugEnabled)
					log.Debug("BarWidth called " + value);

				if (value == null)
				{
					log.Error("Can't set barWidth to null");
					return;
				}

				if (BarWidthVal.TimeAndSalesBarWidth.Equals(value))
				{
					log.Error("Time and Sales TSC not yet supported");
					return;
				}

				OwnQueue.Enqueue(BarWidthDelegate, this, value);
			}
		}
		private DQDelegate BarWidthDelegate;

		/// <summary>
		/// An equal width does nothing; otherwise the old handler is disposed before the new one is
		/// created, and the new one is given the full instrument map so watched instruments carry
		/// over.
		/// </summary>
		private void DoBarWidth(IAspenDisposable sender, Object parms)
		{
			try
			{
				BarWidthVal newBarWidth = (BarWidthVal)parms;
				if (barWidth.Equals(newBarWidth) == false)
				{
					if (log.IsDebugEnabled)
						log.Debug("DoBarWidth called");

					barWidth = newBarWidth;
					barWidthChanged = true;

					tscBarType.Dispose();

					// The first matching property wins, in this order, and any width matching none
					// of them gets a daily handler.
					if (newBarWidth.IsZeroMinute)
					{
						log.Debug("Creating zero minute manager");
						tscBarType = new TSCZMinute(this);
					}
					else if (newBarWidth.IsIntraDay)
					{
						log.Debug("Creating intraday manager");
						tscBarType = new TSCIntraDay(this, _enableTSE);
					}
					else if (newBarWidth.IsPointAndFigure)
					{
						log.Debug("Creating point and figure manager");
						tscBarType = new TSCPointAndFigure(this);
					}
                    else if (newBarWidth.IsRenko)
                    {
                        log.Debug("Creating renko manager");
                        tscBarType = new TSCRenko(this);
                    }
                    else if (newBarWidth.IsKagi)
                    {
                        log.Debug("Creating kagi manager");
                        tscBarType = new TSCKagi(this);
                    }
                    else if (newBarWidth.IsLineBreak)
                    {
                        log.Debug("Creating line break manager");
                        tscBarType = new TSCLineBreak(this);
                    }
					else
					{
						log.Debug("Creating daily manager");
						tscBarType = new TSCDaily(this, _enableTSE);
					}

					tscBarType.InitializeWithInstruments(instToTSCDescriptors);
					
					if (log.IsDebugEnabled)
						log.Debug("DoBarWidth finished");
				}
			}
			catch (Exception e)
			{
				log.Error(e);
			}
		}

		/// <summary>
		/// Like BarWidth, the new rules are applied later on OwnQueue, so the getter can return the
		/// old rules right after a set.
		/// </summary>
		public DataRules TSCDataRules
		{
			set
			{
				if (log.IsDebugEnabled)
					log.Debug("TSCDataRules called");
				OwnQueue.Enqueue(DataRulesDelegate, this, value);
			}
			get
			{
				return dataRules;
			}
		}

        
		/// <summary>
		/// Runs on OwnQueue and is skipped while no bar-type handler exists.
		/// </summary>
		internal void DoSaveExternalLastTSEBar(IAspenDisposable sender, Object parms)
		{
			TSEExtendBar bar = (TSEExtendBar)parms;

			if (tscBarType != null)
				tscBarType.SaveExternalLastTSEBar(bar);
		}
		
		public void PassDataToSaveExternalLastTSEBar(TSEExtendBar tseBar)
		{
			if (OwnQueue != null)
			{
				OwnQueue.Enqueue(SaveExternalLastTSEBarDelegate, this, tseBar);
			}
		}
		
		private DQDelegate SaveExternalLastTSEBarDelegate;

		/// <summary>
		/// Equal rules do nothing; otherwise the handler's date calculator is reinitialised with
		/// null before the handler is told the rules changed.
		/// </summary>
		private void DoTSCDataRules(IAspenDisposable sender, Object parms)
		{
			try
			{
				DataRules newDataRules = (DataRules)parms;
				if (dataRules.Equals(newDataRules) == false)
				{
					if (log.IsDebugEnabled)
						log.Debug("DoTSCDataRules called");

					dataRules = newDataRules;
					dataRulesChanged = true;
					tscBarType.InitBarDateCalculator(null);
					tscBarType.DataRulesChanged();

					if (log.IsDebugEnabled)
						log.Debug("DoTSCDataRules finished");
				}
			}
			catch (Exception e)
			{
				log.Error(e);
			}
		}
		private DQDelegate DataRulesDelegate;


		/// <summary>
		/// The setter casts to BaseBDC, so a calculator of another type throws
		/// InvalidCastException.
		/// </summary>
		internal IBarDateCalculator BarDateCalc
		{
			get
			{
				return barDateCalc;
			}
			set
			{
				barDateCalc = (BaseBDC)value;
			}
		}

		/// <summary>
		/// Write-only; a value set here goes out with the next data event and is then cleared.
		/// </summary>
		internal bool BarDateCalcChanged
		{
			set
			{
				barDateCalcChanged = value;
			}
		}

		/// <summary>
		/// The window is built on the caller's thread and applied later on OwnQueue.
		/// </summary>
		public void SetBarWindow(DateTime refBarTime, int barsBack, int barsForward)
		{
			if (log.IsDebugEnabled)
				log.Debug("SetBarWindow called: " + refBarTime + ", back: " + barsBack +
						", fwd: " + barsForward);

			BarWindowState newBarWindowState = new BarWindowState(refBarTime, barsBack, barsForward);
			OwnQueue.Enqueue(SetBarWindowDelegate, this, newBarWindowState);
		}

		private void DoSetBarWindow(IAspenDisposable sender, Object parms)
		{
			try
			{
				BarWindowState newBarWindowState = (BarWindowState)parms;
				if (barWindowState.Equals(newBarWindowState) == false)
				{
					if (log.IsDebugEnabled)
						log.Debug("DoSetBarWindow called");

					// Only the sum is checked: back 100 and forward 20 give 120 and are accepted,
					// back -5 and forward 10 give 5 and are also accepted, while back -50 and
					// forward 10 give -40, which is logged and leaves the state unchanged.
					int totalBarsRequested = newBarWindowState.BarsForward +
											 newBarWindowState.BarsBack;

					if (totalBarsRequested < 0)
					{
						log.Warn("Bad TotalNumBars requested = " + totalBarsRequested);
						return;
					}

					barWindowState = newBarWindowState;
					barWindowStateChanged = true;

					tscBarType.BarWindowChanged();

					if (log.IsDebugEnabled)
						log.Debug("DoSetBarWindow finished");
				}
			}
			catch (Exception e)
			{
				log.Error(e);
			}
		}
		private DQDelegate SetBarWindowDelegate;

		public BarWindowState BarWindow
		{
			get
			{
				return barWindowState;
			}
		}

		/// <summary>
		/// Bundles the two arrays into the single parameter a queued delegate can carry.
		/// </summary>
		private class InstDescriptors
		{
			private IInstrument[] insts;
			private TSCDescriptor[] tscDescriptors;

			internal InstDescriptors(IInstrument[] insts, TSCDescriptor[] tscDescriptors)
			{
				this.insts = insts;
				this.tscDescriptors = tscDescriptors;
			}
			
			internal IInstrument[] Insts
			{
				get
				{
					return insts;
				}
			}

			internal TSCDescriptor[] TSCDescriptors
			{
				get
				{
					return tscDescriptors;
				}
			}
		}

		private DQDelegate StartWatchingDelegate;

		/// <summary>
		/// Null arrays are ignored; the current thread is matched to the queue by thread name only.
		/// </summary>
		public void StartWatching(IInstrument[] insts, TSCDescriptor[] tscDescriptors)
		{
			if (insts == null || tscDescriptors == null)
				return;

			if (log.IsDebugEnabled)
				log.Debug("StartWatching called instCount: " + insts.Length +
						", descCount: " + tscDescriptors.Length);

			if (Thread.CurrentThread.Name == OwnQueue.ThreadName)
				DoStartWatching(this, new InstDescriptors(insts, tscDescriptors));
			else
				OwnQueue.Enqueue(StartWatchingDelegate, this,
								new InstDescriptors(insts, tscDescriptors));
		}

		private void DoStartWatching(IAspenDisposable sender, Object parms)
		{
			try
			{
				InstDescriptors instDescriptors = (InstDescriptors)parms;

				if (log.IsDebugEnabled)
					log.Debug("DoStartWatching called");

                
				// Each element is cast to BaseInst, so an instrument of another type throws
				// InvalidCastException, which is caught below and stops the handler from being
				// notified.
				foreach (BaseInst inst in instDescriptors.Insts)
				{
					if (inst != null)
						ReplaceInstrumentDescriptors(inst, instDescriptors.TSCDescriptors);
				}

				// Called with false here and with true in DoAddWatching.
				tscBarType.InstrumentDescriptorsAdded(instDescriptors.Insts, instDescriptors.TSCDescriptors, false);

				if (log.IsDebugEnabled)
					log.Debug("DoStartWatching finished");
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}

		private DQDelegate AddWatchingDelegate;

		public void AddWatching(IInstrument[] insts, TSCDescriptor[] tscDescriptors)
		{
			if (insts == null || tscDescriptors == null)
				return;

			if (log.IsDebugEnabled)
				log.Debug("AddWatching called instCount: " + insts.Length +
						", descCount: " + tscDescriptors.Length);

			OwnQueue.Enqueue(AddWatchingDelegate, this,
											new InstDescriptors(insts, tscDescriptors));
		}

		/// <summary>
		/// Merges rather than replaces: an instrument holding [A] given [A, B] ends with [A, B],
		/// and an unknown instrument gets a fresh list without duplicates.
		/// </summary>
		private void DoAddWatching(IAspenDisposable sender, Object parms)
		{
			try
			{
				if (log.IsDebugEnabled)
					log.Debug("DoAddWatching called");

				InstDescriptors instDescriptors = (InstDescriptors)parms;

				bool changed = false;

				foreach (BaseInst inst in instDescriptors.Insts)
				{
					if (inst != null)
					{
						List<TSCDescriptor> tscd;
						if (instToTSCDescriptors.TryGetValue(inst, out tscd))
						{
							for (int i = 0; i < instDescriptors.TSCDescriptors.Length; i++)
							{
								if (tscd.Contains(instDescriptors.TSCDescriptors[i]) == false)
								{
									if (log.IsDebugEnabled)
										log.Debug("DoAddWatching inst " + inst + " " +
												instDescriptors.TSCDescriptors[i]);
									changed = true;
									tscd.Add(instDescriptors.TSCDescriptors[i]);
								}
							}
						}
						else
						{
							changed = true;

							ReplaceInstrumentDescriptors(inst, instDescriptors.TSCDescriptors);
						}
					}
				}

				// The handler is told only if something was added, but then gets the full arrays
				// passed in, not just the new entries.
				if (changed)
					tscBarType.InstrumentDescriptorsAdded(instDescriptors.Insts,
										instDescriptors.TSCDescriptors, true);
				
				if (log.IsDebugEnabled)
					log.Debug("DoAddWatching finished");
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}

		private DQDelegate RemoveWatchingDelegate;

		public void RemoveWatching(IInstrument[] insts, TSCDescriptor[] tscDescriptors)
		{
			if (insts == null || tscDescriptors == null)
				return;

			if (log.IsDebugEnabled)
				log.Debug("RemoveWatching called instCount: " + insts.Length +
						", descCount: " + tscDescriptors.Length);


			OwnQueue.Enqueue(RemoveWatchingDelegate, this,
				new InstDescriptors(insts, tscDescriptors));
		}


		/// <summary>
		/// List.Remove takes out one matching entry per descriptor, and an instrument whose list
		/// becomes empty is dropped from the map.
		/// </summary>
		private void DoRemoveWatching(IAspenDisposable sender, Object parms)
		{
			try
			{
				if (log.IsDebugEnabled)
					log.Debug("DoRemoveWatching called");

				InstDescriptors instDescriptors = (InstDescriptors)parms;

				foreach (BaseInst inst in instDescriptors.Insts)
				{
					List<TSCDescriptor> tscd;
					if (inst != null && instToTSCDescriptors.TryGetValue(inst, out tscd))
					{
						foreach (TSCDescriptor removeTscd in instDescriptors.TSCDescriptors)
						{
							tscd.Remove(removeTscd);
						}

						if (tscd.Count == 0)
							instToTSCDescriptors.Remove(inst);
					}
				}

				// Called even when nothing matched.
				tscBarType.InstrumentDescriptorsRemoved(instDescriptors.Insts,
														instDescriptors.TSCDescriptors);

				if (log.IsDebugEnabled)
					log.Debug("DoRemoveWatching finished");
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}

		private DQDelegate EndWatchingDelegate;

		/// <summary>
		/// Runs at once on OwnQueue's thread, otherwise queued, like StartWatching.
		/// </summary>
		public void EndWatching(List<IInstrument> insts)
		{
			if (insts == null)
				return;

			if (log.IsDebugEnabled)
				log.Debug("EndWatching called " + insts);

			if (Thread.CurrentThread.Name == OwnQueue.ThreadName)
				DoEndWatching(this, insts);
			else
				OwnQueue.Enqueue(EndWatchingDelegate, this, insts);
		}

		public void EndWatching(IInstrument inst)
		{
			if (inst == null)
				return;

			if (log.IsDebugEnabled) 
				log.Debug("EndWatching called " + inst);

            if (log.IsDebugEnabled)
                log.Debug("EndWatching called " + inst);

			if (Thread.CurrentThread.Name == OwnQueue.ThreadName)
				DoEndWatching(this, new List<IInstrument> { inst });
			else
				OwnQueue.Enqueue(EndWatchingDelegate, this, new List<IInstrument> { inst });
		}

		/// <summary>
		/// Drops each instrument with all its descriptors; Dictionary.Remove on an absent key just
		/// returns false.
		/// </summary>
		private void DoEndWatching(IAspenDisposable sender, Object parms)
		{
			try
			{
				List<IInstrument> insts = (List<IInstrument>)parms;

				foreach (IInstrument inst in insts)
				{
                    if (log.IsDebugEnabled)
                        log.Debug("DoEndWatching called " + inst);
					instToTSCDescriptors.Remove((BaseInst)inst);
				}

				tscBarType.InstrumentRemoved(insts);

				if (log.IsDebugEnabled)
					log.Debug("DoEndWatching finished");
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}

		/// <summary>
		/// Builds a list without duplicates, so [A, B, A] becomes [A, B], and overwrites any list
		/// already held for the instrument.
		/// </summary>
		private void ReplaceInstrumentDescriptors(BaseInst inst, TSCDescriptor[] tscDescriptors)
		{
            var tscd = new List<TSCDescriptor>();

			foreach (TSCDescriptor tscDescriptor in tscDescriptors)
			{
                if (!tscd.Contains(tscDescriptor))
                {
					if (log.IsDebugEnabled)
						log.Debug("ReplaceInstrumentDescriptors inst " + inst + " desc " + tscDescriptor);
                    tscd.Add(tscDescriptor);
                }
			}

			if (instToTSCDescriptors.ContainsKey(inst))
			{
				instToTSCDescriptors[inst] = tscd;
			}
			else
			{
				instToTSCDescriptors.Add(inst, tscd);
			}
		}

        /// <summary>
        /// RefreshOnly events are left out of the log.
        /// </summary>
        private void LogDataEvent(string reason, DataEventArgs args)
        {
			if (args.EventType != DataEventArgs.DataEventType.RefreshOnly)
            	log.Debug("DataEvent " + reason + " " + args);
        }

		/// <summary>
		/// After Dispose nothing is delivered, and each changed flag is true only in the first
		/// event sent after its change.
		/// </summary>
		internal void SendDataEventToStudiesAndParent(DataEventArgs args)
		{
			if (isDisposed)
				return;

			if (log.IsDebugEnabled)
				log.Debug(args);

			args.SetStateValues(barDateCalc, barDateCalcChanged,
								dataRules, dataRulesChanged,
								barWidth, barWidthChanged,
								barWindowState, barWindowStateChanged);
			// Kept for DoRefresh.
			times = args.TimeArray;

			barDateCalcChanged = false;
			dataRulesChanged = false;
			barWidthChanged = false;
			barWindowStateChanged = false;

			// A dispatcher delivers asynchronously via BeginInvoke at Normal priority; with no
			// dispatcher a caller DelegateQueue is used; otherwise the callback runs synchronously
			// on the current thread.
			if (dispatcher != null)
			{
				if (log.IsDebugEnabled) 
					LogDataEvent("control", args);
				dispatcher.BeginInvoke(DispatcherPriority.Normal, 
									(Delegate)dataHandler, this, args);
			}
			else if (delegateQueue != null)
			{
                if (log.IsDebugEnabled) 
						LogDataEvent("DQ" + delegateQueue.ToString(), args);
				delegateQueue.EnqueueOld(dataHandler, this, args);
			}
			else
			{
                if (log.IsDebugEnabled)
                    LogDataEvent("Sync Core", args);
				dataHandler(this, args);
			}
		}

		public void RefreshData()
		{
			if (log.IsDebugEnabled)
				log.Debug("RefreshData called");
			// A refresh goes on OwnQueue, so it runs in order with the other bar work.
			OwnQueue.Enqueue(RefreshDelegate, this, null);
		}

		private DQDelegate RefreshDelegate;

		/// <summary>
		/// Does nothing until an event has supplied times; for times [t0, t1, t2] every watched
		/// instrument's symbol is refreshed from t0 to t2.
		/// </summary>
		private void DoRefresh(IAspenDisposable sender, Object parms)
		{
			if (times == null || times.Count == 0)
				return;

			InstrumentCreator.HistoricalRefreshType refreshType;
			// Intraday is tested before zero-minute, and every other width, including
			// point-and-figure, renko, kagi and line break, uses Daily.
			if (barWidth.IsIntraDay)
				refreshType = InstrumentCreator.HistoricalRefreshType.IDay;
			else if (barWidth.IsZeroMinute)
				refreshType = InstrumentCreator.HistoricalRefreshType.Tick;
			else
				refreshType = InstrumentCreator.HistoricalRefreshType.Daily;

			DateTime start = times[0];
			DateTime end = times[times.Count - 1];

			foreach (BaseInst inst in instToTSCDescriptors.Keys)
			{
                InstrumentCreator.SendHistoricalRefresh(coreMain, inst.Symbol, refreshType, start, end);
			}
		}


		private DQDelegate DisposeDelegate;

		/// <summary>
		/// Disposes the current bar-type handler; errors are logged as warnings.
		/// </summary>
		private void DoDispose(IAspenDisposable sender, Object parms)
		{
			try
			{
				tscBarType.Dispose();
			}
			catch (Exception e)
			{
				log.Warn(e);
			}
		}

		/// <summary>
		/// Holds a request's id, date range, instrument and count and formats them as text.
		/// </summary>
		private class DataRequest
		{
			private int requestID;
			private DateTimePair dateRange;
			private BaseInst inst;
			private int count;

			internal DataRequest(int requestID, DateTimePair dateRange,
								BaseInst inst, int count)
			{
				this.requestID = requestID;
				this.dateRange = dateRange;
				this.inst = inst;
				this.count = count;
			}

			public override string ToString()
			{
				return "DataRequest id:" + requestID + ", dates:" + dateRange +
					", inst:" + inst + ", count:" + count;
			}
		}

		private bool isDisposed = false;
		public bool IsDisposed
		{
			get
			{
				return isDisposed;
			}
		}

		/// <summary>
		/// A second call does nothing; the flag is set at once so SendDataEventToStudiesAndParent
		/// stops delivering, and the handler disposal is queued on the core's CoreDQ through
		/// EnqueueEvenIfDisposed rather than on OwnQueue.
		/// </summary>
		public void Dispose()
		{
			if (isDisposed)
				return;
			isDisposed = true;
			TSCCounter--;
			coreMain.CoreDQ.EnqueueEvenIfDisposed(DisposeDelegate, this, null);
		}
	}
}
