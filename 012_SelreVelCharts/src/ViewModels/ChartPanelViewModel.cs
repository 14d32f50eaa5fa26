/*
 * View model for one stacked chart panel. Its master study group holds the template study list,
 * and each add, swap or removal is copied into every group in StudyGroups as a clone at the same
 * index, with recalculation where the index or method calls for it and a redraw requested from the
 * owning layer view model. DataModel converts the panel to a ChartPanelDataModel and back,
 * covering price axis, studies, trend objects and display flags. The first master study sets the
 * chart type reported by the Is properties and FirstStudyChanged. LayerViewModel must be set
 * before recalculating or instrument-lookup calls, which read EnableTSE, CurBar, Symbol,
 * InstHandler and Panels from it.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelreVel.ApplicationModel;
using SelreVel.Charts.Models;
using SelreVel.Core.API.TSC;
using SelreVel.Studies;
using SelreVel.Windows.Media;
using SelreVel.TrendLines.Models;
using SelreVel.TrendLines.ViewModels;
using Newtonsoft.Json;
using SelreVel.Core.API.Instruments;
using SelreVel.Charts.DataModels;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

#endregion

namespace SelreVel.Charts.ViewModels
{
	public class ChartPanelViewModel : ViewModel
	{
		internal const int MarginWidth = 5;
		private const int MajorWidth = 4;
		private const int MinorWidth = 2;
		private const int ArrowWidth = 2;
        private const int ArrowLength = 4;

        /// <summary>
        /// While null, Redraw skips the update; the recalculating methods read it without a check,
        /// so it has to be set before they run.
        /// </summary>
        private ChartLayerViewModel layerViewModel;
        private StudyGroupCollection studyGroups = new StudyGroupCollection();
        /// <summary>
        /// Built with an empty ChartExpression; the order of its studies gives the indices shared
        /// with every group in studyGroups.
        /// </summary>
        private StudyGroup masterStudyGroup;
        private double height=1.0;
        private bool _showGridLines = true;
        private bool _priceSnap = true;
        private PriceAxisDataModel yAxis;
        private PriceAxisPositionFlags priceAxisPosition;
        private int stackIndex;
        private TrendViewModel trendViewModel;
        private List<String> drawObjectJson;
        private ChartTheme theme = new ChartTheme();
        private bool showCurrentPrice;
        private bool showStudyValues;
        private bool showTrendValues;
        /// <summary>
        /// Last expression and instrument seen by OnExpressionsChanged, kept to detect a switch of
        /// instrument.
        /// </summary>
        private ChartExpression firstExpression;
        private IInstrument firstInstrument;

		#region Constructors
		public ChartPanelViewModel()
		{
			Initialize();
		}
		
		#endregion

		#region Methods
		
		/// <summary>
		/// Subscribes to StudyGroups before any group can be added, so every later group receives
		/// clones of the master studies. The axis defaults to the right side and the panel to stack
		/// position 0.
		/// </summary>
		private void Initialize()
		{
			this.masterStudyGroup = new StudyGroup(this, new ChartExpression(), true);
			this.studyGroups.CollectionChanged += new NotifyCollectionChangedEventHandler(studyGroups_CollectionChanged);
			this.trendViewModel = new TrendViewModel();
			this.drawObjectJson = new List<string>();
			this.yAxis = new PriceAxisDataModel();
			this.priceAxisPosition = PriceAxisPositionFlags.RIGHT;
			this.stackIndex = 0;
		}

		public ChartPanelDataModel DataModel
		{
			get
			{
				// A fresh model is built on each read; the price axis and the master studies
				// placed in it are the panel's own instances, not copies.
				ChartPanelDataModel dm = new ChartPanelDataModel();
				dm.PriceAxis = this.yAxis;
				foreach (Study study in this.masterStudyGroup.Studies)
				{
					dm.Studies.Add(study);
				}
				foreach (TrendObjectViewModel trendObject in this.trendViewModel.Items)
				{
					dm.TrendLines.Add(trendObject.TrendObject);
				}
				dm.Height = this.height;
				// The model stores the inverse flag, so a panel showing grid lines saves
				// HideGridLines as false.
				dm.HideGridLines = !this._showGridLines;
				dm.PriceSnap = this._priceSnap;
				dm.ShowCurrentPrice = this.showCurrentPrice;
				dm.ShowStudyValues = this.showStudyValues;
				dm.ShowTrendValues = this.showTrendValues;

				return dm;
			}
			set
			{
				// Current studies are cleared only when the incoming model has at least one, so an
				// empty list keeps them; trend objects are added to those already present rather
				// than replacing them.
				this.yAxis = value.PriceAxis;
				if (value.Studies.Count > 0)
				{
					RemoveAllStudies();
				}
				foreach (Study study in value.Studies)
				{
					// AddSavedStudy skips the color and period adjustments that AddStudy makes, so
					// saved settings are kept.
					this.AddSavedStudy(study);
				}
				foreach (TrendObject trendObject in value.TrendLines)
				{
					this.trendViewModel.AddItem((TrendModel)trendObject);
				}
				this.height = value.Height;
				this._showGridLines = !value.HideGridLines;
				this._priceSnap = value.PriceSnap;
				this.showCurrentPrice = value.ShowCurrentPrice;
				this.showStudyValues = value.ShowStudyValues;
				this.showTrendValues = value.ShowTrendValues;
			}
		}

		public ChartLayerViewModel LayerViewModel
		{
			get { return layerViewModel; }
			set { layerViewModel = value; }
		}

		public int StackIndex
		{
			get { return stackIndex; }
			set{ stackIndex = value;}
		}

		public TrendViewModel Trend
		{
			get { return this.trendViewModel; }
			set { trendViewModel = value; }
		}

        public List<string> DrawObject
        {
            get { return this.drawObjectJson; }
            set { drawObjectJson = value; }
        }

		public double Height
		{
			get { return height; }
			set
			{
				if (height != value)
				{
					height = value;
				}
			}
		}

		public PriceAxisDataModel PriceAxis
		{
			get { return yAxis; }
			set { this.yAxis = value; }
        }

		public PriceAxisPositionFlags PriceAxisPosition
		{
			get { return this.priceAxisPosition; }
			set { this.priceAxisPosition = value; }
		}
	
		public StudyGroupCollection StudyGroups
		{
			get { return this.studyGroups; }
		}

		public StudyGroup MasterStudyGroup
		{
			get { return this.masterStudyGroup; }
		}

		/// <summary>
		/// Each added group other than the master gets a clone of every master study in order,
		/// keeping its indices aligned with the master list; other actions such as Remove or Reset
		/// are ignored here.
		/// </summary>
		private void studyGroups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (StudyGroup studyGroup in e.NewItems)
				{
					if (studyGroup == masterStudyGroup)
						continue;

					StudyCollection studies = studyGroup.Studies;
					foreach (Study study in masterStudyGroup.Studies)
					{
						studies.Add(study.Clone());
					}
				}
			}
		}

		/// <summary>
		/// Setting goes through ChangeChartType, which adds, swaps or keeps the study and raises
		/// the first-study notifications in every case.
		/// </summary>
		public Study FirstStudy
		{
			get { return masterStudyGroup.FirstStudy; }
			set { ChangeChartType(value); }
		}

		/// <summary>
		/// Exact type comparison, so a subclass of BarStudy does not count, unlike the is tests
		/// used by most other chart-type properties.
		/// </summary>
		public bool IsBarChart
		{
			get
			{
				Study s = masterStudyGroup.FirstStudy;
				if (s != null && s.GetType() == typeof(BarStudy))
					return true;

				return false;
			}
		}

		public bool IsCandlesticks
		{
			get
			{
				Study s = masterStudyGroup.FirstStudy;
				if (s != null && s.GetType() == typeof(CandleStudy))
					return true;

				return false;
			}
		}

		public bool IsLineChart
		{
			get { return masterStudyGroup.FirstStudy is LineStudy; }
		}

		public bool IsPointAndFigure
		{
			get { return masterStudyGroup.FirstStudy is PointAndFigureStudy; }
		}

		public bool IsRenko
		{
			get { return masterStudyGroup.FirstStudy is RenkoStudy; }
		}

		public bool IsKagi
		{
			get { return masterStudyGroup.FirstStudy is KagiStudy; }
		}

		public bool IsLineBreak
		{
			get { return masterStudyGroup.FirstStudy is LineBreakStudy; }
		}

		public bool IsTicChart
		{
			get { return masterStudyGroup.FirstStudy is TicStudy; }
		}

        public bool IsHeikinAshi
        {
            get { return masterStudyGroup.FirstStudy is HeikinAshiStudy; }
        }

        /// <summary>
        /// True for bar, candlestick, line, tick and Heikin Ashi first studies; point and figure,
        /// Renko, Kagi and line break give false.
        /// </summary>
        public bool IsSetChartType
        {
            get
            {
                bool setChartType=false;
                if (this.IsBarChart || this.IsCandlesticks || this.IsLineChart || this.IsTicChart || this.IsHeikinAshi)
                    return true;
                return setChartType;
            }
        }

		public event EventHandler FirstStudyChanged;

		/// <summary>
		/// After the event, property notices go out for FirstStudy and the chart-type flags so
		/// bound views read them again.
		/// </summary>
		private void OnFirstStudyChanged()
		{
			if (FirstStudyChanged != null)
			{
				FirstStudyChanged(this, EventArgs.Empty);
			}

			RaisePropertyChanged("FirstStudy");
			RaisePropertyChanged("IsBarChart");
			RaisePropertyChanged("IsCandlesticks");
			RaisePropertyChanged("IsLineChart");
			RaisePropertyChanged("IsPointAndFigure");
			RaisePropertyChanged("IsTicChart");
			RaisePropertyChanged("IsHeikinAshi");
			RaisePropertyChanged("IsRenko");
			RaisePropertyChanged("IsKagi");
			RaisePropertyChanged("IsLineBreak");

			this.SetChartType();
		}

		internal void SetChartType()
		{
		}

		/// <summary>
		/// True only with two or more master studies, so the single study that sets the chart type
		/// cannot be removed this way.
		/// </summary>
		public bool CanRemoveStudies
		{
			get { return this.masterStudyGroup.Studies.Count > 1; }
		}

		/// <summary>
		/// Indicators are studies that are neither primitive nor overlay; the first match ends the
		/// scan.
		/// </summary>
		public bool HasIndicator
		{
			get
			{
				foreach (Study study in this.masterStudyGroup.Studies)
				{
					if (!study.IsPrimitive && !study.IsOverlay)
						return true;
				}

				return false;
			}
		}

		public bool HasOverlay
		{
			get
			{
				foreach (Study study in this.masterStudyGroup.Studies)
				{
					if (study.IsOverlay)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Three cases: with no first study the new one is added; a different type is swapped in at
		/// the first study's index; the same type leaves the studies as they are. Notifications are
		/// raised in all three.
		/// </summary>
		public void ChangeChartType(Study study)
		{
			Study firstStudy = this.FirstStudy;

			if (firstStudy == null)
			{
				this.AddStudy(study);
			}
			else if (firstStudy.GetType() != study.GetType())
			{
				ChangeChartType(firstStudy, study);
			}

			OnFirstStudyChanged();
		}

		/// <summary>
		/// A non-overlay clears the master and every group, without recalculation, before being
		/// added; an overlay is added next to the existing studies.
		/// </summary>
		public void ReplaceStudy(Study study)
		{
			if (!study.IsOverlay)
				RemoveAllStudies();

			AddStudy(study);
		}

		/// <summary>
		/// Puts newStudy at oldStudy's master index and a fresh clone at that index in each group.
		/// Replacing index 0 recalculates the whole group; any other index recalculates only the
		/// new clone. EnableTSE selects the variant that takes the layer's current bar. An oldStudy
		/// not in the master list changes nothing.
		/// </summary>
		public void ChangeChartType(Study oldStudy, Study newStudy)
		{
			int index = masterStudyGroup.Studies.IndexOf(oldStudy);
			if (index >= 0)
			{
				masterStudyGroup.Studies[index] = newStudy;

				foreach (StudyGroup studyGroup in studyGroups)
				{
					Study study = newStudy.Clone();
					studyGroup.Studies[index] = study;
					if (index == 0)
					{
						if (!this.layerViewModel.EnableTSE)
							studyGroup.Calculate();
						else
							studyGroup.CalculateTSE(this.layerViewModel.CurBar);
					}
					else
					{
						if (!this.layerViewModel.EnableTSE)
							studyGroup.Calculate(study);
						else
							studyGroup.CalculateTSE(study, this.layerViewModel.CurBar);
					}
				}

				// Redraws only when old and new are both Renko, Kagi or line break, or both
				// neither; bars to candles redraws here, bars to Renko does not.
				bool isOldStudyNonTime = oldStudy is RenkoStudy || oldStudy is KagiStudy || oldStudy is LineBreakStudy;
				bool isNewStudyNonTime = newStudy is RenkoStudy || newStudy is KagiStudy || newStudy is LineBreakStudy;
				if (isOldStudyNonTime == isNewStudyNonTime)
					Redraw();
			}
		}

        /// <summary>
        /// For an auto-colored overlay, the latest master study of the same type drives the
        /// defaults: new line colors continue the palette after that study's last line color, and
        /// with auto period or userDefault the period becomes that study's period plus 5. Example:
        /// an existing moving average of period 20 gives the new one period 25. Only the nearest
        /// match is used, because every path leaves the loop after it.
        /// </summary>
        public void AddStudy(Study study, bool userDefault=false)
		{
            if (study.IsOverlay && study.AutoColor)
			{
				for (int i = this.masterStudyGroup.Studies.Count-1; i >= 0; i--)
				{
					Study s = this.masterStudyGroup.Studies[i];
					if (s.GetType() == study.GetType())
					{
						if (s.Lines.Count > 0)
						{
							StudyColors sc = new StudyColors();
							ThemeColor themeColor = s.Lines[s.Lines.Count-1].Color;
							int j;
							// Searches the palette from the end for the last line's color; if
							// absent, j ends at -1 and becomes 0, so colors start at the first
							// entry. A match at index 2 gives the new lines entries 3, 4 and so
							// on.
							for (j = sc.Count-1; j >= 0; --j)
							{
								if (sc[j] == themeColor)
									break;
							}
							++j;

							// Only as many lines are colored as both studies have; further lines
							// of the new study keep their own colors.
							for (int k = 0; k < study.Lines.Count && k < s.Lines.Count; k++)
							{
							    StudyLine line = study.Lines[k];
								line.Color = sc[j++];
							}
						}

                        if (study.Parameters != null && (study.Parameters.AutoPeriod || userDefault))
                        {

                            if (study is MovingAverage)
                            {
                                MovingAverageParameters ma = (MovingAverageParameters)study.Parameters;
                                MovingAverageParameters sma = (MovingAverageParameters)s.Parameters;
                                ma.Period = sma.Period + 5;
                                break;
                            }
                            else if (study is VolumeWeightedMovingAverage)
                            {
                                VolumeWeightedMovingAverageParameters vwmaR = (VolumeWeightedMovingAverageParameters)study.Parameters;
                                VolumeWeightedMovingAverageParameters vwmaN = (VolumeWeightedMovingAverageParameters)s.Parameters;
                                vwmaR.Period = vwmaN.Period + 5;
                                break;
                            }
                            else if (study is HullMovingAverage)
                            {
                                HullMovingAverageParameters hm = (HullMovingAverageParameters)study.Parameters;
                                HullMovingAverageParameters shm = (HullMovingAverageParameters)s.Parameters;
                                hm.Period = shm.Period+5;
                                break;
                            }
                        }
                        break;
					}
				}
			}

			AddStudyImpl(study);
		}

		public void AddSavedStudy(Study study)
		{
			AddStudyImpl(study);
		}

        /// <summary>
        /// Multi-symbol studies get a fixed default extra symbol when none is set, and the layer's
        /// instrument handler is asked for that symbol; relative strength comparisons also take the
        /// layer's symbol. The study then joins the master list and a clone joins each group,
        /// followed by one redraw and no calculation.
        /// </summary>
        private void AddStudyImpl(Study study)
        {
            if (study is StudyMultipleTSC)
            {
                StudyMultipleTSCParameters smp = study.Parameters as StudyMultipleTSCParameters;
                if (study is RelativeStrengthCompare)
                {
                    ((RelativeStrengthCompareParameters)smp).Symbol = LayerViewModel.Symbol;
                }
                if (smp.ExtraSymbol == null)
                {
                    smp.ExtraSymbol = "SET";
                }

                this.LayerViewModel.InstHandler.FindInstrument(smp.ExtraSymbol);
            }
            this.masterStudyGroup.Studies.Add(study);

            foreach (StudyGroup studyGroup in this.studyGroups)
            {
                Study clonedStudy = study.Clone();
                studyGroup.Studies.Add(clonedStudy);
            }

            this.Redraw();
        }

        /// <summary>
        /// A study missing from the master list gives index -1, which the overload ignores.
        /// </summary>
        public void RemoveStudy(Study study)
        {
            RemoveStudy(this.masterStudyGroup.Studies.IndexOf(study));
        }

        /// <summary>
        /// Sub-studies go first: those shown in sub-panels are removed from every panel of the
        /// layer, the rest recursively from this panel. Removing the first study also runs
        /// RemoveStudies on the master and every group before index i is removed. Each group
        /// disposes its clone before removing it, and removing index 0 recalculates the group; a
        /// redraw follows only for overlays.
        /// </summary>
        public void RemoveStudy(int i)
        {
            if (i >= 0)
            {
                Study study = this.masterStudyGroup.Studies[i];

                if (study.ListSubStudy != null && study.ListSubStudy.Count > 0)
                {
                    foreach (Study subStudy in study.ListSubStudy)
                    {
                        if (subStudy.IsSubPanel)
                        {
                            for (int j = 0; j < LayerViewModel.Panels.Count; j++)
                            {
                                LayerViewModel.RemoveStudy(j, subStudy);
                            }
                        }
                        else
                            RemoveStudy(subStudy);
                    }
                }

                if (study == FirstStudy)
                {
                    RemoveStudies();
                }
                this.masterStudyGroup.Studies.RemoveAt(i);
                foreach (StudyGroup studyGroup in this.studyGroups)
                {

                    studyGroup.Studies[i].Dispose();
                    studyGroup.Studies.RemoveAt(i);
                    if (i == 0)
                    {
                        if (!this.layerViewModel.EnableTSE)
                            studyGroup.Calculate();
                        else
                            studyGroup.CalculateTSE(this.layerViewModel.CurBar);
                    }
                }
                if (study.IsOverlay)
                    Redraw();
            }
        }

		/// <summary>
		/// No recalculation or redraw follows.
		/// </summary>
		public void RemoveAllStudies()
		{
			this.masterStudyGroup.Studies.Clear();

			foreach (StudyGroup studyGroup in this.studyGroups)
			{
                studyGroup.Studies.Clear();
			}
		}

        /// <summary>
        /// Applies StudyCollection.RemoveStudies to the master and each group, with no
        /// recalculation or redraw.
        /// </summary>
        public void RemoveStudies()
		{
		    masterStudyGroup.Studies.RemoveStudies();

			foreach (StudyGroup studyGroup in this.studyGroups)
			{
				studyGroup.Studies.RemoveStudies();
			}
		}

		/// <summary>
		/// Same removal filtered by the overlay flag, after which each group is recalculated in
		/// full and the panel redrawn once.
		/// </summary>
		public void RemoveStudies(bool overlay)
		{
			this.masterStudyGroup.Studies.RemoveStudies(overlay);

			foreach (StudyGroup studyGroup in this.studyGroups)
			{
				studyGroup.Studies.RemoveStudies(overlay);
				if (!this.layerViewModel.EnableTSE )
					studyGroup.Calculate();
				else
					studyGroup.CalculateTSE(this.layerViewModel.CurBar);
			}

			Redraw();
		}

		/// <summary>
		/// Sub-studies are recalculated first in every panel of the layer, this one included. A
		/// master study is recalculated by index in every group; a study found only in a group's
		/// list is recalculated in the groups that hold it. One redraw follows.
		/// </summary>
		public void CalculateStudy(Study study)
        {
            if (study.ListSubStudy != null)
            {
                foreach (Study subStudy in study.ListSubStudy)
                {
                    foreach (ChartPanelViewModel panel in LayerViewModel.Panels)
                    {
                        panel.CalculateStudy(subStudy);
                    }
                }
            }
			int index = this.masterStudyGroup.Studies.IndexOf(study);
			foreach (StudyGroup studyGroup in this.studyGroups)
			{
				if (index >= 0)
				{
					if (!this.layerViewModel.EnableTSE)
						studyGroup.Calculate(index);
					else
						studyGroup.CalculateTSE(index, this.layerViewModel.CurBar);
				}
				else if (studyGroup.Studies.Contains(study))
				{
					if (!this.layerViewModel.EnableTSE)
					    studyGroup.Calculate(study);
					else
                        studyGroup.CalculateTSE(study, this.layerViewModel.CurBar);
				}
			}
			Redraw();
		}

		/// <summary>
		/// Hands this panel to the layer to refresh; does nothing before a layer is set.
		/// </summary>
		private void Redraw()
		{
			if (layerViewModel != null)
			{
				layerViewModel.UpdatePanel(this);
			}
        }

		/// <summary>
		/// Follows the first group's expression; when its instrument changes after an expression
		/// was already known, the price axis is switched to auto-scale. The first assignment leaves
		/// the saved scaling alone, and with no groups the stored expression is kept.
		/// </summary>
		internal void OnExpressionsChanged(object sender, EventArgs e)
		{
			bool firstTime = firstExpression == null;

			if (this.studyGroups.Count > 0)
				this.firstExpression = this.studyGroups[0].Expression;

			if (this.firstExpression != null && this.firstExpression.Instrument != this.firstInstrument)
			{
				this.firstInstrument = this.firstExpression.Instrument;
				if (!firstTime)
				{
					this.yAxis.AutoScale = true;
				}
			}
		}

		/// <summary>
		/// The sender is passed on only if it is a ChartExpression; any other sender arrives as
		/// null.
		/// </summary>
		internal void OnPriceChanged(object sender, EventArgs e)
		{
			if (this.layerViewModel != null)
				this.layerViewModel.UpdatePrice(this, sender as ChartExpression);
		}

		internal void OnScaleChanged(object sender, EventArgs e)
		{
		}

		public ChartTheme Theme
		{
			get { return theme; }
			set{ this.theme = value; }
		}

		private void OnThemeChanged(object sender, EventArgs e)
		{
		}

		#endregion
		public object GetCursorItemsValue(string name)
		{
			return null;
		}
		/// <summary>
		/// Non-daily times are converted from UTC to display time first; daily widths keep the
		/// value as given. The pattern then follows the bar width: general short date and time for
		/// tick and minute bars, short date for daily and weekly, month and two-digit year for
		/// monthly and quarterly, two-digit year for yearly.
		/// </summary>
		public static string GetBarDateTimeString(DateTime dt, BarWidthVal bw)
		{
			string sVal = null;

			if(!bw.isDaily)
				dt = SelreVel.Core.API.TimeServices.AspenTimeZoneInfo.ConvertFromUTCToDisplay(dt);

			switch (bw.WidthType)
			{
				case BarWidthVal.BarWidthType.EQUITICK:
				case BarWidthVal.BarWidthType.MINUTE:
					sVal = dt.ToString("g"); break;
				case BarWidthVal.BarWidthType.DAILY:
				case BarWidthVal.BarWidthType.WEEKLY:
					sVal = dt.ToString("d"); break;
				case BarWidthVal.BarWidthType.MONTHLY:
				case BarWidthVal.BarWidthType.QUARTERLY:
					sVal = dt.ToString("M/yy"); break;
				case BarWidthVal.BarWidthType.YEARLY:
					sVal = dt.ToString("yy"); break;
				case BarWidthVal.BarWidthType.EQUIVOL:
				// (no dollar bars in BarWidthType; such widths take the default "g" below)
					sVal = dt.ToString("g"); break;
				case BarWidthVal.BarWidthType.LINEBREAK:
					// Line-break bars follow the daily flag, matching the conversion choice above.
					if (bw.isDaily)
						sVal = dt.ToString("d");
					else
						sVal = dt.ToString("g");
					break;
				default:
					sVal = dt.ToString("g"); break;
			}

			return sVal;
		}

	}

}
