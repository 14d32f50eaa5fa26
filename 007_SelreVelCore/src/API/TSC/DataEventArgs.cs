using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using SelreVel.Core.BaseCache.Instruments;
using SelreVel.Logging;

namespace SelreVel.Core.API.TSC
{
	/// <summary>
	/// DataEventArg is the second parameter in <code>DataEventHandler</code> methods. This class contains information
	/// for event handlers to process updates from one or many instruments.
	/// </summary>
	public class DataEventArgs : EventArgs
	{
		/// <summary>
		/// This dereferences dataRules, barWidthVal and barWindowState. It may only be called after
		/// SetStateValues has supplied non-null values, otherwise a NullReferenceException is
		/// thrown.
		/// </summary>
		public string TscStateFieldsString()
		{
			return ("barDateCalcChanged:"+barDateCalcChanged.ToString()+", dataRulesChanged:"+dataRulesChanged.ToString()+", "+dataRules.ToString()+""
				+", barWidthValChanged:"+barWidthValChanged.ToString()+barWidthVal.ToString()+", barWindowStateChanged:"+barWindowStateChanged.ToString()
				+barWindowState.ToString());
		}
		private List<DateTime> timeArray;
		private InstUpdateCollection instUpdates;
		private int refBar;
		private DataEventType eventType;

		private IBarDateCalculator barDateCalc;
		private bool barDateCalcChanged;
		private DataRules dataRules;
		private bool dataRulesChanged;
		private BarWidthVal barWidthVal;
		private bool barWidthValChanged;
		private BarWindowState barWindowState;
		private bool barWindowStateChanged;
		/// <summary>
		/// The type of event that has occured
		/// </summary>
		public enum DataEventType
		{
			/// <summary>
			/// The container has filled in older data or has inserted ticks into the middle of a bar
			/// </summary>
			UPDATE,
			/// <summary>
			/// A change in compession type has occured so data must be gathered again
			/// </summary>
			REPLACE,
			/// <summary>
			/// A clear event has occured, subscribers should prepare for TimeArrayEvent and UpdateEvent
			/// </summary>
			CLEAR,
			/// <summary>Names the data managers use: an update, and a recalculation that reloads the series as REPLACE does.</summary>
			Update = UPDATE,
			Recalculagte = REPLACE,
			/// <summary>A refresh that changes no data; not logged.</summary>
			RefreshOnly
		}
		internal DataEventArgs(List<DateTime> times, InstUpdateCollection instUpdates, int refBar, DataEventType eventType)
		{
			// Null inputs become empty collections, so ToString and the loggers can read Count
			// without null checks.
			if (times == null)
			{
				times = new List<DateTime>(0);
			}
			this.timeArray= times;
			if (instUpdates == null)
			{
				instUpdates = new InstUpdateCollection();
			}
			this.instUpdates = instUpdates;
			this.refBar = refBar;
			this.eventType = eventType;
		}
		/// <summary>
		/// State is set separately from the constructor; until it is set, every state field is null
		/// or false.
		/// </summary>
		internal void SetStateValues(IBarDateCalculator barDateCalc, bool barDateCalcChanged, 
			DataRules dataRules, bool dataRulesChanged, 
			BarWidthVal barWidthVal, bool barWidthValChanged, 
			BarWindowState barWindowState, bool barWindowStateChanged)
		{
			this.barDateCalc = barDateCalc;
			this.barDateCalcChanged = barDateCalcChanged;
			this.dataRules = dataRules;
			this.dataRulesChanged = dataRulesChanged;
			this.barWidthVal = barWidthVal;
			this.barWidthValChanged = barWidthValChanged;
			this.barWindowState = barWindowState;
			this.barWindowStateChanged = barWindowStateChanged;
		}
		/// <summary>
		/// Gets the bar in which the change occured
		/// </summary>
		public int RefBar
		{
			get
			{
				return refBar;
			}
		}
		/// <summary>
		/// Gets the type of event that has occured
		/// </summary>
		public DataEventType EventType
		{
			get
			{
				return eventType;
			}
		}
		/// <summary>
		/// Gets all of the InstUpdates
		/// </summary>
		public InstUpdateCollection InstUpdates
		{
			get
			{
				return instUpdates;
			}
		}
		/// <summary>
		/// Gets the TimeArray
		/// </summary>
		public List<DateTime> TimeArray
		{
			get
			{
				return timeArray;
			}
		}
		/// <summary>
		/// Gets the BarDateCalculator used with the update
		/// </summary>
		public IBarDateCalculator BarDateCalc
		{
			get
			{
				return barDateCalc;
			}
		}
		/// <summary>
		/// Gets the boolean value of if the BarDateCalculator has changed
		/// </summary>
		public bool BarDateCalcChanged
		{
			get
			{
				return barDateCalcChanged;
			}
		}
		/// <summary>
		/// Gets the DataRule used with this update
		/// </summary>
		public DataRules DataRules
		{
			get
			{
				return dataRules;
			}
		}
		/// <summary>
		/// Gets the boolean value of if the DataRules have changed
		/// </summary>
		public bool DataRulesChanged
		{
			get
			{
				return dataRulesChanged;
			}
		}
		/// <summary>
		/// Gets the BarWidthValue used in the update
		/// </summary>
		public BarWidthVal BarWidthVal
		{
			get
			{
				return barWidthVal;
			}
		}
		/// <summary>
		/// Gets the boolean value of if the BarWidthValue has changed
		/// </summary>
		public bool BarWidthValChanged
		{
			get
			{
				return barWidthValChanged;
			}
		}
		/// <summary>
		/// Gets the BarWindowState used in the update
		/// </summary>
		public BarWindowState BarWindow
		{
			get
			{
				return barWindowState;
			}
		}
		/// <summary>
		/// Gets the boolean value of if the BarWindowState has changed
		/// </summary>
		public bool BarWindowChanged
		{
			get
			{
				return barWindowStateChanged;
			}
		}
		/// <summary>
		/// Gets the object as a string
		/// </summary>
		public override string ToString()
		{
			// The counts rely on the constructor having replaced null collections.
			return "Type:" + eventType.ToString() + ", refBar:" + refBar.ToString() + ", numTimes:" + timeArray.Count.ToString() + ", numSeries:" + instUpdates.Count;
		}

		/// <summary>
		/// There is one logger for the type, shared by all instances.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private void printSeriesUpdate(SeriesUpdateCollection suColl, int indx)
		{
			bool found = false;
			StringBuilder sb = new StringBuilder(eventType.ToString() + " " + (indx >= 0 && indx < timeArray.Count ? timeArray[indx].ToString() : ""));
			foreach (SeriesUpdate su in suColl.Values)
			{
				// A series is skipped when it has no value at this index. The line is logged only
				// if at least one series contributed.
				if (indx >= 0
					&& indx < su.DoubleVals.Count
					&& indx < timeArray.Count)
				{
					found = true;
					double val = su.DoubleVals[indx];
					// This assumes every ParentInst is a BaseInst; any other type throws
					// InvalidCastException.
					sb.Append(" " + ((BaseInst)su.ParentInst).InstData.Symbol + " "
						+ su.Descriptor.DisplayName + "[" + indx.ToString() + "]=" + val.ToString());
				}
			}
			if (found)
			{
				log.Info(sb.ToString());
			}

		}
		private void printSeriesUpdateCurBar(SeriesUpdateCollection suColl)
		{
			bool found = false;
			StringBuilder sb = new StringBuilder(eventType.ToString());
			foreach (SeriesUpdate su in suColl.Values)
			{
				// Each series uses its own current bar, so series in one update may log different
				// times.
				int indx = su.CurBar; // currentbar
				if (indx >= 0 && indx < su.DoubleVals.Count && indx < timeArray.Count)
				{
					found = true;
					double val = su.DoubleVals[indx];
					sb.Append(" " + timeArray[indx].ToString() + " " + ((BaseInst)su.ParentInst).InstData.Symbol + " "
						+ su.Descriptor.DisplayName + "[" + indx.ToString() + "]=" + val.ToString());
				}
			}
			if (found)
			{
				log.Info(sb.ToString());
			}

		}
		private void printSingleUpdate()
		{
			foreach (InstUpdate instUpdate in instUpdates.Values)
			{
				printSeriesUpdateCurBar(instUpdate.SeriesUpdates);
			}
		}
		private void printRedraw()
		{
			foreach (InstUpdate instUpdate in instUpdates.Values)
			{
				// Bars 0 to RefBar inclusive are logged. A negative RefBar logs no series.
				for (int i = 0; i <= RefBar; i++)
				{
					printSeriesUpdate(instUpdate.SeriesUpdates, i);
				}
			}
		}
		/// <summary>
		/// Prints out the update as custom updates
		/// </summary>
		public void LogFullUpdate()
		{
			// A CLEAR event carries no series, so only the state is logged. REPLACE logs every bar
			// up to RefBar, and UPDATE logs only each series' current bar.
			switch (eventType)
			{
				case DataEventType.CLEAR:
					log.Info(" --- --- Begin Clear");
					log.Info("Clear: " + TscStateFieldsString());
					log.Info(" --- --- End of Clear");
					break;
				case DataEventType.REPLACE:
					log.Info(" --- --- Begin Replace");
					printRedraw();
					log.Info(TscStateFieldsString());
					log.Info(" --- --- End of Replace");
					break;
				case DataEventType.UPDATE:
					log.Info(" --- --- Begin Update");
					printSingleUpdate();
					log.Info(TscStateFieldsString());
					log.Info(" --- --- End of Update");
					break;
				default:
					break;
			}
		}
	}
}
